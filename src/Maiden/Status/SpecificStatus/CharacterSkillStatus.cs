/*
 * Runs a character's selectable skills. It builds CurrentSkills from the skills, a frequency sets
 * list and the battle status. It also keeps a per-instance run history. Every run through this
 * class records the skill, deducts its SP from the character, and only then hands off to the base
 * RunSkill.
 */
using System;
using System.Collections.Generic;
using Skill = Maiden.Skill;

namespace Maiden.Status.SpecificStatus
{
    public class CharacterSkillStatus : SkillStatus
    {
        public FrequencySetsList skill_frequency_sets_list { get; private set; }
        public Skill.CurrentSkills current_skills { get; private set; }

        /// <summary>
        /// Each instance starts with its own empty history, so runs are never shared between
        /// characters.
        /// </summary>
        Skill.SkillRunHistory _history =
            new Skill.SkillRunHistory();
        public Skill.SkillRunHistory history { get { return _history; } }

        public CharacterSkillStatus(
                BattleStatus status, Skill.Skills skills,
                FrequencySetsList skill_frequency_sets_list,
                Dictionary<string, object> initial_status=null)
            : base(status, skills, initial_status)
        {
            if (skill_frequency_sets_list == null) throw new System.ArgumentNullException("skill_frequency_sets_list");

            this.skill_frequency_sets_list = skill_frequency_sets_list;

            this.current_skills = new Skill.CurrentSkills(
                this.skills, this.skill_frequency_sets_list,
                this.status);
        }

        /// <summary>
        /// The order matters: history records the status before the SP is deducted and before the
        /// base run changes anything. No SP check is made here, so the caller must ensure the
        /// character can afford the skill.
        /// </summary>
        public override void RunSkill(Skill.Skill skill, object flag=null) {
            this.history.AddHistory(skill, flag, this.status);
            // 消費した分のSPを減らす
            this.status.character.sp -= skill.sp;
            base.RunSkill(skill, flag);
        }

    }
}
