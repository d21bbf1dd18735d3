/*
 * Pairs an entry id with an element index so that one value can point inside a script entry. It
 * converts between that object and a dictionary with "entry_id" and "element_id" keys. Wrap is the
 * method other code uses to accept either form.
 */
using System;
using System.Collections.Generic;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// ScriptEntryのIDと、要素のインデックスを一つの値にまとめて扱う型
    /// Rawはentry_idとelement_idを持つ辞書を返す
    /// </summary>
    public class ScriptEntryElementID : Rawable
    {
        public ScriptEntryElementID(string entry_id, int element_id)
        {
            this.entry_id = entry_id;
            this.element_id = element_id;
        }

        /// <summary>
        /// element_id is unboxed as long and then narrowed to int, so the dictionary must hold a
        /// boxed long, as a JSON parse of a whole number gives; a boxed int fails the unboxing.
        /// </summary>
        public ScriptEntryElementID(Dictionary<string, object> entry_element_id)
            : this((string)entry_element_id["entry_id"], (int)(long)entry_element_id["element_id"])
        {
        }

        public ScriptEntryElementID(object entry_element_id)
            : this((Dictionary<string, object>)entry_element_id)
        {
        }

        public string entry_id { get; private set; }
        public int element_id { get; private set; }

        /// <summary>
        /// 素の値を返す
        /// </summary>
        public object Raw()
        {
            Dictionary<string, object> rawable = new Dictionary<string, object>();
            rawable.Add("entry_id", entry_id);
            rawable.Add("element_id", element_id);
            return rawable;
        }

        /// <summary>
        /// An existing instance is returned as it is. Anything else, null or a string included,
        /// goes through the dictionary constructor, and any failure is rethrown as
        /// InvalidOperationException naming the value.
        /// </summary>
        public static ScriptEntryElementID Wrap(object id)
        {
            if (id is ScriptEntryElementID) return (ScriptEntryElementID)id;
            try
            {
                return new ScriptEntryElementID(id);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("id [" + id + "] cannot convert to ScriptEntryElementID", ex);
            }
        }
    }
}
