/*
 * Tracks the charge rate of one special skill, fills it from damage of a matching type, and runs
 * the skill's timed actions while it plays. Setting skillId looks up the SkillHolder and disables
 * the component when none is found. StartSkill sets the timer and calls OnEnter on the actions.
 * Update ticks them until time runs out, then StopSkill calls OnExit, empties the rate and raises
 * actionFinish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillController : MonoBehaviour
{
	public SpecialActionList skillId
	{
		get
		{
			return this._skillId;
		}
		set
		{
			this._skillId = value;
			// A null holder disables the component, so Update never runs for an unknown skill.
			this._holder = SingletonBehaviour<uManager_script>.instance.skillCollection.GetSkill(this.skillId);
			if (this._holder == null)
			{
				base.enabled = false;
			}
			else
			{
				this.upType = this.holder.upType;
			}
		}
	}

	public float timeMax { get; private set; }

	public SkillHolder holder
	{
		get
		{
			return this._holder;
		}
	}

	private void Update()
	{
		if (this.skillPlaying)
		{
			this.timeLeft -= time_manager_script.deltaTime;
			if (this.timeLeft <= 0f)
			{
				this.StopSkill();
			}
			else if (this.actionList != null)
			{
				this.actionList.ForEach(delegate(SkillActionBase a)
				{
					a.OnUpdate();
				});
			}
		}
	}

	public bool IsSkillAvailable()
	{
		return this.skillEnabled && this.rate >= 1f;
	}

	public void AddRate(float newRate)
	{
		if (!this.skillPlaying)
		{
			// The bonus scales the gain by (1 + skillUpRate): 0.1 with skillUpRate 0.5 adds 0.15,
			// and the sum is clamped to 0..1.
			newRate = newRate * this.skillUpRate + newRate;
			newRate = Mathf.Clamp01(this.rate + newRate);
			if (newRate != this.rate)
			{
				this.rate = newRate;
				if (this.actionRateChanged != null)
				{
					this.actionRateChanged(this);
				}
			}
		}
	}

	public void AddDamage(SkillUpType type, float damage)
	{
		if (this.holder != null && type == this.holder.upType)
		{
			// Damage is scaled by upSpeed / 1000: damage 200 with upSpeed 2 passes 0.4 to AddRate.
			this.AddRate(damage * this.holder.upSpeed * 0.001f);
		}
	}

	public void StartSkill()
	{
		this.skillPlaying = true;
		// Assumes a non-null holder, which the skillId setter guarantees only while the component
		// stays enabled.
		this.timeLeft = this.holder.time;
		this.timeMax = this.timeLeft;
		// The prefab is created only once, and later starts reuse the same action list.
		if (this.holder.actionPrefab != null && this.actionObject == null)
		{
			this.actionObject = UnityEngine.Object.Instantiate<GameObject>(this.holder.actionPrefab);
			this.actionObject.transform.SetParent(base.transform, false);
			SkillActionBase[] components = this.actionObject.GetComponents<SkillActionBase>();
			this.actionList = new List<SkillActionBase>(components);
			this.actionList.ForEach(delegate(SkillActionBase a)
			{
				a.controller = this;
			});
		}
		if (this.actionList != null)
		{
			this.actionList.ForEach(delegate(SkillActionBase a)
			{
				a.OnEnter();
			});
		}
		if (this.actionStart != null)
		{
			this.actionStart(this);
		}
	}

	public void StopSkill()
	{
		if (this.skillPlaying)
		{
			if (this.actionList != null)
			{
				this.actionList.ForEach(delegate(SkillActionBase a)
				{
					a.OnExit();
				});
			}
			this.skillPlaying = false;
			if (this.actionFinish != null)
			{
				this.actionFinish(this);
			}
		}
		// This must come after skillPlaying is cleared, because AddRate ignores changes while
		// playing; -100 always clamps the rate to 0.
		this.AddRate(-100f);
		this.timeLeft = 0f;
	}

	[NonSerialized]
	public SkillManager manager;

	public Action<SkillController> actionStart;

	public Action<SkillController> actionFinish;

	public Action<SkillController> actionRateChanged;

	public float rate;

	public float timeLeft;

	public bool skillEnabled;

	public bool skillPlaying;

	public SkillUpType upType;

	public int index;

	public float skillUpRate;

	[SerializeField]
	private SkillHolder _holder;

	private SpecialActionList _skillId;

	private List<SkillActionBase> actionList;

	private GameObject actionObject;
}
