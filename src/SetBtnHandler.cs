using System.Reflection;
using UnityEngine;

/// <summary>
/// SetBtnHandler makes a method of the MonoBehaviour, named as text and usually private, the click
/// handler of the NGUI button on a child (by path) or on a given Transform, replacing any handler
/// set before. The method may take no argument or the clicked GameObject; parameters with a
/// default get it. A missing child or method does nothing.
/// </summary>
public static class SetBtnHandlerExtension
{
	public static void SetBtnHandler(this MonoBehaviour mb, string childPath, string method)
	{
		mb.SetBtnHandler(mb.transform.Find(childPath), method);
	}

	public static void SetBtnHandler(this MonoBehaviour mb, Transform btn, string method)
	{
		if (btn == null)
			return;
		UIButton button = btn.GetComponent<UIButton>();
		if (button == null)
			button = btn.gameObject.AddComponent<UIButton>();
		GameObject clicked = btn.gameObject;
		EventDelegate.Set(button.onClick, delegate() { CallByName(mb, method, clicked); });
	}

	static void CallByName(MonoBehaviour mb, string method, GameObject clicked)
	{
		if (mb == null)
			return;
		for (System.Type t = mb.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != method)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					args[i] = ps[i].ParameterType == typeof(GameObject) ? clicked : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				return;
			}
		}
	}

	// Shows the button's state at once after isEnabled changed: the normal or the disabled sprite.
	public static void RefreshButtonOffset(this UIButton btn)
	{
		UISprite sprite = btn.GetComponent<UISprite>();
		string name = btn.isEnabled ? btn.normalSprite : btn.disabledSprite;
		if (sprite != null && !string.IsNullOrEmpty(name))
			sprite.spriteName = name;
	}
}
