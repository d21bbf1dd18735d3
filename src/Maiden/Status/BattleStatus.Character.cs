/*
 * Models the player-side combatant in a battle. Every stat lives under a string key in the base
 * status store, and the properties here are typed views over those keys. The constructor links
 * keys to events, records initial_ copies of the stats, fills hp and sp to their maxima and
 * derives sentiment from dear. It then attaches handlers that clamp hp, sp and sentiment on their
 * change events and set knocked_out. Attacks scale the effective stats (base values raised by
 * sentiment or stored buff ratios) and pass them to the opponent's Attacked, which rolls through
 * BattleCalculation and subtracts the damage.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Maiden.Status.Master;
using Maiden.Status.SpecificStatus;

namespace Maiden.Status
{

	public partial class BattleStatus
	{

		///
		/// <summary>
		/// キャラクター
		/// </summary>
		///
		public class Character : Status.Master.Character, StatusWithSkill, Combatant, ValueChangableChildStatus
		{
			///
			/// <summary>
			/// hpが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void HPChangeEvent(int value);

			///
			/// <summary>
			/// 最大hpが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void MaxHPChangeEvent(int value);

			///
			/// <summary>
			/// エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void AttackPointChangeEvent(int value);

			///
			/// <summary>
			/// 最大エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void MaxAttackPointChangeEvent(int value);

			///
			/// <summary>
			/// エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void SkillPointChangeEvent(int value);

			///
			/// <summary>
			/// 最大エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void MaxSkillPointChangeEvent(int value);

			///
			/// <summary>
			/// 気分が変更された際に発生するイベント
			/// </summary>
			///
			public delegate void SentimentChangeEvent(int value);

			///
			/// <summary>
			/// 戦闘不能かどうかが変更された際に発生するイベント
			/// </summary>
			///
			public new delegate void KnockedOutChangeEvent(bool value);

			///
			/// <summary>
			/// hpが変更された際に発生するイベント
			/// </summary>
			///
			public new event HPChangeEvent OnHPChange =
				new HPChangeEvent((int a) => {});

			///
			/// <summary>
			/// 最大hpが変更された際に発生するイベント
			/// </summary>
			///
			public new event MaxHPChangeEvent OnMaxHPChange =
				new MaxHPChangeEvent((int a) => {});

			///
			/// <summary>
			/// エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new event AttackPointChangeEvent OnAttackPointChange =
				new AttackPointChangeEvent((int a) => {});

			///
			/// <summary>
			/// 最大エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new event MaxAttackPointChangeEvent OnMaxAttackPointChange =
				new MaxAttackPointChangeEvent((int a) => {});

			///
			/// <summary>
			/// エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new event SkillPointChangeEvent OnSkillPointChange =
				new SkillPointChangeEvent((int a) => {});

			///
			/// <summary>
			/// 最大エネルギーが変更された際に発生するイベント
			/// </summary>
			///
			public new event MaxSkillPointChangeEvent OnMaxSkillPointChange =
				new MaxSkillPointChangeEvent((int a) => {});

			///
			/// <summary>
			/// 気分が変更された際に発生するイベント
			/// </summary>
			///
			public event SentimentChangeEvent OnSentimentChange =
				new SentimentChangeEvent((int a) => {});

			///
			/// <summary>
			/// 戦闘不能かどうかが変更された際に発生するイベント
			/// </summary>
			///
			public new event KnockedOutChangeEvent OnKnockedOutChange =
				new KnockedOutChangeEvent((bool a) => {});

			///
			/// <summary>
			/// 一度に上がる気分の量
			/// </summary>
			///
			public const int SentimentUpUnit = 5;

			///
			/// <summary>
			/// 一度に下がる気分の量
			/// </summary>
			///
			public const int SentimentDownUnit = 1;

			/// <summary>
			/// Upper bound for sentiment: SentimentChange pulls any higher value back to 50, and
			/// the lower bound is 0.
			/// </summary>
			const int MaxSentiment = 50;

			/// <summary>
			/// Set by Dispose(bool), so a second call returns early instead of disposing the skill
			/// statuses again.
			/// </summary>
			bool disposed;
			/// <summary>
			/// Stat names that Buff and Debuff pick from at random; each name plus the suffix バフ
			/// forms the key they adjust, such as 攻撃力バフ.
			/// </summary>
			List<string> buff_targets = new List<string> {"攻撃力", "防御力", "回復力", "回避力", "命中力", "会心力"};

			///
			/// <summary>
			/// バトルステータス
			/// </summary>
			///
			protected new BattleStatus status {
				get {
					// The base keeps the status as its own type; this cast gives access to enemies
					// and random, which SetTarget, Buff, Debuff and Attacked rely on.
					return (BattleStatus)base.status;
				}
			}

			///
			/// <summary>
			/// 通常攻撃ステータス
			/// </summary>
			///
			public CharacterNormalAttackSkillStatus normal_attack_skill { get; private set; }

			///
			/// <summary>
			/// その他スキルステータス
			/// </summary>
			///
			public CharacterSkillStatus skill { get; private set; }

			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public Character(
				BattleStatus status,
				CharacterNormalAttackSkillStatus normal_attack_skills,
				CharacterSkillStatus skills,
				Dictionary<string, object> initial_status=null
			) : base(status, initial_status) {
				// Checked because SetTarget, Buff, Debuff and Attacked all dereference status.
				if(status == null) throw new ArgumentNullException("status");
				this.normal_attack_skill = normal_attack_skills;
				this.skill = skills;
				// Order matters. The key-to-event links come first, and the initial_ snapshot is
				// taken from the supplied stats before hp and sp are overwritten. The clamping
				// handlers are attached last, so the fills in SetInitials do not pass through
				// them.
				SetOnChanges();
				SaveInitials();
				SetInitials();
				SetChangeOperations();
			}

			void SetOnChanges() {
				// Each lambda ignores the value it receives and raises the event with the
				// property's current value, so subscribers see the int or bool read back from the
				// store.
				SetOnChange("hp", value => OnHPChange(hp));
				SetOnChange("max_hp", value => OnMaxHPChange(max_hp));
				SetOnChange("sp", value => OnSkillPointChange(sp));
				SetOnChange("max_sp", value => OnMaxSkillPointChange(max_sp));
				SetOnChange("気分", value => OnSentimentChange(sentiment));
				SetOnChange("戦闘不能", value => OnKnockedOutChange(knocked_out));
			}

			void SaveInitials() {
				// Copies of the starting stats kept under initial_ keys, alongside the live values
				// that later key writes may change.
				this["initial_max_hp"] = max_hp;
				this["initial_max_sp"] = max_sp;
				this["initial_攻撃力"] = attack;
				this["initial_防御力"] = defence;
				this["initial_回復力"] = recovery;
				this["initial_回避力"] = avoid;
				this["initial_命中力"] = accuracy;
				this["initial_会心力"] = critical;
				this["initial_攻撃回数"] = attack_repeat;
			}

			void SetInitials() {
				hp = max_hp;
				sp = max_sp;
				// The nested conditions map dear to a starting sentiment: below 5 gives 0, 5 to 19
				// gives 5, 20 to 59 gives 10, and 60 or more gives 15. For example, dear 30 yields
				// 10, which effective_sentiment ranks as tier 2.
				sentiment = dear < 60 ? dear < 20 ? dear < 5 ? 0 : 5 : 10 : 15;
			}

			void SetChangeOperations() {
				// Max changes reuse the same handlers, so lowering max_hp or max_sp also pulls the
				// current value down to the new cap.
				OnHPChange += HPChange;
				OnMaxHPChange += HPChange;
				OnSkillPointChange += SkillPointChange;
				OnMaxSkillPointChange += SkillPointChange;
				OnSentimentChange += SentimentChange;
			}

			///
			/// <summary>
			/// hp
			/// </summary>
			///
			public int hp {
				get {
					return this["hp"];
				}
				set {
					this["hp"] = value;
				}
			}
			///
			/// <summary>
			/// スキルポイント
			/// </summary>
			///
			public int sp {
				get {
					return this["sp"];
				}
				set {
					this["sp"] = value;
				}
			}
			///
			/// <summary>
			/// 気分
			/// </summary>
			///
			public int sentiment {
				get {
					return this["気分"];
				}
				set {
					this["気分"] = value;
				}
			}
			///
			/// <summary>
			/// 有効な気分（5段階）
			/// </summary>
			///
			public int effective_sentiment {
				get {
					// Five tiers from sentiment: below 5 is 0, 5 to 9 is 1, 10 to 19 is 2, 20 to
					// 34 is 3, and 35 and above is 4. With the cap of 50, the top tier spans 35 to
					// 50.
					return sentiment < 35 ? sentiment < 20 ? sentiment < 10 ? sentiment < 5 ? 0 : 1 : 2 : 3 : 4;
				}
			}
			///
			/// <summary>
			/// 気分による攻撃力のバフ
			/// </summary>
			///
			public decimal attack_buff {
				get {
					// Tier 4 adds 100% attack, tier 3 adds 50%, tier 2 adds 20%, tier 1 adds 10%
					// and tier 0 adds nothing. Sentiment 12 is tier 2, so attack 100 becomes an
					// effective 120.
					return effective_sentiment == 4 ? 1 : effective_sentiment == 3 ? 0.5m : effective_sentiment == 2 ? 0.2m : effective_sentiment == 1 ? 0.1m : 0;
				}
			}
			///
			/// <summary>
			/// 防御力補正
			/// </summary>
			///
			public decimal defence_buff {
				get {
					// Stored as a decimal ratio under its バフ key; effective_defence multiplies
					// defence by one plus this value.
					return this.value<decimal>("防御力バフ");
				}
				set {
					this.value("防御力バフ", value);
				}
			}
			///
			/// <summary>
			/// 回復力補正
			/// </summary>
			///
			public decimal recovery_buff {
				get {
					return this.value<decimal>("回復力バフ");
				}
				set {
					this.value("回復力バフ", value);
				}
			}
			///
			/// <summary>
			/// 回避力補正
			/// </summary>
			///
			public decimal avoid_buff {
				get {
					return this.value<decimal>("回避力バフ");
				}
				set {
					this.value("回避力バフ", value);
				}
			}
			///
			/// <summary>
			/// 命中力補正
			/// </summary>
			///
			public decimal accuracy_buff {
				get {
					return this.value<decimal>("命中力バフ");
				}
				set {
					this.value("命中力バフ", value);
				}
			}
			///
			/// <summary>
			/// 会心力補正
			/// </summary>
			///
			public decimal critical_buff {
				get {
					return this.value<decimal>("会心力バフ");
				}
				set {
					this.value("会心力バフ", value);
				}
			}
			///
			/// <summary>
			/// 有効な攻撃力
			/// </summary>
			///
			public int effective_attack {
				get {
					// The int cast truncates the product, so attack 55 at tier 1 (0.1) gives 60.5,
					// then 60.
					return (int)((decimal)attack * (1m + attack_buff));
				}
			}
			///
			/// <summary>
			/// 有効な防御力
			/// </summary>
			///
			public int effective_defence {
				get {
					// Same truncating formula with the stored ratio: a ratio of -0.2 turns defence
					// 50 into 40, and a ratio of -1 or below gives 0 or less.
					return (int)((decimal)defence * (1m + defence_buff));
				}
			}
			///
			/// <summary>
			/// 有効な回復力
			/// </summary>
			///
			public int effective_recovery {
				get {
					return (int)((decimal)recovery * (1m + recovery_buff));
				}
			}
			///
			/// <summary>
			/// 有効な回避力
			/// </summary>
			///
			public int effective_avoid {
				get {
					return (int)((decimal)avoid * (1m + avoid_buff));
				}
			}
			///
			/// <summary>
			/// 有効な命中力
			/// </summary>
			///
			public int effective_accuracy {
				get {
					return (int)((decimal)accuracy * (1m + accuracy_buff));
				}
			}
			///
			/// <summary>
			/// 有効な会心力
			/// </summary>
			///
			public int effective_critical {
				get {
					return (int)((decimal)critical * (1m + critical_buff));
				}
			}
			///
			/// <summary>
			/// 狙っている敵のid
			/// </summary>
			///
			public string target {
				get {
					// Holds the enemy id as a string, matching the keys of BattleStatus.enemies.
					return this.value<string>("target");
				}
				set {
					this.value("target", value);
				}
			}
			///
			/// <summary>
			/// 戦闘不能かどうか
			/// </summary>
			///
			public bool knocked_out {
				get {
					// HPChange sets this from hp <= 0 after every hp or max_hp change, so a direct
					// assignment is replaced at the next hp change.
					return this.value<bool>("戦闘不能");
				}
				set {
					this.value("戦闘不能", value);
				}
			}
			///
			/// <summary>
			/// 最後の相手への攻撃の有効なダメージ（命中して、ダメージも与えているかどうか）
			/// </summary>
			///
			public int last_attack_to_effective_damage {
				get {
					// Holds the effective damage of the most recent AttackTo, summed over all
					// targets when the target was a group.
					return (int)this["last_attack_to_effective_damage"];
				}
				set {
					this["last_attack_to_effective_damage"] = value;
				}
			}
			///
			/// <summary>
			/// 会話した回数
			/// </summary>
			///
			public int talked_count {
				get {
					return (int)this["会話回数"];
				}
				set {
					this["会話回数"] = value;
				}
			}

			///
			/// <summary>
			/// 子要素キーから数値を返す
			/// </summary>
			///
			public new int this[string key] {
				get {
					// Hides the base indexer. Reads convert the stored value through value<int>,
					// and writes go through the base indexer; every int property above uses this
					// path.
					return this.value<int>(key);
				}
				set {
					base[key] = value;
				}
			}

			///
			/// <summary>
			/// 狙う対象を設定する
			/// </summary>
			///
			public bool SetTarget(object enemy_id, bool force=false) {
				// Formatting the object lets an int or a string id be passed; the result is used
				// as a key of status.enemies.
				var id = string.Format("{0}", enemy_id);
				// Unless forced, a knocked-out enemy is refused and target keeps its old value.
				// This lookup throws KeyNotFoundException for an unknown id, whereas force skips
				// the lookup and stores any id.
				if(!force && status.enemies[id].knocked_out) return false;
				target = id;
				return true;
			}
			///
			/// <summary>
			/// 気分を上げる
			/// </summary>
			///
			public void SentimentUp() {
				// No clamp here; the sentiment change handler caps the sum, so 48 plus 5 ends at
				// 50.
				sentiment += SentimentUpUnit;
			}
			///
			/// <summary>
			/// 気分を下げる
			/// </summary>
			///
			public void SentimentDown() {
				// The handler lifts any negative result back to 0, so repeated calls stop there.
				sentiment -= SentimentDownUnit;
			}
			///
			/// <summary>
			/// 相手へ攻撃する
			/// </summary>
			///
			public BattleCalculation.AttackResult AttackTo(Combatant you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1) {
				// The biases scale the effective stats before truncation to int; effective attack
				// 120 with attack_bias 1.5 passes 180 to the target.
				var attack = (decimal)effective_attack * attack_bias;
				var accuracy = (decimal)effective_accuracy * accuracy_bias;
				var critical = (decimal)effective_critical * critical_bias;
				var result = you.Attacked((int)attack, (int)accuracy, (int)critical);
				// Stored even when the attack missed, in which case the value is 0.
				this.last_attack_to_effective_damage = result.effective_damage;
				return result;
			}
			///
			/// <summary>
			/// 相手へ攻撃する
			/// </summary>
			///
			public BattleCalculation.AttackResults AttackTo(Combatants you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1) {
				// Group overload: the same scaled stats reach every member, and the recorded
				// damage is the sum over all of them.
				var attack = (decimal)effective_attack * attack_bias;
				var accuracy = (decimal)effective_accuracy * accuracy_bias;
				var critical = (decimal)effective_critical * critical_bias;
				var results = you.Attacked((int)attack, (int)accuracy, (int)critical);
				this.last_attack_to_effective_damage = results.effective_damage;
				return results;
			}

			///
			/// <summary>
			/// 相手から攻撃される
			/// </summary>
			///
			public BattleCalculation.AttackResult Attacked(int your_attack, int your_accuracy, int your_critical) {
				var my_defence = effective_defence;
				var my_avoid = effective_avoid;
				// A knocked-out character takes a fixed miss with 0 damage and no random draw, so
				// hp is unchanged. Otherwise the rolls use this character's buffed defence and
				// avoid.
				var result = !knocked_out ? BattleCalculation.Attack(
					status,
					my_defence,
					my_avoid,
					your_attack,
					your_accuracy,
					your_critical
				) : new BattleCalculation.AttackResult(0, false, false);
				// Subtracting can push hp below zero; HPChange does not raise it back, it only
				// marks knocked_out.
				hp -= result.effective_damage;
				return result;
			}
			///
			/// <summary>
			/// ランダムにステータスをバフする
			/// </summary>
			///
			public void Buff() {
				// Picks one of the six stat names uniformly and adds 0.05 to its バフ key on the
				// battle status, reading through status.value and writing through the status
				// indexer.
				var key = buff_targets[status.random.Next(buff_targets.Count)] + "バフ";
				status[key] = status.value<decimal>(key) + 0.05m;
			}
			///
			/// <summary>
			/// ランダムにステータスをデバフする
			/// </summary>
			///
			public void Debuff() {
				var key = buff_targets[status.random.Next(buff_targets.Count)] + "バフ";
				// Same random choice as Buff, but lowers the ratio by 0.05; no lower limit is
				// applied here.
				status[key] = status.value<decimal>(key) - 0.05m;
			}
			///
			/// <summary>
			/// 次のターンのスキルを選択させる
			/// </summary>
			///
			public void NextSkills() {
				skill.current_skills.NextSkills(sp);
			}

			void HPChange(int value) {
				// Caps hp at max_hp. There is no floor, so hp at 0 or below stays as it is and
				// only marks the character knocked out.
				if(hp >= max_hp) {
					hp = max_hp;
				}
				knocked_out = hp <= 0;
			}

			void SkillPointChange(int value) {
				// Clamps sp into the range 0 to max_sp: with max_sp 10, a value of 12 becomes 10
				// and -3 becomes 0.
				if(sp >= max_sp) {
					sp = max_sp;
				}
				else if(sp < 0) {
					sp = 0;
				}
			}

			void SentimentChange(int sentiment) {
				// Clamps into the range 0 to MaxSentiment. The parameter is the event value, and
				// this.sentiment is what gets read and written.
				if(this.sentiment >= MaxSentiment) {
					this.sentiment = MaxSentiment;
				}
				else if(this.sentiment < 0) {
					this.sentiment = 0;
				}
			}

			///
			/// <summary>
			/// リソースを破棄する
			/// </summary>
			///
			public override void Dispose() {
				// Passes false as dispose_status, which the overload forwards to the base.
				Dispose(false);
			}
			///
			/// <summary>
			/// リソースを破棄する
			/// </summary>
			///
			public override void Dispose(bool dispose_status) {
				if(disposed) return;
				// The skill statuses are disposed before the flag is set and before the base
				// releases its own resources.
				skill.Dispose();
				normal_attack_skill.Dispose();
				disposed = true;
				base.Dispose(dispose_status);
			}
		}
	}
}
