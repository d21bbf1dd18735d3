/*
 * Describes one skill: its name, display text, SP cost and the effects it applies. The constructor
 * overloads turn raw parsed data into SkillEffect objects step by step. GetExecuter wraps the
 * skill in a SkillExecuter to run it against a battle status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;

namespace Maiden.Skill
{
	public class Skill
	{
		public Skill(string name, string view, int sp, List<SkillEffect> effects)
		{
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			if (effects == null) {
				throw new ArgumentNullException("effects");
			}

			this.name    = name;
			this.view    = view;
			this.sp      = sp;
			this.effects = effects;
		}

		/// <summary>
		/// Each dictionary becomes a SkillEffect through SkillEffect.Build; the object and
		/// List&lt;object&gt; overloads cast their input down until it reaches this one.
		/// </summary>
		public Skill(string name, string view, int sp, List<Dictionary<string, object>> effects) : this(name, view, sp, effects.Select(effect => SkillEffect.Build(effect)).ToList())
		{
		}

		public Skill(string name, string view, int sp, List<object> effects) : this(name, view, sp, effects.Select(effect => (Dictionary<string, object>)effect).ToList())
		{
		}

		public Skill(string name, string view, int sp, object effects) : this(name, view, sp, (List<object>)effects)
		{
		}

		public string name { get; private set; }
		public string view { get; private set; }
		public int sp { get; private set; }
		public List<SkillEffect> effects { get; private set; }

		public SkillExecuter GetExecuter(Status.BattleStatus status, object flag = null)
		{
			return new SkillExecuter(this, status, flag);
		}

		public bool HasAllEnemiesTarget()
		{
			// True when at least one effect targets all enemies.
			return this.effects.Any(effect => effect.type.target == Status.BattleStatus.ChildType.all_enemies);
		}

		public override string ToString()
		{
			return string.Format(
"スキル[{0}]\n効果表示: {1}\n消費SP: {2}\n効果: [\n{3}\n]\n",
name,
view,
sp,
string.Join("\n", this.effects.Select(effect => "[" + effect.ToString() + "]").ToArray())
			);
		}
	}
}
