// Stand-in for the EasyTouch gesture plugin: the static events the game listens to, and the gesture data it
// reads. Nothing reads real touches; a host raises a gesture with RaiseSwipeEnd / RaiseTouchUp.
using UnityEngine;

public class Gesture
{
	public EasyTouch.SwipeDirection swipe;
	public float swipeLength;
	public Vector2 position;
}

public class EasyTouch : MonoBehaviour
{
	public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight, Other }
	public delegate void SwipeEndHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);

	public static event SwipeEndHandler On_SwipeEnd;
	public static event TouchUpHandler On_TouchUp;

	// Stand-in only: deliver a gesture to the listeners.
	public static void RaiseSwipeEnd(Gesture g) { if (On_SwipeEnd != null) On_SwipeEnd(g); }
	public static void RaiseTouchUp(Gesture g) { if (On_TouchUp != null) On_TouchUp(g); }
}
