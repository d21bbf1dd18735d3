/*
 * Sets up the my-page screen. It keeps the home BGM playing, titles the room with the saved user
 * name, shows a random greeting line and opens the tutorial on a first visit. The button handlers
 * only ask GameManager for a scene change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Maiden;
using Maiden.Status.Master;

public class MyPageManager : MonoBehaviour
{
    public AudioClip BGM;

    public GameObject objRoomText;
    public GameObject objBalloonText;
    public GameObject objTutorialParent;

    Text roomText;
    Text balloonText;

    static List<string> mypageScripts;

    // Use this for initialization
    void Start()
    {

        roomText = objRoomText.GetComponent<Text>();
        balloonText = objBalloonText.GetComponent<Text>();

        var oldBGM = GameManager.thisInstance.soundManager.BGM.clip;
        // Starts the track only if a different clip, or none, is loaded, so returning here does
        // not restart the home BGM.
        if (oldBGM == null || oldBGM.name != "2_home")
        {
            GameManager.thisInstance.soundManager.PlayBGM("2_home");
        }

        Character character = Character.LoadDefault();
        string userName = character.user_name;
        roomText.text = userName + "の部屋";

        // Static cache: the file is read and the user name substituted into each line only on the
        // first visit in a run.
        if (mypageScripts == null)
        {
            mypageScripts = ((List<object>)DataHandler.GetToObject("mypage_scripts.json")).Select(
                                (object script) => ((string)script).Replace("奈良阪", userName)
                            ).ToList();
        }
        OnNextScript();

        // A negative progress value marks a first visit. It is set to 0 and saved before the
        // tutorial opens, so the tutorial appears only once.
        if (character.story_progress < 0)
        {
            character.story_progress = 0;
            Character.SaveDefault();
            ShowTutorialDialog();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickQuest()
    {
        GameManager.thisInstance.ChangeScene("Scene_Load");
    }

    ////デバッグ用
    public void onClickCheat()
    {
        GameManager.thisInstance.ChangeScene("Scene_Cheat");
    }

    public void onClickShortStory()
    {
        GameManager.thisInstance.ChangeScene("Scene_ShortStoryCollection");
    }

    /// <summary>
    /// 次のセリフを表示
    /// </summary>
    public void OnNextScript()
    {
        // ランダムに表示
        balloonText.text = mypageScripts[Random.Range(0, mypageScripts.Count)];
    }

    /// <summary>
    /// チュートリアルの表示
    /// </summary>
    public void ShowTutorialDialog()
    {
        GameObject obj = Instantiate(Resources.Load("Common/Tutorial")) as GameObject;
        obj.transform.SetParent(objTutorialParent.transform, false);
    }

}
