/*
 * Takes the player out of a multiplayer game, either when the back button is pressed or after this
 * client's own disconnect. An own disconnect first shows a network error dialog and waits for it
 * to be closed. Both paths end in Shutdown, which disconnects and then starts ChangeScene from the
 * disconnect callback. ChangeScene loads the back or died scene depending on whether the character
 * is alive, or the offline scene when the device is unreachable and back was not pressed.
 */
using System.Collections;
using UnityEngine;
using Project.Networking;

namespace Project.Networking
{
    /// <summary>
    /// マルチ中のUI.
    /// </summary>
    public class MultiUI : MonoBehaviour
    {
        // 前遷移先シーン.
        // Notice：自分側の参照もPhotonManagerから取る.
        public SceneList backToSceneNo;
        public SceneList backToSceneNoForPlayerDied;
        public SceneList offlineToSceneNo; // オフラインになったとき用.

        /// <summary>
        /// Set by Shutdown and checked only in OnBackToInGame, so it blocks repeated back presses
        /// but not the offline path.
        /// </summary>
        private bool isBusy = false; // 処理中用.
        bool isBack = false; // 戻るボタン押したときオフライン表示になるので.

        private void Start()
        {
            // 参照設定.
            if (PhotonManager.instance)
            {
                // A value of (SceneList)0 is treated as unset and replaced by the lobby scene; any
                // nonzero value set in the inspector is kept.
                if (backToSceneNo == (SceneList)0)
                {
                    backToSceneNo = PhotonManager.instance.lobbySceneNo;
                }

                // イベント登録.
                PhotonManager.instance.actionDisconnectPlayer += OnDisconnect;
            }
        }

        private void OnDestroy()
        {
            // イベント解除.
            if (PhotonManager.instance) PhotonManager.instance.actionDisconnectPlayer -= OnDisconnect;
        }

        private void Update()
        {
        }

        /*
         * 切断時と、そのコールバック処理.
         **/
        private void OnDisconnect(PhotonPlayer player)
        {
            // 切断時、自分だったら終了.
            if (player.isSelf && !PhotonManager.instance.isShutdown)
            {
                StartCoroutine(OnOfflineProccess());
            }
        }
        public void OnBackToInGame()
        {
            if (isBusy) return;

            isBack = true;
            Shutdown();
        }

        private IEnumerator OnOfflineProccess()
        {
            bool isResponce = false;
            // Without canvas_script.instance no dialog is shown, and Shutdown follows at once.
            if (canvas_script.instance)
            {
                // The callback only sets a flag, and the loop below polls it once per frame, so
                // Shutdown waits until the player answers.
                canvas_script.instance.info_box.DisplayMessage(DB_Manager.ErrorDialogMsg(DBServerResponse.NetworkUnavailable), null, (int idx) =>
                {
                    isResponce = true;
                });

                while (!isResponce) yield return null;
            }

            // オフラインに切り替える処理後にシャットダウン.
            Shutdown();
        }

        private void Shutdown()
        {
            isBusy = true;

            // ChangeScene starts from the Disconnect callback, or immediately when there is no
            // PhotonManager.
            if (PhotonManager.instance) PhotonManager.instance.Disconnect(true, () => 
            { 
                StartCoroutine(ChangeScene()); 
            });
            else StartCoroutine(ChangeScene());
        }

        public bool IsNetworkConnection()
        {
            // Checks only the device's reachability, not the Photon connection.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
        // ネットで生きてるかな.
        private bool IsAlivePlayer()
        {
            var character = character_controller_script.instance;
            // A missing character counts as dead, so ChangeScene then loads
            // backToSceneNoForPlayerDied.
            if (character && character.damageSystem.IsLive()) return true; else return false;
        }

        private IEnumerator ChangeScene()
        {
            yield return null; //ここは必須、だないと次の瞬間disconnectで終了してるのでクールバックの直前.
            // Notice:戻るボタン押したときはオフライン扱いになってしまうので.
            if (isBack || IsNetworkConnection())
            {
                // @memo：生きてたらリトライに、死んでたらタイトルに.
                if (IsAlivePlayer()) SingletonBehaviour<loading_scn_script>.instance._Load(backToSceneNo, null);
                else SingletonBehaviour<loading_scn_script>.instance._Load(backToSceneNoForPlayerDied, null);
            }
            else
            {
                // オフライン用.
                SingletonBehaviour<loading_scn_script>.instance._Load(offlineToSceneNo, null);
            }
        }
    }
}
