/*
 * Drives the whole game scene by scene through a scripted host and checks what the player would
 * see and what the test server stores. Play gives each test a fresh world and server. Intro, Boot
 * and Login are the fixed steps every test repeats: start the app, reach the start screen, then
 * accept the terms if asked and reach the hangar's title menu. Calling Intro or Boot again inside
 * one test simulates a restart, so saved preferences and server state from the earlier run carry
 * over. Everything runs on one static world, which is why tests may not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameWorld;

// The game started from the example scene files (example/) against the server stand-in,
// as a player goes from the intro to the start screen, the terms, the log-in and the hangar's title menu.
public class StartAccountTests
{
	// A new world (no saved data) and a new server for the test.
	static void Play(Action test)
	{
		// The world is reset before the server starts, so nothing saved by an earlier test is seen
		// by this one.
		GameWorld.New();
		GameWorld.StartServer();
		try { test(); }
		finally { StandardPurchasingModule.payForTests = false; }
	}

	// One start of the app: the world is emptied (saved data kept), a host runs each loaded scene's example
	// file, IntroLogo_000 makes the managers, which are pointed at the test's server and the bundle folder.
	static Host Intro()
	{
		// The loop and loader are cleared so objects and pending loads from a previous start in
		// the same test do not run into this one.
		PlayerLoop.Reset();
		GameWorld.ResetLoader();
		// The news bundle is unloaded so each start loads it again and sees the read state as it
		// was last saved.
		AssetBundleManager.UnloadAssetBundle("notice/mynews");
		var host = new Host(Example) { output = TextWriter.Null };
		SceneManager.LoadScene("IntroLogo_000");
		// The managers exist only after IntroLogo_000 has run a frame, so the two Set calls below
		// must come after this frame.
		PlayerLoop.RunFrame(1f / 30f);
		// Without this, database calls would not reach the server started by Play.
		host.Set("SystemManagers:DB_Manager.URL_Header", GameWorld.ServerUrl);
		host.Set("SystemManagers:Collection_Reference.bundleUrlDebug", Application.dataPath + "/AssetBundles/");
		return host;
	}

	// ... and frames run until the start screen.
	static Host Boot()
	{
		var host = Intro();
		// Both conditions are needed: the scene can be active before its StartScreen object
		// exists.
		Assert.True(GameWorld.RunUntil(() => Active == "Start_TopScreen_000" && host.TryFindObject("StartScreen") != null));
		PlayerLoop.RunFrame(1f / 30f);
		return host;
	}

	// Accepts the terms when they are shown, presses Start and waits for the hangar's title menu.
	static void Login(Host host)
	{
		// The terms canvas appears only while the saved device data lacks the agreement; after a
		// start with it accepted there is no canvas, so this step is skipped.
		if (host.TryFindObject("AgreementCanvas(Clone)") != null)
		{
			// The check box must be on before AgreementCheck is called; until then the OK button's
			// mask stays shown.
			host.Set("AgreementCanvas(Clone)/Panel/CheckBox:Toggle.isOn", "true");
			host.Call("AgreementCanvas(Clone):agreement_script.AgreementCheck", None);
			PlayerLoop.RunFrame(1f / 30f);
		}
		host.Call("StartScreen:start_topScreen_menu.OnLogin", None);
		// The first log-in of a new player creates the account on the server before the hangar
		// loads, so this wait allows more frames than the others.
		Assert.True(GameWorld.RunUntil(() => Active == "Hangar_000" && host.TryFindObject("TitleCanvas/Title") != null, 6000));
		PlayerLoop.RunFrame(1f / 30f);
	}

	static T Get<T>(Host host, string path) where T : Component => host.FindComponent<T>(path);

	// The server error dialog on screen (a closed one stays hidden in the scene).
	static text_msg_box_script Dialog() =>
		UnityEngine.Object.FindObjectsOfType<text_msg_box_script>().FirstOrDefault(d => d.name == "ErrorDialog(Clone)");

	static text_msg_box_script WaitDialog(string code)
	{
		// Dialog is searched again on every call because the dialog object is created
		// asynchronously after the server replies.
		Assert.True(GameWorld.RunUntil(() => Dialog() != null));
		// The info box holds only the code, for example "Code: 301"; the readable message is in
		// messageBox.
		Assert.Equal(code, Dialog().messageInfoBox.text);
		return Dialog();
	}

	[Fact]
	public void TheIntroLoadsTheStartScreenThroughTheLoadScreen()
	{
		// Logged collects the log lines written while the test runs, so the analytics event can be
		// checked after the scenes have loaded.
		var lines = Logged(() => Play(() =>
		{
			var host = Intro();
			Assert.True(GameWorld.RunUntil(() => Active == "LoadScreen"));
			// The bar's fill follows loadFloat: after one frame at 0.5 the image's fillAmount is
			// expected to be 0.5 too.
			loading_scn_script.instance.loadFloat = 0.5f;
			PlayerLoop.RunFrame(1f / 30f);
			Assert.Equal(0.5f, Get<Image>(host, "LoadCanvas/loading_bar").fillAmount);
			Assert.True(GameWorld.RunUntil(() => Active == "Start_TopScreen_000"));
			Assert.Equal(SceneList.Start_TopScreen_000, loading_scn_script.instance.currentLoadedScene);
		}));
		Assert.Contains(lines, l => l.Contains("Analytics: sceneChange {sceneName=Start_TopScreen_000}"));
	}

	[Fact]
	public void TheAcceptedTermsAreSavedAndLoadedAtTheNextStart() => Play(() =>
	{
		var host = Boot();
		// The canvas is found while its first child is still hidden, so the wait below is on that
		// child becoming active, not on the canvas.
		var canvas = host.FindObject("AgreementCanvas(Clone)");
		Assert.True(GameWorld.RunUntil(() => canvas.transform.GetChild(0).gameObject.activeSelf));
		Assert.StartsWith("利用規約", Get<Text>(host, "AgreementCanvas(Clone)/Panel/Frame/Text").text);
		var mask = host.FindObject("AgreementCanvas(Clone)/Panel/OkButton/Mask");
		Assert.True(mask.activeSelf);
		host.Set("AgreementCanvas(Clone)/Panel/CheckBox:Toggle.isOn", "true");
		PlayerLoop.RunFrame(1f / 30f);
		Assert.False(mask.activeSelf);
		host.Call("AgreementCanvas(Clone):agreement_script.AgreementCheck", None);
		// The device entry is stored encrypted: the raw pref must not contain the key name, while
		// its decrypted JSON must hold "agreement":true.
		Assert.DoesNotContain("agreement", PlayerPrefs.GetString("device"));
		Assert.Contains("\"agreement\":true", StringEncryptor.Decrypt(PlayerPrefs.GetString("device")));

		// A second Boot is a restart; the agreement comes back from the saved prefs, so no terms
		// canvas appears and Start is shown at once.
		host = Boot();
		Assert.True(uManager_script.instance.deviceObj.agreement);
		Assert.Null(host.TryFindObject("AgreementCanvas(Clone)"));
		Assert.True(host.FindObject("StartScreen/startButton").activeSelf);
	});

	[Fact]
	public void ANewPlayerGetsAUserIdAndLandsInTheHangar_TheNextStartLogsTheSameUserIn() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var u = uManager_script.instance;
		// The first log-in assigns a non-zero user ID and a non-empty device key; both are kept
		// and compared after the restart.
		int id = u.deviceObj.userID;
		string key = u.deviceKey.key;
		Assert.NotEqual(0, id);
		Assert.NotEmpty(key);
		Assert.True(u.mechCollectionLoaded && u.playerObj.isTutorial);
		Assert.Equal(11000, u.mechColectHolder.currentHeadSet.shopID);
		Assert.Equal("wep_000", u.mechColectHolder.currentWepRSet.name);
		// The emblem logos load asynchronously after the hangar appears, so the test waits for all
		// three before checking their names.
		Assert.True(GameWorld.RunUntil(() => u.plyCollectionHolder.sigmaLogo.Count == 3));
		Assert.Equal(new[] { "sigma_000", "sigma_001", "sigma_002" }, u.plyCollectionHolder.sigmaLogo.Select(s => s.name));
		Assert.Equal(3000, u.playerObj.credit);

		host = Boot();
		Login(host);
		Assert.Equal(id, uManager_script.instance.deviceObj.userID);
		Assert.Equal(key, uManager_script.instance.deviceKey.key);
		// The restart must log in the existing user, not register a new one, so no user with the
		// next ID exists on the server.
		Assert.Null(ServerUser(id + 1));
	});

	[Fact]
	public void TheTitleMenuSendsReadNoticesOnClosingTheOptions_OpensTheGarageAndTheLobby() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var option = Get<option_script>(host, "TitleCanvas/Title/optionScreen");
		host.Call("TitleCanvas/Title:titleMenu_script.OnOption", None);
		PlayerLoop.RunFrame(1f / 30f);
		// A slider value of 0.5 is saved as -40 in plyInfo, as the assert after OnOptionBack
		// expects.
		option.masterVolume.value = 0.5f;
		PlayerLoop.RunFrame(1f / 30f);
		// Opening the roadmap and banner 1 marks notices as read; they are sent to the server only
		// when the options are closed.
		option.OnRoadMap_Select();
		option.OnBanner_Open(1);
		host.Call("TitleCanvas/Title:titleMenu_script.OnOptionBack", None);
		Assert.Contains("\"masterVolume\":-40", StringEncryptor.Decrypt(PlayerPrefs.GetString("plyInfo")));
		Assert.True(GameWorld.RunUntil(() => !option.gameObject.activeSelf));
		host = Boot();
		Login(host);
		// Banner index 1 is notice ID 2, so after the restart myNews[1] is no longer new and the
		// server holds exactly { 2 }.
		Assert.False(uManager_script.instance.myNewsInfo.myNews[1].isNew);
		Assert.Equal(new[] { 2 }, ServerUser(uManager_script.instance.deviceObj.userID).ReadNotices);

		host.Call("TitleCanvas/Title:titleMenu_script.OnPlay", None);
		Assert.True(GameWorld.RunUntil(() => host.FindObject("HangarCanvas").activeSelf));
		// Opening the garage sets isGameInnit on the player.
		Assert.True(uManager_script.instance.playerObj.isGameInnit);
		host.Call("TitleCanvas/Title:titleMenu_script.OnMultiPlay", None);
		Assert.True(GameWorld.RunUntil(() => Active == "NetworkLobby"));
	});

	[Fact]
	public void TheAccountIsRegistered_ItsPasswordChanged_AndAnotherDeviceTakesItOver() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var u = uManager_script.instance;
		int id = u.deviceObj.userID;
		host.Call("TitleCanvas/Title:titleMenu_script.OnDeviceMenu", None);
		Assert.Equal(id.ToString(), Get<Text>(host, "TitleCanvas/Title/deviceKeyField").text);

		host.Call("TitleCanvas/Title:titleMenu_script.OnRegisterAccMenu", None);
		host.Set("TitleCanvas/Title/emailField:InputField.text", "pilot@example.com");
		host.Set("TitleCanvas/Title/passField:InputField.text", "pass1");
		PlayerLoop.RunFrame(1f / 30f);
		Assert.True(Get<Button>(host, "TitleCanvas/Title/registerOkButton").interactable);
		host.Call("TitleCanvas/Title:titleMenu_script.OnRegisterAccConfirm", None);
		Assert.True(GameWorld.RunUntil(() => u.userObj.uEmail == "pilot@example.com"));
		Assert.Equal("pass1", ServerUser(id).Password);

		// Once an email is registered, the same menu opens the password change screen instead of
		// registration.
		host.Call("TitleCanvas/Title:titleMenu_script.OnRegisterAccMenu", None);
		Assert.True(host.FindObject("TitleCanvas/Title/changePassScreen").activeSelf);
		host.Set("TitleCanvas/Title/oldPassField:InputField.text", "wrong");
		host.Set("TitleCanvas/Title/newPassField:InputField.text", "pass2");
		host.Call("TitleCanvas/Title:titleMenu_script.OnChangePassConfirm", None);
		// A wrong old password gives error code 301 and leaves the server's password unchanged;
		// the dialog must be closed before trying again.
		WaitDialog("Code: 301")._OnClose();
		Assert.Equal("pass1", ServerUser(id).Password);
		host.Set("TitleCanvas/Title/oldPassField:InputField.text", "pass1");
		host.Call("TitleCanvas/Title:titleMenu_script.OnChangePassConfirm", None);
		Assert.True(GameWorld.RunUntil(() => u.userObj.uPassword == "pass2"));
		Assert.Equal("pass2", ServerUser(id).Password);

		// Another device: no saved data, a new player of its own, then the take-over.
		Directory.Delete(Application.persistentDataPath, true);
		host = Boot();
		Login(host);
		Assert.NotEqual(id, uManager_script.instance.deviceObj.userID);
		host.Call("TitleCanvas/Title:titleMenu_script.OnLoadAccMenu", None);
		host.Set("TitleCanvas/Title/emailAccField:InputField.text", "pilot@example.com");
		host.Set("TitleCanvas/Title/passAccField:InputField.text", "pass2");
		// Logging in with the email and the changed password replaces this device's user ID with
		// the registered one.
		host.Call("TitleCanvas/Title:titleMenu_script.OnLoadAccConfirm", None);
		Assert.True(GameWorld.RunUntil(() => host.FindObject("TitleCanvas/Title/messageScreen").activeSelf));
		Assert.Equal(id, uManager_script.instance.deviceObj.userID);
		host.Call("TitleCanvas/Title/messageScreen:text_msg_box_script._OnClose", None);
		// Closing the message sends the app back to the start screen, and the server now links the
		// account to this device's key.
		Assert.True(GameWorld.RunUntil(() => Active == "Start_TopScreen_000" && host.TryFindObject("StartScreen") != null));
		Assert.Equal(id, uManager_script.instance.deviceObj.userID);
		Assert.Equal(id, ServerUser(id).Id);
		Assert.Equal(uManager_script.instance.deviceKey.key, ServerUser(id).DeviceKey);
	});

	[Fact]
	public void OptionSlidersSetTheMixer_NewsRowsAndBannersComeFromTheNews_AReadNoticeIsMarked() => Play(() =>
	{
		var host = Boot();
		Login(host);
		host.Call("TitleCanvas/Title:titleMenu_script.OnOption", None);
		PlayerLoop.RunFrame(1f / 30f);
		// Each slider step of 0.25 is 20 on the mixer: 0.75, 0.5 and 0.25 give -20, -40 and -60,
		// both in the saved volumes and in the mixer.
		host.Set("TitleCanvas/Title/optionScreen/masterVolume:Slider.value", "0.75");
		host.Set("TitleCanvas/Title/optionScreen/bgmVolume:Slider.value", "0.5");
		host.Set("TitleCanvas/Title/optionScreen/voiceVolume:Slider.value", "0.25");
		// Several frames are run so each slider's change reaches both the player's settings and
		// the mixer.
		PlayerLoop.Run(0.1f);
		var volume = uManager_script.instance.playerObj.volumeSet;
		Assert.Equal(new[] { -20f, -40f, -60f }, new[] { volume.masterVolume, volume.bgmVolume, volume.voiceVolume });
		var mixer = mixer_manager_script.instance.masterMixer;
		float Mixer(string name) { Assert.True(mixer.GetFloat(name, out float v)); return v; }
		Assert.Equal(new[] { -20f, -40f, -60f }, new[] { Mixer("Track_Master_Volume"), Mixer("Bgm_Volume"), Mixer("Voice_Volume") });

		var option = Get<option_script>(host, "TitleCanvas/Title/optionScreen");
		option.OnRoadMap_Select();
		Assert.Equal(3, option._newsList.Count);
		Assert.Equal(3, Get<news_comunity_info_script>(host, "TitleCanvas/NewsBanners").banners.Count);
		PlayerLoop.RunFrame(1f / 30f);
		// Clicking the first news row marks notice ID 1, which is myNews[0]: here too the index is
		// one less than the ID.
		host.Run("click TitleCanvas/Title/optionScreen/newsHolder/NewsTab(Clone)/Select");
		Assert.Equal(new[] { 1 }, option.noticeConfirmID);
		Assert.False(uManager_script.instance.myNewsInfo.myNews[0].isNew);
		Assert.StartsWith("本日よりサービスを開始しました。", Get<news_canvas_info_script>(host, "TitleCanvas/Title/optionScreen/newsScreen").newsDescription.text);
	});

	[Fact]
	public void TheHeaderChangesNameAndEmblemOnTheServer_AndShowsThePlayerStats() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var u = uManager_script.instance;
		// A new player starts with isTutorial set (see the log-in test); it is cleared here before
		// the garage is opened.
		u.playerObj.isTutorial = false;
		host.Call("TitleCanvas/Title:titleMenu_script.OnPlay", None);
		Assert.True(GameWorld.RunUntil(() => host.FindObject("HangarCanvas").activeSelf));
		PlayerLoop.RunFrame(1f / 30f);
		var header = Get<header_player_script>(host, "HangarCanvas/Header");
		header.plyStats_OnPullDown();
		// Expected starting stats: rank 1, 0 of 100 experience, 100 diamonds and 3000 credits.
		Assert.Equal(new[] { "1", "0 / 100", "100", "3000" }, new[] { header.rankLevel.text, header.expValue.text, header.diamondR.text, header.creditR.text });

		header.plyStats_OnNameInput();
		header.plyNameField.text = "Ace";
		header.plyStats_OnNameInputSave();
		Assert.True(GameWorld.RunUntil(() => header.userName.text == "Ace"));
		Assert.Equal("Ace", header.playerName.text);
		Assert.Equal("Ace", ServerUser(u.deviceObj.userID).Name);

		header.plyStats_OnIconInput();
		var tab = header.emblemIconList[2].GetComponent<logo_tab_script>();
		// The tab is made the event system's selection and then clicked, as a pointer click would
		// do, before the choice is saved.
		EventSystem.current.SetSelectedGameObject(tab.button.gameObject);
		tab.button.onClick.Invoke();
		header.plyStats_OnIconInputSave();
		// Choosing the third emblem saves sigma_002 locally and icon 2 on the server.
		Assert.True(GameWorld.RunUntil(() => u.mechCollection.currentSigma == "sigma_002"));
		Assert.Equal("Raven", u.currentSigmaInfo.logoTitle);
		Assert.Equal("Raven", u.playerObj.sigmaName);
		Assert.Equal(2, ServerUser(u.deviceObj.userID).Icon);
	});

	[Fact]
	public void ADiamondPurchaseIsUnpaid_AnUnknownProductFails_APaidOneIsValidatedAndConfirmed() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var iap = IAP_Manager.instance;
		var failed = new List<string>();
		var results = new List<(string, DBServerResponse)>();
		iap.actionPurchaseFailed += (id, reason) => failed.Add(id + ":" + reason);
		iap.actionPurchaseResult += (id, response) => results.Add((id, response));

		// Without payForTests the store declines the payment, so product 5 fails through
		// actionPurchaseFailed and never reaches the results.
		iap.BuyProductID("5");
		Assert.Equal(new[] { "5:PaymentDeclined" }, failed);
		// An unknown product is not a payment failure: it arrives through actionPurchaseResult
		// with UnknownError.
		iap.BuyProductID("99");
		Assert.Equal(("99", DBServerResponse.UnknownError), results.Single());

		StandardPurchasingModule.payForTests = true;
		iap.BuyProductID("6");
		// The paid purchase is validated with the server asynchronously, so the test waits for the
		// second result.
		Assert.True(GameWorld.RunUntil(() => results.Count == 2));
		Assert.Equal(("6", DBServerResponse.Success), results[1]);
		Assert.False(iap.IsPendingProduct("6"));
		// The server's 100 starting diamonds plus the 550 that product 6 is expected to add.
		Assert.Equal(100 + 550, ServerUser(uManager_script.instance.deviceObj.userID).Diamond);
	});

	[Fact]
	public void AServerErrorShowsItsMessageAndCode_OkGoesToTheTitleWhenTheServerSaysSo() => Play(() =>
	{
		var host = Boot();
		Login(host);
		var db = DB_Manager.instance;
		var result = DBServerResponse.None;
		// A 20-character name is refused by the server with code 300; the callback gets Error.
		db.StartCoroutine(db._changeName(new string('x', 20), r => result = r));
		var dialog = WaitDialog("Code: 300");
		Assert.Equal("その名前は使えません。", dialog.messageBox.text);
		Assert.Equal(DBServerResponse.Error, result);
		dialog._OnClose();
		// Code 300 does not send the player back: after a second of frames the hangar is still
		// active.
		PlayerLoop.Run(1f);
		Assert.Equal("Hangar_000", Active);

		// A token the server does not accept gives code 103, and closing that dialog returns to
		// the start screen.
		uManager_script.instance.deviceObj.token = "expired";
		db.StartCoroutine(db._changeName("Ace", r => result = r));
		WaitDialog("Code: 103")._OnClose();
		Assert.True(GameWorld.RunUntil(() => Active == "Start_TopScreen_000" && host.TryFindObject("StartScreen") != null));
	});
}
