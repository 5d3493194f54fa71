/*
 * Each test builds its own world through GameWorld and keeps it in the static host and user fields
 * until the next test replaces them. Most tests go through Hangar, which logs a new player in
 * against a fresh server and opens the hangar from its title menu. The tests then drive the
 * hangar's menus by calling their handlers and button events directly and step frames until the UI
 * or the server record shows the result. The assembler tests use Skin instead, a bare world with
 * just the managers that part loading needs and no server or log-in. All tests reach the menus by
 * object path, so renaming or moving a canvas object in the example scenes breaks these lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameWorld;

// A player logged in against the server stand-in, in the hangar made by the example scene files
// (Hangar_000.txt and Hangar_000_console.txt): the console's quest list, the parts shop, customising, the tutorial
// and the minimap; then the rules they rest on (part assembly, quest order).
public class HangarTests
{
	/// <summary>
	/// Shared by the helpers and the tests; Hangar or Skin overwrites both at the start of each
	/// test, so no test may rely on another's world.
	/// </summary>
	static Host host;
	static uManager_script user;

	/// <summary>
	/// Inside this class this property hides System.Console, so a plain Console here means the
	/// hangar's console menu, not the standard output.
	/// </summary>
	static console_menu_script Console => host.FindComponent<console_menu_script>("HangarCanvas/Console");
	static custom_menu_script Custom => host.FindComponent<custom_menu_script>("HangarCanvas/Custom");
	static header_menu_script Menu => host.FindComponent<header_menu_script>("HangarCanvas/Menu");

	// The managers of the first scene pointed at a new server, a new player logged in (the start screen's load and
	// log-in), then the hangar scene, opened from its title menu. The next start keeps the saved data, the server
	// and the tutorial flag as loaded.
	static void Hangar(bool tutorial = false, Action beforeHangar = null, bool nextStart = false)
	{
		// With nextStart the PlayerPrefs folder is kept, and LogIn reuses the last server URL
		// instead of starting a new server, so both the saved data and the server record carry
		// over.
		host = GameWorld.New(Example, keepSaved: nextStart);
		user = GameWorld.LogIn(host, newServer: !nextStart);
		beforeHangar?.Invoke();

		// On a next start the tutorial flag is left as loaded, so a finished tutorial stays
		// finished.
		if (!nextStart) user.playerObj.isTutorial = tutorial;
		SceneManager.LoadScene("Hangar_000");
		// RunUntil gives up after its frame limit and returns false, so a scene that never loads
		// fails the assert instead of hanging the test.
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("TitleCanvas/Title") != null));
		PlayerLoop.RunFrame(1f / 30f);
		host.FindComponent<titleMenu_script>("TitleCanvas/Title").OnPlay();
		Assert.True(GameWorld.RunUntil(() => host.FindObject("HangarCanvas").activeInHierarchy));
		PlayerLoop.Run(0.5f);
	}

	/// <summary>
	/// Shorthand for component lookups by path in the current host.
	/// </summary>
	static T Find<T>(string path) where T : Component => host.FindComponent<T>(path);

	[Fact]
	public void ConsoleQuestList_RowsOfThePlayersQuestsAndSelectingOneSetsTheDestination()
	{
		Hangar();
		Menu._OnOpenConsole();
		PlayerLoop.Run(0.2f);

		Assert.Equal(new[] { 1, 2 }, Console._quests.Select(q => q.questID));
		var row = Console._quests[0];
		Assert.Equal("300 C", row.rewardUI.text);
		Assert.Equal(row.questTitle, row.nameUI.text);
		Assert.Equal(Hangar_State.Quest, hangar_manager_script.instance.currentState);

		// Clearing the index first shows that UpdateQuestInfo writes it, rather than the assert
		// passing on an earlier value.
		user.playerObj.questInfo.questIndex = -1;
		row.UpdateQuestInfo();
		Assert.Equal(0, user.playerObj.questInfo.questIndex);
		Assert.Equal(1, user.playerObj.area);
		Assert.Equal(0, user.playerObj.section);
		Assert.Equal(row.questTitle, Console.questTopic.text);
		Assert.Equal(row.questDescription, Console.questDescription.text);
		Assert.NotEqual("", row.questDescription);

		PlayerLoop.Run(0.1f);
		row.infoButton.onClick.Invoke();
		Assert.True(Console.infoQuestBox.activeSelf);
		Assert.Equal("300C", Find<Text>("HangarCanvas/Console/QuestInfoBox/Reward").text);
	}

	[Fact]
	public void PartsShop_RowsWithCostRankAndSkills_BuyingThroughTheServerMarksSold_TooLittleCreditRefused()
	{
		Hangar();
		Menu._OnOpenConsole();
		Console._OpenShop();
		// The shop rows arrive through server requests, so the test waits for all three, then runs
		// one frame before reading their texts.
		Assert.True(GameWorld.RunUntil(() => Console._shopItems.Count == 3));
		PlayerLoop.RunFrame(1f / 30f);

		var rows = Console._shopItems;
		Assert.Equal(new[] { "drive_000", "drive_001", "drive_002" }, rows.Select(r => r.iBundlerName));
		Assert.Equal("SOLD", rows[0].costUI.text);
		Assert.Equal("1000 C", rows[1].costUI.text);
		// drive_001 costs 1000 and its _thParam is 90; the customise test later sees the same 90
		// in the owned list.
		Assert.Equal(90, rows[1]._thParam);
		Assert.Equal(SpecialActionList.armor_lv1, rows[1].defense1Type);
		Assert.Equal(SpecialActionList.No_Action, rows[1].offense1Type);
		Assert.True(rows[2].lockMask.activeSelf, "rank 2 part is locked for a rank 1 player");

		rows[1].selectButton.onClick.Invoke();
		PlayerLoop.RunFrame(1f / 30f);
		Assert.True(rows[1]._isSelected);
		Assert.True(Console.shopBuyButton.interactable);

		// A player with less credit than the part costs is refused before any request.
		user.playerObj.credit = 500;
		Console._OnConfirmPurchise();
		Assert.True(Console._purchiseNotEnough.activeSelf);
		Assert.False(Console._purchiseConfirm.activeSelf);
		Console._OnCancelNotEnough();

		// 3000 covers the cost, so after the buy the credit is 3000 - 1000 = 2000, checked both on
		// the player and on the server's record.
		user.playerObj.credit = 3000;
		Console._OnConfirmPurchise();
		Assert.True(Console._purchiseConfirm.activeSelf);
		Console._OnBuyPurchise();
		Assert.True(GameWorld.RunUntil(() => Console._purchiseResult.activeSelf));
		Assert.Equal("SOLD", rows[1].costUI.text);
		Assert.False(Console.shopBuyButton.interactable);
		Assert.Equal(2000, user.playerObj.credit);
		Assert.Contains("drive_001", user.plyCollection.mechDriveList);

		// The server records drive_001 as part 61001, the id the customise test buys directly.
		Assert.Contains(61001, ServerUser().Parts);
		Assert.Equal(2000, ServerUser().Credit);
	}

	[Fact]
	public void Customise_PreviewOnTheHolder_CheckSetsThePartOnTheServer_CancelRestores()
	{
		// The buy and the user-data refresh run through DB_Manager before the hangar loads, each
		// adding its response in call order; the refresh is what brings the new part into the
		// player's collection.
		var answers = new List<DBServerResponse>();
		Hangar(beforeHangar: () =>
		{
			GameWorld.Run(DB_Manager.instance._buyPart(61001, answers.Add));
			GameWorld.Run(DB_Manager.instance._userData(answers.Add));
		});
		Assert.Equal(new[] { DBServerResponse.Success, DBServerResponse.Success }, answers);
		// The holder's list fills after the refresh, so the test waits until it holds both drives.
		Assert.True(GameWorld.RunUntil(() => user.plyCollectionHolder.mechDriveList.Count == 2));
		var mech = user.mechColectHolder;
		var owned = user.plyCollectionHolder.mechDriveList;
		Assert.Equal("drive_000", mech.currentDriveSet.name);
		Assert.Equal(120, mech.totalParameters.uTruster);

		Menu.Custom_OnOpen();
		PlayerLoop.Run(0.1f);
		Custom.List_OnDrive();
		PlayerLoop.Run(0.1f);
		Assert.Equal(2, Custom.newList.Count);
		var tab = Custom.newList[1].GetComponent<item_list_info_script>();
		// The fifth parameter row of the second owned drive shows 90, matching drive_001's value
		// in the shop.
		Assert.EndsWith(" : 90", tab.paramCollection[4].text);

		tab.selectButton.onClick.Invoke();
		// Selecting only previews: the holder switches to drive_001 and the total thruster rises
		// from 120 to 150, but the server changes only after List_OnCheck.
		Assert.Same(owned[1], mech.currentDriveSet);
		Assert.Equal(150, mech.totalParameters.uTruster);
		Assert.True(Custom.itemApply.interactable);
		Custom.List_OnCheck();
		Assert.True(GameWorld.RunUntil(() => ServerUser().Equip["drivePartsId"] == 61001));

		Custom.List_OnDrive();
		PlayerLoop.Run(0.1f);
		Custom.newList[0].GetComponent<item_list_info_script>().selectButton.onClick.Invoke();
		Assert.Same(owned[0], mech.currentDriveSet);
		Assert.Equal(120, mech.totalParameters.uTruster);
		// Cancel puts back the last checked part, drive_001, not the drive the player started
		// with; the half-second wait then shows that the cancelled preview of drive_000 never
		// reached the server.
		Custom.List_OnCancel();
		Assert.Same(owned[1], mech.currentDriveSet);
		Assert.Equal(150, mech.totalParameters.uTruster);
		PlayerLoop.Run(0.5f);
		Assert.Equal(61001, ServerUser().Equip["drivePartsId"]);

		// Closing the menu takes the stand's light out of its customise lighting.
		var worldLight = Find<Animator>("Hangar/worldLight");
		Assert.True(worldLight.GetBool(Animator.StringToHash("menu_custom")));
		Menu.Custom_OnClose();
		Assert.True(GameWorld.RunUntil(() => !worldLight.GetBool(Animator.StringToHash("menu_custom"))));
	}

	[Fact]
	public void AnEmblemPickerWithoutTheCurrentEmblem_StillPicksTheClickedOne()
	{
		// The server lists logos 1 and 2 as unlocked, while the player's emblem is still logo 0.
		Hangar(beforeHangar: () =>
		{
			// Removing logo 0 on the server and refreshing leaves the picker listing only logos 1
			// and 2, while the equipped emblem is still logo 0.
			ServerUser().Icons.Remove(0);
			GameWorld.Run(DB_Manager.instance._userData(null));
		});
		var header = Find<header_player_script>("HangarCanvas/Header");
		Assert.Equal("sigma_000", user.mechCollection.currentSigma);

		header.plyStats_OnIconInput();
		PlayerLoop.RunFrame(1f / 30f);
		var tab = header.emblemIconList[1].GetComponent<logo_tab_script>();
		// The button is made the event system's selected object before its click is invoked, as a
		// real click would leave it.
		EventSystem.current.SetSelectedGameObject(tab.button.gameObject);
		tab.button.onClick.Invoke();
		header.plyStats_OnIconInputSave();
		// The picker lists logos 1 and 2, so index 1 is logo 2; saving sets sigma_002 locally and
		// Icon 2 on the server.
		Assert.True(GameWorld.RunUntil(() => user.mechCollection.currentSigma == "sigma_002"));
		Assert.Equal(2, ServerUser().Icon);
	}

	[Fact]
	public void ADialogEndsInTheHangar_AndTheTutorialQuestStartsWithNoQuestSelected()
	{
		Hangar();
		Run(InteractBundler_Collector.instance.LoadInteractBundle("tut_hangar_00", true, Vector3.zero));
		var dialog = UnityEngine.Object.FindObjectsOfType<interact_chr_manager>().Single();
		dialog.isPauseble = false;
		// Unity's bool test on a destroyed object gives false, so this waits until the dialog has
		// destroyed itself.
		Assert.True(GameWorld.RunUntil(() => !dialog));
		Assert.Null(host.TryFindObject("HangarCanvas/Interact/interactCanvas/interact_com_canvas(Clone)"));

		// No quest selected: the header's start button is off, the tutorial's launch still begins quest 1.
		user.playerObj.questInfo.questIndex = -1;
		Menu.InTutGame_OnLoad();
		Assert.True(GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "InGame_000"));
		Assert.Equal(1, ServerUser().Quests.Find(q => q.questId == 1).playCnt);
		// The && chain stops at the first null or destroyed object, so the wait polls safely while
		// the world builder is still setting up.
		Assert.True(GameWorld.RunUntil(() => world_build_script.instance && world_build_script.instance.currentBlock && world_build_script.instance.currentBlock.spawnJoint));
	}

	[Fact]
	public void Tutorial_StepsItsDialogs_WaitsForNameAndEmblem_ThenStartsTheTutorialQuest()
	{
		Hangar(tutorial: true);
		var tutorial = Find<begin_Tutorial_script>("HangarCanvas/Tutorial");
		var header = Find<header_player_script>("HangarCanvas/Header");
		// The subtitle is found again on each call because the dialog canvas is a clone that may
		// not exist yet or may be replaced.
		Func<string> subtitle = () => host.FindComponent<com_collector_script>("HangarCanvas/Interact/interactCanvas/interact_com_canvas(Clone)").text.text;
		Assert.Equal(Hangar_State.Interact, hangar_manager_script.instance.currentState);
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("HangarCanvas/Interact/interactCanvas/interact_com_canvas(Clone)") != null));
		Assert.Equal(LocalizationHelper.GetTextByKey(LocCSV.Interact, "tut_hangar_00_0"), subtitle());

		Assert.True(GameWorld.RunUntil(() => tutorial.playerStatusMask.activeSelf));
		tutorial._OnPlayerStatusOpen();
		Assert.True(GameWorld.RunUntil(() => tutorial.playerNameMask.activeSelf));
		// The tutorial opens the name mask only after the status step, and moves its dialog on to
		// the matching line.
		Assert.True(GameWorld.RunUntil(() => subtitle() == LocalizationHelper.GetTextByKey(LocCSV.Interact, "tut_hangar_01_1")));

		header.plyStats_OnNameInput();
		header.plyNameField.text = "Pilot";
		header.plyStats_OnNameInputSave();
		Assert.True(GameWorld.RunUntil(() => tutorial.playerIconMask.activeSelf));
		Assert.False(tutorial.playerNameMask.activeSelf);
		Assert.Equal("Pilot", user.playerObj.playerName);

		header.plyStats_OnIconInput();
		PlayerLoop.RunFrame(1f / 30f);
		var emblem = host.FindObject("HangarCanvas/Header/emblemListContent/EmblemTab(Clone)/Button");
		EventSystem.current.SetSelectedGameObject(emblem);
		emblem.GetComponent<Button>().onClick.Invoke();
		header.plyStats_OnIconInputSave();
		Assert.True(GameWorld.RunUntil(() => tutorial.playerStartMask.activeSelf));
		Assert.True(GameWorld.RunUntil(() => subtitle() == LocalizationHelper.GetTextByKey(LocCSV.Interact, "tut_hangar_09_1")));

		Menu.InTutGame_OnLoad();
		Assert.True(GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "LoadScreen"));
		// Launching the tutorial quest clears the tutorial flag and gets a transaction id for the
		// single-player run.
		Assert.False(user.playerObj.isTutorial);
		Assert.NotEqual("", user.playerObj.questInfo.singleTransactionId);

		// The finished tutorial is kept: the next start lands in the hangar without it.
		Hangar(nextStart: true);
		Assert.False(user.playerObj.isTutorial);
		Assert.False(Find<begin_Tutorial_script>("HangarCanvas/Tutorial").gameObject.activeSelf);
		Assert.Equal(Hangar_State.Default, hangar_manager_script.instance.currentState);
	}

	[Fact]
	public void Minimap_LoadsTheAreaAndTheBlocksAroundTheSectionWithMarkers_DragPans()
	{
		Hangar();
		Menu._OnOpenConsole();
		PlayerLoop.RunFrame(1f / 30f);
		var map = Find<map_generator_script>("HangarCanvas/Console/MapGen");
		var scroll = Find<map_scroll_script>("HangarCanvas/Console/MapMenu");
		scroll.gameObject.SetActive(true);
		map.gameObject.SetActive(true);
		// Both objects are switched on by hand, which starts the map's loads; it is ready once the
		// map camera is on and three collections exist.
		Assert.True(GameWorld.RunUntil(() => map.mapCam.activeSelf && map.collections.Count == 3));
		PlayerLoop.Run(0.5f);

		// Section 0 is a corner: of its nine blocks 000, 001, 020 and 021 exist; 000 has the spawn point and the
		// multiplayer spot, 001 a spawn point of its own that the map does not place twice.
		// The loads finish in any order.
		Assert.Equal(new[] { "New Game Object", "area_000(Clone)", "spawn_point(Clone)" }, map.collections.Select(c => c.name).OrderBy(n => n, StringComparer.Ordinal));
		Assert.Equal(new[] { "land_low", "sea" }, map.childName);
		var spot = map.collections.Find(c => c.name == "New Game Object").transform.GetChild(0);
		Assert.Equal("multiSpot_prefab(Clone)", spot.name);
		// The multiplayer spot's child is placed on layer 25.
		Assert.Equal(25, spot.GetChild(0).gameObject.layer);
		Assert.True(host.TryFindObject("HangarCanvas/Console/MapGen/spawn_point(Clone)/home_interact_prefab(Clone)") != null);

		Vector3 cam = map.mapCam.transform.position;
		host.Run("drag HangarCanvas/Console/MapMenu 100 40");
		// A drag of 100 by 40 moves the camera by 0.5 on x and 0.2 on z: each dragged pixel moves
		// it 0.005 world units.
		Assert.True(Vector3.Distance(cam + new Vector3(0.5f, 0, 0.2f), map.mapCam.transform.position) < 1e-4f, "drag pans the map camera");

		// _DestroyAll empties the collection list and deactivates the map; the frame lets Unity
		// finish the destroys first.
		map._DestroyAll();
		PlayerLoop.RunFrame(1f / 30f);
		Assert.Empty(map.collections);
		Assert.False(map.gameObject.activeSelf);
	}

	// ---- The rules they rest on

	// The managers the assembler loads parts through, and a mech skin.
	static chr_assembler_script Skin()
	{
		// No server or log-in here: only the components that part loading uses are added by hand
		// to a new object.
		host = GameWorld.New();
		var managers = new GameObject("Managers");
		managers.AddComponent<Collection_Reference>().bundleUrlDebug = Application.dataPath + "/AssetBundles/";
		user = managers.AddComponent<uManager_script>();
		// ResetLoader cleared the bundle manager's initialised flag, so the test waits until this
		// world's manager has set it up again.
		Assert.True(GameWorld.RunUntil(() => AssetBundleManager.IsInitialized()));
		host.Run("new Skin @Player/mech_skin");
		return host.FindComponent<chr_assembler_script>("Skin");
	}

	[Fact]
	public void Assembler_LoadsTheNamedPartsAndArmWeapons_CompleteOnlyWhenEveryFlaggedPartIsBuilt()
	{
		var skin = Skin();
		var loaded = new List<Transform>();
		skin.actionLWeaponLoaded = t => loaded.Add(t);
		skin.actionRWeaponLoaded = t => loaded.Add(t);
		var info = ScriptableObject.CreateInstance<U_MechCollection_Info>();
		info.currentHeadSet = "head_001"; info.currentBodySet = "body_000"; info.currentArmSet = "arm_000"; info.currentLegSet = "leg_000";
		// The drive name is left empty so that the first build lacks one part.
		info.currentWepLSet = "wep_000"; info.currentWepRSet = "wep_001"; info.currentDriveSet = "";

		skin.LoadNewMechs(info);
		Assert.False(skin.IsComplated());
		// Each arm weapon reports itself through its callback once loaded, so two callbacks mean
		// both weapons are in place.
		Assert.True(GameWorld.RunUntil(() => loaded.Count == 2));
		PlayerLoop.Run(0.5f);
		Assert.False(skin.IsComplated(), "no drive part: not complete");
		// The skin builds into a holder of its own and leaves the logged-in player's holder
		// untouched.
		Assert.NotSame(user.mechColectHolder, skin.mechHolder);
		Assert.Equal("head_001", skin.mechHolder.currentHeadSet.name);
		Assert.Equal(11001, skin.mechHolder.currentHeadSet.shopID);

		Assert.Equal(2, loaded.Count);
		Assert.NotNull(loaded[0].GetComponent<weapon_controller_script>());
		Assert.Equal("L_chest_joint", loaded[0].parent.name);
		Assert.Equal("R_chest_joint", loaded[1].parent.name);
		Assert.Equal("wep_launcher(Clone)", loaded[1].name);

		info.currentDriveSet = "drive_000";
		// Loading again with the drive named completes the set.
		skin.LoadNewMechs(info);
		Assert.True(GameWorld.RunUntil(() => skin.IsComplated()));
		Assert.Equal("drive_000", skin.mechHolder.currentDriveSet.name);
	}

	[Fact]
	public void Assembler_FollowingAHolder_RebuildsOnlyTheChangedPart_AndPaintsTheEmblem()
	{
		var skin = Skin();
		var model = Resources.Load<GameObject>("Models/part_model");
		var mech = user.mechColectHolder;
		mech.currentHeadSet = Part<U_MechHead_Info>(0, 0, 0, 0, 0); mech.currentHeadSet.uModel = model;
		mech.currentBodySet = Part<U_MechBody_Info>(0, 0, 0, 0, 0); mech.currentBodySet.uModel = model;
		mech.currentArmSet = Part<U_MechArm_Info>(0, 0, 0, 0, 0); mech.currentArmSet.uModel = model;
		mech.currentLegSet = Part<U_MechLeg_Info>(0, 0, 0, 0, 0); mech.currentLegSet.uModel = model;
		var drive = Part<U_MechDrive_Info>(0, 0, 0, 0, 0);
		// With auto update on, the skin rebuilds whenever the holder's parts change, without a
		// further load call.
		skin.SetMechHolder(mech);
		skin.isAutoUpdate = true;
		PlayerLoop.Run(0.2f);
		Assert.False(skin.IsComplated());
		// Head, body, arm and leg each give one child; the drive has no model, so the skin waits
		// for it but adds no child for it.
		Assert.Equal(4, skin.setGroup.transform.childCount);

		mech.currentDriveSet = drive;
		PlayerLoop.Run(0.1f);
		Assert.True(skin.IsComplated(), "a part without a model counts as built");
		var body = skin.setGroup.transform.GetChild(1).gameObject;

		var head = Part<U_MechHead_Info>(0, 0, 0, 0, 0); head.uModel = model;
		mech.currentHeadSet = head;
		PlayerLoop.Run(0.1f);
		Assert.Equal(4, skin.setGroup.transform.childCount);
		// Body moved from index 1 to 0: the old head was removed and the new one appended, while
		// the body object is the same instance, so only the changed part was rebuilt.
		Assert.Same(body, skin.setGroup.transform.GetChild(0).gameObject);

		var sigma = ScriptableObject.CreateInstance<C_Sigma_Info>();
		sigma.color01 = new Color(0.2f, 0.4f, 1f, 1f);
		mech.currentSigma = sigma;
		PlayerLoop.Run(0.1f);
		var renderers = skin.setGroup.GetComponentsInChildren<Renderer>();
		// The emblem's color01 reaches the _Color01 property on all four part renderers.
		Assert.Equal(4, renderers.Length);
		foreach (var r in renderers)
			Assert.Equal(sigma.color01, r.material.colors[Shader.PropertyToID("_Color01")]);
	}

	[Fact]
	public void QuestList_NewQuestsFirst_ThenHigherIdsFirst_TheCurrentQuestHighlighted()
	{
		Hangar();
		var quests = new List<GameObject>();
		foreach (int id in new[] { 1, 2, 3, 5 })
		{
			var q = new GameObject("quest_" + id);
			q.SetActive(false);
			q.AddComponent<quest_manager_script>().questID = id;
			quests.Add(q);
		}
		user.questCollectionInfo = ScriptableObject.CreateInstance<U_QuestList_Info>();
		// Four hand-made quest objects, ids 1, 2, 3 and 5, replace the quest list; 2 and 5 are
		// marked new.
		user.questCollectionInfo.questSequences = quests;
		user.plyCollection.questIDList = new List<QuestParamInfo> {
			new QuestParamInfo { questID = 1 }, new QuestParamInfo { questID = 2, _isNew = true },
			new QuestParamInfo { questID = 3 }, new QuestParamInfo { questID = 5, _isNew = true } };
		// Index 2 points at quest 3, both in the player's list and in the sequences.
		user.playerObj.questInfo.questIndex = 2;

		Menu._OnOpenConsole();
		PlayerLoop.Run(0.2f);
		var list = host.FindObject("HangarCanvas/Console/QuestMenu/Scroll/List").transform;
		var order = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<quest_list_info_script>()).ToList();
		// New quests come first by descending id (5, 2), then the rest by descending id (3, 1).
		Assert.Equal(new[] { 5, 2, 3, 1 }, order.Select(q => q.questID));
		Assert.Equal(new[] { 3 }, order.Where(q => q.active).Select(q => q.questID));
		Assert.True(order[0].isNewLabel.activeSelf);
		Assert.False(order[2].isNewLabel.activeSelf);
	}
}
