// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles are simulated; the system keeps
// the start values the code sets. Play and Stop are taken and keep nothing: nothing reads the play
// state back.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f;

		public void Play() { }

		public void Stop() { }
	}
}
