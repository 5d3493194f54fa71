using UnityEngine;

public abstract class SkillActionBase : MonoBehaviour
{
	[System.NonSerialized]
	public SkillController controller;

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
