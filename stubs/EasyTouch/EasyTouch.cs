// Stand-in for the EasyTouch gesture plugin: the static events the game listens to, and the gesture data it
// reads. Nothing reads real touches; a host raises a gesture with RaiseSwipeEnd / RaiseTouchUp.
using System;

public class Gesture
{
	public EasyTouch.SwipeDirection swipe;
	public float swipeLength;
}

public static class EasyTouch
{
	public enum SwipeDirection { None, Left, Right }

	public static event Action<Gesture> On_SwipeEnd;
	public static event Action<Gesture> On_TouchUp;

	// Stand-in only: deliver a gesture to the listeners.
	public static void RaiseSwipeEnd(Gesture g) { if (On_SwipeEnd != null) On_SwipeEnd(g); }
	public static void RaiseTouchUp(Gesture g) { if (On_TouchUp != null) On_TouchUp(g); }
}
