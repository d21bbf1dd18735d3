using UnityEngine;
using UnityEngine.UI;
using Maiden.Script;
using Maiden.Status.Master;

/// <summary>
/// Lists the short stories that the player's story progress has opened, one button per chapter.
/// </summary>
public class ShortStoryCollectionManager : MonoBehaviour
{
    /// <summary>
    /// Index = chapter; each holds a Text for the title.
    /// </summary>
    public GameObject[] objStories;

    // Use this for initialization
    void Start()
    {
        StoryScripts stories = StoryScripts.LoadDefault().OpenedStories(Character.LoadDefault().status);
        for (int i = 0; i < objStories.Length; i++)
        {
            bool opened = i < stories.Count && stories[i] != null;
            objStories[i].SetActive(opened);
            if (opened) objStories[i].GetComponentInChildren<Text>().text = stories[i].title;
        }
    }

    /// <summary>
    /// 選んだストーリーを再生して、この画面に戻る
    /// </summary>
    public void ChooseStory(int storyNumber)
    {
        LoadingManager.BattleStatusArguments loadingObject = new LoadingManager.BattleStatusArguments();
        loadingObject.storyNumber = storyNumber;
        loadingObject.NextSceneForShortStoryScene = "Scene_ShortStoryCollection";
        GameManager.thisInstance.loadingObject = loadingObject;
        GameManager.thisInstance.ChangeScene("Scene_ShortStory");
    }

    public void OnClickBack()
    {
        GameManager.thisInstance.ChangeScene("Scene_MyPage");
    }
}
