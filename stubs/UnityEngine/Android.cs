// Stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject as the Android device. Calls are recorded in
// StubHost.AndroidCalls and do nothing: they return default values (or StubHost.AndroidHandler's answer), except getDeviceID.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string mClassName;

		/// <summary>
		/// args are dropped here, while Unity passes them to the Java constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { mClassName = className; }

		public void Call(string methodName, params object[] args) { Run(methodName, args, typeof(void)); }
		public T Call<T>(string methodName, params object[] args) { return (T)Run(methodName, args, typeof(T)); }
		public void CallStatic(string methodName, params object[] args) { Run(methodName, args, typeof(void)); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Run(methodName, args, typeof(T)); }
		/// <summary>
		/// Releases nothing, whereas Unity's Dispose frees the Java object reference.
		/// </summary>
		public void Dispose() { }

		object Run(string methodName, object[] args, Type result)
		{
			string call = mClassName + "." + methodName;
			StubHost.AndroidCalls.Add(call);
			object answer = StubHost.AndroidHandler?.Invoke(call, args);
			if (answer != null) return answer;
			if (methodName == "getDeviceID" && result == typeof(string)) return StubHost.DeviceId;
			if (result == typeof(AndroidJavaObject)) return new AndroidJavaObject(mClassName);
			return result.IsValueType && result != typeof(void) ? Activator.CreateInstance(result) : null;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
