/*
 * Each test builds the first scene's persistent managers with Managers, gives DB_Manager's filters
 * hand-written JSON answers, and checks what lands in uManager_script's player, device and
 * collection objects, in IAP_Manager's shop lists and in PlayerPrefs. Answers are written with
 * single quotes and turned into JSON by Json. The purchase test calls the non-public
 * PendingValidationResult by reflection. It then runs a real validation coroutine against the
 * GameWorld server until its callback answers. The DataFormat test saves, replaces the in-memory
 * objects, then loads, so each value it reads back had to come through the stored data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

// The rules the start and the account rest on: DB_Base reading the server's answers (good and bad) and
// DataFormat keeping the device, key and player data in PlayerPrefs.
public class AccountRulesTests
{
	// The persistent managers of the first scene, with the shop collection the user data refers to.
	static uManager_script Managers()
	{
		// A fresh world per test; one 1/30 s frame runs after IntroLogo_000 loads, and only then
		// are SystemManagers and UserManager made through host commands.
		var host = GameWorld.New();
		SceneManager.LoadScene("IntroLogo_000");
		PlayerLoop.RunFrame(1f / 30f);
		host.Run("new SystemManagers @SystemManagers");
		host.Run("new UserManager @UserManager");
		var u = uManager_script.instance;
		// Parsed from the shopcollect JSON text under Application.dataPath and set straight on the
		// manager, so every test needs that file in place.
		u.shopCollectionHolder = (U_ShopCollection_Holder)AssetFormat.Read(
			File.ReadAllText(Path.Combine(Application.dataPath, "AssetBundles/collect/shopcollect/shopcollect.json")), null, null);
		return u;
	}

	/// <summary>
	/// Every single quote becomes a double quote, e.g. {'a':1} parses as {"a":1}; an answer
	/// therefore cannot carry an apostrophe inside a string.
	/// </summary>
	static JSONObject Json(string text) => new JSONObject(text.Replace('\'', '"'));

	/// <summary>
	/// Equipped part IDs spliced into the good answer's userData; the test expects head 11002 as
	/// head_002, left weapon 51001 as wep_001 and right 51000 as wep_000.
	/// </summary>
	const string Equip = "'drivePartsId':61000,'headPartsId':11002,'bodyPartsId':21000,'armPartsId':31000,'legPartsId':41000,'wepLPartsId':51001,'wepRPartsId':51000";

	[Fact]
	public void UserDataFilter_FillsTheCollectionsFromAGoodAnswer_AndFailsWithoutUserInfo()
	{
		var u = Managers();
		// Two unread notices; userCheckNoticeList names notice 2, and only its isNew is expected
		// to clear, giving true, false.
		u.myNewsInfo = ScriptableObject.CreateInstance<news_Sobj>();
		u.myNewsInfo.myNews = new List<NewsInfo> { new NewsInfo { news_ID = 1, isNew = true }, new NewsInfo { news_ID = 2, isNew = true } };
		// Expected mapping: parts 11000, 11002 and 51001 give head_000, head_002 and wep_001.
		// Unlocked icons 1 and 2 give sigma_001 and sigma_002, while the locked icon 0 gives
		// nothing. Quest 1001 goes to multiQuestIDList, and quests 1 and 2 go to questIDList, with
		// the played quest 1 no longer new. orderQuestId 2 gives questIndex 1.
		var good = Json("{'token':'t1','userInfo':{'userQuestList':[" +
			"{'questId':1,'clearCnt':1,'playCnt':2,'missionProgressCnt':1,'missionTargetCnt':1},{'questId':2,'clearCnt':0,'playCnt':0,'missionProgressCnt':0,'missionTargetCnt':2}," +
			"{'questId':1001,'clearCnt':0,'playCnt':0,'missionProgressCnt':0,'missionTargetCnt':1}]," +
			"'userIconList':[{'iconId':0,'isUnlocked':0},{'iconId':1,'isUnlocked':1},{'iconId':2,'isUnlocked':1}],'userPartsList':[{'partsId':11000},{'partsId':11002},{'partsId':51001}],'userCheckNoticeList':[{'noticeId':2}]}," +
			"'userData':{'mailAddress':'a@b.c','playerName':'Ace','iconId':1,'rankLv':2,'area':1,'section':3,'exp':150,'maxExp':200,'diamond':5,'credit':700," +
			"'garageLevel':1,'nextLevelUpCredit':100,'orderQuestId':2," + Equip + "}}");

		Assert.True(DB_Manager.instance._FilterUserData(good));
		Assert.Equal("t1", u.deviceObj.token);
		Assert.Equal(new[] { "head_000", "head_002" }, u.plyCollection.mechHeadList);
		Assert.Equal(new[] { "wep_001" }, u.plyCollection.mechWepList);
		Assert.Equal(new[] { "sigma_001", "sigma_002" }, u.plyCollection.sigmaLogo);
		Assert.Equal(new[] { false, true }, u.plyCollection.questIDList.Select(q => q._isNew));
		Assert.Equal(1001, u.plyCollection.multiQuestIDList.Single().questID);
		Assert.Equal(1, u.playerObj.questInfo.questIndex);
		Assert.Equal(("head_002", "wep_001", "wep_000", "sigma_001"), (u.mechCollection.currentHeadSet, u.mechCollection.currentWepLSet, u.mechCollection.currentWepRSet, u.mechCollection.currentSigma));
		Assert.Equal((700, 5, 2, "Ace", "a@b.c"), (u.playerObj.credit, u.playerObj.diamond, u.playerObj.rankLevel, u.playerObj.playerName, u.userObj.uEmail));
		Assert.Equal(new[] { true, false }, u.myNewsInfo.myNews.Select(n => n.isNew));

		// A token without userInfo makes the filter return false.
		Assert.False(DB_Manager.instance._FilterUserData(Json("{'token':'t2'}")));
	}

	[Fact]
	public void MasterDataFilter_StoresNewerTablesOnly_AndRebuildsTheShopListsFromThem()
	{
		var u = Managers();
		var iap = IAP_Manager.instance;
		// Three tables are listed but masterDataInfo holds two; the test expects only those two
		// stored with their versions, the sub_1 row to give no diamond product, and goods 1005 to
		// come out as productId "5".
		var answer = Json("{'masterVerList':[{'tableName':'mst_shop_diamond','version':2},{'tableName':'mst_shop_credit','version':1},{'tableName':'mst_other','version':9}]," +
			"'masterDataInfo':{'mst_shop_diamond':[{'goodsId':1003,'productId':'sub_1','distCnt':1,'price':1},{'goodsId':1005,'productId':'diamond_100','distCnt':100,'price':120}]," +
			"'mst_shop_credit':[{'goodsId':2001,'distCnt':1000,'price':10}]}}");

		Assert.True(DB_Manager.instance._FilterMasterData(answer));
		Assert.Equal(new[] { ("mst_shop_diamond", 2), ("mst_shop_credit", 1) }, u.masterData.dataList.Select(i => (i.key, i.ver)));
		var product = iap.shopListObj.productList.Single();
		Assert.Equal(("5", "diamond_100", 100, 120), (product.productId, product.productIdSubscription.android, product.nbDiamond, product.price));
		Assert.Equal((1000, 10), (iap.creditShopList.productList.Single().nbCredit, iap.creditShopList.productList.Single().diaCost));
		Assert.True(PlayerPrefs.HasKey("masterData"));

		// Version 1 is below the stored 2, so its empty table is not taken and the one diamond
		// product stays.
		var older = Json("{'masterVerList':[{'tableName':'mst_shop_diamond','version':1}],'masterDataInfo':{'mst_shop_diamond':[]}}");
		Assert.True(DB_Manager.instance._FilterMasterData(older));
		Assert.Single(iap.shopListObj.productList);
		// With no masterVerList the filter returns false.
		Assert.False(DB_Manager.instance._FilterMasterData(Json("{'masterDataInfo':{}}")));
	}

	[Fact]
	public void ServerCheck_PassesAnOkAnswer_AndShowsTheMessageAndCodeOfAnError()
	{
		Managers();
		var db = DB_Manager.instance;
		// Starts at -1 so the next assert shows the callback was given resultType 0.
		int type = -1;
		Assert.Null(db._CheckServerResponse(Json("{'resultType':0,'resultCode':0,'nextSceneType':0,'dialogMsg':''}"), r => type = r));
		Assert.Equal(0, type);
		Assert.Empty(Object.FindObjectsOfType<text_msg_box_script>());

		// The JSON text holds an escaped backslash followed by n, which decodes to a backslash and
		// n; the box is expected to show a real line break in its place, and resultCode 201 as
		// "Code: 201".
		Assert.NotNull(db._CheckServerResponse(Json("{'resultType':1,'resultCode':201,'nextSceneType':1,'dialogMsg':'Not enough\\\\ncredit.'}"), r => type = r));
		var box = Object.FindObjectsOfType<text_msg_box_script>().Single();
		Assert.Equal((1, "Not enough\ncredit.", "Code: 201"), (type, box.messageBox.text, box.messageInfoBox.text));
	}

	[Fact]
	public void PurchaseValidationResult_CountsStatusOneAndTwoAsPaid_ThreeAsInvalid_AndFailsWithoutTheResult()
	{
		var u = Managers();
		// The answers below carry distAndroidPurchaseResult to match this Android device.
		u.deviceObj.osType = (int)U_Device_OSType.android;
		// Reached by reflection because it is non-public; it takes the answer, a product (null
		// here) and the callback.
		var method = typeof(DB_Base).GetMethod("PendingValidationResult", BindingFlags.NonPublic | BindingFlags.Instance);
		DBServerResponse Status(string json)
		{
			var result = DBServerResponse.None;
			System.Action<UnityEngine.Purchasing.Product, DBServerResponse> callback = (p, r) => result = r;
			Assert.True((bool)method.Invoke(DB_Manager.instance, new object[] { Json(json), null, callback }));
			return result;
		}
		// Status 1 and 2 count as paid, 3 as a validation error, 0 as not yet complete.
		Assert.Equal(DBServerResponse.Success, Status("{'distAndroidPurchaseResult':{'status':1}}"));
		Assert.Equal(DBServerResponse.Success, Status("{'distAndroidPurchaseResult':{'status':2}}"));
		Assert.Equal(DBServerResponse.ValidationError, Status("{'distAndroidPurchaseResult':{'status':3}}"));
		Assert.Equal(DBServerResponse.ValidationNonCompletion, Status("{'distAndroidPurchaseResult':{'status':0}}"));
		Assert.False((bool)method.Invoke(DB_Manager.instance, new object[] { Json("{}"), null, null }));

		// The server answers 3 to a receipt whose signature is not over its purchase data (a new order for 550
		// diamonds signed as one for 100) and grants nothing.
		GameWorld.StartServer();
		// User 1 with token t and device key k is registered both on the server and on the device,
		// so the request belongs to that player.
		DB_Manager.instance.URL_Header = GameWorld.ServerUrl;
		var player = new GameServerHost.User { Id = 1, Token = "t", Diamond = 100 };
		GameWorld.server.State.Users.Add(player);
		GameWorld.server.State.Devices["k"] = 1;
		(u.deviceObj.userID, u.deviceObj.token, u.deviceKey.key) = (1, "t", "k");
		string Order(string sku) => "{'orderId':'GPA.9','productId':'" + sku + "'}";
		// Base64 of the SHA-256 of the diamond_100 order with double quotes, so it fits that text
		// and not the diamond_550 order put in the receipt.
		string signature = System.Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(Order("diamond_100").Replace('\'', '"'))));
		var product = new Product(new ProductDefinition("6", "diamond_550", ProductType.Consumable), new ProductMetadata("USD"))
			{ receipt = ("{'Store':'GooglePlay','Payload':'{\\'json\\':\\'" + Order("diamond_550").Replace("'", "\\\\u0022") + "\\',\\'signature\\':\\'" + signature + "\\'}'}").Replace('\'', '"') };
		var response = DBServerResponse.None;
		DB_Manager.instance.StartCoroutine(DB_Manager.instance._purchiseValidate(product, r => response = r));
		// Runs frames until the coroutine's callback sets a response; true means it came within
		// RunUntil's limit.
		Assert.True(GameWorld.RunUntil(() => response != DBServerResponse.None));
		// A validation error, and the player's 100 diamonds are unchanged.
		Assert.Equal((DBServerResponse.ValidationError, 100), (response, player.Diamond));
	}

	[Fact]
	public void DataFormat_SavesEncrypted_LoadsItBack_AndResetDropsOnlyTheDevice()
	{
		var u = Managers();
		// Nothing is saved yet in this new world, so Load returns false.
		Assert.False(DataFormat.Load());
		u.deviceObj.userID = 7;
		u.deviceObj.agreement = true;
		u.deviceKey.key = "k7";
		u.playerObj.playerName = "Ace";
		u.playerObj.volumeSet.bgmVolume = -40;
		DataFormat.Save();
		// The stored plyInfo does not hold the player name in plain text.
		Assert.DoesNotContain("Ace", PlayerPrefs.GetString("plyInfo"));

		// New empty objects, so the values checked next had to come back through Load.
		u.deviceObj = ScriptableObject.CreateInstance<U_Device_Info>();
		u.deviceKey = ScriptableObject.CreateInstance<U_Device_Key>();
		u.playerObj = ScriptableObject.CreateInstance<U_Player_Info>();
		PlayerPrefs.Reset();
		Assert.True(DataFormat.Load());
		Assert.Equal((7, true, "k7", "Ace", -40f), (u.deviceObj.userID, u.deviceObj.agreement, u.deviceKey.key, u.playerObj.playerName, u.playerObj.volumeSet.bgmVolume));

		// Drops the device entry and zeroes userID but keeps the key and plyInfo entries.
		DataFormat.Reset();
		Assert.False(PlayerPrefs.HasKey("device"));
		Assert.True(PlayerPrefs.HasKey("key") && PlayerPrefs.HasKey("plyInfo"));
		Assert.Equal(0, u.deviceObj.userID);
	}
}
