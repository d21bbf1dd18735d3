using UnityEngine;
using UnityEngine.UI;
using System;
using Maiden.Dear;
using Maiden.Status.Master;

/// <summary>
/// Scene_Result: gives the won battle's dear experience that BattleManager hands on through
/// loadingObject, and shows its base, bonus and sum in the objects that ResultEffect reveals.
/// </summary>
public class ResultManager : MonoBehaviour
{
    public GameObject objGetPoint;
    public GameObject objGetBonus;
    public GameObject objSumPoint;

    // Use this for initialization
    void Start()
    {
        BattleManager.BattleResults battle_result = (BattleManager.BattleResults)GameManager.thisInstance.loadingObject;

        // 基本値と会話回数のボーナス係数から獲得経験値を計算
        int dear_experience_base = DearExperience.BattleResultDearExperienceBase();
        decimal bonus_rate = DearExperience.BattleResultBonusRate(battle_result.talk_count);
        int dear_experience = Convert.ToInt32(bonus_rate * dear_experience_base);

        objGetPoint.GetComponent<Text>().text = dear_experience_base.ToString();
        objGetBonus.GetComponent<Text>().text = "x" + bonus_rate;
        objSumPoint.GetComponent<Text>().text = dear_experience.ToString();

        // 経験値とストーリー進行度を保存
        Character character = Character.LoadDefault();
        character.dear_exp = battle_result.current_dear_experience + dear_experience;
        if (battle_result.storyNumber != null)
        {
            character.story_progress = (int)battle_result.storyNumber;
        }
        Character.SaveDefault();
    }
}
