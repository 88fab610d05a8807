// Stand-in for UnityEngine.Renderer, MeshRenderer and LineRenderer (Unity engine): nothing is drawn;
// they keep the state the code reads back (enabled, material). Renderer.bounds is localBounds placed
// by the object's transform. A line renderer has two points and keeps neither them nor its colours:
// nothing reads them back.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		// Size of what is drawn, in the object's local space (plug-in renderers such as sprites set it).
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.zero);
		private Material m_Material;

		public virtual Bounds bounds { get { return ColliderMath.WorldBox(transform, localBounds.center, localBounds.size); } }

		// Reading material before one is set gives this renderer a blank one of its own.
		public Material material
		{
			get
			{
				if (m_Material == null) m_Material = new Material((Shader)null);
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		const int PositionCount = 2;

		public void SetColors(Color start, Color end) { }

		// Out-of-range indices are reported, as Unity does.
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= PositionCount)
				Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index + " (count " + PositionCount + ")");
		}
	}
}
