// Stand-in for the UnityEngine inspector/editor attributes (Unity engine): markers; only
// RequireComponent is read (AddComponent adds the component it names).
using System;

namespace UnityEngine
{
	// Unity limits this to fields; properties are allowed here too, as the game puts one on a property.
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		internal readonly Type m_Required;
		public RequireComponent(Type requiredComponent) { m_Required = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
}
