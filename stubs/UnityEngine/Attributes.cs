// Stand-in for the Unity engine: the script attributes used (SerializeField has no effect; RequireComponent adds the required component).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type mRequired;
		public RequireComponent(Type requiredComponent) { mRequired = requiredComponent; }
	}
}
