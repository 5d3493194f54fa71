/*
 * Wraps an enemy that is spawned locally on every client under a Photon-networked object. The
 * owner calls SetEnemyPlacer, which broadcasts either the placer's ids or a bundle path. Each
 * client then waits for the placer or loads the bundle, instantiates the enemy under this object
 * and points the sync transform and animator components at it. On the copy whose photonView is
 * mine, OnMasterClient hooks the enemy's death, target, weapon, HP and FSM events and forwards
 * each one as an RPC. Other copies apply those RPCs to their own enemy. A new local master client
 * reruns the same hookup.
 */
using Project.Networking;
using System;
using System.Collections;
using UnityEngine;

public class EnemyNetworkTransfer : Photon.MonoBehaviour
{
    /// <summary>
    /// Holds the prefab to spawn; OnInitialize overwrites it with the spawned instance, so after
    /// setup it names the live enemy rather than the asset.
    /// </summary>
    public GameObject enemyPrefab;

    [Header("Syncs")]
    public float syncHp;
    public float syncShield;

    public int placerId;
    public int missionId;

    private EnemyBaseController _enemyController;
    private Animator _animator;
    private Transform _transform;
    private damage_system_script _damageSystem;

    private FsmEnemyManager _fsmManager;
    [NonSerialized]
    public enemy_placer_script _enemyPlacer;
    /// <summary>
    /// Set once a load starts, so a repeated setup RPC cannot start a second bundle load.
    /// </summary>
    private bool isLoadBundle;

    private void Start()
    {
        // Only a prefab assigned in advance initializes here; otherwise setup waits for one of the
        // setup RPCs.
        if (enemyPrefab != null)
        {
            OnInitialize();
        }
    }

    void OnDestroy()
    {
        if (_enemyController)
        {
            // Removes the spawned enemy root together with this wrapper.
            Destroy(_enemyController.gameObject);
        }
    }

    public void SetEnemyPlacer(enemy_placer_script placer)
    {
        // A registered placer lets each client find it by mission and placer id; otherwise only
        // the path is sent, clients never get _enemyPlacer, and the placer callbacks are skipped.
        // AllViaServer also delivers to the sender.
        if (enemy_placer_script.IsPlacerReady(placer.missionId, placer.placerId))
        {
            photonView.RPC("OnRpcSetupEnemy", PhotonTargets.AllViaServer, placer.missionId, placer.placerId);
        }
        else
        {
            photonView.RPC("OnRpcSetupEnemyForBundle", PhotonTargets.AllViaServer, placer.path);
        }
    }

    void LoadBundle(string bundlePath)
    {
        if (isLoadBundle) return;
        // An empty path returns before the flag is set, so a later call with a real path can still
        // load.
        if (bundlePath.Length <= 0) return;

        isLoadBundle = true;
        StartCoroutine(InLoadBundle(bundlePath));
    }

    IEnumerator InLoadBundle(string bundlePath)
    {
        // The collector's callback replaces enemyPrefab with the loaded asset before OnInitialize
        // runs; if it never assigns one, OnInitialize returns on null.
        yield return StartCoroutine(SingletonBehaviour<ModuleBundler_Collector>.instance.LoadEnmBundle(bundlePath, (loadedAsset) =>
        {
            enemyPrefab = loadedAsset;
        }));
        OnInitialize();
    }

    void OnInitialize()
    {
        if (enemyPrefab == null) return;

        // Spawning happens once; a repeated call only reapplies the network flags below.
        if (_enemyController == null)
        {
            enemyPrefab = Instantiate(enemyPrefab, transform.position, transform.rotation);
            _enemyController = enemyPrefab.GetComponent<EnemyBaseController>();
            _animator = enemyPrefab.GetComponentInChildren<Animator>();
            _transform = enemyPrefab.GetComponent<Transform>();
            _fsmManager = enemyPrefab.GetComponent<FsmEnemyManager>();
            _damageSystem = enemyPrefab.GetComponent<damage_system_script>();

            // Every copy starts remote; OnMasterClient clears this on the owning copy.
            _damageSystem.isRemote = true;

            // With a placer, the placer receives the controller and this wrapper moves under the
            // current block's spawn joint; the enemy is then parented to the wrapper and follows
            // it.
            if (_enemyPlacer != null)
            {
                _enemyPlacer.OnSetupEnemy(_enemyController);
                transform.parent = world_build_script.instance.currentBlock.spawnJoint;
            }
            _transform.parent = transform;

            // Both sync components must sit on this object; they are retargeted at the spawned
            // enemy rather than the wrapper.
            var syncTransform = GetComponent<PhotonSyncTransform>();
            syncTransform.SetTarget(_transform);

            var syncAnimator = GetComponent<PhotonSyncAnimator>();
            syncAnimator.SetTarget(_animator);
        }

        // Every copy first becomes a network client; OnMasterClient reverses this for the owner.
        _enemyController.isNetworkClient = true;

        if (_fsmManager)
        {
            _fsmManager.EnableNetwork(photonView.isMine);
        }

        if (photonView.isMine)
        {
            OnMasterClient();
        }
    }

    void OnMasterClient()
    {
        //HP 관련 이벤트
        _enemyController.isNetworkClient = false;
        // Death and target handlers are added with +=, while the weapon callbacks replace whatever
        // was assigned before.
        _enemyController.actionOnDeath += OnDeath;
        _enemyController.actionChangeTarget += OnChangeTarget;
        _enemyController.actionWeaponFire = OnWeaponFire;
        _enemyController.actionWeaponEnabled = OnWeaponEnabled;

        _damageSystem.actionChangeHp += OnChangeHp;
        _damageSystem.isRemote = false;

        if (_enemyPlacer)
        {
            _enemyController.actionOnDeath += _enemyPlacer.OnDeath;
        }

        // The damage system raises no shield event here, so a coroutine polls the value instead.
        StartCoroutine(UpdateSyncShield());

        if (_fsmManager)
        {
            _fsmManager.EnableNetwork(photonView.isMine);
            _fsmManager.actionNetworkMsg = OnFsmNetworkMsg;
            _fsmManager.actionStateChanged = OnFsmStateChanged;
            _fsmManager.StartFsm();
        }

        _enemyController.OnMasterClientSwitched();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Debug.Log("EnemyNetworkTransfer.OnMasterClientSwitched");
        // While the enemy is still loading, OnInitialize makes this copy the master once it exists.
        if (newMasterClient.IsLocal && _enemyController)
        {
            OnMasterClient();
        }
    }

    IEnumerator WaitDestroy()
    {
        yield return new WaitForSeconds(0.1f);
        PhotonNetwork.Destroy(gameObject);
    }

    IEnumerator UpdateSyncShield()
    {
        while (true)
        {
            // Only a changed value is sent; the check repeats every 0.5 s scaled by time_Multiply
            // (1 s at a multiplier of 2) until the object is destroyed.
            if (syncShield != _damageSystem.shield)
            {
                syncShield = _damageSystem.shield;
                OnChangeShield(_damageSystem.shield);
            }
            yield return new WaitForSeconds(0.5f * time_manager_script.time_Multiply);
        }
    }

    void OnDeath()
    {
        // Buffered on the server, so players who join later also receive the death.
        photonView.RPC("OnRpcDeath", PhotonTargets.AllBufferedViaServer);
    }

    void OnChangeHp(damage_system_script damage, float newHp)
    {
        // Sent to Others only, because the owner already holds the value.
        photonView.RPC("OnRpcChangeHp", PhotonTargets.Others, newHp);
    }

    void OnChangeShield(float newShield)
    {
        photonView.RPC("OnRpcChangeShield", PhotonTargets.Others, newShield);
    }

    void OnChangeTarget(damage_system_script target)
    {
        // The view is looked up on the parent of the target's damage system, and 0 encodes no
        // target; OnRpcChangeTarget reverses this by reading child 0 of the found view.
        PhotonView targetView = target == null ? null : target.transform.parent.GetComponent<PhotonView>();
        var viewId = targetView == null ? 0 : targetView.viewID;
        photonView.RPC("OnRpcChangeTarget", PhotonTargets.Others, viewId);
    }

    void OnWeaponFire(WeaponEquipPoint equipPoint, bool isFire)
    {
        // The enum travels as an int; receivers convert it back with Enum.ToObject.
        photonView.RPC("OnRpcWeaponFire", PhotonTargets.Others, (int)equipPoint, isFire);
    }

    void OnWeaponEnabled(WeaponEquipPoint equipPoint, bool enable)
    {
        photonView.RPC("OnRpcWeaponEnabled", PhotonTargets.Others, (int)equipPoint, enable);
    }

    void OnFsmStateChanged(int stateNameHath)
    {
        photonView.RPC("OnRpcFsmChangeState", PhotonTargets.Others, stateNameHath);
    }

    void OnFsmNetworkMsg(int stateNameHash, FsmMsgBase fsmMsg)
    {
        // Exact type checks mean only the base message (command only) and FsmMsgHitPerticle
        // (command, point, target view) are sent; any other subtype is dropped.
        if (fsmMsg.GetType() == typeof(FsmMsgBase))
        {
            photonView.RPC("OnRpcFsmMsg", PhotonTargets.Others, stateNameHash, fsmMsg.command);
            return;
        }

        if (fsmMsg.GetType() == typeof(FsmMsgHitPerticle))
        {
            var hitMsg = (FsmMsgHitPerticle)fsmMsg;
            photonView.RPC("OnRpcFsmMsgHitPerticle", PhotonTargets.Others, stateNameHash, hitMsg.command, hitMsg.point, hitMsg.targetViewId);
        }
    }

    [PunRPC]
    void OnRpcSetupEnemy(int missionId, int placerId)
    {
        this.placerId = placerId;
        this.missionId = missionId;
        StartCoroutine(WaitSetupPlacer());
    }

    IEnumerator WaitSetupPlacer()
    {
        // Polls once per frame until a placer with these ids is registered, with no time limit.
        while (!enemy_placer_script.IsPlacerReady(missionId, placerId))
        {
            yield return null;
        }
        // A null result ends setup here, and no bundle is loaded.
        _enemyPlacer = enemy_placer_script.FindPlacer(missionId, placerId);
        if (_enemyPlacer != null)
        {
            Debug.LogFormat("SetupEnemy > {0}", _enemyPlacer.name);
            LoadBundle(_enemyPlacer.path);
        }
    }

    [PunRPC]
    void OnRpcSetupEnemyForBundle(string bundlePath)
    {
        Debug.LogFormat("SetupEnemy for Bundle > {0}", bundlePath);
        LoadBundle(bundlePath);
    }

    [PunRPC]
    void OnRpcChangeHp(float value)
    {
        // syncHp is stored even before the enemy is spawned, while _damageSystem is still null.
        syncHp = value;
        if (_damageSystem)
            _damageSystem.hp = value;
    }

    [PunRPC]
    void OnRpcChangeShield(float value)
    {
        syncShield = value;
        if (_damageSystem)
            _damageSystem.shield = value;
    }

    [PunRPC]
    void OnRpcChangeTarget(int viewId)
    {
        PhotonView targetView = (viewId == 0) ? null : PhotonView.Find(viewId);
        damage_system_script target = (targetView != null && targetView.transform.childCount > 0) ? targetView.transform.GetChild(0).GetComponent<damage_system_script>() : null;

        if (_enemyController)
        {
            _enemyController.currentTarget = target;
        }
    }

    [PunRPC]
    void OnRpcDeath()
    {
        // The owner destroys the network object for everyone, and OnDestroy then removes the
        // spawned enemy; other copies play the death on their own enemy.
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else if (_enemyController)
        {
            _enemyController.Death();
        }
        else if (_enemyPlacer)
        {
            // The enemy is still loading here: its placer hears the death as the enemy's would.
            _enemyPlacer.OnDeath();
        }
    }

    [PunRPC]
    void OnRpcFsmChangeState(int stateNameHash)
    {
        if (_fsmManager)
        {
            // The FSM manager maps the sent hash back to a state name.
            _fsmManager.currentStateName = _fsmManager.stateNameHashToStateName(stateNameHash);
        }
    }

    [PunRPC]
    void OnRpcFsmMsg(int stateNameHash, int command)
    {
        if (_fsmManager)
        {
            // The base message is rebuilt from its command alone; the hit version below copies
            // every field that was sent.
            var msg = FsmMsgBase.Create(command);
            _fsmManager.SendNetworkMessage(stateNameHash, msg);
        }
    }

    [PunRPC]
    void OnRpcFsmMsgHitPerticle(int stateNameHash, int command, Vector3 point, int targetViewId)
    {
        if (_fsmManager)
        {
            var msg = new FsmMsgHitPerticle();
            msg.command = command;
            msg.point = point;
            msg.targetViewId = targetViewId;
            _fsmManager.SendNetworkMessage(stateNameHash, msg);
        }
    }

    [PunRPC]
    void OnRpcWeaponFire(int equipPoint, bool isFire)
    {
        if (_enemyController)
            _enemyController.WeaponFire((WeaponEquipPoint)Enum.ToObject(typeof(WeaponEquipPoint), equipPoint), isFire);
    }

    [PunRPC]
    void OnRpcWeaponEnabled(int equipPoint, bool enable)
    {
        if (_enemyController)
            _enemyController.WeaponEnabled((WeaponEquipPoint)Enum.ToObject(typeof(WeaponEquipPoint), equipPoint), enable);
    }
}
