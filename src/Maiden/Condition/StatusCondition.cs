/*
 * Represents one named condition whose text is a script run through the given status's
 * stable_executer and read as a bool. While the status holds a "__Condition_Actives__" dictionary,
 * as StatusConditions sets up for each pass, results are cached by name. Conditions sharing a name
 * are therefore evaluated only once per pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;

namespace Maiden.Condition {
    public class StatusCondition {
        public StatusCondition(string name, string condition) {
            this.name = name;
            this.condition = condition;
        }

        /// <summary>
        /// Both "name" and "condition" keys are required; a missing one throws
        /// KeyNotFoundException.
        /// </summary>
        public StatusCondition(Dictionary<string, string> condition) : this(condition["name"], condition["condition"]) {}
        /// <summary>
        /// Each value is cast to string, so a non-string value throws InvalidCastException.
        /// </summary>
        public StatusCondition(Dictionary<string, object> condition) : this(condition.ToDictionary((cond) => cond.Key, (cond) => (string)cond.Value)) {}
        public StatusCondition(object condition) : this((Dictionary<string, object>)condition) {}

        public string name {get; private set;}
        public string condition {get; private set;}

        public bool IsActive(StatusBase status) { // 条件定義がなりたつかどうか評価する
            Dictionary<string, bool> actives = status.value<Dictionary<string, bool>>("__Condition_Actives__");
            if (actives != null && actives.ContainsKey(this.name)) { // 特殊な変数が有効なら事前に評価した値を返す
                return actives[this.name];
            }

            bool actived = status.stable_executer.ExecFirstConvert<bool>(this.condition);

            // Stored only while the cache exists; outside a pass nothing is kept.
            if (actives != null) {
                actives[this.name] = actived;
            }

            return actived;
        }

        public override string ToString() {
            return string.Format("{0}: {1}", this.name, this.condition);
        }
    }
}
