// Stand-in for UnityEngine.Light (Unity engine): no lighting is computed; the light keeps the values
// the code sets.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public Texture cookie;
		public float cookieSize = 10f;
	}
}
