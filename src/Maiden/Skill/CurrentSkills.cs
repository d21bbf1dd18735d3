/*
 * NextSkills stores the skills that Skills.GetRandomSkills draws, at most one per frequency-set
 * entry and without repeats. The indexer and Count read that stored list.
 */
using System.Collections.Generic;
using Maiden.Status;

namespace Maiden.Skill
{
	public class CurrentSkills
	{
		Skills skills;
		FrequencySetsList skill_frequency_sets_list;
		StatusWithRandomAndCondition status;
		List<Skill> current_skills;

		public CurrentSkills(Skills skills, FrequencySetsList skill_frequency_sets_list, StatusWithRandomAndCondition status)
		{
			this.skills                    = skills;
			this.skill_frequency_sets_list = skill_frequency_sets_list;
			this.status                    = status;
		}

		/// <summary>
		/// Must be called before the indexer or Count, since both read the list assigned here.
		/// </summary>
		public void NextSkills(int sp = int.MaxValue)
		{
			this.current_skills = this.skills.GetRandomSkills(this.status, sp, this.skill_frequency_sets_list);
		}

		public Skill this[int index]
		{
			// An index past the drawn skills returns null.
			get { return index < this.current_skills.Count ? this.current_skills[index] : null; }
		}

		public int Count
		{
			get { return this.current_skills.Count; }
		}
	}
}
