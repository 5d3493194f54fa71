/*
 * Base for enemies whose behaviour runs on an FsmEnemyManager. Awake caches sibling components and
 * keeps the manager disabled, and OnReady initializes and enables it. Only the host starts the
 * state machine and updates targets each frame. Network clients get a frozen, gravity-free
 * Rigidbody, and the physics settings recorded in Awake are restored when this copy becomes host.
 */
using UnityEngine;
using System;
using GameSystem;
using Photon;

public class FsmEnemyController : EnemyBaseController
{
    [System.NonSerialized]
    public Rigidbody _rigidBody;
    [System.NonSerialized]
    public Animator _animator;
    [System.NonSerialized]
    public CollisionMaker _collisionMaker;
    [System.NonSerialized]
    public CharacterMover _mover;
    [System.NonSerialized]
    public EnemyAnimatorCommand _animatorCommand;

    private FsmEnemyManager _fsmManager;

    [Header("Attack Settings")]
    public float attackDamage;
    public float impactForce = 1000f;

    private bool defaultUseGravity;
    private RigidbodyConstraints defaultConstraints;

    public override void Awake()
    {
        base.Awake();
        _rigidBody = GetComponent<Rigidbody>();
        _animator = GetComponentInChildren<Animator>();
        _collisionMaker = GetComponent<CollisionMaker>();
        _mover = GetComponent<CharacterMover>();
        _fsmManager = GetComponent<FsmEnemyManager>();
        if (_fsmManager)
        {
            _fsmManager.enabled = false;
        }
        else
        {
            // Without a state machine, death is handled here, and only the host calls Death.
            actionOnDead += FsmEnemyController_actionOnDead;
        }
        if (_rigidBody)
        {
            // Recorded before Start can freeze the body on a client, so the host switch can
            // restore them.
            defaultUseGravity = _rigidBody.useGravity;
            defaultConstraints = _rigidBody.constraints;
        }
    }

    void FsmEnemyController_actionOnDead()
    {
        if (!isNetworkClient)
        {
            Death();
        }
    }

    public override void Start()
    {
        base.Start();
        if (isNetworkClient && _rigidBody)
        {
            _rigidBody.useGravity = false;
            _rigidBody.constraints = RigidbodyConstraints.FreezeAll;
        }
	}

    public override void OnMasterClientSwitched()
    {
        base.OnMasterClientSwitched();
        // Only the copy that became host gets its physics back; the network's switch message
        // reaches this method on every client.
        if (_rigidBody && !isNetworkClient)
        {
            _rigidBody.useGravity = defaultUseGravity;
            _rigidBody.constraints = defaultConstraints;
        }
    }

	public override void Update ()
	{
		base.Update();
		if (isNetworkClient || !isReady)
		{
			return;
		}
        UpdateTarget();
    }

    public override void OnReady()
    {
        base.OnReady();
        if (_fsmManager)
        {
            _fsmManager.InitFsm(this);
            _fsmManager.enabled = true;
            if (!isNetworkClient)
            {
                _fsmManager.StartFsm();
            }
        }
        // Looked up again so an Animator created under this object after Awake is found.
        _animator = GetComponentInChildren<Animator>();
        if (_animator)
        {
            // Placed on the Animator's own GameObject, where animation events calling damageOn or
            // damageOff are delivered.
            _animatorCommand = _animator.gameObject.AddComponent<EnemyAnimatorCommand>();
        }
    }

    /// <summary>
    /// The base version has no weapons; subclasses override it.
    /// </summary>
    public virtual weapon_controller_script GetWeapon(WeaponEquipPoint point)
    {
        return null;
    }
	
}
