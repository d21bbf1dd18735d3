/*
 * Plays one element of a script entry as a timed session and reports what its scripts request
 * through events. Subscribing runs the element's before script at once, then schedules each time
 * point of the element and runs that point's script when it falls due. Every run goes through
 * Exec, which gives the script a fresh ScriptExecuterTalkSessionTimeScopeInterface under the name
 * "talk", lets it record requests through the interface's setters, and then raises one event per
 * request. PreventExecute stops later script runs without stopping the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// トーク管理、スキル発動など、特殊処理をシグナルで通知する
    /// </summary>
    public class ScriptExecuter : UniRx.IObservable<TimeSpan>
    {
        string id;
        ScriptEntry entry;
        ScriptEntryElement element;
        StatusWithRandom status;
        UniRx.IObservable<TimeSpan> session;
        /// <summary>
        /// Once PreventExecute sets this, nothing clears it, so every later Exec on this instance
        /// is skipped.
        /// </summary>
        bool prevent_execute = false;

        /// <summary>
        /// Kept across Exec calls, so a skill trigger set by one script stays in effect for the
        /// later time points of the same executer.
        /// </summary>
        object skill_trigger_id = null;

        public delegate void TalkSessionEvent(bool is_skill_talk);
        public delegate void CharacterChangeEvent(string character, bool add_delete);
        public delegate void SurfaceChangeEvent(string surface_id);
        public delegate void ScriptChangeEvent(string script);
        public delegate void ChoicesChangeEvent(ChoiceDataList choices, object next_id, object next_program_jump_id);
        public delegate void SkillTriggerChangeEvent(object next_id);
        public delegate void NextTalkEvent(object id);
        public delegate void BGMChangeEvent(string bgm_id);
        /// <summary>
        /// Each handler starts as a no-op, so the events can be invoked without a null check, and
        /// removing subscribers never leaves a handler null.
        /// </summary>
        TalkSessionEvent on_talk_session = _ => {};
        CharacterChangeEvent on_character_change = (_, __) => {};
        SurfaceChangeEvent on_surface_change = _ => {};
        ScriptChangeEvent on_script_change = _ => { };
        ChoicesChangeEvent on_choices_change = (_, __, ___) => { };
        SkillTriggerChangeEvent on_skill_trigger_change = _ => { };
        NextTalkEvent on_next_talk = _ => { };
        BGMChangeEvent on_bgm_change = _ => { };

        public ScriptExecuter(string id, ScriptEntry entry, ScriptEntryElement element, StatusWithRandom status)
        {
            this.id = id;
            this.entry = entry;
            this.element = element;
            this.status = status;
            // The pipeline is cold: each Subscribe raises the talk session event, runs the before
            // script again and schedules its own timers. TakeLast(1) waits for the single start
            // value to complete, so the before script has run before any time point is expanded.
            // Each point is delayed by its own length from that moment, not from the previous
            // point, so points of 1s and 3s fire one and three seconds after start. Subscribers
            // receive each time point after its script has run.
            session = Observable
                .Return(Unit.Default)
                .Do(_ => on_talk_session(this.entry.is_skill))
                .Do(_ => Exec(this.element.before))
                .TakeLast(1)
                .SelectMany(_ => element.TimePoints().ToObservable())
                .SelectMany(timepoint => Observable.Return(timepoint).Delay(timepoint))
                .Do(timepoint => Exec(this.element[timepoint]))
                ;
        }

        public event TalkSessionEvent OnTalkSession { add { on_talk_session += value; } remove { on_talk_session -= value; } }
        public event CharacterChangeEvent OnCharacterChange { add { on_character_change += value; } remove { on_character_change -= value; } }
        public event SurfaceChangeEvent OnSurfaceChange { add { on_surface_change += value; } remove { on_surface_change -= value; } }
        public event ScriptChangeEvent OnScriptChange { add { on_script_change += value; } remove { on_script_change -= value; } }
        public event ChoicesChangeEvent OnChoicesChange { add { on_choices_change += value; } remove { on_choices_change -= value; } }
        public event SkillTriggerChangeEvent OnSkillTriggerChange { add { on_skill_trigger_change += value; } remove { on_skill_trigger_change -= value; } }
        public event NextTalkEvent OnNextTalk { add { on_next_talk += value; } remove { on_next_talk -= value; } }
        public event BGMChangeEvent OnBGMChange { add { on_bgm_change += value; } remove { on_bgm_change -= value; } }

        /// <summary>
        /// Observable登録
        /// </summary>
        public IDisposable Subscribe(IObserver<TimeSpan> observer)
        {
            // Disposing the returned subscription before a time point falls due cancels its
            // pending delay, so that point's script does not run.
            return session.Subscribe(observer);
        }

        private void Exec(string script)
        {
            // Skipped runs are still logged with the executer id and the script text.
            if (prevent_execute) UnityEngine.Debug.Log("prevented! " + id + " : " + script);
            if (prevent_execute) return;

            Executer executer = status.executer;
            ScriptExecuterTalkSessionTimeScopeInterface interface_ = new ScriptExecuterTalkSessionTimeScopeInterface();
            // A new interface for each run keeps requests from one script out of the next; the
            // script reaches it through the name "talk".
            executer["talk"] = interface_;
            executer.Exec(script);

            if (interface_.HasNextCharacter()) on_character_change(interface_.next_character, interface_.next_character_add_delete);
            if (interface_.HasNextSurface()) on_surface_change(interface_.next_surface);
            if (interface_.HasNextScripts()) on_script_change(interface_.next_script);
            // Fires when any of choices, a jump-to target or a program jump was set, and passes
            // all three together; those not set arrive as an empty list or null.
            if (interface_.HasNextChoices() || interface_.HasNextJump() || interface_.HasProgramJump()) on_choices_change(interface_.next_choices, interface_.next_jump, interface_.program_jump);

            if (interface_.HasNextSkillTrigger()) skill_trigger_id = interface_.next_skill_trigger;
            // Raised after every executed script, even when nothing new was set; until some script
            // sets a trigger, the handler receives the string "スキル".
            on_skill_trigger_change(skill_trigger_id == null ? "スキル" as object : skill_trigger_id);

            if (interface_.HasNextBGM()) on_bgm_change(interface_.next_bgm);
            // The immediate jump is reported last, after every other change requested by the same
            // script.
            if (interface_.HasJump()) on_next_talk(interface_.jump);
        }

        /// <summary>
        /// 以降のスクリプト実行を抑制する
        /// </summary>
        public void PreventExecute()
        {
            UnityEngine.Debug.Log("prevent! " + id);
            // Only script runs are blocked; the session keeps running, and subscribers still
            // receive its time points.
            prevent_execute = true;
        }
    }

    /// <summary>
    /// ランダム文の再生中のインターフェース
    /// </summary>
    public class ScriptExecuterTalkSessionTimeScopeInterface
    {
        public string next_character { get; private set; }
        public bool next_character_add_delete { get; private set; }
        public string next_surface { get; private set; }
        List<string> _next_scripts = new List<string>();
        public List<string> next_scripts { get { return _next_scripts; } }
        /// <summary>
        /// Joins every line added during one run with "\n", so lines "a" and "b" give "a\nb".
        /// </summary>
        public string next_script { get { return string.Join("\n", next_scripts.ToArray()); } }
        ChoiceDataList _next_choices = new ChoiceDataList();
        public ChoiceDataList next_choices { get { return _next_choices; } }
        public object next_jump { get; private set; }
        public object next_skill_trigger { get; private set; }
        public object jump { get; private set; } //スクリプトの末尾にjump_toして即座に指定IDのスクリプトを再生するのと同等の挙動
        public object program_jump { get; private set; }
        public string next_bgm { get; private set; }

        public void set_character(string next_character, bool add_delete)
        {
            // Each setter keeps only the last value given during one script run; earlier calls are
            // overwritten.
            this.next_character = next_character;
            this.next_character_add_delete = add_delete;
        }

        public void set_surface(string next_surface)
        {
            this.next_surface = next_surface;
        }

        public void add_script_line(string line)
        {
            next_scripts.Add(line);
        }

        public void add_choice(string label, object next_id, bool mark)
        {
            object desc_id = null;
            // A target starting with "スキル発動-" gets a description target with that prefix changed
            // to "スキル説明-", so "スキル発動-foo" gives "スキル説明-foo"; other strings and element ids get
            // none.
            if (next_id is string && ((string)next_id).StartsWith("スキル発動-"))
            {
                desc_id = ((string)next_id).Replace("スキル発動-", "スキル説明-");
            }
            // ChoiceData's checks apply here, so a null label or a target that is neither a string
            // nor a ScriptEntryElementID throws from the script call.
            next_choices.Add(
                new ChoiceData(label, next_id, desc_id, mark)
            );
        }

        /// <summary>
        /// ランダム文終了後、指定IDに飛ぶ
        /// </summary>
        /// <param name="next_jump"></param>
        public void set_jump_to(object next_jump)
        {
            this.next_jump = next_jump;
        }

        public void set_skill_trigger(object next_skill_trigger)
        {
            this.next_skill_trigger = next_skill_trigger;
        }

        /// <summary>
        /// ランダム文再生中、スキップして即座に指定IDのスクリプトにジャンプする
        /// 選択肢は直前のスクリプトをそのまま引き継ぐ
        /// </summary>
        /// <param name="id"></param>
        public void set_jump_now(object id)
        {
            jump = id;
        }

        public void set_program_jump_now(object id)
        {
            program_jump = id;
        }

        public void set_bgm(string id)
        {
            next_bgm = id;
        }

        /// <summary>
        /// The Has methods treat null as not set, and for lists an empty list counts as not set.
        /// </summary>
        public bool HasNextCharacter()
        {
            return next_character != null;
        }

        public bool HasNextSurface()
        {
            return next_surface != null;
        }

        public bool HasNextScripts()
        {
            return next_scripts.Count != 0;
        }

        public bool HasNextChoices()
        {
            return next_choices.Count != 0;
        }

        public bool HasNextJump()
        {
            return next_jump != null;
        }

        public bool HasNextSkillTrigger()
        {
            return next_skill_trigger != null;
        }

        public bool HasJump()
        {
            return jump != null;
        }

        public bool HasProgramJump()
        {
            return program_jump != null;
        }

        public bool HasNextBGM()
        {
            return next_bgm != null;
        }
    }
}
