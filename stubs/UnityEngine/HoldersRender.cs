// Stand-in for the Unity engine: rendering and particles. They hold their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		// The engine copies the material on first read; here both name the same one.
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color32[] colors32 = new Color32[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public int vertexCount => vertices.Length;
		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetColors(List<Color32> c) { colors32 = c.ToArray(); }
		public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uv = u.ToArray(); }
		public void Clear() { vertices = new Vector3[0]; colors32 = new Color32[0]; uv = new Vector2[0]; triangles = new int[0]; }
		/// <summary>
		/// Both do nothing here, and this mesh stores neither normals nor bounds; the engine
		/// recomputes both from the vertices.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which gives null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public Color colorOverLifetimeColor = Color.white;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		// Like the engine's module: a struct that writes through to its system.
		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem system;
			internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
			public Color color { get { return system.colorOverLifetimeColor; } set { system.colorOverLifetimeColor = value; } }
		}
	}
}
