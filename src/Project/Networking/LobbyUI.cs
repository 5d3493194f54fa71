/*
 * Drives the lobby screen through the join results that PhotonManager reports. Awake caches the
 * manager, subscribes OnJoinResponce and sets the user id, and Start then shows the connecting
 * dialog and joins the lobby. Each result starts the next step: from the lobby to a random room,
 * and if that fails, to join-or-create. Once a room is joined, the info panel is hidden and the
 * lobby panel started. Every error dialog's button disconnects and passes a callback that either
 * closes the lobby (event, then Destroy) or loads the title scene.
 */
using UnityEngine;
using UnityEngine.Events;
using Project.Networking;

namespace Project.Networking
{
    /// <summary>
    /// ロビー画面の管理.
    /// </summary>
    public class LobbyUI : MonoBehaviour
    {
        // 親側でアクティブを切り替えるようのイベント.
        public UnityEvent eventCloseLobby = null;

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy, so it is null before Awake and after this
        /// object goes away; a second LobbyUI would overwrite it.
        /// </summary>
        public static LobbyUI instance;

        public LobbyMainPanel lobbyPanel;
        public LobbyInfoPanel infoPanel;

        private PhotonManager netManager;
        public int countDownTimer = 30;

        private void Awake()
        {
            // Cached once here, so the manager must already exist when this Awake runs; all later
            // calls go through this reference.
            netManager = PhotonManager.instance;

            // イベント登録.
            if (netManager)
            {
                // Removed again in OnDestroy, so the subscription lasts exactly as long as this
                // object and the manager never calls into a destroyed component.
                netManager.actionJoinResponse += OnJoinResponce;
                // Only set when the uManager_script instance exists; otherwise userId keeps
                // whatever value it already had.
                if (SingletonBehaviour<uManager_script>.instance) netManager.userId = SingletonBehaviour<uManager_script>.instance.deviceObj.userID.ToString(); // 現在はデバイスIDを使うユーザIDにする.
            }

            instance = this;
        }

        private void OnDestroy()
        {
            // イベント解除.
            if (netManager)
            {
                netManager.actionJoinResponse -= OnJoinResponce;
            }

            instance = null;
        }

        private void Start()
        {
            DisplayConnection(); // 初期状態、再接続中.
            // The result arrives later through OnJoinResponce, which chains every following step.
            netManager.JoinLobby(); // 最初は必ずロビーに接続.
        }

        /// <summary>
        /// Trace: joinedLobby calls JoinRandomRoom, a failure arrives as joinFailed and calls
        /// JoinOrCreateRoom, then joinedRoom shows the lobby panel; any status not listed here is
        /// ignored.
        /// </summary>
        public void OnJoinResponce(PhotonManager.JoinStatus status)
        {
            switch (status)
            {
                case PhotonManager.JoinStatus.joinedLobby:
                    // ロビー接続済み後の空き部屋を探す.
                    netManager.JoinRandomRoom();
                    break;
                case PhotonManager.JoinStatus.joinFailed:
                    // 部屋に入室できなかったら、なければ作成.
                    netManager.JoinOrCreateRoom();
                    break;
                case PhotonManager.JoinStatus.joinedRoom:
                    // 無事に入室できたので.
                    infoPanel.gameObject.SetActive(false);
                    lobbyPanel.OnStartLobby();
                    break;
                case PhotonManager.JoinStatus.connectionFail:
                    // 接続のやり直し.
                    DisplayConnection();
                    netManager.JoinLobby();
                    break;

                // 通信障害やらのエラー送り.
                case PhotonManager.JoinStatus.createRoomFailed:
                    DisplayNetworkError();
                    break;
            }
        }
        // 再接続中.
        public void DisplayConnection()
        {
            // CANCEL disconnects and then closes the lobby through ReturnLobbyClbk.
            infoPanel.Display("CONNECTION...", "CANCEL"
                , () => { StopNetworkClbk(); } 
                );
        }
        // failが送られてきたとき.
        public void DisplayNetworkError()
        {
            infoPanel.Display(DB_Manager.ErrorDialogMsg(DBServerResponse.NetworkUnavailable), "OK"
               , () => { StopNetworkClbk(); }
                );
        }
        // 各処理のエラー処理.
        public void DisplayErrorMsg(string msg, DBServerNextSceneType sceneType)
        {
            // OKならとりあえずロビーverはロビーに戻す.
            infoPanel.Display(msg, "OK"
               , () =>
               {
                   // Only Title leads to the title scene; every other scene type closes the lobby
                   // instead.
                   if (sceneType == DBServerNextSceneType.Title) StopNetworkAndTitleClbk(); else StopNetworkClbk();
               }
               );
        }

        /*
         * ロビーを閉じるとき.
         */
        public void ReturnLobbyClbk()
        {
            // Listeners run before Destroy is requested, while this object still exists.
            if (eventCloseLobby != null) eventCloseLobby.Invoke();
            Destroy(this.gameObject);
        }
        /*
         * タイトルに戻る.
         */
        public void ReturnTitleClbk()
        {
            // @memo：uManager Sceneのみで管理するように登録変更
            SingletonBehaviour<loading_scn_script>.instance._Load(SceneList.Start_TopScreen_000, null);
        }

        /*
         *  Photonの接続をやめて、その過程のクールバック.
         * **/
        public void StopNetworkClbk()
        {
            // With a null netManager nothing happens, so the dialog stays open and the lobby is
            // not closed.
            if (netManager) netManager.Disconnect(true, ReturnLobbyClbk);
        }

        public void StopNetworkAndTitleClbk()
        {
            if (netManager) netManager.Disconnect(true, ReturnTitleClbk);
        }

        // @memo：Debug用.
        // マップ変えたの時の呼び出し.
        public void OnGameSceneChanged(UnityEngine.UI.Dropdown dropDown)
        {
            // Index 0 selects MultiGame_000, 1 selects MultiGame_001 and 2 selects MultiGame_Test;
            // any other index leaves gameSceneNo unchanged.
            switch (dropDown.value)
            {
                case 0:
                    netManager.gameSceneNo = SceneList.MultiGame_000;
                    break;
                case 1:
                    netManager.gameSceneNo = SceneList.MultiGame_001;
                    break;
                case 2:
                    netManager.gameSceneNo = SceneList.MultiGame_Test;
                    break;
            }
        }
    }
}
