/*
 * Keeps the state of a running script talk in a shared StatusWithRandom key-value store and raises
 * a C# event for each change. Each property writes a status key, and handlers registered in
 * SetOnChanges read the property back and raise the matching event; object values stay in backing
 * fields and only their hash code goes into the store. NextTalk resolves an id to an entry
 * element, builds a ScriptExecuter whose events drive those setters, stops the previous executer,
 * disposes its subscription and subscribes to the new one. User actions are logged with a status
 * snapshot before they move the talk on, and each talk session start is recorded in history.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UniRx;
using MoonSharp.Interpreter;

namespace Maiden
{
	namespace Status
	{
		namespace SpecificStatus
		{
			public class ScriptStatus : IDisposable
			{
				public delegate void SessionErrorEvent(Exception exception);
				/// <summary>
				/// Unlike the other delegates this one has no empty default, so it stays null until
				/// a handler subscribes; CallSessionError relies on that null to rethrow instead of
				/// swallowing the error.
				/// </summary>
				private SessionErrorEvent session_error_event;
				public delegate void EntryElementIDChangeEvent(Script.ScriptEntryElementID entry_element_id);
				public delegate void TalkSessionChangeEvent(int talk_session);
				public delegate void IsSkillTalkChangeEvent(bool is_skill_talk);
				public delegate void CharacterChangeEvent(string character);
				public delegate void CharactersChangeEvent(List<string> characters);
				public delegate void SurfaceChangeEvent(string surface_id);
				public delegate void ScriptChangeEvent(string script);
				public delegate void ChoicesChangeEvent(Script.ChoiceDataList choices);
				public delegate void NextIDChangeEvent(object next_id);
				public delegate void SkillTriggerIDChangeEvent(object next_id);
				public delegate void SessionNextEvent(TimeSpan timepoint);
				public delegate void SessionCompleteEvent();

				public delegate void EffectEvent(string effect);

				public enum EventType {
					ShowCharacterTurnEffect = 1,
					ShowEnemyTurnEffect = 2,
					HideCharacterTurnEffect = 3,
					HideEnemyTurnEffect = 4,
					ShowNormalBattleStartEffect = 5,
					HideNormalBattleStartEffect = 6,
					ShowNormalBattleEndEffect = 7,
					HideNormalBattleEndEffect = 8,
					ShowSpecialBattleStartEffect = 9,
					HideSpecialBattleStartEffect = 10,
					ShowSpecialBattleEndEffect = 11,
					HideSpecialBattleEndEffect = 12,
					HideEmptyChoices = 13,
					EndBattle = 14,
					EndStory = 15
				};
				public delegate void Event(EventType event_type);

				public enum SEPlayType {
					PlayOnce = 1,
					PlayContinuous = 2,
					Stop = 3,
				};
				public delegate void SEEvent(string se, SEPlayType play_type);

				public delegate void BGMChangeEvent(string bgm);
				public delegate void BackgroundChangeEvent(string background);

				/// <summary>
				/// Each delegate starts as an empty handler, so raising it needs no null check and
				/// still works after every outside handler has been removed.
				/// </summary>
				private EntryElementIDChangeEvent entry_element_id_change_event = delegate { };
				private TalkSessionChangeEvent talk_session_change_event = delegate { };
				private IsSkillTalkChangeEvent is_skill_talk_change_event = delegate { };
				private CharacterChangeEvent character_change_event = delegate { };
				private CharactersChangeEvent characters_change_event = delegate { };
				private SurfaceChangeEvent surface_change_event = delegate { };
				private ScriptChangeEvent script_change_event = delegate { };
				private ChoicesChangeEvent choices_change_event = delegate { };
				private NextIDChangeEvent next_id_change_event = delegate { };
				private SkillTriggerIDChangeEvent skill_trigger_id_change_event = delegate { };
				private SessionNextEvent session_next_event = delegate { };
				private SessionCompleteEvent session_complete_event = delegate { };

				private Event event_event = delegate { };

				private EffectEvent effect_event = delegate { };

				private SEEvent se_event = delegate { };

				private BGMChangeEvent bgm_change_event = delegate { };
				private BackgroundChangeEvent background_change_event = delegate { };

				public event EntryElementIDChangeEvent OnEntryElementIDChange {
					add { entry_element_id_change_event += value; }
					remove { entry_element_id_change_event -= value; }
				}
				public event TalkSessionChangeEvent OnTalkSessionChange {
					add { talk_session_change_event += value; }
					remove { talk_session_change_event -= value; }
				}
				public event IsSkillTalkChangeEvent OnIsSkillTalkChange {
					add { is_skill_talk_change_event += value; }
					remove { is_skill_talk_change_event -= value; }
				}
				public event CharacterChangeEvent OnCharacterChange{
					add { character_change_event += value; }
					remove { character_change_event -= value; }
				}
				public event CharactersChangeEvent OnCharactersChange {
					add { characters_change_event += value; }
					remove { characters_change_event -= value; }
				}
				public event SurfaceChangeEvent OnSurfaceChange {
					add { surface_change_event += value; }
					remove { surface_change_event -= value; }
				}
				public event ScriptChangeEvent OnScriptChange {
					add { script_change_event += value; }
					remove { script_change_event -= value; }
				}
				public event ChoicesChangeEvent OnChoicesChange {
					add { choices_change_event += value; }
					remove { choices_change_event -= value; }
				}
				public event NextIDChangeEvent OnNextIDChange {
					add { next_id_change_event += value; }
					remove { next_id_change_event -= value; }
				}
				public event SkillTriggerIDChangeEvent OnSkillTriggerIDChange {
					add { skill_trigger_id_change_event += value; }
					remove { skill_trigger_id_change_event -= value; }
				}
				public event SessionNextEvent OnSessionNext {
					add { session_next_event += value; }
					remove { session_next_event -= value; }
				}
				public event SessionErrorEvent OnSessionError {
					add { session_error_event += value; }
					remove { session_error_event -= value; }
				}
				public event SessionCompleteEvent OnSessionComplete {
					add { session_complete_event += value; }
					remove { session_complete_event -= value; }
				}
				public event Event OnEvent {
					add { event_event += value; }
					remove { event_event -= value; }
				}
				public event EffectEvent OnEffect {
					add { effect_event += value; }
					remove { effect_event -= value; }
				}
				public event SEEvent OnSE {
					add { se_event += value; }
					remove { se_event -= value; }
				}
				public event BGMChangeEvent OnBGMChange {
					add { bgm_change_event += value; }
					remove { bgm_change_event -= value; }
				}
				public event BackgroundChangeEvent OnBackgroundChange {
					add { background_change_event += value; }
					remove { background_change_event -= value; }
				}

				private bool disposed = false;

				/// <summary>
				/// Entry elements whose talk session has started, oldest first; History reads it
				/// backwards and HistoryAdd derives entry_element_id and talk_session from it.
				/// </summary>
				private readonly Script.ScriptEntryElementIDHistory history = new Script.ScriptEntryElementIDHistory();
				private readonly Script.UserScriptActionLog _user_action_log = new Script.UserScriptActionLog();

				private readonly List<string> _characters = new List<string>();

				/// <summary>
				/// The order matters: caller values are written first, then talk_session is forced
				/// to 0, so an initial_status entry for talk_session is overwritten. Only after
				/// that are change handlers registered, so these startup writes do not pass through
				/// them.
				/// </summary>
				public ScriptStatus(StatusWithRandom status, Script.ScriptEntries entries, FrequencySets frequency_sets = null, Dictionary<string, object> initial_status = null)
				{
					if (status == null) { throw new ArgumentNullException("status"); }
					if (entries == null) { throw new ArgumentNullException("entries"); }
					this.status = status;
					this.entries = entries;
					// A null frequency_sets becomes an empty set, so the property is never null.
					this.frequency_sets = frequency_sets ?? new FrequencySets(new List<FrequencySet>());
					if (initial_status != null) { SetInitialStatus(initial_status); }
					SetOwnInitialStatus();
					SetOnChanges();
					SetChangeOperations();
				}

				public Script.ScriptEntries entries { get; private set; }
				public FrequencySets frequency_sets { get; private set; }
				public Script.UserScriptActionLog user_action_log { get { return this._user_action_log; } }

				private StatusWithRandom status;
				private Script.ScriptEntryElementID _entry_element_id;
				//スクリプト参照関数読み込み用
				public Script.ScriptEntryElementID entry_element_id {
					get { return this._entry_element_id; }
					private set {
						this._entry_element_id = value;
						// The store holds only the hash code, with 0 for null, while the object
						// itself lives in the field; the change handler reads the field, not the
						// stored number.
						this.status["entry_element_id"] = (value != null ? value.GetHashCode() : 0);
					}
				}

				public int talk_session {
					get { return this.status.value<int>("talk_session"); }
					private set { this.status["talk_session"] = value; }
				}
				public bool is_skill_talk {
					get { return this.status.value<bool>("is_skill_talk"); }
					private set { this.status["is_skill_talk"] = value; }
				}
				public string character {
					get { return this.status.value<string>("character"); }
					private set { this.status["character"] = value; }
				}
				/// <summary>
				/// The list is kept outside the status store, so it has no key of its own; its
				/// event is raised by the second handler on the "character" key.
				/// </summary>
				public List<string> characters { get { return this._characters; } }
				public string surface {
					get { return this.status.value<string>("surface"); }
					private set { this.status["surface"] = value; }
				}
				public string script {
					get { return this.status.value<string>("script"); }
					private set { this.status["script"] = value; }
				}
				
				//アクセスは総てexecuterが行う為、返す値はその代用
				private Script.ChoiceDataList _choices;
				public Script.ChoiceDataList choices {
					get { return this._choices; }
					private set {
						this._choices = value;
						this.status["choices"] = (value != null ? value.GetHashCode() : 0);
					}
				}
				
				private object _next_id;
				public object next_id {
					get { return this._next_id; }
					private set { 
						this._next_id = value;
						this.status["next_id"] = (value != null ? value.GetHashCode() : 0);
					}
				}
				private object _next_program_jump_id;
				public object next_program_jump_id {
					get { return this._next_program_jump_id; }
					private set {
						this._next_program_jump_id = value;
						// This id has no change handler and no public event; ProgramJump reads it.
						this.status["next_program_jump_id"] = (value != null ? value.GetHashCode() : 0);
					}
				}
				
				//アクセスは総てexecuterが行う為、返す値はその代用
				private object _skill_trigger_id;
				public object skill_trigger_id {
					get { return this._skill_trigger_id; }
					private set {
						this._skill_trigger_id = value;
						this.status["skill_trigger_id"] = (value != null ? value.GetHashCode() : 0);
					}
				}
				public string bgm {
					get { return this.status.value<string>("BGM"); }
					private set { this.status["BGM"] = value; }
				}
				public string background {
					get { return this.status.value<string>("背景"); }
					private set { this.status["背景"] = value; }
				}

				Script.ScriptExecuter _executer;
				IDisposable _session;

				Script.ScriptExecuter executer { 
					get { return _executer; }
					set {
						// PreventExecute is called on the executer being replaced, so a previous
						// talk cannot keep writing state once a new one is installed.
						if (_executer != null) { _executer.PreventExecute(); }
						_executer = value;
					} 
				}
				IDisposable session { 
					get { return _session; }
					set {
					// Assigning a new session, or null, disposes the previous subscription first,
					// so at most one executer subscription is held.
					if (_session != null) { _session.Dispose(); }
					_session = value;
					} 
				}

				void SetInitialStatus(Dictionary<string, object> initial_status)
				{
					foreach (var pair in initial_status) { status[pair.Key] = pair.Value; }
				}
				void SetOwnInitialStatus()
				{
					talk_session = 0;
				}
				void SetOnChanges()
				{
					status.SetOnChange(
						"entry_element_id",
						(value) => { entry_element_id_change_event(entry_element_id); }
					);
					status.SetOnChange(
						"talk_session",
						(value) => { talk_session_change_event(talk_session); }
					);
					status.SetOnChange(
						"is_skill_talk",
						(value) => { is_skill_talk_change_event(is_skill_talk); }
					);
					status.SetOnChange(
						"character",
						(value) => { character_change_event(character); }
					);
					// A second handler on the same key: any write to character also raises the
					// list event, which is the only way that event is raised.
					status.SetOnChange(
						"character",
						(value) => { characters_change_event(characters); }
					);
					status.SetOnChange(
						"surface",
						(value) => { surface_change_event(surface); }
					);
					status.SetOnChange(
						"script",
						(value) => { script_change_event(script); }
					);
					status.SetOnChange(
						"choices",
						(value) => { choices_change_event(choices); }
					);
					status.SetOnChange(
						"next_id",
						(value) => { next_id_change_event(next_id); }
					);
					status.SetOnChange(
						"skill_trigger_id",
						(value) => { skill_trigger_id_change_event(skill_trigger_id); }
					);
					status.SetOnChange(
						"BGM",
						(value) => { bgm_change_event(bgm); }
					);
					status.SetOnChange(
						"背景",
						(value) => { background_change_event(background); }
					);
				}
				void SetChangeOperations()
				{
					// HistoryAdd is hooked to history's OnAdd, linking history additions to
					// entry_element_id and talk_session.
					history.OnAdd += new Script.ScriptEntryElementIDHistory.AddEvent(HistoryAdd);
				}

				//コールバック
				void CallSessionNext(TimeSpan timepoint)
				{
					session_next_event(timepoint);
				}
				void CallSessionError(Exception exception)
				{
					// With no error subscriber the exception is rethrown to the caller, which then
					// propagates out of the catch blocks in NextTalk.
					if (session_error_event == null) { throw exception; }
					session_error_event(exception);
				}
				void CallSessionComplete()
				{
					session_complete_event();
				}
				public void CallEvent(EventType event_type)
				{
					event_event(event_type);
				}
				public void CallEffect(string effect)
				{
					effect_event(effect);
				}
				public void CallSE(string se, SEPlayType play_type = SEPlayType.PlayOnce)
				{
					se_event(se, play_type);
				}

				//Actionはstatusに指定した関数に渡す。nextID指定したい場合はuser_action_logに追加すること。
				public void ChoiceSelect(int index)
				{
					// A valid choice is logged with its target id and then followed; the log entry
					// and snapshot are taken before NextTalk, so they show the state at the moment
					// of selection.
					if (choices != null && index < choices.Count) {
						var next_id = choices[index].next_id;
						user_action_log.Add(new Script.UserScriptActionLogEntry(next_id, Script.UserScriptAction.Choice, status.Snapshot()));
						NextTalk(next_id);
					}
					else {
						// Without choices or with an index at or past the count, the action is
						// still logged, with a null id, and the talk does not move.
						user_action_log.Add(new Script.UserScriptActionLogEntry(null, Script.UserScriptAction.Choice, status.Snapshot()));
					}
				}
				public void ChoiceDescriptionSelect(int index)
				{
					// Same pattern as ChoiceSelect, but a choice whose description_id is null is
					// treated like an invalid index.
					if (choices != null && index < choices.Count && choices[index].description_id != null) {
						var next_id = choices[index].description_id;
						user_action_log.Add(new Script.UserScriptActionLogEntry(next_id, Script.UserScriptAction.ChoiceDescription, status.Snapshot()));
						NextTalk(next_id);
					}
					else {
						user_action_log.Add(new Script.UserScriptActionLogEntry(null, Script.UserScriptAction.ChoiceDescription, status.Snapshot()));
					}
				}
				public void TalkTapped()
				{
					// The tap is logged even when next_id is null, and only a non-null id advances
					// the talk.
					user_action_log.Add(new Script.UserScriptActionLogEntry(next_id, Script.UserScriptAction.TalkTap, status.Snapshot()));
					if (next_id != null) {
						NextTalk(next_id);
					}
				}
				public void SkillTriggerTapped()
				{
					user_action_log.Add(new Script.UserScriptActionLogEntry(skill_trigger_id, Script.UserScriptAction.SkillTriggerTap, status.Snapshot()));
					if (skill_trigger_id != null) {
						NextTalk(skill_trigger_id);
					}
				}
				/// <summary>
				/// Unlike the user actions above, a program jump writes no log entry.
				/// </summary>
				public void ProgramJump()
				{
					if (next_program_jump_id != null) {
						NextTalk(next_program_jump_id);
					}
				}

				//単一のIDを参照するので、対象が存在しなかった場合はError
				public void NextTalk(object id)
				{
					// A string is taken as an entry id and a random element is picked in the
					// string overload; anything else must wrap into a ScriptEntryElementID.
					if (id is string) {
						NextTalk((string)id);
					}
					//存在しない場合はError
					else {
						Script.ScriptEntryElementID entry_element_id = null;
						try {
							entry_element_id = Script.ScriptEntryElementID.Wrap(id);
						}
						catch (Exception) {
							// If CallSessionError returns, entry_element_id stays null and the
							// check below skips the talk.
							CallSessionError(new InvalidOperationException("id[" + id + "] must be ScriptEntryID, ScriptEntryElementID or ScriptEntryElementID like Dictionary"));
						}
						if (entry_element_id != null) { NextTalk(entry_element_id); }
					}
				}
				public void NextTalk(string entry_id)
				{
					try {
						// The element is picked from the entry using the current status; a missing
						// entry or any failure here is reported through CallSessionError rather
						// than thrown.
						int element_id = entries[entry_id].GetRandomElementID(status);
						NextTalk(new Script.ScriptEntryElementID(entry_id, element_id));
					}
					catch (Exception e) {
						CallSessionError(e);
					}
				}
				public void NextTalk(Script.ScriptEntryElementID entry_element_id)
				{
					try {
						var entry = entries[entry_element_id.entry_id];
						var element = entry[entry_element_id.element_id];

						// The executer shares the same status store, so script-side reads and
						// writes see the values this class sets.
						var new_executer = new Script.ScriptExecuter(entry_element_id.entry_id, entry, element, status);
						new_executer.OnTalkSession += new Script.ScriptExecuter.TalkSessionEvent(is_skill_talk => {
							// History is updated when the executer starts its talk session, not
							// when NextTalk is called, so a failed or prevented talk leaves
							// history unchanged.
							history.Add(entry_element_id);
							this.is_skill_talk = is_skill_talk;
							// Text, choices and both jump ids are cleared for the new session;
							// skill_trigger_id is left as it was.
							script = null;
							choices = null;
							next_id = null;
							next_program_jump_id = null;
						});
						new_executer.OnCharacterChange += new Script.ScriptExecuter.CharacterChangeEvent((character, add_delete) =>
						{
							// add_delete set to true shows the character and false removes it. In
							// both cases the current character is set to this name. Duplicates are
							// never added to the list, and removing an absent name does nothing.
							// The list changes first, so the list event sees the new list.
							if (add_delete) {
								if (!characters.Contains(character)) { characters.Add(character); }
								this.character = character;
							}
							else {
								if (characters.Contains(character)) { characters.Remove(character); }
								this.character = character;
							}
						});
						new_executer.OnSurfaceChange += new Script.ScriptExecuter.SurfaceChangeEvent(surface_id => {
							surface = surface_id;
						});
						new_executer.OnScriptChange += new Script.ScriptExecuter.ScriptChangeEvent(script => {
							this.script = script;
						});
						// Choices, next_id and next_program_jump_id always arrive together, so a
						// tap, a choice or a program jump reads ids from the same update.
						new_executer.OnChoicesChange += new Script.ScriptExecuter.ChoicesChangeEvent((choices, next_id, next_program_jump_id) => {
							this.choices = choices;
							this.next_id = next_id;
							this.next_program_jump_id = next_program_jump_id;
						});
						new_executer.OnSkillTriggerChange += new Script.ScriptExecuter.SkillTriggerChangeEvent(next_id => {
							skill_trigger_id = next_id;
						});
						// A jump requested by the script re-enters NextTalk, which replaces the
						// calling executer with a new one.
						new_executer.OnNextTalk += NextTalk;
						new_executer.OnBGMChange += new Script.ScriptExecuter.BGMChangeEvent((bgm_id) => {
							bgm = bgm_id;
						});

						// The executer is swapped before the session, so the old executer is
						// prevented before its subscription is disposed and the new one
						// subscribed.
						executer = new_executer;
						// The executer's next, error and complete notifications are forwarded to
						// OnSessionNext, OnSessionError and OnSessionComplete.
						session = new_executer.Subscribe(CallSessionNext, CallSessionError, CallSessionComplete);
					}
					catch (Exception e) {
						// Errors from a missing entry or element, or from building and subscribing
						// the executer, are routed to the error event; any state already changed
						// is not rolled back.
						CallSessionError(e);
					}
				}

				public Script.ScriptEntryElementID History(int index)
				{
					// Index 0 is the most recent entry and larger indexes go further back: with 3
					// entries, index 0 reads history[2] and index 2 reads history[0].
					return history[history.Count - index - 1];
				}
				void HistoryAdd(Script.ScriptEntryElementID entry_element_id)
				{
					this.entry_element_id = entry_element_id;
					// talk_session equals the number of recorded sessions: 0 at start, 1 after the
					// first talk session begins, and so on.
					this.talk_session = history.Count;
				}

				public void Dispose()
				{
					// A second call does nothing.
					if (disposed) { return; }

					// Setting the session to null disposes the current subscription.
					session = null;//session中なら強制終了される。

					disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}
	}
}
