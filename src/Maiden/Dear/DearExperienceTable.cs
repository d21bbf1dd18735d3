/*
 * Holds a cumulative DE experience threshold table loaded from JSON through DataHandler. A static
 * cache keeps the last table and its path. Dear maps an experience total to the index of the last
 * threshold it has reached.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Dear {
    class DearExperienceTable : List<long> {
        public DearExperienceTable(List<long> table) : base(table) {} // DE経験値累積テーブルを生成する
        public DearExperienceTable(List<object> table) : this(table.Select((elem) => (long)elem).ToList()) {} // DE経験値累積テーブルを生成する
        public DearExperienceTable(object table) : this((List<object>)table) {} // DE経験値累積テーブルを生成する

        public static DearExperienceTable LoadDefault(string path, bool reload = false) {
            // Reloads only when nothing is cached, reload is set, or a different path is asked
            // for.
            if (DearExperienceTable.current == null || reload || DearExperienceTable.current_path != path) {
                DearExperienceTable.current = new DearExperienceTable(DataHandler.GetToObject(path));
                DearExperienceTable.current_path = path;
            }
            return DearExperienceTable.current;
        }

        public static DearExperienceTable LoadDefault(bool reload = false) {
            return LoadDefault("dear_experience_table.json", reload);
        }

        public static DearExperienceTable current {
            get;
            set;
        }

        public static string current_path {get; private set;}

        public int Dear(int dear_exp) { // 指定したDE経験値が何DEか
            // Assumes ascending thresholds; e.g. [0, 100, 300] with 150 gives 1, and a value below
            // the first threshold gives -1.
            return this.FindLastIndex((threshold) => threshold <= dear_exp);
        }
    }
}
