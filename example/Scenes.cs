// The scenes and prefabs that the Unity editor would hold: each builder makes a scene's objects and sets their
// public fields as the inspector would; animations are Timed events.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders registered here are run by Engine. A scene builder runs at the end of the frame in
/// which Application.LoadLevel named it, and Awake is held back until the builder returns. A prefab
/// builder runs on the first Resources.Load of its path, and the object it returns is cached.
/// </summary>
public static class Scenes
{
	/// <summary>The data's skill views and the effect that the battle's S key plays.</summary>
	static readonly string[] SkillEffects = { "heal", "guard", "slash", "storm", "focus", "AngelSong" };

	/// <summary>
	/// Registering a name again replaces its builder. RegisterPrefab also drops any cached
	/// Resources entry for the path, so the next load builds the prefab anew. A scene must be
	/// registered before it is loaded, because EndOfFrame throws for an unknown name; Engine.Reset
	/// forgets every registration.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Scene_Title", Title);
		Engine.RegisterScene("Scene_MyPage", MyPage);
		// The loading scene holds only a LoadingManager and a fixed text label.
		Engine.RegisterScene("Scene_Load", () => { Obj("LoadingManager").AddComponent<LoadingManager>(); Label("LoadingText", null, "Now Loading..."); });
		Engine.RegisterScene("Scene_Battle", Battle);
		Engine.RegisterScene("Scene_Result", Result);
		Engine.RegisterScene("Scene_Cheat", Cheat);
		StoryScenes.Register();
		Engine.RegisterPrefab("Common/Tutorial", Tutorial);
		Engine.RegisterPrefab("BattleScene/Prefab/TalkNextSprite", () => Image("TalkNextSprite", null));
		// The status effect is a root with a Canvas and one child Image named Image.
		Engine.RegisterPrefab("BattleScene/Prefab/BattleStatusEffect", () => { var o = Obj("BattleStatusEffect"); o.AddComponent<Canvas>(); Image("Image", o); return o; });
		Engine.RegisterPrefab("BattleScene/Prefab/Enemy", Enemy);
		Engine.RegisterPrefab("BattleScene/Prefab/EndEffect", () => { var o = Obj("EndEffect"); o.AddComponent<EndEffect>(); o.AddComponent<Timed>().seconds = 1; return o; });
		Engine.RegisterPrefab("BattleScene/Prefab/LoseWindow", () => {
			var o = Obj("LoseWindow");
			var w = o.AddComponent<LoseWindow>();
			Label("LoseText", o, "LOSE");
			Btn("RetryButton", o, w, "OnClickRetry");
			Btn("GoHomeButton", o, w, "OnClickGoHome");
			return o;
		});
		// A NumbersRenderer set to four digits draws the damage number, and a one-second Timed
		// sits on the same object.
		Engine.RegisterPrefab("Skills/DamageEffect", () => { var o = Obj("DamageEffect"); o.AddComponent<NumbersRenderer>().IntDigitNumber = 4; o.AddComponent<Timed>().seconds = 1; return o; });
		Engine.RegisterPrefab("Skills/DropSP", () => { var o = Image("DropSP", null); o.AddComponent<DropSP>(); return o; });
		// One prefab is made per entry of SkillEffects, at the same paths that Battle loads into
		// SkillEffectResourcePackage; for "heal" the path is Skills/SkillEffect_heal and the root
		// is named SkillEffect_heal.
		foreach (var view in SkillEffects)
		{
			var name = view;
			Engine.RegisterPrefab("Skills/SkillEffect_" + name, () => {
				var o = Obj("SkillEffect_" + name);
				o.AddComponent<SpriteRenderer>();
				o.AddComponent<SortingLayer>();
				// Every skill effect gets the same skill type, ONE, whatever its view.
				o.AddComponent<SkillType>().skilltype = SkillType.kSkillType.ONE;
				o.AddComponent<SkillEffectNotifier>();
				// The effect ends with a half-second Timed carrying the message endEffect, on the
				// same object as SkillEffectNotifier.
				var end = o.AddComponent<Timed>();
				end.seconds = 0.5f;
				end.message = "endEffect";
				return o;
			});
		}
	}

	/// <summary>
	/// Every object here gets a RectTransform. With a parent, it is attached keeping its local
	/// values (false). Without one, it is a root, and Engine destroys roots at the next scene load
	/// unless they are kept.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent = null)
	{
		var o = new GameObject(name, typeof(RectTransform));
		if (parent != null) o.transform.SetParent(parent.transform, false);
		return o;
	}

	public static GameObject Label(string name, GameObject parent, string text = "")
	{
		var o = Obj(name, parent);
		o.AddComponent<Text>().text = text;
		return o;
	}

	public static GameObject Image(string name, GameObject parent)
	{
		var o = Obj(name, parent);
		o.AddComponent<Image>();
		return o;
	}

	/// <summary>
	/// Btn makes a new object. Clickable adds the Button to an object that already exists, such as
	/// an enemy root or an answer slot.
	/// </summary>
	public static GameObject Btn(string name, GameObject parent, Component target, string method, string argument = null)
	{
		return Clickable(Obj(name, parent), target, method, argument);
	}

	public static GameObject Clickable(GameObject o, Component target, string method, string argument = null)
	{
		// The Button keeps the target component, the method's name and the optional argument.
		// Nothing here checks that target has a method of that name.
		var b = o.AddComponent<Button>();
		b.target = target;
		b.method = method;
		b.argument = argument;
		return o;
	}

	/// <summary>Sets a [SerializeField] private field, as the inspector does.</summary>
	public static void Set(object component, string field, object value)
	{
		// GetField searches the component's own type, public or not, but it does not find private
		// fields of base classes. If no field matches, it gives null and the call throws. The
		// value must fit the field's type, for example an int for Answer.No.
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
	}

	static void Title()
	{
		// GameManager and its sound parts share one object. The BGM source and the four SE
		// sources, SE1 to SE4, are its children, and the packages hold the clips of the BGM and SE
		// folders in the order LoadAll gives.
		var gm = Obj("GameManager");
		var sound = gm.AddComponent<SoundManager>();
		sound.BGM = Obj("BGM", gm).AddComponent<AudioSource>();
		sound.SEs = Enumerable.Range(1, 4).Select(i => Obj("SE" + i, gm).AddComponent<AudioSource>()).ToList();
		gm.AddComponent<BGMResourcePackage>().resources = Resources.LoadAll<AudioClip>("Sounds/BGM");
		gm.AddComponent<SEResourcePackage>().resources = Resources.LoadAll<AudioClip>("Sounds/SE");
		// Awake waits until this builder returns, so every field set above is in place before any
		// of these components wakes.
		gm.AddComponent<GameManager>();
		Obj("NewBehaviourScript").AddComponent<NewBehaviourScript>();
		Label("TitleText", null, "Tap to start");
		// The start button runs a delegate instead of a named method and goes to Scene_MyPage
		// through the GameManager instance.
		Obj("StartButton").AddComponent<Button>().action = () => GameManager.thisInstance.ChangeScene("Scene_MyPage");
	}

	static void MyPage()
	{
		var mgr = Obj("MyPageManager").AddComponent<MyPageManager>();
		mgr.BGM = Resources.Load<AudioClip>("Sounds/BGM/2_home");
		mgr.objRoomText = Label("RoomText", null);
		mgr.objBalloonText = Label("BalloonText", null);
		mgr.objTutorialParent = Obj("TutorialParent");
		Btn("BalloonButton", null, mgr, "OnNextScript");
		Btn("QuestButton", null, mgr, "OnClickQuest");
		Btn("CheatButton", null, mgr, "onClickCheat");
		Btn("ShortStoryButton", null, mgr, "onClickShortStory");
		var user = Obj("UserName").AddComponent<UserName>();
		var input = Obj("UserNameInput");
		var field = input.AddComponent<InputField>();
		var name = input.AddComponent<Name>();
		// Name keeps its InputField in a private serialized field, so the field is set through
		// Set.
		Set(name, "m_InputField", field);
		user.objValueInput = input;
		user.objValueText = Label("UserNameLabel", null);
		// Each edit tells Name first and then UserName, and the end of an edit on the next line
		// keeps the same order.
		field.onValueChanged.AddListener(text => { name.OnTextChanged(); user.OnValueChanged(); });
		input.AddComponent<OnEdit>().action = () => { name.OnEndEdit(); user.OnEndEdit(); };
		Btn("ClearNameButton", null, name, "OnClickClearText");
		Btn("DetermineNameButton", null, name, "OnClickDetermineText");
		Btn("SaveNameButton", null, user, "onClickSaveButton");
	}

	static GameObject Tutorial()
	{
		var o = Obj("Tutorial");
		var t = o.AddComponent<Tutorial>();
		t.objPageParent = Obj("Pages", o);
		// Four pages, Page1 to Page4, sit under Pages, and the page text starts at 1/4 to match.
		for (var i = 1; i <= 4; i++) Image("Page" + i, t.objPageParent);
		t.objPageText = Label("PageText", o, "1/4");
		// The arrow objects are also stored in Tutorial's fields, while the close and quest
		// buttons are only wired to their methods.
		t.objRightArrow = Btn("RightArrow", o, t, "MoveRight");
		t.objLeftArrow = Btn("LeftArrow", o, t, "MoveLeft");
		Btn("CloseButton", o, t, "OnClickCloseButton");
		Btn("TutorialQuestButton", o, t, "OnClickQuest");
		return o;
	}

	/// <summary>
	/// Any Gauge type gets a bar Image and a value Label as children, named after the gauge:
	/// "EnemyHP" gives EnemyHPBar and EnemyHPValue.
	/// </summary>
	static GameObject Gauge<T>(string name, GameObject parent) where T : Gauge
	{
		var o = Obj(name, parent);
		var g = o.AddComponent<T>();
		g.objGauge = Image(name + "Bar", o);
		g.objValue = Label(name + "Value", o);
		return o;
	}

	static GameObject Enemy()
	{
		var o = Obj("Enemy");
		var e = o.AddComponent<EnemyObject>();
		e.objEnemyImage = Image("Image", o);
		e.objTargetCursor = Image("TargetCursor", o);
		e.objHPBar = Gauge<HPGauge>("EnemyHP", o);
		// The enemy root itself is the click area and calls EnemyObject.OnClick.
		Clickable(o, e, "OnClick");
		return o;
	}

	static void Battle()
	{
		// The talk screen is built first, so its Start subscribes to the script before BattleManager's Start opens it
		// (the order that the project's script execution order gives in the editor).
		var statusObj = Obj("BattleStatus");
		// One BattleStatus object is shared: TalkManager, Talk, SkillManager and BattleManager are
		// all given statusObj.
		statusObj.AddComponent<BattleStatus>();
		var enemyWindow = Obj("EnemyWindow");
		// One SP gauge is given to both SkillManager and BattleManager, so both refer to the same
		// object.
		var spGauge = Gauge<SPGauge>("CharacterSP", null);

		var tmObj = Obj("TalkManager");
		var tm = tmObj.AddComponent<TalkManager>();
		tm.objBattleStatus = statusObj;
		tm.objTalkWindow = Obj("TalkWindow");
		tm.objCharTalk = Label("TalkText", tm.objTalkWindow);
		var talk = tm.objTalkWindow.AddComponent<Talk>();
		talk.objBattleStatus = statusObj;
		talk.objTalkManager = tmObj;
		// The talk window itself is the click area for Talk.OnClick.
		Clickable(tm.objTalkWindow, talk, "OnClick");
		tm.objAnswerWindow = Obj("AnswerWindow");
		tm.objAnswerWindow.AddComponent<Qustion>();
		// The slots are named 1 to 3, and AnswerSlot gives them the indexes 0 to 2.
		tm.objAnswer1 = AnswerSlot(1, tm.objAnswerWindow, tmObj);
		tm.objAnswer2 = AnswerSlot(2, tm.objAnswerWindow, tmObj);
		tm.objAnswer3 = AnswerSlot(3, tm.objAnswerWindow, tmObj);
		tm.TalkStatusButton = Btn("TalkStatusButton", null, tm, "OnClickTalkStatusChangeButton");
		// The status button carries both a Button that calls TalkManager and a ButtonHandler with
		// the ID TalkStatus.
		var handler = tm.TalkStatusButton.AddComponent<ButtonHandler>();
		handler.objTalkManager = tmObj;
		handler.ButtonID = "TalkStatus";
		tm.objBackButton = Btn("BackButton", null, tm, "OnClickBackButton");
		tm.objFaceChange = Image("Face", null);
		tm.objFaceChange.AddComponent<FaceChange>();
		tm.prefSkillWindow = Obj("SkillWindow");
		Obj("TalkTab").AddComponent<TalkTab>().objTalkManager = tmObj;

		var smObj = Obj("SkillManager");
		var sm = smObj.AddComponent<SkillManager>();
		// The array follows the order of SkillEffects, so index 0 is heal and index 5 is
		// AngelSong. Each Load runs the prefab builder from Register the first time, with
		// Engine.buildingAsset set, and later loads return the cached object.
		smObj.AddComponent<SkillEffectResourcePackage>().resources = SkillEffects.Select(v => Resources.Load<GameObject>("Skills/SkillEffect_" + v)).ToArray();
		sm.ObjEnemyPosBase = enemyWindow;
		sm.ObjCharcterPosBase = Obj("CharacterPosition");
		sm.objSPGauge = spGauge;
		sm.objBattleStatus = statusObj;

		var mgr = Obj("BattleManager").AddComponent<BattleManager>();
		mgr.objBattleStatus = statusObj;
		mgr.objBG = Image("Background", null);
		mgr.objSystemUi = Obj("SystemUI");
		mgr.objEnemyWindow = enemyWindow;
		mgr.objLevel = Label("Level", null);
		mgr.objLoseWindowParent = Obj("LoseWindowParent");
		mgr.objCharacterHPGauge = Gauge<HPGauge>("CharacterHP", null);
		mgr.objCharacterSPGauge = spGauge;
		var sentimentObj = Obj("Sentiment");
		var sentiment = sentimentObj.AddComponent<Sentiment>();
		// Four gauge images, Sentiment1 to Sentiment4, are children of the Sentiment object.
		sentiment.objSentimentGauge = Enumerable.Range(1, 4).Select(i => Image("Sentiment" + i, sentimentObj)).ToArray();
		mgr.objCharacterSentiment = sentimentObj;
	}

	/// <summary>
	/// Builds answer slot number (1 to 3) under parent. Its Answer and SkillHelp both get No =
	/// number - 1, so slot 1 reports choice 0.
	/// </summary>
	static GameObject AnswerSlot(int number, GameObject parent, GameObject tmObj)
	{
		var slot = Obj("Answer" + number, parent);
		var answer = slot.AddComponent<Answer>();
		answer.objTalkManager = tmObj;
		Set(answer, "No", number - 1);
		// Each layer (Command, Talk, Skill) is an Image with an inactive child named Deactivate.
		// Answer.EnableDeactivate finds that child by these two names.
		foreach (var layer in new[] { "Command", "Talk", "Skill" }) Obj("Deactivate", Image(layer, slot)).SetActive(false);
		// The command layer's art: the icons of the three commands.
		slot.transform.Find("Command").gameObject.AddComponent<Text>().text = new[] { "攻撃", "スキル", "会話" }[number - 1];
		var help = Obj("SkillHelp", slot);
		var skillHelp = help.AddComponent<SkillHelp>();
		skillHelp.objTalkManager = tmObj;
		Set(skillHelp, "No", number - 1);
		Clickable(help, skillHelp, "OnClick");
		answer.objText = Label("AnswerText" + number, slot);
		answer.objAnswerNextSprite = Image("AnswerNext" + number, slot);
		// The next mark stays hidden until Answer.EnableAnswerNextSprite shows it.
		answer.objAnswerNextSprite.SetActive(false);
		// The whole slot is the click area, and SkillHelp is a separate child with its own click.
		Clickable(slot, answer, "OnClick");
		return slot;
	}

	static void Result()
	{
		var o = Obj("ResultEffect");
		var effect = o.AddComponent<ResultEffect>();
		var result = o.AddComponent<ResultManager>();
		// ResultEffect and ResultManager sit on one object and share the same three labels.
		effect.objGetPoint = result.objGetPoint = Label("GetPoint", null);
		effect.objGetBonus = result.objGetBonus = Label("GetBonus", null);
		effect.objSumPoint = result.objSumPoint = Label("SumPoint", null);
		effect.objGoHomeButton = Obj("GoHomeButton");
		effect.objGoHomeButton.AddComponent<Button>().action = () => GameManager.thisInstance.ChangeScene("Scene_MyPage");
		foreach (var shown in new[] { effect.objGetPoint, effect.objGetBonus, effect.objSumPoint, effect.objGoHomeButton }) shown.SetActive(false);
		// A one-second Timed with the message StepNext sits on the same object as ResultEffect,
		// after every shown part has been set inactive.
		var gauge = o.AddComponent<Timed>();
		gauge.seconds = 1;
		gauge.message = "StepNext";
	}

	static void Cheat()
	{
		var mgr = Obj("CheatManager").AddComponent<CheatManager>();
		// The field objDiarPoint holds the object named DearPoint, whose DearPoint component
		// receives the plus, minus and save buttons.
		mgr.objDiarPoint = Obj("DearPoint");
		var dear = mgr.objDiarPoint.AddComponent<DearPoint>();
		dear.objDearPointText = Label("DearPointText", null);
		Btn("DearPlusButton", null, dear, "onClickPlusButton");
		Btn("DearMinusButton", null, dear, "onClickMinusButton");
		Btn("DearSaveButton", null, dear, "onClickSaveButton");
		mgr.objSkillViewText = Label("SkillView", null);
		mgr.objSkillViewText.AddComponent<SkillTextView>();
		mgr.objStatusViewText = Label("StatusView", null);
		mgr.objStatusViewText.AddComponent<StatusView>();
		mgr.objEnemyStatusViewText = Label("EnemyStatusView", null);
		mgr.objEnemyStatusViewText.AddComponent<EnemyStatusView>();
		var story = Obj("ShortStorySaveData").AddComponent<ShortStorySaveData>();
		story.objNumberText = Label("StoryNumberText", null);
		Btn("StoryPlusButton", null, story, "onClickPlusButton");
		Btn("StoryMinusButton", null, story, "onClickMinusButton");
		Btn("StorySaveButton", null, story, "onClickSaveButton");
		// Each button is named after the CheatManager method it calls.
		foreach (var method in new[] { "onClickBackmenu", "onClickGoButtle", "onClickGoSpecialButtle", "onClickDeleteSaveData",
			"onClickSkillPattern1", "onClickSkillPattern2", "onClickSkillPattern3",
			"onClickCharcterStatusButton1", "onClickCharcterStatusButton2", "onClickCharcterStatusButton3",
			"onClickEnemyStatusButton1", "onClickEnemyStatusButton2", "onClickEnemyStatusButton3" })
			Btn(method, null, mgr, method);
		var soundTest = Obj("SoundTest").AddComponent<SoundTest>();
		// The AudioSource goes on the SoundTest object itself, with one SE clip set in advance.
		soundTest.audioSource = soundTest.gameObject.AddComponent<AudioSource>();
		soundTest.audioSource.clip = Resources.Load<AudioClip>("Sounds/SE/se_battle_nomal_damege");
	}
}
