// Stand-in for Unity's Input, Touch, Screen and SystemInfo (UnityEngine); the host sets the input state.
using System;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_Touches = new Touch[0];

		public static Vector3 acceleration { get; set; }
		public static int touchCount => s_Touches.Length;
		public static Touch GetTouch(int index) => s_Touches[index];
		// The host sets touches and tilt only: no axis moves and no button is down.
		public static float GetAxis(string axisName) => 0f;
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;

		public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

		internal static void Reset()
		{
			s_Touches = new Touch[0];
			acceleration = Vector3.zero;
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
