/*
 * Preset asset that holds skill settings and looks one up by its skill id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "02_Preset/00_Skill/SkillCollection")]
public class SkillCollection : ScriptableObject
{
	public List<SkillHolder> skillList;

	public SkillHolder GetSkill(SpecialActionList skillId)
	{
		// Find returns the first holder with that id, or null when none matches.
		return skillList.Find(s => s.skillId == skillId);
	}
}
