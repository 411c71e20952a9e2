// The start's loop: reads typed commands, turns them into input for the engine stand-in's
// frames, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	const float FrameTime = 1f / 60;

	static Input.FrameInput Touch(TouchPhase phase, Vector2 at, bool overUI = false)
	{
		var f = new Input.FrameInput { overUI = overUI, mousePosition = at };
		f.touches.Add(new UnityEngine.Touch { phase = phase, position = at });
		return f;
	}

	static void RunQueued()
	{
		while (Input.HasQueued) Host.Frame(FrameTime);
		Host.Frame(FrameTime);
	}

	/// A tap at the screen's centre; a full-screen button that is showing takes it as a click.
	/// RunQueued plays the queued input and one frame more.
	public static void Tap()
	{
		var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		var button = GameScene.tapButtons.FirstOrDefault(b => b && b.isActiveAndEnabled && b.IsInteractable());
		Input.Feed(Touch(TouchPhase.Began, centre, button != null));
		Input.Feed(Touch(TouchPhase.Ended, centre, button != null));
		RunQueued();
		// the click comes with the release, after that frame's input was read
		if (button != null) button.OnPointerClick(new PointerEventData(EventSystem.current) { position = centre, pressPosition = centre });
		Host.Frame(FrameTime);
	}

	public static void Swipe(string direction)
	{
		var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		float d = Screen.height / 6f;
		var offset = direction == "up" ? new Vector2(0, d) : direction == "down" ? new Vector2(0, -d) : direction == "left" ? new Vector2(-d, 0) : new Vector2(d, 0);
		Input.Feed(Touch(TouchPhase.Began, centre));
		Input.Feed(Touch(TouchPhase.Moved, centre + offset / 2));
		Input.Feed(Touch(TouchPhase.Ended, centre + offset));
		RunQueued();
	}

	/// Presses the active button of that name; false when none is showing.
	public static bool Click(string name)
	{
		var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.IsInteractable());
		if (button == null) return false;
		button.OnPointerClick(new PointerEventData(EventSystem.current));
		RunQueued();
		return true;
	}

	/// Keyboard buttons pressed together: Jump, Fire2, or Left/Right for the Horizontal axis.
	public static void Key(string names)
	{
		var down = new Input.FrameInput();
		var up = new Input.FrameInput();
		foreach (var name in names.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string button = name == "Left" || name == "Right" ? "Horizontal" : name;
			down.buttonsDown.Add(button);
			up.buttonsUp.Add(button);
			if (button == "Horizontal") down.axes[button] = up.axes[button] = name == "Left" ? -1 : 1;
		}
		Input.Feed(down);
		Input.Feed(up);
		RunQueued();
	}

	public static void Wait(float seconds) { Host.Run(seconds, FrameTime); }

	/// The current state, the active labels with their text, the active buttons and the log lines
	/// since the last print.
	public static string Screen_()
	{
		var ui = GameObject.Find("UIController");
		var state = ui ? ui.GetComponent<ScreenManager>().currentState : null;
		var lines = new List<string> { "[" + (state ? state.name : "-") + "]" + (Time.timeScale == 0 ? " (paused)" : "") };
		// a button's title (its label named Text) is printed under the button's name
		string Name(Graphic g) { return g.name == "Text" && g.transform.parent.GetComponent<Button>() ? g.transform.parent.name : g.name; }
		var labels = UnityEngine.Object.FindObjectsOfType<Graphic>().Where(g => !(g is TextMeshPro)).Select(g => g is TMP_Text t ? (Name(g), t.text) : g is Text x ? (Name(g), x.text) : (null, null))
			.Where(p => p.Item1 != null && p.Item2 != "").Select(p => p.Item1 + ": " + p.Item2.Replace("\n", " "));
		lines.Add("  " + string.Join(" | ", labels));
		var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && b.IsInteractable()).Select(b => b.name).Distinct();
		lines.Add("  buttons: " + string.Join(" ", buttons));
		foreach (var l in Debug.lines) lines.Add("  > " + l);
		Debug.lines.Clear();
		return string.Join("\n", lines);
	}
}
