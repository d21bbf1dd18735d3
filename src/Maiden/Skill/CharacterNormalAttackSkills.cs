/*
 * Holds the normal-attack skill table, which the Skills base builds from any of four input shapes.
 * LoadDefault reads the file at path through DataHandler and caches the result and its path in
 * static properties. Repeat calls return that same instance until reload is true or another path
 * is passed.
 */
using System.Collections.Generic;

namespace Maiden.Skill
{
	public class CharacterNormalAttackSkills : Skills
	{
		public CharacterNormalAttackSkills(Dictionary<string, Skill> skills) : base(skills)
		{
		}

		public CharacterNormalAttackSkills(Dictionary<string, Dictionary<string, object>> skills) : base(skills)
		{
		}

		public CharacterNormalAttackSkills(Dictionary<string, object> skills) : base(skills)
		{
		}

		public CharacterNormalAttackSkills(object skills) : base(skills)
		{
		}

		public static CharacterNormalAttackSkills LoadDefault(string path, bool reload = false)
		{
			if (current == null || reload || current_path != path) {
				current = new CharacterNormalAttackSkills(DataHandler.GetToObject(path));
				current_path = path;
			}
			return current;
		}

		public static CharacterNormalAttackSkills LoadDefault(bool reload = false)
		{
			return LoadDefault("normal_attack_skills.json", reload);
		}

		public static CharacterNormalAttackSkills current { get; set; }

		public static string current_path { get; private set; }
	}
}
