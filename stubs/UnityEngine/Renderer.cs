// Stand-in for UnityEngine.Renderer, MeshRenderer and LineRenderer (Unity engine): nothing is drawn;
// they keep the state the code sets (enabled, material, sorting, line points and colours) so it can
// be read back. Renderer.bounds is localBounds placed by the object's transform.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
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
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		private Vector3[] m_Positions = new Vector3[2];

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

		// Out-of-range indices are reported and ignored, as Unity does.
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index + " (count " + m_Positions.Length + ")");
				return;
			}
			m_Positions[index] = position;
		}
	}
}
