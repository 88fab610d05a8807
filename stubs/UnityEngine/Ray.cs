// Stand-in for UnityEngine.Ray and UnityEngine.RaycastHit (Unity engine): a ray with a normalized
// direction, and the result of a collider raycast (the game only asks whether a ray hits, so the
// result carries nothing).
namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; }
		public Vector3 direction { get; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
	}
}
