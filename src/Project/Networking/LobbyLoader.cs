/*
 * Opens the multiplayer lobby at most once at a time. OpenLobby waits for the current world block,
 * records its multi spot and quest, makes sure a PhotonManager exists and instantiates the lobby
 * UI from Resources. The lobby's close event clears the reference, so the lobby can be opened
 * again.
 */
using System.Collections;
using UnityEngine;

namespace Project.Networking
{
    /// <summary>
    /// ロビーを開く. PhotonManagerがなければ作り、ロビーUIを生成して閉じるのを待つ.
    /// </summary>
    public class LobbyLoader : MonoBehaviour
    {
        public string lobbyPrefab = "Multiplayer/lobby_ui";

        private LobbyUI lobby;
        private bool isOpening;

        public void StartNetworkLobby()
        {
            // 開いてる時は何もしない.
            if (isOpening || lobby) return;

            // isOpening covers the frames before lobby is set, so a second call during the wait
            // starts no second coroutine.
            isOpening = true;
            StartCoroutine(OpenLobby());
        }

        IEnumerator OpenLobby()
        {
            // 今いるブロックが読み込まれてから.
            while (world_build_script.instance && !world_build_script.instance.currentBlock) yield return null;

            SetMultiSpot();

            if (!PhotonManager.instance)
            {
                new GameObject("PhotonManager").AddComponent<PhotonManager>();
            }

            lobby = Instantiate(Resources.Load<GameObject>(lobbyPrefab)).GetComponent<LobbyUI>();
            lobby.eventCloseLobby.AddListener(OnCloseLobby);
            isOpening = false;
        }

        // 今いるブロックのマルチスポットとクエストを登録しておく、マスターの情報として送られる.
        void SetMultiSpot()
        {
            world_coord_info coord = world_coord_info.instance;
            world_build_script world = world_build_script.instance;
            if (!coord || !world || !world.currentBlock) return;

            coord.multiSpotIndex = world.currentMultiSpot;

            var seq = world.currentBlock.block_Collect.multiQuestSequences;
            // Only the quest ID of the first multi quest sequence is kept; with no sequences,
            // multiQuestId keeps its earlier value.
            if (seq.Count > 0)
            {
                coord.multiQuestId = seq[0].GetComponent<quest_manager_script>().questID;
            }
        }

        void OnCloseLobby()
        {
            lobby = null;
        }
    }
}
