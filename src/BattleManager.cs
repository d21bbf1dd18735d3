/*
 * Builds a battle scene from the arguments left by the loading scene. Awake loads the master
 * tables, assembles the battle model with its script, character and enemies, spawns one scene
 * object per enemy, and wires model events to the gauges, effects, sound and end-of-battle path.
 * Start then picks battle music and sends the opening talk key to the script, which drives the
 * rest of the battle through its events. On the script's end event, a win packs a BattleResults
 * into GameManager's loadingObject, saves updated choice and skill frequency sets and spawns the
 * effect that leads to the result scene, while a loss shows a lose window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Maiden.Status.SpecificStatus;
using Maiden;
using Maiden.Script;
using Maiden.Status;
using Maiden.Skill;
using Maiden.Quest;
using Maiden.Condition;
using System.Linq;
using Maiden.Status.Master;
using Maiden.Dear;

public class BattleManager : MonoBehaviour {
	public GameObject objBattleStatus;
	public GameObject objCharacterHPGauge;
	public GameObject objCharacterSPGauge;
	public GameObject objCharacterSentiment;
	public GameObject objBattleStatusEffect;
	public GameObject objSystemUi;
	public GameObject objEnemyWindow;
	public GameObject objLevel;
	public GameObject objLoseWindowParent;
	public GameObject objBG;

	/// <summary>
	/// The battle model, built in Awake and then used by Start, EndBattle and every handler wired
	/// in Awake.
	/// </summary>
	private Maiden.Status.BattleStatus status;

	/// <summary>
	/// Offsets from the enemy window's position, keyed by enemy ids "1" to "3"; an id past "3" has
	/// no entry, so its lookup in createEnemyObject would throw KeyNotFoundException, which holds a
	/// battle to three enemies.
	/// </summary>
	private Dictionary<string, float[]> ENEMY_POSITION = new Dictionary<string, float[]> {
		{"1",  new float[]{-15, 0, 0}},
		{"2",  new float[]{0, 10, 0}},
		{"3",  new float[]{-30, -10, 0}}
	};

	private void Awake() {
		// Awake relies on loadingObject holding BattleStatusArguments; any other type makes this
		// cast throw InvalidCastException.
		LoadingManager.BattleStatusArguments status_arguments = (LoadingManager.BattleStatusArguments)GameManager.thisInstance.loadingObject;
		
		// 背景を設定する
		string background_sprite_name;
		// Reuses the background named in the arguments when there is one; otherwise it takes the
		// first of the three names after Shuffle.
		if(status_arguments.lastBackground == null) {
			background_sprite_name = new string[]{
				"1_road_1",
				"2_road_2",
				"5_station"
			}.Shuffle().First();
		} else {
			background_sprite_name = status_arguments.lastBackground;
		}

		Image background_image = objBG.GetComponent<Image>();
		// The sprite is loaded from Resources by name, and a name with no matching sprite leaves
		// the Image without a sprite.
		background_image.sprite = Resources.Load("images/UI/UI_ShortStory/" + background_sprite_name, typeof(Sprite)) as Sprite;
		background_image.color = Color.white;

		// 循環参照があるので、ロードしても値を利用するものは、明示的にロードする

		// DearExperience Table
		DearExperienceTable.LoadDefault(reload: false);

		// Status Condition Table
		Maiden.Status.BattleStatus.BattleStatusConditions conditions_table = Maiden.Status.BattleStatus.BattleStatusConditions.LoadDefault(reload: false);

		// Battle Script Entry
		BattleScriptEntries battle_script_entries = BattleScriptEntries.LoadDefault(reload: false);

		// Character Skill
		CharacterSkills character_skills = CharacterSkills.LoadDefault(reload: false);

		// Character Normal Attack Skill
		CharacterNormalAttackSkills character_normal_attack_skill = CharacterNormalAttackSkills.LoadDefault(reload: false);

		// Enemy Normal Attack Skill
		EnemyNormalAttackSkills enemy_normal_attack_skill = EnemyNormalAttackSkills.LoadDefault(reload: false);

		// Character Skill Frequency Sets
		FrequencySetsList character_skill_frequency_sets_list = new FrequencySetsList(status_arguments.character_skill_frequency_sets_list);

		// Character Normal Attack Skill Frequency Sets
		FrequencySets character_normal_attack_skill_frequency_sets = new FrequencySets(status_arguments.character_normal_attack_skill_frequency_sets);

		// Enemy Normal Attack Skill Frequency Sets
		FrequencySets enemy_normal_attack_skill_frequency_sets = new FrequencySets(status_arguments.enemies_normal_attack_skill_frequency_sets[0]);

		// BattleStatus
		status = new Maiden.Status.BattleStatus(
			status_arguments.initial_status, 
			conditions_table,
			status_arguments.random
		);

		// クエスト情報を取得、種類に応じて戦闘フラグを設定
		Quest quest = status_arguments.quest;
		// is_feather_battle is read again in Start to choose between the two BGM pools.
		status.is_feather_battle = quest.IsFeatherQuest();

		// ScriptStatusを生成
		ScriptEntryFrequencySets script_entry_frequency_sets = ScriptEntryFrequencySets.LoadDefault(reload: false);
		// The script takes its entry frequency sets from the default load, not from the arguments.
		ScriptStatus script = new ScriptStatus(
			status,
			battle_script_entries,
			script_entry_frequency_sets
		);

		// CharacterNormalAttackSkillStatusを生成
		CharacterNormalAttackSkillStatus character_normal_attack_skill_status = new CharacterNormalAttackSkillStatus(
			status,
			character_normal_attack_skill,
			character_normal_attack_skill_frequency_sets
		);

		// CharacterSkillStatusを生成
		CharacterSkillStatus character_skill_status = new CharacterSkillStatus(
			status,
			character_skills,
			character_skill_frequency_sets_list
		);

		// Characterを取得
		Maiden.Status.Master.Character master_character = Maiden.Status.Master.Character.LoadDefault(false);

		// BattleStatus.Characterを初期化
		Maiden.Status.BattleStatus.Character character = new Maiden.Status.BattleStatus.Character(
			status,
			character_normal_attack_skill_status,
			character_skill_status,
			master_character.Raw()
		);

		// Script and character are handed to the model only after both are built around it, and
		// both are in place before enemies are added and Setup runs.
		status.script = script;
		status.character = character;

		// Enemyを取得
		Enemies enemies = Enemies.LoadDefault(reload: false);

		List<Enemy> _enemies;
		// A character with dear at 1 or below fights a fixed set of three enemies picked by name
		// (the second name twice) instead of the quest's enemies; Start checks the same threshold
		// to choose the tutorial talk.
		if(status.character.dear <= 1) {
			_enemies = new List<Enemy> {
				enemies.Find(enemy => enemy.name == "高攻撃型"),
				enemies.Find(enemy => enemy.name == "標準"),
				enemies.Find(enemy => enemy.name == "標準")
			};
		} else {
			_enemies = quest.GetEnemies();
		}

		// Enemy ids are 1-based strings in list order, so the first enemy is "1"; each id also
		// names the enemy's scene object and keys both ENEMY_POSITION and status.enemies. Every
		// enemy shares the normal attack frequency sets built from only the first entry of the
		// arguments.
		for(int i = 0; i < _enemies.Count; i++) {
			string enemy_id = (i+1).ToString();
			Enemy master_enemy = _enemies[i];

			// EnemyNormalAttackSkillStatusを初期化
			EnemyNormalAttackSkillStatus enemy_normal_attack_skill_status = new EnemyNormalAttackSkillStatus(
				status,
				enemy_id,
				enemy_normal_attack_skill,
				enemy_normal_attack_skill_frequency_sets
			);

			// BattleStatus.Enemyを初期化
			Maiden.Status.BattleStatus.Enemy enemy = new Maiden.Status.BattleStatus.Enemy(
				status,
				enemy_id,
				enemy_normal_attack_skill_status,
				master_enemy.Raw()
			);

			// 登録
			status.AddEnemy(enemy);

			// 描画
			createEnemyObject(enemy_id, status);
		}

		Debug.Log("Enemies Count:"+status.enemy_count);

		// BattleStatusをセットアップ
		status.Setup();

		// BattleStatusコンポーネントにModelを代入
		objBattleStatus.GetComponent<BattleStatus>().model = status;

		// Characterまわりの模索
		// HPゲージコンポーネントを取得
		HPGauge c_hp_gauge = objCharacterHPGauge.GetComponent<HPGauge>();
		// CharacterのHP変動に合わせて、ゲージの数値を変更
		status.character.OnHPChange += c_hp_gauge.OnHPChange;
		// Each gauge subscribes to later changes and is then filled once directly, since
		// subscribing does not push the current values.
		status.character.OnMaxHPChange += c_hp_gauge.OnMaxHPChange;
		// 数値を初期化
		c_hp_gauge.GaugeMax = status.character.max_hp;
		c_hp_gauge.GaugeNum = status.character.hp;

		// SPゲージコンポーネントを取得
		SPGauge sp_gauge = objCharacterSPGauge.GetComponent<SPGauge>();
		// CharacterのSP変動に合わせて、ゲージの数値を変更
		status.character.OnSkillPointChange += sp_gauge.OnHPChange;
		// The SP gauge is driven through the same handler names the HP gauge uses.
		status.character.OnMaxSkillPointChange += sp_gauge.OnMaxHPChange;
		// 数値を初期化
		sp_gauge.GaugeMax = status.character.max_sp;
		sp_gauge.GaugeNum = status.character.sp;

		// Targetの初期化
		foreach(var _enemy in status.enemies) {
			// Targets the first enemy that is not knocked out, in the enemies dictionary's
			// enumeration order; if every enemy is knocked out, the target stays as Setup left it.
			if(!_enemy.Value.knocked_out) {
				Debug.Log("Old Target: " + status.character.target);
				status.character.SetTarget(_enemy.Key);
				Debug.Log("New Target: " + status.character.target);
				break;
			}
		}

		// Characterのレベルをセット
		objLevel.GetComponent<Text>().text = "Lv."+status.character.dear;

		// Characterの心情をセット
		Sentiment character_sentiment = objCharacterSentiment.GetComponent<Sentiment>();

		// 変化毎の処理
		status.character.OnSentimentChange += (int sentiment) => {
			// 描画位置調整
			character_sentiment.OnChange(status.character.effective_sentiment);
		};

		// The handler above ignores its argument and reads effective_sentiment; this sets the
		// starting value, which no change event has delivered yet.
		character_sentiment.value = status.character.effective_sentiment;

		// 戦闘終了フラグを常時確認
		status.OnBattleEndedChange += (bool battle_ended) => status.script.NextTalk("戦闘終了");

		// ScriptEventを受信
		status.script.OnEvent += (Maiden.Status.SpecificStatus.ScriptStatus.EventType event_type) => {
			// Every Hide event calls the no-argument overload, which only destroys the current
			// effect; event types not listed here are ignored.
			switch(event_type) {
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowCharacterTurnEffect:
					DrawBattleStatusEffect(BattleState.PLAYER_TURN);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowNormalBattleStartEffect:
					DrawBattleStatusEffect(BattleState.NORMAL_BATTLE_START);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.HideNormalBattleStartEffect:
					DrawBattleStatusEffect();
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowSpecialBattleStartEffect:
					DrawBattleStatusEffect(BattleState.SPECIAL_BATTLE_START);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.HideSpecialBattleStartEffect:
					DrawBattleStatusEffect();
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowNormalBattleEndEffect:
					DrawBattleStatusEffect(BattleState.NORMAL_BATTLE_END);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowSpecialBattleEndEffect:
					DrawBattleStatusEffect(BattleState.SPECIAL_BATTLE_END);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.ShowEnemyTurnEffect:
					DrawBattleStatusEffect(BattleState.ENEMY_TURN);
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.HideCharacterTurnEffect:
					DrawBattleStatusEffect();
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.HideEnemyTurnEffect:
					DrawBattleStatusEffect();
					break;
				case Maiden.Status.SpecificStatus.ScriptStatus.EventType.EndBattle:
					EndBattle();
					break;
			}
		};

		// BGMなどのSEを扱う
		status.script.OnSE += (se, play_type) => {
			// PlayOnce and PlayContinuous differ only in the loop flag, and Stop halts just the
			// named SE.
			switch(play_type) {
				case ScriptStatus.SEPlayType.PlayOnce:
					GameManager.thisInstance.soundManager.PlaySE(se, loop:false);
					break;
				case ScriptStatus.SEPlayType.PlayContinuous:
					GameManager.thisInstance.soundManager.PlaySE(se, loop:true);
					break;
				case ScriptStatus.SEPlayType.Stop:
					GameManager.thisInstance.soundManager.StopSE(se);
					break;
			}
		};

		status.script.OnBGMChange += (bgm) => {
			// A null or empty name stops the BGM instead of playing a track.
			if(bgm == null || bgm == string.Empty) {
				GameManager.thisInstance.soundManager.StopBGM();
			} else {
				GameManager.thisInstance.soundManager.PlayBGM(bgm, loop:true);
			}
		};
	}

	/// <summary>
	/// Runs after Awake, so status and all script handlers are in place before the first NextTalk.
	/// </summary>
	private void Start() {
		string TRACK;
		// Feather battles and other battles each draw one track from their own pool of three.
		if(status.is_feather_battle) {
			TRACK = new []{
				"20_wingbatle1",
				"21_wingbatle2",
				"22_wingbatle3"
			}.Shuffle().First();
		} else {
			TRACK = new []{
				"17_normalbatle1",
				"18_normalbatle2",
				"19_normalbatle3"
			}.Shuffle().First();
		}

        //BGM再生
        GameManager.thisInstance.soundManager.PlayBGM(TRACK, true);
				
		// Prologue of Battle

		if(status.character.dear <= 1) {
			// Uses the same dear threshold as Awake's choice of the fixed enemy set.
			status.script.NextTalk("チュートリアル戦闘開始");
		} else {
			status.script.NextTalk("戦闘開始");
		}
	}

	/// <summary>
	/// Every check uses GetKey, so each action repeats on every frame its key is held.
	/// </summary>
	private void Update() {
		if (Input.GetKey(KeyCode.Return)) {
			GameManager.thisInstance.ChangeScene("Scene_Load");
		}

		// BattleStatus演出用Defaultキー
		if (Input.GetKey(KeyCode.V)) {
			// Each frame the key is held replaces the shown effect with a new one; N removes it.
			DrawBattleStatusEffect(BattleState.NORMAL_BATTLE_START);
		}
		if (Input.GetKey(KeyCode.B)) {
			DrawBattleStatusEffect(BattleState.PLAYER_TURN);
		}
		if (Input.GetKey(KeyCode.N)) {
			DrawBattleStatusEffect();
		}

		// 敵全体にダメージ
		if(Input.GetKey(KeyCode.F)) {
			// Passes attack, accuracy and critical of 10000 to all enemies at once; R below does
			// the same to the character.
			objBattleStatus.GetComponent<BattleStatus>().model.all_enemies.Attacked(your_attack:10000, your_accuracy:10000, your_critical:10000);
		}

		// 自身にダメージ
		if(Input.GetKey(KeyCode.R)) {
			objBattleStatus.GetComponent<BattleStatus>().model.character.Attacked(your_attack:10000, your_accuracy:10000, your_critical:10000);
		}
	}

    //表示用BattleStatus
    public enum BattleState{NORMAL_BATTLE_START, NORMAL_BATTLE_END, SPECIAL_BATTLE_START, SPECIAL_BATTLE_END, PLAYER_TURN, ENEMY_TURN};

    /// <summary>
    /// Maps the state to a sprite path under images/UI/UI_Battle, then replaces the shown effect
    /// with a fresh BattleStatusEffect prefab. The new effect sits at the system UI's position with
    /// unit scale.
    /// </summary>
    public void DrawBattleStatusEffect(BattleState turn){
    	string image_sprite = string.Empty;
    	switch(turn) {
    		case BattleState.NORMAL_BATTLE_START:
					image_sprite = "images/UI/UI_Battle/pop_battle_start";
    			Debug.Log("NORMAL_BATTLE_START");
    			break;
    		case BattleState.NORMAL_BATTLE_END:
					image_sprite = "images/UI/UI_Battle/pop_battle_end";
    			Debug.Log("NORMAL_BATTLE_END");
    			break;
    		case BattleState.SPECIAL_BATTLE_START:
					image_sprite = "images/UI/UI_Battle/pop_special_battle_start";
    			Debug.Log("SPECIAL_BATTLE_START");
    			break;
    		case BattleState.SPECIAL_BATTLE_END:
					image_sprite = "images/UI/UI_Battle/pop_special_battle_end";
    			Debug.Log("SPECIAL_BATTLE_END");
    			break;
    		case BattleState.ENEMY_TURN:
					image_sprite = "images/UI/UI_Battle/enemy_turn";
    			Debug.Log("ENEMY_TURN");
    			break;
    		case BattleState.PLAYER_TURN:
					image_sprite = "images/UI/UI_Battle/player_turn";
    			Debug.Log("PLAYER_TURN");
    			break;
    	}

    	// Replaces any effect still shown: the previous instance is destroyed.
    	Destroy(objBattleStatusEffect);
    	objBattleStatusEffect = Instantiate(Resources.Load("BattleScene/Prefab/BattleStatusEffect")) as GameObject;
			objBattleStatusEffect.transform.SetParent(objSystemUi.transform);
			objBattleStatusEffect.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(image_sprite);
			objBattleStatusEffect.transform.position  = objSystemUi.transform.position;
			objBattleStatusEffect.transform.localScale = Vector3.one;
			// overrideSorting lets the effect's own Canvas set its draw order instead of
			// inheriting its parent's.
			objBattleStatusEffect.GetComponent<Canvas>().overrideSorting = true;
    }

    /// <summary>
    /// Removes the shown effect; objBattleStatusEffect keeps referring to the destroyed object
    /// until the next call with a state replaces it.
    /// </summary>
    public void DrawBattleStatusEffect() {
    	Destroy(objBattleStatusEffect);
    }

    /// <summary>
    /// Spawns the scene object for an enemy already added to status, so status.enemies[enemy_id]
    /// must exist. The object is named by its id, offset within the enemy window, given the enemy's
    /// image and given an HP gauge kept in step the same way as the character's.
    /// </summary>
    public void createEnemyObject(string enemy_id, Maiden.Status.BattleStatus status){
      GameObject objEnemy = Instantiate(Resources.Load("BattleScene/Prefab/Enemy")) as GameObject;
     	objEnemy.name = enemy_id;
      objEnemy.transform.parent = objEnemyWindow.transform;
      Vector3 winPos = objEnemyWindow.transform.position;
      // World position is the window's position plus the id's offset; for example, id "1" in a
      // window at (100, 50, 0) goes to (85, 50, 0).
      objEnemy.transform.position = new Vector3(winPos.x + ENEMY_POSITION[enemy_id][0], winPos.y + ENEMY_POSITION[enemy_id][1], winPos.z + ENEMY_POSITION[enemy_id][2]);
      objEnemy.transform.localScale = Vector3.one;

      string ENEMY_IMAGE = status.enemies[enemy_id].image;

			objEnemy.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("images/Enemy/"+ENEMY_IMAGE);

      HPGauge gauge = objEnemy.GetComponentInChildren<HPGauge>();
      status.enemies[enemy_id].OnHPChange += gauge.OnHPChange;
      status.enemies[enemy_id].OnMaxHPChange += gauge.OnMaxHPChange;

      gauge.GaugeMax = status.enemies[enemy_id].max_hp;
      gauge.GaugeNum = status.enemies[enemy_id].hp;

      Debug.Log("create " + objEnemy.name + ": " +objEnemy.transform.position);
    }

	/// <summary>
	/// Handles the script's end event: a win stores and saves the results, and a loss shows the
	/// lose window under its parent.
	/// </summary>
	private void EndBattle() {
		if(status.battle_result == Maiden.Status.BattleStatus.BattleResultType.Win) {
	        Debug.Log("Win");
		} else {
			Debug.Log("Lose");
		}

		// 残り処理を行い終えたら、戦闘シーンを終了させる
		if(status.battle_result == Maiden.Status.BattleStatus.BattleResultType.Win) {
			// 戦闘結果を保存
			var script_entry_frequency_sets = ScriptEntryFrequencySets.LoadDefault(reload: false);
			FrequencySetsList frequency_sets_list = status.character.skill.skill_frequency_sets_list;

			BattleResults battle_result = new BattleResults();
			battle_result.status = status.Snapshot();
			battle_result.skill_history = status.character.skill.history;
			battle_result.user_action_log = status.script.user_action_log;
			// Only the first frequency sets in the character's list are kept, and SaveBattleResult
			// adds this battle's skill counts to them.
			battle_result.character_skill_frequency_sets = frequency_sets_list[0];
			battle_result.script_entry_frequency_sets = script_entry_frequency_sets;

			battle_result.conditions = status.conditions;
			battle_result.current_dear_experience = status.character.dear_exp;
			battle_result.talk_count = status.character.talked_count;
			// storyNumber must be read from the arguments before loadingObject is replaced just
			// below.
			battle_result.storyNumber = ((LoadingManager.BattleStatusArguments)GameManager.thisInstance.loadingObject).storyNumber;

			GameManager.thisInstance.loadingObject = battle_result;

			// Disposeを呼んで繋がりの解消
			status.Dispose();

			// SaveBattleResult reads battle_result back from loadingObject, so it has to run after
			// that assignment.
			SaveBattleResult();

			// 戦闘結果演出を挿入するために、ユニティのオブジェクトのOnDestroyメソッドから動かす
			GameObject objEndEffect = Instantiate(Resources.Load("BattleScene/Prefab/EndEffect")) as GameObject;
			// EndEffect's OnDestroy changes the scene to Scene_Result, so the result scene loads
			// once this object is destroyed.
			objEndEffect.transform.SetParent(objCharacterHPGauge.transform);
		} else {
			GameObject objLoseWindow = Instantiate(Resources.Load("BattleScene/Prefab/LoseWindow")) as GameObject;
			// Passing worldPositionStays as false keeps the prefab's local layout under its new
			// parent.
			objLoseWindow.transform.SetParent(objLoseWindowParent.transform, false);
		}
	}

	/// <summary>
	/// Carries a won battle's data to the next scene through GameManager's loadingObject;
	/// storyNumber is null when the arguments had none.
	/// </summary>
	public class BattleResults {
		public Maiden.Status.StatusSnapshot status { get; set; }
		public Maiden.Skill.SkillRunHistory skill_history { get; set; }
		public Maiden.Script.UserScriptActionLog user_action_log { get; set; }
		public Maiden.FrequencySets character_skill_frequency_sets { get; set; }
		public Maiden.FrequencySets script_entry_frequency_sets { get; set; }
		public Maiden.Condition.StatusConditions conditions { get; set; }
		public int current_dear_experience { get; set; }
		public int talk_count { get; set; }
		public int? storyNumber { get; set; }
	}

	/// <summary>
	/// Counts this battle's command choices and used skills as frequency sets under the battle's
	/// conditions. It adds each set to the one carried over from before the battle and writes the
	/// sums to persistentDataPath through DataHandler.
	/// </summary>
	public void SaveBattleResult() {
		// 更新するデータの一覧を取得
		BattleResults battle_result = (BattleResults)GameManager.thisInstance.loadingObject;


		// 選択統計情報を更新
		// 入れ換えるデータのFrequencySetsを計上
		var command_log_entry_ids = new HashSet<string>{
			"攻撃",
			"スキル",
			"会話"
		};

		// Only Choice actions whose entry_id is one of the three command ids count, and every
		// other log entry adds nothing.
		UserScriptActionLog choice_selection_log = battle_result.user_action_log.Where(delegate(UserScriptActionLogEntry log_entry) {
			return log_entry.action == UserScriptAction.Choice && command_log_entry_ids.Contains(log_entry.entry_id);
		});

		FrequencySets current_battle_frequency_sets = choice_selection_log.GetFrequencySets(battle_result.conditions);
		FrequencySets character_skill_frequency_sets = battle_result.skill_history.GetFrequencySets(battle_result.conditions);

		// 編集したFrequencySetsを保存
		DataHandler.PutFromObject(
			"script_entry_frequency_sets.json",
			(current_battle_frequency_sets + battle_result.script_entry_frequency_sets).Raw(),
			"persistentDataPath"
		);
		DataHandler.PutFromObject(
			"character_used_skill_frequency_sets",
			(character_skill_frequency_sets + battle_result.character_skill_frequency_sets).Raw(),
			"persistentDataPath"
		);

		// 書き込んだFrequencySetsを出力する
		Debug.Log("条件\n"+battle_result.conditions.ToString());
		Debug.Log("コマンド選択統計\n"+current_battle_frequency_sets.ToString());
		Debug.Log("スキル選択統計\n"+character_skill_frequency_sets.ToString());
	}
}
