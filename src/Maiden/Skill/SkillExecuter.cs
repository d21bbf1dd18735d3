/*
 * Runs a skill through one SkillEffectExecuter per effect and relays their events outward. Run
 * hooks each effect executer just before starting it, counting effects that did or aborted and
 * effects that completed. When either count reaches the effect total, the matching all-effects
 * event is raised. Abort stops the effects unless all have done or aborted, and Dispose aborts,
 * then disposes each effect executer once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Skill
{
	public class SkillExecuter : IDisposable
	{
		bool disposed = false;

		public SkillExecuter(Skill skill, Status.BattleStatus status, object flag = null)
		{
			this.skill = skill;
			this.status = status;
			this.flag = flag;
			// Effect executers are created up front, in effect order, and all share the same
			// status and flag.
			this.executers = skill.effects.Select(effect => effect.GetExecuter(status, flag)).ToList();
		}

		/// <summary>
		/// Every event starts with an empty handler, so raising one never needs a null check.
		/// </summary>
		public event SkillRunEvent OnSkillRun     = executer => { };
		public event SkillAbortEvent OnSkillAbort = executer => { };

		public event AllSkillEffectsRunOrAbortEvent OnAllSkillEffectsRunOrAbort = executer => { };
		public event AllSkillEffectsCompletedEvent OnAllSkillEffectsCompleted   = executer => { };

		public event SkillEffectExecuter.SkillEffectRunEvent OnSkillEffectRun           = executer => { };
		public event SkillEffectExecuter.SkillEffectAbortEvent OnSkillEffectAbort       = executer => { };
		public event SkillEffectExecuter.SkillEffectDoEvent OnSkillEffectDo             = executer => { };
		public event SkillEffectExecuter.SkillEffectDoneEvent OnSkillEffectDone         = executer => { };
		public event SkillEffectExecuter.SkillEffectCompletedEvent OnSkillEffectCompleted = executer => { };

		public Skill skill { get; private set; }

		public object flag { get; private set; }

		private Status.BattleStatus status;

		private List<SkillEffectExecuter> executers;

		private int run_or_abort_effect_count = 0;
		private int completed_effect_count    = 0;

		public bool is_all_skill_effect_run
		{
			get { return _is_all_skill_effect_run; }
			set { _is_all_skill_effect_run = value; }
		}
		bool _is_all_skill_effect_run = false;

		private void SkillEffectDoOrAbort(SkillEffectExecuter executer)
		{
			// Do and Abort reports share this count: with 3 effects, the third report sets
			// is_all_skill_effect_run and fires OnAllSkillEffectsRunOrAbort.
			++this.run_or_abort_effect_count;
			if (this.run_or_abort_effect_count == this.executers.Count) {
				this.is_all_skill_effect_run = true;
				this.OnAllSkillEffectsRunOrAbort(this);
			}
		}

		private void SkillEffectCompleted(SkillEffectExecuter executer)
		{
			++this.completed_effect_count;
			if (this.completed_effect_count == this.executers.Count) {
				this.OnAllSkillEffectsCompleted(this);
			}
		}

		public void Run()
		{
			this.OnSkillRun(this);
			foreach (var executer in this.executers) {
				// Only the handlers attached to this executer's event at this moment are copied
				// in, so subscribe to SkillExecuter's effect events before calling Run. The relays
				// are added before the counters, so outside handlers see each effect before the
				// all-effects events fire.
				executer.OnSkillEffectRun += this.OnSkillEffectRun;
				executer.OnSkillEffectAbort += this.OnSkillEffectAbort;
				executer.OnSkillEffectAbort += SkillEffectDoOrAbort;
				executer.OnSkillEffectDo += this.OnSkillEffectDo;
				executer.OnSkillEffectDo += SkillEffectDoOrAbort;
				executer.OnSkillEffectDone += this.OnSkillEffectDone;
				executer.OnSkillEffectCompleted += this.OnSkillEffectCompleted;
				executer.OnSkillEffectCompleted += SkillEffectCompleted;
				executer.Run();
			}
		}

		public void Abort()
		{
			if (!this.is_all_skill_effect_run) {
				foreach (var executer in this.executers) {
					executer.Abort();
				}
				this.OnSkillAbort(this);
			}
		}

		public void Dispose()
		{
			if (this.disposed) {
				return;
			}

			Abort();

			foreach (var executer in this.executers) {
				executer.Dispose();
			}

			this.disposed = true;
			GC.SuppressFinalize(this);
		}

		public delegate void SkillRunEvent(SkillExecuter executer);
		public delegate void SkillAbortEvent(SkillExecuter executer);
		public delegate void AllSkillEffectsRunOrAbortEvent(SkillExecuter executer);
		public delegate void AllSkillEffectsCompletedEvent(SkillExecuter executer);
	}
}
