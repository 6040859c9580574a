// Stand-in for the Unity engine: Input (keys pressed by the host through StubHost.PressKey; no touches, no mouse).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();

		// a pressed key reads as down until the end of the next frame
		internal static void Press(KeyCode key) { sDown.Add(key); }
		internal static void EndFrame() { sDown.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "there are no touches"); }
	}
}
