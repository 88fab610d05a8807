// Stand-in for UnityEngine.Component (Unity engine): a part attached to a GameObject. gameObject,
// transform, tag and name are its GameObject's; the GetComponent* family forwards to the GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		// Set while the engine constructs a component, so that its constructor already knows its owner.
		internal static GameObject s_Constructing;

		internal GameObject m_GameObject;
		internal long m_Serial;

		public Component()
		{
			m_GameObject = s_Constructing;
			m_Serial = World.NextSerial();
		}

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	/// <summary>Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Enabling/disabling a MonoBehaviour on an active object sends OnEnable/OnDisable.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour && !m_Destroyed && (object)m_GameObject != null && !m_GameObject.m_IsAsset && m_GameObject.activeInHierarchy)
				{
					if (value) World.Activate(this);
					else World.Deactivate(this);
				}
			}
		}
	}
}
