/*
 * Shows one player's row in the lobby list. Init stores the PhotonPlayer, moves the row under the
 * lobby's player list and subscribes, so each value change redraws the name, rank and ready icon.
 * OnDestroy unsubscribes if the player still exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Networking
{
    /// <summary>
    /// ロビーのプレイヤー１行. 名前、ランク、レディ.
    /// </summary>
    public class LobbyPlayer : MonoBehaviour
    {
        public Text playerName;
        public Text rank;
        public GameObject readyIcon;

        private PhotonPlayer player;

        public void Init(PhotonPlayer player)
        {
            this.player = player;

            // ロビーのリストに並べる.
            if (LobbyUI.instance)
            {
                // false keeps the row's local layout instead of its world position.
                transform.SetParent(LobbyUI.instance.lobbyPanel.playerList, false);
            }

            player.actionDidChangeValue += OnChangeValue;
            UpdateView();
        }

        void OnDestroy()
        {
            if (player) player.actionDidChangeValue -= OnChangeValue;
        }

        void OnChangeValue(PhotonPlayer player, PhotonPlayer.ValueType type)
        {
            UpdateView();
        }

        void UpdateView()
        {
            playerName.text = player.statusInfo.playerName;
            rank.text = player.statusInfo.rank.ToString();
            readyIcon.SetActive(player.ready);
        }
    }
}
