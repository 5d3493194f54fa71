/*
 * Builds the JSON request bodies that a game client sends to its server, and applies the server's
 * replies to the shared uManager_script singleton, to the IAP_Manager shop lists and to the result
 * screen. Most features come as a pair: a "...From" method adds fields to a JSONObject the caller
 * will send, and a "_..." method reads the reply and writes player, quest, parts, shop or news
 * state. RequestBaseFrom adds the common identity fields and the locally stored master-table
 * versions, and _FilterMasterData later stores newer tables and rebuilds the shop lists from them.
 * _CheckServerResponse turns a reply's result fields into a DBServerResult. On a non-zero
 * resultType it runs a dialog coroutine that can close multiplayer and send the player back to the
 * top screen. Transaction ids stored by the quest-start responses are parsed back by the later
 * quest requests, so those calls must happen in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using UnityEngine.SceneManagement;
using Project.UniStoreServer;
using UnityEngine.Purchasing;

/// <summary>
/// Holds only server URLs, overlay prefabs and the master table list; every other piece of state
/// these methods read or write lives on singletons.
/// </summary>
public class DB_Base : MonoBehaviour
{
	public bool inactivateServerCheck;
	/// <summary>
	/// Base server address; when releaseURL is set, it is overwritten by URL_Production in Awake
	/// and again in Start.
	/// </summary>
	public string URL_Header;
	public string URL_Production;

	public bool releaseURL;

	public long purchaseTransactionID;

	[Space(10)]
	[Header("Blocker Panel")]
	public GameObject blockPanel;
	/// <summary>
	/// Live copy of blockPanel, or null when none exists; InstanceBlockPanel creates a copy only
	/// while this reference is null, so repeated calls do not stack panels.
	/// </summary>
	GameObject instanceBlockPanel;

	[Space(10)]
	[Header("Error Message Window")]
	public GameObject errorMessage;
	GameObject instanceMessage;

	[Header("Loading Wait Panel")]
	public GameObject loadingPanel;
	GameObject instanceloadingPanel;

	[Space]
	public List<U_MasterData.TableInfo> masterTableInfo;

	/// <summary>
	/// A second call while a panel already exists creates nothing.
	/// </summary>
	public void InstanceBlockPanel()
	{
		if (instanceBlockPanel == null)
		{
			instanceBlockPanel = (GameObject)Instantiate(blockPanel);
		}
	}

	/// <summary>
	/// Calling this when no panel is shown does nothing; ErrorMessageProccess calls it first so the
	/// blocker is removed before the error dialog appears.
	/// </summary>
	public void ClearBlockPanel()
	{
		if (instanceBlockPanel)
		{
			Destroy(instanceBlockPanel.gameObject);
		}
	}

	/// <summary>
	/// Same single-instance pattern as InstanceBlockPanel, applied to the loading wait panel.
	/// </summary>
	public void InstanceLoadingWaitPanel()
	{
		if (instanceloadingPanel == null)
		{
			instanceloadingPanel = (GameObject)Instantiate(loadingPanel);
		}
	}

	public void ClearLoadingWaitPanel()
	{
		if (instanceloadingPanel)
		{
			Destroy(instanceloadingPanel.gameObject);
		}
	}

	/// <summary>
	/// Shows one error dialog and waits for the player's choice, then either ends or starts a scene
	/// change according to result.nextSceneType.
	/// </summary>
	IEnumerator ErrorMessageProccess(DBServerResult result)
	{
		ClearBlockPanel();

		bool isClose = true;

		// A new dialog instance is created on every call, and no reference to it is kept here.
		var msgScript = ((GameObject)Instantiate(errorMessage)).GetComponent<text_msg_box_script>();

		string dlgMsg = string.Empty, code = string.Empty;

		dlgMsg = result.dialogMsg;

		// Example: resultCode 12 gives "Code: 12"; a code of 0 or less leaves the code text empty,
		// which is always the case for messages from ErrorMessageBox(string, ...).
		if (result.resultCode > 0)
		{
			code += "Code: " + result.resultCode.ToString();
		}

		// -1 means "no answer yet"; the dialog callback sets it to the index of the chosen button,
		// and the loop below checks it once per frame.
		int responce = -1;
		// The callback only records the index; all further work happens in this coroutine after
		// the loop sees that value.
		msgScript.DisplayMessage(dlgMsg, code, (int res) => responce = res);

		while (responce < 0)
		{
			yield return null;
		}

		// Only response 0 leads to a scene change. Any other index, and any nextSceneType not
		// listed below, simply ends the coroutine.
		if (responce == 0)
		{
			switch (result.nextSceneType)
			{
				case DBServerNextSceneType.Title:
				case DBServerNextSceneType.RetryOrTitle:
				{
					// The multiplayer session is shut down and waited for before the scene load is
					// requested.
					if (isMultiPlay)
						yield return StartCoroutine(ShutdownMultiPlay());

					SingletonBehaviour<loading_scn_script>.instance._Load(SceneList.Start_TopScreen_000);
					// Left false once a scene load starts, so the loop at the end never exits;
					// code that yields on the Coroutine returned by ErrorMessageBox does not
					// resume after this dialog.
					isClose = false;
					break;
				}
				case DBServerNextSceneType.Store:
				{
					if (isMultiPlay)
						yield return StartCoroutine(ShutdownMultiPlay());

					// Opens the store and loads the top screen in the same step, with no wait
					// between them.
					UniStoreOpener.OpenStore();
					SingletonBehaviour<loading_scn_script>.instance._Load(SceneList.Start_TopScreen_000);
					isClose = false;
					break;
				}
			}
		}

		while (!isClose)
		{
			yield return null;
		}
	}

	/// <summary>
	/// マルチプレイの場合は通信を切断する
	/// </summary>
	bool isMultiPlay
	{
		// True whenever the networking manager singleton exists; the error dialog uses this to
		// decide whether to disconnect first.
		get
		{
			return (Project.Networking.PhotonManager.instance != null);
		}
	}

	/// <summary>
	/// Destroys the lobby UI if it exists, asks the networking manager to disconnect, then polls
	/// each frame until the completion callback sets isShutdown.
	/// </summary>
	IEnumerator ShutdownMultiPlay()
	{
		bool isShutdown = false;

		var lobby = Project.Networking.LobbyUI.instance;
		if (lobby)
			Destroy(lobby.gameObject);

		// Completion is reported only through this callback; until it fires, the caller stays
		// suspended.
		Project.Networking.PhotonManager.instance.Disconnect(true, () => isShutdown = true);

		while (!isShutdown)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Wraps a plain message in a DBServerResult whose resultCode keeps its default of 0, so the
	/// dialog shows no code line.
	/// </summary>
	public Coroutine ErrorMessageBox(string log, DBServerNextSceneType nextScene)
	{
		DBServerResult result = new DBServerResult();
		result.dialogMsg = log;
		result.nextSceneType = nextScene;

		return StartCoroutine(ErrorMessageProccess(result));
	}

	/// <summary>
	/// Shows the dialog for a parsed server result exactly as received.
	/// </summary>
	public Coroutine ErrorMessageBox(DBServerResult serverResult)
	{
		return StartCoroutine(ErrorMessageProccess(serverResult));
	}

	/// <summary>
	/// Awake runs before any Start, so other scripts that read URL_Header in their own Start
	/// already see the production address.
	/// </summary>
	void Awake()
	{
		if (releaseURL)
			URL_Header = URL_Production;
	}

	// Use this for initialization
	void Start()
	{
		if (releaseURL)
		{
			URL_Header = URL_Production;
		}
	}

	/// <summary>
	/// Adds the fields every request carries. Missing values are first written into deviceObj
	/// itself, so later requests reuse the same defaults: an osType of 0 becomes android, an empty
	/// appVer becomes "1.0.0", and an empty osVer becomes SystemInfo.operatingSystem. Always
	/// returns true.
	/// </summary>
	public bool RequestBaseFrom(JSONObject jSon)
	{
		//----- ユーザーID
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.userID == 0)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.userID = 0;
		}
		jSon.AddField("userId", SingletonBehaviour<uManager_script>.instance.deviceObj.userID);

		//----- デバイスキー
		if (SingletonBehaviour<uManager_script>.instance.deviceKey.key == null)
		{
			SingletonBehaviour<uManager_script>.instance.deviceKey.key = string.Empty;
		}
		jSon.AddField("deviceKey", SingletonBehaviour<uManager_script>.instance.deviceKey.key);

		//----- 認証トークン
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.token == null)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.token = string.Empty;
		}
		jSon.AddField("token", SingletonBehaviour<uManager_script>.instance.deviceObj.token);

		//----- OSの種別
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.osType == 0)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.osType = (int)U_Device_OSType.android;
		}
		jSon.AddField("osType", SingletonBehaviour<uManager_script>.instance.deviceObj.osType);

		//----- アプリケーションバージョン
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.appVer == null || SingletonBehaviour<uManager_script>.instance.deviceObj.appVer == string.Empty)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.appVer = "1.0.0";
		}
		jSon.AddField("appVer", SingletonBehaviour<uManager_script>.instance.deviceObj.appVer);

		//----- OSのバージョン  
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.osVer == null || SingletonBehaviour<uManager_script>.instance.deviceObj.osVer == string.Empty)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.osVer = SystemInfo.operatingSystem;
		}
		jSon.AddField("osVer", SingletonBehaviour<uManager_script>.instance.deviceObj.osVer);

		//----- ゲーム表示言語
		int lang = SingletonBehaviour<LocalizationService>.instance.currentLanguage == LocalizationService.Language.Japanese ? 1 : 2;
		// langType is 1 when the current language is Japanese and 2 for any other language.
		jSon.AddField("langType", lang);

		//----- タイムゾーン
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.timeElapse == 0)
		{
			SingletonBehaviour<uManager_script>.instance.deviceObj.timeElapse = 0;
		}
		jSon.AddField("timeElapse", SingletonBehaviour<uManager_script>.instance.deviceObj.timeElapse);

		//----- マスターデータ取得
		RequestMasterDataForm(jSon);

		// The master version list is appended last, so every base request also carries it.
		return true;
	}

	/// <summary>
	/// Stores the device key issued by the server, and sets osVer from the system unconditionally,
	/// replacing any value saved before.
	/// </summary>
	public bool _FilterRegDeviceKey(JSONObject json)
	{
		//----- セーブデータにキーを保存
		string key = json["deviceKey"].str;
		SingletonBehaviour<uManager_script>.instance.deviceKey.key = key;

		//----- デバッグ用　実機ではシステムからOSバージョン取得
		SingletonBehaviour<uManager_script>.instance.deviceObj.osVer = SystemInfo.operatingSystem;
		Debug.Log("Register Device Key : " + key);

		return true;
	}

	//====================================================================================================
	//ユーザー登録
	public bool RequestCreateUserFrom(JSONObject jSon)
	{
		//----- デバイス名
		if (SingletonBehaviour<uManager_script>.instance.deviceObj.deviceName == string.Empty)
		{
			// Only an exactly empty deviceName is replaced; a null name is passed on unchanged.
			SingletonBehaviour<uManager_script>.instance.deviceObj.deviceName = SystemInfo.deviceName;
		}
		jSon.AddField("deviceName", SingletonBehaviour<uManager_script>.instance.deviceObj.deviceName);

		return true;
	}

	/// <summary>
	/// Applies the create-user reply: the 64-bit userId is cast to int, encryptUserId is stored,
	/// and the tutorial flag is set for the new player.
	/// </summary>
	public bool _FilterRegCreateUser(JSONObject json)
	{
		//----- ユーザーIDを保存
		SingletonBehaviour<uManager_script>.instance.deviceObj.userID = (int)json["userId"].i;
		Debug.Log("User ID : " + SingletonBehaviour<uManager_script>.instance.deviceObj.userID);

		//----- ユーザーIDを保存
		SingletonBehaviour<uManager_script>.instance.deviceObj.encryptUserID = json["encryptUserId"].str;
		Debug.Log("Encrypt User ID : " + SingletonBehaviour<uManager_script>.instance.deviceObj.encryptUserID);


		SingletonBehaviour<uManager_script>.instance.playerObj.isTutorial = true;

		return true;
	}

	//===================================================================================================
	//リザルト判定
	public DBServerResult _CheckServerResult(JSONObject j)
	{
		// resultType is what _CheckServerResponse tests (0 means no dialog); resultCode only feeds
		// the dialog's code line.
		DBServerResult result = new DBServerResult();
		result.resultType = (int)j["resultType"].i;
		result.resultCode = (int)j["resultCode"].i;
		// Enum.ToObject accepts numbers with no matching member, so an unknown nextSceneType
		// arrives as an undefined value and the dialog's switch ignores it.
		result.nextSceneType = (DBServerNextSceneType)System.Enum.ToObject(typeof(DBServerNextSceneType), j["nextSceneType"].i);
		// The message holds the two characters backslash and n; each such pair is turned into a
		// real line break before display.
		result.dialogMsg = j["dialogMsg"].str.Replace("\\n", "\n");

		return result;
	}

	/// <summary>
	/// Passes resultType to the callback before anything else, so callers learn the type even when
	/// a dialog follows. A non-zero type returns the dialog coroutine; type 0 returns null, which a
	/// caller can still yield on and which then waits only one frame.
	/// </summary>
	public Coroutine _CheckServerResponse(JSONObject j, System.Action<int> result = null)
	{
		var serverResult = _CheckServerResult(j);

		if (result != null)
			result(serverResult.resultType);

		if (serverResult.resultType != 0)
		{
			return ErrorMessageBox(serverResult);
		}

		return null;
	}

	/// <summary>
	/// ゲーム独自のパーツIDからIndexに変換
	/// 1桁はaタイプ,2桁はbタイプ・・・
	/// </summary>
	/// <param name="json"></param>
	/// <param name="partsName"></param>
	int PartsIdToIndex(JSONObject json, string partsName)
	{
		// Keeps only the last three digits; for example, head part 11005 gives index 5 in the shop
		// head list. The thousands part (11, 21, ...) names the category, as the switch in
		// _FilterUserData shows.
		int partsIndex = (int)json[partsName].i;
		partsIndex = partsIndex % 1000;

		return partsIndex;
	}

	//=====================================================================================================
	//ユーザー情報取得

	/// <summary>
	/// ユーザーデータ
	/// </summary>
	/// <param name="json">Json.</param>
	public bool _FilterUserData(JSONObject json)
	{
		// Any NullReferenceException in this block, such as one caused by a missing field, makes
		// the method return false. Lists already cleared or refilled before the failure are left
		// in that state.
		try
		{
			var userInfo = json["userData"];
			var userList = json["userInfo"];
			var partsInfo = userList["userPartsList"];


			//通常クエストのデータ取得
			if (userList != null)
			{

				//クエスト情報取得
				var questInfo = userList["userQuestList"];

				//いったんリストをクリアする
				SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList.Clear();
				// Both quest lists are emptied and rebuilt from the server list, so local entries
				// absent from the reply are dropped.
				SingletonBehaviour<uManager_script>.instance.plyCollection.multiQuestIDList.Clear();

				//サーバー側のデータをリストに反映
				if (questInfo.Count > 0)
				{
					for (int i = 0; i < questInfo.Count; i++)
					{
						QuestParamInfo param = new QuestParamInfo();
						param.questID = (int)questInfo[i]["questId"].i;
						param.clearCount = (int)questInfo[i]["clearCnt"].i;
						param.playCount = (int)questInfo[i]["playCnt"].i;
						param.MissionProgressCount = (int)questInfo[i]["missionProgressCnt"].i;
						param.MissionTargetCount = (int)questInfo[i]["missionTargetCnt"].i;

						// A quest counts as new until it has been played at least once.
						if (param.playCount > 0)
						{
							param._isNew = false;
						}
						else
						{
							param._isNew = true;
						}

						// Ids above 1000 go to the multiplayer list; for example, 1001 is
						// multiplayer, while 1000 and 12 are single-player.
						if (param.questID > 1000)
						{
							SingletonBehaviour<uManager_script>.instance.plyCollection.multiQuestIDList.Add(param);
						}
						else
						{
							SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList.Add(param);
						}
					}
				}

				//解放済シグマロゴ情報取得

				//isunlockedが0でない場合falgをonにしてシグマ・ロゴのスプライトをグレーに差し替えない
				var sigmaLogoInfo = userList["userIconList"];

				//サーバー側のデータをリストに反映
				SingletonBehaviour<uManager_script>.instance.plyCollection.sigmaLogo.Clear();

				// The owned logo list was emptied just above even when the reply has no entries,
				// so an empty reply leaves the player with no unlocked logos.
				if (sigmaLogoInfo.Count > 0)
				{
					for (int i = 0; i < sigmaLogoInfo.Count; i++)
					{
						// Each entry names its shop logo by iconId (the index userData's iconId uses);
						// only the unlocked ones inside the shop list are added.
						int iconId = (int)sigmaLogoInfo[i]["iconId"].i;
						if (sigmaLogoInfo[i]["isUnlocked"].i != 0 && iconId < SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.sigmaLogo.Count)
							SingletonBehaviour<uManager_script>.instance.plyCollection.sigmaLogo.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.sigmaLogo[iconId]
							);
					}
				}
			}

			// Owned parts are cleared and rebuilt only when at least one part comes back; an empty
			// list keeps the previous parts.
			if (partsInfo != null && partsInfo.Count > 0)
			{
				//無駄なセットを消去
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechHeadList.Clear();
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechBodyList.Clear();
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechArmList.Clear();
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechLegList.Clear();
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechWepList.Clear();
				SingletonBehaviour<uManager_script>.instance.plyCollection.mechDriveList.Clear();

				//所持パーツに反映
				for (int i = 0; i < partsInfo.Count; i++)
				{
					int id = (int)partsInfo[i]["partsId"].i;

					// The category is the id divided by 1000, and the shop index is the remainder;
					// for example, 21003 adds body entry 3 to the owned body list. Prefixes other
					// than the six listed are skipped.
					switch (id / 1000)
					{
						case 11 /*head*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechHeadList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechHeadList[id % 1000]
							);

							break;

						case 21 /*body*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechBodyList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechBodyList[id % 1000]
							);
							break;

						case 31 /*arm*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechArmList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechArmList[id % 1000]
							);
							break;

						case 41 /*leg*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechLegList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechLegList[id % 1000]
							);
							break;

						case 51 /*weapon*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechWepList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechWepList[id % 1000]
							);
							break;

						case 61 /*accessory*/:

							SingletonBehaviour<uManager_script>.instance.plyCollection.mechDriveList.Add(
								SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechDriveList[id % 1000]
							);
							break;

					}
				}
			}
			else
			{
				Debug.Log("User Part List is Empty");
			}

			//ユーザー情報取得
			if (userInfo != null)
			{
				// Takes the new token, profile, currencies and levels, then resolves the equipped
				// parts. Each *PartsId goes through PartsIdToIndex into the matching shop list,
				// and both weapon slots index the same weapon list.
				SingletonBehaviour<uManager_script>.instance.deviceObj.token = json["token"].str;
				//プレイヤー名
				SingletonBehaviour<uManager_script>.instance.userObj.uEmail = userInfo["mailAddress"].str;
				SingletonBehaviour<uManager_script>.instance.playerObj.playerName = userInfo["playerName"].str;
				// The icon id indexes the shop logo list directly, the same index that the
				// userIconList entries use.
				SingletonBehaviour<uManager_script>.instance.currentSigma =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.sigmaLogo[(int)userInfo["iconId"].i];

				//ランク
				SingletonBehaviour<uManager_script>.instance.playerObj.rankLevel = (int)userInfo["rankLv"].i;

				SingletonBehaviour<uManager_script>.instance.playerObj.area = (int)userInfo["area"].i;
				SingletonBehaviour<uManager_script>.instance.playerObj.section = (int)userInfo["section"].i;

				//経験値
				SingletonBehaviour<uManager_script>.instance.playerObj.exp = userInfo["exp"].f;
				//次の経験地
				SingletonBehaviour<uManager_script>.instance.playerObj.expNext = userInfo["maxExp"].f;

				//ダイヤモンド
				SingletonBehaviour<uManager_script>.instance.playerObj.diamond = (int)userInfo["diamond"].i;
				//クレジット
				SingletonBehaviour<uManager_script>.instance.playerObj.credit = (int)userInfo["credit"].i;

				//ガレージレベル
				SingletonBehaviour<uManager_script>.instance.playerObj.garageLv = (int)userInfo["garageLevel"].i;

				//次の条件
				SingletonBehaviour<uManager_script>.instance.playerObj.garageNextLv = (int)userInfo["nextLevelUpCredit"].i;

				//経験値
				SingletonBehaviour<uManager_script>.instance.playerObj.exp = (int)userInfo["exp"].i;
				//次の経験地
				SingletonBehaviour<uManager_script>.instance.playerObj.expNext = (int)userInfo["maxExp"].i;

				//ランク
				SingletonBehaviour<uManager_script>.instance.playerObj.ranker = (int)userInfo["rankLv"].i;

				//ランクアップの功績が解放されているかどうかのチェック
				if (SingletonBehaviour<uManager_script>.instance.playerObj.exp >= SingletonBehaviour<uManager_script>.instance.playerObj.expNext)
					SingletonBehaviour<uManager_script>.instance.playerObj.rankerUnlocked = true;
				else
					SingletonBehaviour<uManager_script>.instance.playerObj.rankerUnlocked = false;

				//現在選択中の依頼IDのindex更新
				int id = SingletonBehaviour<uManager_script>.instance.plyCollection.questIdToIndex((int)userInfo["orderQuestId"].i);
				// The result of questIdToIndex replaces questIndex only when it is non-negative;
				// otherwise the old index stays.
				if (id >= 0)
				{
					SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.questIndex = id;
				}

				//依頼IDのIndexが範囲外の場合は末尾の依頼をインデックスにする
				if (SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.questIndex < 0)
				{
					// Falls back to the last single-player quest; for example, with 8 quests the
					// index becomes 7, and with none it becomes -1.
					SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.questIndex =
						SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList.Count - 1;
				}

				//-----ドライブマスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentDriveSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechDriveList[
						PartsIdToIndex(userInfo, "drivePartsId")
					];

				//-----頭マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentHeadSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechHeadList[
						PartsIdToIndex(userInfo, "headPartsId")
					];

				//-----胴体マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentBodySet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechBodyList[
						PartsIdToIndex(userInfo, "bodyPartsId")
					];

				//-----腕マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentArmSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechArmList[
						PartsIdToIndex(userInfo, "armPartsId")
					];

				//-----脚マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentLegSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechLegList[
						PartsIdToIndex(userInfo, "legPartsId")
					];

				//-----右武器マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentWepLSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechWepList[
						PartsIdToIndex(userInfo, "wepLPartsId")
					];

				//-----左武器マスタ更新
				SingletonBehaviour<uManager_script>.instance.mechCollection.currentWepRSet =
					SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechWepList[
						PartsIdToIndex(userInfo, "wepRPartsId")
					];

			}

			//お知らせフラグ回収
			_noticeIdResponse(json);
		}
		catch (System.NullReferenceException)
		{

			// Reports failure to the caller; nothing changed before the exception is rolled back.
			return false;
		}

		return true;
	}

	/// <summary>
	/// マスターバージョンをまとめてサーバーに送る
	/// </summary>
	public bool RequestMasterDataForm(JSONObject json)
	{
		//リストの取得
		JSONObject verList = JSONObject.arr;

		//マスター管理クラス
		int listBulk = masterTableInfo.Count;
		// Sends one entry per masterTableInfo row, with version 0 for tables not yet stored
		// locally. For example, table a stored at version 3 and table b not stored give
		// [{tableName:a,version:3},{tableName:b,version:0}].
		U_MasterData master = SingletonBehaviour<uManager_script>.instance.masterData;

		for (int i = 0; i < listBulk; i++)
		{
			//テーブル名
			string key = masterTableInfo[i].key;
			//JSONソリアライズ用の一時データ
			JSONObject verData = JSONObject.obj;

			//変数の初期化
			int info = 0;

			//マスター管理クラスからテーブル名でマスターデータを検索、存在しない場合はNullがはいる
			U_MasterData.Info arrayData = master.GetInfo(key);
			if (arrayData != null)
			{
				info = arrayData.ver;
			}

			//マスター情報の格納
			verData.AddField("tableName", key);
			verData.AddField("version", info);

			//リストに格納
			verList.Add(verData);
		}

		//サーバーに送る情報を格納
		json.AddField("masterVerList", verList);

		// Always true; the list is sent under masterVerList.
		return true;
	}

	/// <summary>
	/// Merges the server's master tables into local storage, then rebuilds the diamond and credit
	/// shop lists from whatever is stored, whether or not anything changed.
	/// </summary>
	public bool _FilterMasterData(JSONObject json)
	{
		try
		{
			var masterDataColl = json["masterDataInfo"];
			var iapManager = SingletonBehaviour<IAP_Manager>.instance;
			U_MasterData master = SingletonBehaviour<uManager_script>.instance.masterData;

			//リストから各IDを抜き出して回す
			var verList = json["masterVerList"];

			// verList gives the server's current version of each table. The table bodies come from
			// masterDataInfo, keyed by each masterTableInfo row's tableName rather than by its
			// key.
			int reQuest = verList.Count;
			bool doSave = false;

			for (int i = 0; i < reQuest; i++)
			{
				//サーバーから返された内容
				var verData = verList[i];

				string key = verData["tableName"].str;
				int ver = (int)verData["version"].i;

				//既存のテーブルから同出ものをさがす
				U_MasterData.Info dataHold = master.GetInfo(key);

				// Keys with no row in masterTableInfo are ignored.
				var masterTIble = masterTableInfo.Find(t => t.key == key);

				//テーブルを更新
				if (masterTIble != null)
				{
					//テーブルデータが存在しない場合は新規追加
					if (dataHold == null)
					{
						dataHold = new U_MasterData.Info();
						dataHold.key = key;
						dataHold.ver = ver;
						dataHold.jsonString = masterDataColl[masterTIble.tableName].ToString();
						master.dataList.Add(dataHold);
						// A table not yet stored is added at the server's version.
						doSave = true;
					}
					else if (dataHold.ver < ver)
					{
						// A stored table is replaced only when the server's version is higher; for
						// example, stored 3 and server 4 replaces it, while server 3 keeps it.
						dataHold.ver = ver;
						dataHold.jsonString = masterDataColl[masterTIble.tableName].ToString();
						doSave = true;
					}
				}
			}

			if (doSave)
			{
				// Saved once after the loop, and only if at least one table changed.
				DataFormat.SaveMasterData();
			}

			//ショップデータ更新

			//ダイヤのマスタ情報の抜き出し

			U_MasterData.Info shopCollection = master.GetInfo("mst_shop_diamond");
			// Runs only when a diamond table is stored; otherwise the existing product list stays
			// as it is.
			if (shopCollection != null)
			{
				var shopData = new JSONObject(shopCollection.jsonString, -2, false, false);

				int shopMaster = shopData.Count;
				List<shop_list_sobj.ProductInfo> newProduceList = new List<shop_list_sobj.ProductInfo>();
				for (int j = 0; j < shopMaster; j++)
				{
					var shopDataIndex = shopData[j];
					//商品名
					int goodsId = (int)shopDataIndex["goodsId"].i;
					// Example: goodsId 1007 gives product 7. Only the last three digits become the
					// product id in the list.
					int productId = goodsId % 1000;

					//0～4番は月額課金なのでショップのリストから除外する
					if (productId < 5) continue;

					// Looks up the current entry with the same numeric id so its icon carries
					// over; int.Parse requires every existing productId to be numeric.
					var holdData = iapManager.shopListObj.productList.Find(p => int.Parse(p.productId) == productId);

					var productId_sub_Class = new shop_list_sobj.ProductIdSubscription();
					// Both platform ids get the same productId string from the server.
					productId_sub_Class.android = shopDataIndex["productId"].str;
					productId_sub_Class.ios = shopDataIndex["productId"].str;

					shop_list_sobj.ProductInfo prodInfo = new shop_list_sobj.ProductInfo();
					prodInfo.productId = productId.ToString();
					prodInfo.productIdSubscription = productId_sub_Class;
					prodInfo.nbDiamond = (int)shopDataIndex["distCnt"].i;
					prodInfo.price = (int)shopDataIndex["price"].i;
					prodInfo.infoTitle = LocalizationHelper.GetTextByKey(LocCSV.Shop, goodsId.ToString());
					prodInfo.productType = ProductType.Consumable;

					if (holdData != null)
					{
						prodInfo.shopIcon = holdData.shopIcon;
					}
					else
					{
						// When no entry matches, the first icon of shopIconList is used, so that
						// list needs at least one icon.
						prodInfo.shopIcon = iapManager.shopListObj.shopIconList[0];
					}

					newProduceList.Add(prodInfo);
				}
				// The whole list is replaced, which drops any entry the master table no longer
				// contains.
				iapManager.shopListObj.productList = newProduceList;
			}

			//---------------------------------------------------------------------------------------------------------------
			U_MasterData.Info creditCollection = master.GetInfo("mst_shop_credit");

			if (creditCollection != null)
			{
				var creditData = new JSONObject(creditCollection.jsonString, -2, false, false);

				int creditMaster = creditData.Count;
				List<credit_list_sobj.ProductInfo> creditList = new List<credit_list_sobj.ProductInfo>();
				for (int k = 0; k < creditMaster; k++)
				{
					var creditDataIndex = creditData[k];

					credit_list_sobj.ProductInfo prodInfo = new credit_list_sobj.ProductInfo();

					// Credit goods keep the full goodsId, unlike the three-digit remainder used by
					// the diamond list, both for matching icons and as the localization key.
					int goodID = (int)creditDataIndex["goodsId"].i;

					var holdData = iapManager.creditShopList.productList.Find(p => int.Parse(p.productId) == goodID);

					prodInfo.productId = goodID.ToString();
					prodInfo.infoTitle = LocalizationHelper.GetTextByKey(LocCSV.Shop, goodID.ToString());
					prodInfo.nbCredit = (int)creditDataIndex["distCnt"].i;
					prodInfo.diaCost = (int)creditDataIndex["price"].i;

					if (holdData != null)
					{
						prodInfo.shopIcon = holdData.shopIcon;
					}
					else
					{
						//アイコンが見当たらなかった時はデフォルトを入れておく
						prodInfo.shopIcon = iapManager.creditShopList.shopIconList[0];
					}

					creditList.Add(prodInfo);
				}
				// Replaced as a whole, like the diamond list.
				iapManager.creditShopList.productList = creditList;
			}
		}
		catch (System.NullReferenceException)
		{
			return false;
		}

		return true;
	}

	public bool PurchaseIDFrom(JSONObject jSon, int itemID)
	{
		jSon.AddField("goodsId", itemID);
		return true;
	}

	/// <summary>
	/// Builds one receipt entry for the server from a Unity IAP Product. For iOS, the receipt's
	/// Payload string is sent unchanged, together with the transaction id held by IAP_Manager. For
	/// Android, the Payload is unescaped and parsed again so that its signature and json parts can
	/// be sent separately. Any other OS value adds only moneyType, and a NullReferenceException
	/// yields null.
	/// </summary>
	JSONObject CreateReceiptJson(Product product, U_Device_OSType osType)
	{
		try
		{
			JSONObject jSonObj = JSONObject.Create(JSONObject.Type.OBJECT);

			switch (osType)
			{
				case U_Device_OSType.ios:

					var appleData = JSONObject.Create(product.receipt, -2, false, false);
					var payload = appleData["Payload"];

					//@jsonというキー名にJSONオブジェクトを入れるとセットで認証していなくてもエラーになってしまう。
					jSonObj.SetField("purchaseTransactionId", SingletonBehaviour<IAP_Manager>.instance.GetTransactionId(product.definition.id));
					jSonObj.SetField("receipt", payload.str);
					break;

				case U_Device_OSType.android:

					var googleInfo = JSONObject.Create(product.receipt, -2, false, false);
					string autoPayload = googleInfo["Payload"].str;

					// The Android Payload arrives as escaped JSON text. \" becomes " first, then
					// \\ becomes \, after which the text parses as an object; for example,
					// {\"json\":\"x\"} becomes {"json":"x"}.
					autoPayload = autoPayload.Replace("\\\"", "\"");
					autoPayload = autoPayload.Replace("\\\\", "\\");
					var cutPayload = JSONObject.Create(autoPayload, -2, false, false);

					jSonObj.SetField("signature", cutPayload["signature"].str);
					jSonObj.SetField("purchaseResultJson", cutPayload["json"].str);

					break;
			}

			// The currency code comes from the product's store metadata, for every OS.
			jSonObj.SetField("moneyType", product.metadata.isoCurrencyCode);

			return jSonObj;
		}
		catch (System.NullReferenceException)
		{

			return null;
		}
	}

	protected bool PurchaseValidateFrom(JSONObject jSon, Product[] products, bool isArray)
	{
		try
		{
			// Converts the stored int osType to the enum; RequestBaseFrom writes android there
			// when the value is 0.
			U_Device_OSType os = (U_Device_OSType)
				System.Enum.ToObject(
					typeof(U_Device_OSType),
					SingletonBehaviour<uManager_script>.instance.deviceObj.osType
				);

			// Single mode uses only products[0]; the rest of the array is ignored.
			if (!isArray)
			{
				var jPay = CreateReceiptJson(products[0], os);
				// A failed receipt aborts the single request by returning false.
				if (jPay == null) return false;

				// Both platform fields are always present, with the other platform's field set to
				// null JSON.
				jSon.SetField("iosPurchase", os == U_Device_OSType.ios ? jPay : JSONObject.nullJO);
				jSon.SetField("androidPurchase", os == U_Device_OSType.android ? jPay : JSONObject.nullJO);
			}
			else
			{
				var jPays = JSONObject.arr;

				foreach (var prod in products)
				{
					var jPay = CreateReceiptJson(prod, os);
					// In list mode, failed receipts are skipped, so the list can be shorter than
					// products. PendingValidationResult returns false when the reply's count
					// differs from the product count.
					if (jPay == null)
						continue;

					jPays.Add(jPay);
				}

				jSon.SetField("iosPurchaseList", os == U_Device_OSType.ios ? jPays : JSONObject.nullJO);
				jSon.SetField("androidPurchaseList", os == U_Device_OSType.android ? jPays : JSONObject.nullJO);
			}

			return true;
		}
		catch (System.NullReferenceException)
		{
			return false;
		}
	}

	/// <summary>
	/// Reads the server's validation verdict and reports it through the callback, either once for a
	/// single purchase with a null product or once per pending product, in order.
	/// </summary>
	protected bool PendingValidationResult(JSONObject json, Product[] pendingProducts, System.Action<Product, DBServerResponse> responce)
	{
		try
		{
			U_Device_OSType os = (U_Device_OSType)
				System.Enum.ToObject(
					typeof(U_Device_OSType),
					SingletonBehaviour<uManager_script>.instance.deviceObj.osType
				);

			if (pendingProducts == null)
			{
				long dist = 0;

				if (SingletonBehaviour<uManager_script>.instance.deviceObj.osType == (int)U_Device_OSType.ios)
					dist = json["distIosPurchaseResult"]["status"].i;
				else if (SingletonBehaviour<uManager_script>.instance.deviceObj.osType == (int)U_Device_OSType.android)
					dist = json["distAndroidPurchaseResult"]["status"].i;

				// Status 1 and 2 mean Success and 3 means ValidationError. Anything else,
				// including the 0 left when osType is neither platform, means
				// ValidationNonCompletion.
				if (dist == 1 || dist == 2)
					responce(null, DBServerResponse.Success);
				else if (dist == 3)
					responce(null, DBServerResponse.ValidationError);
				else
					responce(null, DBServerResponse.ValidationNonCompletion);
			}
			else
			{
				// Any OS other than android reads the iOS list.
				JSONObject result =
					json[os == U_Device_OSType.android ? "distAndroidPurchaseResultList" : "distIosPurchaseResultList"];

				// Result i is paired with pendingProducts[i], so a count mismatch returns false
				// before any callback runs.
				if (result.Count != pendingProducts.Length)
					return false;

				for (int i = 0; i < pendingProducts.Length; i++)
				{
					var purch = result[i];

					var dist = purch["status"].i;

					if (dist == 1 || dist == 2)
						responce(pendingProducts[i], DBServerResponse.Success);
					else if (dist == 3)
						responce(pendingProducts[i], DBServerResponse.ValidationError);
					else
						responce(pendingProducts[i], DBServerResponse.ValidationNonCompletion);
				}
			}
		}
		catch (System.NullReferenceException)
		{
			return false;
		}

		return true;
	}

	//==================クエスト開始に速信=======================

	public bool QuestIDFrom(JSONObject jSon, bool isRetry, int questID, int eventId, int eventIncreaseCnt, List<string> unlockedQuest)
	{
		//----- リトライ
		jSon.AddField("isRetry", isRetry);

		//----- 依頼ID
		jSon.AddField("questId", questID);

		//----- シーズンID
		jSon.AddField("eventId", eventId);

		//----- シーズンカウント;
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- 解放リスト
		JSONObject jSonOpenQuestList = JSONObject.arr;

		// Each unlocked quest name gives its id from its last three characters; for example,
		// "quest_012" sends 12. A name shorter than three characters makes Substring throw, and an
		// empty list sends null JSON.
		if (unlockedQuest.Count > 0)
		{
			for (int i = 0; i < unlockedQuest.Count; i++)
			{
				JSONObject openList = JSONObject.Create(JSONObject.Type.OBJECT);

				//末尾の3文字を切り取る
				openList.SetField("questId", int.Parse(unlockedQuest[i].Substring(unlockedQuest[i].Length - 3)));

				jSonOpenQuestList.Add(openList);
			}
			jSon.SetField("openQuestList", jSonOpenQuestList);
		}
		else
		{
			jSon.SetField("openQuestList", JSONObject.nullJO);
		}

		Debug.Log("Quest Begin Send : " + jSon.ToString());

		return true;
	}

	public bool _QuestBeginResponse(JSONObject json)
	{
		// Stored as the JSON node's text and read back with long.Parse by the later quest
		// requests; for example, 123456 is kept as "123456".
		SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.singleTransactionId =
			json["singleTransactionId"].ToString();

		// In this reply, userData supplies only the event counters; _ToGarageQuestResponse reads
		// the same four fields.
		var userData = json["userData"];

		//----- イベント
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.eventId = (int)userData["openEventId"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasomCount = (int)userData["eventCnt"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasomNext = (int)userData["eventMaxCnt"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasonTimeOut = (int)userData["eventRemainSec"].i;

		return true;
	}

	//==================ガレージに速信=======================

	public bool ToGarageQuestFrom(JSONObject jSon, string singleTrans, int eventId, int eventIncreaseCnt, List<string> unlockedQuest)
	{
		// An empty or null transaction id is sent as 0; any other value must parse as a long.
		jSon.AddField("singleTransactionId", string.IsNullOrEmpty(singleTrans) ? 0 : long.Parse(singleTrans));

		jSon.AddField("eventId", eventId);
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- 解放リスト
		JSONObject jSonOpenQuestList = JSONObject.arr;

		// Unlocked quest names follow the last-three-character rule of QuestIDFrom.
		if (unlockedQuest.Count > 0)
		{
			for (int i = 0; i < unlockedQuest.Count; i++)
			{
				JSONObject openList = JSONObject.Create(JSONObject.Type.OBJECT);

				//末尾の3文字を切り取る
				openList.SetField("questId", int.Parse(unlockedQuest[i].Substring(unlockedQuest[i].Length - 3)));

				jSonOpenQuestList.Add(openList);
			}
			jSon.SetField("openQuestList", jSonOpenQuestList);
		}
		else
		{
			jSon.SetField("openQuestList", JSONObject.nullJO);
		}

		Debug.Log("Garage Return Send : " + jSon.ToString());

		return true;
	}

	/// <summary>
	/// Applies the same event update as _QuestBeginResponse, read from the garage reply.
	/// </summary>
	public bool _ToGarageQuestResponse(JSONObject json)
	{
		var userData = json["userData"];

		//----- イベント
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.eventId = (int)userData["openEventId"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasomCount = (int)userData["eventCnt"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasomNext = (int)userData["eventMaxCnt"].i;
		SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasonTimeOut = (int)userData["eventRemainSec"].i;

		Debug.Log("Garage Return Return : " + json.ToString());

		return true;
	}


	//==================クエスト終了 速信=======================

	public bool EndQuestFrom(JSONObject jSon, bool isRetry, string singleTrans
		, int eventId, int eventIncreaseCnt
		, int missionCount, int damageCnt, bool rankerDestroy
		, List<string> enmList, List<string> unlockedQuest
		)
	{
		//----- リトライ
		jSon.AddField("isRetry", isRetry);

		//----- シングル通信ID
		jSon.AddField("singleTransactionId", string.IsNullOrEmpty(singleTrans) ? 0 : long.Parse(singleTrans));

		//----- シーズンID
		jSon.AddField("eventId", eventId);

		//----- シーズンカウント	
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- ミッションカウント		
		jSon.AddField("missionCnt", missionCount);

		//----- ダメージカウント		
		jSon.AddField("damageCnt", damageCnt);

		//----- ランカー撃破フラグ		
		jSon.AddField("isDestroyRanker", rankerDestroy);

		//----- 撃破敵リスト
		JSONObject jSonEnmList = JSONObject.arr;

		//----- 解放リスト
		JSONObject jSonOpenQuestList = JSONObject.arr;

		if (enmList.Count > 0)
		{
			for (int i = 0; i < enmList.Count; i++)
			{
				// Each destroyed-enemy name is compared against every table entry by substring,
				// and each table name it contains adds that entry's id. A name can therefore add
				// several ids or none; for example, "AB_1" matches table names "AB" and "AB_1" and
				// adds two ids.
				for (int j = 0; j < SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs.Count; j++)
				{
					//Id内に名前が含まれる場合取得する
					if (enmList[i].Contains(SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].name))
					{
						JSONObject enemyList = JSONObject.Create(JSONObject.Type.OBJECT);

						enemyList.SetField("enemyId",
							SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].id);

						jSonEnmList.Add(enemyList);
					}
				}
			}
			// The array is set even when no name matched, which sends an empty array rather than
			// null JSON.
			jSon.SetField("destroyEnemyList", jSonEnmList);
		}
		else
		{
			jSon.SetField("destroyEnemyList", JSONObject.nullJO);
		}

		if (unlockedQuest.Count > 0)
		{
			for (int i = 0; i < unlockedQuest.Count; i++)
			{
				JSONObject openList = JSONObject.Create(JSONObject.Type.OBJECT);

				// Here the id is taken by removing "quest_" rather than by taking the last three
				// characters; for example, "quest_12" and "quest_012" both give 12.
				openList.SetField("questId", int.Parse(unlockedQuest[i].Replace("quest_", string.Empty)));

				jSonOpenQuestList.Add(openList);
			}
			jSon.SetField("openQuestList", jSonOpenQuestList);
		}
		else
		{
			jSon.SetField("openQuestList", JSONObject.nullJO);
		}

		Debug.Log("End Quest Return Send : " + jSon.ToString());

		return true;
	}

	//レスポンス
	public bool _EndQuestResponse(JSONObject json)
	{
		//----- 報酬金獲得
		int score = 0;

		////----- クエスト、グロボ報酬　
		if (canvas_script.instance)
		{
			// The result labels are written only when canvas_script.instance exists; otherwise
			// score stays 0.
			int baseReward = (int)json["winBasicCredit"].i;
			canvas_script.instance.resultSript.questBaseReward.text = baseReward.ToString();

			int questReward = (int)json["specialBonusCredit"].i;
			canvas_script.instance.resultSript.questAchieveReward.text = questReward.ToString();

			// The reward total is summed here from its two parts; for example, 300 basic and 50
			// bonus show 350.
			int rewardTotal = (int)json["winBasicCredit"].i + (int)json["specialBonusCredit"].i;
			canvas_script.instance.resultSript.rewardTotal.text = rewardTotal.ToString();
			//-----

			////----- 基地、弾薬持ち出し
			string symbol = "-";

			int baseCost = (int)json["repairCostCredit"].i;
			canvas_script.instance.resultSript.questBaseCost.text = symbol + baseCost.ToString();

			int amunitionCost = (int)json["ammunitionCostCredit"].i;
			canvas_script.instance.resultSript.questAmunitionCost.text = symbol + amunitionCost.ToString();

			// Costs are shown with a leading minus; for example, repair 40 and ammunition 10 show
			// "-50".
			int costth = (int)json["repairCostCredit"].i + (int)json["ammunitionCostCredit"].i;
			canvas_script.instance.resultSript.costTotal.text = symbol + costth.ToString();
			//--

			score = (int)json["totalCredit"].i;
			// The final amount shown is the server's totalCredit, not the difference of the two
			// totals above.
			canvas_script.instance.resultSript.totalReward.text = score.ToString() + " C";
		}

		// Called even without a canvas, in which case it receives 0.
		SingletonBehaviour<uManager_script>.instance.ScoreUpdate(score);

		//----- ユーザーについて
		SingletonBehaviour<uManager_script>.instance.playerObj.exp = json["afterExp"].f;
		// rankerUnlocked follows exp compared with expNext; for example, 120 against 100 unlocks
		// it, while 99 against 100 does not.
		SingletonBehaviour<uManager_script>.instance.playerObj.expNext = json["afterMaxExp"].f;
		SingletonBehaviour<uManager_script>.instance.playerObj.rankLevel = (int)json["afterRank"].i;

		if (SingletonBehaviour<uManager_script>.instance.playerObj.exp >= SingletonBehaviour<uManager_script>.instance.playerObj.expNext)
			SingletonBehaviour<uManager_script>.instance.playerObj.rankerUnlocked = true;
		else
			SingletonBehaviour<uManager_script>.instance.playerObj.rankerUnlocked = false;

		//ユーザー情報
		var userList = json["userInfo"];

		// Quest lists and unlocked logos are rebuilt the same way as in _FilterUserData, but only
		// when the reply carries userInfo. Unlike there, a missing field here is not caught.
		if (userList != null)
		{
			//クエスト情報取得
			var questInfo = userList["userQuestList"];

			//いったんリストをクリアする
			SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList.Clear();
			SingletonBehaviour<uManager_script>.instance.plyCollection.multiQuestIDList.Clear();

			//サーバー側のデータをリストに反映
			if (questInfo.Count > 0)
			{
				for (int i = 0; i < questInfo.Count; i++)
				{
					QuestParamInfo param = new QuestParamInfo();
					param.questID = (int)questInfo[i]["questId"].i;
					param.clearCount = (int)questInfo[i]["clearCnt"].i;
					param.playCount = (int)questInfo[i]["playCnt"].i;
					param.MissionProgressCount = (int)questInfo[i]["missionProgressCnt"].i;
					param.MissionTargetCount = (int)questInfo[i]["missionTargetCnt"].i;

					if (param.playCount > 0)
					{
						param._isNew = false;
					}
					else
					{
						param._isNew = true;
					}

					if (param.questID > 1000)
					{
						SingletonBehaviour<uManager_script>.instance.plyCollection.multiQuestIDList.Add(param);
					}
					else
					{
						SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList.Add(param);
					}
				}

				//次の参照クエストを決める
				int question = SingletonBehaviour<uManager_script>.instance.plyCollection.questIDList
					.FindIndex(q => q._isNew);

				//ニューフラグが立っていない場合検索結果がマイナス1になるので
				//最終確認機能は無しにする
				if (question >= 0)
					SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.questIndex = question;
			}

			//解放済シグマロゴ情報取得
			//isunlockedが0でない場合falgをonにしてシグマ・ロゴのスプライトをグレーに差し替えない
			var sigmaLogoInfo = userList["userIconList"];
			//サーバー側のデータをリストに反映
			SingletonBehaviour<uManager_script>.instance.plyCollection.sigmaLogo.Clear();

			if (sigmaLogoInfo.Count > 0)
			{
				for (int i = 0; i < sigmaLogoInfo.Count; i++)
				{
					int iconId = (int)sigmaLogoInfo[i]["iconId"].i;
					if (sigmaLogoInfo[i]["isUnlocked"].i != 0 && iconId < SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.sigmaLogo.Count)
						SingletonBehaviour<uManager_script>.instance.plyCollection.sigmaLogo.Add(
							SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.sigmaLogo[iconId]
						);
				}
			}
		}

		Debug.Log("End Quest Return Return : " + json.ToString());

		return true;
	}


	//==================ミッション更新中 速信=======================

	public bool missionProgressFrom(JSONObject jSon, string singleTrans
		, int eventId, int eventIncreaseCnt
		, int missionCount
		, int area, int section
		, List<string> enmList, List<string> unlockedQuest
		)
	{
		//----- シングル通信ID
		jSon.AddField("singleTransactionId", string.IsNullOrEmpty(singleTrans) ? 0 : long.Parse(singleTrans));

		//----- シーズンID
		jSon.AddField("eventId", eventId);

		//----- シーズンカウント	
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- ミッションカウント		
		jSon.AddField("missionCnt", missionCount);

		//----- エリア
		jSon.AddField("area", area);

		//----- セクション
		jSon.AddField("section", section);

		//----- 撃破敵リスト
		JSONObject jSonEnmList = JSONObject.arr;

		//----- 解放リスト
		JSONObject jSonOpenQuestList = JSONObject.arr;

		// Destroyed enemies are matched by substring, exactly as in EndQuestFrom.
		if (enmList.Count > 0)
		{
			for (int i = 0; i < enmList.Count; i++)
			{
				for (int j = 0; j < SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs.Count; j++)
				{
					//Id内に名前が含まれる場合取得する
					if (enmList[i].Contains(SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].name))
					{
						JSONObject enemyList = JSONObject.Create(JSONObject.Type.OBJECT);

						enemyList.SetField("enemyId",
							SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].id);

						jSonEnmList.Add(enemyList);
					}
				}
			}
			jSon.SetField("destroyEnemyList", jSonEnmList);
		}
		else
		{
			jSon.SetField("destroyEnemyList", JSONObject.nullJO);
		}

		// Unlocked quests use the last-three-character rule of QuestIDFrom, not the prefix removal
		// of EndQuestFrom.
		if (unlockedQuest.Count > 0)
		{
			for (int i = 0; i < unlockedQuest.Count; i++)
			{
				JSONObject openList = JSONObject.Create(JSONObject.Type.OBJECT);

				//末尾の3文字を切り取る
				openList.SetField("questId", int.Parse(unlockedQuest[i].Substring(unlockedQuest[i].Length - 3)));

				jSonOpenQuestList.Add(openList);
			}
			jSon.SetField("openQuestList", jSonOpenQuestList);
		}
		else
		{
			jSon.SetField("openQuestList", JSONObject.nullJO);
		}

		Debug.Log("Mission Progress Send : " + jSon.ToString());

		return true;
	}

	/// <summary>
	/// Only logs the reply; no state changes.
	/// </summary>
	public bool _MissionProgressResponse(JSONObject json)
	{
		Debug.Log("Mission Update Return : " + json.ToString());

		return true;
	}


	//==================マルチクエスト開始 速信=======================

	public bool MultiQuestIDFrom(JSONObject jSon, bool isRetry, int questID, string singleTrans
		, int eventId, int eventIncreaseCnt
		, int area, int section
		, List<string> enmList,
		List<string> unlockedQuest)
	{
		//----- リトライ
		jSon.AddField("isRetry", isRetry);

		//----- 依頼ID
		jSon.AddField("questId", questID);

		//----- シングル通信ID
		jSon.AddField("singleTransactionId", string.IsNullOrEmpty(singleTrans) ? 0 : long.Parse(singleTrans));

		//----- シーズンID
		jSon.AddField("eventId", eventId);

		//----- シーズンカウント
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- エリア
		jSon.AddField("area", area);

		//----- セクション
		jSon.AddField("section", section);

		//----- 撃破敵リスト
		JSONObject jSonEnmList = JSONObject.arr;

		//----- 解放リスト
		JSONObject jSonOpenQuestList = JSONObject.arr;

		// The enemy and unlock lists follow the same rules as in missionProgressFrom.
		if (enmList.Count > 0)
		{
			for (int i = 0; i < enmList.Count; i++)
			{
				for (int j = 0; j < SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs.Count; j++)
				{
					//Id内に名前が含まれる場合取得する
					if (enmList[i].Contains(SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].name))
					{
						JSONObject enemyList = JSONObject.Create(JSONObject.Type.OBJECT);

						enemyList.SetField("enemyId",
							SingletonBehaviour<enemiesId_table_list>.instance.enemiesTable.enemiesIDs[j].id);

						jSonEnmList.Add(enemyList);
					}
				}
			}
			jSon.SetField("destroyEnemyList", jSonEnmList);
		}
		else
		{
			jSon.SetField("destroyEnemyList", JSONObject.nullJO);
		}

		if (unlockedQuest.Count > 0)
		{
			for (int i = 0; i < unlockedQuest.Count; i++)
			{
				JSONObject openList = JSONObject.Create(JSONObject.Type.OBJECT);

				//末尾の3文字を切り取る
				openList.SetField("questId", int.Parse(unlockedQuest[i].Substring(unlockedQuest[i].Length - 3)));

				jSonOpenQuestList.Add(openList);
			}
			jSon.SetField("openQuestList", jSonOpenQuestList);
		}
		else
		{
			jSon.SetField("openQuestList", JSONObject.nullJO);
		}

		Debug.Log("Multi Quest Innit Request : " + jSon.ToString());

		return true;
	}

	public bool _MultiQuestResponse(JSONObject json)
	{
		// Kept as text. MultiQuestEndFrom parses it with long.Parse and no empty check, so this
		// reply must be handled before that request is built, or the parse throws.
		SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.multiTransactionId =
			json["multiTransactionId"].ToString();

		Debug.Log("Multi Quest Innit Return : " + json.ToString());

		return true;
	}


	//==================マルチクエスト終了 速信=======================

	public bool MultiQuestEndFrom(JSONObject jSon, bool isRetry, string singleTrans, string multiTrans,
		int eventId, int eventIncreaseCnt, int damageCnt,
		int enemyKillCredit, int enemyKillExp
		)
	{
		//----- リトライ
		jSon.AddField("isRetry", isRetry);

		//----- シングル通信ID
		jSon.AddField("singleTransactionId", string.IsNullOrEmpty(singleTrans) ? 0 : long.Parse(singleTrans));

		//----- マルチ通信ID
		jSon.AddField("multiTransactionId", long.Parse(multiTrans));

		//----- シーズンID
		jSon.AddField("eventId", eventId);

		//----- シーズンカウント
		jSon.AddField("eventIncreaseCnt", eventIncreaseCnt);

		//----- ダメージカウント		
		jSon.AddField("damageCnt", damageCnt);

		//----- 敵撃破加算クレジット
		jSon.AddField("enemyKillScoreCredit", enemyKillCredit);

		//----- 敵撃破加算経験値
		jSon.AddField("enemyKillScoreExp", enemyKillExp);

		// The multiplayer end request carries the client's kill credit and experience totals, and
		// no enemy or unlock lists.
		Debug.Log("Multi Quest End Innit Request : " + jSon.ToString());

		return true;
	}

	/// <summary>
	/// Fills the same result labels as _EndQuestResponse and updates the score, but leaves
	/// experience, rank and quest lists unchanged.
	/// </summary>
	public bool _EndMultiQuestResponse(JSONObject json)
	{
		//----- 報酬金獲得
		int score = 0;

		if (canvas_script.instance)
		{
			//----- クエスト、グロボ報酬　
			canvas_script.instance.resultSript.questBaseReward.text = ((int)json["winBasicCredit"].i).ToString();
			canvas_script.instance.resultSript.questAchieveReward.text = ((int)json["specialBonusCredit"].i).ToString();
			canvas_script.instance.resultSript.rewardTotal.text = ((int)json["winBasicCredit"].i
				+ (int)json["specialBonusCredit"].i).ToString();
			//-----

			//----- 基地、弾薬持ち出し
			string symbol = "-";
			canvas_script.instance.resultSript.questBaseCost.text = symbol + ((int)json["repairCostCredit"].i).ToString();
			canvas_script.instance.resultSript.questAmunitionCost.text = symbol + ((int)json["ammunitionCostCredit"].i).ToString();
			canvas_script.instance.resultSript.costTotal.text = symbol + ((int)json["repairCostCredit"].i
				+ (int)json["ammunitionCostCredit"].i).ToString();
			//--

			score = (int)json["totalCredit"].i;

			canvas_script.instance.resultSript.totalReward.text = score.ToString() + " C";
		}

		// As in _EndQuestResponse, this receives 0 when no canvas exists.
		SingletonBehaviour<uManager_script>.instance.ScoreUpdate(score);

		Debug.Log("End Multi Quest Return Return : " + json.ToString());

		return true;
	}

	// UniStoreServer専用リクエスト
	public bool buyCreditFrom(JSONObject jSon, int goodID)
	{
		jSon.AddField("goodsId", goodID);
		Debug.Log("Buy Creadit Send : " + jSon.ToString());
		return true;
	}

	public bool _buyCreditResponse(JSONObject json)
	{
		// Credit is set to the server's balance after the purchase rather than adjusted locally.
		SingletonBehaviour<uManager_script>.instance.playerObj.credit = (int)json["afterCredit"].i;
		Debug.Log("Buy Creadit Return : " + json.ToString());

		return true;
	}

	// UniStoreServer専用リクエスト
	public bool buyPartFrom(JSONObject jSon, int goodID)
	{
		jSon.AddField("goodsId", goodID);
		Debug.Log("Buy Part Send : " + jSon.ToString());
		return true;
	}

	public bool _buyPartResponse(JSONObject json)
	{
		// Reports success without reading the reply.
		return true;
	}

	public bool setPartFrom(JSONObject jSon, int partID, int wepType)
	{
		jSon.AddField("partsId", partID);
		jSon.AddField("weaponType", wepType);
		Debug.Log("Set Part Send : " + jSon.ToString());
		return true;
	}

	public bool _setPartResponse(JSONObject json)
	{
		Debug.Log("Set Part Return : " + json.ToString());
		// Applies the equipped parts from userData with the same PartsIdToIndex lookups as
		// _FilterUserData. There is no catch here, so a missing field throws to the caller.
		var userInfo = json["userData"];

		//-----ドライブマスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentDriveSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechDriveList[PartsIdToIndex(userInfo, "drivePartsId")];

		//-----頭マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentHeadSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechHeadList[PartsIdToIndex(userInfo, "headPartsId")];

		//-----胴体マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentBodySet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechBodyList[PartsIdToIndex(userInfo, "bodyPartsId")];

		//-----腕マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentArmSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechArmList[PartsIdToIndex(userInfo, "armPartsId")];

		//-----脚マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentLegSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechLegList[PartsIdToIndex(userInfo, "legPartsId")];

		//-----右武器マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentWepLSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechWepList[PartsIdToIndex(userInfo, "wepLPartsId")];

		//-----左武器マスタ更新
		SingletonBehaviour<uManager_script>.instance.mechCollection.currentWepRSet =
SingletonBehaviour<uManager_script>.instance.shopCollectionHolder.mechWepList[PartsIdToIndex(userInfo, "wepRPartsId")];
		return true;
	}

	// UniStoreServer専用リクエスト
	public bool changeNameFrom(JSONObject jSon, string newNAme)
	{
		jSon.AddField("playerName", newNAme);
		Debug.Log("Change Name Send : " + jSon.ToString());
		return true;
	}

	public bool _changeNameResponse(JSONObject json)
	{
		var userData = json["userData"];
		// Takes the name from the server reply rather than the value that was sent.
		SingletonBehaviour<uManager_script>.instance.playerObj.playerName = userData["playerName"].str;
		Debug.Log("Change Name Return : " + json.ToString());
		return true;
	}

	// UniStoreServer専用リクエスト
	public bool changeIconFrom(JSONObject jSon, int newIconId)
	{
		jSon.AddField("iconId", newIconId);
		Debug.Log("Change Icon Send : " + jSon.ToString());
		return true;
	}

	public bool _changeIconResponse(JSONObject json)
	{
		// Only logs the reply; the current logo is not changed here.
		Debug.Log("Change Icon Return : " + json.ToString());
		return true;
	}

	// UniStoreServer専用リクエスト
	public bool registerAccountFrom(JSONObject jSon, string mail, string password)
	{
		jSon.AddField("mailAddress", mail);
		jSon.AddField("password", password);
		// Unlike most senders, this does not log the body, so the password stays out of the log.
		Debug.Log("Register Account Send");
		return true;
	}

	public bool _registerAccountResponse(JSONObject json)
	{
		Debug.Log("Transfer Data Return : " + json.ToString());
		return true;
	}

	// UniStoreServer専用リクエスト
	public bool changePassFrom(JSONObject jSon, string oldPass, string newPass)
	{
		jSon.AddField("oldPassword", oldPass);
		jSon.AddField("newPassword", newPass);
		// As with account registration, only a label is logged, so neither password reaches the
		// log.
		Debug.Log("Change Pass Send");
		return true;
	}

	public bool _changePassResponse(JSONObject json)
	{
		Debug.Log("Change Pass Return : " + json.ToString());
		return true;
	}

	// UniStoreServer専用リクエスト
	public bool transferGameDataFrom(JSONObject jSon, string mailAddress, string password)
	{
		// The current device name is sent along with the credentials; the log line below also
		// leaves out the body.
		jSon.AddField("deviceName", SystemInfo.deviceName);
		jSon.AddField("mailAddress", mailAddress);
		jSon.AddField("password", password);
		Debug.Log("Transfer Data Send");
		return true;
	}

	public bool _transferdataResponse(JSONObject json)
	{
		// DataFormat.Reset runs before the new ids and agreement flag are written, and
		// DataFormat.Save runs after them, so the save holds the transferred account's ids.
		DataFormat.Reset();
		// ゲーム側のデータを更新する
		SingletonBehaviour<uManager_script>.instance.deviceObj.userID = (int)json["userId"].i;
		SingletonBehaviour<uManager_script>.instance.deviceObj.encryptUserID = json["encryptUserId"].str;
		SingletonBehaviour<uManager_script>.instance.deviceObj.agreement = true;
		DataFormat.Save();

		Debug.Log("Transfer Data Return : " + json.ToString());
		return true;
	}

	/// <summary>
	/// Joins the ids of read notices with "|" and no trailing separator; for example, [3, 7, 9]
	/// sends "3|7|9", a single id 5 sends "5", and an empty list sends null JSON.
	/// </summary>
	public bool noticeIdFrom(JSONObject jSon, List<int> noticeId)
	{
		//----- 既読したお知らせリスト
		string noticeIdList = string.Empty;

		if (noticeId.Count > 0)
		{
			for (int i = 0; i < noticeId.Count; i++)
			{
				if (i < noticeId.Count - 1)
				{
					//連結
					noticeIdList += noticeId[i] + "|";
				}
				else
				{
					noticeIdList += noticeId[i];
				}
			}

			jSon.SetField("noticeIdList", noticeIdList);
		}
		else
		{
			jSon.SetField("noticeIdList", JSONObject.nullJO);
		}

		Debug.Log("Notice Id Send : " + jSon.ToString());

		return true;
	}

	/// <summary>
	/// Each noticeId in userInfo.userCheckNoticeList clears isNew on the local news entry with that
	/// id, and ids with no local entry are skipped. _FilterUserData also calls this, inside its try
	/// block.
	/// </summary>
	public bool _noticeIdResponse(JSONObject json)
	{
		//----- フラグを返してもらう
		var userList = json["userInfo"];

		// News NEW-Flagsを更新
		//===============================================================================
		JSONObject notice = userList["userCheckNoticeList"];
		if (notice != null && notice.Count > 0)
		{
			news_Sobj newsInfo = SingletonBehaviour<uManager_script>.instance.myNewsInfo;
			for (int i = 0; i < notice.Count; i++)
			{
				int noticeId = (int)notice[i]["noticeId"].i;

				// Find returns only the first entry with the id, so any later duplicates keep
				// their flag.
				NewsInfo num = newsInfo.myNews.Find(n => n.news_ID == noticeId);
				if (num != null)
				{
					num.isNew = false;
				}
			}
		}
		//===============================================================================

		Debug.Log("Notice Id Return : " + json.ToString());

		return true;
	}

}
