using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Project.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using NetPlayer = Project.Networking.PhotonPlayer;

// Job 25: the lobby, the room and the network game through PhotonManager and the Photon stand-in (offline mode,
// one local player), started from the example scene files against the server stand-in.
public class MultiplayerTests
{
	static readonly string Example = Path.Combine(Path.GetDirectoryName(Application.dataPath), "example");
	static readonly List<string> None = new List<string>();

	static string Active => SceneManager.GetActiveScene().name;

	static GameServerHost.User ServerUser() =>
		((GameServerHost)typeof(GameWorld).GetField("server", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).State.Users.Single();

	static void ResetLoader()
	{
		loading_scn_script._loadScene = SceneList.Null;
		typeof(loading_scn_script).GetField("levelToLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, SceneList.Null);
	}

	// Boots from IntroLogo_000 as a new player, logs in and starts the hangar's first quest: the player is in
	// InGame_000's world, where the block's multi spot is.
	static Host InGame()
	{
		GameWorld.New();
		GameWorld.StartServer();
		ResetLoader();
		var host = new Host(Example) { output = TextWriter.Null };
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
		host.Set("uManager_script.instance.playerObj.questInfo.questIndex", "0");
		host.Call("HangarCanvas/Menu:header_menu_script.InGame_OnLoad", None);
		Assert.True(GameWorld.RunUntil(() => Active == "InGame_000" && world_build_script.instance && world_build_script.instance.currentBlock));
		return host;
	}

	[Fact]
	public void Job25_TheLobbyJoinsARoomCountsDownAndTheMultiQuestIsPlayedThroughTheNetworkObjectsAndEnded()
	{
		var host = InGame();
		try
		{
			host.Call("InGameCanvas:canvas_script.OnLobbyMenuOpen", None);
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

			// The countdown ends, the multi quest begins on the server and the game scene is loaded.
			Assert.True(GameWorld.RunUntil(() => Active == "MultiGame_000" && host.TryFindObject("game_player(Clone)/Player") != null));
			Assert.Equal(1001, ServerUser().MultiQuestId);
			Assert.Equal(ServerUser().MultiTrans.ToString(), uManager_script.instance.playerObj.questInfo.multiTransactionId);
			Assert.True(PhotonNetwork.isMessageQueueRunning);

			// The local mech wrapped by its CharacterNetworkTransfer, the enemies by EnemyNetworkTransfer.
			var character = host.FindComponent<CharacterNetworkTransfer>("game_player(Clone)");
			Assert.Equal(0, character.playerId);
			Assert.Same(character_controller_script.instance, host.FindComponent<character_controller_script>("game_player(Clone)/Player"));
			Assert.True(character_controller_script.instance.isNetworkLocal);
			var inGame = inGame_manager_script.s_Instance;
			Assert.True(GameWorld.RunUntil(() => inGame.state == inGame_manager_script.GameState.Playing && Object.FindObjectsOfType<EnemyNetworkTransfer>().Length == 2));
			Assert.True(inGame.isMultiMode && self.isMapLoaded);

			// Killing the enemies goes through the death RPC, which removes their network objects; in the
			// mission's area the quest clears and ends on the server as a multi quest.
			foreach (var enemy in Object.FindObjectsOfType<EnemyNetworkTransfer>())
				enemy.GetComponentInChildren<damage_system_script>().AddDamage(100000, character_controller_script.instance.gameObject);
			Assert.True(GameWorld.RunUntil(() => Object.FindObjectsOfType<EnemyNetworkTransfer>().Length == 0));
			character_controller_script.instance.transform.position = world_event_script.instance.currentQuest.missions[0].missionPrefab.transform.position + Vector3.up;
			Assert.True(GameWorld.RunUntil(() => host.FindObject("InGameCanvas/resultMenu").activeSelf));
			Assert.Equal(0, ServerUser().MultiTrans);
			Assert.Equal(1, ServerUser().Quests.Find(q => q.questId == 1001).clearCnt);

			// Disconnected: the mech is unlinked and kept, the network objects are gone; back to InGame_000.
			Assert.False(PhotonNetwork.connected);
			Assert.Null(PhotonManager.instance);
			Assert.Null(character_controller_script.instance.transform.parent);
			host.Call("InGameCanvas:canvas_script.On_MenuOpen", None);
			Assert.True(GameWorld.RunUntil(() => Active == "InGame_000" && inGame_manager_script.s_Instance && inGame_manager_script.s_Instance.state == inGame_manager_script.GameState.Playing));
			Assert.False(inGame_manager_script.s_Instance.isMultiMode);
		}
		finally { ResetLoader(); }
	}
}
