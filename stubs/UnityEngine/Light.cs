// Stand-in for UnityEngine.Light and LightType (Unity engine): no lighting is computed; the light
// keeps the values the code sets.
namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public Texture cookie;
		public float cookieSize = 10f;
		public int cullingMask = -1;
	}
}
