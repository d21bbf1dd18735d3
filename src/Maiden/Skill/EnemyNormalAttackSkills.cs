/*
 * Holds the enemy normal-attack skill table, converted by the Skills base constructors.
 * LoadDefault keeps one cached instance in the static current property. It rereads the file
 * through DataHandler only when nothing is cached, reload is true, or the path differs from
 * current_path.
 */
using System.Collections.Generic;

namespace Maiden.Skill
{
	public class EnemyNormalAttackSkills : Skills
	{
		public EnemyNormalAttackSkills(Dictionary<string, Skill> skills) : base(skills)
		{
		}

		public EnemyNormalAttackSkills(Dictionary<string, Dictionary<string, object>> skills) : base(skills)
		{
		}

		public EnemyNormalAttackSkills(Dictionary<string, object> skills) : base(skills)
		{
		}

		public EnemyNormalAttackSkills(object skills) : base(skills)
		{
		}

		public static EnemyNormalAttackSkills LoadDefault(string path, bool reload = false)
		{
			if (current == null || reload || current_path != path) {
				current = new EnemyNormalAttackSkills(DataHandler.GetToObject(path));
				current_path = path;
			}
			return current;
		}

		public static EnemyNormalAttackSkills LoadDefault(bool reload = false)
		{
			return LoadDefault("enemy_normal_attack_skills.json", reload);
		}

		public static EnemyNormalAttackSkills current { get; set; }

		public static string current_path { get; private set; }
	}
}
