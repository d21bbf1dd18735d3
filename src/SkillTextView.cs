/*
 * Loads one of three skill pattern JSON files, flattens the per-skill use counts into a list, and
 * writes them to this object's Text as one "name count" line per skill, highest count first.
 * SelectJsonPath keeps the last loaded file name for CheatManager to pass to battle.
 */
using UnityEngine;
using UnityEngine.UI;
using Maiden.Status;
using System.Linq;
using System.Collections.Generic;
using Maiden;  // Maiden.DataHandlerからJSONを読み込むのに使う
using System;   // ソートの関数に使う


//
//スキルテキストを描くためのクラス
//
public class SkillTextView : MonoBehaviour
{
	public enum SKILL_PATTERN
	{
		PATTERN1 = 0,
		PATTERN2 = 1,
		PATTERN3 = 2,
	};
	
	//スキルデータを定義するのに必要な構造体
	public struct SkillViewData
	{
		//スキル名
		public string skillName;
		//使用回数
		public int useCount;
	};

    //どのスキルパターンを使用するためにデータの保存をするための変数
    public string SelectJsonPath { get; set;}

	//スキルデータを読み込むのための配列
	private List<SkillViewData> mSkillData;

	//ソートする関数
	private static int SortBySkillCount(SkillViewData data1, SkillViewData data2)
	{
		// The comparison is reversed so List.Sort puts larger counts first: counts 3 and 7 come
		// out as 7 then 3. Equal counts return 0, and their order is not kept because List.Sort is
		// unstable.
		if(data1.useCount < data2.useCount)	return 1;
		else if(data1.useCount > data2.useCount)	return -1;

		return 0;
	}
	
	// Use this for initialization
	void Start ()
	{
		// chachgeText clears this list, so Start must have run before any pattern button is used.
		mSkillData = new List<SkillViewData>();
		mSkillData.Clear();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	//スキルパターンを切り替える関数
	public void chachgeText(SKILL_PATTERN select)
	{
		//スキルの表示テキストをクリアする
		mSkillData.Clear();

		//スイッチ文を利用してパターンによって処理がかわる処理
		switch(select)
		{
			//パターン１が選択されていたら
		case SKILL_PATTERN.PATTERN1:
			ReadJson("skill_pattern1.json");
			break;
		case SKILL_PATTERN.PATTERN2:
			ReadJson("skill_pattern2.json");
			break;
		case SKILL_PATTERN.PATTERN3:
			ReadJson("skill_pattern3.json");
			break;
		}

		//表示関数
		showSkillText();
	}
	
	//
	//Jsonからスキルデータを読み込む処理
	//
	public void ReadJson(string fileName)
	{
        // 現在選択しているパターンのJSONファイルパスを保存
        SelectJsonPath = fileName;

		//データを読み込むためのクラスの作成
		if(mSkillData.Count() == 0)
		{
			mSkillData = new List<SkillViewData>();
		}else
        {
            mSkillData.Clear();
        }

        //ファイルを読み込む
        Dictionary<string, object> jdata = (Dictionary<string, object>)DataHandler.GetToObject(fileName);

	    // Expects a "skills" array whose items each hold a "count" object mapping skill names to
	    // numbers; the same name in two items gives two lines.
	    List<object> dataList = (List<object>)jdata["skills"];

	    foreach (object data in dataList) {
	        Dictionary<string, object> count = (Dictionary<string, object>)((Dictionary<string, object>)data)["count"];
	        foreach (KeyValuePair<string, object> name in count) {
	            SkillViewData skillData;
                skillData.skillName = name.Key;
	            // The number arrives boxed as long, so it is unboxed as long before being narrowed
	            // to int; a value boxed as any other type throws InvalidCastException.
	            skillData.useCount = (int)(long)name.Value;
	            mSkillData.Add(skillData);
            }
	    }
	}
	
	//
	//Jsonから読み込んだスキルを表示する処理
	//
	public void showSkillText()
	{
		// An empty list empties the text, so no earlier pattern's skills stay on screen.
		if(mSkillData.Count() == 0)	{ GetComponent<Text>().text = string.Empty; return; }

		//テキストコンポーネントの取得
		Text text = GetComponent<Text>();
		
		//スキルをソートしておく
		mSkillData.Sort(SortBySkillCount);
		
		//--表示ステータスの組み立てをする処理
		
		//全角で合わせているので半角に注意
		
		//初期化
		text.text = string.Empty;
		
		//スキルの文字表示処理
		foreach(SkillViewData data in mSkillData)
		{
			// Each skill adds one line: its name, a space, then its use count.
			text.text += data.skillName  + " ";
			text.text += (data.useCount + "\n");
		}
	}
}
