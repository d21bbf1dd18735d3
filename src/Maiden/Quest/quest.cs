/*
 * Picks a quest kind for a character and builds its enemy line-up. Quests.Quest walks a fixed
 * table of story steps in order. It returns a feather quest for the first step the character
 * qualifies for and wins a percentage roll on, and a normal quest otherwise. Quest then reads a
 * chapter number from that kind and draws three enemies, the first from the kind's own group
 * whenever the kind is not normal.
 */
using System;
using System.Collections.Generic;
using Maiden.Status.Master;

namespace Maiden.Quest {
    public class Quest
    {
        public string type { get; private set; }
		
		public Quest(string type) {
			this.type = type;
		}
		
		public bool IsFeatherQuest() {
			return type != "normal";
		}
		
		public int? Chapter() {
			// The first run of digits is taken, so "feather3" gives 3 and "normal" gives null.
			var match = System.Text.RegularExpressions.Regex.Match(this.type, "(\\d+)");
			if (match.Success) {
			    return Convert.ToInt32(match.Groups[1].Value);
			}
			return null;
		}

        public List<Enemy> GetEnemies()
        {
            Enemies.LoadDefault();
            var enemies = Enemies.current;
            var random = new Random();
            if (this.type != "normal")
            {
                return new List<Enemy>() {
                    enemies.GetRandomEnemyByGroup(this.type, random),
                    enemies.GetRandomEnemyByGroup("normal", random),
                    enemies.GetRandomEnemyByGroup("normal", random)
                };
            }
            else
            {
                return new List<Enemy>() {
                    enemies.GetRandomEnemyByGroup("normal", random),
                    enemies.GetRandomEnemyByGroup("normal", random),
                    enemies.GetRandomEnemyByGroup("normal", random)
                };
            }
        }
    }
	
	public class Quests
    {
        class StoryFrequency
        {
            public int dear_threshold { get; private set; }
            public int story_id { get; private set; }
            public int frequency { get; private set; }

            public StoryFrequency(int dear_threshold, int story_id, int frequency=100)
            {
                this.dear_threshold = dear_threshold;
                this.story_id = story_id;
                this.frequency = frequency;
            }

            public bool CanUseStory(Character character, Random random=null)
            {
                if (random == null)
                {
                    random = new Random();
                }
                // A step needs character.dear at or above the threshold, a story id beyond the
                // character's progress, and a roll of 0 to 99 below frequency, so frequency acts
                // as a percentage. The && chain stops before rolling when an earlier test fails.
                return (this.dear_threshold <= character.dear) &&
                    (this.story_id > character.story_progress) &&
                    (this.frequency > random.Next(100));
            }
        }

        static List<StoryFrequency> story_frequencies;

		public Quests() {
		}
		static Quests() {
            story_frequencies = new List<StoryFrequency>() {
                new StoryFrequency(2, 1),
                new StoryFrequency(10, 2),
                new StoryFrequency(15, 3),
                new StoryFrequency(25, 4),
                new StoryFrequency(35, 5, 20),
                new StoryFrequency(40, 5, 40),
                new StoryFrequency(45, 5, 80),
                new StoryFrequency(50, 5)
            };
		}
		public static Quest Quest(Status.Master.Character character)
        {
			var random = (character.status as Status.StatusWithRandom)?.random;
			// Find returns the first match. With dear 42 and story_progress 4, the rows for
			// stories 1 to 4 fail, then story 5 is tried at 20% and, failing that, at 40%, while
			// the 45 and 50 rows are out of reach. If the status is not a StatusWithRandom, random
			// is null and each check makes its own Random.
			var found = story_frequencies.Find(story_frequency => story_frequency.CanUseStory(character, random));
			var type = (found != null)? $"feather{found.story_id}": "normal";
			return new Quest(type);
        }
    }
}
