/*
 * Holds a count per key under a condition name, kept sorted by key, and builds new sets from it: a
 * top-N 0/1 version, a filtered copy, and the sum of two sets with the same name. It can also draw
 * one key at random, weighted by its count. The object-taking constructors unpack a loose map with
 * "condition_id" and "frequencies" entries down to the typed constructor, and Raw writes those
 * same two keys back out.
 */
using Maiden;
using Maiden.Status;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Maiden
{
    public class FrequencySet: SortedDictionary<string, int>, Rawable
    {
        public string condition_name { get; private set; }

        public FrequencySet(string condition_name, Dictionary<string, int> frequencies) : base(frequencies)
        {
            this.condition_name = condition_name;
        }

        /// <summary>
        /// Each frequency value must be a boxed Int64; any other boxed type fails the unboxing cast
        /// with InvalidCastException.
        /// </summary>
        public FrequencySet(string condition_name, object frequencies) : this(condition_name, ((Dictionary<string, object>)frequencies).ToDictionary(frequency => frequency.Key, frequency => (int)(Int64)frequency.Value))
        {
        }

        public FrequencySet(Dictionary<string, object> frequency_set) : this((string)frequency_set["condition_id"], frequency_set["frequencies"])
        {
        }

        public FrequencySet(object frequency_set) : this((Dictionary<string, object>)frequency_set)
        {
        }

        /// <summary>
        /// 出現回数で２進化する
        /// <para>
        /// ２進化後の出現回数は、元の数字で上位<paramref name="threshold"/>番目までの
        /// 要素なら1、そうでなければ0
        /// </para>
        /// 
        /// </summary>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public FrequencySet Binarize(int threshold)
        {
            // Sorting ascending and then reversing gives descending counts. OrderBy is stable, so
            // tied keys keep key order, and the reverse puts the later key first. With {a:5, b:3,
            // c:5} and threshold 1, the order is c, a, b, so only c becomes 1. A threshold of zero
            // or less marks every key 0; a threshold at or above the key count marks all of them
            // 1.
            var valid_keys = new HashSet<string>(this.OrderBy(elem => elem.Value).Reverse().Take(threshold).Select(elem => elem.Key));
            return new FrequencySet(this.condition_name,
                this.ToDictionary(elem => elem.Key, elem => valid_keys.Contains(elem.Key) ? 1 : 0));
        }

        public virtual FrequencySet UseOnly(Func<KeyValuePair<string, int>, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }
            return new FrequencySet(condition_name, this.Where(pair => predicate(pair)).ToDictionary(pair => pair.Key, pair => pair.Value));
        }

        public virtual string ChooseRandom(Random random=null)
        {
            if (random == null)
            {
                random = new Random();
            }
            var draws = new List<string>();
            foreach (var pair in this)
            {
                // Each key is repeated as many times as its count, so {a:1, b:3} yields [a, b, b,
                // b] and b is drawn three times in four. The list grows with the sum of the
                // counts, and a negative count makes Enumerable.Repeat throw.
                draws.AddRange(Enumerable.Repeat(pair.Key, pair.Value));
            }
            // An empty set, or one whose counts are all zero, has nothing to draw, so null is
            // returned.
            if (draws.Count == 0)
            {
                return null;
            }

            return draws[random.Next(draws.Count)];
        }

        public object Raw()
        {
            return new Dictionary<string, object>() {
                { "condition_id", condition_name },
                { "frequencies", this.ToDictionary(item => item.Key, item => item.Value) }
            };
        }

        public override string ToString()
        {
            return $"[{condition_name}]\n" + string.Join(string.Empty, this.Select(elem => $"{elem.Key}: {elem.Value}\n").ToArray());
        }

        public static FrequencySet operator +(FrequencySet x, FrequencySet y)
        {
            if (x.condition_name != y.condition_name)
            {
                throw new InvalidOperationException(string.Format("condition_name must be same! x:{0}, y:{1}", x.condition_name, y.condition_name));
            }
            // The left operand is copied first, so neither input is changed; {a:1} + {a:2, b:1}
            // gives {a:3, b:1}.
            var result = new FrequencySet(x.condition_name, new Dictionary<string, int>(x));
            foreach (var y_item in y)
            {
                if (!result.ContainsKey(y_item.Key))
                {
                    result[y_item.Key] = (int)y_item.Value;
                }
                else
                {
                    result[y_item.Key] = result[y_item.Key] + (int)y_item.Value;
                }
            }
            return result;
        }
    }
}
