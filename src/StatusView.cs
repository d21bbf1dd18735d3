/*
 * Loads one of three character status JSON files into a StatusBase, which CheatManager sends to
 * battle, and copies selected values into a StatusData for display. chachgeText picks the file,
 * ReadJson fills both objects, and showStatusText rebuilds this object's Text from StatusData as
 * one "label : value" line per stat.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Maiden;    // Maiden.DataHandlerからJSONを読み込むのに使う
using Maiden.Status;

public class StatusView : MonoBehaviour
{
	//キャラクターステータスのパターンの列挙型
	public enum STATUS_PATTERN
	{
		PATTERN1 = 0,
		PATTERN2 = 1,
		PATTERN3 = 2,
	};

	//更新する内容のデータを保存するための構造体
	public class StatusData
	{
		/// <summary>
		/// One field per stat read in ReadJson; the JSON key for each is given there, not by the
		/// field name.
		/// </summary>
		public int hp;
		public int maxHp;
		public int sp;
		public int maxSp;
		public int ap;
		public int maxAp;
		public int attack;
		public int defence;
		public int agility;
		public int dexterity;
		public int critical;
		public int attackSpeed;
		/// <summary>
		/// The two maiden skill values are read as float, the rest as int.
		/// </summary>
		public float maidenSkillCycle;
		public float maidenSkillTriggerPercentage;
		public int enemyTarget;
	};

	//ゲームマネージャに送るためのキャラクターステータスの保存変数
	public StatusBase mSendStatus{get;set;}

	//保存データ
	private StatusData mStatusData;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	//ステータスのパターンを切り替える関数
	public void chachgeText(STATUS_PATTERN select)
	{
		//スイッチ文を利用してパターンによって処理がかわる関数
		switch(select)
		{
			//パターン１が選択されていたら
		case STATUS_PATTERN.PATTERN1:
			//パターン１をsendに保存しておく
			ReadJson("character_battle_status1.json");
			break;
		case STATUS_PATTERN.PATTERN2:
			//パターン２をsendに保存しておく
			ReadJson("character_battle_status2.json");
			break;
		case STATUS_PATTERN.PATTERN3:
			//パターン３をsendに保存しておく
			ReadJson("character_battle_status3.json");
			break;
		}

		//テキストを表示
		showStatusText();
	}

	//Jsonからステータスのデータを呼び込む処理
	public void ReadJson(string fileName)
	{
		// Created once and then reused; each load overwrites every field, so no value from an
		// earlier pattern remains.
		if(mStatusData == null){
			mStatusData = new StatusData();
		}

		var jdata = (Dictionary<string, object>)DataHandler.GetToObject( fileName );

		// Replaced on each load, so the status sent to battle is the last pattern chosen.
		mSendStatus							= new StatusBase( jdata );
		// Keys must match the JSON exactly, including the Japanese ones; value<T> reads each key
		// as the field's type.
		mStatusData.hp						= mSendStatus.value<int>( "hp"							);
		mStatusData.maxHp					= mSendStatus.value<int>( "max_hp"						);
		mStatusData.sp						= mSendStatus.value<int>( "sp"							);
		mStatusData.maxSp					= mSendStatus.value<int>( "max_sp"						);
		mStatusData.ap						= mSendStatus.value<int>( "ap"							);
		mStatusData.maxAp					= mSendStatus.value<int>( "max_ap"						);
		mStatusData.attack					= mSendStatus.value<int>( "攻撃力"						);
		mStatusData.defence					= mSendStatus.value<int>( "防御力"						);
		mStatusData.agility					= mSendStatus.value<int>( "回避力"						);
		mStatusData.dexterity				= mSendStatus.value<int>( "命中力"						);
		mStatusData.critical				= mSendStatus.value<int>( "会心力"						);
		// attackSpeed comes from the "ap速度" key and is shown under that label, right after the AP
		// lines.
		mStatusData.attackSpeed				= mSendStatus.value<int>( "ap速度"						);
		mStatusData.maidenSkillCycle		= mSendStatus.value<float>( "メイデンスキル発動周期"	);
		mStatusData.maidenSkillTriggerPercentage	= mSendStatus.value<float>( "メイデンスキル発動率"	);
		mStatusData.enemyTarget				= mSendStatus.value<int>( "target"						);

	}

	//Jsonから読み込んだステータスを表示する処理
	public void showStatusText()
	{
		// Before any pattern is loaded, mStatusData is null and the text is left as it is.
		if(mStatusData == null)	return;

		//テキストコンポーネントの取得
		Text text = GetComponent<Text>();

		//--表示ステータスの組み立てをする処理

		//全角で合わせているので半角に注意

		//初期化
		text.text = string.Empty;

		//HPの文字表示処理
		text.text += "HP : " + mStatusData.hp + "\n";
		//最大HPの文字表示処理
		text.text += "最大HP : " + mStatusData.maxHp + "\n";

		//SPの文字表示処理
		text.text += "SP : " + mStatusData.sp + "\n";
		//最大SPの文字表示処理
		text.text += "最大SP : " + mStatusData.maxSp + "\n";

		//APの文字表示処理
		text.text += "AP : " + mStatusData.ap + "\n";
		//最大APの文字表示処理
		text.text += "最大AP : " + mStatusData.maxAp + "\n";

		//AP速度の文字表示処理
		text.text += "AP速度 : " + mStatusData.attackSpeed + "\n";

		//攻撃力の文字表示処理
		text.text += "攻撃力 : " + mStatusData.attack + "\n";
		//防御力の文字表示処理
		text.text += "防御力 : " + mStatusData.defence + "\n";

		//回避力の文字表示処理
		text.text += "回避力 : " + mStatusData.agility + "\n";
		//命中力の文字表示処理
		text.text += "命中力 : " + mStatusData.dexterity + "\n";

		//会心力の文字表示処理
		text.text += "会心力 : " + mStatusData.critical + "\n";

		//メイデンスキル発動周期の文字表示処理
		text.text += "メイデンスキル発動周期 : " + mStatusData.maidenSkillCycle + "\n";

		//メイデンスキル発動率の文字表示処理
		text.text += "メイデンスキル発動率 : " + mStatusData.maidenSkillTriggerPercentage + "\n";

	}
}
