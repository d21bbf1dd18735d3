/*
 * Holds the general character skill table; the constructors only forward to Skills.
 */
using System.Collections.Generic;

namespace Maiden.Skill
{
	public class CharacterSkills : Skills
	{
		public CharacterSkills(Dictionary<string, Skill> skills) : base(skills)
		{
		}

		public CharacterSkills(Dictionary<string, Dictionary<string, object>> skills) : base(skills)
		{
		}

		public CharacterSkills(Dictionary<string, object> skills) : base(skills)
		{
		}

		public CharacterSkills(object skills) : base(skills)
		{
		}

		public static CharacterSkills LoadDefault(string path, bool reload = false)
		{
			// Reads the file through DataHandler only on the first call, when reload is true, or
			// when path differs from current_path. Otherwise it returns the cached current,
			// including any value assigned to it directly.
			if (current == null || reload || current_path != path) {
				current = new CharacterSkills(DataHandler.GetToObject(path));
				current_path = path;
			}
			return current;
		}

		public static CharacterSkills LoadDefault(bool reload = false)
		{
			return LoadDefault("skills.json", reload);
		}

		public static CharacterSkills current { get; set; }

		public static string current_path { get; private set; }
	}
}
