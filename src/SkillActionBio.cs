using UnityEngine;

/// <summary>
/// Bio repair skill: the hull regains hpRecovery per second while it runs, up to maxHp.
/// </summary>
public class SkillActionBio : SkillActionBase
{
	public float hpRecovery = 20f;

	public override void OnUpdate()
	{
		if (damageSystem.hp < damageSystem.maxHp)
		{
			damageSystem.hp = Mathf.Min(damageSystem.maxHp, damageSystem.hp + hpRecovery * time_manager_script.deltaTime);
		}
	}
}
