// Stand-in for Particle Playground's PlaygroundParticlesC (particle system; renderer part, not
// rebuilt): a component that keeps its emit flag and draws nothing.
using UnityEngine;

namespace ParticlePlayground
{
	public class PlaygroundParticlesC : MonoBehaviour
	{
		// Whether new particles are being emitted.
		public bool emit = true;
	}
}
