/*
 * Gives typed access to one enemy's stats, stored in a StatusHandler under a prefix of "敵" plus
 * the enemy id. Enemies is the collection of all enemies, with a static cached instance. It has
 * random picking by group. GetRandomEnemies takes one entry per frequency set list item: it
 * chooses a set from the battle status, draws a group name from that set, then draws an enemy from
 * the group. Groups with no match are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Status.Master
{
    public class Enemy : StatusHandler
    {
        public Enemy(StatusBase status, Dictionary<string,object> initial_status,
                     string id="")
            : base(status, initial_status, "敵" + id) {}
        public Enemy(StatusBase status, object initial_status, string id="")
            : this(status, (Dictionary<string, object>)initial_status, id) { }
        public Enemy(object initial_status, string id)
            : base(initial_status, "敵" + id) {}
        public Enemy(object initial_status)
            : base(initial_status, String.Empty) { }

        /// <summary>
        /// Strips the one-character "敵" prefix added by the constructors to give back the id that
        /// was passed in.
        /// </summary>
        public string id { get { return prefix.Substring(1); } }

        public int this[string key] {
            get { return value<int>(key); }
            set { base[key] = value; }
        }

        public string name { get { return value<string>("名前"); } }
        public string group { get { return value<string>("グループ"); } }

        public int max_hp {
            get { return this["max_hp"]; }
            set { this["max_hp"] = value; }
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
        /// Any nonzero story value marks the enemy as a feather.
        /// </summary>
        public bool is_feather { get { return story != 0; } }
        public int story { get { return this["ストーリー"]; } }
        public string image { get { return value<string>("image"); } }
    }

    public class Enemies : StatusCollection<Enemy>
    {
        public Enemies (object data) : base(data) {}

        public static Enemies current { get; set; }
        public static string current_path { get; private set; }

        /// <summary>
        /// Reuses the cached collection unless it is empty, reload is set or the path differs.
        /// </summary>
        public static Enemies LoadDefault(string path, bool reload=false) {
            if ((current == null || reload || current_path != path)) {
                current = new Enemies(DataHandler.GetToObject(path));
                current_path = path;
            }
            return current;
        }

        public static Enemies LoadDefault(bool reload=false) {
            return LoadDefault("enemy_battle_status.json", reload);
        }

        /// <summary>
        /// A caller that passes its own Random keeps a repeatable sequence; without one, a fresh
        /// Random is made on each call.
        /// </summary>
        public Enemy GetRandomEnemyByGroup(string group_id,
                                           System.Random random=null) {
            if (random == null) {
                random = new System.Random();
            }

            var group_list =
                (from enemy in this
                 where enemy.@group == group_id
                 select enemy).ToList();
            
            // An unknown or empty group yields null rather than throwing. Callers such as
            // GetRandomEnemies must filter it out.
            if (group_list.Count == 0) {
                return null;
            }
            
            // Next(Count) gives an index from 0 to Count-1. With 3 matches, each has an equal
            // chance.
            return group_list[random.Next(group_list.Count)];
        }

        /// <summary>
        /// The result can be shorter than frequency_sets_list when a drawn group has no enemies.
        /// </summary>
        public List<Enemy> GetRandomEnemies(StatusWithRandomAndCondition status,
                FrequencySetsList frequency_sets_list) {
            IEnumerable<Enemy> enemies =
                from frequency_sets in frequency_sets_list
                let frequency_set = frequency_sets.FrequencySet(status)
                    let group_name = frequency_set.ChooseRandom(status.random)
                    select GetRandomEnemyByGroup(group_name, status.random);
            // ToList runs the lazy query once, so every draw happens here and uses status.random
            // in list order.
            return (from enemy in enemies where enemy != null select enemy).ToList();
        }

    }
}
