/*
 * Runs a character's normal attack. It builds a CurrentSkill from the base class's skills, the
 * given frequency sets and the battle status. RunSkill asks that CurrentSkill for a skill with
 * Int32.MaxValue as the argument, then runs it through the base RunSkill with the caller's flag.
 */
using System;
using System.Collections.Generic;
using Skill = Maiden.Skill;

namespace Maiden.Status.SpecificStatus
{
    public class CharacterNormalAttackSkillStatus : SkillStatus
    {
        public FrequencySets skill_frequency_sets { get; private set; }
        public Maiden.Skill.CurrentSkill normal_attack_skill { get; private set; }

        public CharacterNormalAttackSkillStatus(
                BattleStatus status, Skill.Skills skills,
                FrequencySets skill_frequency_sets,
                Dictionary<string, object> initial_status=null)
            : base(status, skills, initial_status)
        {
            // These checks run only after the base constructor has already received skills.
            if (skills == null) throw new System.ArgumentNullException("skills");
            if (skill_frequency_sets == null) throw new System.ArgumentNullException("skill_frequency_sets");

            this.skill_frequency_sets = skill_frequency_sets;

            // Reads the skills and status stored by the base constructor rather than the
            // parameters.
            this.normal_attack_skill = new Skill.CurrentSkill(
                this.skills, this.skill_frequency_sets,
                this.status);
        }

        public void RunSkill(object flag=null) {
            var skill = this.normal_attack_skill.Skill(Int32.MaxValue);
            this.RunSkill(skill, flag);
        }
    }
}
