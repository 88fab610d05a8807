// Stand-in for the UnityEngine asset classes Material, Shader, Texture, Texture2D, Mesh, MeshFilter
// and TextAsset (Unity engine): plain data holders; nothing reaches a GPU.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		private Shader(string shaderName) { name = shaderName; }

		// Shaders are known by name only; the same name gives the same object.
		public static Shader Find(string shaderName)
		{
			Shader s;
			if (!found.TryGetValue(shaderName, out s)) found[shaderName] = s = new Shader(shaderName);
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public class Texture : Object { }

	// The pixels are not kept: nothing reads them.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public Mesh() { }

		public Mesh(Mesh source)
		{
			name = source.name;
			vertices = (Vector3[])source.vertices.Clone();
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_SharedMesh;
		private Mesh m_Mesh;

		// Reading mesh gives this filter its own copy of the shared one, as Unity does.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = m_SharedMesh != null ? new Mesh(m_SharedMesh) : new Mesh();
					m_SharedMesh = m_Mesh;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_SharedMesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; m_Mesh = null; }
		}
	}

	public class TextAsset : Object
	{
		private readonly string m_Text;

		public TextAsset(string text) { m_Text = text ?? ""; }

		public string text { get { return m_Text; } }
	}
}
