/*
 * Loads the battle dialogue table and picks lines from it. Entries map an id to a list of
 * alternative elements plus an is_skill flag. Each element maps time offsets to lines of text,
 * carries a ScriptFrequency weight and has an optional before string. The object-taking
 * constructors unpack parsed data step by step down to these typed forms, turning second keys into
 * millisecond TimeSpans. At play time an element is chosen by weight using the status's random
 * source, and its lines are read in TimePoints order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden;
using Maiden.Status;
using Maiden.Script;

namespace Maiden.Script
{
    /// <summary>
    /// 会話の全エントリ
    /// </summary>
    public class BattleScriptEntries : ScriptEntries
    {
		public static BattleScriptEntries current { get; set; }

		public static string current_path { get; private set; }

        public BattleScriptEntries(Dictionary<string, ScriptEntry> entries) : base(entries)
        {
        }

        public BattleScriptEntries(Dictionary<string, object> entries) : base(entries)
        {
        }

        public BattleScriptEntries(object entries) : base(entries)
        {
        }

		public static BattleScriptEntries LoadDefault(string path, bool reload=false)
        {
            // The loaded table is cached in static state and reread only when none is loaded,
            // reload is set, or a different path is asked for. Because current has a public
            // setter, other code may also replace it.
            if ((current == null) || reload || (current_path != path))
            {
				current = new BattleScriptEntries(DataHandler.GetToObject(path));
				current_path = path;
			}
			return current;
        }
		
		public static BattleScriptEntries LoadDefault(bool reload=false)
		{
			return LoadDefault(@"script_entries.json", reload);
		}
    }
	
	/// <summary>
	/// 会話のエントリ
	/// </summary>
	public class ScriptEntries
	{
        private Dictionary<string, ScriptEntry> entries;

		public ScriptEntries(Dictionary<string, ScriptEntry> entries)
		{
			if (entries == null) {throw new ArgumentNullException("entries");}
			this.entries = entries;
		}

		public ScriptEntries(Dictionary<string, object> entries): this(entries.ToDictionary(entry => entry.Key, entry => new ScriptEntry(entry.Value)))
        {
        }
        public ScriptEntries(object entries): this((Dictionary<string, object>)entries)
        {
        }

        public bool ContainsKey(string id)
        {
            return entries.ContainsKey(id);
        }

		public ScriptEntry this[string id]
		{
			get {
                try{
				    return entries[id];
                }
                catch (KeyNotFoundException ex)
                {
                    // A missing id is rethrown as ScriptEntryNotFoundException, with the original
                    // as the inner exception; a null id is not caught here.
                    throw new ScriptEntryNotFoundException("会話エントリ[" + id + "]が見つかりません", ex);
                }
			}
		}
	}
	
	/// <summary>
	/// 会話エントリ
	/// </summary>
	public class ScriptEntry
	{
        private List<ScriptEntryElement> elements;
        public bool is_skill { get; private set; }

        public ScriptEntry(List<ScriptEntryElement> elements, bool is_skill)
        {
            if(elements == null) { throw new ArgumentNullException("elements"); }
            this.elements = elements;
            this.is_skill = is_skill;
        }

        /// <summary>
        /// Each raw element must be a map with "scripts" and "frequency" entries; a missing
        /// "before" becomes an empty string.
        /// </summary>
        public ScriptEntry(List<object> elements, bool is_skill) : this(elements.Select(element => (Dictionary<string, object>)element).Select(element =>
            new ScriptEntryElement(element["scripts"], new ScriptFrequency(element["frequency"]), (element.ContainsKey("before"))? (string)element["before"] : string.Empty)).ToList(), is_skill)
        {
        }

        public ScriptEntry(object elements, bool is_skill): this((List<object>)elements, is_skill)
        {
        }

        public ScriptEntry(Dictionary<string, object> entry): this(entry["elements"], (bool)entry["is_skill"])
        {
        }

        public ScriptEntry(object entry): this((Dictionary<string, object>)entry)
        {
        }

        public ScriptEntryElement this[int index]
		{
			get {
                try{
				    return this.elements[index];
                }
                catch(ArgumentOutOfRangeException ex) {
                    // An index outside the list becomes ScriptEntryElementNotFoundException, which
                    // wraps the original exception.
                    throw new ScriptEntryElementNotFoundException("指定された会話[" + index + "]が見つかりません", ex);
                }
			}
		}

        public int IndexOf(ScriptEntryElement element)
        {
            // ScriptEntryElement does not override Equals here, so this finds the element by
            // reference.
            return elements.IndexOf(element);
        }
		
		public ScriptEntryElement GetRandomElement(Maiden.Status.StatusWithRandom status)
		{
            return this[GetRandomElementID(status)];
		}

        public int GetRandomElementID(Maiden.Status.StatusWithRandom status)
        {
            var indexes = new List<int>();
            foreach (var indexed in this.elements.Select((element, index) => new { index, element }))
            {
                // Each index is repeated by its element's weight, so weights [1, 0, 2] give [0, 2,
                // 2] and element 2 is picked two times in three. A negative weight makes
                // Enumerable.Repeat throw.
                indexes.AddRange(Enumerable.Repeat(indexed.index, indexed.element.GetFrequency(status)));
            }
            // When all weights are zero the list is empty, Next(0) returns 0, and indexing the
            // list throws ArgumentOutOfRangeException.
            return indexes[status.random.Next(indexes.Count)];
        }
    }
	
	/// <summary>
	/// 会話内容
	/// </summary>
	public class ScriptEntryElement
	{
		private Dictionary<TimeSpan, string> scripts;

        private ScriptFrequency frequency;

        public string before { get; private set; }

		public ScriptEntryElement(Dictionary<TimeSpan, string> scripts, ScriptFrequency frequency, string before="")
		{
			if (scripts == null) {throw new ArgumentNullException("scripts");}
            // Every line of text must be non-null; a null value is reported as a null scripts
            // argument.
            if (scripts.ContainsValue(default(string))) { throw new ArgumentNullException("scripts"); }
			if (frequency == null) {throw new ArgumentNullException("frequency");}
            if (before == null) { throw new ArgumentNullException("before"); }
            this.scripts = scripts;
            this.frequency = frequency;
            this.before = before;
		}

        private static int MilliSecondsToInt(decimal n)
        {
            // Any fractional millisecond is rejected after rounding. For example, 1.5 s gives 1500
            // ms and passes, while 0.0005 s gives 0.5 ms, rounds to 0, leaves a difference of 0.5
            // and throws.
            int result = (int)Math.Round(n);
            if ((n - result) != 0)
            {
                throw new InvalidOperationException("ミリ秒の範囲を逸脱しています");
            }
            return result;
        }

        public ScriptEntryElement(Dictionary<decimal, string> scripts, ScriptFrequency frequency, string before = "") : this(scripts.ToDictionary(scope => new TimeSpan(0, 0, 0, 0, MilliSecondsToInt(scope.Key * 1000)), scope => scope.Value), frequency, before)
        {
        }
        /// <summary>
        /// Keys are parsed with Convert.ToDecimal using the current culture's number format. Two
        /// keys naming the same number, such as "1" and "1.0", make ToDictionary throw on the
        /// duplicate.
        /// </summary>
        public ScriptEntryElement(Dictionary<string, object> scripts, ScriptFrequency frequency, string before = "") : this(scripts.ToDictionary(scope => Convert.ToDecimal(scope.Key), scope => (string)scope.Value), frequency, before)
        {
        }

        public ScriptEntryElement(object scripts, ScriptFrequency frequency, string before = "") : this((Dictionary<string, object>)scripts, frequency, before)
        {
        }

        /// <summary>
        /// 会話シーンの特定時間を返す
        /// </summary>
        /// <returns></returns>
        public List<TimeSpan> TimePoints()
        {
            // The keys are copied and sorted ascending, so callers can walk the lines in time
            // order without touching the stored map.
            List<TimeSpan> timepoints = this.scripts.Keys.ToList();
            timepoints.Sort();
            return timepoints;
        }
		
		public bool ContainsKey(TimeSpan timepoint)
		{
			return this.scripts.ContainsKey(timepoint);
		}
		
        /// <summary>
        /// 会話シーンの特定時間の発言
        /// </summary>
        public string this[TimeSpan timepoint]
		{
			get {
				// An offset that is not in the map throws KeyNotFoundException; use ContainsKey to
				// check first.
				return this.scripts[timepoint];
			}
		}
		
		/// <summary>
        /// 会話が出現する割合を返す
        /// </summary>
        /// <returns></returns>
        public int GetFrequency(Maiden.Status.StatusBase status)
		{
			return this.frequency.GetFrequency(status);
		}
	}
}
