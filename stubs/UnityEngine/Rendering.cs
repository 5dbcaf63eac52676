// Stand-in for the Unity engine: cameras, renderers, materials, shaders, textures and meshes. Nothing is drawn:
// these hold what the game sets and answer it back. Camera projections use the engine's math.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }
	public enum DepthTextureMode { None = 0 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum FilterMode { Bilinear = 1 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public struct RenderBuffer { }

	public sealed class Camera : Behaviour
	{
		Rect m_Rect = new Rect(0, 0, 1, 1);
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		Vector2 TargetSize { get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); } }
		public Rect pixelRect
		{
			get { Vector2 s = TargetSize; return new Rect(m_Rect.x * s.x, m_Rect.y * s.y, m_Rect.width * s.x, m_Rect.height * s.y); }
			set { Vector2 s = TargetSize; m_Rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
		}
		float m_Aspect = -1f;
		public float aspect
		{
			get { if (m_Aspect > 0f) { return m_Aspect; } Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
			set { m_Aspect = value; }
		}

		Matrix4x4? m_Projection, m_WorldToCamera;
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue) { return m_Projection.Value; }
				Matrix4x4 m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					m.m00 = 1f / w; m.m11 = 1f / h; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
				}
				else
				{
					float c = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
					m.m00 = c / aspect; m.m11 = c; m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
				}
				return m;
			}
			set { m_Projection = value; }
		}
		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_WorldToCamera.HasValue) { return m_WorldToCamera.Value; }
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { m_WorldToCamera = value; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f, d = position.z;
			Vector3 c;
			if (orthographic) { c = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -d); }
			else
			{
				float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				c = new Vector3(x * d * t * aspect, y * d * t, -d);
			}
			return cameraToWorldMatrix.MultiplyPoint3x4(c);
		}
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(a, b - a);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>
		/// Both do nothing here, whereas in Unity they change which shader the camera renders with
		/// and which buffers it renders into.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}

	public sealed class GUILayer : Behaviour { }

	public class Renderer : Component
	{
		Material m_Shared;
		bool m_Instanced;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_Shared; } set { m_Shared = value; m_Instanced = false; } }
		// The first read gives this renderer its own copy of the shared material, as in Unity.
		public Material material
		{
			get
			{
				// The copy keeps the source's name, whereas Unity's instanced copy gets "
				// (Instance)" added to it.
				if (!m_Instanced && m_Shared != null) { m_Shared = new Material(m_Shared); m_Instanced = true; }
				return m_Shared;
			}
			set { m_Shared = value; m_Instanced = true; }
		}
	}

	public sealed class MeshRenderer : Renderer { }
	public sealed class LineRenderer : Renderer { }
	public sealed class TrailRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		/// <summary>
		/// Reading mesh returns the shared mesh itself, unlike Unity, which first gives the filter
		/// its own copy.
		/// </summary>
		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public sealed class Mesh : Object
	{
		public Mesh() { name = ""; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		Shader(string name) { this.name = name; }
		// Every shader the game names is taken to be in the build.
		public static Shader Find(string name) { return new Shader(name); }
		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				if (!s_Ids.TryGetValue(name, out int id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
				return id;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (KeyValuePair<int, object> kv in source.m_Props) { m_Props[kv.Key] = kv.Value; }
		}
		internal Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Texture mainTexture { get { return Get<Texture>(Shader.PropertyToID("_MainTex")); } set { m_Props[Shader.PropertyToID("_MainTex")] = value; } }

		T Get<T>(int id) { return m_Props.TryGetValue(id, out object v) && v is T t ? t : default(T); }
		public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } set { m_Width = value; } }
		public int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; name = ""; }
	}

	public sealed class RenderTexture : Texture
	{
		bool m_Created;
		/// <summary>
		/// The depth and format arguments are taken but not kept, unlike Unity, whose RenderTexture
		/// stores both.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; name = ""; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }
		public bool generateMips { get; set; } = true;
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
		public bool Create() { m_Created = true; return true; }
		public bool IsCreated() { return m_Created; }
		public void Release() { m_Created = false; }
		public void DiscardContents() { }
		public void DiscardContents(bool discardColor, bool discardDepth) { }
		public void MarkRestoreExpected() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}
}
