/*
 * Loads one of three enemy status JSON files into an Enemies object and shows its ToString in this
 * object's Text; CheatManager takes mSendStatus from here when starting a battle.
 */
using UnityEngine;
using UnityEngine.UI;
using Maiden.Status;
using Maiden;
using Maiden.Status.Master;

public class EnemyStatusView : MonoBehaviour
{
	//キャラクターステータスのパターンの列挙型
	public enum STATUS_PATTERN
	{
		PATTERN1 = 0,
		PATTERN2 = 1,
		PATTERN3 = 2,
	};

	//ゲームマネージャに送るためのキャラクターステータスの保存変数
	public Enemies mSendStatus{get;set;}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	//テキストを更新する関数
	public void chachgeText(STATUS_PATTERN select)
	{
		//スイッチ文を利用してパターンによって処理がかわる処理
		switch(select)
		{
			//パターン１が選択されていたら
		case STATUS_PATTERN.PATTERN1:
			//パターン１をsendに保存しておく
			ReadJson("enemy_battle_status1.json");
			break;
		case STATUS_PATTERN.PATTERN2:
			//パターン２をsendに保存しておく
			ReadJson("enemy_battle_status2.json");
			break;
		case STATUS_PATTERN.PATTERN3:
			//パターン３をsendに保存しておく
			ReadJson("enemy_battle_status3.json");
			break;
		}

		//テキストの表示
		showStatusText();
	}

	//
	//更新する内容のデータをJsonから読み込む処理
	//
	public void ReadJson(string fileName)
	{
        System.Object jdata = DataHandler.GetToObject(fileName);
        // Each load replaces the previous Enemies, so only the last pressed pattern is sent to
        // battle.
        mSendStatus = new Enemies(jdata);
	}

	//
	//ステータスを表示する処理
	//
	public void showStatusText()
	{
		// Nothing is drawn until a pattern has been loaded.
		if(mSendStatus == null)	return;

		//テキストコンポーネントの取得
		Text text = GetComponent<Text>();
		//テキストに登録
		text.text = mSendStatus.ToString();
	}
}
