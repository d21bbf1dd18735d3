/*
 * Swaps a character's face sprite by expression. Start shows the default face, the left and right
 * arrow keys step one expression up or down within DEFAULT to ITA, and both ChangeFace overloads
 * end in the one that loads the sprite from Resources; the string overload maps an expression ID
 * through surfaceId, whose order matches the enum.
 */
using UnityEngine;
using System.Globalization;

public class FaceChange : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        faceType = FACE_TYPE.DEFAULT;
        ChangeFace("lumi", faceType);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (faceType < FACE_TYPE.ITA)
            {
                faceType = faceType + 1;
                ChangeFace("lumi", faceType);
            }
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (faceType > FACE_TYPE.DEFAULT)
            {
                faceType = faceType - 1;
                ChangeFace("lumi", faceType);
            }
        }
    }

    public enum FACE_TYPE
    {
        DEFAULT,

        TSUN,
        BIOKO,
        HORE,
        EMI,
        TERE,
        DOYA,
        ITA,

        /// <summary>
        /// Not an expression: its value 8 is the count of expressions and bounds the ID lookup.
        /// </summary>
        MAX,
    };
    /// <summary>
    /// 顔を変える
    /// </summary>
    /// <param name="characterName">キャラクター名(小文字)　例:lumi</param>
    /// <param name="type">顔の表情タイプ</param>
    public void ChangeFace(string characterName, FACE_TYPE type)
    {
        // For lumi and TSUN the path becomes images/Character/Lumi/Face/Lumi_face_tsun; the
        // title-casing uses the current culture.
        faceType = type;

        // キャラクタ名は先頭大文字にしておく
        string name = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(characterName);

        // 顔の表情ファイル名取得
        string faceName = name + "_face_" + faceType.ToString().ToLower();
        // リソースへのパス
        string path = "images/Character/" + name + "/Face/" + faceName;

        // 表情変更
        GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(path);
    }

    public void ChangeFace(string id)
    {
        Debug.Log("ChangeFace: " + id);
        for (int i = 0; i < (int)FACE_TYPE.MAX; ++i)
        {
            // An ID not in the array leaves the face unchanged; the second entry, for example,
            // selects TSUN.
            if (surfaceId[i] == id)
            {
                ChangeFace("lumi", (FaceChange.FACE_TYPE)i);
                break;
            }
        }
    }
    /// <summary>
    /// 現在の表情タイプ
    /// </summary>
    private FACE_TYPE faceType;

    /// <summary>
    /// 表情IDの配列
    /// </summary>
    private string[] surfaceId = 
    {
        "素",
        "つん",
        "びおこ",
        "ほれ",
        "笑み",
        "照れ",
        "どや",
        "痛い",
    };
}
