/*
 * Records one skill run as the skill, an opaque flag and a status snapshot, and turns it into a
 * plain dictionary for output.
 */
namespace Maiden.Skill
{
    using Status;
    using System.Collections.Generic;

    public class SkillRunHistoryEntry : HistoryEntryBase
    {
        public SkillRunHistoryEntry(Skill skill, object flag, StatusSnapshot status_snapshot) : base(status_snapshot)
        {
            this.skill = skill;
            this.flag = flag;
        }

        /// <summary>
        /// Takes the snapshot from a live status at the moment the entry is created.
        /// </summary>
        public SkillRunHistoryEntry(Skill skill, object flag, StatusBase status) : this(skill, flag, status.Snapshot())
        {
        }

        /// <summary>
        /// Stores the skill by name under skill_id and passes the flag and the snapshot object
        /// through as they are.
        /// </summary>
        public override object Raw()
        {
            return new Dictionary<string, object> { { 
                "skill_id",
                this.skill.name
            }, { 
                "flag",
                this.flag
            }, { 
                "status",
                base.status_snapshot
            } };
        }

        public Skill skill { get; private set; }

        public object flag { get; private set; }
    }
}
