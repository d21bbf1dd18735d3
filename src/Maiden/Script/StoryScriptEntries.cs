/*
 * Wraps one story chapter's script entries with its chapter number and title; each constructor
 * hands its entries, in one of three shapes, to ScriptEntries and sets the two read-only
 * properties.
 */
using System.Collections.Generic;

namespace Maiden.Script
{
	public class StoryScriptEntries : ScriptEntries
	{
		public StoryScriptEntries(int id, string title, Dictionary<string, ScriptEntry> entries) : base(entries)
		{
			this.id = id;
			this.title = title;
		}

		public StoryScriptEntries(int id, string title, Dictionary<string, object> entries) : base(entries)
		{
			this.id = id;
			this.title = title;
		}

		public StoryScriptEntries(int id, string title, object entries) : base(entries)
		{
			this.id = id;
			this.title = title;
		}

		public int id { get; private set; }
		public string title { get; private set; }
	}
}
