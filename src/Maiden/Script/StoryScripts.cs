/*
 * Loads story chapters 0 through max_chapter into a list that is cached in the static current
 * property. A chapter whose file fails to load stays in the list as null, so each position equals
 * its chapter number. OpenedStories hides chapters beyond the player's progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Script
{
	public class StoryScripts : List<StoryScriptEntries>
	{
		public StoryScripts(IEnumerable<StoryScriptEntries> story_script_entries_set) : base(story_script_entries_set)
		{
		}

		private static int _max_chapter = 6;

		public static StoryScripts LoadDefault(string titles_path, string path, bool reload = false)
		{
			// Rebuilds only on the first call, when reload is set, or when the chapter path
			// pattern differs from the cached one.
			if (current == null || reload || current_path != path) {
				List<string> titles;
				try {
					titles = ((List<object>)DataHandler.GetToObject(titles_path)).Select(title => (string)title).ToList();
				} catch (Exception) {
					titles = new List<string>();
				}

				var story_script_entries_set = Enumerable.Range(0, max_chapter + 1).Select(chapter => {
					try {
						return new StoryScriptEntries(chapter, titles.Count <= chapter ? null : titles[chapter], DataHandler.GetToObject(string.Format(path, chapter)));
					} catch (Exception) {
						return null;
					}
				});
				current = new StoryScripts(story_script_entries_set);
				current_path = path;
			}
			return current;
		}

		public static StoryScripts LoadDefault(bool reload = false)
		{
			return LoadDefault("stories/story_titles.json", "stories/{0}.json", reload);
		}

		public static StoryScripts current { get; set; }

		public static string current_path { get; private set; }

		public static int max_chapter
		{
			get { return _max_chapter; }
			set { _max_chapter = value; }
		}

		public StoryScripts OpenedStories(Status.StatusBase status)
		{
			int story_progress = status.value<int>("ミニストーリー進行度");
			// With progress 2, chapters 0 to 2 are kept and 3 onward become null, so positions
			// still match chapter numbers.
			return new StoryScripts(this.Select(story => story == null || story.id > story_progress ? null : story));
		}
	}
}
