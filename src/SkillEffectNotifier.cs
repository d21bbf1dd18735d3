/*
 * Links a skill effect object to the battle status model so the battle script moves on when the
 * effect ends.
 */
using UnityEngine;
using Maiden.Status;

public class SkillEffectNotifier : MonoBehaviour
{
    Maiden.Status.BattleStatus modelBattleStatus;

    // Use this for initialization
    void Start()
    {
        modelBattleStatus = GameObject.Find("BattleStatus").GetComponent<BattleStatus>().model;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 演出終了時に呼び出し
    /// </summary>
    void endEffect()
    {
        Debug.Log("endEffect");
        Debug.Log(modelBattleStatus.battle_result != Maiden.Status.BattleStatus.BattleResultType.Unknown);
        Debug.Log(modelBattleStatus.battle_ended);

        // The script advances only while the battle is still running; the object is destroyed
        // either way.
        if (!modelBattleStatus.battle_ended)
        {
            modelBattleStatus.script.ProgramJump();
        }
        Destroy(gameObject);
    }
}
