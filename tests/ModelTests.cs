/*
 * Exercises the battle model's rules through the game's own loaders and types. Some tests boot the
 * game with Game.StartAtHome, drive it with Game.Click and Game.WaitFor, and read live state from
 * Game.Battle. Others build model objects straight from dictionaries, JSON text or lists without
 * any scene. Time-dependent behaviour, such as delayed or timed skill effects, is checked by
 * advancing the simulated clock with Engine.RunSeconds between assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maiden;
using Maiden.Script;
using Maiden.Skill;
using Maiden.Status;
using Maiden.Status.SpecificStatus;
using UnityEngine;
using Xunit;

/// <summary>The rules that the battle rests on, through the game's own loaders and model.</summary>
public class ModelTests
{
	[Fact]
	public void TheLuaNormalAttackCommandLowersTheTargetEnemysHp()
	{
		Game.StartAtHome();
		Game.Click("QuestButton");
		Game.WaitFor("Scene_Battle");
		var battle = Game.Battle;
		var target = battle.enemies[battle.character.target];
		var before = target.hp;
		// The command is retried until the target's HP moves, at most ten times. Each try is
		// followed by one simulated second so its effect can play out, and a try that leaves HP
		// unchanged just repeats.
		for (var i = 0; i < 10 && target.hp == before; i++)
		{
			battle.executer.Exec("func[\"通常攻撃\"]()");
			Engine.RunSeconds(1);
		}
		Assert.True(target.hp < before);
	}

	[Fact]
	public void TheFirstActiveConditionPicksTheSkillFrequencySet()
	{
		Game.StartAtHome();
		var conditions = Maiden.Status.BattleStatus.BattleStatusConditions.LoadDefault();
		var sets = new FrequencySets(DataHandler.GetToObject("character_skill_frequency_sets1.json"));
		var skills = CharacterSkills.LoadDefault();

		// The numbers are longs, the type that JSON numbers arrive as. Only the hp ratio differs:
		// 90 of 100 is expected to fall through to the always-on set, while 10 of 100 should meet
		// the pinch condition first.
		var healthy = new StatusBase(new Dictionary<string, object> { { "hp", 90L }, { "max_hp", 100L } });
		var pinch = new StatusBase(new Dictionary<string, object> { { "hp", 10L }, { "max_hp", 100L } });
		Assert.Equal("常時", sets.FrequencySet(healthy, conditions).condition_name);
		var pinchSet = sets.FrequencySet(pinch, conditions);
		Assert.Equal("ピンチ", pinchSet.condition_name);
		// A fixed seed makes the weighted pick repeatable. The chosen skill must carry a positive
		// weight in that set and must exist in the skill table.
		var chosen = pinchSet.ChooseRandom(new System.Random(1));
		Assert.True(pinchSet[chosen] > 0);
		Assert.NotNull(skills[chosen]);
	}

	[Fact]
	public void AddingFrequencySetsCopiesASetThatOnlyOneSideNames()
	{
		var x = new FrequencySets(new List<FrequencySet> { new FrequencySet("A", new Dictionary<string, int> { { "攻撃", 2 } }) });
		var y = new FrequencySets(new List<FrequencySet> {
			new FrequencySet("A", new Dictionary<string, int> { { "攻撃", 1 }, { "会話", 1 } }),
			new FrequencySet("B", new Dictionary<string, int> { { "スキル", 3 } }) });
		// Sets with the same name add their weights, and entries or sets named on one side only
		// are copied in. Here A gets 2+1=3 for 攻撃 and 1 for 会話, and B, present only in y, keeps 3
		// whichever operand comes first.
		var sum = x + y;
		Assert.Equal(new[] { "A", "B" }, sum.condition_names);
		Assert.Equal(3, sum["A"]["攻撃"]);
		Assert.Equal(1, sum["A"]["会話"]);
		Assert.Equal(3, sum["B"]["スキル"]);
		Assert.Equal(3, (y + x)["B"]["スキル"]);
	}

	[Fact]
	public void EveryShippedSkillEffectDescribesItselfInJapanese()
	{
		Game.StartAtHome();
		var effects = new Skills[] { CharacterSkills.LoadDefault(), CharacterNormalAttackSkills.LoadDefault(), EnemyNormalAttackSkills.LoadDefault() }
			.SelectMany(skills => skills.SortedSkillIDs.SelectMany(id => skills[id].effects)).ToList();
		Assert.Contains(effects, effect => effect is SkillEffect.Attack);
		Assert.All(effects, effect => Assert.False(string.IsNullOrEmpty(effect.ToString())));
	}

	[Fact]
	public void AllEnemyEffectsChangeEveryEnemyAndADurationIsUndone()
	{
		Game.StartAtHome();
		Game.Click("QuestButton");
		Game.WaitFor("Scene_Battle");
		var battle = Game.Battle;
		var enemies = battle.enemies.Values.ToList();
		var avoid = enemies.Select(enemy => enemy.avoid).ToList();
		var accuracy = enemies.Select(enemy => enemy.accuracy).ToList();
		// Builds one effect aimed at all enemies with a constant value and no delay. The duration
		// operation also needs a duration field, set here to 1, after which the change is undone.
		Func<string, string, long, SkillEffectExecuter> run = (operation, key, value) =>
		{
			var effect = new Dictionary<string, object> { { "target", "all_enemies" }, { "operation", operation }, { "reference", "constant" }, { "key", key }, { "value", value }, { "delay", 0L } };
			if (operation == "duration") effect["duration"] = 1L;
			var executer = SkillEffect.Build(effect).GetExecuter(battle);
			executer.Run();
			return executer;
		};
		var set = run("set", "防御力", 7);
		var change = run("change", "回避力", -3);
		run("duration", "命中力", 5);
		// Half a second lets the zero-delay effects apply but stays inside the one-second
		// duration. So accuracy is still raised at the next checks, and after one more second it
		// must be back to the values recorded before.
		Engine.RunSeconds(0.5f);
		Assert.True(set.result.succeed && change.result.succeed);
		Assert.All(enemies, enemy => Assert.Equal(7, enemy.defence));
		Assert.Equal(avoid.Select(value => value - 3), enemies.Select(enemy => enemy.avoid));
		Assert.Equal(accuracy.Select(value => value + 5), enemies.Select(enemy => enemy.accuracy));
		Engine.RunSeconds(1);
		Assert.Equal(accuracy, enemies.Select(enemy => enemy.accuracy));
	}

	[Fact]
	public void AnEffectAbortedOrDisposedBeforeItFiresReportsItsAbortOnce()
	{
		foreach (var operation in new[] { "change", "duration" })
		{
			// A one-second delay keeps the effect from firing before Abort or Dispose, so no
			// battle is needed and GetExecuter gets null.
			var config = new Dictionary<string, object> { { "target", "character" }, { "operation", operation }, { "reference", "constant" }, { "key", "hp" }, { "value", 1L }, { "delay", 1L } };
			if (operation == "duration") config["duration"] = 1L;
			var effect = SkillEffect.Build(config);
			var aborts = 0;
			var executer = effect.GetExecuter(null);
			executer.OnSkillEffectAbort += _ => aborts++;
			// Abort followed by Dispose must report only one abort, and Dispose on its own must
			// also report one, bringing the count to two for each operation.
			executer.Abort();
			executer.Dispose();
			Assert.Equal(1, aborts);
			executer = effect.GetExecuter(null);
			executer.OnSkillEffectAbort += _ => aborts++;
			executer.Dispose();
			Assert.Equal(2, aborts);
		}
	}

	[Fact]
	public void AScriptsCharacterAndMusicReachTheirListeners()
	{
		// One entry with one element whose frequency condition is always true. Its before-script
		// sets a character and a BGM, so NextTalk on that entry must pass both to the listeners.
		var entries = new ScriptEntries(MiniJSON.Json.Deserialize(@"{""開始"": {""is_skill"": false, ""elements"": [{
			""frequency"": [{""condition"": ""return (true)"", ""value"": ""return (1)""}], ""scripts"": {},
			""before"": ""talk.set_character('lumi', true)\ntalk.set_bgm('3_story')""}]}}"));
		var script = new ScriptStatus(new StatusWithRandom(), entries);
		List<string> characters = null;
		string bgm = null;
		script.OnCharactersChange += list => characters = list.ToList();
		script.OnBGMChange += id => bgm = id;
		script.NextTalk("開始");
		Assert.Equal(new[] { "lumi" }, characters);
		Assert.Equal("3_story", bgm);
	}

	[Fact]
	public void AChoiceKeepsItsElementTargetThroughItsRawForm()
	{
		var choices = new ChoiceDataList { new ChoiceData("はい", new ScriptEntryElementID("答え", 1)) };
		// The raw form stores next_id as a nested dictionary. A JSON round trip through Serialize
		// and Deserialize must bring it back as a ScriptEntryElementID with the same entry and
		// element.
		var raw = (Dictionary<string, object>)((List<object>)choices.Raw())[0];
		Assert.IsType<Dictionary<string, object>>(raw["next_id"]);
		var loaded = new ChoiceDataList(MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(choices.Raw())));
		var target = Assert.IsType<ScriptEntryElementID>(loaded[0].next_id);
		Assert.Equal("答え", target.entry_id);
		Assert.Equal(1, target.element_id);
	}

	[Fact]
	public void AStatusReportsEachChangeOnceAndStillAfterItsListenersAreCleared()
	{
		var store = new StatusBase();
		var enemy = new StatusHandler(store, new Dictionary<string, object>(), "敵1");
		var enemyChanges = 0;
		var storeChanges = 0;
		enemy.OnChange += (key, value) => enemyChanges++;
		store.OnChange += (key, value) => storeChanges++;
		enemy["hp"] = 1;
		enemy["hp"] = 2;
		enemy["hp"] = 3;
		// Three writes are expected to reach the enemy's listener twice. After the enemy's
		// listeners are cleared, the store's listener must still see later writes, four of the
		// five in all.
		Assert.Equal(2, enemyChanges);
		enemy.RemoveAllOnChanges();
		enemy["hp"] = 4;
		store.RemoveAllOnChanges();
		enemy["hp"] = 5;
		Assert.Equal(4, storeChanges);
	}

	[Fact]
	public void AQueryValueKeepsItsReservedCharacters()
	{
		// Each reserved character is percent-encoded (& as %26, = as %3D, + as %2B, # as %23) and
		// a space becomes %20 rather than +, so the value survives a round trip intact.
		Assert.Equal("q=a%26b%3Dc%2B1%23&n=x%20y", DataHandler.ObjectToQuery(new Dictionary<string, object> { { "q", "a&b=c+1#" }, { "n", "x y" } }));
	}

	[Fact]
	public void ADecimalNumberShowsItsDot()
	{
		Game.Start();
		var numbers = new GameObject("Numbers").AddComponent<NumbersRenderer>();
		numbers.IsDecimal = true;
		numbers.DecimalDigitNumber = 1;
		numbers.FontColor = "yellow";
		// With one decimal digit, 2.5 is expected to become three child sprites: 2, then the
		// sprite numbered 12 for the dot, then 5. One frame lets the renderer build them.
		numbers.Number = 2.5;
		Engine.RunFrame();
		Assert.Equal(new[] { "numbers_yellow_2", "numbers_yellow_12", "numbers_yellow_5" },
			numbers.transform.Cast<Transform>().Select(child => child.GetComponent<SpriteRenderer>().sprite.name));
	}
}
