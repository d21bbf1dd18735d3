/*
 * Dear point counter for the debug screen: it starts from the default character's dear value,
 * moves in steps of ten, and shows the number in a Text. On save, it stores the matching
 * experience from DearExperienceTable into the default character and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using Maiden.Status;
using Maiden.Status.Master;
using Maiden.Dear;

public class DearPoint : MonoBehaviour {
	
	//親愛度の表示テキストオブジェクト
	public GameObject objDearPointText;
	//親愛度の表示テキスト
	private Text textDearPoint;

	//親愛度のカウント変数
	public int dearPoint;

	// Use this for initialization
	void Start ()
	{
		// The Text component is fetched after this, and updateText needs it, so the call to
		// updateText has to come last.
		dearPoint = Character.LoadDefault(false).dear;
		textDearPoint = objDearPointText.GetComponent<Text>();
		//テキストに登録
		updateText();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//テキストを更新する関数
	private void updateText()
	{
		Debug.Log(dearPoint);
		textDearPoint.text = string.Empty + dearPoint;
	}

	//プラスボタンがクリックされた時のメソッド
	public void onClickPlusButton()
	{
		dearPoint += 10;
		updateText();
	}

	//マイナスボタンが押された時のメソッド
	public void onClickMinusButton()
	{
		dearPoint -= 10;
		updateText();
	}

	//決定ボタンが押された時のメソッド
	public void onClickSaveButton()
	{
		// Reads the shown text, which updateText keeps equal to dearPoint; for example, a shown
		// value of 30 stores table entry 30 as dear_exp.
		int changeDear = System.Convert.ToInt32(textDearPoint.text);
		Character.LoadDefault(false).dear_exp = (int)DearExperienceTable.LoadDefault(false)[changeDear];
		Character.SaveDefault(false);
	}
}
