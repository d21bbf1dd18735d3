/*
 * Plays one short story chapter, chosen by the arguments that GameManager carries from the
 * previous scene. It builds a StoryStatus with the battle's conditions and loads the chapter's
 * script into it. It then turns the script's events into text, choices, face, background and
 * music. Taps and choices go back into the script, and the EndStory event stores the last
 * background and changes scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Maiden.Script;
using Maiden.Status;
using Maiden.Status.SpecificStatus;

/// <summary>
/// Plays one chapter of the short stories, then goes on to the scene named in the arguments.
/// </summary>
public class ShortStoryManager : MonoBehaviour
{
    public GameObject objCharTalk;
    public GameObject[] objChoices;
    public GameObject objFaceChange;
    public GameObject objBG;

    HasStoryNumberArguments storyArguments;
    StoryStatus status;

    // Use this for initialization
    void Start()
    {
        // The loading object must be a HasStoryNumberArguments, or this cast throws.
        storyArguments = (HasStoryNumberArguments)GameManager.thisInstance.loadingObject;

        // 条件はバトルと同じものを使う
        status = new StoryStatus(
            null,
            Maiden.Status.BattleStatus.BattleStatusConditions.LoadDefault(reload: false)
        );
        // storyNumber indexes the list from StoryScripts.LoadDefault, so it must lie within that
        // list.
        status.script = new ScriptStatus(status, StoryScripts.LoadDefault()[(int)storyArguments.storyNumber]);
        status.Setup();

        status.script.OnScriptChange += (script) => objCharTalk.GetComponent<Text>().text = script ?? string.Empty;
        status.script.OnChoicesChange += ChangeChoices;
        status.script.OnSurfaceChange += (surface_id) => objFaceChange.GetComponent<FaceChange>().ChangeFace(surface_id);
        // Backgrounds are sprites under images/UI/UI_ShortStory; a name with no such sprite leaves
        // the image's sprite null.
        status.script.OnBackgroundChange += (background) => {
            objBG.GetComponent<Image>().sprite = Resources.Load("images/UI/UI_ShortStory/" + background, typeof(Sprite)) as Sprite;
        };
        // Both the script and the status can change the music, and both go through ChangeBGM.
        status.script.OnBGMChange += ChangeBGM;
        status.OnBGMIDChange += ChangeBGM;
        status.script.OnEvent += (event_type) => {
            if (event_type == ScriptStatus.EventType.EndStory)
            {
                // 最後の背景をバトルに引き継ぐ
                storyArguments.lastBackground = status.script.background;
                GameManager.thisInstance.ChangeScene(storyArguments.NextSceneForShortStoryScene);
            }
        };

        // Every choice is hidden and every handler is attached before NextTalk starts the script,
        // so the events of its first step reach the UI.
        ChangeChoices(null);
        status.script.NextTalk("開始");
    }

    void OnDestroy()
    {
        // 再生中のスクリプトを止める
        if (status != null) status.Dispose();
    }

    void ChangeChoices(ChoiceDataList choices)
    {
        for (int i = 0; i < objChoices.Length; i++)
        {
            // With three slots and two choices, slots 0 and 1 show their labels and slot 2 is
            // hidden; null hides all of them.
            bool shown = choices != null && i < choices.Count;
            objChoices[i].SetActive(shown);
            if (shown) objChoices[i].GetComponentInChildren<Text>().text = choices[i].label;
        }
    }

    void ChangeBGM(string bgm)
    {
        // A null or empty name stops the music instead of playing a track.
        if (string.IsNullOrEmpty(bgm))
        {
            GameManager.thisInstance.soundManager.StopBGM();
        }
        else
        {
            GameManager.thisInstance.soundManager.PlayBGM(bgm);
        }
    }

    /// <summary>
    /// 会話ウィンドウがタップされたとき
    /// </summary>
    public void TalkTapped()
    {
        status.script.TalkTapped();
    }

    /// <summary>
    /// 選択肢が選ばれたとき
    /// </summary>
    public void ChoiceSelect(int index)
    {
        status.script.ChoiceSelect(index);
    }
}
