// The example's own parts that stand in for what the Unity editor and its UI give a scene: buttons, input fields
// and animation events, and the typed commands that play the game from a terminal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A clickable object: calls the method on the target, as a button's inspector entry does.</summary>
public class Button : MonoBehaviour
{
	public Component target;
	public string method;
	public string argument;
	public Action action;

	public void Click()
	{
		if (action != null) { action(); return; }
		var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		m.Invoke(target, argument == null ? null : new object[] { argument });
	}
}

/// <summary>An input field's end-edit handlers, as wired in the inspector.</summary>
public class OnEdit : MonoBehaviour
{
	public Action action;
}

/// <summary>Stands in for an animation: after the given seconds it sends its event to its object, or destroys it.</summary>
public class Timed : MonoBehaviour
{
	public float seconds;
	public string message;
	float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < seconds) return;
		enabled = false;
		if (message == null) Destroy(gameObject); else SendMessage(message);
	}
}

/// <summary>Reads typed commands and answers with what the screen shows.</summary>
public static class Host
{
	public static void Start(string persistentDataPath = null)
	{
		Engine.Reset();
		// MoonSharp looks for Unity's own script loader once and prints why it can't use it: keep that off the screen.
		var screen = Console.Out;
		Console.SetOut(Console.Error);
		MoonSharp.Interpreter.Script.DefaultOptions.ToString();
		Console.SetOut(screen);
		if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
		Scenes.Register();
		Application.LoadLevel("Scene_Title");
		Engine.RunFrames(2);
	}

	static GameObject Shown(string name)
	{
		return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && (o.GetComponent<Button>() != null || o.GetComponent<InputField>() != null))
			?? throw new ArgumentException("no button or field shown named " + name);
	}

	public static void Click(string name) { Engine.RunFrame(() => Shown(name).GetComponent<Button>().Click()); }

	public static void Type(string name, string text)
	{
		Engine.RunFrame(() => {
			var field = Shown(name);
			field.GetComponent<InputField>().text = text;
			var edit = field.GetComponent<OnEdit>();
			if (edit != null) edit.action();
		});
	}

	public static string Screen()
	{
		var shown = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
		var lines = new List<string> { "scene: " + Application.loadedLevelName };
		lines.AddRange(shown.SelectMany(o => o.GetComponents<Text>()).Where(t => t.enabled && t.text != "").Select(t => "text " + t.name + ": " + t.text));
		lines.AddRange(shown.SelectMany(o => o.GetComponents<InputField>()).Select(f => "field " + f.name + ": " + f.text));
		lines.Add("shown: " + string.Join(", ", shown.Where(o => o.GetComponent<Image>() != null || o.GetComponent<Canvas>() != null || o.GetComponent<SpriteRenderer>() != null).Select(o => o.name).Distinct()));
		lines.Add("buttons: " + string.Join(", ", shown.Where(o => o.GetComponent<Button>() != null).Select(o => o.name)));
		lines.Add("sprites: " + string.Join(", ", shown.SelectMany(o => o.GetComponents<Image>().Select(i => i.sprite))
			.Concat(shown.SelectMany(o => o.GetComponents<SpriteRenderer>()).Where(r => r.enabled).Select(r => r.sprite)).Where(s => s != null).Select(s => s.name)));
		var sound = GameManager.thisInstance == null ? null : GameManager.thisInstance.soundManager;
		if (sound != null)
		{
			lines.Add("bgm: " + (sound.BGM.isPlaying ? sound.BGM.clip.name : ""));
			lines.Add("se: " + string.Join(", ", shown.SelectMany(o => o.GetComponents<AudioSource>()).Where(s => s != sound.BGM && s.isPlaying).Select(s => s.clip.name)));
		}
		return string.Join("\n", lines);
	}

	/// <summary>One command: click NAME, key KEY, type NAME TEXT, run FRAMES, wait SECONDS, show, quit.</summary>
	public static string Execute(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		switch (parts[0])
		{
			case "click": Click(parts[1]); return "";
			case "key": Engine.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1])); Engine.RunFrame(); return "";
			case "type": Type(parts[1], parts.Length > 2 ? parts[2] : ""); return "";
			case "run": Engine.RunFrames(int.Parse(parts[1])); return "";
			case "wait": Engine.RunSeconds(float.Parse(parts[1])); return "";
			case "show": return Screen();
			default: return "commands: click NAME | key KEY | type NAME TEXT | run FRAMES | wait SECONDS | show | quit";
		}
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start();
		Console.WriteLine(Host.Screen());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try { var output = Host.Execute(line); if (output != "") Console.WriteLine(output); }
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}
	}
}
