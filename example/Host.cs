// The start's engine side: loads the first scene, then runs the input commands and tells what
// the screen shows after each.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scenes are registered only after the reset and the seeding. LoadScene(0) then builds the studio
/// intro, which Register ties to index 0.
/// </summary>
public static class Host
{
	public static void Start(int seed)
	{
		Engine.Reset();
		Engine.Seed = seed;
		Scenes.Register();
		Engine.LoadScene(0);
	}

	/// <summary>
	/// Advances the engine one frame per step. A count of zero or less steps nothing.
	/// </summary>
	static void Wait(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
		}
	}

	static Vector3 Centre()
	{
		return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
	}

	// the screen point over an object, through the orthographic camera
	static Vector3 ScreenPoint(GameObject go)
	{
		Collider2D col = go.GetComponent<Collider2D>();
		Vector3 world = col != null ? col.bounds.center : go.transform.position;
		Camera cam = Camera.main;
		float halfHeight = cam.orthographicSize;
		// Half the visible width follows from the aspect ratio. With orthographicSize 6.666666 on
		// a 1280 by 720 screen it is about 11.85 world units.
		float halfWidth = halfHeight * Screen.width / Screen.height;
		Vector3 offset = world - cam.transform.position;
		// Maps the camera offset to pixels. An offset of 0 gives the screen centre, and offset.x
		// equal to halfWidth gives x = Screen.width.
		return new Vector3((offset.x / halfWidth + 1) * Screen.width / 2f, (offset.y / halfHeight + 1) * Screen.height / 2f, 0);
	}

	// runs one command line; null when the line is not a command
	public static string Run(string line)
	{
		// Splits into at most two pieces, the command and the rest, so "tap some name" keeps the
		// space in its argument. A blank line gives no words and returns null.
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return null;
		}
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "wait":
				int frames;
				if (!int.TryParse(arg, out frames))
				{
					return null;
				}
				Wait(frames);
				break;
			case "down":
				Engine.SetMouse(Centre(), true);
				Wait(1);
				break;
			case "up":
				Engine.SetMouse(Centre(), false);
				Wait(1);
				break;
			case "tap":
				GameObject go = Engine.Find(arg);
				if (go == null)
				{
					return "no active object named " + arg;
				}
				Vector3 point = ScreenPoint(go);
				// Press and release land in separate frames at the same point.
				// SimpleButton.isPressed needs this, because it arms on the press and fires only
				// on the release.
				Engine.SetMouse(point, true);
				Wait(1);
				Engine.SetMouse(point, false);
				Wait(1);
				break;
			case "back":
				Engine.PressKey(KeyCode.Escape);
				Wait(1);
				break;
			case "pause":
				Engine.SendPause(true);
				Wait(1);
				break;
			case "resume":
				Engine.SendPause(false);
				Wait(1);
				break;
			default:
				return null;
		}
		return Status();
	}

	/// <summary>
	/// A null component, or one under an inactive parent, counts as hidden.
	/// </summary>
	static bool Shown(Component c)
	{
		return c != null && c.gameObject.activeInHierarchy;
	}

	public static string Status()
	{
		List<string> parts = new List<string>();
		parts.Add("scene " + Engine.SceneName);
		GameController gc = GameController.instance;
		if (Engine.SceneName == "game" && gc != null)
		{
			parts.Add("score " + gc.scoreValue);
			parts.Add("best " + gc.bestScore);
			parts.Add("coins " + gc.totalCoins);
			if (Shown(gc.pauseMenu)) parts.Add("pause menu");
			if (Shown(gc.continuePanel)) parts.Add("continue panel (cost " + gc.continuePanel.costText.value + ")");
			if (Shown(gc.storeMenu)) parts.Add("store");
			if (Shown(gc.endScreen)) parts.Add("end screen");
			if (Shown(gc.endScreen) && gc.endScreen.characterMode) parts.Add("character mode: " + gc.guiCharacterName.text);
			if (gc.countdown.activeInHierarchy) parts.Add("countdown");
			if (gc.character.deadTimer > 0) parts.Add("runner down");
		}
		GameObject popup = Engine.Find("popup");
		// The popup counts as open only while its renderer is enabled, and Scenes builds it
		// disabled.
		if (Engine.SceneName == "title_screen" && popup != null && popup.GetComponent<Renderer>().enabled)
		{
			parts.Add("popup");
		}
		if (Time.timeScale == 0)
		{
			parts.Add("paused");
		}
		return string.Join(" | ", parts);
	}
}
