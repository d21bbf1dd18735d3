/*
 * Plays each screen as a player would: clicks on named objects, then advancing frames or seconds
 * through Engine, then checks scene names, shown text, saved character data and Engine.Errors.
 * Saved values are read again after setting Character.current to null, so the assertion sees what
 * was stored, not the object cached in memory. Battles go through Game.PlayBattle with answer
 * buttons. Some tests rewrite an enemy's or the character's stats mid-battle to force a quick win
 * or loss, or to make hits land.
 */
using System.IO;
using System.Linq;
using Maiden;
using Maiden.Status.Master;
using UnityEngine;
using Xunit;

/// <summary>Each screen's job, played by clicks through the example's scene wiring.</summary>
public class ScreenTests
{
	[Fact]
	public void HomePageShowsTheRoomNameAndALineAndTheTutorialOnce()
	{
		Game.Start();
		Game.Click("StartButton");
		// Two frames give the clicked scene change time to complete before its texts are read.
		Engine.RunFrames(2);
		Assert.Equal("Scene_MyPage", Game.Scene);
		var name = Character.LoadDefault().user_name;
		Assert.Equal(name + "の部屋", Game.Text("RoomText"));
		// The balloon line must be non-empty and must not contain one fixed name string.
		Assert.DoesNotContain("奈良阪", Game.Text("BalloonText"));
		Assert.NotEqual("", Game.Text("BalloonText"));
		Assert.True(Game.Shown("Tutorial(Clone)"));
		Assert.Equal(0, Character.LoadDefault().story_progress);

		// A round trip through the cheat screen and back must not show the tutorial a second time,
		// and story progress stays at zero.
		Game.Click("CheatButton");
		Engine.RunFrames(2);
		Game.Click("onClickBackmenu");
		Engine.RunFrames(2);
		Assert.Equal("Scene_MyPage", Game.Scene);
		Assert.False(Game.Shown("Tutorial(Clone)"));
		// Any error logged during the run fails the test, even if every visible check passed.
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheSavedNameNamesTheRoomAndTheClearEmptiesTheLabel()
	{
		Game.StartAtHome();
		// The label mirrors the typed name at once. Only SaveNameButton stores it, so the room
		// title shows it after returning home, while ClearNameButton empties the label but leaves
		// the stored name in place.
		Host.Type("UserNameInput", "ミカ");
		Assert.Equal("ミカ", Game.Text("UserNameLabel"));
		Game.Click("SaveNameButton");
		Game.Click("CheatButton");
		Engine.RunFrames(2);
		Game.Click("onClickBackmenu");
		Engine.RunFrames(2);
		Assert.Equal("ミカの部屋", Game.Text("RoomText"));
		Game.Click("ClearNameButton");
		Assert.Equal("", Game.Text("UserNameLabel"));
		Character.current = null;
		Assert.Equal("ミカ", Character.LoadDefault().user_name);
	}

	[Fact]
	public void QuestGoesThroughLoadingToTheBattle()
	{
		Game.StartAtHome();
		Game.Click("QuestButton");
		// Immediately after the click the game is on the loading scene, not yet in battle.
		Assert.Equal("Scene_Load", Game.Scene);
		Game.WaitFor("Scene_Battle");
		Engine.RunFrames(2);
		// Enemies are ordered by their id keys so the expected type names line up with enemies 1,
		// 2 and 3.
		Assert.Equal(new[] { "高攻撃型", "標準", "標準" }, Game.Battle.enemies.OrderBy(e => e.Key).Select(e => e.Value.name));
		Assert.True(Game.Shown("1"));
		Assert.Contains(GameManager.thisInstance.soundManager.BGM.clip.name, new[] { "17_normalbatle1", "18_normalbatle2", "19_normalbatle3" });
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABattlePlayedByClicksIsWonAndTheResultGivesItsDearExperience()
	{
		Game.StartAtHome();
		var before = Character.LoadDefault().dear_exp;
		Game.Click("QuestButton");
		Game.WaitFor("Scene_Battle");
		Engine.RunFrames(2);
		// The clicked enemy stays the target from turn to turn; it is given the HP and the low avoid to be hit on both attacks.
		Game.Click("2");
		var target = Game.Battle.enemies["2"];
		target["max_hp"] = 1000;
		target.hp = 1000;
		target["回避力"] = 1;
		// The other two enemies' HP is recorded so the test can prove that only the clicked target
		// was damaged.
		var others = new[] { "1", "3" }.Select(id => Game.Battle.enemies[id].hp).ToList();
		var hits = new System.Collections.Generic.List<NumbersRenderer>();
		// One answer is played per turn until turn 3. Damage numbers are collected once, from the
		// first turn whose frame shows DamageEffect clones, and later turns skip the check.
		while (Game.Battle.turn < 3)
		{
			Game.PlayBattle(new[] { "Answer1" }, 1);
			if (hits.Count > 0) continue;
			hits = Engine.Objects.Where(o => o.name == "DamageEffect(Clone)").Select(o => o.GetComponent<NumbersRenderer>()).ToList();
			if (hits.Count == 0) continue;
			// The first hit's number shows each digit of the damage dealt.
			Assert.Equal(1000 - target.hp, hits.Sum(number => number.Number));
			// Each hit's enabled digit sprites must spell its number: 60 must show
			// numbers_yellow_6 then numbers_yellow_0.
			Assert.All(hits, number => Assert.Equal(number.Number.ToString().Select(digit => "numbers_yellow_" + digit),
				number.transform.Cast<Transform>().Select(child => child.GetComponent<SpriteRenderer>()).Where(r => r.enabled).Select(r => r.sprite.name)));
		}
		Assert.NotEmpty(hits);
		Assert.True(target.hp < 1000);
		Assert.Equal(others, new[] { "1", "3" }.Select(id => Game.Battle.enemies[id].hp));
		// With HP at 1 the next landed hit ends the battle. The answer list covers the turns until
		// then.
		target.hp = 1;
		Game.PlayBattle(new[] { "Answer1", "Answer2", "Answer1", "Answer3", "Answer2" });
		Game.WaitFor("Scene_Result");
		// Six seconds let the result screen finish counting before its texts are read.
		Engine.RunSeconds(6);
		var basePoint = int.Parse(Game.Text("GetPoint"));
		var bonus = decimal.Parse(Game.Text("GetBonus").TrimStart('x'));
		var sum = int.Parse(Game.Text("SumPoint"));
		Assert.InRange(basePoint, 100, 114);
		// The sum is the base times the bonus, rounded by Convert.ToInt32, which rounds halves to
		// even. For example, 105 times 1.5 is 157.5, which gives 158.
		Assert.Equal(System.Convert.ToInt32(basePoint * bonus), sum);
		Character.current = null;
		// The earned sum must be added to the dear experience that was saved before the battle.
		Assert.Equal(before + sum, Character.LoadDefault().dear_exp);
		Game.Click("GoHomeButton");
		Engine.RunFrames(2);
		Assert.Equal("Scene_MyPage", Game.Scene);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALostBattleShowsTheLoseWindowWhichGoesHome()
	{
		Game.StartAtHome();
		Game.Click("QuestButton");
		Game.WaitFor("Scene_Battle");
		Engine.RunFrames(2);
		Game.Battle.character.hp = 1;
		Engine.HoldKey(KeyCode.R);
		Engine.RunFrame();
		// A tap during the ending line does not stop the battle's end.
		Game.Click("TalkStatusButton");
		Engine.RunSeconds(1);
		Game.Click("TalkStatusButton");
		Game.PlayBattle(new[] { "Answer1" }, 40);
		Assert.True(Game.Shown("LoseWindow(Clone)"));
		Game.Click("GoHomeButton");
		Engine.RunFrames(2);
		Assert.Equal("Scene_MyPage", Game.Scene);
	}

	[Fact]
	public void TwoWonBattlesCarryTheCommandAndSkillStatisticsOver()
	{
		Game.StartAtHome();
		string savedCommands = null, savedSkills = null, firstCommands = null, firstSkills = null;
		for (var battle = 0; battle < 2; battle++)
		{
			Game.Click("QuestButton");
			Game.WaitFor("Scene_Battle");
			// In the second battle, the loaded arguments and the current command frequency sets
			// must equal exactly what the first battle saved.
			if (battle == 1)
			{
				firstCommands = savedCommands;
				firstSkills = savedSkills;
				var loaded = (LoadingManager.BattleStatusArguments)GameManager.thisInstance.loadingObject;
				Assert.Equal(savedSkills, MiniJSON.Json.Serialize(((System.Collections.Generic.List<object>)loaded.character_skill_frequency_sets_list)[0]));
				Assert.Equal(savedCommands, MiniJSON.Json.Serialize(Maiden.Script.ScriptEntryFrequencySets.current.Raw()));
			}
			Game.PlayBattle(new[] { "Answer1", "Answer2", "Answer1" });
			Game.WaitFor("Scene_Result");
			// The saved files are read as soon as the result scene appears, before going home.
			savedCommands = DataHandler.Get("script_entry_frequency_sets.json", "persistentDataPath");
			savedSkills = DataHandler.Get("character_used_skill_frequency_sets", "persistentDataPath");
			Engine.RunSeconds(6);
			Game.Click("GoHomeButton");
			Engine.RunFrames(2);
		}
		// Counts only grow, so the totals after the second battle must exceed those saved after
		// the first.
		Assert.True(Total(savedCommands) > Total(firstCommands));
		Assert.True(Total(savedSkills) > Total(firstSkills));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Adds every weight in every condition's set. For example, A with 2 and 1 and B with 3 gives
	/// 6.
	/// </summary>
	static int Total(string saved)
	{
		var sets = new FrequencySets(MiniJSON.Json.Deserialize(saved));
		return sets.condition_names.Sum(name => sets[name].Values.Sum());
	}

	[Fact]
	public void TheCheatScreenLoadsPresetsAndStartsABattleWithThem()
	{
		Game.StartAtHome();
		Game.Click("CheatButton");
		Engine.RunFrames(2);
		// Chooses character preset 2, enemy preset 1 and skill pattern 2 before checking that the
		// preset's max_hp is shown.
		Game.Click("onClickCharcterStatusButton2");
		Game.Click("onClickEnemyStatusButton1");
		Game.Click("onClickSkillPattern2");
		var preset = (System.Collections.Generic.Dictionary<string, object>)DataHandler.GetToObject("character_battle_status2.json");
		Assert.Contains(preset["max_hp"].ToString(), Game.Text("StatusView"));
		for (var i = 0; i < 3; i++) Game.Click("DearPlusButton");
		// Keeps only the digits of the label, so text such as "Dear 15" gives 15.
		var dear = int.Parse(new string(Game.Text("DearPointText").Where(char.IsDigit).ToArray()));
		Game.Click("onClickGoButtle");
		Game.WaitFor("Scene_Load");
		Engine.RunFrames(3);
		// Loading may first pass through a short story, which is played through if it appears.
		if (Game.Scene == "Scene_ShortStory") Game.PlayStory();
		Game.WaitFor("Scene_Battle");
		Engine.RunFrames(2);
		Assert.Equal(System.Convert.ToInt32(preset["max_hp"]), Game.Battle.character.max_hp);
		Assert.Equal(dear, Game.Battle.character.dear);
		var enemies = ((System.Collections.Generic.List<object>)DataHandler.GetToObject("enemy_battle_status1.json"))
			.Select(e => System.Convert.ToInt32(((System.Collections.Generic.Dictionary<string, object>)e)["max_hp"])).ToList();
		// Each enemy's max_hp must come from the enemy preset file that was chosen.
		Assert.All(Game.Battle.enemies.Values, enemy => Assert.Contains(enemy.max_hp, enemies));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheSpecialBattlePlaysStoryOneAndKeepsItsBackground()
	{
		Game.StartAtHome();
		Game.Click("CheatButton");
		Engine.RunFrames(2);
		Game.Click("onClickGoSpecialButtle");
		Game.WaitFor("Scene_ShortStory");
		Engine.RunFrames(2);
		Assert.NotEqual("", Game.Text("TalkText"));
		Game.Click("TalkWindow");
		Engine.RunSeconds(1);
		Game.Click("Choice2");
		Engine.RunSeconds(1);
		// Choosing the second option must lead to this one fixed line.
		Assert.Equal("ちょっとだけ。でも、あなたがいるから平気。", Game.Text("TalkText"));
		Game.PlayStory();
		Game.WaitFor("Scene_Battle");
		// The background last shown in the story must be the one the battle scene displays.
		var arguments = (HasStoryNumberArguments)GameManager.thisInstance.loadingObject;
		Assert.NotNull(arguments.lastBackground);
		Assert.Equal(arguments.lastBackground, GameObject.Find("Background").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Game.PlayBattle(new[] { "Answer1" });
		Game.WaitFor("Scene_Result");
		Character.current = null;
		Assert.Equal(1, Character.LoadDefault().story_progress);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheCollectionListsOnlyOpenedStoriesAndReplaysOne()
	{
		Game.StartAtHome();
		// Progress 1 opens stories 0 and 1 but not 2.
		Character.LoadDefault().story_progress = 1;
		Character.SaveDefault();
		Game.Click("ShortStoryButton");
		Engine.RunFrames(2);
		Assert.True(Game.Shown("Story0"));
		Assert.True(Game.Shown("Story1"));
		Assert.False(Game.Shown("Story2"));
		Game.Click("Story1");
		Game.WaitFor("Scene_ShortStory");
		Game.PlayStory();
		// Replaying from the collection returns to the collection rather than going on to a
		// battle.
		Game.WaitFor("Scene_ShortStoryCollection");
		Game.Click("BackButton");
		Engine.RunFrames(2);
		Assert.Equal("Scene_MyPage", Game.Scene);
		Assert.Empty(Engine.Errors);
	}
}
