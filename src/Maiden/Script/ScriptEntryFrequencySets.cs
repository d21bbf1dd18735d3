/*
 * Holds a process-wide cached set of frequency sets that is read from a JSON file in persistent
 * storage and written back to it. LoadDefault reads a file only when nothing is cached, a reload
 * is asked for, or a different path is given. SaveDefault serializes whatever is in current, so a
 * load or a direct assignment to current must come first.
 */
using System;
using System.Collections.Generic;
using Maiden.Status;
using Maiden.Condition;

namespace Maiden.Script
{
    /// <summary>
    /// 複数のFrequencySet型
    /// </summary>
    public class ScriptEntryFrequencySets : FrequencySets
    {
        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptEntryFrequencySets(List<FrequencySet> frequency_sets)
            : base(frequency_sets)
        {
        }

        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptEntryFrequencySets(List<object> frequency_sets)
            : base(frequency_sets)
        {
        }

        /// <summary>
        /// Initializer
        /// </summary>
        public ScriptEntryFrequencySets(object frequency_sets)
            : base(frequency_sets)
        {
        }

        public static ScriptEntryFrequencySets current { get; set; }
        public static string current_path { get; private set; }

        public static ScriptEntryFrequencySets LoadDefault(string path, bool reload = false)
        {
            if (current == null || reload || current_path != path)
            {
                try
                {
                    current = new ScriptEntryFrequencySets(DataHandler.GetToObject(path, "persistentDataPath"));
                }
                catch (Exception)
                {
                    // Any failure reading or parsing the file gives an empty set. The path is
                    // still recorded, so later calls with the same path return that empty set
                    // without trying the file again unless reload is true.
                    current = new ScriptEntryFrequencySets(new List<FrequencySet>());
                }
                current_path = path;
            }
            return current;
        }

        public static ScriptEntryFrequencySets LoadDefault(bool reload = false)
        {
            return LoadDefault("script_entry_frequency_sets.json", reload);
        }

        public static void SaveDefault(string path, bool force = false)
        {
            if (current == null) throw new InvalidOperationException("データがロードされていないのにセーブしようとしました");
            // The path written need not match current_path, and current_path is left as it was.
            DataHandler.PutFromObject(path, current.Raw(), "persistentDataPath");
        }

        public static void SaveDefault(bool force = false)
        {
            SaveDefault("script_entry_frequency_sets.json", force);
        }
    }
}
