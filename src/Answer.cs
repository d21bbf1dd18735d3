/*
 * Manages one answer slot of the battle talk. It fills its text, shows or hides the next mark, and
 * lays a layer's Deactivate image over slots other than the chosen one. On click it reports its
 * index No to TalkManager and to the battle script.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * 回答選択肢の１つを管理するスクリプト
 * 子にCommand、Talk、Skill、SkillHelpのレイヤーと回答テキストを持つ
*/
public class Answer : MonoBehaviour
{
	public GameObject objTalkManager;
	//回答テキストのオブジェクト
	public GameObject objText;
	//NEXTの点滅sprite
	public GameObject objAnswerNextSprite;

	//選択肢の番号
	[SerializeField]
	private int No;

	//表示中のDeactivate画像
	private GameObject objDeactivate;

	public void setText(string text)
	{
		objText.GetComponent<Text>().text = text;
	}

	public void setNo(int no)
	{
		No = no;
	}

	//選ばれなかった回答に、表示中のレイヤーのDeactivate画像をかぶせる
	public void EnableDeactivate(int no, string layer)
	{
		// Clearing first keeps at most one overlay per slot, and the chosen slot (no equals No) is
		// left with none.
		DisableDeactivate();
		if (no == No) return;
		objDeactivate = transform.Find(layer).Find("Deactivate").gameObject;
		objDeactivate.SetActive(true);
	}

	public void DisableDeactivate()
	{
		if (objDeactivate != null) objDeactivate.SetActive(false);
		objDeactivate = null;
	}

	public void EnableAnswerNextSprite()
	{
		objAnswerNextSprite.SetActive(true);
	}

	public void DisableAnswerNextSprite()
	{
		objAnswerNextSprite.SetActive(false);
	}

	//回答がクリックされたとき、番号を選択肢として送る
	public void OnClick()
	{
		TalkManager talkManager = objTalkManager.GetComponent<TalkManager>();
		talkManager.EnableHighlightAnswer(No);
		talkManager.modelBattleStatus.script.ChoiceSelect(No);
	}
}
