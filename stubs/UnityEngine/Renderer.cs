// Stand-in for UnityEngine.Renderer, MeshRenderer and LineRenderer (Unity engine): nothing is drawn;
// they keep the state the code sets (enabled, material, sorting, line points and colours) so it can
// be read back. Renderer.bounds is localBounds placed by the object's transform.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		// Size of what is drawn, in the object's local space (plug-in renderers such as sprites set it).
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.zero);
		private Material m_SharedMaterial;
		private Material m_Material;

		public virtual Bounds bounds { get { return ColliderMath.WorldBox(transform, localBounds.center, localBounds.size); } }

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// Reading material gives this renderer its own copy of the shared one, as Unity does.
		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material((Shader)null);
					m_SharedMaterial = m_Material;
				}
				return m_Material;
			}
			set { m_Material = value; m_SharedMaterial = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Material = null; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public bool useWorldSpace = true;
		private Vector3[] m_Positions = new Vector3[2];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}

		public int numPositions { get { return positionCount; } set { positionCount = value; } }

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
