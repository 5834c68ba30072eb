// Stand-in for Unity 4's renderers, materials, shaders, meshes, textures, fonts, TextMesh and Light: data only, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Materials, meshes and textures only hold data here. Each material keeps its properties in
	/// per-name dictionaries that are copied whenever it is cloned. On the first read of material
	/// or mesh, renderers and mesh filters swap their shared asset for a private copy, so later
	/// edits never reach the shared one.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material m_instance;

		// First read clones the shared material for this renderer alone (as Unity); a material assigned here is used as is.
		public Material material
		{
			get
			{
				if (sharedMaterial == null) return null;
				if (!ReferenceEquals(sharedMaterial, m_instance))
				{
					m_instance = new Material(sharedMaterial);
					m_instance.name = sharedMaterial.name + " (Instance)";
					sharedMaterial = m_instance;
				}
				return m_instance;
			}
			set { sharedMaterial = m_instance = value; }
		}

	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// Any name is found; the same name gives the same Shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Shader m_shader;
		int m_renderQueue = -1;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Matrix4x4> m_matrices = new Dictionary<string, Matrix4x4>();

		public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { name = source.name; CopyFrom(source); }

		void CopyFrom(Material s)
		{
			m_shader = s.m_shader;
			m_renderQueue = s.m_renderQueue;
			m_colors = new Dictionary<string, Color>(s.m_colors);
			m_floats = new Dictionary<string, float>(s.m_floats);
			m_textures = new Dictionary<string, Texture>(s.m_textures);
			m_offsets = new Dictionary<string, Vector2>(s.m_offsets);
			m_matrices = new Dictionary<string, Matrix4x4>(s.m_matrices);
		}

		protected internal override Object CloneObject()
		{
			Material m = (Material)base.CloneObject();
			m.CopyFrom(this);
			return m;
		}

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		/// <summary>
		/// With no queue set this always reads 2000, whatever the shader is; in Unity an unset
		/// queue reads the shader's own queue.
		/// </summary>
		public int renderQueue { get { return m_renderQueue >= 0 ? m_renderQueue : 2000; } set { m_renderQueue = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		// Unset colours read white, offsets zero.
		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_matrices[propertyName] = matrix; }
	}

	// Getters return copies and setters copy, as Unity; assigning triangles recalculates the bounds.
	public class Mesh : Object
	{
		internal Vector3[] m_vertices = new Vector3[0];
		internal Vector3[] m_normals = new Vector3[0];
		internal Vector2[] m_uv = new Vector2[0];
		internal Vector2[] m_uv2 = new Vector2[0];
		internal Color[] m_colors = new Color[0];
		internal int[] m_triangles = new int[0];
		Bounds m_bounds;

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
		public Color32[] colors32
		{
			get { return Array.ConvertAll(m_colors, c => (Color32)c); }
			set { m_colors = value != null ? Array.ConvertAll(value, c => (Color)c) : new Color[0]; }
		}
		public int[] triangles { get { return Copy(m_triangles); } set { m_triangles = Copy(value); RecalculateBounds(); } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		public void Clear() { Clear(true); }
		/// <summary>
		/// keepVertexLayout is ignored in this stub and every array is emptied either way, whereas
		/// Unity uses it to decide whether the vertex layout is kept.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_uv2 = new Vector2[0];
			m_colors = new Color[0]; m_triangles = new int[0];
			m_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			m_bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] Mesh m_instance;

		// First read copies the shared mesh for this filter alone (a new mesh when there is none), as Unity.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) { m_instance = new Mesh(); sharedMesh = m_instance; }
				else if (!ReferenceEquals(sharedMesh, m_instance))
				{
					string n = sharedMesh.name;
					m_instance = (Mesh)sharedMesh.CloneObject();
					m_instance.name = n + " Instance";
					sharedMesh = m_instance;
				}
				return m_instance;
			}
			set { sharedMesh = m_instance = value; }
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; this.format = format; }

		public TextureFormat format { get; private set; }

		// Takes the size from a PNG's IHDR chunk; false (size unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			// Only the PNG width and height are read and no pixels are decoded; Unity also loads
			// JPEG data and decodes the pixels.
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
			m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		/// <summary>
		/// Empty in this stub, so nothing is uploaded and makeNoLongerReadable has no effect; Unity
		/// sends the pixels to the GPU here.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_width = width; m_height = height; this.depth = depth; this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public FontStyle style;
		public bool flipped;
	}

	// Every character is available with a fixed advance of half the size (size 0 means 16), so text layout is deterministic.
	public class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		public Font() { }
		public Font(string name) { this.name = name; }

		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		/// <summary>
		/// Empty in this stub, since GetCharacterInfo answers for any character; in Unity this
		/// renders the characters into the font texture.
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			float s = size > 0 ? size : 16;
			info = new CharacterInfo
			{
				index = ch, size = size, style = style, flipped = false, width = s * 0.5f,
				uv = new Rect((ch % 16) / 16f, ((ch / 16) % 16) / 16f, 1f / 16f, 1f / 16f),
				vert = new Rect(0f, 0f, s * 0.5f, -s)
			};
			return true;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
	}
}
