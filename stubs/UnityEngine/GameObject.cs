// Stand-in for UnityEngine.GameObject (Unity engine): a named, tagged, layered object in the scene
// tree with its components. Active flags (activeSelf/activeInHierarchy, SetActive sending
// Awake/OnEnable/OnDisable), AddComponent, the GetComponent* family, and the static
// Find/FindWithTag/FindGameObject(s)WithTag over live, active scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;   // made by a prefab builder: not in the scene, gets no messages
		internal bool m_Keep;      // DontDestroyOnLoad
		internal bool m_Dying;     // being destroyed (messages running)
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			World.RegisterObject(this);
			m_Transform = (Transform)World.CreateComponent(this, typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any tag string is kept in this stub, and null becomes "Untagged"; Unity instead throws
		/// when the tag is not one defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		/// <summary>Activating sends Awake (first time) and OnEnable down the tree; deactivating OnDisable.</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (m_IsAsset || m_Destroyed) return;
			bool after = activeInHierarchy;
			if (before != after) World.PropagateActive(this, after);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Required != null && GetComponent(req.m_Required) == null) AddComponent(req.m_Required);
			Component c = World.CreateComponent(this, componentType);
			if (!m_IsAsset && activeInHierarchy) World.Activate(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		/// <summary>Depth first through this object and its children; inactive objects only when asked.</summary>
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			return FirstInChildren<T>(this, includeInactive);
		}

		static T FirstInChildren<T>(GameObject go, bool includeInactive)
		{
			T found = go.GetComponent<T>();
			if (found != null) return found;
			foreach (var child in go.m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				found = FirstInChildren<T>(child.m_GameObject, includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			foreach (var c in go.m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			foreach (var child in go.m_Transform.m_Children)
				if (includeInactive || child.m_GameObject.m_ActiveSelf)
					CollectInChildren(child.m_GameObject, includeInactive, list);
		}

		/// <summary>This object, then its parents; only active objects.</summary>
		public T GetComponentInParent<T>()
		{
			if (!activeInHierarchy) return default(T);
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// ---- finding ----

		/// <summary>The first active scene object with this name (or path "a/b/c").</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Trim('/').Split('/');
			bool rooted = name.StartsWith("/");
			foreach (var go in World.LiveObjects())
			{
				if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = (object)t != null && t.m_GameObject.m_Name == parts[i];
				}
				if (ok && rooted && (object)t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that no object uses gives null in this stub, unlike Unity, which throws when the
		/// tag is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in World.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// An unused tag gives an empty array in this stub, where Unity throws for a tag the
		/// project does not define.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in World.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
