using UnityEngine;

public abstract class SkillActionBase : MonoBehaviour
{
	[System.NonSerialized]
	public SkillController controller;

	// The skill owner's hull and shield: the damage system beside its SkillManager.
	protected damage_system_script damageSystem
	{
		get { return controller.manager.damageSystem; }
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnExit()
	{
	}
}
