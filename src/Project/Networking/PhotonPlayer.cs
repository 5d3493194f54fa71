/*
 * Represents one networked player across the lobby and game scenes, and keeps that player's status
 * in step on every client through Photon RPCs. In Start, the owning client fills an Info from its
 * local managers and broadcasts it buffered, so players who join later also receive it. Each OnRpc
 * handler stores the value and raises actionDidChangeValue or another event for listeners. The
 * master's copy drives the scene change: RpcChangeGameScene reaches every copy, and each copy that
 * knows the master's area pauses the Photon message queue while a quest request runs, then hands
 * off to PhotonManager. OnEnterLobbyScene and OnEnterGameScene must be called on scene entry to
 * create the lobby view or the game character and to track map loading.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Project.Networking
{
    /// <summary>
    /// The required PhotonView is what every Rpc method sends through and what isMine and owner are
    /// read from.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonPlayer : Photon.MonoBehaviour {

        /// <summary>
        /// Instantiated in OnEnterLobbyScene and given this player through Init; the instance is
        /// destroyed in OnDestroy.
        /// </summary>
        public LobbyPlayer lobbyPlayerPrefab;

        /// <summary>
        /// A prefab name passed to PhotonNetwork.Instantiate, not a direct reference.
        /// </summary>
        public string gamePlayerPrefab;

        [Header("Syncs")]

        public int playerId;

        /// <summary>
        /// Starts with area -1, which OnRpcChangeGameScene reads as meaning no status has arrived
        /// yet; OnRpcSetStatus replaces the whole object.
        /// </summary>
        public Info statusInfo = new Info();

		/// <summary>
		/// Tells actionDidChangeValue listeners which field changed; the handlers here raise only
		/// statusInfo, ready and playerId.
		/// </summary>
		public enum ValueType
		{
			statusInfo, // 情報
			ready, //レディ
			countDown, //カウント
			start, //スタート
			playerId, //プレイヤー番号
		}

        /// <summary>
        /// Raised after an RPC handler has already stored the new value, on every client that runs
        /// the handler.
        /// </summary>
        public event Action<PhotonPlayer, ValueType> actionDidChangeValue;

        /// <summary>
        /// Raised with each countdown value received; the count itself is not stored.
        /// </summary>
        public event Action<float> actionUpdateCountDown;

        public event Action actionStartRequest;

		/// <summary>
		/// Receives a message and the next scene type from SystemError, after the message queue has
		/// been resumed.
		/// </summary>
		public event Action<string,
		DBServerNextSceneType> actionSystemError;
		//----
		public bool start = false; //ゲームが始まったか

        public bool ready = false; //ゲームをやっても良いか

        public bool questClear = false; //クリアしたか
        
        /// <summary>
        /// True when this view's owner is the Photon master client, unlike isMaster, which reads
        /// PhotonManager's static flag and does not depend on this player.
        /// </summary>
        public bool isMasterClient
        {
            get { return photonView.owner.IsMasterClient; }
        }

        public bool isMaster
        {
            get { return PhotonManager.isMaster; }
        }

        public bool isInGame; //ゲームを遊んでいるか

        public bool isSelf; //自分か

        public bool isMapLoaded; // マップがロードされているか

        private LobbyPlayer lobbyObject;

        private void Start()
        {
            // Keeps the player alive across lobby and game scenes, which OnEnterLobbyScene and
            // OnEnterGameScene rely on.
            DontDestroyOnLoad(this);

            //ロビーシーンにいるときは
            if (PhotonManager.instance)
            {
                PhotonManager.instance.RegisterNetworkPlayer(this);
            }

            //自分で操作できるなら
            if (photonView.isMine)
            {
                isSelf = true;

                uManager_script uMgr = uManager_script.instance;

                // Status is sent only when the user manager exists; ready is sent either way.
                if (uMgr)
                {
                    U_MechCollection_Info mechs = uMgr.mechCollection;

                    Info info = new Info();

                    info.playerName = uMgr.playerObj.playerName;

                    info.currentHeadSet = mechs.currentHeadSet;
                    info.currentBodySet = mechs.currentBodySet;
                    info.currentArmSet = mechs.currentArmSet;
                    info.currentLegSet = mechs.currentLegSet;
                    info.currentWepLSet = mechs.currentWepLSet;
                    info.currentWepRSet = mechs.currentWepRSet;
                    info.currentDriveSet = mechs.currentDriveSet;
                    info.currentSigma = mechs.currentSigma;

                    info.rank = uMgr.playerObj.rankLevel;

                    // The location fields travel to every copy and are used in
                    // OnRpcChangeGameScene to register coordinates and find the quest by ID.
                    info.area = uManager_script.instance.playerObj.area;
                    info.section = world_build_script.instance.currentBlockIndex;
                    info.multiSpot = world_coord_info.instance.multiSpotIndex;

                    //マスター以外はクエスト情報は0なので

                    info.multiQuestID = world_coord_info.instance.multiQuestId;

                    // A null anywhere in the chain from the current block to its quest sequences
                    // lands in the catch and leaves questTitle and questDescription null.
                    try
                    {
                        var seq = world_build_script.instance.currentBlock.block_Collect.multiQuestSequences;

                        // Only the first quest sequence is read.
                        if (seq.Count > 0)
                        {
                            // １つ目を取り敢えず
                            var questInfo = seq[0].GetComponent<quest_manager_script>();

                            info.questTitle = questInfo.questTitle;
                            info.questDescription = questInfo.questDescription;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Master以外の場合は何もしない。
                    }
                    // Sent AllBuffered, so players who join later also receive this status.
                    RpcSetStatus(info);
                }

                // Sent from the same client after the status RPC.
                RpcSetReady(true);
            }
        }

        void OnDestroy()
        {
            // The lobby view belongs to this player and is destroyed with it.
            if (lobbyObject != null)
                Destroy(lobbyObject.gameObject);

            //一回登録したらタイトルからしか呼ばれない
            if (PhotonManager.instance != null)
            {
                PhotonManager.instance.UnregisterNetworkPlayer(this);
            }

            //自分なら
            if (isSelf)
            {
                if (world_coord_info.instance)
                    world_coord_info.instance.MultiPlayerCoordUnregister();
            }

            // Unhooks the quest-clear handler, which the master's copy registers on every client,
            // so a destroyed player is not called back by the quest.
            UnRegisterQuest();   
        }

        /// <summary>
        /// Photon callback when the master changes. If the local client becomes master while in
        /// game, each player copy on that client subscribes to quest clear, the step
        /// OnEnterGameScene took only for the master-owned copy.
        /// </summary>
        private void OnMasterClientSwitched(global::PhotonPlayer newMasterClient)
        {
            Debug.Log("PhotonPlayer.OnMasterClientSwitched");

            if (newMasterClient.IsLocal && isInGame)
            {
                RegisterQuest();
            }
        }

        /// <summary>
        /// Builds a new U_MechCollection_Info ScriptableObject from the synced part names; each
        /// call creates a separate instance.
        /// </summary>
        public U_MechCollection_Info GetNewMechInfo()
        { 
            U_MechCollection_Info info = ScriptableObject.CreateInstance<U_MechCollection_Info>();

            info.currentHeadSet     = statusInfo.currentHeadSet;
            info.currentBodySet     = statusInfo.currentBodySet;
            info.currentArmSet      = statusInfo.currentArmSet;
            info.currentLegSet      = statusInfo.currentLegSet;
            info.currentWepLSet     = statusInfo.currentWepLSet;
            info.currentWepRSet     = statusInfo.currentWepRSet;
            info.currentDriveSet    = statusInfo.currentDriveSet;
            info.currentSigma       = statusInfo.currentSigma;

            return info;
        }

        /// <summary>
        /// Called on entering the lobby scene. It creates this player's lobby view and clears the
        /// in-game and map-loaded flags, so a return from a game starts fresh.
        /// </summary>
        public void OnEnterLobbyScene()
        {
            //ロビーシーンにいるときは
            lobbyObject = Instantiate(lobbyPlayerPrefab);
            lobbyObject.Init(this);

            //各情報
            isInGame = false;
            isMapLoaded = false;
        }

        /// <summary>
        /// Called on entering the game scene for every player copy. Only the master-owned copy
        /// subscribes to quest clear, only the local player waits for the map, and CreateGamePlayer
        /// spawns only for the owner.
        /// </summary>
        public void OnEnterGameScene()
        {
            Debug.LogFormat("OnEnterGameScene: player{0}", playerId);

            isInGame = true;
            
            // マルチクエスト登録
            if(isMasterClient)
                RegisterQuest();
                        
            // 個人用
            if(isSelf)
                StartCoroutine(OnBlockLoading());

            //ゲームプレイヤーをシーンに生成してマネージャーで管理
            CreateGamePlayer();

        }

        /// <summary>
        /// Polls once per frame until both the block and the current quest exist, then RPCs to all,
        /// so every client marks this player's map as loaded.
        /// </summary>
        IEnumerator OnBlockLoading()
        {
            // 読み込み完了まで待つ
            while (world_build_script.instance.currentBlock == null || world_event_script.instance.currentQuest == null)
            {
                yield return null;
            }

            // 読み込みが終わったよと送る
            photonView.RPC("OnRpcMapLoaded", PhotonTargets.All);
        }

        [PunRPC]
        void OnRpcMapLoaded()
        {
            isMapLoaded = true;
        }

        /// <summary>
        /// マスターからの遷移指示
        /// </summary>
        public void RpcChangeGameScene()
        {
            // Only the master client's own copy sends. AllViaServer routes the call through the
            // server, so the master receives it like everyone else instead of running it at once.
            if (isMasterClient)
            {
                photonView.RPC("OnRpcChangeGameScene", PhotonTargets.AllViaServer);
            }
        }

        [PunRPC]
        void OnRpcChangeGameScene()
        {
            // area stays -1 until a status RPC has arrived, so a negative value means the master's
            // location is unknown, and the change stops with an error.
            if (statusInfo.area >= 0)
            {
				// マルチプレイ用のセーブスポットを確保しておく
				world_coord_info.instance.inGameSavePosition(character_controller_script.instance.transform);

                //みんなのセーブフィールド作る
                world_coord_info.instance.MultiPlayerCoordRegister(statusInfo.area, statusInfo.section, statusInfo.multiSpot, statusInfo.multiQuestID);

                //クエストを作成する、受ける準備、Web系は全部終わってから遷移
                StartCoroutine(MultiQuestRequest(statusInfo.multiQuestID));
            }
            else
            {
                SystemError("マスターの情報が取得できません");
            }
        }

        /// <summary>
        /// Resumes Photon's message queue first, because MultiQuestRequest pauses it and an error
        /// would otherwise leave incoming RPCs held.
        /// </summary>
        private void SystemError(string msg, DBServerNextSceneType nextSceneType = DBServerNextSceneType.None)
        {
            PhotonNetwork.isMessageQueueRunning = true;

            if (actionSystemError != null)
                actionSystemError(msg, nextSceneType);

        }
        
        /// <summary>
        /// Pauses the message queue so incoming RPCs wait while the quest request runs. It looks up
        /// the quest by ID in the player's multi-quest list; the request's callback tells
        /// PhotonManager to change scenes, and a missing ID reports an error, which resumes the
        /// queue.
        /// </summary>
        IEnumerator MultiQuestRequest(int questID)
        {
            PhotonNetwork.isMessageQueueRunning = false;
           
            QuestParamInfo questInfo = uManager_script.instance.plyCollection.multiQuestIDList.Find(info => info.questID == questID);

            if (questInfo != null)
            {
                // yield return StartCoroutine waits for the web coroutine to finish before this
                // coroutine ends.
                yield return StartCoroutine(DB_Manager.instance._MultiQuest(questInfo._isNew, world_coord_info.instance.multiQuestId, uManager_script.instance.playerObj.questInfo.singleTransactionId, uManager_script.instance.playerObj.seasonInfo.eventId, uManager_script.instance.playerObj.seasonInfo.seasomCount, uManager_script.instance.playerObj.area, uManager_script.instance.playerObj.section, character_controller_script.instance.enmIds, uManager_script.instance._unlockedQuest, res =>
                {
                    PhotonManager.instance.OnChangeGameScene();
                }));

            }
            else
            {
                Debug.LogError("No Quest Match!");
                SystemError("クエストがありません");
            }
        }

/// <summary>
/// Sent to All without buffering, so a player who joins afterward does not get this id from the
/// RPC.
/// </summary>
public void RpcSetPlayerId(int playerId)
        {
            photonView.RPC("OnRpcSetPlayerId", PhotonTargets.All, playerId);
        }

        [PunRPC]
        void OnRpcSetPlayerId(int playerId)
        {
            this.playerId = playerId;

            if (actionDidChangeValue != null)
            {
                actionDidChangeValue(this, ValueType.playerId);
            }
        }
        
        /// <summary>
        /// Arguments are positional and must keep the same order and types as OnRpcSetStatus's
        /// parameters.
        /// </summary>
        public void RpcSetStatus(Info status)
        {
			photonView.RPC ("OnRpcSetStatus", PhotonTargets.AllBuffered,
				status.playerName, status.currentHeadSet, status.currentBodySet, 
				status.currentArmSet, status.currentLegSet, status.currentWepLSet, 
				status.currentWepRSet, status.currentDriveSet, status.currentSigma,
				status.rank, 
				status.area, status.section, status.multiSpot, status.multiQuestID, 
				status.questTitle, status.questDescription
			);
			
        }

        [PunRPC]
		void OnRpcSetStatus(string name, string head, string body, string arm, string leg, 
			string wepL, string wepR, string drive, string sigma, 
			int rank, 
			int area, int section, int multiSpot, int multiQuestId, 
			string questTitle, string questDescription
		)
        {
            // A new Info replaces statusInfo instead of changing it in place, so a reference a
            // listener kept to the old one does not change.
            Info newInfo = new Info();
            newInfo.playerName = name;

            newInfo.currentHeadSet = head;
            newInfo.currentBodySet = body;
            newInfo.currentArmSet = arm;
            newInfo.currentLegSet = leg;
            newInfo.currentWepLSet = wepL;
            newInfo.currentWepRSet = wepR;
            newInfo.currentDriveSet = drive;
            newInfo.currentSigma = sigma;

            newInfo.rank = rank;
            newInfo.area = area;
            newInfo.section = section;
            newInfo.multiSpot = multiSpot;
            newInfo.multiQuestID = multiQuestId;
            newInfo.questTitle = questTitle;
            newInfo.questDescription = questDescription;

			statusInfo = newInfo;

            if (actionDidChangeValue != null)
            {
                actionDidChangeValue(this, ValueType.statusInfo);
            }
        }

        /// <summary>
        /// Clears ready only on this client; no RPC is sent.
        /// </summary>
        public void ResetReady()
        {
            ready = false;
        }

        public void RpcSetReady(bool value)
        {
            // Each call is buffered, so a later joiner replays them in order and ends on the last
            // value sent.
            photonView.RPC("OnRpcSetReady", PhotonTargets.AllBuffered, value);
        }

        [PunRPC]
        void OnRpcSetReady(bool value)
        {
            ready = value;

            if (actionDidChangeValue != null)
            {
                actionDidChangeValue(this, ValueType.ready);
            }
        }

        public void CreateGamePlayer()
        {
            // Only the owning client spawns its character; the other clients get it through
            // PhotonNetwork.Instantiate's network replication.
            if (photonView.isMine)
            {
                StartCoroutine(CreateGamePlayerCall());
            }
        }

        IEnumerator CreateGamePlayerCall()
        {
            // Spawned at the origin in group 0, then the character's own RPC passes on this
            // player's id.
            GameObject obj = PhotonNetwork.Instantiate(gamePlayerPrefab,
            new Vector3(), Quaternion.identity, 0);

            CharacterNetworkTransfer character = obj.GetComponent<CharacterNetworkTransfer>();
            character.RpcSetPlayerId(playerId);

            yield return null;
        }

        public void RpcUpdateCountDown(float count)
        {
            photonView.RPC("OnRpcUpdateCountDown", PhotonTargets.All, count);
        }

        [PunRPC]
        void OnRpcUpdateCountDown(float count)
        {
            if (actionUpdateCountDown != null)
            {
                actionUpdateCountDown(count);
            }
        }

        public void RpcStartRequest()
        {
            // Buffered via the server, so players who arrive later also get start set, and the
            // sender receives it through the server like everyone else.
            photonView.RPC("OnRpcStartRequest", PhotonTargets.AllBufferedViaServer);
        }

        [PunRPC]
        void OnRpcStartRequest()
        {
            this.start = true;

            if (actionStartRequest != null)
            {
                actionStartRequest();
            }
        }

        /// <summary>
        /// Subscribes only when the event system and its current quest exist. Each call adds one
        /// subscription, and UnRegisterQuest removes one.
        /// </summary>
        public void RegisterQuest()
        {
            if(world_event_script.instance && world_event_script.instance.currentQuest)
            { 
                world_event_script.instance.currentQuest.actionQuestClear += OnQuestClear;
            }
        }

        public void UnRegisterQuest()
        {
            if (world_event_script.instance && world_event_script.instance.currentQuest)
            { 
                world_event_script.instance.currentQuest.actionQuestClear -= OnQuestClear;
            }
        }

        void OnQuestClear(quest_manager_script quest)
        {
        }

        // ネットワーク用のステータス情報をここでまとめておく


        public class Info
        {
            public string playerName;

            // ロボット
            public string currentHeadSet;
            public string currentBodySet;

            public string currentArmSet;
            public string currentLegSet;

            public string currentWepLSet;
            public string currentWepRSet;

            public string currentDriveSet;
            public string currentSigma;

            public int rank;

            // 位置情報 同期はこれだけ
            // マルチプレイ用　マスターのロケーション
            public int area = -1;

            public int section;

            public int multiSpot;

            // QuestInfo
            public int multiQuestID;

            /// <summary>
            /// questTitle and questDescription stay null when the sender could not read a quest
            /// sequence.
            /// </summary>
            public string questTitle;

            public string questDescription;
        }
    }
}
