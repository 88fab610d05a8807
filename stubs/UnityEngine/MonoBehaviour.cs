// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of scripts. The engine finds the
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
// OnApplicationQuit, OnTrigger*) by name through reflection, private ones too (see World.cs).
// Invoke/InvokeRepeating call a method by name on scaled time.
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_OnEnableCalled;

		public void Invoke(string methodName, float time) { World.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { World.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { World.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { World.CancelInvoke(this, methodName); }
	}
}
