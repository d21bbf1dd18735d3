/*
 * Runs one timed skill effect against a battle status and reports its progress through five
 * events: run, do, done, abort and completed. The outer class holds the effect, status and flag
 * and raises the events. Change applies once after a delay. Duration applies after a delay and
 * reverts after delay plus duration. Their timers are cold UniRx observables built in the
 * constructor and started only by Run. The single-value subclasses plug in caller delegates that
 * apply and revert the change, a shared aborted flag keeps a second Abort from reporting again,
 * and Dispose routes through Abort.
 */
namespace Maiden.Skill
{
    using Status;
    using System;
    using System.Runtime.CompilerServices;
    using UniRx;

    public abstract class SkillEffectExecuter : IDisposable
    {
        /// <summary>
        /// Guards Dispose so that the Abort inside it runs only on the first call.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Set by the first Abort that reports, so a later Abort or Dispose reports nothing more.
        /// </summary>
        private bool aborted;
        /// <summary>
        /// The battle status the effect acts on; the single-value subclasses pass it to their
        /// DoEffect and DoneEffect delegates.
        /// </summary>
        protected Status.BattleStatus status;
        /// <summary>
        /// Each event field starts as an empty delegate, so raising it needs no null check even
        /// when nothing has subscribed.
        /// </summary>
        private SkillEffectRunEvent runEvent = delegate {
        };
        private SkillEffectAbortEvent abortEvent = delegate {
        };
        private SkillEffectDoEvent doEvent = delegate {
        };
        private SkillEffectDoneEvent doneEvent = delegate {
        };
        private SkillEffectCompletedEvent completedEvent = delegate {
        };

        /// <summary>
        /// Only stores the inputs; no timer starts and no event is raised until Run.
        /// </summary>
        public SkillEffectExecuter(SkillEffect effect, Status.BattleStatus status, object flag = null)
        {
            this.effect = effect;
            this.status = status;
            this.flag = flag;
        }

        /// <summary>
        /// These protected raisers let the nested subclasses fire the private event fields; each
        /// handler receives this executer as its only argument.
        /// </summary>
        protected void CallSkillEffectDo()
        {
            this.doEvent(this);
        }

        protected void CallSkillEffectDone()
        {
            this.doneEvent(this);
        }

        protected void CallSkillEffectCompleted()
        {
            this.completedEvent(this);
        }

        /// <summary>
        /// Base Run only announces the start. The timed subclasses call it first and then subscribe
        /// their timers, so run handlers hear of the executer before any effect applies.
        /// </summary>
        public virtual void Run()
        {
            this.runEvent(this);
        }

        /// <summary>
        /// Base Abort raises the abort event with no checks. Change and Duration guard it on firing
        /// state and the aborted flag, and follow it with completed.
        /// </summary>
        public virtual void Abort()
        {
            this.abortEvent(this);
        }

        /// <summary>
        /// Disposing runs Abort first, so an effect that has not yet fired or been aborted still
        /// reports abort and completed; a second Dispose does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!this.disposed)
            {
                this.Abort();
                this.disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        public SkillEffect effect { get; private set; }

        public object flag { get; private set; }

        /// <summary>
        /// The single-value subclasses set this from their DoEffect delegate just before the do
        /// event, so do and completed handlers can read it; until then it keeps its default value.
        /// </summary>
        public Status.BattleStatus.BattleBehaviorResult result { get; protected set; }

        public event SkillEffectRunEvent OnSkillEffectRun
        {
            // Synchronized locks on this instance, so concurrent adds and removes can't lose a
            // handler while the delegate chain is rebuilt.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.runEvent = (SkillEffectRunEvent) Delegate.Combine(this.runEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.runEvent = (SkillEffectRunEvent) Delegate.Remove(this.runEvent, value);
            }
        }

        public event SkillEffectAbortEvent OnSkillEffectAbort
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.abortEvent = (SkillEffectAbortEvent) Delegate.Combine(this.abortEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.abortEvent = (SkillEffectAbortEvent) Delegate.Remove(this.abortEvent, value);
            }
        }

        public event SkillEffectDoEvent OnSkillEffectDo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.doEvent = (SkillEffectDoEvent) Delegate.Combine(this.doEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.doEvent = (SkillEffectDoEvent) Delegate.Remove(this.doEvent, value);
            }
        }

        public event SkillEffectDoneEvent OnSkillEffectDone
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.doneEvent = (SkillEffectDoneEvent) Delegate.Combine(this.doneEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.doneEvent = (SkillEffectDoneEvent) Delegate.Remove(this.doneEvent, value);
            }
        }

        public event SkillEffectCompletedEvent OnSkillEffectCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.completedEvent = (SkillEffectCompletedEvent) Delegate.Combine(this.completedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.completedEvent = (SkillEffectCompletedEvent) Delegate.Remove(this.completedEvent, value);
            }
        }

        /// <summary>
        /// A one-shot effect: after the delay it raises do and then completed back to back, and
        /// nothing reverts it.
        /// </summary>
        public abstract class Change : SkillEffectExecuter
        {
            private UniRx.IObservable<long> delay_timer;
            private IDisposable delay;

            public Change(SkillEffect effect, Status.BattleStatus status, decimal delay, object flag = null) : base(effect, status, flag)
            {
                // The delay in seconds becomes whole milliseconds plus one, with the fraction
                // truncated. For example, 0.5 gives 501 ms, 0 gives 1 ms, and 0.0015 gives 2 ms.
                // The timer is cold, so the countdown starts when Run subscribes, not here.
                this.delay_timer = UniRx.Observable.Timer(TimeSpan.FromMilliseconds((double) (((int) (delay * 1000M)) + 1)));
            }

            /// <summary>
            /// Once the effect has fired or been aborted, Abort does nothing and no abort event is
            /// raised. Before Run there is no delay subscription to cancel.
            /// </summary>
            public override void Abort()
            {
                if (!this.has_do_effect && !this.aborted)
                {
                    this.aborted = true;
                    // The subscription is null before Run, hence the check. Disposing it stops the
                    // pending timer, so OnDoEffect never runs.
                    if (this.delay != null) this.delay.Dispose();
                    base.Abort();
                    // An abort still ends with completed, so completed handlers hear the end
                    // whether the effect fired or was aborted.
                    base.CallSkillEffectCompleted();
                }
            }

            protected virtual void OnDoEffect()
            {
                base.CallSkillEffectDo();
                base.CallSkillEffectCompleted();
            }

            public override void Run()
            {
                // The run event goes out before the timer is subscribed, so run handlers precede
                // do.
                base.Run();
                this.delay = this.delay_timer.Subscribe<long>(delegate (long time) {
                    this.OnDoEffect();
                    // This flag is set only after OnDoEffect returns, so do and completed handlers
                    // still read it as false.
                    this.has_do_effect = true;
                });
            }

            public bool has_do_effect { get; private set; }
        }

        /// <summary>
        /// A Change whose action is a caller delegate applied to one stored value of type T.
        /// </summary>
        public class ChangeSingleValue<T> : Change
        {
            private T value;
            private DoEffectDelegate DoEffect;

            public ChangeSingleValue(SkillEffect effect, Status.BattleStatus status, decimal delay, T value, DoEffectDelegate DoEffect, object flag = null) : base(effect, status, delay, flag)
            {
                this.value = value;
                this.DoEffect = DoEffect;
            }

            protected override void OnDoEffect()
            {
                base.result = this.DoEffect(base.status, this.value, base.flag, base.effect);
                base.OnDoEffect();
            }

            /// <summary>
            /// Receives the status, the stored value, the flag and the effect; its return value
            /// becomes result.
            /// </summary>
            public delegate Status.BattleStatus.BattleBehaviorResult DoEffectDelegate(Status.BattleStatus status, T value, object flag, SkillEffect effect);
        }

        /// <summary>
        /// A timed effect with two stages: after the delay it applies (do), and after delay plus
        /// duration it reverts (done, then completed).
        /// </summary>
        public abstract class Duration : SkillEffectExecuter
        {
            private UniRx.IObservable<long> delay_timer;
            private IDisposable delay;
            private UniRx.IObservable<long> duration_timer;
            private IDisposable duration;

            public Duration(SkillEffect effect, Status.BattleStatus status, decimal delay, decimal duration, object flag = null) : base(effect, status, flag)
            {
                this.delay_timer = UniRx.Observable.Timer(TimeSpan.FromMilliseconds((double) (((int) (delay * 1000M)) + 1)));
                // The end timer counts from the same subscription as the delay timer, so its span
                // includes the delay. For example, a delay of 0.5 and a duration of 2 give 2501 ms
                // against 501 ms.
                this.duration_timer = UniRx.Observable.Timer(TimeSpan.FromMilliseconds((double) (((int) ((delay + duration) * 1000M)) + 1)));
            }

            public override void Abort()
            {
                // Abort acts only before the effect has applied. Once do has fired, the end timer
                // keeps running and the effect still reverts on schedule.
                if (!this.has_do_effect && !this.aborted)
                {
                    this.aborted = true;
                    if (this.delay != null) this.delay.Dispose();
                    base.Abort();
                    // Cancelling the end timer as well keeps done from reverting an effect that
                    // was never applied.
                    if (this.duration != null) this.duration.Dispose();
                    base.CallSkillEffectCompleted();
                }
            }

            /// <summary>
            /// The end timer is disposed before the base Dispose, so an effect that already fired
            /// is never undone afterwards. Before Run there is no end timer.
            /// </summary>
            public override void Dispose()
            {
                if (this.duration != null) this.duration.Dispose();
                base.Dispose();
            }

            protected virtual void OnDoEffect()
            {
                // Unlike Change, only do is raised here; completed waits for the done stage.
                base.CallSkillEffectDo();
            }

            protected virtual void OnDoneEffect()
            {
                base.CallSkillEffectDone();
                base.CallSkillEffectCompleted();
            }

            public override void Run()
            {
                base.Run();
                // Both timers are subscribed together here, so both spans are measured from Run.
                this.delay = this.delay_timer.Subscribe<long>(delegate (long time) {
                    this.OnDoEffect();
                    this.has_do_effect = true;
                });
                this.duration = this.duration_timer.Subscribe<long>(delegate (long duration_timer) {
                    this.OnDoneEffect();
                    this.has_done_effect = true;
                });
            }

            public bool has_do_effect { get; private set; }

            public bool has_done_effect { get; private set; }
        }

        /// <summary>
        /// A Duration whose apply and revert steps are caller delegates acting on one stored value
        /// of type T; only the apply step returns a result.
        /// </summary>
        public class DurationSingleValue<T> : Duration
        {
            private T value;
            private DoEffectDelegate DoEffect;
            private DoneEffectDelegate DoneEffect;

            public DurationSingleValue(SkillEffect effect, Status.BattleStatus status, decimal delay, decimal duration, T value, DoEffectDelegate DoEffect, DoneEffectDelegate DoneEffect, object flag = null) : base(effect, status, delay, duration, flag)
            {
                this.value = value;
                this.DoEffect = DoEffect;
                this.DoneEffect = DoneEffect;
            }

            protected override void OnDoEffect()
            {
                base.result = this.DoEffect(base.status, this.value, base.flag, base.effect);
                base.OnDoEffect();
            }

            protected override void OnDoneEffect()
            {
                // The revert delegate runs before done and completed, so their handlers see the
                // status after DoneEffect has changed it.
                this.DoneEffect(base.status, this.value, base.flag, base.effect);
                base.OnDoneEffect();
            }

            public delegate Status.BattleStatus.BattleBehaviorResult DoEffectDelegate(Status.BattleStatus status, T value, object flag, SkillEffect effect);

            public delegate void DoneEffectDelegate(Status.BattleStatus status, T value, object flag, SkillEffect effect);
        }

        /// <summary>
        /// Every event handler gets only the executer that raised it; the effect, flag and result
        /// are read from that executer.
        /// </summary>
        public delegate void SkillEffectAbortEvent(SkillEffectExecuter executer);

        public delegate void SkillEffectCompletedEvent(SkillEffectExecuter executer);

        public delegate void SkillEffectDoEvent(SkillEffectExecuter executer);

        public delegate void SkillEffectDoneEvent(SkillEffectExecuter executer);

        public delegate void SkillEffectRunEvent(SkillEffectExecuter executer);
    }
}
