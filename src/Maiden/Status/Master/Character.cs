/*
 * Holds one character's battle stats plus the player's saved dear data, with a static cached
 * instance shared by callers. LoadDefault builds the character from a master data file, then
 * overlays dear_exp, story_progress and user_name from a save file under persistentDataPath.
 * SaveDefault writes back only those three keys. Changing dear_exp runs a handler that recomputes
 * dear from the dear experience table. The constructor registers that handler before SetInitials
 * fires it once, so dear is consistent with dear_exp from the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Status.Master
{
    public partial class Character : StatusHandler
    {
        public Character(StatusBase status, Dictionary<string,object> initial_status)
            : base(status, initial_status)
        {
            // Scoped to the loaded keys plus the saved and derived ones, so Raw() on a store
            // shared with the battle status gives only this character's values.
            scoped_keys = new HashSet<string>(ScopeKeys(
                (initial_status ?? new Dictionary<string, object>()).Keys.Concat(
                    new[] { "親愛度", "親愛度経験値", "ミニストーリー進行度", "ユーザー名" })));
            // Must run before SetInitials, whose TriggerOnChange would otherwise find no handler
            // and leave dear underived.
            SetOnChanges();
            SetInitials();
        }
        public Character(StatusBase status, object initial_status)
            : this(status, (Dictionary<string,object>)initial_status) {}
        public Character(object initial_status)
            : this(null, initial_status) {}

        public static Character current { get; set; }
        public static string current_path { get; private set; }

        /// <summary>
        /// Returns the cached character unless nothing is loaded, reload is requested or a
        /// different path is asked for; otherwise it rebuilds from path.
        /// </summary>
        public static Character LoadDefault(string path,
         string save_path, bool reload=false) {
            if (current == null || reload || current_path != path) {
                current = new Character(DataHandler.GetToObject(path));

                // The save file is optional: a missing file, a missing key or a wrong type is
                // swallowed below, keeping the master values. Keys assigned before the failure
                // keep their saved values.
                try {

                    Dictionary<string, object> saved = (Dictionary<string, object>)
                        DataHandler.GetToObject(save_path, "persistentDataPath");
                    
                    // The cast unboxes as long before narrowing to int, so a number stored in the
                    // save data under any other boxed type throws and falls into the catch.
                    current.dear_exp = (int)(long)saved["親愛度経験値"];
                    current.story_progress = (int)(long)saved["ミニストーリー進行度"];
                    current.user_name = (string)saved["ユーザー名"];

                }
                catch
                {   
                    //NOOP
                }

                // Recorded only after a successful rebuild, so a failed master load leaves the old
                // path and cache untouched.
                current_path = path;
            }
            return current;
        }

        public static Character LoadDefault (string path, bool reload=false) {
            return LoadDefault(path, "character_battle_status_user.json", reload);
        }

        public static Character LoadDefault (bool reload=false) {
            return LoadDefault("character_battle_status.json",
                "character_battle_status_user.json", reload);
        }

        /// <summary>
        /// Fails loudly rather than writing an empty save when nothing has been loaded.
        /// </summary>
        public static void SaveDefault(string save_path, bool force=false) {

            if (current == null) {
                throw new System.InvalidOperationException(
                    "キャラクターのデータがロードされていないのにセーブしようとしました");
            }

            // Raw with an explicit key list limits the file to the player-owned values; the stats
            // from master data are never written.
            DataHandler.PutFromObject(save_path,
                current.Raw(new[] { "親愛度経験値", "ミニストーリー進行度", "ユーザー名" }),
                "persistentDataPath");
        }

        public static void SaveDefault(bool force=false) {
            SaveDefault("character_battle_status_user.json", force);
        }

        /// <summary>
        /// Seeds dear_exp from the table when master data gives a dear level but no experience. For
        /// example, dear 2 with dear_exp 0 sets dear_exp to table entry 2. A character with dear 0
        /// keeps dear_exp 0.
        /// </summary>
        void SetInitials() {
            if (dear_exp == 0 && dear != 0) {
                dear_exp = dear != 0 ?
                    (int)Dear.DearExperienceTable.LoadDefault()[dear] :
                    0;
            }

            // Fires the dear_exp handler even when nothing changed, so dear is always derived from
            // dear_exp once at construction.
            TriggerOnChange(new[] { "親愛度経験値" });
        }

        void SetOnChanges() {
            SetOnChange("親愛度経験値", value => { DearExperienceChange(); });
        }

        HashSet<string> scoped_keys;
        /// <summary>
        /// With keys, returns them with this handler's prefix; with null, returns the prefixed key
        /// set captured in the constructor.
        /// </summary>
        protected override IEnumerable<string>
               ScopeKeys(IEnumerable<string> keys=null) {
            return keys != null ? keys.Select(key => prefix + key) : scoped_keys;
        }

        public int this[string key] {
            get { return value<int>(key); }
            set { base[key] = value; }
        }
        public int max_hp {
            get { return this["max_hp"]; }
            set { this["max_hp"] = value; }
        }
        public int max_sp {
            get { return this["max_sp"]; }
            set { this["max_sp"] = value; }
        }
        public int attack_repeat {
            get { return this["攻撃回数"]; }
            set { this["攻撃回数"] = value; }
        }
        public int attack {
            get { return this["攻撃力"]; }
            set { this["攻撃力"] = value; }
        }
        public int defence {
            get { return this["防御力"]; }
            set { this["防御力"] = value; }
        }
        public int recovery {
            get { return this["回復力"]; }
            set { this["回復力"] = value; }
        }
        public int avoid {
            get { return this["回避力"]; }
            set { this["回避力"] = value; }
        }
        public int accuracy {
            get { return this["命中力"]; }
            set { this["命中力"] = value; }
        }
        public int critical {
            get { return this["会心力"]; }
            set { this["会心力"] = value; }
        }
        /// <summary>
        /// The private setter keeps dear derived: outside code changes it only through dear_exp.
        /// </summary>
        public int dear {
            get { return this["親愛度"]; }
            private set { this["親愛度"] = value; }
        }
        public int dear_exp {
            get { return this["親愛度経験値"]; }
            set { this["親愛度経験値"] = value; }
        }
        public int story_progress {
            get { return this["ミニストーリー進行度"]; }
            set { this["ミニストーリー進行度"] = value; }
        }
        public string user_name {
            get { return value<string>("ユーザー名"); }
            set { this.value("ユーザー名", value); }
        }

        /// <summary>
        /// LoadDefault is called for its side effect of filling the table's static current, which
        /// the next line reads.
        /// </summary>
        void DearExperienceChange () {
            Dear.DearExperienceTable.LoadDefault();
            this.dear = Dear.DearExperienceTable.current.Dear(this.dear_exp);
        }
    }
}
