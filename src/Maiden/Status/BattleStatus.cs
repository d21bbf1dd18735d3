/*
 * Holds the state of one battle: the character, the enemies keyed by id, an AllEnemies aggregate,
 * and battle-wide values such as turn, enemy count, result and end flag, stored under string keys.
 * Build it by constructing it, assigning character, calling AddEnemy for each enemy, then calling
 * Setup, which wires knock-out events into the result. Combat runs through the Combatant and
 * Combatants interfaces. An attacker's AttackTo scales its stats and calls the defender's
 * Attacked, which rolls damage, hit and critical in BattleCalculation with the shared random and
 * lowers hp. A knock-out then sets battle_result, which sets battle_ended.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Maiden.Condition;
using Maiden.Status.SpecificStatus;

namespace Maiden.Status
{
	///
	/// <summary>
	/// 戦闘のステータスであることを示します。
	/// </summary>
	///
	public partial class BattleStatus : StatusWithRandomAndCondition, StatusWithScript
	{

		///
		/// <summary>
		/// 敵数が変更された際に発生するイベント
		/// </summary>
		///
		public delegate void EnemyCountChangeEvent(int value);

		///
		/// <summary>
		/// ターンが変更された際に発生するイベント
		/// </summary>
		///
		public delegate void TurnChangeEvent(int value);

		///
		/// <summary>
		/// 戦闘結果が変更された際に発生するイベント
		/// </summary>
		///
		public delegate void BattleResultChangeEvent(BattleResultType value);

		///
		/// <summary>
		/// 敵数が変更された際に発生するイベント
		/// </summary>
		///
		public event EnemyCountChangeEvent OnEnemyCountChange =
			new EnemyCountChangeEvent((int a) => {});

		///
		/// <summary>
		/// 戦闘結果が変更された際に発生するイベント
		/// </summary>
		///
		public event BattleResultChangeEvent OnBattleResultChange =
			new BattleResultChangeEvent((BattleResultType a) => {});

		///
		/// <summary>
		/// 戦闘が終了した際に発生するイベント
		/// </summary>
		///
		public delegate void BattleEndedChangeEvent(bool value);

		///
		/// <summary>
		/// 戦闘が終了した際に発生するイベント
		/// </summary>
		///
		public event BattleEndedChangeEvent OnBattleEndedChange =
			new BattleEndedChangeEvent((bool a) => {});

		///
		/// <summary>
		/// ターンが変更された際に発生するイベント
		/// </summary>
		///
		public event TurnChangeEvent OnTurnChange =
			new TurnChangeEvent((int a) => {});

		///
		/// <summary>
		/// bgmが変更された際に発生するイベント
		/// </summary>
		///
		public delegate void BGMIDChangeEvent(string bgm_id);

		///
		/// <summary>
		/// bgmが変更された際に発生するイベント
		/// </summary>
		///
		public event BGMIDChangeEvent OnBGMIDChange =
			new BGMIDChangeEvent((string a) => {});

		/// <summary>
		/// The same dictionary instance is handed to AllEnemies, so enemies added later are visible
		/// to the aggregate without copying.
		/// </summary>
		Dictionary<string, Enemy> _enemies = new Dictionary<string, Enemy>();

		///
		/// <summary>
		/// キャラクター
		/// </summary>
		///
		public Character character { get; set; }

		///
		/// <summary>
		/// 全ての敵
		/// </summary>
		///
		public Dictionary<string, Enemy> enemies {
			get {
				return _enemies;
			}
		}

		///
		/// <summary>
		/// 全敵
		/// </summary>
		///
		public AllEnemies all_enemies { get; private set; }

		///
		/// <summary>
		/// 対戦相手が誰であるかを表す列挙型
		/// </summary>
		///
		public enum ChildType
		{
			///
			/// <summary>
			/// キャラクター
			/// </summary>
			///
			[jaAttribute("キャラクター")]
			character,
			///
			/// <summary>
			/// エネミー
			/// </summary>
			///
			[jaAttribute("敵")]
			enemy,
			///
			/// <summary>
			/// 全エネミー
			/// </summary>
			///
			[jaAttribute("全敵")]
			all_enemies
		}

		/// <summary>
		/// Maps each side to the side it fights; both a single enemy and the enemy group face the
		/// character.
		/// </summary>
		static readonly Dictionary<ChildType, ChildType> _opponent =
			new Dictionary<ChildType, ChildType> {
				{ ChildType.character, ChildType.enemy },
				{ ChildType.enemy, ChildType.character },
				{ ChildType.all_enemies, ChildType.character }
			};

		///
		/// <summary>
		/// スクリプトのステータス
		/// </summary>
		///
		public ScriptStatus script { get; set; }

		///
		/// <summary>
		/// 初期化
		/// </summary>
		///
		public BattleStatus(Dictionary<string, object> initial_status=null, StatusConditions conditions=null, System.Random random=null) :
			base(initial_status, conditions, random) {
			// These first writes happen before SetOnChanges registers the key callbacks, so they
			// raise none of the events.
			SetInitialStatus();
			SetOnChanges();
			// enemy_count was just set to 0, so initial_敵数 records 0; the turn starts at 0.
			SaveInitials();
		}
		///
		/// <summary>
		/// セットアップ
		/// </summary>
		///
		public void Setup() {
			// Call only after character is assigned and at least one enemy has been added:
			// all_enemies is created by the first AddEnemy, and both are dereferenced here.
			SetChangeOperations();
			TriggerOnChange(null);
		}

		void SetInitialStatus() {
			enemy_count = 0;
			battle_result = BattleResultType.Unknown;
			battle_ended = false;
		}

		void SetOnChanges() {
			// Each callback ignores its argument and raises the event with the value read back
			// through the typed property.
			SetOnChange("敵数", value => OnEnemyCountChange(enemy_count));
			SetOnChange("戦闘結果", value => OnBattleResultChange(battle_result));
			SetOnChange("戦闘終了", value => OnBattleEndedChange(battle_ended));
			SetOnChange("ターン", value => OnTurnChange(turn));
			SetOnChange("bgm_id", value => OnBGMIDChange(bgm_id));
		}

		void SaveInitials() {
			this["initial_敵数"] = enemy_count;
			this["ターン"] = 0;
		}

		void SetChangeOperations() {
			// Knock-outs of the character or of the whole enemy group feed KnockedOutChange, which
			// sets the result; a result change then feeds BattleResultChange, which sets
			// battle_ended.
			character.OnKnockedOutChange += KnockedOutChange;
			all_enemies.OnKnockedOutChange += KnockedOutChange;
			OnBattleResultChange += BattleResultChange;
		}

		///
		/// <summary>
		/// エネミーを追加
		/// </summary>
		///
		public void AddEnemy(Enemy enemy) {
			// The aggregate is created on the first addition; its constructor subscribes to
			// OnEnemyCountChange before the count below is written.
			if(all_enemies == null) {
				all_enemies = new AllEnemies(this, enemies);
			}
			// Dictionary.Add throws ArgumentException for an id already present, leaving the count
			// unchanged.
			enemies.Add(enemy.id, enemy);
			// AllEnemies listens to this count's change event to attach handlers to the new enemy
			// and recompute its totals.
			enemy_count = enemies.Count;
		}

		///
		/// <summary>
		/// 子要素のバトルステータスを返す
		/// </summary>
		///
		public ValueChangableChildStatus child(ChildType type, string enemy_id) {
			// enemy_id is used only for ChildType.enemy, where an unknown id throws
			// KeyNotFoundException; all_enemies stays null until AddEnemy has run once.
			switch(type) {
				case ChildType.character:
					return character;
				case ChildType.enemy:
					return enemies[enemy_id];
				case ChildType.all_enemies:
					return all_enemies;
				default:
					throw new System.InvalidOperationException("must be character or enemy");
			}
		}

		///
		/// <summary>
		/// 羽バトルかどうか
		/// </summary>
		///
		public bool is_feather_battle {
			get {
				return this.value<bool>("羽バトル");
			}
			set {
				this["羽バトル"] = value;
			}
		}
		///
		/// <summary>
		/// 現在のターン
		/// </summary>
		///
		public int turn {
			get {
				return this.value<int>("ターン");
			}
			set {
				this["ターン"] = value;
			}
		}
		///
		/// <summary>
		/// 現在の敵数
		/// </summary>
		///
		public int enemy_count {
			get {
				return this.value<int>("敵数");
			}
			set {
				this["敵数"] = value;
			}
		}
		///
		/// <summary>
		/// 現在の戦闘結果
		/// </summary>
		///
		public BattleResultType battle_result {
			get {
				return this.value<BattleResultType>("戦闘結果");
			}
			set {
				this["戦闘結果"] = value;
			}
		}
		///
		/// <summary>
		/// 戦闘が終了しているかどうか
		/// </summary>
		///
		public bool battle_ended {
			get {
				return this.value<bool>("戦闘終了");
			}
			set {
				this["戦闘終了"] = value;
			}
		}
		///
		/// <summary>
		/// 現在のbgm_id
		/// </summary>
		///
		public string bgm_id {
			get {
				return this.value<string>("bgm_id");
			}
			private set {
				this["bgm_id"] = value;
			}
		}

		///
		/// <summary>
		/// 生データとして返す
		/// </summary>
		///
		public override Dictionary<string, object> Raw(IEnumerable<string> keys=null) {
			// A null keys sequence keeps every entry; otherwise only the listed keys are kept, and
			// each value is converted by its own Raw.
			return values
				.Where(pair => keys == null || keys.Contains(pair.Key))
				.ToDictionary(pair => pair.Key, pair => pair.Value.Raw());
		}

		void KnockedOutChange(bool value) {
			// The character is checked first, so if both sides are down at once the battle is a
			// Lose; when neither side is down, the result is left as it was.
			if(character.knocked_out) {
				battle_result = BattleResultType.Lose;
			}
			else if(all_enemies.knocked_out) {
				battle_result = BattleResultType.Win;
			}
		}

		void BattleResultChange(BattleResultType value) {
			// Unknown does not end the battle; Win or Lose sets battle_ended, and nothing here
			// clears it again.
			if(battle_result == BattleResultType.Unknown) return;

			battle_ended = true;
		}

		///
		/// <summary>
		/// 戦闘結果
		/// </summary>
		///
		public enum BattleResultType
		{
			///
			/// <summary>
			/// 不明（未設定）
			/// </summary>
			///
			Unknown,
			///
			/// <summary>
			/// 戦闘に勝利
			/// </summary>
			///
			Win,
			///
			/// <summary>
			/// 戦闘に敗北
			/// </summary>
			///
			Lose
		}

		///
		/// <summary>
		/// リソースを破棄する
		/// </summary>
		///
		public override void Dispose() {
			// Expects character and script to have been assigned; each enemy is disposed before
			// the base.
			this.character.Dispose();
			foreach(var enemy in enemies.Values) {
				enemy.Dispose();
			}
			this.script.Dispose();
			base.Dispose();
		}

		///
		/// <summary>
		/// 対戦相手を返す
		/// </summary>
		///
		public static ChildType Opponent(ChildType me) {
			// Every declared ChildType value has an entry; for example, Opponent(all_enemies)
			// returns character.
			return _opponent[me];
		}
		///
		/// <summary>
		/// 戦闘体
		/// </summary>
		///
		public interface Combatant
		{

			BattleCalculation.AttackResult AttackTo(Combatant you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1);
			BattleCalculation.AttackResults AttackTo(Combatants you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1);
			/// <summary>
			/// Receives stats the attacker has already scaled and truncated, and returns the rolled
			/// result after applying its damage.
			/// </summary>
			BattleCalculation.AttackResult Attacked(int your_attack, int your_accuracy, int your_critical);
		}

		///
		/// <summary>
		/// 全ての戦闘体
		/// </summary>
		///
		public interface Combatants
		{
			BattleCalculation.AttackResults AttackTo(Combatant you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1);
			/// <summary>
			/// Group defence returns one result per member, keyed by enemy id.
			/// </summary>
			BattleCalculation.AttackResults Attacked(int your_attack, int your_accuracy, int your_critical);
		}
		///
		/// <summary>
		/// 戦闘状況
		/// </summary>
		///
		public interface BattleBehaviorResult {
			bool succeed { get; }
		}
		///
		/// <summary>
		/// 戦闘計算
		/// </summary>
		///
		public static class BattleCalculation
		{
			///
			/// <summary>
			/// 攻撃ダメージ
			/// </summary>
			///
			public static int AttackDamage(StatusWithRandom status, int my_defence, int my_avoid, int your_attack, int your_accuracy, int your_critical) {
				// a is the base damage: half the attack minus a quarter of the defence. For attack
				// 100 against defence 80, a = 50 - 20 = 30.
				var a = your_attack / 2m - my_defence / 4m;
				// Attacks above 57% of the defence vary around a by plus or minus offset. With a =
				// 30, offset is 30/16 + 1 = 2.875, so the value lies from 27.125 up to below
				// 32.875 and rounds to 27 through 33 (decimal.Round rounds halves to even).
				if(your_attack > my_defence * 0.57m) {
					var common_offset = a / 16 + 1;
					return (int)decimal.Round(a - common_offset + (decimal)status.random.NextDouble() * common_offset * 2);
				}
				else if(a > 0) {
					// Reached only when attack is above half and at most 57% of the defence:
					// attack 54 against 100 gives a = 2 and a roll from 0 up to 3.375, which
					// rounds to 0 through 3.
					var offset = your_attack / 16m;
					return (int)decimal.Round((decimal)status.random.NextDouble() * offset);
				}
				// Otherwise the damage is 0 or 1 with equal chance.
				return status.random.Next(2);
			}
			///
			/// <summary>
			/// 攻撃が命中するかどうか
			/// </summary>
			///
			public static bool AttackHit(StatusWithRandom status, int my_defence, int my_avoid, int your_attack, int your_accuracy, int your_critical) {
				// The ratio simplifies to 50 times accuracy over avoid, so accuracy 60 against
				// avoid 100 gives 30%. An avoid of 0 makes the decimal division throw
				// DivideByZeroException.
				var percentage = (decimal)(your_accuracy * 2) / (decimal)(my_avoid * 4) * 100m;
				if(percentage >= 100m) {
					return true;
				}
				else if(percentage > 5m) {
					// Next(100) yields 0 to 99, so 30% hits on 30 of the 100 possible rolls.
					return percentage > status.random.Next(100);
				}
				// At 5% or below a fixed floor applies: rolls 0 to 4 hit.
				return 5 > status.random.Next(100);
			}
			///
			/// <summary>
			/// 攻撃がクリティカルするかどうか
			/// </summary>
			///
			public static bool AttackCritical(StatusWithRandom status, int my_defence, int my_avoid, int your_attack, int your_accuracy, int your_critical) {
				// Equals critical divided by 20: critical 300 gives 15%, 2000 or more always
				// crits, and 0 never does, since 0 > roll is never true.
				var percentage = (decimal)your_critical / 2000m * 100m;
				if(percentage >= 100m) {
					return true;
				}
				return percentage > status.random.Next(100);
			}
			///
			/// <summary>
			/// 攻撃
			/// </summary>
			///
			public static AttackResult Attack(StatusWithRandom status, int my_defence, int my_avoid, int your_attack, int your_accuracy, int your_critical) {
				// Damage, hit and critical each draw from the same random in this order, so a
				// seeded random repeats only if the order is kept; damage is rolled even when the
				// attack misses.
				return new AttackResult(
					AttackDamage(status, my_defence, my_avoid, your_attack, your_accuracy, your_critical),
					AttackHit(status, my_defence, my_avoid, your_attack, your_accuracy, your_critical),
					AttackCritical(status, my_defence, my_avoid, your_attack, your_accuracy, your_critical)
				);
			}
			///
			/// <summary>
			/// 攻撃結果
			/// </summary>
			///
			public class AttackResult : BattleBehaviorResult
			{
				///
				/// <summary>
				/// 初期化
				/// </summary>
				///
				public AttackResult(int damage, bool hit, bool critical) {
					this.damage = damage;
					this.hit = hit;
					this.critical = critical;
				}
				///
				/// <summary>
				/// ダメージ
				/// </summary>
				///
				public int damage { get; private set; }
				///
				/// <summary>
				/// 命中したかどうか
				/// </summary>
				///
				public bool hit { get; private set; }
				///
				/// <summary>
				/// クリティカルしたかどうか
				/// </summary>
				///
				public bool critical { get; private set; }
				///
				/// <summary>
				/// 有効なダメージ
				/// </summary>
				///
				public int effective_damage {
					get {
						// A miss deals nothing even if damage was rolled; a critical doubles it,
						// so 30 becomes 60.
						if(!hit) return 0;
						return !critical ? damage : damage * 2;
					}
				}
				///
				/// <summary>
				/// 攻撃に成功したかどうか
				/// </summary>
				///
				public bool succeed {
					get {
						// A hit for 0 damage does not count as success, and critical plays no
						// part.
						return hit && damage > 0;
					}
				}
			}
			///
			/// <summary>
			/// 攻撃結果の集合体
			/// </summary>
			///
			public class AttackResults : Dictionary<string, AttackResult>, BattleBehaviorResult
			{
				///
				/// <summary>
				/// 初期化
				/// </summary>
				///
				public AttackResults(Dictionary<string, AttackResult> results) : base(results) {

				}
				///
				/// <summary>
				/// ダメージ
				/// </summary>
				///
				public int damage {
					get {
						// Sums the rolled damage of every member, including misses;
						// effective_damage is the sum that respects hit and critical.
						return this.Aggregate(0, (sum, elem) => sum + elem.Value.damage);
					}
				}
				///
				/// <summary>
				/// 命中したかどうか
				/// </summary>
				///
				public bool hit {
					get {
						return this.Any(elem => elem.Value.hit);
					}
				}
				///
				/// <summary>
				/// クリティカルしたかどうか
				/// </summary>
				///
				public bool critical {
					get {
						return this.Any(elem => elem.Value.critical);
					}
				}
				///
				/// <summary>
				/// 有効なダメージ
				/// </summary>
				///
				public int effective_damage {
					get {
						return this.Aggregate(0, (sum, elem) => sum + elem.Value.effective_damage);
					}
				}
				///
				/// <summary>
				/// 攻撃に成功したものがいるかどうか
				/// </summary>
				///
				public bool succeed {
					get {
						return this.Any(elem => elem.Value.succeed);
					}
				}
				///
				/// <summary>
				/// 攻撃に成功した回数
				/// </summary>
				///
				public int succeed_count {
					get {
						// Counts the members whose own succeed is true; an empty set gives 0, and
						// succeed is then false.
						return this.Where(elem => elem.Value.succeed).Count();
					}
				}
			}
		}
		///
		/// <summary>
		/// 敵
		/// </summary>
		///
		public class Enemy : Master.Enemy, Combatant, ValueChangableChildStatus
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
			/// 戦闘不能かどうかが変更された際に発生するイベント
			/// </summary>
			///
			public new event KnockedOutChangeEvent OnKnockedOutChange =
				new KnockedOutChangeEvent((bool a) => {});

			/// <summary>
			/// Guards Dispose(bool), so the attack skill status is disposed once.
			/// </summary>
			bool disposed;

			///
			/// <summary>
			/// バトルステータス
			/// </summary>
			///
			protected new BattleStatus status {
				get {
					return (BattleStatus)base.status;
				}
			}

			///
			/// <summary>
			/// 通常攻撃ステータス
			/// </summary>
			///
			public EnemyNormalAttackSkillStatus normal_attack_skill { get; private set; }

			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public Enemy(
				BattleStatus status,
				string id,
				EnemyNormalAttackSkillStatus normal_attack_skills,
				Dictionary<string, object> initial_status=null
			) : base(status, initial_status, id) {
				if(status == null) throw new ArgumentNullException("status");
				if(id == null) throw new ArgumentNullException("id");
				this.normal_attack_skill = normal_attack_skills;	
				// Same order as the character: key-to-event links, the initial_ snapshot, hp
				// filled to max_hp, then the hp handler. Enemies have no sp, sentiment or buffs.
				SetOnChanges();
				SaveInitials();
				SetInitials();
				SetChangeOperations();
			}

			void SetOnChanges() {
				SetOnChange("hp", value => OnHPChange(hp));
				SetOnChange("max_hp", value => OnMaxHPChange(max_hp));
				SetOnChange("戦闘不能", value => OnKnockedOutChange(knocked_out));
			}

			void SaveInitials() {
				this["initial_max_hp"] = max_hp;
				this["initial_攻撃力"] = attack;
				this["initial_防御力"] = defence;
				this["initial_回復力"] = recovery;
				this["initial_回避力"] = avoid;
				this["initial_命中力"] = accuracy;
				this["initial_会心力"] = critical;
			}

			void SetInitials() {
				hp = max_hp;
			}

			void SetChangeOperations() {
				OnHPChange += HPChange;
				OnMaxHPChange += HPChange;
			}

			///
			/// <summary>
			/// hp
			/// </summary>
			///
			public int hp {
				get {
					return (int)this["hp"];
				}
				set {
					this["hp"] = value;
				}
			}
			///
			/// <summary>
			/// 戦闘不能かどうか
			/// </summary>
			///
			public bool knocked_out {
				get {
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
					return this["last_attack_to_effective_damage"];
				}
				set {
					this["last_attack_to_effective_damage"] = value;
				}
			}

			///
			/// <summary>
			/// 子要素キーから数値を返す
			/// </summary>
			///
			public new int this[string key] {
				get {
					return this.value<int>(key);
				}
				set {
					base[key] = value;
				}
			}

			///
			/// <summary>
			/// 相手へ攻撃する
			/// </summary>
			///
			public BattleCalculation.AttackResult AttackTo(Combatant you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1) {
				// Enemies attack with their plain stats, with no buff ratios, scaled by the biases
				// and truncated to int.
				var attack = (decimal)this.attack * attack_bias;
				var accuracy = (decimal)this.accuracy * accuracy_bias;
				var critical = (decimal)this.critical * critical_bias;
				var result = you.Attacked((int)attack, (int)accuracy, (int)critical);
				this.last_attack_to_effective_damage = result.effective_damage;
				return result;
			}
			///
			/// <summary>
			/// 相手へ攻撃する
			/// </summary>
			///
			public BattleCalculation.AttackResults AttackTo(Combatants you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1) {
				var attack = (decimal)this.attack * attack_bias;
				var accuracy = (decimal)this.accuracy * accuracy_bias;
				var critical = (decimal)this.critical * critical_bias;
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
				// Defends with plain defence and avoid; a knocked-out enemy returns a 0-damage
				// miss without drawing from random.
				var my_defence = defence;
				var my_avoid = avoid;
				var result = !knocked_out ? BattleCalculation.Attack(
					status,
					my_defence,
					my_avoid,
					your_attack,
					your_accuracy,
					your_critical
				) : new BattleCalculation.AttackResult(0, false, false);
				// hp may go below zero; HPChange only caps the top and sets knocked_out for 0 or
				// less.
				hp -= result.effective_damage;
				return result;
			}

			void HPChange(int value) {
				if(hp >= max_hp) {
					hp = max_hp;
				}
				knocked_out = hp <= 0;
			}

			///
			/// <summary>
			/// リソースを破棄する
			/// </summary>
			///
			public override void Dispose() {
				Dispose(false);
			}
			///
			/// <summary>
			/// リソースを破棄する
			/// </summary>
			///
			public override void Dispose(bool dispose_status) {
				if(disposed) return;
				normal_attack_skill.Dispose();
				disposed = true;
				base.Dispose(dispose_status);
			}
		}

		///
		/// <summary>
		/// 全ての敵
		/// </summary>
		///
		public class AllEnemies : Combatants, ValueChangableChildStatus
		{
			///
			/// <summary>
			/// 全敵hpが変更された際に発生するイベント
			/// </summary>
			///
			public delegate void AllHPChangeEvent(object hp);

			///
			/// <summary>
			/// 全敵の最大hpが変更された際に発生するイベント
			/// </summary>
			///
			public delegate void AllMaxHPChangeEvent(object max_hp);

			///
			/// <summary>
			/// 全敵の戦闘不能かどうかが変更された際に発生するイベント
			/// </summary>
			///
			public delegate void AllKnockedOutChangeEvent(bool knocked_out);

			///
			/// <summary>
			/// 全敵hpが変更された際に発生するイベント
			/// </summary>
			///
			public event AllHPChangeEvent OnHPChange =
				new AllHPChangeEvent((object a) => {});

			///
			/// <summary>
			/// 全敵の最大hpが変更された際に発生するイベント
			/// </summary>
			///
			public event AllMaxHPChangeEvent OnMaxHPChange =
				new AllMaxHPChangeEvent((object a) => {});

			///
			/// <summary>
			/// 全敵の戦闘不能状態が変更された際に発生するイベント
			/// </summary>
			///
			public event AllKnockedOutChangeEvent OnKnockedOutChange =
				new AllKnockedOutChangeEvent((bool a) => {});

			/// <summary>
			/// Keys for this indexer must begin with one of these prefixes; the remainder names the
			/// per-enemy key.
			/// </summary>
			const string change_each_key_prefix = "change_each_";
			const string set_each_key_prefix = "set_each_";
			BattleStatus status;
			Dictionary<string, Enemy> enemies;
			/// <summary>
			/// Only these keys may be mirrored into the parent status as 全敵 totals; all_key throws
			/// for any other key.
			/// </summary>
			static HashSet<string> allow_keys = new HashSet<string> {"hp", "max_hp", "戦闘不能"};
			/// <summary>
			/// Backing store for the indexer getter. Only the getter writes here, storing 0 on the
			/// first read of a key.
			/// </summary>
			Dictionary<string, int> each_key = new Dictionary<string, int> {};
			///
			/// <summary>
			/// 全敵キーから書式の取得
			/// </summary>
			///
			public static string all_key(string key) {
				if(!allow_keys.Contains(key)) throw new System.InvalidOperationException("key [" + key + "] is invalid");
				// For example, all_key("hp") returns 全敵hp, the parent status key that holds the
				// summed hp.
				return string.Format("全敵{0}", key);
			}
			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public AllEnemies(BattleStatus status, Dictionary<string, Enemy> enemies) {
				if(status == null) throw new ArgumentNullException("status");
				if(enemies == null) throw new ArgumentNullException("enemies");
				// Keeps the parent's own dictionary, not a copy, so later AddEnemy calls show up
				// here.
				this.status = status;
				this.enemies = enemies;
				SetOnChanges();
				SaveInitials();
				SetChangeOperations();
			}
			///
			/// <summary>
			/// 全敵hp
			/// </summary>
			///
			public int hp {
				get {
					// Read from the parent status, where HPChange writes the sum of every enemy's
					// hp.
					return status.value<int>(all_key("hp"));
				}
				private set {
					status[all_key("hp")] = value;
				}
			}
			///
			/// <summary>
			/// 全敵の最大hp
			/// </summary>
			///
			public int max_hp {
				get {
					return status.value<int>(all_key("max_hp"));
				}
				private set {
					status[all_key("max_hp")] = value;
				}
			}
			///
			/// <summary>
			/// 全敵の戦闘不能かどうか
			/// </summary>
			///
			public bool knocked_out {
				get {
					return status.value<bool>(all_key("戦闘不能"));
				}
				private set {
					status[all_key("戦闘不能")] = value;
				}
			}
			///
			/// <summary>
			/// 子要素キーから数値を返し、数値で変更する
			/// </summary>
			///
			public int this[string key] {
				get {
					string each_key;
					// An IndexOf result of 0 means the key starts with the prefix; the remainder,
					// such as hp in change_each_hp, is the per-enemy key.
					if(key.IndexOf(change_each_key_prefix) == 0) {
						each_key = key.Substring(change_each_key_prefix.Length);
					}
					else if(key.IndexOf(set_each_key_prefix) == 0) {
						each_key = key.Substring(set_each_key_prefix.Length);
					}
					else {
						throw new System.InvalidOperationException("only change_each_* / set_each_* allowed");
					}
					// The setter never stores into each_key, so a read returns 0. Thus
					// this["change_each_hp"] += 10 reads 0 and writes 10, adding 10 to every
					// enemy's hp.
					return this.each_key.ContainsKey(each_key) ? this.each_key[each_key] : (this.each_key[each_key] = 0);
				}
				set {
					string each_key;
					if(key.IndexOf(change_each_key_prefix) == 0) {
						each_key = key.Substring(change_each_key_prefix.Length);
						foreach(var enemy in this.enemies.Values) {
							// Adds to each enemy through its int indexer, so each enemy's own hp
							// handling, such as the cap at max_hp, then applies per enemy.
							enemy[each_key] += value;
						}
					}
					else if(key.IndexOf(set_each_key_prefix) == 0) {
						each_key = key.Substring(set_each_key_prefix.Length);
						foreach(var enemy in this.enemies.Values) {
							// Overwrites the key on every enemy with the same value, knocked out
							// or not.
							enemy[each_key] = value;
						}
					}
					else {
						throw new System.InvalidOperationException("only change_each_* / set_each_* allowed");
					}
				}
			}
			///
			/// <summary>
			/// 相手へ攻撃する
			/// </summary>
			///
			public BattleCalculation.AttackResults AttackTo(Combatant you, decimal attack_bias=1, decimal accuracy_bias=1, decimal critical_bias=1) {
				// Every enemy in the dictionary attacks, including knocked-out ones, and each
				// result is stored under its enemy id.
				return new BattleCalculation.AttackResults(
					this.enemies.ToDictionary(enemy => enemy.Key,
						enemy => enemy.Value.AttackTo(you, attack_bias, accuracy_bias, critical_bias))
				);
			}

			///
			/// <summary>
			/// 相手から攻撃される
			/// </summary>
			///
			public BattleCalculation.AttackResults Attacked(int your_attack, int your_accuracy, int your_critical) {
				// Every enemy defends against the same stats and rolls independently; knocked-out
				// enemies contribute zero-damage misses.
				return new BattleCalculation.AttackResults(
					this.enemies.ToDictionary(enemy => enemy.Key,
						enemy => enemy.Value.Attacked(your_attack, your_accuracy, your_critical))
				);
			}

			void SetOnChanges() {
				// Registered on the parent status, so changes to the 全敵 keys raise this object's
				// events with the recomputed totals.
				status.SetOnChange(all_key("hp"), value => OnHPChange(hp));
				status.SetOnChange(all_key("max_hp"), value => OnMaxHPChange(max_hp));
				status.SetOnChange(all_key("戦闘不能"), value => OnKnockedOutChange(knocked_out));
			}

			void SaveInitials() {
			}

			void SetChangeOperations() {
				// Handlers on individual enemies are attached only in EnemyCountChange, so an
				// enemy is tracked once the count changes after its addition.
				status.OnEnemyCountChange += EnemyCountChange;
			}

			void HPChange(int value) {
				// An empty enemy set sums to 0.
				hp = this.enemies.Values.Select(enemy => enemy.hp).Sum();
			}

			void MaxHPChange(int value) {
				max_hp = this.enemies.Values.Select(enemy => enemy.max_hp).Sum();
			}

			void KnockedOutChange(bool value) {
				// All returns true for an empty set, so with no enemies the group counts as
				// knocked out; a single standing enemy keeps it false.
				knocked_out = this.enemies.Values.All(enemy => enemy.knocked_out);
			}

			void EnemyCountChange(int value) {
				foreach(var pair in enemies) {
					// Removing before adding keeps one subscription per enemy even though this
					// runs after every addition. With three enemies added one by one, the first
					// goes through three remove-add pairs and ends with one handler of each kind.
					pair.Value.OnHPChange -= HPChange;
					pair.Value.OnHPChange += HPChange;
					pair.Value.OnMaxHPChange -= MaxHPChange;
					pair.Value.OnMaxHPChange += MaxHPChange;
					pair.Value.OnKnockedOutChange -= KnockedOutChange;
					pair.Value.OnKnockedOutChange += KnockedOutChange;
				}
				// Recomputes all three totals at once, so they include the newly added enemy
				// before any of its own values change.
				HPChange(0);
				MaxHPChange(0);
				KnockedOutChange(false);
			}
		}
	}
}
