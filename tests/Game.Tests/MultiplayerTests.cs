using System.Collections.Generic;
using System.Linq;
using Project.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using NetPlayer = Project.Networking.PhotonPlayer;
using static GameWorld;

// The lobby, the room and the network game through PhotonManager and the Photon stand-in (offline mode,
// one local player), started from the example scene files against the server stand-in.
public class MultiplayerTests
{
	// The Photon stand-in's statics outlive the engine world: each test starts disconnected.
	static void Offline()
	{
		PhotonNetwork.Disconnect();
		PhotonNetwork.isMessageQueueRunning = true;
	}

	// Boots from IntroLogo_000 as a new player and logs in: the hangar scene's title menu, no quest begun.
	static Host NewPlayer()
	{
		var host = GameWorld.New(Example);
		GameWorld.StartServer();
		Offline();
		SceneManager.LoadScene("IntroLogo_000");
		PlayerLoop.RunFrame(1f / 30f);
		host.Set("SystemManagers:DB_Manager.URL_Header", GameWorld.ServerUrl);
		host.Set("SystemManagers:Collection_Reference.bundleUrlDebug", Application.dataPath + "/AssetBundles/");
		Assert.True(GameWorld.RunUntil(() => Active == "Start_TopScreen_000" && host.TryFindObject("StartScreen") != null));
		PlayerLoop.RunFrame(1f / 30f);
		host.Set("AgreementCanvas(Clone)/Panel/CheckBox:Toggle.isOn", "true");
		host.Call("AgreementCanvas(Clone):agreement_script.AgreementCheck", None);
		PlayerLoop.RunFrame(1f / 30f);
		host.Call("StartScreen:start_topScreen_menu.OnLogin", None);
		Assert.True(GameWorld.RunUntil(() => Active == "Hangar_000" && host.TryFindObject("HangarCanvas/Menu") != null, 6000));
		return host;
	}

	// From the title menu, opens the hangar and starts its first quest: the player is in InGame_000's world, where
	// the block's multi spot is.
	static void InGame(Host host)
	{
		host.Call("TitleCanvas/Title:titleMenu_script.OnPlay", None);
		PlayerLoop.Run(1f);
		host.Set("uManager_script.instance.playerObj.questInfo.questIndex", "0");
		host.Call("HangarCanvas/Menu:header_menu_script.InGame_OnLoad", None);
		Assert.True(GameWorld.RunUntil(() => Active == "InGame_000" && world_build_script.instance && world_build_script.instance.currentBlock));
	}

	[Fact]
	public void TheLobbyJoinsARoomCountsDownAndTheMultiQuestIsPlayedThroughTheNetworkObjectsAndEnded()
	{
		var host = NewPlayer();
		try
		{
			// From the title menu of a fresh start, with no single quest begun: back to the title from the hangar,
			// Multi Play loads the lobby's scene, which opens the lobby once its world is there; the multi quest is
			// begun and ended with 0 as the single transaction (the requests as the game logs them).
			host.Call("TitleCanvas/Title:titleMenu_script.OnPlay", None);
			PlayerLoop.Run(1f);
			host.Call("HangarCanvas/Header:header_player_script.reloadTitleScreen", None);
			Assert.True(GameWorld.RunUntil(() => Active == "Hangar_000" && host.TryFindObject("TitleCanvas")?.activeSelf == true));
			host.Call("TitleCanvas/Title:titleMenu_script.OnMultiPlay", None);
			Assert.True(GameWorld.RunUntil(() => Active == "NetworkLobby" && LobbyUI.instance));
			Assert.Equal("", uManager_script.instance.playerObj.questInfo.singleTransactionId);
			var requests = Logged(() => PlayMultiQuest(1)).Where(l => l.StartsWith("Multi Quest Innit Request") || l.StartsWith("Multi Quest End Innit Request"));
			Assert.Equal(2, requests.Count(r => r.Contains("\"singleTransactionId\":0,")));

			// Still with no single quest begun, a multi game left from its home menu with no reward reports the
			// leave with 0 as the single transaction, and the server takes it; the lobby's scene is loaded again.
			host.Call("InGameCanvas:canvas_script.OnLobbyMenuOpen", None);
			BeginMultiQuest();
			var lines = Logged(() =>
			{
				host.Call("InGameCanvas:canvas_script.OnHome", None);
				host.Call("InGameCanvas/return_Garage_Menu:returnGarage_menu_script._On_Return2Garage", None);
				Assert.True(GameWorld.RunUntil(() => Active == "InGame_000" && inGame_manager_script.s_Instance && !inGame_manager_script.s_Instance.isMultiMode));
			});
			Assert.Contains(lines, l => l.StartsWith("Garage Return Send") && l.Contains("\"singleTransactionId\":0,"));
			Assert.Contains(lines, l => l.StartsWith("Garage Return Return"));

			// From the in-game menu once the hangar's quest has begun.
			host.Call("InGameCanvas:canvas_script.On_MenuOpen", None);
			Assert.True(GameWorld.RunUntil(() => Active == "Hangar_000" && host.TryFindObject("HangarCanvas/Menu") != null));
			InGame(host);
			Assert.NotEqual("", uManager_script.instance.playerObj.questInfo.singleTransactionId);
			host.Call("InGameCanvas:canvas_script.OnLobbyMenuOpen", None);
			PlayMultiQuest(2);
		}
		finally { Offline(); }

		NetPlayer BeginMultiQuest()
		{
			var lobby = LobbyUI.instance;
			lobby.countDownTimer = 2;
			PlayerLoop.RunFrame(1f / 30f);
			PlayerLoop.RunFrame(1f / 30f);

			// Lobby joined, room joined, the player listed with its rank and the master's (own) quest shown.
			var manager = PhotonManager.instance;
			Assert.True(PhotonNetwork.inRoom);
			var self = Assert.Single(manager.connectedPlayers);
			Assert.True(self.isSelf && self.ready);
			Assert.Equal(1001, self.statusInfo.multiQuestID);
			Assert.False(host.FindObject("lobby_ui(Clone)/info_panel").activeSelf);
			Assert.Equal("1", host.FindComponent<UnityEngine.UI.Text>("lobby_ui(Clone)/main_panel/player_list/lobby_player(Clone)/rank").text);
			Assert.NotEqual("", host.FindComponent<UnityEngine.UI.Text>("lobby_ui(Clone)/main_panel/quest_title").text);
			Assert.Equal("2", host.FindComponent<UnityEngine.UI.Text>("lobby_ui(Clone)/main_panel/count_down").text);

			// The countdown ends, the multi quest begins on the server and the game scene is loaded; the map is
			// reported loaded once the master's block and its multi quest are there.
			Assert.True(GameWorld.RunUntil(() => Active == "MultiGame_000" && self.isMapLoaded));
			Assert.True(world_build_script.instance.currentBlock && world_event_script.instance.currentQuest.questID == 1001);
			Assert.True(GameWorld.RunUntil(() => host.TryFindObject("game_player(Clone)/Player") != null));
			Assert.Equal(1001, ServerUser().MultiQuestId);
			Assert.Equal(ServerUser().MultiTrans.ToString(), uManager_script.instance.playerObj.questInfo.multiTransactionId);
			Assert.True(PhotonNetwork.isMessageQueueRunning);
			return self;
		}

		void PlayMultiQuest(int clears)
		{
			var self = BeginMultiQuest();

			// The local mech wrapped by its CharacterNetworkTransfer, the enemies by EnemyNetworkTransfer.
			var character = host.FindComponent<CharacterNetworkTransfer>("game_player(Clone)");
			Assert.Equal(0, character.playerId);
			Assert.Same(character_controller_script.instance, host.FindComponent<character_controller_script>("game_player(Clone)/Player"));
			Assert.True(character_controller_script.instance.isNetworkLocal);
			var inGame = inGame_manager_script.s_Instance;
			List<damage_system_script> enemies = null;
			Assert.True(GameWorld.RunUntil(() => inGame.state == inGame_manager_script.GameState.Playing
				&& (enemies = Object.FindObjectsOfType<EnemyNetworkTransfer>().Select(e => e.GetComponentInChildren<damage_system_script>()).ToList()).Count == 2
				&& enemies.All(d => d && d.hp > 0)));
			Assert.True(inGame.isMultiMode && self.isMapLoaded);

			// Killing the enemies goes through the death RPC, which removes their network objects; in the
			// mission's area the quest clears and ends on the server as a multi quest.
			foreach (var enemy in enemies) enemy.AddDamage(100000, character_controller_script.instance.gameObject);
			Assert.True(GameWorld.RunUntil(() => Object.FindObjectsOfType<EnemyNetworkTransfer>().Length == 0));
			character_controller_script.instance.transform.position = world_event_script.instance.currentQuest.missions[0].missionPrefab.transform.position + Vector3.up;
			Assert.True(GameWorld.RunUntil(() => host.FindObject("InGameCanvas/resultMenu").activeSelf));
			Assert.Equal(0, ServerUser().MultiTrans);
			Assert.Equal(clears, ServerUser().Quests.Find(q => q.questId == 1001).clearCnt);

			// Disconnected: the mech is unlinked and kept, the network objects are gone; back to InGame_000.
			Assert.False(PhotonNetwork.connected);
			Assert.Null(PhotonManager.instance);
			Assert.Null(character_controller_script.instance.transform.parent);
			host.Call("InGameCanvas:canvas_script.On_MenuOpen", None);
			Assert.True(GameWorld.RunUntil(() => Active == "InGame_000" && inGame_manager_script.s_Instance && inGame_manager_script.s_Instance.state == inGame_manager_script.GameState.Playing));
			Assert.False(inGame_manager_script.s_Instance.isMultiMode);
		}
	}

	// A manager in an offline room, as the lobby leaves it: this client's player made and registered.
	static PhotonManager Room()
	{
		GameWorld.New();
		Offline();
		var manager = new GameObject("PhotonManager").AddComponent<PhotonManager>();
		manager.actionJoinResponse += status => { if (status == PhotonManager.JoinStatus.joinedLobby) manager.JoinRandomRoom(); };
		manager.JoinLobby();
		PlayerLoop.RunFrame(1f / 30f);
		Assert.Single(manager.connectedPlayers);
		return manager;
	}

	// Another player's object in the room (in the offline room every player object is this client's).
	static NetPlayer Join()
	{
		var player = PhotonNetwork.Instantiate("Multiplayer/photon_player", Vector3.zero, Quaternion.identity, 0).GetComponent<NetPlayer>();
		PlayerLoop.RunFrame(1f / 30f);
		return player;
	}

	static void AssertIds(PhotonManager manager)
	{
		var ids = manager.connectedPlayers.Select(p => p.playerId).OrderBy(i => i).ToArray();
		Assert.Equal(Enumerable.Range(0, manager.playerCount), ids);
		foreach (var player in manager.connectedPlayers) Assert.Same(player, manager.GetPlayerByPlayerId(player.playerId));
	}

	[Fact]
	public void APlacerWaitingForTheMastersEnemyMakesItOnceThisClientBecomesTheMaster_ItsSwingHitsWhatNoViewHolds()
	{
		var host = GameWorld.New();
		Offline();
		GameWorld.LogIn(host);
		try
		{
			// In a network game but not (yet) the master: the placer waits for the master's enemy.
			var manager = new GameObject("PhotonManager").AddComponent<PhotonManager>();
			var quest = new GameObject("Quest");
			quest.SetActive(false);
			new GameObject("World").AddComponent<world_event_script>().currentQuest = quest.AddComponent<quest_manager_script>();
			host.Run("new Placer enemy_placer_script");
			host.Run("set Placer:enemy_placer_script.path enm_001");
			PlayerLoop.Run(1f);
			Assert.Empty(Object.FindObjectsOfType<EnemyBaseController>());

			// The master is gone before making it and this client is the master now: it makes the enemy itself.
			manager.actionJoinResponse += status => { if (status == PhotonManager.JoinStatus.joinedLobby) manager.JoinRandomRoom(); };
			manager.JoinLobby();
			FsmEnemyController enemy = null;
			Assert.True(GameWorld.RunUntil(() => (enemy = Object.FindObjectsOfType<EnemyNetworkTransfer>().FirstOrDefault()?.GetComponentInChildren<FsmEnemyController>()) && enemy.isReady, 300));

			// As the master its swing hits a crate that no PhotonView holds: the hit lands and its blast shows.
			var crate = new GameObject("Crate");
			crate.transform.position = enemy.transform.TransformPoint(new Vector3(0, 0, 2.5f));
			crate.AddComponent<BoxCollider>();
			enemy.GetComponent<FsmEnemyManager>().ChangeState("attack");
			enemy._animator.gameObject.SendMessage("damageOn", "", SendMessageOptions.RequireReceiver);
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("hit_blast(Clone)"), 5));
		}
		finally { Offline(); }
	}

	[Fact]
	public void TheMasterHandsOutDistinctPlayerIdsInJoinOrder_AgainWhenAPlayerLeavesAndAnotherJoins()
	{
		var manager = Room();
		try
		{
			var first = manager.connectedPlayers[0];
			var second = Join();
			var third = Join();
			Assert.Equal(new[] { 0, 1, 2 }, new[] { first.playerId, second.playerId, third.playerId });
			AssertIds(manager);

			var left = new List<NetPlayer>();
			manager.actionDisconnectPlayer += left.Add;
			PhotonNetwork.Destroy(second.gameObject);
			PlayerLoop.RunFrame(1f / 30f);
			Assert.Equal(new[] { second }, left);
			Assert.Equal(2, manager.playerCount);

			var fourth = Join();
			Assert.Equal(3, manager.playerCount);
			AssertIds(manager);
			Assert.Equal(2, fourth.playerId);
		}
		finally { Offline(); }
	}

	[Fact]
	public void AllPlayersAreReadyOnlyWhenEveryRegisteredPlayerIs_TheGameSceneAsksAgain()
	{
		var manager = new GameObject("PhotonManager").AddComponent<PhotonManager>();
		Assert.False(manager.IsAllPlayersReady());
		Object.DestroyImmediate(manager.gameObject);

		manager = Room();
		try
		{
			var other = Join();
			Assert.True(manager.IsAllPlayersReady());
			other.ResetReady();
			Assert.False(manager.IsAllPlayersReady());
			other.RpcSetReady(true);
			Assert.True(manager.IsAllPlayersReady());

			// Entering the game scene clears every ready, which inGame_manager_script sends again there.
			new GameObject("Managers").AddComponent<loading_scn_script>();
			manager.OnChangeGameScene();
			Assert.False(manager.IsAllPlayersReady());
			Assert.True(PhotonNetwork.isMessageQueueRunning);
		}
		finally { Offline(); }
	}

	[Fact]
	public void DisconnectCallsBackOnceAndRemovesThePlayers_ADropWithoutShutdownReportsTheOwnPlayer()
	{
		var manager = Room();
		var self = manager.connectedPlayers[0];
		var calls = 0;
		var reported = new List<NetPlayer>();
		manager.actionDisconnectPlayer += reported.Add;
		manager.Disconnect(true, () => calls++);
		Assert.Equal(1, calls);
		Assert.False(PhotonNetwork.connected);
		Assert.True(manager.isShutdown);
		PlayerLoop.RunFrame(1f / 30f);
		Assert.True(self == null && manager == null && PhotonManager.instance == null);
		Assert.Equal(new[] { self }, reported);

		// A second caller after the disconnect (e.g. the in-game manager after the canvas) is still called back.
		manager = Room();
		manager.Disconnect(true, () => calls++);
		manager.Disconnect(true, () => calls++);
		Assert.Equal(3, calls);

		// The connection lost without a shutdown: the manager stays and reports its own player, as MultiUI expects.
		manager = Room();
		self = manager.connectedPlayers[0];
		reported.Clear();
		manager.actionDisconnectPlayer += reported.Add;
		PhotonNetwork.Disconnect();
		PlayerLoop.RunFrame(1f / 30f);
		Assert.True(PhotonManager.instance == manager && !manager.isShutdown);
		Assert.Equal(new[] { self }, reported);
		Assert.True(reported[0].isSelf);
		Object.DestroyImmediate(manager.gameObject);
	}

	[Fact]
	public void AnEffectMadeOnAClientThatIsNotTheMasterIsRemovedWhenItEnds()
	{
		// The connection lost without a shutdown: the manager stays, and this client is no master.
		var manager = Room();
		PhotonNetwork.Disconnect();
		PlayerLoop.RunFrame(1f / 30f);
		Assert.False(PhotonManager.isMaster);

		// An enemy's death effect is then this client's own copy, which goes once its particles have ended.
		var effect = PhotonParticle.Instantiate("Effects/enemy_explosion", Vector3.zero, Quaternion.identity);
		Assert.True(GameWorld.RunUntil(() => effect == null, 60));
		Object.DestroyImmediate(manager.gameObject);
	}
}
