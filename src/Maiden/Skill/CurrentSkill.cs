/*
 * Keeps a skill table, its frequency sets and a status together so Skill can draw one random
 * skill; the default sp of int.MaxValue lets every cost pass.
 */
using Maiden.Status;

namespace Maiden.Skill
{
	public class CurrentSkill
	{
		Skills skills;
		FrequencySets skill_frequency_sets;
		StatusWithRandomAndCondition status;

		public CurrentSkill(Skills skills, FrequencySets skill_frequency_sets, StatusWithRandomAndCondition status)
		{
			this.skills              = skills;
			this.skill_frequency_sets = skill_frequency_sets;
			this.status              = status;
		}

		public Skill Skill(int sp = int.MaxValue)
		{
			return this.skills.GetRandomSkill(this.status, sp, this.skill_frequency_sets);
		}
	}
}
