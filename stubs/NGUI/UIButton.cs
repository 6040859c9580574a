// Stand-in for NGUI's input side (UIButton, UISlider, UIInput, EventDelegate, UICamera): plain state.
// A click arrives as NGUI delivers it, the message "OnClick" sent to the button's GameObject
// (e.g. button.gameObject.SendMessage("OnClick")); UIButton then runs its onClick list if enabled.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A handler in an onClick or onChange list: a delegate, or a script's method named by text.
public class EventDelegate
{
	readonly Action mCall;

	EventDelegate(Action call) { mCall = call; }
	// the target's own method of that name taking nothing (private ones too)
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mCall = () => target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);
	}

	public static void Execute(List<EventDelegate> list) { foreach (EventDelegate d in list.ToArray()) d.mCall(); }
	public static void Add(List<EventDelegate> list, EventDelegate del) { list.Add(del); }
	// the list then holds that handler alone
	public static void Set(List<EventDelegate> list, Action call) { list.Clear(); list.Add(new EventDelegate(call)); }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	// the looks of its states, which the game sets; nothing is drawn
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
	public Color defaultColor, hover, pressed, disabledColor;

	// a disabled button is a disabled component
	public bool isEnabled { get { return enabled; } set { enabled = value; } }

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	// Setting a different value (kept within 0..1) runs onChange.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

// The NGUI event camera; mainCamera is the Camera beside the first active UICamera.
public class UICamera : MonoBehaviour
{
	public static Camera mainCamera
	{
		get { UICamera c = FindObjectOfType<UICamera>(); return c != null ? c.GetComponent<Camera>() : null; }
	}
}
