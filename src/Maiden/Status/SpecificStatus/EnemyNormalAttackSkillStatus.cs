/*
 * Runs one enemy's normal attack. It builds a CurrentSkill from the base class's skills, the given
 * frequency sets and the battle status. The enemy id is stored so RunSkill can pass it to the base
 * RunSkill as the flag for each chosen skill.
 */
using System;
using System.Collections.Generic;
using Skill = Maiden.Skill;

namespace Maiden.Status.SpecificStatus
{
    public class EnemyNormalAttackSkillStatus : SkillStatus
    {
        public FrequencySets skill_frequency_sets { get; private set; }
        public Skill.CurrentSkill normal_attack_skill
            { get; private set; }

        private string enemy_id;

        public EnemyNormalAttackSkillStatus(
                BattleStatus status, string enemy_id, Skill.Skills skills,
                FrequencySets skill_frequency_sets,
                Dictionary<string, object> initial_status=null)
            : base(status, skills, initial_status)
        {
            // Both checks run only after the base constructor has already been given skills.
            if (skills == null) throw new System.ArgumentNullException("skills");
            if (skill_frequency_sets == null) throw new System.ArgumentNullException("skill_frequency_sets");

            this.enemy_id = enemy_id;
            this.skill_frequency_sets = skill_frequency_sets;

            this.normal_attack_skill = new Skill.CurrentSkill(
                this.skills, this.skill_frequency_sets,
                this.status);
        }

        /// <summary>
        /// Takes no flag, unlike the character version: the stored enemy_id always fills that
        /// argument.
        /// </summary>
        public void RunSkill() {
            var skill = this.normal_attack_skill.Skill(Int32.MaxValue);
            this.RunSkill(skill, this.enemy_id);
        }
    }
}
