/*
 * Keeps one FrequencySet per condition name and selects the set whose condition is currently
 * active for a given status. It can be built from typed sets or from raw object lists, turned back
 * into raw lists with Raw, and merged with the + operator.
 */
using Maiden.Condition;
using Maiden.Status;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden
{
    public class FrequencySets : Rawable
    {
        /// <summary>
        /// Duplicate condition names are not rejected. Both indexers use Find, which returns the
        /// first match, or null when nothing matches.
        /// </summary>
        private List<FrequencySet> frequency_sets;

        public FrequencySets(List<FrequencySet> frequency_sets)
        {
            this.frequency_sets = frequency_sets;
        }

        /// <summary>
        /// Each raw element is passed to FrequencySet's object constructor.
        /// </summary>
        public FrequencySets(List<Object> frequency_sets)
            : this(frequency_sets.Select(frequency_set => new FrequencySet(frequency_set)).ToList()) { }

        /// <summary>
        /// The argument must actually be a List&lt;Object&gt;, otherwise the cast throws.
        /// </summary>
        public FrequencySets(Object frequency_sets)
            : this((List<Object>)frequency_sets) { }

        public IEnumerable<string> condition_names
        {
            get { return frequency_sets.Select(set => set.condition_name).ToList(); }
        }

        public FrequencySet this[string condition_name]
        {
            get { return frequency_sets.Find(chooser => chooser.condition_name == condition_name); }
        }

        public FrequencySet this[StatusCondition condition]
        {
            get { return frequency_sets.Find(chooser => chooser.condition_name == condition.name); }
        }

        public FrequencySet FrequencySet(StatusBase status, StatusConditions conditions = null)
        {
            // When no conditions are passed, status must be a StatusWithCondition so that its own
            // conditions can be used.
            conditions = conditions ?? ((StatusWithCondition)status).conditions;
            // Narrows the conditions to those this collection has a set for before asking which
            // one is active for status.
            var current_condition = conditions.UseOnly(condition_names).Active(status);
            return current_condition != null ? this[current_condition] : null;
        }

        public object Raw()
        {
            return frequency_sets.Select(entry => entry.Raw()).ToList();
        }

        public override string ToString()
        {
            return string.Join("", frequency_sets.Select(elem => elem.ToString()).ToArray());
        }

        public static FrequencySets operator+(FrequencySets x, FrequencySets y)
        {
            // This is the union of names from both operands, with x's names first and duplicates
            // dropped.
            var condition_names = x.condition_names.Concat(y.condition_names).Distinct();
            return new FrequencySets(condition_names.Select(condition_name =>
                {
                    var xset = x[condition_name];
                    var yset = y[condition_name];
                    // A name found on only one side is copied into a new dictionary rather than
                    // shared. For example, if x has {A} and y has {A, B}, the result holds A as xA
                    // + yA and B as a copy of yB.
                    if (xset == null)
                        return new FrequencySet(yset.condition_name, new Dictionary<string, int>(yset));
                    else if (yset == null)
                        return new FrequencySet(xset.condition_name, new Dictionary<string, int>(xset));
                    else
                        return xset + yset;
                }).ToList());
        }
    }
}
