/*
 * Runs the in-room lobby screen as a loop that repeats every frame. Each frame it picks up newly
 * connected PhotonPlayers and subscribes to their events. On the master client it also counts the
 * timer down and sends each new whole second by RPC through the master's player. When the count
 * reaches 0 and every player is ready, the master sends the start request. OnStartRequest stops
 * the loop on each client that receives it, and on the master it also orders the scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Networking
{
    /// <summary>
    /// ルームに入ってからのロビー画面. プレイヤー一覧とマスターのクエストを出して、
    /// マスターがカウントダウンしてゲーム開始を送る.
    /// </summary>
    public class LobbyMainPanel : MonoBehaviour
    {
        public Transform playerList;
        public Text questTitle;
        public Text questDescription;
        public Text countDown;

        private List<PhotonPlayer> players = new List<PhotonPlayer>();
        private bool isStarted;

        public void OnStartLobby()
        {
            gameObject.SetActive(true);
            StartCoroutine(UpdateLobby());
        }

        void OnDestroy()
        {
            foreach (PhotonPlayer player in players)
            {
                // Destroyed players test false and are skipped.
                if (player) RemovePlayer(player);
            }
        }

        IEnumerator UpdateLobby()
        {
            float count = LobbyUI.instance.countDownTimer;
            // sendCount holds the last second sent, so the RPC goes out once per whole second:
            // from a 10.0 timer, 10 is sent first and 9 only when count falls to 9.0.
            int sendCount = -1;

            while (!isStarted)
            {
                ListPlayers();

                // カウントダウンはマスターだけが進めて送る.
                PhotonPlayer master = GetMasterPlayer();
                if (PhotonManager.isMaster && master != null)
                {
                    int sec = Mathf.CeilToInt(count);
                    if (sec != sendCount)
                    {
                        sendCount = sec;
                        master.RpcUpdateCountDown(sec);
                    }

                    // At 0 the master keeps waiting until every player is ready; the Max clamp
                    // keeps count from going below 0.
                    if (count <= 0 && PhotonManager.instance.IsAllPlayersReady())
                    {
                        master.RpcStartRequest();
                        break;
                    }
                    count = Mathf.Max(0, count - Time.deltaTime);
                }
                yield return null;
            }
        }

        // 新しく来たプレイヤーの行を作る、抜けた人の行はPhotonPlayer側で消える.
        void ListPlayers()
        {
            // Destroyed players are dropped first, so only live entries are checked against the
            // connected list.
            players.RemoveAll(player => !player);

            foreach (PhotonPlayer player in PhotonManager.instance.connectedPlayers)
            {
                if (players.Contains(player)) continue;

                players.Add(player);
                player.actionDidChangeValue += OnChangeValue;
                player.actionUpdateCountDown += OnUpdateCountDown;
                player.actionStartRequest += OnStartRequest;
                player.actionSystemError += OnSystemError;
                // Each newly seen player is subscribed once and told it entered the lobby; its
                // quest text is shown only if it is the master.
                player.OnEnterLobbyScene();

                UpdateQuest(player);
            }
        }

        void RemovePlayer(PhotonPlayer player)
        {
            player.actionDidChangeValue -= OnChangeValue;
            player.actionUpdateCountDown -= OnUpdateCountDown;
            player.actionStartRequest -= OnStartRequest;
            player.actionSystemError -= OnSystemError;
        }

        PhotonPlayer GetMasterPlayer()
        {
            return PhotonManager.instance.connectedPlayers.Find(player => player.isMasterClient);
        }

        void OnChangeValue(PhotonPlayer player, PhotonPlayer.ValueType type)
        {
            if (type == PhotonPlayer.ValueType.statusInfo) UpdateQuest(player);
        }

        // クエストはマスターのもの.
        void UpdateQuest(PhotonPlayer player)
        {
            if (!player.isMasterClient) return;

            questTitle.text = player.statusInfo.questTitle;
            questDescription.text = player.statusInfo.questDescription;
        }

        void OnUpdateCountDown(float count)
        {
            // The count is shown as a whole number, e.g. 3 shows "3".
            countDown.text = count.ToString("0");
        }

        void OnStartRequest()
        {
            // Setting isStarted ends the UpdateLobby loop at its next check.
            isStarted = true;

            // マスターがシーン遷移を指示.
            PhotonPlayer master = GetMasterPlayer();
            if (PhotonManager.isMaster && master != null) master.RpcChangeGameScene();
        }

        void OnSystemError(string msg, DBServerNextSceneType nextSceneType)
        {
            if (LobbyUI.instance) LobbyUI.instance.DisplayErrorMsg(msg, nextSceneType);
        }
    }
}
