/*
 * Holds skills keyed by ID and draws random ones under an SP limit. The constructors unpack parsed
 * data, from a loose object down to a dictionary of Skill objects. GetRandomSkill picks one
 * affordable skill, chosen through frequency sets when given and uniformly otherwise.
 * GetRandomSkills picks at most one per frequency-set entry without repeats, falling back to any
 * affordable unused skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;

namespace Maiden.Skill
{
	public class Skills
	{
		Dictionary<string, Skill> skills;

		public Skills(Dictionary<string, Skill> skills) {
			if (skills == null) {
				throw new ArgumentNullException("skills");
			}

			this.skills = skills;
			// Sorted lazily over the live keys, so the uniform pick in GetRandomSkill does not
			// depend on dictionary order.
			this.SortedSkillIDs = this.skills.Keys.OrderBy(key => key);
		}

		/// <summary>
		/// Unboxing sp as long means the parsed number must arrive boxed as a long.
		/// </summary>
		public Skills(Dictionary<string, Dictionary<string, object>> skills) : this(
			skills
				.ToDictionary(
					pair => pair.HasKeys("スキル", new HashSet<string> {"view", "sp", "effects"}).Key,
					pair => new Skill(
						pair.Key,
						(string)pair.Value["view"],
						(int)(long)pair.Value["sp"],
						(List<object>)pair.Value["effects"]
					)
				)
		) {
		}

		public Skills(Dictionary<string, object> skills) : this(skills.ToDictionary(pair => pair.Key, pair => (Dictionary<string, object>)pair.Value))
		{
		}

		public Skills(object skills) : this((Dictionary<string, object>)skills)
		{
		}

		public IOrderedEnumerable<string> SortedSkillIDs { get; private set; }

		public Skill this[string id] {
			get {
				try {
					return this.skills[id];
				} catch (KeyNotFoundException exception) {
					throw new SkillNotFoundException("スキル[" + id + "]が見つかりません", exception);
				}
			}
		}

		public Skill GetRandomSkill(StatusWithRandomAndCondition status, int sp, FrequencySets skill_frequency_sets = null)
		{
			// An sp of 0 returns null at once, even when some skill costs 0.
			if (sp == 0) {
				return null;
			}

			string skill_id;
			if (skill_frequency_sets == null) {
				var skill_ids = this.SortedSkillIDs.Where(id => this.skills[id].sp <= sp).ToList();
				if (skill_ids.Count == 0) {
					return null;
				}
				skill_id = skill_ids[status.random.Next(skill_ids.Count())];
			} else {
				skill_id = skill_frequency_sets.FrequencySet(status)
					.UseOnly(frequency => this[frequency.Key].sp <= sp)
					.ChooseRandom(status.random);
				if (skill_id == null) {
					return null;
				}
			}

			return this.skills[skill_id];
		}

		public List<Skill> GetRandomSkills(StatusWithRandomAndCondition status, int sp, FrequencySetsList skill_frequency_sets_list)
		{
			if (sp == 0) {
				return new List<Skill>();
			}

			var choiced_skill_ids = new HashSet<string>();
			// The value passed to Binarize for the first frequency set comes from the character's
			// dear value in tens: dear 25 gives index 2 and value 6. The table has 11 entries,
			// covering dear 0 to 109.
			var use_until = new[]{15, 7, 6, 5, 4, 3, 2, 2, 2, 2, 2}[Status.Master.Character.LoadDefault(false).dear / 10];

			return skill_frequency_sets_list.Select((skill_frequency_sets, index) => {
				var frequency_set = index == 0 ? skill_frequency_sets.FrequencySet(status).Binarize(use_until) : skill_frequency_sets.FrequencySet(status);

				var skill_id = frequency_set.UseOnly(frequency => this[frequency.Key].sp <= sp && !choiced_skill_ids.Contains(frequency.Key)).ChooseRandom(status.random);
				if (skill_id == null) {
					var skill_ids = this.skills.Keys.Where(id => this[id].sp <= sp && !choiced_skill_ids.Contains(id));
					if (skill_ids.Count() > 0) {
						skill_id = skill_ids.Shuffle().First();
					} else {
						skill_id = null;
					}
				}

				if (skill_id == null) {
					return null;
				}

				// Each pick is recorded as soon as it is made, so later entries cannot choose it;
				// ToList runs the entries in list order.
				choiced_skill_ids.Add(skill_id);
				return this.skills[skill_id];
			}).Where(skill => skill != null).ToList();
		}

		public override string ToString()
		{
			return string.Join("\n", this.skills.Values.Select(skill => skill.ToString()).ToArray());
		}
	}
}
