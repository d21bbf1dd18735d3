/*
 * Turns a skill-effect dictionary into an effect object that can be run. Build reads the target,
 * operation, reference, key and execute entries into a SkillEffectType. It then picks a subclass
 * by operation, by whether the target is all enemies, and by reference, which decides the source
 * key the value is multiplied by. Each subclass passes a lambda up to ChangeSingleValue or
 * DurationSingleValue; these parse delay, duration and value, check the keys, and hand the lambda
 * to an executer from GetExecuter. Duration effects also pass an undo lambda that subtracts the
 * change recorded when they applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Skill
{
	/// <summary>
	/// Keeps the effect's type and the set of dictionary keys its subclass accepts; subclasses
	/// supply GetExecuter.
	/// </summary>
	public abstract class SkillEffect
	{
        public SkillEffectType type { get; private set; }
        /// <summary>
        /// Filled once by the constructor; ValidateKeys rejects any dictionary key that is not in
        /// this set.
        /// </summary>
        private readonly HashSet<string> allow_keys;

        /// <summary>
        /// flag is passed through to the effect's delegate; the shown subclasses cast it to string
        /// and use it to pick a child of the status, such as an enemy id.
        /// </summary>
        public abstract SkillEffectExecuter GetExecuter(Maiden.Status.BattleStatus status, object flag = null);

        public SkillEffect(SkillEffectType type, IEnumerable<string> allow_keys)
        {
            this.type = type;
            // The constructor copies the keys into a new HashSet, so later changes to the passed
            // sequence do not affect validation, and each lookup is a hash lookup.
            this.allow_keys = new HashSet<string>(allow_keys);
        }

        /// <summary>
        /// This checks only for extra keys, not missing ones. A missing required key fails earlier,
        /// when the constructor chain reads it with the dictionary indexer and gets a
        /// KeyNotFoundException.
        /// </summary>
        protected void ValidateKeys(Dictionary<string, object> skilleffect)
        {
            foreach(var key in skilleffect.Keys)
            {
                if (!allow_keys.Contains(key))
                {
                    throw new InvalidOperationException("unexpected key [" + key + "]");
                }
            }
        }

        /// <summary>
        /// Dispatches on operation, then on all-enemies versus a single target, then on reference.
        /// The reference picks src_key: null for constant (the value itself is used), "max_" plus
        /// the key for max, the key itself for current, and last_attack_to_effective_damage for
        /// last_damage. Any combination without a case, such as set with reference none or execute
        /// with execute none, leaves the switch and reaches the throw at the end.
        /// </summary>
        public static SkillEffect Build(SkillEffectType type, Dictionary<string, object> skilleffect)
        {
            switch (type.operation)
            {
                case SkillEffectOperationType.set:
                    // All-enemy effects write each enemy's own key, so the key gets no prefix:
                    // "hp" sets every enemy's hp, and max reads each enemy's "max_hp".
                    if (type.target == Maiden.Status.BattleStatus.ChildType.all_enemies)
                    {
                        switch (type.operation_reference)
                        {
                            case SkillEffectOperationReferenceType.constant:
                                return new SetAllEnemyBy(type, null, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.max:
                                return new SetAllEnemyBy(type, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.current:
                                return new SetAllEnemyBy(type, type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.last_damage:
                                return new SetAllEnemyBy(type, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                        }
                        // An all-enemy set with an unhandled reference breaks here and goes to the
                        // final throw; it does not fall into the single-target switch.
                        break;
                    }
                    switch (type.operation_reference)
                    {
                        case SkillEffectOperationReferenceType.constant:
                            // Example with key hp: constant with value 30 sets hp to 30; max with
                            // value 0.5 and max_hp 301 sets hp to (int)150.5 = 150.
                            return new SetBy(type, type.target, null, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.max:
                            return new SetBy(type, type.target, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.current:
                            // current multiplies the target's own present value, so a set with
                            // value 0.5 halves it.
                            return new SetBy(type, type.target, type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.last_damage:
                            return new SetBy(type, type.target, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                    }
                    break;
                // change adds to the value instead of assigning it, with the same reference
                // mapping as set.
                case SkillEffectOperationType.change:
                    if (type.target == Maiden.Status.BattleStatus.ChildType.all_enemies)
                    {
                        switch (type.operation_reference)
                        {
                            case SkillEffectOperationReferenceType.constant:
                                return new ChangeAllEnemyBy(type, null, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.max:
                                return new ChangeAllEnemyBy(type, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.current:
                                return new ChangeAllEnemyBy(type, type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.last_damage:
                                return new ChangeAllEnemyBy(type, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                        }
                        break;
                    }
                    switch (type.operation_reference)
                    {
                        case SkillEffectOperationReferenceType.constant:
                            return new ChangeBy(type, type.target, null, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.max:
                            return new ChangeBy(type, type.target, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.current:
                            return new ChangeBy(type, type.target, type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.last_damage:
                            return new ChangeBy(type, type.target, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                    }
                    break;
                // duration adds like change, and its effects also carry an undo lambda that takes
                // the addition back when they end.
                case SkillEffectOperationType.duration:
                    if (type.target == Maiden.Status.BattleStatus.ChildType.all_enemies)
                    {
                        switch (type.operation_reference)
                        {
                            case SkillEffectOperationReferenceType.constant:
                                return new DurationAllEnemyBy(type, null, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.max:
                                return new DurationAllEnemyBy(type, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.current:
                                return new DurationAllEnemyBy(type, type.target_variable_key, type.target_variable_key, skilleffect);
                            case SkillEffectOperationReferenceType.last_damage:
                                return new DurationAllEnemyBy(type, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                        }
                        break;
                    }
                    switch (type.operation_reference)
                    {
                        case SkillEffectOperationReferenceType.constant:
                            return new DurationBy(type, type.target, null, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.max:
                            return new DurationBy(type, type.target, "max_" + type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.current:
                            return new DurationBy(type, type.target, type.target_variable_key, type.target_variable_key, skilleffect);
                        case SkillEffectOperationReferenceType.last_damage:
                            return new DurationBy(type, type.target, "last_attack_to_effective_damage", type.target_variable_key, skilleffect);
                    }
                    break;
                // execute effects use the execute kind instead of a reference; attack is the only
                // kind built here, and any other reaches the throw.
                case SkillEffectOperationType.execute:
                    switch (type.execute)
                    {
                        case SkillEffectExecuteType.attack:
                            return new Attack(type, type.target, skilleffect);
                    }
                    break;
            }
            throw new InvalidOperationException("unknown skill effect type : " + type);
        }

        /// <summary>
        /// SkillEffectType turns a missing operation into execute and a missing reference or
        /// execute into none. "target" is required, and a missing one throws KeyNotFoundException.
        /// Example: {target, execute: attack, delay: 2} becomes an Attack.
        /// </summary>
        public static SkillEffect Build(Dictionary<string, object> skilleffect)
        {
            return Build(new SkillEffectType(
                (string)skilleffect["target"],
                skilleffect.ContainsKey("operation") ? (string)skilleffect["operation"] : null,
                skilleffect.ContainsKey("reference") ? (string)skilleffect["reference"] : null,
                skilleffect.ContainsKey("key") ? (string)skilleffect["key"] : null,
                skilleffect.ContainsKey("execute") ? (string)skilleffect["execute"] : null
            ), skilleffect);
        }

        public static SkillEffect Build(object skilleffect)
        {
            // A value that is not a Dictionary<string, object> throws InvalidCastException here.
            return Build((Dictionary<string, object>)skilleffect);
        }

        /// <summary>
        /// Assigns to the target child's dst_key. The lambda reads the instance through its effect
        /// parameter because a base-constructor argument cannot refer to this.
        /// </summary>
        public class SetBy : ChangeSingleValue<decimal>
        {
            public SetBy(SkillEffectType type, Maiden.Status.BattleStatus.ChildType target, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect, (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    // before is read so the result reports the stored value minus before, not the
                    // requested amount.
                    var before = status.child(target, (string)flag)[dst_key];
                    // The cast to int truncates toward zero: 0.15 times 333 is 49.95, which is
                    // stored as 49.
                    status.child(target, (string)flag)[dst_key] =
                        (src_key == null ? (int)(value) : (int)(value * status.child(target, (string)flag)[src_key]));

                    var actual_changed_value = status.child(target, (string)flag)[dst_key] - before;
                    // succeed is false when the stored value did not move, for example when hp is
                    // set to the value it already has.
                    return new SkillEffectResult(dst_key, actual_changed_value, actual_changed_value != 0);
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後に{0}の{3}を{2}{4}だけ{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay);
            }
        }

        public class SetAllEnemyBy : ChangeSingleValue<decimal>
        {
            /// <summary>
            /// Holds each enemy's change by enemy key. It lives on the effect instance across calls
            /// and is handed to the result itself, not as a copy.
            /// </summary>
            private Dictionary<string, int> actual_changed_values = new Dictionary<string, int>();
            public SetAllEnemyBy(SkillEffectType type, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect, (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    // Select is used only for its side effects; ToList forces it to run, and
                    // without ToList no enemy would change.
                    status.enemies.Select(pair =>
                    {
                        var key = pair.Key;
                        var enemy = pair.Value;

                        var before = enemy[dst_key];
                        enemy[dst_key] = (src_key == null ? (int)(value) : (int)(value * enemy[src_key]));

                        ((SetAllEnemyBy)effect).actual_changed_values[key] = enemy[dst_key] - before;
                        return enemy[dst_key];
                    }).ToList();

                    // succeed is true if any recorded change is nonzero; with no enemies and no
                    // earlier entries, Any returns false.
                    return new SkillEffectMultiResult(dst_key, ((SetAllEnemyBy)effect).actual_changed_values, ((SetAllEnemyBy)effect).actual_changed_values.Any(pair=> pair.Value != 0));
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後に{0}の{3}を{2}{4}だけ{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay);
            }
        }

        /// <summary>
        /// Works like SetBy but adds: value 10 with constant raises hp by 10; value -0.1 with max
        /// and max_hp 500 lowers it by 50.
        /// </summary>
        public class ChangeBy : ChangeSingleValue<decimal>
        {
            public ChangeBy(SkillEffectType type, Maiden.Status.BattleStatus.ChildType target, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect, (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    var before = status.child(target, (string)flag)[dst_key];
                    status.child(target, (string)flag)[dst_key] +=
                        (src_key == null ? (int)(value) : (int)(value * status.child(target, (string)flag)[src_key]));

                    var actual_changed_value = status.child(target, (string)flag)[dst_key] - before;
                    return new SkillEffectResult(dst_key, actual_changed_value, actual_changed_value != 0);
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後に{0}の{3}を{2}{4}だけ{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay);
            }
        }

        /// <summary>
        /// All-enemy form of ChangeBy, which records each enemy's change the same way SetAllEnemyBy
        /// does.
        /// </summary>
        public class ChangeAllEnemyBy : ChangeSingleValue<decimal>
        {
            private Dictionary<string, int> actual_changed_values = new Dictionary<string, int>();
            public ChangeAllEnemyBy(SkillEffectType type, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect, (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    status.enemies.Select(pair =>
                    {
                        var key = pair.Key;
                        var enemy = pair.Value;

                        var before = enemy[dst_key];
                        enemy[dst_key] += (src_key == null ? (int)(value) : (int)(value * enemy[src_key]));

                        ((ChangeAllEnemyBy)effect).actual_changed_values[key] = enemy[dst_key] - before;
                        return enemy[dst_key];
                    }).ToList();

                    return new SkillEffectMultiResult(dst_key, ((ChangeAllEnemyBy)effect).actual_changed_values, ((ChangeAllEnemyBy)effect).actual_changed_values.Any(pair=> pair.Value != 0));
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後に{0}の{3}を{2}{4}だけ{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay);
            }
        }

        /// <summary>
        /// Adds like ChangeBy when the effect starts, and the second lambda takes the same amount
        /// back when it ends.
        /// </summary>
        public class DurationBy : DurationSingleValue<decimal>
        {
            /// <summary>
            /// Holds the change that the start lambda stored, so the end lambda undoes exactly that
            /// amount. Working it out again from value would reread a current or max source that
            /// may have moved in the meantime.
            /// </summary>
            private int actual_changed_value;
            public DurationBy(SkillEffectType type, Maiden.Status.BattleStatus.ChildType target, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect, (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    var before = status.child(target, (string)flag)[dst_key];
                    status.child(target, (string)flag)[dst_key] +=
                        (src_key == null ? (int)(value) : (int)(value * status.child(target, (string)flag)[src_key]));

                    ((DurationBy)effect).actual_changed_value = status.child(target, (string)flag)[dst_key] - before;
                    return new SkillEffectResult(dst_key, ((DurationBy)effect).actual_changed_value, ((DurationBy)effect).actual_changed_value != 0);
                },
                (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    // Example: value 0.2 with max and max_hp 500 adds 100 at start; if something
                    // else then moves the value to 450, this line leaves 350.
                    status.child(target, (string)flag)[dst_key] -= ((DurationBy)effect).actual_changed_value;
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後から{0}の{3}を{2}{4}だけ{6}sの{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay, duration);
            }
        }

        public class DurationAllEnemyBy : DurationSingleValue<decimal>
        {
            /// <summary>
            /// Change per enemy key, written by the start lambda and read back by the end lambda.
            /// </summary>
            private Dictionary<string, int> actual_changed_values = new Dictionary<string, int>();
            public DurationAllEnemyBy(SkillEffectType type, string src_key, string dst_key, Dictionary<string, object> skilleffect) :
                base(type, skilleffect,
                (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    status.enemies.Select(pair =>
                    {
                        var key = pair.Key;
                        var enemy = pair.Value;

                        var before = enemy[dst_key];
                        enemy[dst_key] += (src_key == null ? (int)(value) : (int)(value * enemy[src_key]));

                        ((DurationAllEnemyBy)effect).actual_changed_values[key] = enemy[dst_key] - before;
                        return enemy[dst_key];
                    }).ToList();

                    return new SkillEffectMultiResult(dst_key, ((DurationAllEnemyBy)effect).actual_changed_values, ((DurationAllEnemyBy)effect).actual_changed_values.Any(pair => pair.Value != 0));
                },
                (Maiden.Status.BattleStatus status, decimal value, object flag, SkillEffect effect) =>
                {
                    status.enemies.Select(pair =>
                    {
                        var enemy = pair.Value;
                        var before = enemy[dst_key];
                        // Indexing by pair.Key throws KeyNotFoundException for an enemy that has
                        // no recorded change, such as one added after the start lambda ran.
                        return enemy[dst_key] = before - ((DurationAllEnemyBy)effect).actual_changed_values[pair.Key];
                    }).ToList();
                })
            {
            }

            public override string ToString()
            {
                return string.Format("{5}s後から{0}の{3}を{2}{4}だけ{6}sの{1}する効果", type.target.ja(), type.operation.ja(), type.operation_reference.ja(), type.target_variable_key, value, delay, duration);
            }
        }

        public class Attack : ChangeSingleValue<Maiden.Status.BattleStatus.ChildType>
        {
            private Dictionary<string, object> bias;

            /// <summary>
            /// The opponent of the target attacks it; flag is the enemy id on either side. "bias"
            /// is optional and maps 攻撃力, 命中力 or 会心力 to a multiplier; a missing one is 1.
            /// </summary>
            public Attack(SkillEffectType type, Maiden.Status.BattleStatus.ChildType target, Dictionary<string, object> skilleffect) :
                base(type, Convert.ToDecimal(skilleffect["delay"]), target, (Maiden.Status.BattleStatus status, Maiden.Status.BattleStatus.ChildType value, object flag, SkillEffect effect) =>
                {
                    // The lambda cannot capture this in a base-constructor call, so it casts the
                    // effect parameter to reach bias.
                    var attack = (Attack)effect;
                    // The attacker is the side opposite the target, fetched with the same flag. It
                    // is cast to a single Combatant, so that child must be one.
                    var me = (Maiden.Status.BattleStatus.Combatant)status.child(Maiden.Status.BattleStatus.Opponent(value), (string)flag);
                    var you = status.child(value, (string)flag);
                    // A group target goes to the Combatants overload; anything else is cast to a
                    // single Combatant.
                    if (you is Maiden.Status.BattleStatus.Combatants)
                    {
                        return me.AttackTo((Maiden.Status.BattleStatus.Combatants)you, attack.Bias("攻撃力"), attack.Bias("命中力"), attack.Bias("会心力"));
                    }
                    return me.AttackTo((Maiden.Status.BattleStatus.Combatant)you, attack.Bias("攻撃力"), attack.Bias("命中力"), attack.Bias("会心力"));
                })
            {
                // This base overload never calls ValidateKeys, so "bias" and any other extra key
                // are accepted without checking.
                this.bias = skilleffect.ContainsKey("bias") ? (Dictionary<string, object>)skilleffect["bias"] : null;
            }

            private decimal Bias(string key)
            {
                // Example: bias {攻撃力: 1.5} gives 1.5 for 攻撃力 and 1 for 命中力 and 会心力.
                return (bias != null && bias.ContainsKey(key)) ? Convert.ToDecimal(bias[key]) : 1;
            }

            public override string ToString()
            {
                var bias_message = string.Empty;
                if (bias != null)
                {
                    // Lists every bias entry as key and multiplier, joined by ・ and ending with で,
                    // including keys that Bias never reads.
                    bias_message = string.Join("・", bias.Select(pair => string.Format("{0}{1}倍", pair.Key, pair.Value)).ToArray()) + "で";
                }
                return bias_message + string.Format("{2}s後に{0}に{1}する効果", type.target.ja(), type.execute.ja(), delay);
            }
        }

        /// <summary>
        /// Result of a single-target change: the key that was changed, the stored difference, and
        /// whether that difference was nonzero.
        /// </summary>
        public class SkillEffectResult : Maiden.Status.BattleStatus.BattleBehaviorResult
        {
            public string key { get; private set; }
            public int changed_value { get; private set; }
            public bool succeed { get; private set; }

            public SkillEffectResult(string key, int changed_value, bool succeed = true)
            {
                this.key = key;
                this.changed_value = changed_value;
                this.succeed = succeed;
            }
        }

        /// <summary>
        /// Multi-target form of the result, with changed_values keyed by enemy key.
        /// </summary>
        public class SkillEffectMultiResult : Maiden.Status.BattleStatus.BattleBehaviorResult
        {
            public string key { get; private set; }
            public Dictionary<string, int> changed_values { get; private set; }
            public bool succeed { get; private set; }

            public SkillEffectMultiResult(string key, Dictionary<string, int> changed_values, bool succeed = true)
            {
                this.key = key;
                this.changed_values = changed_values;
                this.succeed = succeed;
            }
        }

        /// <summary>
        /// Adds the delay that both concrete bases pass to their executers.
        /// </summary>
        public abstract class Change : SkillEffect
        {
            public decimal delay { get; private set; }

            public Change(SkillEffectType type, IEnumerable<string> allow_keys, decimal delay) :
                base(type, allow_keys)
            {
                this.delay = delay;
            }
        }

        /// <summary>
        /// Adds how long the effect lasts; reversing the effect is left to the undo lambda.
        /// </summary>
        public abstract class Duration : Change
        {
            public decimal duration { get; private set; }

            public Duration(SkillEffectType type, IEnumerable<string> allow_keys, decimal delay, decimal duration) :
                base(type, allow_keys, delay)
            {
                this.duration = duration;
            }
        }

        /// <summary>
        /// Base for effects applied once: it stores value and the apply lambda, and GetExecuter
        /// bundles them with the status and flag.
        /// </summary>
        public class ChangeSingleValue<T> : Change
        {
            public T value { get; protected set; }

            public override SkillEffectExecuter GetExecuter(Maiden.Status.BattleStatus status, object flag = null)
            {
                // The subclass lambdas cast their effect argument to their own type, so they rely
                // on this instance being the one passed along.
                return new SkillEffectExecuter.ChangeSingleValue<T>(this, status, delay, value, DoEffect, flag);
            }

            private SkillEffectExecuter.ChangeSingleValue<T>.DoEffectDelegate DoEffect;

            /// <summary>
            /// The allowed keys exclude "duration" and "bias", so a change dictionary that contains
            /// either fails ValidateKeys in the dictionary constructor.
            /// </summary>
            public ChangeSingleValue(SkillEffectType type, decimal delay, T value, SkillEffectExecuter.ChangeSingleValue<T>.DoEffectDelegate DoEffect) :
                base(type, new []{"target", "operation", "reference", "key", "value", "delay"}, delay)
            {
                this.value = value;
                this.DoEffect = DoEffect;
            }

            /// <summary>
            /// Every shown subclass uses decimal for T, so value goes through Convert.ToDecimal;
            /// the (T)(object) casts box and unbox the value to fit the generic type.
            /// </summary>
            public ChangeSingleValue(SkillEffectType type, Dictionary<string, object> skilleffect, SkillEffectExecuter.ChangeSingleValue<T>.DoEffectDelegate DoEffect) :
                this(
                    type,
                    Convert.ToDecimal(skilleffect["delay"]),
                    (typeof(T) == typeof(int)) ? (T)(object)Convert.ToInt32(skilleffect["value"]) : (T)(object)Convert.ToDecimal(skilleffect["value"]),
                    DoEffect
                )
            {
                // Runs only after the chained constructor has already read delay and value.
                ValidateKeys(skilleffect);
            }

            public ChangeSingleValue(SkillEffectType type, object skilleffect, SkillEffectExecuter.ChangeSingleValue<T>.DoEffectDelegate DoEffect) :
                this(type, (Dictionary<string, object>)skilleffect, DoEffect)
            {
            }
        }

        public class DurationSingleValue<T> : Duration
        {
            public T value { get; protected set; }

            public override SkillEffectExecuter GetExecuter(Maiden.Status.BattleStatus status, object flag = null)
            {
                return new SkillEffectExecuter.DurationSingleValue<T>(this, status, delay, duration, value, DoEffect, DoneEffect, flag);
            }

            private SkillEffectExecuter.DurationSingleValue<T>.DoEffectDelegate DoEffect;
            private SkillEffectExecuter.DurationSingleValue<T>.DoneEffectDelegate DoneEffect;

            /// <summary>
            /// The allowed keys are those of ChangeSingleValue plus "duration".
            /// </summary>
            public DurationSingleValue(SkillEffectType type, decimal delay, decimal duration, T value, SkillEffectExecuter.DurationSingleValue<T>.DoEffectDelegate DoEffect, SkillEffectExecuter.DurationSingleValue<T>.DoneEffectDelegate DoneEffect) :
                base(type, new[] { "target", "operation", "reference", "key", "value", "delay", "duration" }, delay, duration)
            {
                this.value = value;
                this.DoEffect = DoEffect;
                this.DoneEffect = DoneEffect;
            }

            /// <summary>
            /// Reads delay, duration and value; a missing one throws KeyNotFoundException before
            /// ValidateKeys runs.
            /// </summary>
            public DurationSingleValue(SkillEffectType type, Dictionary<string, object> skilleffect, SkillEffectExecuter.DurationSingleValue<T>.DoEffectDelegate DoEffect, SkillEffectExecuter.DurationSingleValue<T>.DoneEffectDelegate DoneEffect) :
                this(type,
                    Convert.ToDecimal(skilleffect["delay"]),
                    Convert.ToDecimal(skilleffect["duration"]),
                    (typeof(T) == typeof(int)) ? (T)(object)Convert.ToInt32(skilleffect["value"]) : (T)(object)Convert.ToDecimal(skilleffect["value"]),
                    DoEffect,
                    DoneEffect
                )
            {
                ValidateKeys(skilleffect);
            }

            public DurationSingleValue(SkillEffectType type, object skilleffect, SkillEffectExecuter.DurationSingleValue<T>.DoEffectDelegate DoEffect, SkillEffectExecuter.DurationSingleValue<T>.DoneEffectDelegate DoneEffect) :
                this(type, (Dictionary<string, object>)skilleffect, DoEffect, DoneEffect)
            {
            }
        }
	}
}
