/*
 * Keeps one persistent Photon connection manager. JoinLobby connects or joins the lobby, the room
 * methods join, and each PUN callback reaches listeners as one JoinStatus. Joining a room spawns
 * this client's player over the network. RegisterNetworkPlayer lists players, and the master
 * renumbers all of them. Disconnect destroys the remaining player objects, runs the queued
 * callbacks once and, when asked, destroys the manager as well. OnChangeGameScene resets
 * readiness, resumes the message queue and loads the game scene, then tells each player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Networking
{
    /// <summary>
    /// Photonの接続とルーム内のプレイヤー管理. PUNのコールバックを受けてロビーへ返す.
    /// </summary>
    public class PhotonManager : Photon.PunBehaviour
    {
        public enum JoinStatus
        {
            joinedLobby,
            joinFailed,
            joinedRoom,
            connectionFail,
            createRoomFailed,
        }

        public static PhotonManager instance { get; private set; }

        public static bool isMaster
        {
            get { return PhotonNetwork.isMasterClient; }
        }

        public static bool isConnected
        {
            get { return PhotonNetwork.connected; }
        }

        /// <summary>
        /// Scene that OnChangeGameScene loads.
        /// </summary>
        public SceneList gameSceneNo = SceneList.MultiGame_000;
        public SceneList lobbySceneNo = SceneList.InGame_000;

        public event Action<JoinStatus> actionJoinResponse;
        public event Action<PhotonPlayer> actionDisconnectPlayer;

        public string userId { get; set; }
        public bool isShutdown { get; private set; }

        private List<PhotonPlayer> players = new List<PhotonPlayer>();
        private Action actionDisconnected;

        public List<PhotonPlayer> connectedPlayers
        {
            get { return players; }
        }

        public int playerCount
        {
            get { return players.Count; }
        }

        private void Awake()
        {
            // A second copy destroys its own object, leaving the first as instance across scene
            // loads.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        private void Respond(JoinStatus status)
        {
            if (actionJoinResponse != null) actionJoinResponse(status);
        }

        /*
         * 接続、ロビー、ルーム.
         */
        public void JoinLobby()
        {
            isShutdown = false;
            if (!PhotonNetwork.connected)
            {
                // On first connection userId becomes the auth user ID. If ConnectUsingSettings
                // returns false, connectionFail is reported at once; otherwise the outcome comes
                // through the callbacks below. When already connected, the lobby step runs
                // directly.
                PhotonNetwork.AuthValues = new AuthenticationValues(userId);
                if (!PhotonNetwork.ConnectUsingSettings("1.0")) Respond(JoinStatus.connectionFail);
                return;
            }
            OnConnectedToMaster();
        }

        public void JoinRandomRoom()
        {
            if (!PhotonNetwork.JoinRandomRoom()) Respond(JoinStatus.joinFailed);
        }

        public void JoinOrCreateRoom()
        {
            RoomOptions options = new RoomOptions();
            // All callers ask for the same room name, with room for 4 players; a failed join or
            // create is reported as createRoomFailed.
            options.MaxPlayers = 4;
            if (!PhotonNetwork.JoinOrCreateRoom("multi_room", options, TypedLobby.Default)) Respond(JoinStatus.createRoomFailed);
        }

        public override void OnConnectedToMaster()
        {
            // オフラインのPhotonにはロビーがないので、入れなければそのままロビー接続済みにする.
            if (!PhotonNetwork.JoinLobby()) Respond(JoinStatus.joinedLobby);
        }

        public override void OnJoinedLobby()
        {
            Respond(JoinStatus.joinedLobby);
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Respond(JoinStatus.joinFailed);
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Respond(JoinStatus.createRoomFailed);
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            Respond(JoinStatus.createRoomFailed);
        }

        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Respond(JoinStatus.connectionFail);
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            Respond(JoinStatus.connectionFail);
        }

        public override void OnJoinedRoom()
        {
            // 自分のプレイヤーを生成、Startで登録される.
            PhotonNetwork.Instantiate("Multiplayer/photon_player", Vector3.zero, Quaternion.identity, 0);
            Respond(JoinStatus.joinedRoom);
        }

        /*
         * 切断. isShutdownならマネージャーも終了.
         */
        public void Disconnect(bool isShutdown, Action onDisconnected)
        {
            this.isShutdown = isShutdown;
            // Callbacks add up with +=, so each one passed before the disconnect finishes runs
            // once when it does.
            actionDisconnected += onDisconnected;

            if (PhotonNetwork.connected) PhotonNetwork.Disconnect();
            else OnDisconnectedFromPhoton();
        }

        public override void OnDisconnectedFromPhoton()
        {
            // プレイヤーはDontDestroyOnLoadなので自分で片付ける.
            foreach (PhotonPlayer player in players.ToArray())
            {
                // The loop walks a copy of players, so the list can be changed while players are
                // destroyed.
                if (player) Destroy(player.gameObject);
            }

            // Clearing before invoking makes each queued callback run once, even if a callback
            // calls Disconnect again.
            Action callback = actionDisconnected;
            actionDisconnected = null;
            if (callback != null) callback();

            if (isShutdown) Destroy(gameObject);
        }

        /*
         * プレイヤー管理.
         */
        public void RegisterNetworkPlayer(PhotonPlayer player)
        {
            if (!players.Contains(player)) players.Add(player);

            // Only the master numbers players, and each registration resends the numbers to all of
            // them.
            if (isMaster) SetPlayerIds();
        }

        public void UnregisterNetworkPlayer(PhotonPlayer player)
        {
            // Unknown players are ignored, so actionDisconnectPlayer fires once per registered
            // player.
            if (!players.Remove(player)) return;

            if (actionDisconnectPlayer != null) actionDisconnectPlayer(player);
        }

        // マスターが入室順に番号を配る. 後から来た人にも全員分届くように毎回全部送る.
        private void SetPlayerIds()
        {
            // Sorting by view ID makes each player's index its playerId, e.g. view IDs 1001, 2001
            // and 3001 get 0, 1 and 2. After a player leaves, the rest are renumbered only at the
            // next registration.
            players.Sort((a, b) => a.photonView.viewID.CompareTo(b.photonView.viewID));
            for (int i = 0; i < players.Count; i++)
            {
                players[i].RpcSetPlayerId(i);
            }
        }

        public PhotonPlayer GetPlayerByPlayerId(int playerId)
        {
            // Returns null when no player has that number.
            return players.Find(player => player.playerId == playerId);
        }

        public bool IsAllPlayersReady()
        {
            // An empty room is never ready; destroyed entries are skipped rather than counted as
            // not ready.
            if (players.Count == 0) return false;

            foreach (PhotonPlayer player in players)
            {
                if (player && !player.ready) return false;
            }
            return true;
        }

        /*
         * マルチクエストの準備ができたのでゲームシーンへ.
         */
        public void OnChangeGameScene()
        {
            // ゲームシーンで改めてレディを送るので.
            foreach (PhotonPlayer player in players) player.ResetReady();

            // Message processing is turned back on before loading. Players are told they entered
            // the game scene once the load finishes, walking a copy of the list and skipping
            // destroyed ones.
            PhotonNetwork.isMessageQueueRunning = true;

            SingletonBehaviour<loading_scn_script>.instance._Load(gameSceneNo, () =>
            {
                foreach (PhotonPlayer player in players.ToArray())
                {
                    if (player) player.OnEnterGameScene();
                }
            });
        }
    }
}
