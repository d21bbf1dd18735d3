/*
 * Prepares everything the next scene needs and then moves on to it. LoadBattleScene creates a
 * BattleStatusArguments and publishes it on GameManager.loadingObject. It loads default tables,
 * scripts and statuses, applies any cheat overrides from GameManager.cheatData, picks the next
 * scene and fills in the skill frequency sets. Only when all of that finishes does it set
 * canSceneChange, and Update then asks GameManager to change scene.
 */
using Maiden;
using Maiden.Dear;
using Maiden.Quest;
using Maiden.Script;
using Maiden.Skill;
using BattleStatusConditions = Maiden.Status.BattleStatus.BattleStatusConditions;
using Maiden.Status.Master;
using MiniJSON;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using UnityEngine;

public class LoadingManager : MonoBehaviour
{

    /// <summary>
    /// Bundle handed to the following scene through GameManager.loadingObject; LoadBattleScene
    /// fills in each of its fields.
    /// </summary>
    public class BattleStatusArguments : HasStoryNumberArguments
    {
        public Dictionary<string, object> initial_status;
        public Quest quest;
        public object character_normal_attack_skill_frequency_sets;
        public object character_skill_frequency_sets_list;
        public List<object> enemies_normal_attack_skill_frequency_sets;
        public System.Random random;
        public int? storyNumber { get; set; }
        public string NextSceneForShortStoryScene { get; set; }
        public string lastBackground { get; set; }
    }

    bool canSceneChange = false;
    string nextScene;

    // Use this for initialization
    void Start()
    {
        LoadBattleScene();
    }

    void LoadBattleScene()
    {
        BattleStatusArguments loadingObject = new BattleStatusArguments();
        GameManager.thisInstance.loadingObject = loadingObject;

        // Created without an explicit seed, so it is seeded from the system clock.
        loadingObject.random = new System.Random();

        //経験値テーブルのロード
        DearExperienceTable.LoadDefault();

        //スクリプトのロード
        BattleScriptEntries.LoadDefault();
        StoryScripts.LoadDefault();

        //バトルステータスの受け皿のロード
        BattleStatusConditions.LoadDefault();

        //ステータスのロード
        if (GameManager.thisInstance.cheatData.CharacterStatus != null)
        {
            // A cheat character replaces the file load and is rebuilt from the cheat status's
            // Raw() data.
            Character.current = new Character(GameManager.thisInstance.cheatData.CharacterStatus.Raw());
        }
        else
        {
            Character.LoadDefault("character_battle_status.json", true);
        }
        if (GameManager.thisInstance.cheatData.EnemyStatus != null)
        {
            // Loaded first so that the later LoadDefault calls keep the cheat enemies as current.
            Enemies.LoadDefault("enemy_battle_status.json", true);
            Enemies.current = GameManager.thisInstance.cheatData.EnemyStatus;
        }
        else
        {
            Enemies.LoadDefault("enemy_battle_status.json", true);
        }
        // Must follow the status loading above, because the quest is chosen from
        // Character.current.
        var quest = Quests.Quest(Character.current);
        loadingObject.quest = quest;

        //モードによってシーン遷移先を変える
        loadingObject.storyNumber = quest.Chapter();
        // A cheat story number overrides the quest chapter and is cleared once used, so the next
        // load goes back to the quest's chapter. Example: a cheat value of 3 gives storyNumber 3
        // on this run, and the quest's chapter on the following run.
        if (GameManager.thisInstance.cheatData.storyNumber != null)
        {
            //本編選択時はquestの挙動を無視してランダム選択のストーリーをロード
            //ただし、ランダム選択のストーリーは実装されていないので強制的にクエストを攻略している物にする
            loadingObject.storyNumber = GameManager.thisInstance.cheatData.storyNumber;
            GameManager.thisInstance.cheatData.storyNumber = null;
        }
        // A story number routes through Scene_ShortStory, which is given Scene_Battle as its next
        // scene just below; with no story number the load goes straight to battle.
        if (loadingObject.storyNumber != null)
        {
            //本編ショートストーリー
            nextScene = "Scene_ShortStory";
        }
        else
        {
            //クエスト
            nextScene = "Scene_Battle";
        }
        loadingObject.NextSceneForShortStoryScene = "Scene_Battle";

        //スキル発動頻度の目安のロード
        var character_skill_frequency_sets = DataHandler.GetToObject(
            "character_skill_frequency_sets1.json");
        var character_skill_frequency_sets2 = DataHandler.GetToObject(
            "character_skill_frequency_sets2.json");
        var character_skill_frequency_sets3 = DataHandler.GetToObject(
            "character_skill_frequency_sets3.json");
        // Index 0 of this list is the slot ReplaceSkillFrequency overwrites; indexes 1 and 2 keep
        // the file data.
        loadingObject.character_skill_frequency_sets_list = new List<object>() {
            character_skill_frequency_sets,
            character_skill_frequency_sets2,
            character_skill_frequency_sets3
        };
        loadingObject.character_normal_attack_skill_frequency_sets =
            DataHandler.GetToObject("character_normal_attack_skill_frequency_sets.json");
        loadingObject.enemies_normal_attack_skill_frequency_sets = Enumerable.Repeat(
            DataHandler.GetToObject("enemy_normal_attack_skill_frequency_sets.json"), 1).ToList();

        //スクリプトの基本集合のロード
        ScriptEntryFrequencySets.LoadDefault(reload: true);

        //スクリプトの基本集合と特定発生集合のインスタンスの一括生成
        CharacterNormalAttackSkills.LoadDefault();
        CharacterSkills.LoadDefault();
        EnemyNormalAttackSkills.LoadDefault();

        //スキルの手動指定の上書き
        if (GameManager.thisInstance.cheatData.SkillSelectJsonPath != null)
        {
            var skill_frequencies = DataHandler.GetToObject(GameManager.thisInstance.cheatData.SkillSelectJsonPath);
            // The cheat file must decode to a JSON object with a "skills" entry. Otherwise the
            // cast or the key lookup throws, and canSceneChange stays false.
            this.ReplaceSkillFrequency(loadingObject.character_skill_frequency_sets_list, ((Dictionary<string, object>)skill_frequencies)["skills"]);
            this.canSceneChange = true;
        }
        else
        {
            // Saved used-skill frequencies from the persistentDataPath root replace slot 0 when
            // the file exists. A missing file (FileNotFoundException or IsolatedStorageException)
            // keeps the defaults and loading still completes. Any other exception escapes before
            // the flag is set.
            try
            {
                var skill_frequencies = DataHandler.GetToObject(
                    "character_used_skill_frequency_sets", "persistentDataPath");
                this.ReplaceSkillFrequency(loadingObject.character_skill_frequency_sets_list, skill_frequencies);
            }
            catch (FileNotFoundException)
            {
            }
            catch (IsolatedStorageException)
            {
            }

            this.canSceneChange = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is set only at the end of LoadBattleScene, so the scene changes only after all
        // data is in place; while it is set, the change is requested on each frame.
        if (canSceneChange)
        {
            ChangeSceneToNext();
        }
    }

    /// <summary>
    /// Change the scene to the next scene.
    /// </summary>
    void ChangeSceneToNext()
    {
        GameManager.thisInstance.ChangeScene(nextScene);
    }

    /// <summary>
    /// Overwrites element 0 in place, so the change lands in the same list object that
    /// loadingObject already holds. The first argument must be a List&lt;object&gt;, or the cast
    /// throws.
    /// </summary>
    void ReplaceSkillFrequency(object character_skill_frequency_sets_list_obj, object skill_frequency_sets)
    {
        //スキル発動頻度の目安の置き換え
        Debug.Log("skill_frequencies:\n" +
                  Json.Serialize(skill_frequency_sets));
        ((List<object>)character_skill_frequency_sets_list_obj)[0] = skill_frequency_sets;
        Debug.Log("character_skill_frequency_sets_list:\n" +
                  Json.Serialize(character_skill_frequency_sets_list_obj));
    }

}
