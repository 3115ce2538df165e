using System;
using System.Globalization;
using UnityEngine;

// The start: boots the game, loads the menu, then runs frames of 1/30 s on the commands typed, one a line.
public static class Program
{
	const float FRAME = 1 / 30.0f;

	public static void Main()
	{
		Scenes.Boot();
		Run("load menu");
		Console.WriteLine("Commands: load <menu|map|game|debug>, screen <w> <h>, click <x> <y>, drag <x1> <y1> <x2> <y2>, key <k>, wait <seconds>, show, quit");
		string line;
		while ((line = Console.ReadLine()) != null && Run(line))
		{
		}
	}

	// Runs one command (pixels from the bottom left of the screen); false on quit.
	public static bool Run(string command)
	{
		string[] words = command.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (words.Length == 0 ? "" : words[0])
			{
			case "":
				break;
			case "load":
				if (Array.IndexOf(Scenes.names, words[1]) < 0)
				{
					Console.WriteLine("No scene " + words[1]);
					break;
				}
				Application.LoadLevel(words[1]);
				Frames(1);
				break;
			case "screen":
				Screen.SetResolution((int)Number(words[1]), (int)Number(words[2]), false);
				Frames(1);
				break;
			case "click":
				Drag(Number(words[1]), Number(words[2]), Number(words[1]), Number(words[2]), 1);
				Frames(4);
				break;
			case "drag":
				Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]), 6);
				break;
			case "key":
				Input.SetKeyDown(words[1]);
				Frames(1);
				break;
			case "wait":
				Frames((int)Math.Round(Number(words[1]) / FRAME));
				break;
			case "show":
				Show();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			Console.WriteLine("Bad command: " + command);
		}
		return true;
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			Engine.Step(FRAME);
		}
	}

	// Presses the mouse at (x1, y1), moves it to (x2, y2) over some frames, and releases it there.
	// A click holds the button for two frames and lets four more go by, as a finger would.
	static void Drag(float x1, float y1, float x2, float y2, int moveFrames)
	{
		Input.mousePosition = new Vector3(x1, y1, 0);
		Input.SetMouseButton(true);
		Frames(1);
		for (int i = 1; i <= moveFrames; ++i)
		{
			Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / moveFrames, y1 + (y2 - y1) * i / moveFrames, 0);
			Frames(1);
		}
		Input.SetMouseButton(false);
		Frames(1);
	}

	// Each active object with a renderer, and each GUI button drawn: name and screen rectangle.
	static void Show()
	{
		Camera camera = Camera.main;
		foreach (Renderer renderer in camera == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(typeof(Renderer)))
		{
			Vector3 min = camera.WorldToScreenPoint(renderer.bounds.min);
			Vector3 max = camera.WorldToScreenPoint(renderer.bounds.max);
			BitmapText text = renderer.GetComponent<BitmapText>();
			Console.WriteLine(renderer.name + (text != null ? " \"" + text.text + "\"" : "") + "  x " + Span(min.x, max.x) + "  y " + Span(min.y, max.y));
		}
		foreach (var button in Engine.guiButtons)
		{
			Rect r = button.Key;
			Console.WriteLine("button \"" + button.Value + "\"  x " + Span(r.x, r.x + r.width) + "  y " + Span(Screen.height - r.y - r.height, Screen.height - r.y));
		}
	}

	static string Span(float from, float to)
	{
		return Mathf.FloorToInt(from + 0.5f) + "-" + Mathf.FloorToInt(to + 0.5f);
	}
}
