using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toxic skill: every target the owner hits while it runs takes damagePerSecond until the skill ends or the
/// target dies.
/// </summary>
public class SkillActionToxic : SkillActionBase
{
	public float damagePerSecond = 4f;

	private List<damage_system_script> targets = new List<damage_system_script>();

	public override void OnEnter()
	{
		targets.Clear();
		damageSystem.actionHitTarget += OnHitTarget;
	}

	public override void OnUpdate()
	{
		targets.RemoveAll(t => !t || !t.IsLive());
		// Poison damage is a hit as well; the target is already listed, so the list does not grow here.
		for (int i = 0; i < targets.Count; i++)
		{
			targets[i].AddDamage(damagePerSecond * time_manager_script.deltaTime, damageSystem.gameObject);
		}
	}

	public override void OnExit()
	{
		damageSystem.actionHitTarget -= OnHitTarget;
		targets.Clear();
	}

	void OnHitTarget(damage_system_script target)
	{
		if (!targets.Contains(target))
		{
			targets.Add(target);
		}
	}
}
