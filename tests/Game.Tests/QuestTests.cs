using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameState = inGame_manager_script.GameState;
using static GameWorld;

// The single-player quest: a new player logs in on the server stand-in, the hangar
// header starts the selected quest, and InGame_000 is made from example/InGame_000.txt.
public class QuestTests
{
	const string Quest = "World/000(Clone)/quest_001(Clone)";

	static readonly List<GameState> states = new List<GameState>();
	static Host host;

	// Logs a new player in, then runs header_menu_script.InGame_OnLoad and the frames until the quest is Playing.
	static Host BeginQuest(string scenes = null)
	{
		host = GameWorld.New(scenes ?? Example);
		host.Run("call SceneManager.LoadScene Scene_Manager");
		host.Run("frames 1");
		GameWorld.LogIn(host).playerObj.isTutorial = false;
		host.Run("new Header header_player_script");
		host.Run("new HeaderMenu header_menu_script");
		host.Run("new HeaderMenu/StartOn");
		host.Run("new HeaderMenu/StartOff");
		host.Run("set HeaderMenu:header_menu_script.plyCanvas Header");
		host.Run("set HeaderMenu:header_menu_script.startButton.enable HeaderMenu/StartOn");
		host.Run("set HeaderMenu:header_menu_script.startButton.disable HeaderMenu/StartOff");
		Play("HeaderMenu");
		return host;
	}

	// Runs the header menu's InGame_OnLoad and the frames until the quest is Playing.
	static void Play(string menu)
	{
		states.Clear();
		host.Run("call " + menu + ":header_menu_script.InGame_OnLoad");
		Assert.True(GameWorld.RunUntil(() =>
		{
			var manager = inGame_manager_script.s_Instance;
			if (manager && (states.Count == 0 || states[states.Count - 1] != manager.state)) states.Add(manager.state);
			return manager && manager.state == GameState.Playing;
		}));
	}

	// Clears the quest as a player does (the checkpoint, then the last mission's enemy) and goes back to the hangar.
	static void ClearQuest()
	{
		Teleport(Find(Quest + "/mission_0").transform.position + Vector3.up * 2);
		var placer = Find(Quest + "/mission_1/placer_0").GetComponent<enemy_placer_script>();
		Assert.True(GameWorld.RunUntil(() => placer._enemyObject != null));
		Teleport(new Vector3(0, 2, 290));
		placer._enemyObject.damageSystem.AddDamage(10000, Player.gameObject);
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/resultMenu").activeSelf));
		host.Run("call InGameCanvas:canvas_script.On_MenuOpen");
		Assert.True(GameWorld.RunUntil(() => Active == "Hangar_000"));
		// A player who has not come through the title menu meets it first and opens the hangar from it.
		if (!uManager_script.instance.playerObj.isGameInnit) host.Run("call TitleCanvas/Title:titleMenu_script.OnPlay");
		Assert.True(GameWorld.RunUntil(() => Find("HangarCanvas/Menu").activeInHierarchy));
	}

	// A clear makes the next new quest the chosen one: the player picks this one's row on the console again.
	static void SelectQuest(int questId)
	{
		host.Run("call HangarCanvas/Menu:header_menu_script._OnOpenConsole");
		Seconds(0.2f);
		host.FindComponent<console_menu_script>("HangarCanvas/Console")._quests.First(q => q.questID == questId).UpdateQuestInfo();
	}

	static GameObject Find(string path) => host.FindObject(path);
	static T Get<T>(string path) => (T)host.Get(path);
	static character_controller_script Player => character_controller_script.instance;
	static quest_manager_script CurrentQuest => world_event_script.instance.currentQuest;

	// Runs frames for this many seconds of game time.
	static void Seconds(float s) => GameWorld.RunUntil(() => false, (int)(s * 30));

	static void Teleport(Vector3 position)
	{
		Player.transform.position = position;
		Seconds(0.2f);
	}

	[Fact]
	public void BeginQuestLoadsTheGameAndGoesToPlaying()
	{
		BeginQuest();

		Assert.Equal(SceneList.InGame_000.ToString(), SceneManager.GetActiveScene().name);
		Assert.False(string.IsNullOrEmpty(uManager_script.instance.playerObj.questInfo.singleTransactionId));
		Assert.Equal(new[] { GameState.Inactive, GameState.WorldLoading, GameState.PlayerLoading, GameState.Playing }, states.ToArray());
		Assert.True(Player.isReady);
		Assert.Equal(1, CurrentQuest.questID);
	}

	[Fact]
	public void WorldStreamsBlocksAroundThePlayer()
	{
		BeginQuest();
		var world = world_build_script.instance;

		// The quest of section 0 sits in block 000, where the player stands on the spawn point.
		Assert.True(Find("World/000(Clone)").activeSelf);
		Assert.Equal("000(Clone)", world.currentBlock.name);
		Assert.Equal(Find("World/000(Clone)").transform, Find(Quest).transform.parent);
		var spawn = Find("World/000(Clone)/spawn_point(Clone)/point").transform.position;
		Assert.Equal(new Vector2(spawn.x, spawn.z), new Vector2(Player.transform.position.x, Player.transform.position.z));
		Assert.True(world.IsInWater(new Vector3(0, -15, 0)));
		Assert.False(world.IsInWater(Player.transform.position));

		// Under the sea level the water drains the shield: splashes near the surface, bubbles deeper down. The
		// player is held there, as the ground check lifts a body found under the ground.
		float shield = Player.damageSystem.shield;
		bool Dive(float y, string effect) => GameWorld.RunUntil(() =>
		{
			Player.transform.position = new Vector3(0, y, 0);
			return Find("Player/" + effect + "(Clone)").activeSelf;
		}, 30);
		Assert.True(Dive(-12, "splashes"));
		Assert.True(Dive(-30, "bubbles"));
		Assert.False(Find("Player/splashes(Clone)").activeSelf);
		// Back up where the surface band and the deep band overlap: the splashes come back and the bubbles stop.
		Assert.True(Dive(-27.75f, "splashes"));
		Assert.False(Find("Player/bubbles(Clone)").activeSelf);
		Assert.True(Player.damageSystem.shield < shield);

		// The west portal loads block 020 beside it, and the world moves back under the player.
		Teleport(new Vector3(-495, 2, 0));
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("World/020(Clone)") != null));
		Assert.Equal(-505f, Find("World/020(Clone)").transform.position.x, 1);
		Assert.Equal(0f, Player.transform.position.x, 1);
		Teleport(new Vector3(-20, 2, 0));
		Assert.Equal("020(Clone)", world.currentBlock.name);

		// Going on west loads 040 and hides 000, now on the far side.
		Teleport(new Vector3(-995, 2, 0));
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("World/040(Clone)") != null && !Find("World/000(Clone)").activeSelf));
		Assert.True(Find("World/020(Clone)").activeSelf);
	}

	[Fact]
	public void MissionsRunInTurnAndTheClearedQuestIsRewarded()
	{
		BeginQuest();
		var quest = CurrentQuest;
		int credit = uManager_script.instance.playerObj.credit;

		// The checkpoint mission comes first, with the operator's subtitles.
		Assert.True(Find(Quest + "/mission_0").activeSelf);
		string line = LocalizationHelper.GetTextByKey(LocCSV.Interact, "op_q001_m0_0");
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("InGameCanvas/com_Canvas/interact_com_canvas(Clone)") != null));
		Assert.Equal(line, Get<string>("InGameCanvas/com_Canvas/interact_com_canvas(Clone)/subtitle:Text.text"));
		Teleport(Find(Quest + "/mission_0").transform.position + Vector3.up * 2);
		Assert.True(GameWorld.RunUntil(() => quest.missionCount == 1 && ServerUser().Quests[0].missionProgressCnt == 1));
		Assert.False(Find(Quest + "/mission_0").activeSelf);
		Assert.True(Find(Quest + "/mission_1").activeSelf);

		// Destroying the enemy inside the last mission's area clears the quest, with the operator's last words.
		var placer = Find(Quest + "/mission_1/placer_0").GetComponent<enemy_placer_script>();
		Assert.True(GameWorld.RunUntil(() => placer._enemyObject != null && !canvas_script.instance.inCall));
		Teleport(new Vector3(0, 2, 290));
		placer._enemyObject.damageSystem.AddDamage(10000, Player.gameObject);
		string cleared = LocalizationHelper.GetTextByKey(LocCSV.Interact, "op_q001_clear_0");
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("InGameCanvas/com_Canvas/interact_com_canvas(Clone)") != null
			&& Get<string>("InGameCanvas/com_Canvas/interact_com_canvas(Clone)/subtitle:Text.text") == cleared));
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/resultMenu").activeSelf));
		Assert.True(quest.questClear);
		Assert.Contains("enm_000(Clone)", Player.enmIds);
		Assert.Equal(1, ServerUser().Quests[0].clearCnt);
		Assert.Equal("280 C", Get<string>("InGameCanvas/resultMenu/total:Text.text"));
		Assert.Equal(credit + 280, uManager_script.instance.playerObj.credit);

		host.Run("call InGameCanvas:canvas_script.On_MenuOpen");
		Assert.True(GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "Hangar_000"));
	}

	[Fact]
	public void DeathShowsGameOverAndLeavingReturnsToTheHangar()
	{
		BeginQuest();
		Assert.True(GameWorld.RunUntil(() => !Player.damageSystem.isSafeMode));

		Player.damageSystem.AddDamage(100000, Find("World"));
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/gameOver_panel").activeSelf));
		Assert.True(Player.isDead);

		host.Run("call InGameCanvas:canvas_script.OnHome");
		Assert.True(Find("InGameCanvas/return_Garage_Menu").activeSelf);
		host.Run("call InGameCanvas/return_Garage_Menu:returnGarage_menu_script._On_Return2Garage");
		Assert.True(GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "Hangar_000"));
		Assert.Equal(0, ServerUser().SingleTrans);
		Assert.Equal(0, ServerUser().Quests[0].clearCnt);
	}

	[Fact]
	public void TutorialCutFreezesInputAndCaptionsFollowThePlayer()
	{
		BeginQuest();
		const string Cut = Quest + "/mission_0/tutorial_cut";
		Assert.True(cutScene_Manager_script.inCutScene);
		Assert.False(input_control_script.enableInput);

		// The gyro captions wait for a turn right, then left.
		string Caption(string canvas) => Get<string>(Cut + "/" + canvas + "(Clone)/caption:Text.text");
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject(Cut + "/tut_giro_canvas(Clone)") != null && Caption("tut_giro_canvas") == "Tilt right."));
		Seconds(3);
		Assert.Equal("Tilt right.", Caption("tut_giro_canvas"));
		Input.acceleration = new Vector3(1, 0, 0);
		Assert.True(GameWorld.RunUntil(() => Caption("tut_giro_canvas") == "Tilt left."));
		Input.acceleration = new Vector3(-1, 0, 0);
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject(Cut + "/tut_stick_canvas(Clone)") != null
			&& Caption("tut_stick_canvas") == "Touch and drag to move forward and sideways."));
		Input.acceleration = Vector3.zero;

		// The stick captions hold the mech, then control comes back.
		Assert.True(character_controller_script._nullControl);
		Assert.False(input_control_script.enableInput);
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject(Cut) == null));
		Assert.False(cutScene_Manager_script.inCutScene);
		Assert.True(input_control_script.enableInput);
		Assert.False(character_controller_script._nullControl);
	}

	// Rules the quest rests on.

	[Fact]
	public void RankerIntroPausesTheGameAndResumesWhatWasRunning()
	{
		// Two cleared quests fill the rank's exp: the next quest holds the ranker of the player's rank.
		BeginQuest();
		ClearQuest();
		SelectQuest(1);
		Play("HangarCanvas/Menu");
		ClearQuest();
		SelectQuest(1);
		Play("HangarCanvas/Menu");
		Assert.True(uManager_script.instance.playerObj.rankerUnlocked);
		Assert.True(GameWorld.RunUntil(() => !Player.damageSystem.isSafeMode));
		var stopped = new GameObject("stopped_effect").AddComponent<ParticleSystem>();
		stopped.transform.SetParent(Player.transform);
		stopped.Stop();

		// The ranker takes the eliminate mission on a coin flip as the player enters its area, so the player,
		// holding fire, goes in and out until it comes.
		Teleport(Find(Quest + "/mission_0").transform.position + Vector3.up * 2);
		var enemy = Find(Quest + "/mission_1/placer_0").GetComponent<enemy_placer_script>();
		Assert.True(GameWorld.RunUntil(() => enemy._enemyObject != null));
		var mission = Find(Quest + "/mission_1").GetComponent<quest_mission_base>();
		Player.ignoreWepL = Player.ignoreWepR = true;
		for (int i = 0; i < 30 && mission.ranker.Count == 0; i++)
		{
			Teleport(new Vector3(0, 2, 200));
			Teleport(new Vector3(0, 2, 290));
		}
		var placer = Assert.Single(mission.ranker);
		Assert.True(GameWorld.RunUntil(() => placer._enemyObject != null));
		var collect = placer._enemyObject.GetComponent<Ranker_Intro_Collect>();
		Seconds(1);
		Assert.True(Player.pauseController.isPause);
		Assert.False(Player.enabled);
		Assert.Equal(Vector3.zero, Player.GetComponent<Rigidbody>().velocity);

		Assert.True(GameWorld.RunUntil(() => !Player.pauseController.isPause));
		Assert.True(Player.enabled);
		Assert.False(collect.introCanvas.activeSelf);
		Assert.False(stopped.isPlaying);

		// Destroying the ranker and the mission's enemy clears the quest with the ranker destroyed: a rank up.
		placer._enemyObject.damageSystem.AddDamage(100000, Player.gameObject);
		enemy._enemyObject.damageSystem.AddDamage(10000, Player.gameObject);
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/resultMenu").activeSelf));
		Assert.Equal(2, ServerUser().Rank);
		Assert.Equal(2, uManager_script.instance.playerObj.rankLevel);
	}

	[Fact]
	public void RepairCostCountsLostArmourAndRecoveries()
	{
		BeginQuest();
		Assert.True(GameWorld.RunUntil(() => !Player.damageSystem.isSafeMode));
		Player.damageSystem.hp = Player.damageSystem.maxHp * 0.6f;
		Player.recoveryCount = 1;

		host.Run("call InGameCanvas:canvas_script.OnResult true 300");
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/resultMenu").activeSelf));
		Assert.Equal("-140", Get<string>("InGameCanvas/resultMenu/base_cost:Text.text"));
		Assert.Equal(0, Player.recoveryCount);
	}

	[Fact]
	public void AResultStartedTwiceReportsTheQuestEndOnce()
	{
		BeginQuest();
		var requests = new List<string>();
		GameWorld.server.Log = requests.Add;

		host.Run("call InGameCanvas:canvas_script.OnResult true 300");
		host.Run("call InGameCanvas:canvas_script.OnResult true 300");
		Assert.True(GameWorld.RunUntil(() => Find("InGameCanvas/resultMenu").activeSelf));
		Seconds(0.5f);
		Assert.Single(requests, r => r.Contains("/endquest"));
		Assert.Null(host.TryFindObject("ErrorDialog(Clone)"));
	}

	[Fact]
	public void BossMissionsClearOnceTheirPlacersDie()
	{
		GameWorld.New();
		new GameObject("Managers").AddComponent<InteractBundler_Collector>();
		var player = new GameObject("player") { layer = 8 };
		player.AddComponent<Rigidbody>().useGravity = false;
		player.AddComponent<SphereCollider>();
		var quest = new GameObject("quest");
		foreach (var type in new[] { MissionType.Mid_Boss, MissionType.Boss })
		{
			var go = new GameObject(type.ToString());
			go.SetActive(false);
			go.transform.SetParent(quest.transform);
			var placer = new GameObject("placer").AddComponent<enemy_placer_script>();
			placer.transform.SetParent(go.transform);
			go.AddComponent<SphereCollider>().isTrigger = true;
			var mission = go.AddComponent<quest_mission_base>();
			mission.missionType = type;
			mission.detectLayer = 256;
			go.SetActive(true);
			Seconds(0.5f);
			Assert.False(mission.clearObjective);

			placer.OnDeath();
			Seconds(0.5f);
			Assert.True(mission.clearObjective, type + " mission");
		}
	}

	[Fact]
	public void AQuestWithoutAMainLightStillBeginsAndStreamsItsBlocks()
	{
		// InGame_000 as the example makes it, less its light.
		var scenes = Directory.CreateTempSubdirectory("scenes-").FullName;
		foreach (var file in Directory.GetFiles(Example)) File.Copy(file, Path.Combine(scenes, Path.GetFileName(file)));
		File.WriteAllLines(Path.Combine(scenes, "InGame_000.txt"), File.ReadAllLines(Path.Combine(Example, "InGame_000.txt")).Where(l => !l.Contains("@InGame/main_light")));
		BeginQuest(scenes);

		// Going west through blocks 020 and 040 moves the world back under the player and hides block 000.
		Assert.Null(inGame_manager_script.s_Instance.mainLight);
		Teleport(new Vector3(-495, 2, 0));
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("World/020(Clone)") != null));
		Teleport(new Vector3(-20, 2, 0));
		Teleport(new Vector3(-995, 2, 0));
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("World/040(Clone)") != null && !Find("World/000(Clone)").activeSelf));
		Assert.Equal(0f, Player.transform.position.x, 1);
		Directory.Delete(scenes, true);
	}

	[Fact]
	public void ABlockAskedForAgainWhileItLoadsIsBuiltOnce()
	{
		BeginQuest();

		// The west portal asks for block 020 as the player steps in, and again as the player steps out and back
		// in before the block's bundle has come.
		host.Run("call World/000(Clone):world_block_script.updatePortal -1,0");
		host.Run("call World/000(Clone):world_block_script.updatePortal -1,0");
		Assert.True(GameWorld.RunUntil(() => host.TryFindObject("World/020(Clone)") != null));
		Seconds(1);
		Assert.Single(Find("World").GetComponentsInChildren<world_block_script>(true), b => b.name == "020(Clone)");
	}

	[Fact]
	public void PrefabPlacersShowTheirPrefabOnce()
	{
		GameWorld.New();
		prefab_placer_script Placer(GameObject parent)
		{
			var go = new GameObject("placer");
			go.transform.SetParent(parent.transform);
			var placer = go.AddComponent<prefab_placer_script>();
			placer.path = "world/rock_lod";
			placer.forceShow = true;
			return placer;
		}

		// A placer shown at once, in a group whose batching asks it again as the group starts.
		var group = new GameObject("group");
		group.SetActive(false);
		group.AddComponent<prefab_batching_script>().isFastLoading = true;
		var shown = Placer(group);
		group.SetActive(true);
		Assert.True(GameWorld.RunUntil(() => shown.readySet, 30));
		Seconds(0.2f);
		Assert.Equal(1, shown.transform.childCount);

		// A placer as edit mode leaves it, its prefab loaded from the same path: play mode loads it anew.
		var scene = new GameObject("scene");
		scene.SetActive(false);
		var kept = Placer(scene);
		kept.prefab = Object.Instantiate(Resources.Load<GameObject>("world/rock_lod"), kept.transform);
		kept.currentPath = kept.path;
		kept.readySet = true;
		scene.SetActive(true);
		Seconds(0.2f);
		Assert.True(kept.prefab != null && kept.transform.childCount == 1);
	}
}
