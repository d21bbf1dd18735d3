// The short story scenes as the Unity editor would hold them: the story player and the story collection.
using System.Linq;
using UnityEngine;
using Maiden.Script;

public static class StoryScenes
{
	public static void Register()
	{
		Engine.RegisterScene("Scene_ShortStory", ShortStory);
		Engine.RegisterScene("Scene_ShortStoryCollection", ShortStoryCollection);
	}

	static void ShortStory()
	{
		var background = Scenes.Image("Background", null);
		var face = Scenes.Image("Face", null);
		face.AddComponent<FaceChange>();
		var mgr = Scenes.Obj("ShortStoryManager").AddComponent<ShortStoryManager>();
		mgr.objBG = background;
		mgr.objFaceChange = face;
		var talkWindow = Scenes.Obj("TalkWindow");
		mgr.objCharTalk = Scenes.Label("TalkText", talkWindow);
		// The talk window itself is the click area and calls TalkTapped.
		Scenes.Clickable(talkWindow, mgr, "TalkTapped");
		// Makes three choices, Choice1 to Choice3. Each delegate keeps its own index, so Choice1
		// calls ChoiceSelect(0); ShortStoryManager hides the choices the script does not use.
		mgr.objChoices = Enumerable.Range(0, 3).Select(i => {
			var choice = Scenes.Obj("Choice" + (i + 1));
			Scenes.Label("ChoiceText" + (i + 1), choice);
			choice.AddComponent<Button>().action = () => mgr.ChoiceSelect(i);
			return choice;
		}).ToArray();
	}

	static void ShortStoryCollection()
	{
		var mgr = Scenes.Obj("ShortStoryCollectionManager").AddComponent<ShortStoryCollectionManager>();
		// Makes one button per chapter from 0 to StoryScripts.max_chapter inclusive, so a
		// max_chapter of 4 gives Story0 to Story4, each calling ChooseStory with its own number.
		mgr.objStories = Enumerable.Range(0, StoryScripts.max_chapter + 1).Select(i => {
			var story = Scenes.Obj("Story" + i);
			Scenes.Label("StoryTitle" + i, story);
			story.AddComponent<Button>().action = () => mgr.ChooseStory(i);
			return story;
		}).ToArray();
		Scenes.Btn("BackButton", null, mgr, "OnClickBack");
	}
}
