/*
 * Models one selectable choice in a talk: a label, the target to go to when it is picked, an
 * optional description target and a mark flag, plus a list type that holds several choices. Both
 * types can be built from the plain dictionaries and lists of parsed data and turned back into
 * that shape with Raw, so a list read in and written out keeps its structure. Nested dictionaries
 * become ScriptEntryElementID objects on the way in and become dictionaries again on the way out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Maiden.Status;

namespace Maiden.Script
{
    /// <summary>
    /// 選択肢のデータ
    /// </summary>
    public class ChoiceData : Rawable
    {
        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="label"></param>
        /// <param name="next_id"></param>
        /// <param name="description_id"></param>
        /// <param name="mark"></param>
        public ChoiceData(string label, object next_id, object description_id = null, bool mark = false)
        {
            if (label == null) throw new ArgumentNullException("label");
            if (next_id == null) throw new ArgumentNullException("next_id");
            // A target is either a plain entry id string or a ScriptEntryElementID; any other
            // type, a raw dictionary included, is refused here, which is why the dictionary
            // constructor wraps dictionaries before calling this one.
            if (!(next_id is string) && !(next_id is ScriptEntryElementID))
            {
                throw new System.ArgumentException("next_id must be ScriptEntryID or ScriptEntryElementID");
            }
            // The description target may be null, but otherwise it follows the same two-type rule
            // as next_id.
            if (description_id != null && !(description_id is string) && !(description_id is ScriptEntryElementID))
            {
                throw new System.ArgumentException("description_id must be ScriptEntryID or ScriptEntryElementID");
            }
            this.label = label;
            this.next_id = next_id;
            this.description_id = description_id;
            this.mark = mark;
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="choice"></param>
        public ChoiceData(Dictionary<string, object> choice)
            :this(
                (string)choice["label"],
                (choice["next_id"] is Dictionary<string, object>) ? ScriptEntryElementID.Wrap(choice["next_id"]) : choice["next_id"],
                !choice.ContainsKey("description_id") ? null : (choice["description_id"] is Dictionary<string, object>) ? ScriptEntryElementID.Wrap(choice["description_id"]) : choice["description_id"],
                choice.ContainsKey("mark") && (bool)(choice["mark"])
            )
        {
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="choice"></param>
        public ChoiceData(object choice) : this((Dictionary<string, object>)choice)
        {
        }

        public string label { get; private set; }
        public object next_id { get; private set; }
        public object description_id { get; private set; }
        public bool mark { get; private set; }

        /// <summary>
        /// 素の値を返す
        /// </summary>
        /// <returns></returns>
        public object Raw()
        {
            Dictionary<string, object> rawable = new Dictionary<string, object>();
            rawable.Add("label", label);
            // Element ids become a dictionary with "entry_id" and "element_id", so the output can
            // be fed back into the dictionary constructor; string ids pass through unchanged.
            rawable.Add("next_id", (next_id is Rawable) ? ((Rawable)next_id).Raw() : next_id);
            rawable.Add("description_id", description_id != null && (description_id is Rawable) ? ((Rawable)description_id).Raw() : description_id);
            rawable.Add("mark", mark);
            return rawable;
        }

        public override string ToString()
        {
            return string.Format("＞ {0} ＞ {1} (説明文ID:{2})",
                label,
                next_id,
                description_id,
                mark
            );
        }
    }

    /// <summary>
    /// ChoiceDataのリスト
    /// </summary>
    public class ChoiceDataList : List<ChoiceData>, Rawable
    {
        public ChoiceDataList()
        {
        }

        public ChoiceDataList(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Each item must be a dictionary with at least "label" and "next_id" keys; a missing key
        /// or a wrong type throws while the list is built, so no partial list is returned.
        /// </summary>
        public ChoiceDataList(List<object> choices)
            : base(choices.Select(choice => new ChoiceData(choice)).ToList())
        {
        }

        public ChoiceDataList(object choices)
            : this((List<object>)choices)
        {
        }

        public object Raw()
        {
            // Yields a List<object> of dictionaries, the same shape the List<object> constructor
            // reads.
            return this.Select(data => data.Raw()).ToList();
        }

        public override string ToString()
        {
            // Gives one line per choice, each prefixed with "- " and ending in a newline; an empty
            // list gives an empty string.
            return string.Join(string.Empty, this.Select(elem => "- " + elem.ToString() + "\n").ToArray());
        }
    }
}
