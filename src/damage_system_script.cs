using System;
using UnityEngine;

/// <summary>
/// Hull and shield of anything that can be hit (player, enemy, NPC). Damage takes the shield first,
/// then the hull; hp never goes below 0.
/// </summary>
public class damage_system_script : MonoBehaviour
{
	public enum DamageType
	{
		hull,
		shield,
	}

	public event Action<damage_system_script, float> actionChangeHp;
	public event Action<damage_system_script, float> actionChangeShield;
	public event Action<float, DamageType, GameObject> actionDamage;
	public event Action<float> actionDamageTarget;
	// Raised on the attacker with the target it hit (toxic skill).
	public event Action<damage_system_script> actionHitTarget;

	public float maxHp = 100f;
	public float maxShield = 100f;
	// Shield regained per second.
	public float shieldRecovery = 0f;
	// Aim point in local space; other objects aim and home at it.
	public Vector3 damageOffset = Vector3.zero;

	// Points the attacker gets for the kill (EnemyScore).
	public int score;

	// No damage is taken: spawn protection.
	public bool isSafeMode;
	// Hp stays above 0.
	public bool isSurviveMode;
	// A network mirror: its values come from the owner, local hits are ignored.
	public bool isRemote;

	// Set by running skills: hull damage this one takes (armor), shield damage its hits deal (shield breaker).
	[NonSerialized]
	public float hullDamageRate = 1f;
	[NonSerialized]
	public float shieldDamageRate = 1f;

	[SerializeField]
	private float _hp;
	[SerializeField]
	private float _shield;

	/// <summary>
	/// Listeners get the new value while hp still holds the old one.
	/// </summary>
	public float hp
	{
		get { return _hp; }
		set
		{
			float v = Mathf.Max(0f, value);
			if (actionChangeHp != null)
			{
				actionChangeHp(this, v);
			}
			_hp = v;
		}
	}

	public float shield
	{
		get { return _shield; }
		set
		{
			float v = Mathf.Max(0f, value);
			if (actionChangeShield != null)
			{
				actionChangeShield(this, v);
			}
			_shield = v;
		}
	}

	public Vector3 damagePoint
	{
		get { return transform.TransformPoint(damageOffset); }
	}

	public void Init()
	{
		hp = maxHp;
		shield = maxShield;
	}

	public void Recovery()
	{
		Init();
	}

	public bool IsLive()
	{
		return _hp > 0f;
	}

	public bool IsShieldAvailable(float cost)
	{
		return _shield >= cost;
	}

	public void AddShield(float delta)
	{
		shield = Mathf.Clamp(_shield + delta, 0f, maxShield);
	}

	/// <summary>
	/// Without an attacker it is a cost paid from the shield (boost, dodge), not a hit: no damage
	/// event is raised and safe mode does not stop it.
	/// </summary>
	public void AddShieldDamage(float amount, GameObject attacker = null)
	{
		if (isRemote || (attacker && (isSafeMode || !IsLive())))
		{
			return;
		}
		shield = _shield - amount;
		if (attacker)
		{
			if (actionDamage != null)
			{
				actionDamage(amount, DamageType.shield, attacker);
			}
			OnDamageTarget(amount, attacker);
		}
	}

	public void AddDamage(float amount, GameObject attacker)
	{
		if (isSafeMode || isRemote || !IsLive())
		{
			return;
		}

		damage_system_script attackerDamage = attacker ? attacker.GetComponent<damage_system_script>() : null;
		float shieldRate = attackerDamage ? attackerDamage.shieldDamageRate : 1f;
		DamageType type = DamageType.shield;
		// The part of the hit left once the shield is gone; the shield takes shieldRate per point.
		float rest = amount - _shield / shieldRate;
		if (rest <= 0f)
		{
			shield = -rest * shieldRate;
		}
		else
		{
			if (_shield > 0f)
			{
				shield = 0f;
			}
			type = DamageType.hull;
			float newHp = _hp - rest * hullDamageRate;
			if (isSurviveMode && newHp < 1f)
			{
				newHp = Mathf.Min(_hp, 1f);
			}
			hp = newHp;
		}

		if (actionDamage != null)
		{
			actionDamage(amount, type, attacker);
		}
		OnDamageTarget(amount, attacker);

		if (!IsLive() && attacker)
		{
			EnemyScore enemyScore = new EnemyScore();
			enemyScore.score = score;
			enemyScore.name = name;
			attacker.SendMessage("OnAddScore", enemyScore, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDamageTarget(float amount, GameObject attacker)
	{
		if (attacker)
		{
			damage_system_script attackerDamage = attacker.GetComponent<damage_system_script>();
			if (attackerDamage && attackerDamage.actionDamageTarget != null)
			{
				attackerDamage.actionDamageTarget(amount);
			}
			if (attackerDamage && attackerDamage.actionHitTarget != null)
			{
				attackerDamage.actionHitTarget(this);
			}
		}
	}

	void Update()
	{
		if (!isRemote && shieldRecovery > 0f && IsLive() && _shield < maxShield)
		{
			shield = Mathf.Min(maxShield, _shield + shieldRecovery * time_manager_script.deltaTime);
		}
	}
}
