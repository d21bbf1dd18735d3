/*
 * A list of FrequencySets that can be built from a typed sequence or from a raw object list whose
 * elements each go through FrequencySets' object constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden
{
    public class FrequencySetsList : List<FrequencySets>
    {
        public FrequencySetsList(IEnumerable<FrequencySets> frequency_sets_list)
            : base(frequency_sets_list)
        {}

        public FrequencySetsList(List<Object> frequency_sets_list)
            : this(frequency_sets_list.Select(frequency_sets => new FrequencySets(frequency_sets))) { }

        /// <summary>
        /// The cast throws if the argument is not a List&lt;Object&gt;.
        /// </summary>
        public FrequencySetsList(Object frequency_sets_list)
            : this((List<Object>)frequency_sets_list) { }
    }
}
