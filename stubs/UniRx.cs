// Stand-in for UniRx (only what src/ calls), handing the operators on to System.Reactive.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// The library's own observable type. It extends System's, so System observers and
    /// System.ObservableExtensions.Subscribe work on it unchanged.
    /// </summary>
    public interface IObservable<T> : System.IObservable<T>
    {
    }

    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    /// <summary>
    /// Operators, each handed on to System.Reactive. Timers run on the engine's main-thread
    /// scheduler, read when the sequence is subscribed, so they fire inside the frame loop.
    /// </summary>
    public static class Observable
    {
        class Wrapper<T> : IObservable<T>
        {
            readonly System.IObservable<T> source;

            public Wrapper(System.IObservable<T> source)
            {
                this.source = source;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                return source.Subscribe(observer);
            }
        }

        static IObservable<T> Wrap<T>(System.IObservable<T> source)
        {
            return new Wrapper<T>(source);
        }

        public static IObservable<T> Return<T>(T value)
        {
            return Wrap(Rx.Return(value));
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Wrap(Rx.Defer(() => Rx.Timer(dueTime, UnityEngine.Engine.MainThreadScheduler)));
        }

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return Wrap(Rx.ToObservable(source));
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Wrap(Rx.Do(source, onNext));
        }

        public static IObservable<T> TakeLast<T>(this IObservable<T> source, int count)
        {
            return Wrap(Rx.TakeLast(source, count));
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Wrap(Rx.SelectMany(source, x => (System.IObservable<TR>)selector(x)));
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Wrap(Rx.Defer(() => Rx.Delay(source, dueTime, UnityEngine.Engine.MainThreadScheduler)));
        }
    }
}
