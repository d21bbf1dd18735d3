/*
 * Keeps an ordered list of history entries that raises OnAdd after each item added through Add,
 * and turns the whole list into plain data through each entry's Raw. Each entry holds a status
 * snapshot taken when the entry is built.
 */
using Maiden.Status;
using Maiden.Script;
using System.Collections.Generic;
using System.Linq;

namespace Maiden
{
    public class HistoryBase<T>: List<T>, Rawable where T: HistoryEntryBase
    {
        public delegate void AddEvent(T item);

        public event AddEvent OnAdd;

        public HistoryBase() : base()
        {
            // Starting with an empty handler lets Add raise the event without a null check.
            OnAdd = delegate { };
        }

        public HistoryBase(IEnumerable<T> elements) : base(elements)
        {
            OnAdd = delegate { };
        }

        /// <summary>
        /// This hides List.Add rather than overriding it, so the event fires only when the call
        /// goes through a HistoryBase&lt;T&gt; reference; AddRange, Insert, or a call through
        /// List&lt;T&gt; add without raising it.
        /// </summary>
        new public void Add(T item)
        {
            base.Add(item);
            this.OnAdd(item);
        }

        public object Raw()
        {
            return this.Select(entry => entry.Raw()).ToList();
        }
    }

    public class HistoryEntryBase: Rawable
    {
        public Maiden.Status.StatusSnapshot status_snapshot { get; private set; }

        public HistoryEntryBase(Maiden.Status.StatusSnapshot status_snapshot)
        {
            this.status_snapshot = status_snapshot;
        }

        public HistoryEntryBase(Maiden.Status.StatusBase status) : this(status.Snapshot())
        {
        }

        public virtual object Raw()
        {
            return new Dictionary<string, object>()
            {
                { "status", this.status_snapshot }
            };
        }
    }
}
