// Stand-in for UnityEngine.Object (Unity engine): the base of every engine object. Holds the name
// and instance id; compares equal to null once destroyed; Instantiate (copies, see Instantiate.cs),
// Destroy (end of frame), DestroyImmediate, DontDestroyOnLoad and FindObject(s)OfType over live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal string m_Name = "";

		public Object() { m_InstanceID = ++s_NextId; }

		internal static int NextId() { return ++s_NextId; }

		/// <summary>A component's name is its GameObject's.</summary>
		public string name
		{
			get
			{
				var c = this as Component;
				if (c != null && c.m_GameObject != null) return c.m_GameObject.m_Name;
				return m_Name;
			}
			set
			{
				var c = this as Component;
				if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && Same(this, (Object)other);
		}

		// Compared with null, a destroyed object counts as null; two objects are the same only when
		// they are one object.
		static bool Same(Object x, Object y)
		{
			if ((object)x == null) return !y;
			if ((object)y == null) return !x;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) { return Same(x, y); }
		public static bool operator !=(Object x, Object y) { return !Same(x, y); }
		public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_Destroyed; }

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Cloner.Clone(original, false, default(Vector3), default(Quaternion)); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		internal Object ShallowCopy()
		{
			var o = (Object)MemberwiseClone();
			o.m_InstanceID = NextId();
			o.m_Destroyed = false;
			return o;
		}

		// ---- Destroy ----

		/// <summary>Destroys at the end of the current frame.</summary>
		public static void Destroy(Object obj) { World.DestroyLater(obj); }

		public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }

		/// <summary>Keeps the object (and its hierarchy) across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if ((object)go != null) go.m_Keep = true;
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in World.FindObjects(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in World.FindObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
