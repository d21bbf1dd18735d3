/*
 * Drives the battle talk UI from the battle model's script. Start subscribes handlers to the
 * script's events, and those handlers set the dialogue text, the face surface, the one to three
 * answer buttons and the next-page sprite. When the current entry ID changes, talkStatus is
 * recomputed and changeTalkStatus switches every answer button between its Command, Talk and Skill
 * children. Button clicks go back to the script through SkillTriggerTapped, and Update adds
 * held-key shortcuts to hide or show the answers and the next sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using Maiden.Status;
using Maiden.Status.SpecificStatus;
using Maiden.Script;
using System;

/*
 * 会話を直接管理するスクリプト
*/
public class TalkManager : MonoBehaviour
{
	//選択肢のパーツデータ構造体
	public struct AnswerPartsData
	{
		//回答テキストのオブジェクト
		public Answer scrAnswer;
		//回答テキスト
		public string strText;
	};

	/* *GameObject変数宣言
	 * 会話内容、選択肢、選択肢の文章、顔絵を管理しているオブジェクト
	 * */
	public GameObject objCharTalk;
	/// <summary>
	/// Answer slot objects; each must carry an Answer component and children named Command, Talk,
	/// Skill and SkillHelp for the methods below.
	/// </summary>
	public GameObject objAnswer1;
	public GameObject objAnswer2;
	public GameObject objAnswer3;
	public GameObject TalkStatusButton;
	public GameObject objFaceChange;
	public GameObject objBackButton;

	private Text CharaTalk;
	//回答選択肢１～３
	private AnswerPartsData Answer1;
	private AnswerPartsData Answer2;
	private AnswerPartsData Answer3;

	//スキルウィンドウのプレファブ
	public GameObject prefSkillWindow;

	//バトルステータスのオブジェクト
	public GameObject objBattleStatus;
	//バトルステータスの配列
	public Maiden.Status.BattleStatus modelBattleStatus;

	//TALKの状態
	public TalkStatus talkStatus;
	//キャラクター立ち絵のサーフェスを保存する変数
	private string surface_id;

	//会話テキストを表示するウィンドウ
	public GameObject objTalkWindow;
	//会話の選択肢を表示するウィンドウ
	public GameObject objAnswerWindow;

	//回答選択肢の分類
	public enum ChoiseType
	{
		/// <summary>
		/// These numbers are also the slot numbers passed to Answer.setNo and the cases in
		/// EnableDrawAnswer and unEnableDrawAnswer.
		/// </summary>
		ANSWER1		= 0,
		ANSWER2		= 1,
		ANSWER3		= 2,
	};

	//トーク状態のレイヤー
	public enum TalkStatus
	{
		/// <summary>
		/// The name of the current value becomes the highlight layer in EnableHighlightAnswer;
		/// MAIDENSKILL has no case in changeTalkStatus.
		/// </summary>
		COMMAND		= 0,
		TALK		= 1,
		SKILL		= 2,
		MAIDENSKILL	= 3,

	};

	//表示する順番を管理する列挙型
	public enum ViewOrder
	{
		TALK		= 0,
		ANSWER		= 1,
		SKILL		= 2,
	};


	//ビューの順番
	private ViewOrder selectView;

	/// <summary>
	/// Holds the one spawned next-page sprite, or null when none is shown.
	/// </summary>
	private GameObject objTalkNextSprite;

	
	// Use this for initialization
	void Start ()
	{
		//会話テキストの取得
		CharaTalk = objCharTalk.GetComponent<Text>();
		//回答テキストの取得
		Answer1.scrAnswer = objAnswer1.GetComponent<Answer>();
		Answer2.scrAnswer = objAnswer2.GetComponent<Answer>();
		Answer3.scrAnswer = objAnswer3.GetComponent<Answer>();
		//Talk状態を初期化
		talkStatus = TalkStatus.COMMAND;
		selectView = ViewOrder.ANSWER;

		//バトルステータスの取得
		modelBattleStatus = objBattleStatus.GetComponent<BattleStatus>().model;

	//会話スクリプトのデリゲート登録
			//トークセッションが変更になったとき
		modelBattleStatus.script.OnTalkSessionChange += OnTalkSessionChange;
			//会話IDが変更されたとき
		modelBattleStatus.script.OnEntryElementIDChange += OnEntryElementIDChange;
			//立ち絵のサーフェスIDの変更
		modelBattleStatus.script.OnSurfaceChange += OnSurfaceChange;
			//新しい会話文が読み込まれたとき
		modelBattleStatus.script.OnScriptChange += OnScriptChange;
			//分岐登録の変更
		modelBattleStatus.script.OnChoicesChange += OnChoicesChange;
			//会話の次の番規約
		modelBattleStatus.script.OnNextIDChange += OnNextIDChange;
		modelBattleStatus.OnBGMIDChange += delegate(string bgm_id) {	//ＢＧＭ変更
		};
		// HideEmptyChoices redraws the answers from the script's current choice list.
		modelBattleStatus.script.OnEvent += event_type =>{
					//分岐の間引き
				if (event_type == ScriptStatus.EventType.HideEmptyChoices)
					ChangeChoices(modelBattleStatus.script.choices);
					//守る系のスキルを使った時
				else if (event_type == ScriptStatus.EventType.ShowCharacterTurnEffect){
				} else if (event_type == ScriptStatus.EventType.ShowEnemyTurnEffect){
				}
			};
			//スキル発動時のエフェクトIDの受け取り
		modelBattleStatus.script.OnEffect += effect_id => {
		};
	}
	
	// Update is called once per frame
	void Update ()
	{
		//回答をすべて非表示
		if (Input.GetKey(KeyCode.A))
		{
			// GetKey is true on every frame the key is held, so these calls repeat while it is
			// held; the sprite key still spawns only one sprite.
			unEnableDrawAnswerAll();
		}
		//回答をすべて表示
		if (Input.GetKey(KeyCode.B))
		{
			EnableDrawAnswerAll();
		}
		//NEXTの点滅spriteを表示
		if (Input.GetKey(KeyCode.Alpha7))
		{
			EnableTalkNextSprite();
		}
		//NEXTの点滅spriteを削除
		if (Input.GetKey(KeyCode.Alpha8))
		{
			DisableTalkNextSprite();
		}
	}

	//1-3個表示する関数
	void ChangeChoices(Maiden.Script.ChoiceDataList choices)
	{
		// A null or empty list hides the answer window. Otherwise the slots are renumbered, the
		// window is shown, and the branch for the count fills the slots. More than three choices
		// match no branch, so the slots keep their last state.
		if (choices != null && choices.Count > 0)
		{
			//回答選択肢をリセット
			ResetAnswers();

			// 回答のウィンドウを描画する関数を実行
			EnableDrawAnswerWindow();

			if(choices.Count == 1)
			{
				// A single choice sits in the middle slot but gets number 0, so clicking it
				// answers the first choice.
				Answer2.scrAnswer.setText(choices[0].label);
				//テキストに番号を登録
				Answer2.scrAnswer.setNo((int)ChoiseType.ANSWER1);

				//描画位置の変更
				EnableDrawAnswer((int)ChoiseType.ANSWER2);
				// With one choice only Answer2 is visible.
				unEnableDrawAnswer((int)ChoiseType.ANSWER1);
				unEnableDrawAnswer((int)ChoiseType.ANSWER3);
			}

			if(choices.Count == 2)
			{
				// Two choices fill slots 1 and 2, whose numbers 0 and 1 from ResetAnswers match
				// the list indices.
				Answer1.scrAnswer.setText(choices[0].label);
				Answer2.scrAnswer.setText(choices[1].label);

				//描画位置の変更
				EnableDrawAnswer((int)ChoiseType.ANSWER1);
				EnableDrawAnswer((int)ChoiseType.ANSWER2);
				unEnableDrawAnswer((int)ChoiseType.ANSWER3);
			}

			if(choices.Count == 3)
			{
				Answer1.scrAnswer.setText(choices[0].label);
				Answer2.scrAnswer.setText(choices[1].label);
				Answer3.scrAnswer.setText(choices[2].label);

				//描画位置の変更
				EnableDrawAnswer((int)ChoiseType.ANSWER1);
				// Turns on all three slots and the window; slot 1 is already on from the line
				// above.
				EnableDrawAnswerAll();
			}
		}else
		{
			//回答のウィンドウを非描画する関数を実行
			unEnableDrawAnswerWindow();
		}

			//回答を押したら表示されていた画像は消去
		DisableHighlightAnswer();
	}

	//-----------------------enableDrawfunction
	//回答をリセットする関数
	public void ResetAnswers()
	{
		// Restores numbers 0, 1 and 2, undoing the single-choice case that sets Answer2 to 0.
		Answer1.scrAnswer.setNo((int)ChoiseType.ANSWER1);
		Answer2.scrAnswer.setNo((int)ChoiseType.ANSWER2);
		Answer3.scrAnswer.setNo((int)ChoiseType.ANSWER3);
	}

	//回答用のウィンドウを描画する関数
	public void EnableDrawAnswerWindow()
	{
		objAnswerWindow.SetActive(true);

	}

	//回答ウィンドウを非描画する関数
	public void unEnableDrawAnswerWindow()
	{
		objAnswerWindow.SetActive(false);
	}


	//回答ウィンドウを非描画する関数
	public void unEnableDrawAnswerAll()
	{
		// Unlike EnableDrawAnswerAll, this leaves the answer window itself active.
		objAnswer1.SetActive(false);
		objAnswer2.SetActive(false);
		objAnswer3.SetActive(false);
	}
	
	//回答ウィンドウを非描画する関数
	public void unEnableDrawAnswer(int choise)
	{
		// A number outside 0 to 2 changes nothing.
		switch(choise)
		{
		case (int)ChoiseType.ANSWER1:
			objAnswer1.SetActive(false);
			break;
		case (int)ChoiseType.ANSWER2:
			objAnswer2.SetActive(false);
			break;
		case (int)ChoiseType.ANSWER3:
			objAnswer3.SetActive(false);
			break;
		}
	}



	//回答ウィンドウを描画する関数
	public void EnableDrawAnswerAll()
	{
		objAnswerWindow.SetActive(true);
		objAnswer1.SetActive(true);
		objAnswer2.SetActive(true);
		objAnswer3.SetActive(true);
	}
	
	//回答を描画する関数
	public void EnableDrawAnswer(int choise)
	{
		switch(choise)
		{
		case (int)ChoiseType.ANSWER1:
			objAnswer1.SetActive(true);
			break;
		case (int)ChoiseType.ANSWER2:
			objAnswer2.SetActive(true);
			break;
		case (int)ChoiseType.ANSWER3:
			objAnswer3.SetActive(true);
			break;
		}
	}


	//回答がクリックされたときにforarden.picを描画するFUNCTION
	public void EnableHighlightAnswer( int choise ){
		// Turns the state name into title case, so SKILL gives "Skill" and COMMAND gives
		// "Command", the same child names that changeCommandAnswer and its siblings use.
		String layer = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(talkStatus.ToString().ToLower() );
		//回答のForarden.picを動かす
		Answer1.scrAnswer.EnableDeactivate(choise, layer);
		Answer2.scrAnswer.EnableDeactivate(choise, layer);
		Answer3.scrAnswer.EnableDeactivate(choise, layer);

	}
	
	//回答が押されたときにforarden.picを非描画にするFUNCTION
	public void DisableHighlightAnswer( ){
		//回答のForarden.picを動かす
		Answer1.scrAnswer.DisableDeactivate();
		Answer2.scrAnswer.DisableDeactivate();
		Answer3.scrAnswer.DisableDeactivate();
	}

	//画面を押したらNEXTの点滅sipriteを描画する関数
	public void EnableTalkNextSprite()
	{
		// Spawns only when no sprite exists; the instance is parented with worldPositionStays
		// false, so it keeps its prefab layout under this object.
		if (objTalkNextSprite == null)
		{
			//削除対象のプレハブを指定する
			objTalkNextSprite = Instantiate(Resources.Load("BattleScene/Prefab/TalkNextSprite")) as GameObject;
			//子にする
			objTalkNextSprite.transform.SetParent(transform, false);
		}
	}
	//NEXTの点滅sipriteを削除する関数
	public void DisableTalkNextSprite()
	{
		//存在したら削除
		if( objTalkNextSprite )
		{
			// Set back to null so the next EnableTalkNextSprite call creates a new sprite.
			GameObject.Destroy(objTalkNextSprite);
			objTalkNextSprite = null;
		}
	}

	//ボタンがクリックされたときに呼ばれるFUNCTION
	public void OnClickTalkStatusChangeButton()
	{
		// The status button and the back button both just send this tap to the script, whose
		// events then drive the UI.
		modelBattleStatus.script.SkillTriggerTapped();
	}

	//会話のボタンの状態を変えるFUNCTION
	public void changeTalkStatus()
	{
		// The talk state shows the Talk children and sizes the text to 320 by 90. The skill state
		// shows the Skill and SkillHelp children with 230 by 70 text. The command state hides the
		// text, and MAIDENSKILL changes nothing.
		switch(talkStatus)
		{
		//コマンドの時
		case TalkStatus.COMMAND:
		//コマンド選択肢を表示
			changeCommandAnswer(true);
		//会話選択肢をOFF
			changeTalkAnswer(false);
			changeSkillAnswer(false);
			changeObjAnswerText(false);
			break;
		//スキルの時
		case TalkStatus.SKILL:
			changeCommandAnswer(false);
		//会話選択肢をOFF
			changeTalkAnswer(false);
			changeSkillAnswer(true);
			changeObjAnswerText(true);
			changeObjAnswerTextSize(230f, 70f);
			break;		
		//会話の時
		case TalkStatus.TALK:
			changeCommandAnswer(false);
		//会話選択肢を表示
			changeTalkAnswer(true);
			changeSkillAnswer(false);
			changeObjAnswerText(true);
			changeObjAnswerTextSize(320f, 90f);
			break;
		}
	}

	//コマンド選択肢の状態を変えるFUNCTION
	public void changeCommandAnswer(bool active)
	{
		changeObjAnswerStatus("Command", active);
	}
	
	//会話選択肢の状態を変えるFUNCTION
	public void changeTalkAnswer(bool active)
	{
		changeObjAnswerStatus("Talk", active);
	}
	
	//スキル選択肢の状態を変えるFUNCTION
	public void changeSkillAnswer(bool active)
	{
		changeObjAnswerStatus("Skill", active);
	}
	
	
	//選択肢の状態を変えるFUNCTION
	public void changeObjAnswerStatus(string type, bool active)
	{
		// If a slot lacks a child with this name, FindChild returns null and the gameObject access
		// throws.
		objAnswer1.transform.FindChild(type).gameObject.SetActive(active);
		objAnswer2.transform.FindChild(type).gameObject.SetActive(active);
		objAnswer3.transform.FindChild(type).gameObject.SetActive(active);

		// Only the skill layout also toggles the SkillHelp child.
		if(type.Equals("Skill"))
		{
			objAnswer1.transform.FindChild("SkillHelp").gameObject.SetActive(active);
			objAnswer2.transform.FindChild("SkillHelp").gameObject.SetActive(active);
			objAnswer3.transform.FindChild("SkillHelp").gameObject.SetActive(active);
		}
	}


	//選択オブジェクトのテキスト状態を変えるFunction
	public void changeObjAnswerText(bool active)
	{
		Answer1.scrAnswer.objText.SetActive(active);
		Answer2.scrAnswer.objText.SetActive(active);
		Answer3.scrAnswer.objText.SetActive(active);
	}

	public void changeObjAnswerTextSize(float width, float height)
	{
		(Answer1.scrAnswer.objText.transform as RectTransform).sizeDelta = new Vector2(width, height);
		(Answer2.scrAnswer.objText.transform as RectTransform).sizeDelta = new Vector2(width, height);
		(Answer3.scrAnswer.objText.transform as RectTransform).sizeDelta = new Vector2(width, height);
	}

	//戻るボタンを押した時
	public void OnClickBackButton()
	{
		modelBattleStatus.script.SkillTriggerTapped();
	}

	//--------------------------------- script event

	//トークセッションが変更されたとき
	void OnTalkSessionChange(int session)
	{
		var entry_element_id = modelBattleStatus.script.entry_element_id;
		Debug.Log("現在会話: " + entry_element_id.entry_id + " - " + entry_element_id.element_id.ToString());
		// A new session starts with an empty dialogue line.
		CharaTalk.text = string.Empty;
	}


	//会話IDが変更された時
	void OnEntryElementIDChange(ScriptEntryElementID entry_element_id)
	{
		//バトルステータスがコマンド状態のとき
		if(entry_element_id.entry_id.EndsWith("コマンド") || entry_element_id.entry_id.EndsWith("攻撃"))
		{
			// The checks run in order. An ID ending in コマンド or 攻撃 is COMMAND; one starting with
			// スキル is SKILL only while the character's SP is above zero; all others are TALK. For
			// example, スキル説明 with 0 SP gives TALK.
			talkStatus = TalkStatus.COMMAND;
		}else if(entry_element_id.entry_id.StartsWith("スキル") && modelBattleStatus.character.sp > 0)
		{
			talkStatus = TalkStatus.SKILL;
		}else
		{
			talkStatus = TalkStatus.TALK;
		}

		// The back button shows only for exactly スキル or for IDs starting with スキルチュートリアル or スキル説明.
		objBackButton.SetActive(	entry_element_id.entry_id == "スキル"
                             	 || entry_element_id.entry_id.StartsWith("スキルチュートリアル")
                              	 || entry_element_id.entry_id.StartsWith("スキル説明")			);

		// Applied after talkStatus is set, so the layout matches the new state.
		changeTalkStatus();

		Debug.Log(talkStatus.ToString());
	}

	//キャラクター立ち絵のサーフェスIDが変更された時
	void OnSurfaceChange(string surface_id)
	{
		Debug.Log("SSSS!");
		Debug.Log(surface_id);
		this.surface_id = surface_id;
		objFaceChange.GetComponent<FaceChange>().ChangeFace(this.surface_id);
	}

	//会話スクリプトが変更された時
	void OnScriptChange(String script)
	{
		CharaTalk.text = script;
	}

	//分岐変更
	void OnChoicesChange(Maiden.Script.ChoiceDataList choices)
	{
		// Unlike the HideEmptyChoices event, an empty list here does not call ChangeChoices, so
		// the window stays as it was.
		if(choices != null && choices.Count > 0)
		{
			ChangeChoices(choices);
		}
		//テキストが１の時の処理
		if (choices != null && choices.Count == 1) {
			// The next-page marker on the middle slot shows only when exactly one choice is
			// offered, and that is the slot a single choice uses.
			Answer2.scrAnswer.EnableAnswerNextSprite();
		} else {
			Answer2.scrAnswer.DisableAnswerNextSprite();
		}

		if(choices != null)
		{
			UnityEngine.Debug.Log( choices.ToString() );
		}
	}

	//会話の次のＩＤの規約
	void OnNextIDChange(object next_id)
	{
		//次のＩＤがなくなる
		if (next_id == null)
		{
			// A null next ID removes the next-page sprite; any other value shows it.
			DisableTalkNextSprite();
		} else
		{
			EnableTalkNextSprite();
		}
	}

}
