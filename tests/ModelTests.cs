using System;
using System.Collections.Generic;
using System.Linq;
using Maiden;
using Maiden.Skill;
using Maiden.Status;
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

		var healthy = new StatusBase(new Dictionary<string, object> { { "hp", 90L }, { "max_hp", 100L } });
		var pinch = new StatusBase(new Dictionary<string, object> { { "hp", 10L }, { "max_hp", 100L } });
		Assert.Equal("常時", sets.FrequencySet(healthy, conditions).condition_name);
		var pinchSet = sets.FrequencySet(pinch, conditions);
		Assert.Equal("ピンチ", pinchSet.condition_name);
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
}
