/*
 * Keeps ScriptEntryElementID values in order and raises OnAdd after each item added through its
 * own Add; Raw gives a list of their dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// ScriptEntryElementIDのリスト
    /// </summary>
    public class ScriptEntryElementIDHistory : List<ScriptEntryElementID>, Rawable
    {
        public delegate void AddEvent(ScriptEntryElementID item);
        AddEvent on_add = _ => {};

        public event AddEvent OnAdd { add { on_add += value; } remove { on_add -= value; } }

        /// <summary>
        /// This Add hides List.Add instead of overriding it, so items stored through a List or
        /// IList reference, AddRange or Insert raise no OnAdd.
        /// </summary>
        public new void Add(ScriptEntryElementID item)
        {
            base.Add(item);
            on_add(item);
        }

        public object Raw()
        {
            return this.Select(data => data.Raw()).ToList();
        }
    }
}
