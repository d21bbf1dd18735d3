using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the example's wiring, as a player at the terminal would.</summary>
static class Game
{
	/// <summary>A new run of the program with an empty save folder, standing on the title.</summary>
	public static void Start()
	{
		var saveDir = Path.Combine(Path.GetTempPath(), "maiden-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(saveDir);
		// A new run starts with no table loaded yet.
		foreach (var type in typeof(GameManager).Assembly.GetTypes())
			foreach (var name in new[] { "current", "current_path" })
			{
				var property = type.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (property != null && property.GetSetMethod(true) != null) property.SetValue(null, null);
			}
		Host.Start(saveDir);
	}

	/// <summary>A new run, on the home page with the tutorial closed.</summary>
	public static void StartAtHome()
	{
		Start();
		Click("StartButton");
		Engine.RunFrames(2);
		Click("CloseButton");
	}

	public static string Scene { get { return Application.loadedLevelName; } }

	public static bool Shown(string name)
	{
		return Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);
	}

	public static void Click(string name) { Host.Click(name); }

	public static string Text(string name)
	{
		return Engine.Objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<Text>().text).First();
	}

	public static void WaitFor(string scene, float seconds = 5)
	{
		for (var t = 0f; t < seconds && Scene != scene; t += Engine.FrameSeconds) Engine.RunFrame();
		Assert.Equal(scene, Scene);
		Engine.RunFrame();
	}

	public static Maiden.Status.BattleStatus Battle
	{
		get { return GameObject.Find("BattleStatus").GetComponent<BattleStatus>().model; }
	}

	/// <summary>Taps through a short story, taking the first answer at every choice.</summary>
	public static void PlayStory()
	{
		for (var i = 0; i < 30 && Scene == "Scene_ShortStory"; i++)
		{
			if (Shown("Choice1")) Click("Choice1"); else Click("TalkWindow");
			Engine.RunSeconds(1);
		}
	}

	/// <summary>Taps through the talk and, at each choice, picks the next of the given answers in turn (a lone choice sits in
	/// another slot) until the battle scene is left.</summary>
	public static void PlayBattle(string[] answers, int steps = 400)
	{
		var chosen = 0;
		for (var i = 0; i < steps && Scene == "Scene_Battle"; i++)
		{
			var shown = new[] { "Answer1", "Answer2", "Answer3" }.Where(Shown).ToList();
			var answer = answers[chosen % answers.Length];
			if (shown.Count > 0) { Click(shown.Contains(answer) ? answer : shown[0]); chosen++; }
			else if (Shown("TalkWindow")) Click("TalkWindow");
			Engine.RunSeconds(0.5f);
		}
	}
}
