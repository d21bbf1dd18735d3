/*
 * Story progress counter for the debug screen. The number property redraws the Text on every set,
 * Start seeds it from the default character's story_progress, the buttons step it by one, and save
 * writes it back to the default character.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShortStorySaveData : MonoBehaviour
{
	//会話パターンの表示テキストオブジェクト
	public GameObject objNumberText;
	//会話パターンの表示テキスト
	private Text numberText;

	//ストーリー進行度の変数
	private int _number;

    public int number
    {
        get
        {
            return _number;
        }
        set
        {
            _number = value;
            updateText();
        }
    }

	// Use this for initialization
	void Start ()
	{
        number = Maiden.Status.Master.Character.LoadDefault(false).story_progress;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	//テキストを更新する関数
	private void updateText()
	{
		// Fetched on first use because the setter, and so this method, first runs from Start.
		if(numberText == null)
		{
			numberText = objNumberText.GetComponent<Text>();
		}
		numberText.text = string.Empty + number;
	}

	//プラスボタンがクリックされた時のメソッド
	public void onClickPlusButton()
	{
		number += 1;
	}

	//マイナスボタンが押された時のメソッド
	public void onClickMinusButton()
	{
        number -= 1;
	}

	//決定ボタンが押された時のメソッド
	public void onClickSaveButton()
	{
        Maiden.Status.Master.Character.LoadDefault(false).story_progress = number;
        Maiden.Status.Master.Character.SaveDefault(false);
 	}

}
