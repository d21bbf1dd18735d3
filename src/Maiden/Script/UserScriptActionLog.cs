/*
 * Keeps a history of what the user did with script entries, each entry with a status snapshot, and
 * counts those entries per status condition. Where filters into a new log of the same type, so the
 * result can still be counted with GetFrequencySets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Maiden.Status;
using Maiden.Condition;

namespace Maiden.Script
{
    /// <summary>
    /// 履歴
    /// </summary>
    public class UserScriptActionLog : HistoryBase<UserScriptActionLogEntry>
    {
        public UserScriptActionLog()
        {
        }

        public UserScriptActionLog(IEnumerable<UserScriptActionLogEntry> elements)
            : base(elements)
        {
        }

        public UserScriptActionLog Where(Func<UserScriptActionLogEntry, bool> predicate)
        {
            return new UserScriptActionLog(Enumerable.Where(this, predicate));
        }

        /// <summary>
        /// 指定された条件ごとに分類した頻度に変換する
        /// ステータス条件が成立した時点で頻度が登録される
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public FrequencySets GetFrequencySets(StatusConditions conditions)
        {
            // Starts with one empty set per condition name, so a condition that never holds still
            // appears, with no counts.
            FrequencySets frequency_sets = new FrequencySets(conditions.names.Select(name => new FrequencySet(name, new Dictionary<string, int>())).ToList());
            foreach (UserScriptActionLogEntry entry in this)
            {
                // The conditions are evaluated again against each entry's snapshot, so counts
                // reflect the status at the time the entry was logged, not the current status.
                StatusWithRandomAndCondition status = new StatusWithRandomAndCondition(entry.status_snapshot, conditions);
                List<StatusCondition> conditions_meet = status.ActiveConditions();
                foreach (StatusCondition condition in conditions_meet)
                {
                    //成立している条件でログを絞り込んで、選ばれた回数を数える
                    if (!frequency_sets[condition].ContainsKey(entry.entry_id))
                    {
                        frequency_sets[condition][entry.entry_id] = 0;
                    }
                    // For example, if entry "a" was logged three times and condition X held in two
                    // of those snapshots, X maps "a" to 2; each log entry counts once under every
                    // condition that held.
                    frequency_sets[condition][entry.entry_id]++;
                }
            }
            return frequency_sets;
        }
    }
}
