// Stand-in for NGUI's input side (UIButton, UISlider, UIInput, EventDelegate, UIEventListener, UICamera): plain state.
// A click arrives as NGUI delivers it, the message "OnClick" sent to the button's GameObject
// (e.g. button.gameObject.SendMessage("OnClick")); UIButton then runs its onClick list if enabled.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	// Runs the callback, or the target's parameterless method of that name (private ones too).
	public void Execute()
	{
		if (mCallback != null) { mCallback(); return; }
		if (target == null) return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) { m.Invoke(target, null); return; }
		}
	}

	bool Same(EventDelegate o) { return o != null && (mCallback != null ? mCallback == o.mCallback : o.mCallback == null && target == o.target && methodName == o.methodName); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null && del != null && !list.Exists(d => d.Same(del))) list.Add(del);
	}
	public static void Add(List<EventDelegate> list, Callback callback) { Add(list, new EventDelegate(callback)); }
	public static void Set(List<EventDelegate> list, EventDelegate del) { if (list == null) return; list.Clear(); Add(list, del); }
	public static void Set(List<EventDelegate> list, Callback callback) { Set(list, new EventDelegate(callback)); }
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
	public Color defaultColor = Color.white, hover = Color.white, pressed = Color.white, disabledColor = Color.gray;
	bool mIsEnabled = true;

	// As NGUI: a disabled component is a disabled button; the sprite on the button shows the state's sprite.
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			UISprite sprite = GetComponent<UISprite>();
			string name = value ? normalSprite : disabledSprite;
			if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
		}
	}

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;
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
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
}

// The NGUI event camera; mainCamera is the Camera beside the first active UICamera.
public class UICamera : MonoBehaviour
{
	public static Camera mainCamera
	{
		get { UICamera c = FindObjectOfType<UICamera>(); return c != null ? c.GetComponent<Camera>() : null; }
	}
}
