/*
 * Builds a table of named functions that script code looks up and calls, all sharing one status
 * object that each lambda casts to StatusWithScript, BattleStatus or StatusWithCondition when it
 * is invoked. Query entries such as skill names, conversation history, "会話最多" and "条件有効" compute
 * and return a value at once. Output entries do not act when called. Instead they append a closure
 * to after_execs, and those closures run in queue order only when AfterExec flushes the queue. A
 * status of the wrong type therefore raises InvalidCastException only when the mismatched entry,
 * or its queued closure, actually runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;
using Maiden.Status.SpecificStatus;

namespace Maiden
{
    public class ExecuterFunctions
    {
        /// <summary>
        /// Values are stored as object, so a caller must cast each one to its exact delegate type
        /// before invoking it, for example Func&lt;int, string&gt; for "スキル名" or
        /// Action&lt;object&gt; for "敵".
        /// </summary>
        public Dictionary<string, object> functions { get; private set; }

        /// <summary>
        /// The lambdas in functions capture the constructor parameter rather than this field,
        /// though both refer to the same object.
        /// </summary>
        private StatusBase status;

        /// <summary>
        /// Pending side effects. Output entries append to this list and AfterExec drains it.
        /// </summary>
        private List<Action> _after_execs = new List<Action>();
        /// <summary>
        /// Returns the live list rather than a copy, so anything a caller adds or removes here
        /// changes what AfterExec will run.
        /// </summary>
        public List<Action> after_execs
        {
            get { return _after_execs; }
        }

        public ExecuterFunctions(StatusBase status)
        {
            this.status = status;

            // Queued closures read state when they run, not when they are queued. For example, "敵"
            // followed by "スキル" in one pass first sets the target and then runs the skill against
            // that new target, because the closures execute in order. An index at or past
            // current_skills.Count throws, and so does a skill_id that is not a key in skills.
            functions = new Dictionary<string, object>()
            {
                /* 入力 */

                // 選択する前の会話を得る
                { "前会話", (Func<Script.ScriptEntryElementID>)(() => ((StatusWithScript)status).script.History(1)) },

                // 指定した番目の会話を得る
                { "会話履歴", (Func<int, Script.ScriptEntryElementID>)((int index) => ((StatusWithScript)status).script.History(index)) },

                // 現在のスキルを次のスキルに更新する
                { "スキル入れ替え", (Action)(() => ((Status.BattleStatus)status).character.NextSkills()) },

                // スキル名を返す
                { "スキル名", (Func<int, string>)((int index) => ((Status.BattleStatus)status).character.skill.current_skills[index].name) },

                // スキル発動会話IDを得る
                { "スキル発動会話", (Func<int, string>)((int index) => "スキル発動-" + ((Status.BattleStatus)status).character.skill.current_skills[index].name) },

                // スキル説明会話IDを得る
                { "スキル説明会話", (Func<int, string>)((int index) => "スキル説明-" + ((Status.BattleStatus)status).character.skill.current_skills[index].name) },

                // スキルの数を数える
                { "スキル数", (Func<int>)(() => ((Status.BattleStatus)status).character.skill.current_skills.Count) },

                /* 先出し出力 */

                // ターゲットを設定する
                { "敵", (Action<object>)((object enemy_id) => after_execs.Add(() => ((Status.BattleStatus)status).character.SetTarget(enemy_id))) },

                // ターゲットを絶対的に設定する
                { "敵絶対", (Action<object>)((object enemy_id) => after_execs.Add(() => ((Status.BattleStatus)status).character.SetTarget(enemy_id, true))) },

                // スキルを発動する
                { "スキル", (Action<string>)((string skill_id) => after_execs.Add(() => ((Status.BattleStatus)status).character.skill.RunSkill(((Status.BattleStatus)status).character.skill.skills[skill_id], ((Status.BattleStatus)status).character.target))) },

                // 現在実行しているスキルをキャンセルする
                { "スキルキャンセル", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.skill.AbortCurrentSkill())) },

                { "メイデンスキル発動可能", (Action)(() => after_execs.Add(() => {})) },

                // 敵のスキルを発動を全てキャンセルする
                { "全敵スキルキャンセル", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).enemies.Values.ToList().ForEach(enemy => enemy.normal_attack_skill.AbortCurrentSkill()))) },

                // バフを付与する
                { "バフ", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.Buff())) },

                // デバフを付与する
                { "デバフ", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.Debuff())) },

                // メイデンの通常攻撃を実行する
                { "通常攻撃", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.normal_attack_skill.RunSkill(((Status.BattleStatus)status).character.target))) },

                // ターゲットの敵の通常攻撃を実行する
                { "敵攻撃", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).enemies[((Status.BattleStatus)status).character.target].normal_attack_skill.RunSkill())) },

                // 1番目の敵の通常攻撃を実行する
                { "敵1攻撃", (Action)(() => after_execs.Add(() =>
                    {
                        // Enemies are keyed by the strings "1", "2" and "3", so a missing key
                        // throws KeyNotFoundException when the queue is flushed.
                        var enemy = ((Status.BattleStatus)status).enemies["1"];
                        // A knocked-out enemy is skipped here, whereas "敵攻撃" runs the targeted
                        // enemy's attack without this check.
                        if (!enemy.knocked_out) enemy.normal_attack_skill.RunSkill();
                    }
                )) },

                // 2番目の敵の通常攻撃を実行する
                { "敵2攻撃", (Action)(() => after_execs.Add(() =>
                    {
                        // Same guard as the first enemy, using key "2".
                        var enemy = ((Status.BattleStatus)status).enemies["2"];
                        if (!enemy.knocked_out) enemy.normal_attack_skill.RunSkill();
                    }
                )) },

                // 3番目の敵の通常攻撃を実行する
                { "敵3攻撃", (Action)(() => after_execs.Add(() =>
                    {
                        // Same guard again, using key "3".
                        var enemy = ((Status.BattleStatus)status).enemies["3"];
                        if (!enemy.knocked_out) enemy.normal_attack_skill.RunSkill();
                    }
                )) },

                // 選んだ会話がもっとも多いかを判定する
                { "会話最多", (Func<string, bool>)((string entry_id) => 
                    {
                        // Picks the frequency set for whichever of its conditions is active. The
                        // result is null when none of them is active.
                        var fset = ((Status.BattleStatus)status).script.frequency_sets.FrequencySet(status);
                        // Only the first pair whose value equals the maximum counts, so ties
                        // favour enumeration order. With {a:3, b:3}, asking for "b" returns false
                        // if "a" comes first. For an empty set, the default pair's Key is null, so
                        // any non-null entry_id gives false.
                        return fset != null && fset.FirstOrDefault(pair => pair.Value == fset.Values.Max()).Key == entry_id;
                    }
                ) },

                // エフェクトを発生させる
                { "エフェクト", (Action<string>)((string effect) => after_execs.Add(() => ((StatusWithScript)status).script.CallEffect(effect))) },

                // SEを再生する
                { "SE", (Action<string>)((string se) => after_execs.Add(() => ((StatusWithScript)status).script.CallSE(se, ScriptStatus.SEPlayType.PlayOnce))) },

                // SEをループ再生する
                { "SEループ", (Action<string>)((string se) => after_execs.Add(() => ((StatusWithScript)status).script.CallSE(se, ScriptStatus.SEPlayType.PlayContinuous))) },

                // SEを停止する
                { "SE停止", (Action<string>)((string se) => after_execs.Add(() => ((StatusWithScript)status).script.CallSE(se, ScriptStatus.SEPlayType.Stop))) },

                // ターン表示に関するイベント
                { "味方ターン表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowCharacterTurnEffect))) },

                { "敵ターン表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowEnemyTurnEffect))) },

                { "味方ターン非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideCharacterTurnEffect))) },

                { "敵ターン非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideEnemyTurnEffect))) },


                // バトルに関するイベント
                { "通常バトル開始表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowNormalBattleStartEffect))) },

                { "通常バトル開始非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideNormalBattleStartEffect))) },

                { "通常バトル終了表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowNormalBattleEndEffect))) },

                { "通常バトル終了非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideNormalBattleEndEffect))) },

                { "羽バトル開始表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowSpecialBattleStartEffect))) },

                { "羽バトル開始非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideSpecialBattleStartEffect))) },

                { "羽バトル終了表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.ShowSpecialBattleEndEffect))) },

                { "羽バトル終了非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideSpecialBattleEndEffect))) },

                { "選択肢非表示", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.HideEmptyChoices))) },

                { "戦闘終了", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.EndBattle)))},

                { "ストーリー終了", (Action)(() => after_execs.Add(() => ((StatusWithScript)status).script.CallEvent(ScriptStatus.EventType.EndStory)))},


                // ターンを進める
                { "ターン開始", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).turn++)) },

                // メイデンの気持ちを進める
                { "気分アップ", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.SentimentUp())) },

                // メイデンの気持ちを低下させる
                { "気分ダウン", (Action)(() => after_execs.Add(() => ((Status.BattleStatus)status).character.SentimentDown())) },

                // 条件が有効かを判定する
                { "条件有効", (Func<string, bool>)((string condition_name) => ((StatusWithCondition)status).conditions[condition_name].IsActive(status)) },
            };
        }

        /// <summary>
        /// Runs the deferred actions in insertion order. If one throws, the later ones are skipped
        /// and the list is not cleared, so the actions that already ran stay queued as well.
        /// </summary>
        public void AfterExec()
        {
            after_execs.ForEach(func => func());
            // Emptying the queue after running it means the next script pass starts with no
            // leftover actions.
            after_execs.Clear();
        }
    }
}
