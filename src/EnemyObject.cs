/*
 * Drives one enemy in battle, keyed everywhere by its GameObject name. Start reads the shared
 * battle status model and skill manager and registers its position; each frame Update checks the
 * model for a knockout, retargets the character to a random surviving enemy, then fades the image
 * and destroys the object, while the cursor follows whichever enemy is targeted.
 */
using UnityEngine;
using System.Linq;

public class EnemyObject : MonoBehaviour
{
    public GameObject
        objTargetCursor;

    private Maiden.Status.BattleStatus status;
    private SkillManager skillManager;
    public GameObject objEnemyImage;
    public GameObject objHPBar;
    /// <summary>
    /// Set on the first knocked-out frame so the retarget runs once while the fade goes on every
    /// later frame.
    /// </summary>
    private bool DeathFlag = false;

    // Use this for initialization
    void Start () {
        status = GameObject.Find("BattleStatus").GetComponent<BattleStatus>().model;
        skillManager = GameObject.Find("SkillManager").GetComponent<SkillManager>();

        SetActiveTargetCursor();

        // Managerに自分の位置を登録
        skillManager.AddEnemyPosition(name, transform.position);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // 死んでたら敵のリストから削除＆敵の画像薄くしてく
        if (status.enemies[name].knocked_out && !DeathFlag)
        {
            skillManager.RemoveEnemyPosition(name);

            Debug.Log(name + " is Knocked out.");
            // 生きてる敵の中からランダムで対象変える
            var enemies = status.enemies.Where(enemy => enemy.Value.knocked_out == false);
            if (enemies.Count() != 0)
            {
                // Random.Range with ints excludes the max, so the index stays inside the surviving
                // list.
                string target = enemies.ElementAt(UnityEngine.Random.Range(0, enemies.Count())).Key;
                status.character.SetTarget(target, false);
                Debug.Log("New Target: " + target);

                // HPバー消す
                Destroy(objHPBar);
            }

            // フラグ変えて消すのを永続化させる
            DeathFlag = true;
        }

        // フラグたってたら画像を消していく
        if (DeathFlag)
        {
            Color color = objEnemyImage.GetComponent<UnityEngine.UI.Image>().color;
            // Alpha drops 0.01 per frame, so a fully opaque image is gone after about 100 frames.
            color.a -= 0.01f;
            objEnemyImage.GetComponent<UnityEngine.UI.Image>().color = color;

            if (color.a <= 0.0f)
            {
                Destroy(transform.gameObject);
            }
        }

        SetActiveTargetCursor();
    }

    public void OnClick()
    {
        Debug.Log("Old Target : " + status.character.target);
        status.character.SetTarget(name, false);
        Debug.Log("New Target : " + name);

        SetActiveTargetCursor();
    }

    private void SetActiveTargetCursor()
    {
        // Shown only when the character's current target equals this object's name.
        objTargetCursor.SetActive(status.character.target == name);
    }
}
