/*
 * Settings for one skill, kept in a SkillCollection's list; the display name and info text are
 * read from Skill by id on each access.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillHolder
{
	public SpecialActionList skillId;
	public SkillUpType upType;
	public float upSpeed = 1f;
	public float time = 10f;
	public Sprite icon;
	public GameObject actionPrefab;

	public string displayName { get { return Skill.GetDisplayName(skillId); } }

	public string info { get { return Skill.GetInfo(skillId); } }
}
