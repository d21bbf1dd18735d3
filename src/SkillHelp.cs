using UnityEngine;

/// <summary>
/// Help button that sends its serialized No to the battle script as a description choice.
/// </summary>
public class SkillHelp : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public GameObject objTalkManager;

    [SerializeField]
    private int No;

    public void OnClick()
    {
        objTalkManager.GetComponent<TalkManager>().modelBattleStatus.script.ChoiceDescriptionSelect(No);
    }
}
