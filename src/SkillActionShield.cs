using UnityEngine;

/// <summary>
/// Shield skill: the shield regains shieldRecovery per second while it runs, on top of its own recovery.
/// </summary>
public class SkillActionShield : SkillActionBase
{
	public float shieldRecovery = 15f;

	public override void OnUpdate()
	{
		damageSystem.AddShield(shieldRecovery * time_manager_script.deltaTime);
	}
}
