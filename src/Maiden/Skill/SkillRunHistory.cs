/*
 * Keeps a list of skill runs, each holding the skill, a flag and a status snapshot. It counts how
 * often each skill ran while each status condition held. Filtering returns a new history and
 * leaves this one unchanged.
 */
namespace Maiden.Skill
{
    using Condition;
    using Status;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SkillRunHistory : HistoryBase<SkillRunHistoryEntry>
    {
        public SkillRunHistory()
        {
        }

        public SkillRunHistory(IEnumerable<SkillRunHistoryEntry> elements) : base(elements)
        {
        }

        public void AddHistory(Skill skill, object flag, StatusSnapshot status_snapshot)
        {
            base.Add(new SkillRunHistoryEntry(skill, flag, status_snapshot));
        }

        public void AddHistory(Skill skill, object flag, StatusBase status)
        {
            base.Add(new SkillRunHistoryEntry(skill, flag, status));
        }

        public SkillRunHistory Where(Func<SkillRunHistoryEntry, bool> predicate)
        {
            // Enumerable.Where is called by name because this.Where would resolve to this method
            // and recurse.
            return new SkillRunHistory(Enumerable.Where(this, predicate));
        }

        public FrequencySets GetFrequencySets(StatusConditions conditions)
        {
            // Every condition name gets an empty count table first, so a condition that never held
            // still appears, with no skills.
            FrequencySets sets = new FrequencySets(conditions.names.Select(name => new FrequencySet(name, new Dictionary<string, int>())).ToList());
            foreach (SkillRunHistoryEntry entry in this)
            {
                // Conditions are judged against each entry's stored snapshot, not the current
                // status. Counts are keyed by skill name: with entries A, A and B, and a condition
                // active for both A runs, that condition gets {A: 2}.
                StatusWithRandomAndCondition status = new StatusWithRandomAndCondition(entry.status_snapshot, conditions);
                foreach (StatusCondition condition in status.ActiveConditions())
                {
                    if (!sets[condition].ContainsKey(entry.skill.name))
                    {
                        sets[condition][entry.skill.name] = 0;
                    }
                    sets[condition][entry.skill.name]++;
                }
            }
            return sets;
        }
    }
}
