// Stand-in for Unity's rendering (UnityEngine): renderers, materials, textures, cameras and projectors as property bags; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Renderers, materials and cameras here only store the values set on them; materials keep
	/// their properties in per-type dictionaries keyed by IDs from Shader.PropertyToID.
	/// </summary>
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1 }

	[System.Flags]
	public enum DepthTextureMode { Depth = 1 }

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class RenderTexture : Texture
	{
		public void Release() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>
		/// Always returns a new shader, even for a name no shader has; Unity returns null then.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name)
		{
			lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Dictionary<int, float> floats = new Dictionary<int, float>();
		public Dictionary<int, Color> colors = new Dictionary<int, Color>();
		public Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		public Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();
		public Dictionary<int, Vector2> textureScales = new Dictionary<int, Vector2>();
		public Dictionary<int, Vector3> vectors = new Dictionary<int, Vector3>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			floats = new Dictionary<int, float>(mat.floats);
			colors = new Dictionary<int, Color>(mat.colors);
			textures = new Dictionary<int, Texture>(mat.textures);
			textureOffsets = new Dictionary<int, Vector2>(mat.textureOffsets);
			textureScales = new Dictionary<int, Vector2>(mat.textureScales);
			vectors = new Dictionary<int, Vector3>(mat.vectors);
		}

		/// <summary>
		/// True only once a float, color, texture or vector has been set under that name, whereas
		/// Unity checks the properties the shader declares.
		/// </summary>
		public bool HasProperty(string name)
		{
			int id = Shader.PropertyToID(name);
			return floats.ContainsKey(id) || colors.ContainsKey(id) || textures.ContainsKey(id) || vectors.ContainsKey(id);
		}
		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public void SetFloat(int id, float value) => floats[id] = value;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public void SetColor(int id, Color value) => colors[id] = value;
		public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
		public void SetTexture(int id, Texture value) => textures[id] = value;
		public void SetVector(string name, Vector3 value) => vectors[Shader.PropertyToID(name)] = value;
		public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
		public void SetTextureOffset(int id, Vector2 value) => textureOffsets[id] = value;
		public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
		public void SetTextureScale(int id, Vector2 value) => textureScales[id] = value;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material[] sharedMaterials { get; set; } = new Material[0];
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		bool materialInstanced;

		public Material sharedMaterial
		{
			get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			set
			{
				var a = sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[1];
				a[0] = value;
				sharedMaterials = a;
			}
		}

		public Material material
		{
			get
			{
				if (!materialInstanced || sharedMaterial == null)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					materialInstanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; materialInstanced = true; }
		}

		public Bounds bounds
		{
			get
			{
				// A unit cube around the transform, scaled and rotated by it, stands in for the
				// bounds; Unity uses the mesh's actual bounds.
				var b = new Bounds(transform.position, Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Projector : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public Material material { get; set; }
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		public LOD[] lods = new LOD[0];
		public void SetLODs(LOD[] lods) => this.lods = lods;
		/// <summary>
		/// Does nothing here, unlike Unity, which recomputes the group's bounds from its renderers.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera main => Enabled().FirstOrDefault(c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Enabled().ToArray();
		static IEnumerable<Camera> Enabled() => Object.All<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth);

		Rect PixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect r = PixelRect;
			float t = TanHalfFov, x = l.x / (l.z * t * (r.width / r.height)), y = l.y / (l.z * t);
			return new Vector3(r.x + (x + 1f) * 0.5f * r.width, r.y + (y + 1f) * 0.5f * r.height, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = PixelRect;
			float t = TanHalfFov;
			float x = ((position.x - r.x) / r.width * 2f - 1f) * position.z * t * (r.width / r.height);
			float y = ((position.y - r.y) / r.height * 2f - 1f) * position.z * t;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}
	}
}
