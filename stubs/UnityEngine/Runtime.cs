// Stand-in for the Unity 4 engine: time, input, screen, application, log, GUI buttons, saved
// preferences (in memory, for the run) and the device's activity indicator (printed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		static bool s_held;
		static bool s_wasHeld;
		static bool s_down;
		static bool s_up;
		static string s_key;
		static string s_keyDown;

		// Host side: where the mouse is.
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// This is always 0 in the stub, unlike Unity, which counts the touches on the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }

		// Host side: whether the mouse button is held.
		public static void SetMouseButton(bool held)
		{
			s_held = held;
		}

		// Host side: a key pressed in the next frame.
		public static void SetKeyDown(string key)
		{
			s_key = key;
		}

		/// <summary>
		/// Only button 0 is tracked here, while Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyDown(string name) { return name == s_keyDown; }

		internal static void NextFrame()
		{
			s_down = s_held && !s_wasHeld;
			s_up = !s_held && s_wasHeld;
			s_wasHeld = s_held;
			s_keyDown = s_key;
			s_key = null;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;

		/// <summary>
		/// The fullscreen argument is ignored and the size changes at once, while Unity applies the
		/// change at the end of the frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android,
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// The value is fixed here, while Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}
	}

	public enum AndroidActivityIndicatorStyle
	{
		Large,
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
			Console.WriteLine("Device: activity indicator style " + style);
		}

		public static void StartActivityIndicator()
		{
			Console.WriteLine("Device: activity indicator shown");
		}

		public static void StopActivityIndicator()
		{
			Console.WriteLine("Device: activity indicator hidden");
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}
	}

	public static class GUI
	{
		// True in the frame the mouse button goes up inside the rectangle (GUI y runs down from the top).
		public static bool Button(Rect position, string text)
		{
			Engine.guiButtons.Add(new KeyValuePair<Rect, string>(position, text));
			Vector3 mouse = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue) { return s_values.ContainsKey(key) ? (int)s_values[key] : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return s_values.ContainsKey(key) ? (float)s_values[key] : defaultValue; }
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void DeleteAll() { s_values.Clear(); }

		public static void Save()
		{
		}
	}

	public class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
