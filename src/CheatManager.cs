/*
 * Debug screen script that lets a tester pick a dear point, a character status pattern, an enemy
 * status pattern and a skill pattern, then start a battle with them. The pattern buttons pass
 * their choice to the StatusView, EnemyStatusView and SkillTextView components, which load and
 * keep the chosen JSON data. GoBattle then copies what those views hold into
 * GameManager.thisInstance.cheatData and switches to Scene_Load. The screen can also delete the
 * saved user character file and return to the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Maiden;
using Maiden.Status;
using Maiden.Status.Master;

public class CheatManager : MonoBehaviour
{
	//親愛度カウントのオブジェクト
	public GameObject objDiarPoint;
	//スキル表示テキストのオブジェクト
	public GameObject objSkillViewText;
	//キャラクターステータス表示テキストのオブジェクト
	public GameObject objStatusViewText;
	//エネミーステータス表時テキストのオブジェクト
	public GameObject objEnemyStatusViewText;

	//選択しているキャラクターのパターン
	public SkillTextView.SKILL_PATTERN selectSkill;
	// Use this for initialization
	void Start ()
	{
		selectSkill = SkillTextView.SKILL_PATTERN.PATTERN1;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	//バックボタンがクリックされたときのメソッド
	public void onClickBackmenu()
	{
		GameManager.thisInstance.ChangeScene("Scene_MyPage");
	}

	//バトルに移動
	private void GoBattle()
	{
		//========== 各キャラクターのステータスを読み込んでゲームマネージャに保存しておく
		StatusBase battleStatus = GameManager.thisInstance.characterStatusBase;
		// A missing status base is replaced by a fresh StatusBase built from null, so the dear
		// point write below never runs on null.
		if(battleStatus == null)	battleStatus = new StatusBase(null);
		BattleStatus2Model(battleStatus);

		//キャラクターのステータスデータをゲームマネージャに保存しておく
		GameManager.thisInstance.cheatData.CharacterStatus = objStatusViewText.GetComponent<StatusView>().mSendStatus;
		// mSendStatus stays null until a character status button has been pressed, so the dear
		// point is copied into it only when a pattern was chosen.
		if(GameManager.thisInstance.cheatData.CharacterStatus != null)
		{
			BattleStatus2Model(GameManager.thisInstance.cheatData.CharacterStatus);
		}

		//エネミーのステータスデータをゲームマネージャに保存しておく
		GameManager.thisInstance.cheatData.EnemyStatus = objEnemyStatusViewText.GetComponent<EnemyStatusView>().mSendStatus;

		//選択したスキルJsonのパスを保存
		GameManager.thisInstance.cheatData.SkillSelectJsonPath = objSkillViewText.GetComponent<SkillTextView>().SelectJsonPath;

		//========== バトル本編に移動
		GameManager.thisInstance.ChangeScene("Scene_Load");
	}

	//選択したスキルパターンでバトルに移動
	public void onClickGoButtle()
	{
		// A null story number marks a normal battle; the special battle path sets 1 instead before
		// the same GoBattle call.
		GameManager.thisInstance.cheatData.storyNumber = null;
		GoBattle();
	}

	//特別シナリオバトルに移行
	public void onClickGoSpecialButtle()
	{
		// ショートストーリーのステージが固定だった頃のシナリオと戦う(cheat.jsonから)
		GameManager.thisInstance.cheatData.storyNumber = 1;
		GoBattle();
	}

	//キャラクターのデフォルトステータスを転写するメソッド
	private void BattleStatus2Model(Maiden.Status.StatusBase charcter_initial_status)
	{
		// Takes the DearPoint counter's current value, which starts from the default character's
		// dear value and moves in steps of ten.
		charcter_initial_status["親愛度"]			= objDiarPoint.GetComponent<DearPoint>().dearPoint;
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickSkillPattern1()
	{
		// Each pattern button only passes its pattern to the matching view, which loads that
		// pattern's JSON and redraws; GoBattle later reads whatever the view loaded last.
		objSkillViewText.GetComponent<SkillTextView>().chachgeText(SkillTextView.SKILL_PATTERN.PATTERN1);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickSkillPattern2()
	{
		objSkillViewText.GetComponent<SkillTextView>().chachgeText(SkillTextView.SKILL_PATTERN.PATTERN2);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickSkillPattern3()
	{
		objSkillViewText.GetComponent<SkillTextView>().chachgeText(SkillTextView.SKILL_PATTERN.PATTERN3);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickCharcterStatusButton1()
	{
		objStatusViewText.GetComponent<StatusView>().chachgeText(StatusView.STATUS_PATTERN.PATTERN1);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickCharcterStatusButton2()
	{
		objStatusViewText.GetComponent<StatusView>().chachgeText(StatusView.STATUS_PATTERN.PATTERN2);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickCharcterStatusButton3()
	{
		objStatusViewText.GetComponent<StatusView>().chachgeText(StatusView.STATUS_PATTERN.PATTERN3);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickEnemyStatusButton1()
	{
		objEnemyStatusViewText.GetComponent<EnemyStatusView>().chachgeText(EnemyStatusView.STATUS_PATTERN.PATTERN1);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickEnemyStatusButton2()
	{
		objEnemyStatusViewText.GetComponent<EnemyStatusView>().chachgeText(EnemyStatusView.STATUS_PATTERN.PATTERN2);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickEnemyStatusButton3()
	{
		objEnemyStatusViewText.GetComponent<EnemyStatusView>().chachgeText(EnemyStatusView.STATUS_PATTERN.PATTERN3);
	}

	//取るボタンがクリックされた際に呼ばれるメソッド
	public void onClickDeleteSaveData()
	{
		// ユーザーデータを削除する
		string path = DataHandler.RealPath("character_battle_status_user.json", "persistentDataPath");
		// File.Delete does not throw when the file is absent, so this also works when no user data
		// has been saved yet.
		File.Delete(path);

		// メモリ上のキャラクターデータをnullにしておく
		Character.current = null;

		//最初の画面まで遷移する
		GameManager.thisInstance.ChangeScene("Scene_Title");
	}
}
