/*
 * Forwards a talk tap to the battle script, then reads the script's current choices and logs them.
 */
using UnityEngine;

using Maiden.Status;
using Maiden.Script;

public class Talk : MonoBehaviour {

	public GameObject objBattleStatus;
    public GameObject objTalkManager;
	Maiden.Status.BattleStatus modelBattleStatus;

	// Use this for initialization
	void Start () 
	{
		modelBattleStatus = objBattleStatus.GetComponent<BattleStatus>().model;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		modelBattleStatus.script.TalkTapped();

        // Choices are read through the TalkManager's own battle model, not through
        // modelBattleStatus above.
        ChoiceDataList choices =objTalkManager.GetComponent<TalkManager>().modelBattleStatus.script.choices;

        Debug.Log("choices:" + objTalkManager.GetComponent<TalkManager>().modelBattleStatus.script.choices);

        // The count is logged only when the list exists and holds at least one choice.
        if (choices != null && objTalkManager.GetComponent<TalkManager>().modelBattleStatus.script.choices.Count != 0)
        {
            Debug.Log("choices.Count" + objTalkManager.GetComponent<TalkManager>().modelBattleStatus.script.choices.Count);
        }

	}


}
