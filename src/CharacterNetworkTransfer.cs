/*
 * Links a networked Photon object to a character controller and mirrors that character's state
 * between clients. Initialization runs once, as soon as a playerId of zero or more is known,
 * either at Start or from the buffered OnRpcSetPlayerId. On the owning client, events from the
 * controller and damage system, plus a polled shield value, are sent to the other clients as RPCs.
 * On those clients the matching PunRPC handlers apply them to a spawned copy of the character.
 * Only the master client sends score changes, and UnlinkPlayer detaches the local character again.
 */
using UnityEngine;
using Project.Networking;
using System.Collections.Generic;

[RequireComponent(typeof(PhotonView))]
public class CharacterNetworkTransfer : Photon.MonoBehaviour
{
	[Header("Syncs")]
    public int playerId = -1;
    public GameObject playerPrefab;
    private float syncShield;

    private Project.Networking.PhotonPlayer netPlayer;
    private character_controller_script _playerController;
    private Animator _animator;
    private Transform _transform;
    private damage_system_script _damageSystem;
    private CharacterMechController _mechController;
    /// <summary>
    /// Set at the start of OnInitialize so that Start and OnRpcSetPlayerId cannot both initialize.
    /// </summary>
    private bool initalized;

    [SerializeField]
    [ReadOnly]
    private bool isSelf;
    [SerializeField]
    [ReadOnly]
    private bool isMaster;

    private float shieldSyncRate;

    void Start () {
        if (playerId >= 0 && !initalized) {
           OnInitialize();
		}
        // Replaces the isSelf value that OnInitialize read from netPlayer with this view's own
        // ownership flag.
        isSelf = photonView.isMine;
    }

	/// <summary>
	/// Only stores the id, so it must be called before Start for Start to initialize with it.
	/// </summary>
	public void Init(int playerId) {
		this.playerId = playerId;
	}

	void OnInitialize()
	{
        initalized = true;
        
		netPlayer = PhotonManager.instance.GetPlayerByPlayerId(playerId);
        isSelf = netPlayer.isSelf;
        isMaster = netPlayer.isMaster;

        // Without playerPrefab nothing is bound: no controller, no event hookup and no sync
        // targets.
        if (playerPrefab)
        {
            //префаб локального игрока
        	if (photonView.isMine && character_controller_script.instance) {
				_playerController = character_controller_script.instance;
        	}
			else {
                // Every other case, including an owned view with no existing controller, spawns a
                // fresh copy.
                _playerController = Instantiate(playerPrefab).GetComponent<character_controller_script>();
            }

            

            _animator = _playerController.animator;
            _transform = _playerController.GetComponent<Transform>();
            // Other code relies on this parenting: OnChangeTarget reads the PhotonView from the
            // target's parent, and OnRpcChangeTarget takes the damage system from child 0 of the
            // found view.
            _transform.parent = transform;
            _damageSystem = _playerController.GetComponent<damage_system_script>();
            _mechController = _playerController.GetComponent<CharacterMechController>();

            //если этого игрока управляет не этот клиент, деактивируем ненужные объекты
            if (!netPlayer.photonView.isMine) {
                var activator = _playerController.GetComponent<characterActivator>();
                activator.RemoteDisableObjects();
            }

            _playerController.isNetworkRemote = !netPlayer.photonView.isMine;
            _playerController.isNetworkLocal = netPlayer.photonView.isMine;
            _playerController.playerId = playerId;
            _playerController.playerName = netPlayer.statusInfo.playerName;

            if (MultiModeSetting.instance) {
                _playerController.multiMode =MultiModeSetting.instance.multiMode;
            }

            // Remote copies get their mech setup from the network player; only the owner hooks
            // events and sends RPCs.
            if (!netPlayer.photonView.isMine) {
				_playerController.mechInfo = netPlayer.GetNewMechInfo();
			}
			else {
                //обработка локального игрока
				_playerController.actionWeaponFire += OnWeaponFire;
				_playerController.actionChangeTarget += OnChangeTarget;
                _playerController.actionBoostOn = OnBoost;
                _playerController.actionRecovery = OnRecovery;
				_playerController.skillMakager.actionSkillStart += OnSkillStart;
				_damageSystem.actionChangeHp += OnChangeHp;
				_damageSystem.actionDamage += OnDamage;
				// The shield is polled instead of raised as an event. The 0.5 s interval is
				// divided by the time multiplier, so a multiplier of 2 gives 0.25 s between
				// checks.
				shieldSyncRate = .5f / time_manager_script.time_Multiply;
                StartCoroutine(UpdateSyncShield());
                SendNowStatus();
            }
            

            if (isMaster)
            {
                OnMasterClient();
            }

            // Neither GetComponent result is null-checked, so both sync components must sit on
            // this object; they are aimed at the controller's transform and animator.
            var syncTransform = GetComponent<PhotonSyncTransform>();
			syncTransform.SetTarget(_transform);
			var syncAnimator = GetComponent<PhotonSyncAnimator>();
			syncAnimator.SetTarget(_animator);
		}
	}

    void OnMasterClient()
    {
		if (_playerController)
		{
            _playerController.actionChangeScore += OnChangeScore;
		}
    }

	void OnDestroy()
	{
		// Remote copies are destroyed along with this object; the local character is left alive.
		if (_playerController && !isSelf)
		{
			Destroy(_playerController.gameObject);
		}
	}

    void OnDisconnectedFromPhoton(){
        UnlinkPlayer();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
		Debug.Log("CharacterNetworkTransfer.OnMasterClientSwitched");

    	// When this client becomes master it starts relaying score; the isMaster check prevents a
    	// second subscription.
    	if (newMasterClient.IsLocal && !isMaster)
    	{
            isMaster = true;
            OnMasterClient();
    	}
    }

	/// <summary>
	/// Reverses OnInitialize's hookups for the local character. It unparents the character, keeps
	/// it across scene loads, enables every non-null MonoBehaviour on it and drops the reference so
	/// this object no longer drives it.
	/// </summary>
	public void UnlinkPlayer()
	{
        if (_playerController && isMaster) {
			_playerController.actionChangeScore -= OnChangeScore;
		}
        if (_playerController && isSelf) {
            _playerController.isNetworkLocal = false;
            _playerController.isNetworkRemote = false;
            _playerController.actionWeaponFire -= OnWeaponFire;
            _playerController.actionChangeTarget -= OnChangeTarget;
            _playerController.actionBoostOn = null;
            _playerController.actionRecovery = null;
            _playerController.skillMakager.actionSkillStart -= OnSkillStart;
            _damageSystem.actionChangeHp -= OnChangeHp;
			_damageSystem.actionDamage -= OnDamage;
			_playerController.transform.parent = null;
			DontDestroyOnLoad(_playerController.gameObject);
            var monos = _playerController.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour mono in monos)
            {
                if (mono != null)
                    mono.enabled = true;
            }
			_playerController = null;
        }
    }

    System.Collections.IEnumerator UpdateSyncShield()
    {
        while (true)
        {
            // Sends only when the shield differs from the last value sent.
            if (syncShield != _damageSystem.shield)
            {
                syncShield = _damageSystem.shield;
                OnChangeShield(_damageSystem.shield);
            }
            yield return new WaitForSeconds(shieldSyncRate);
        }
    }

    void SendNowStatus()
    {
        // Buffered so that clients joining later also receive the current hp and shield.
        photonView.RPC("OnRpcChangeHp", PhotonTargets.OthersBuffered, _damageSystem.hp);
        photonView.RPC("OnRpcChangeShield", PhotonTargets.OthersBuffered, _damageSystem.shield);
    }

	void OnChangeHp(damage_system_script damage, float newHp)
	{
		photonView.RPC("OnRpcChangeHp", PhotonTargets.Others, newHp);
	}

    void OnChangeShield(float newShield)
	{
		photonView.RPC("OnRpcChangeShield", PhotonTargets.Others, newShield);
	}

    void OnDamage(float damage, damage_system_script.DamageType type, GameObject attacker)
	{
		// The enum travels as an int and the attacker is not sent, so receivers apply the damage
		// with no attacker.
		photonView.RPC("OnRpcDamage", PhotonTargets.Others, damage, (int)type);
	}

    void OnRecovery()
    {
        photonView.RPC("OnRpcOnRecovery",PhotonTargets.Others);
    }

	void OnChangeScore(character_controller_script player, int newScore)
	{
		photonView.RPC("OnRpcChangeScore", PhotonTargets.Others, newScore);
	}

    void OnChangeTarget(damage_system_script target)
    {
        // Sends view id 0 when there is no target or the target's parent has no PhotonView.
        var targetView = target == null ? null : target.transform.parent.GetComponent<PhotonView>();
        int targetViewId = targetView == null ? 0 : targetView.viewID;
        photonView.RPC("OnRpcChangeTarget", PhotonTargets.Others, targetViewId);
    }

    void OnWeaponFire(WeaponEquipPoint equipPoint, bool isFire)
    {
        photonView.RPC("OnRpcWeaponFire", PhotonTargets.Others, (int)equipPoint, isFire);
    }

    void OnBoost(character_controller_script.BoostNum boostNum)
    {
        photonView.RPC("OnRpcBoost", PhotonTargets.Others, (int)boostNum);
    }

    void OnSkillStart(SkillController skill)
    {
        photonView.RPC("OnRpcSkillStart", PhotonTargets.Others, (int)skill.skillId);
    }


    public void RpcSetPlayerId(int playerId)
    {
        // AllBuffered also runs the RPC on this client and replays it to late joiners, so every
        // client initializes with the same id.
        photonView.RPC("OnRpcSetPlayerId", PhotonTargets.AllBuffered, playerId);
    }

    [PunRPC]
    void OnRpcSetPlayerId(int value)
    {
        playerId = value;
		if (value >= 0 && !initalized) {
			OnInitialize();
		}
    }

    [PunRPC]
    void OnRpcChangeHp(float value)
    {
        // The binding is checked first to guard against RPCs that arrive before OnInitialize has
        // bound a character.
        if (_damageSystem)
        {
            _damageSystem.hp = value;
        }
    }

    [PunRPC]
    void OnRpcChangeShield(float value)
    {
        if (_damageSystem)
        {
            _damageSystem.shield = value;
        }
    }

    [PunRPC]
    void OnRpcDamage(float damage, int type)
    {
        if (_playerController) 
        {
            _playerController.OnDamage(damage, TypeData.ToType<damage_system_script.DamageType>(type), null);
        }
    }

    [PunRPC]
    void OnRpcOnRecovery()
    {
        if (_playerController)
        {
            _playerController.OnRpcRecovery();
        }
    }

	[PunRPC]
	void OnRpcChangeScore(int value)
	{
        // The master is the one sending scores, so it ignores incoming ones.
        if (!isMaster && _playerController)
		{
            _playerController.score = value;
		}
	}

    [PunRPC]
    void OnRpcChangeTarget(int viewId)
    {
        // An id of 0, or a view with no children, yields no damage system and clears
        // currentTarget.
        var targetView = viewId == 0 ? null : PhotonView.Find(viewId);
        var targetDamageSystem = targetView && targetView.transform.childCount > 0 ? targetView.transform.GetChild(0).GetComponent<damage_system_script>() : null;
        _playerController.currentTarget = targetDamageSystem;
    }

    [PunRPC]
    void OnRpcWeaponFire(int equipPoint, bool isFire)
    {
        _playerController.WeaponFire(TypeData.ToType<WeaponEquipPoint>(equipPoint), isFire);
    }

    [PunRPC]
    void OnRpcBoost(int boostNum)
    {
        // A value matching none of the three cases leaves every boost flag unchanged.
        var bs = TypeData.ToType<character_controller_script.BoostNum>(boostNum);
        switch (bs)
        {
            case character_controller_script.BoostNum.sideL:
                _mechController.sideRBoost = true;
                break;
            case character_controller_script.BoostNum.sideR:
                _mechController.sideLBoost = true;
                break;
            case character_controller_script.BoostNum.thruster:
                _mechController.thrusterBoost = true;
                break;
        }
    }
    
    [PunRPC]
    void OnRpcSkillStart(int skillId)
    {
        var skillActionId = TypeData.ToType<SpecialActionList>(skillId);
        // If no controller is found for the id, no skill starts.
        var skillController = _playerController.skillMakager.FindSkillController(skillActionId);
        if (skillController)
            skillController.StartSkill();
    }
}
