/*
 * Keeps an ordered list of StatusCondition objects, built from plain deserialized lists, and picks
 * the ones that hold for a status. Active and Actives put a fresh "__Condition_Actives__"
 * dictionary on the status before evaluating and set it back to null afterwards. This lets
 * StatusCondition.IsActive cache results per name within a single call only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Condition {
    public class StatusConditions {
		private List<StatusCondition> conditions;

        public StatusConditions(List<StatusCondition> conditions) {
			this.conditions = conditions;
        }

        /// <summary>
        /// Each element goes through StatusCondition(object), so it must be a Dictionary&lt;string,
        /// object&gt; whose values are strings.
        /// </summary>
        public StatusConditions(List<object> conditions) : // StatusCondition列の初期化
            this(conditions.Select((condition) => new StatusCondition(condition)).ToList()) {}

        public StatusConditions(object conditions) : this((List<object>)conditions) {}

		public StatusCondition this[string name] {
            get { return this.conditions.Find((condition) => condition.name == name); }
		}

        public List<string> names { // 名前一覧を取得
            get { return this.conditions.Select((condition) => condition.name).ToList(); }
        }

        /// <summary>
        /// The result shares the same StatusCondition objects and keeps this list's order, not the
        /// order of names.
        /// </summary>
        public StatusConditions UseOnly(IEnumerable<string> names) { // 指定名以外を破棄する
            if (names == null) {
                return this; // nullは破棄しない
            }

            return new StatusConditions(this.conditions.Where((condition) => names.Contains(condition.name)).ToList());
        }

        public StatusCondition Active(Maiden.Status.StatusBase status) { // 最初に成立するStatusCondition要素を取得
            status["__Condition_Actives__"] = new Dictionary<string, bool>{};
            // Find stops at the first true result, so later conditions are not evaluated.
            var active = this.conditions.Find((_condition) => _condition.IsActive(status));
            status["__Condition_Actives__"] = null;
            return active;
        }

        public List<StatusCondition> Actives(Maiden.Status.StatusBase status) { // 成立する全てのStatusCondition列を取得
            status["__Condition_Actives__"] = new Dictionary<string, bool>{};
            // Every condition is evaluated, in list order.
            var actives = this.conditions.Where((condition) => condition.IsActive(status)).ToList();
            status["__Condition_Actives__"] = null;
            return actives;
        }

        public override string ToString() {
            return string.Join(string.Empty, this.conditions.Select((elem) => {return elem.ToString() + "\n";}).ToArray());
        }
    }
}
