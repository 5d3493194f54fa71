using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of every enemy: its damage system, target, death and weapon events. It is ready once every
/// loading object added in Awake has been removed and Start has applied the parameters.
/// </summary>
public class EnemyBaseController : MonoBehaviour
{
	public event Action actionOnDead;
	public event Action actionOnDeath;
	public event Action<damage_system_script> actionChangeTarget;
	public Action<WeaponEquipPoint, bool> actionWeaponFire;
	public Action<WeaponEquipPoint, bool> actionWeaponEnabled;

	[Header("Parameter Settings")]
	public EnemyParamSettings paramSetting = new EnemyParamSettings();

	[NonSerialized]
	public damage_system_script damageSystem;
	[NonSerialized]
	public EnemyMissileSensor missileSensor;
	[NonSerialized]
	public CapsuleCollider _capsuleCollider;

	public bool isNetworkClient { get; set; }
	public bool isReady { get; private set; }
	public bool isDead { get; private set; }

	private damage_system_script _currentTarget;
	private EnemyTargetDetector targetDetector;
	private List<object> loadingObjects = new List<object>();
	private bool isStarted;
	private bool isDeath;

	public damage_system_script currentTarget
	{
		get { return _currentTarget; }
		set
		{
			if (_currentTarget != value)
			{
				_currentTarget = value;
				if (actionChangeTarget != null)
				{
					actionChangeTarget(value);
				}
			}
		}
	}

	public virtual void Awake()
	{
		damageSystem = GetComponent<damage_system_script>();
		damageSystem.actionChangeHp += OnChangeHp;
		_capsuleCollider = GetComponent<CapsuleCollider>();
		targetDetector = GetComponentInChildren<EnemyTargetDetector>();
		missileSensor = GetComponentInChildren<EnemyMissileSensor>();
		if (missileSensor)
		{
			missileSensor.owner = damageSystem;
		}
	}

	/// <summary>
	/// paramSetting is given by the placer after Awake, so it is applied here.
	/// </summary>
	public virtual void Start()
	{
		damageSystem.maxHp = paramSetting.hp;
		damageSystem.maxShield = paramSetting.shield;
		damageSystem.score = paramSetting.score + paramSetting.finisherScore;
		damageSystem.Init();

		isStarted = true;
		CheckReady();
	}

	public virtual void Update()
	{
	}

	public virtual void OnReady()
	{
	}

	public virtual void OnMasterClientSwitched()
	{
	}

	protected void AddLoadingObject(object o)
	{
		loadingObjects.Add(o);
	}

	protected void RemoveLoadingObject(object o)
	{
		loadingObjects.Remove(o);
		CheckReady();
	}

	void CheckReady()
	{
		if (!isReady && isStarted && loadingObjects.Count == 0)
		{
			isReady = true;
			OnReady();
		}
	}

	/// <summary>
	/// The nearest live object seen by the target detector, or none.
	/// </summary>
	protected void UpdateTarget()
	{
		damage_system_script target = null;
		if (targetDetector)
		{
			float nearest = float.PositiveInfinity;
			targetDetector.detectedTarget.RemoveAll(o => o == null);
			foreach (GameObject o in targetDetector.detectedTarget)
			{
				damage_system_script d = o.GetComponent<damage_system_script>();
				if (d == null || !d.IsLive())
					continue;
				float dist = (o.transform.position - transform.position).sqrMagnitude;
				if (dist < nearest)
				{
					nearest = dist;
					target = d;
				}
			}
		}
		currentTarget = target;
	}

	void OnChangeHp(damage_system_script damage, float newHp)
	{
		if (newHp <= 0f && !isDead)
		{
			isDead = true;
			if (actionOnDead != null)
			{
				actionOnDead();
			}
		}
	}

	/// <summary>
	/// Ends the enemy once: the placer and the network hear of it, and the object is removed.
	/// </summary>
	public void Death()
	{
		if (isDeath)
		{
			return;
		}
		isDeath = true;
		isDead = true;
		if (actionOnDeath != null)
		{
			actionOnDeath();
		}
		Destroy(gameObject);
	}

	protected bool IsAttack()
	{
		return !isDead && currentTarget != null && currentTarget.IsLive();
	}

	/// <summary>
	/// This client drives the weapon; its own fire changes go out like WeaponFire's.
	/// </summary>
	protected void SetLocalWeapon(weapon_controller_script weapon)
	{
		weapon.isLocal = true;
		weapon.actionFuncFire -= OnLocalWeaponFire;
		weapon.actionFuncFire += OnLocalWeaponFire;
	}

	void OnLocalWeaponFire(WeaponEquipPoint point, bool isFire)
	{
		if (actionWeaponFire != null)
		{
			actionWeaponFire(point, isFire);
		}
	}

	public virtual void WeaponFire(WeaponEquipPoint point, bool isFire)
	{
		if (actionWeaponFire != null)
		{
			actionWeaponFire(point, isFire);
		}
	}

	public virtual void WeaponEnabled(WeaponEquipPoint point, bool enable)
	{
		if (actionWeaponEnabled != null)
		{
			actionWeaponEnabled(point, enable);
		}
	}
}
