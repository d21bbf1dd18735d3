/*
 * One record of a user action on a script entry, holding the entry it concerns, the action and the
 * status at that moment; Raw turns it into a dictionary.
 */
using System.Collections.Generic;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// 履歴の1要素
    /// </summary>
    public class UserScriptActionLogEntry : HistoryEntryBase
    {
        public UserScriptActionLogEntry(string entry_id, UserScriptAction action, StatusSnapshot status_snapshot)
            : base(status_snapshot)
        {
            this.entry_id = entry_id;
            this.action = action;
        }

        public UserScriptActionLogEntry(object entry_element_id, UserScriptAction action, StatusSnapshot status_snapshot)
            : base(status_snapshot)
        {
            // A string is taken as an entry id alone, leaving element_id null. Any other non-null
            // value must convert through ScriptEntryElementID.Wrap, which throws
            // InvalidOperationException otherwise. Null leaves both ids null.
            if (entry_element_id is string)
            {
                this.entry_id = (string)entry_element_id;
            }
            else if (entry_element_id != null)
            {
                ScriptEntryElementID entry_element = ScriptEntryElementID.Wrap(entry_element_id);
                this.entry_id = entry_element.entry_id;
                this.element_id = entry_element.element_id;
            }
            this.action = action;
        }

        public string entry_id { get; private set; }
        public int? element_id { get; private set; }
        public UserScriptAction action { get; private set; }

        public override object Raw()
        {
            Dictionary<string, object> rawable = new Dictionary<string, object>();
            rawable.Add("entry_id", entry_id);
            // The action and the snapshot go in as the objects themselves; no Raw call is made on
            // them here.
            rawable.Add("action", action);
            rawable.Add("status", status_snapshot);
            return rawable;
        }
    }
}
