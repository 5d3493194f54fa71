// Stand-in for Unity's Input, Touch, Screen and SystemInfo (UnityEngine); the host sets the input state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_Touches = new Touch[0];
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static HashSet<string> s_Buttons = new HashSet<string>(), s_ButtonsSeen = new HashSet<string>(), s_ButtonsPrev = new HashSet<string>();
		static bool[] s_Mouse = new bool[3], s_MouseSeen = new bool[3], s_MousePrev = new bool[3];

		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static int touchCount => s_Touches.Length;
		public static Touch[] touches => (Touch[])s_Touches.Clone();
		public static Touch GetTouch(int index) => s_Touches[index];
		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static bool GetButton(string buttonName) => s_Buttons.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => s_Buttons.Contains(buttonName) && !s_ButtonsPrev.Contains(buttonName);
		public static bool GetMouseButton(int button) => s_Mouse[button];
		public static bool GetMouseButtonDown(int button) => s_Mouse[button] && !s_MousePrev[button];
		public static bool GetMouseButtonUp(int button) => !s_Mouse[button] && s_MousePrev[button];

		public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		public static void SetButton(string buttonName, bool down) { if (down) s_Buttons.Add(buttonName); else s_Buttons.Remove(buttonName); }
		public static void SetMouseButton(int button, bool down) { s_Mouse[button] = down; }

		// The player loop calls this at the start of each frame: Down/Up compare with the state seen in the previous frame.
		internal static void NextFrame()
		{
			s_ButtonsPrev = s_ButtonsSeen; s_ButtonsSeen = new HashSet<string>(s_Buttons);
			s_MousePrev = s_MouseSeen; s_MouseSeen = (bool[])s_Mouse.Clone();
		}

		internal static void Reset()
		{
			s_Touches = new Touch[0]; s_Axes.Clear();
			s_Buttons = new HashSet<string>(); s_ButtonsSeen = new HashSet<string>(); s_ButtonsPrev = new HashSet<string>();
			s_Mouse = new bool[3]; s_MouseSeen = new bool[3]; s_MousePrev = new bool[3];
			acceleration = Vector3.zero; mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceName => Environment.MachineName;
	}
}
