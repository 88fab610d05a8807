// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles are simulated; the system keeps
// its play state and the start values the code sets. Play and Stop also reach child systems, as
// Unity's default withChildren does. Until Play/Stop is called, a system counts as playing while its
// object is active (it plays on awake).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f;
		private bool m_Controlled;  // Play/Stop called at least once
		private bool m_PlayingFlag;

		private bool m_Playing
		{
			get { return m_Controlled ? m_PlayingFlag : gameObject != null && gameObject.activeInHierarchy; }
			set { m_Controlled = true; m_PlayingFlag = value; }
		}

		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false;
		}
	}
}
