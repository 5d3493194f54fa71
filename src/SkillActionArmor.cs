using UnityEngine;

/// <summary>
/// Armor skill: hull damage taken is scaled by hullDamageRate while it runs.
/// </summary>
public class SkillActionArmor : SkillActionBase
{
	public float hullDamageRate = 0.5f;

	public override void OnEnter()
	{
		damageSystem.hullDamageRate = hullDamageRate;
	}

	public override void OnExit()
	{
		damageSystem.hullDamageRate = 1f;
	}
}
