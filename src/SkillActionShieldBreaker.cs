using UnityEngine;

/// <summary>
/// Shield breaker skill: the owner's hits take shieldDamageRate times their damage from a shield while it runs.
/// </summary>
public class SkillActionShieldBreaker : SkillActionBase
{
	public float shieldDamageRate = 2f;

	public override void OnEnter()
	{
		damageSystem.shieldDamageRate = shieldDamageRate;
	}

	public override void OnExit()
	{
		damageSystem.shieldDamageRate = 1f;
	}
}
