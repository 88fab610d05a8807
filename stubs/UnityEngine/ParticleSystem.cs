// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles are simulated; the system keeps
// its play state and the start values the code sets. Play and Stop also reach child systems, as
// Unity's default withChildren does. Until Play/Stop is called, a playOnAwake system counts as
// playing while its object is active.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public float startRotation;
		public float emissionRate = 10f;
		public float duration = 5f;
		public float playbackSpeed = 1f;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public int maxParticles = 1000;
		private bool m_Controlled;  // Play/Stop called at least once
		private bool m_PlayingFlag;

		private bool m_Playing
		{
			get { return m_Controlled ? m_PlayingFlag : playOnAwake && gameObject != null && gameObject.activeInHierarchy; }
			set { m_Controlled = true; m_PlayingFlag = value; }
		}

		public bool isPlaying { get { return m_Playing; } }
		public bool isPaused { get { return false; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool isEmitting { get { return isPlaying && enableEmission; } }
		// No particles are emitted here.
		public int particleCount { get { return 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) p.m_Playing = true;
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) p.m_Playing = false;
		}

		private ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
