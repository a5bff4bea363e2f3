// Stand-in for UnityEngine's textures, materials, shaders, meshes and text assets: state only.
// A texture keeps its pixels in an array (made on first use); nothing reaches a GPU.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		int owner;

		public TextureFormat format { get; private set; }

		/// <summary>
		/// The default format here is RGB24, while Unity's two-argument constructor gives a
		/// four-channel 32-bit format with alpha.
		/// </summary>
		public Texture2D (int width, int height) : this (width, height, TextureFormat.RGB24, true) { }
		public Texture2D (int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		Color[] Pixels {
			get {
				if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height];
				else if (owner != GetInstanceID ()) pixels = (Color[])pixels.Clone ();
				owner = GetInstanceID ();
				return pixels;
			}
		}

		public Color GetPixel (int x, int y)
		{
			// Coordinates outside the texture are always clamped to the edge here, so
			// GetPixelBilinear clamps at the borders too; Unity clamps or repeats them according
			// to wrapMode, which this stub never reads.
			x = Math.Min (Math.Max (x, 0), width - 1);
			y = Math.Min (Math.Max (y, 0), height - 1);
			return Pixels[y * width + x];
		}
		public void SetPixel (int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
		}
		public Color[] GetPixels () { return (Color[])Pixels.Clone (); }
		public Color32[] GetPixels32 ()
		{
			Color[] p = Pixels;
			Color32[] result = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) result[i] = p[i];
			return result;
		}
		public void SetPixels (Color[] colors) { Array.Copy (colors, Pixels, Math.Min (colors.Length, Pixels.Length)); }

		// u and v from 0 to 1, mixed from the four nearest pixels.
		public Color GetPixelBilinear (float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor (x), y0 = (int)Math.Floor (y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp (GetPixel (x0, y0), GetPixel (x0 + 1, y0), fx);
			Color top = Color.Lerp (GetPixel (x0, y0 + 1), GetPixel (x0 + 1, y0 + 1), fx);
			return Color.Lerp (bottom, top, fy);
		}

		public void Apply () { }
		public void Apply (bool updateMipmaps) { }

		// Nothing is rendered, so the screen read is black.
		public void ReadPixels (Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel (destX + x, destY + y, Color.black);
		}

		// Takes the size from a PNG's header; the pixels stay blank.
		public bool LoadImage (byte[] data)
		{
			// Only PNG data passes this check; Unity's LoadImage also accepts JPG data and decodes
			// the pixels.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			pixels = null;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		bool created;

		public int depth;
		public RenderTextureFormat format;
		public bool useMipMap;
		public bool isCubemap;

		public RenderTexture (int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public bool Create () { created = true; return true; }
		public bool IsCreated () { return created; }
		public void Release () { created = false; }
		public void DiscardContents () { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader> ();

		// Every name finds a shader: there is no shader list to check against.
		public static Shader Find (string name)
		{
			Shader s;
			// Unity gives null for a shader it cannot find; this stub makes one for each new name
			// and hands back that same one on later calls.
			if (!found.TryGetValue (name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> shared = new Dictionary<string, object> ();
		int owner;

		// An Instantiate()d copy takes its own copy of the properties on first use.
		Dictionary<string, object> props {
			get {
				if (owner != GetInstanceID ()) {
					shared = new Dictionary<string, object> (shared);
					owner = GetInstanceID ();
				}
				return shared;
			}
		}

		public Shader shader;
		public int renderQueue = 2000;

		public Material (Shader shader) { this.shader = shader; }

		T Get<T> (string key, T fallback)
		{
			object v;
			return props.TryGetValue (key, out v) ? (T)v : fallback;
		}

		public Color color { get { return Get ("_Color", Color.white); } set { SetColor ("_Color", value); } }
		public Texture mainTexture { get { return GetTexture ("_MainTex"); } set { SetTexture ("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get ("_MainTex_Offset", new Vector2 (0f, 0f)); } set { props["_MainTex_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get ("_MainTex_Scale", new Vector2 (1f, 1f)); } set { props["_MainTex_Scale"] = value; } }

		public void SetColor (string name, Color value) { props[name] = value; }
		public Texture GetTexture (string name) { return Get<Texture> (name, null); }
		public void SetTexture (string name, Texture value) { props[name] = value; }
		public void SetVector (string name, Vector3 value) { props[name] = value; }
		public void SetMatrix (string name, Matrix4x4 value) { props[name] = value; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear ()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset (string name, byte[] data) { this.name = name; this.data = data; }

		public byte[] bytes { get { return (byte[])data.Clone (); } }
		public string text {
			get {
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString (data, skip, data.Length - skip);
			}
		}
		public override string ToString () { return text; }
	}
}
