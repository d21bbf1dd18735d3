/*
 * Computes how likely a script entry is to be picked, from an ordered list of condition and value
 * pairs that are each held as script source text. The first pair whose condition holds for the
 * given status supplies the frequency, so earlier pairs take priority, and if none holds the
 * result is 0. The object, list and dictionary constructors chain down from parsed data, where
 * each item needs "condition" and "value" keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// エントリーの相対的な選ばれやすさ
    /// </summary>
    public class ScriptFrequency
    {
        List<ScriptFrequencyElement> elements;

        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptFrequency(List<ScriptFrequencyElement> elements)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            this.elements = elements;
        }

        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptFrequency(List<Dictionary<string, string>> elements)
            : this(elements.Select(frequency => new ScriptFrequencyElement(frequency["condition"], frequency["value"])).ToList())
        {
        }

        public ScriptFrequency(List<Dictionary<string, object>> elements)
            : this(elements.Select(frequency => frequency.ToDictionary(element => element.Key, element => (string)element.Value)).ToList())
        {
        }

        public ScriptFrequency(List<object> elements)
            : this(elements.Select(frequency => (Dictionary<string, object>)frequency).ToList())
        {
        }

        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptFrequency(object elements)
            : this((List<object>)elements)
        {
        }

        /// <summary>
        /// 成立している条件のうち、最も優先度の高い頻度値
        /// </summary>
        public int GetFrequency(StatusBase status)
        {
            foreach (ScriptFrequencyElement element in elements)
            {
                if (element.IsEnabled(status))
                {
                    return element.Value(status);
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// ScriptFrequencyの要素
    /// </summary>
    public class ScriptFrequencyElement
    {
        string condition;
        string value;

        public ScriptFrequencyElement(string condition, string value)
        {
            if (condition == null) throw new ArgumentNullException("condition");
            if (value == null) throw new ArgumentNullException("value");

            this.condition = condition;
            this.value = value;
        }

        public bool IsEnabled(StatusBase status)
        {
            // The literal scripts "return (true)" and "return (false)" are answered without
            // running the script engine; the match is on exact text, so any other spacing goes
            // through the executer.
            if (condition == "return (true)")
            {
                return true;
            }
            if (condition == "return (false)")
            {
                return false;
            }
            return status.stable_executer.ExecFirstOrDefaultForceConvert<bool>(condition);
        }

        public int Value(StatusBase status)
        {
            if (value == "return (1)")
            {
                return 1;
            }
            // Only the exact text "return (1)" skips the executer; a result of 0 passes, and only
            // negative results throw.
            int valueConverted = status.stable_executer.ExecFirstConvert<int>(value);
            if (valueConverted < 0)
            {
                throw new InvalidOperationException("0以下の値は不正です");
            }
            return valueConverted;
        }
    }
}
