// Stand-in for the Unity engine: cameras, lights, renderers, meshes, materials, textures, fonts,
// animation components and the render and quality settings. There is no GPU here: they keep what
// is set on them and draw nothing. Cameras compute their pixel size from Screen and map viewport
// and world points for real.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		Matrix4x4 customWorldToCamera;
		bool hasCustomWorldToCamera;

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float fieldOfView { get; set; } = 60f;

		// Legacy names of the clip planes.
		public float near { get => nearClipPlane; set => nearClipPlane = value; }
		public float far { get => farClipPlane; set => farClipPlane = value; }

		// The viewport rect, clamped to the screen, times the screen size.
		public int pixelWidth => (int)Math.Round(Screen.width * (Clamp01(rect.x + rect.width) - Clamp01(rect.x)));
		public int pixelHeight => (int)Math.Round(Screen.height * (Clamp01(rect.y + rect.height) - Clamp01(rect.y)));

		public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		// Camera space looks down -Z. Once set, the matrix replaces the transform's pose, as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (hasCustomWorldToCamera) return customWorldToCamera;
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { customWorldToCamera = value; hasCustomWorldToCamera = true; }
		}

		// x and y run 0..1 over the camera's rect; z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeightAt(position.z), w = h * aspect;
			Vector3 cam = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, -position.z);
			if (hasCustomWorldToCamera) return customWorldToCamera.inverse.MultiplyPoint3x4(cam);
			return transform.position + transform.rotation * new Vector3(cam.x, cam.y, -cam.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = hasCustomWorldToCamera ? customWorldToCamera.MultiplyPoint3x4(position)
				: FlipZ(Quaternion.Inverse(transform.rotation) * (position - transform.position));
			float dist = -cam.z, h = HalfHeightAt(dist), w = h * aspect;
			return new Vector3(cam.x / w * 0.5f + 0.5f, cam.y / h * 0.5f + 0.5f, dist);
		}

		float HalfHeightAt(float distance) =>
			orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		static Vector3 FlipZ(Vector3 v) => new Vector3(v.x, v.y, -v.z);

		static float Clamp01(float v) => Mathf.Clamp01(v);
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; } = LightShadows.None;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		public bool enabled { get; set; } = true;

		// Unity hands out per-renderer material instances; here it is the array itself.
		public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }

		public Material material
		{
			get => mats.Length > 0 ? mats[0] : null;
			set { if (mats.Length == 0) mats = new Material[] { value }; else mats[0] = value; }
		}

		// Legacy bool of the shadow casting mode.
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		internal override void OnCloned() { mats = (Material[])mats.Clone(); }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		List<int[]> triangles = new List<int[]> { new int[0] };

		// As in Unity, the arrays are copied in and out.
		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }

		public Vector2[] uv
		{
			get => (Vector2[])uvs.Clone();
			set { if (FitsVertices(value, "uv")) uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); }
		}

		public Color[] colors
		{
			get => (Color[])cols.Clone();
			set { if (FitsVertices(value, "colors")) cols = (Color[])(value ?? new Color[0]).Clone(); }
		}

		public int subMeshCount
		{
			get => triangles.Count;
			set
			{
				if (value < 0) { Debug.LogError("Mesh.subMeshCount can not be negative."); return; }
				while (triangles.Count > value) triangles.RemoveAt(triangles.Count - 1);
				while (triangles.Count < value) triangles.Add(new int[0]);
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= this.triangles.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
			if (triangles == null) triangles = new int[0];
			if (triangles.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
			foreach (int i in triangles) {
				if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
			}
			this.triangles[submesh] = (int[])triangles.Clone();
		}

		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= triangles.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
			return (int[])triangles[submesh].Clone();
		}

		// Drops the vertex data and every sub-mesh's triangles.
		public void Clear()
		{
			verts = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			for (int i = 0; i < triangles.Count; i++) triangles[i] = new int[0];
		}

		bool FitsVertices(Array value, string what)
		{
			if (value == null || value.Length == 0 || value.Length == verts.Length) return true;
			Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return false;
		}

		internal override Object CloneObject()
		{
			Mesh copy = (Mesh)base.CloneObject();
			copy.triangles = new List<int[]>(triangles);
			return copy;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// There is no renderer to check a name against: every name finds its shader.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		int queue = -1;

		public Material(Shader shader)
		{
			if (shader == null) throw new ArgumentNullException(nameof(shader), "Material: the shader is null");
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			textures = new Dictionary<string, Texture>(source.textures);
			colors = new Dictionary<string, Color>(source.colors);
			queue = source.queue;
		}

		public Shader shader { get; set; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		// -1 or unset means the shader's queue: Geometry (2000), as shaders here carry no queue tag.
		public int renderQueue { get => queue >= 0 ? queue : 2000; set => queue = value; }

		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;

		public void SetColor(string name, Color value) { colors[name] = value; }

		// An unset _Color is the shaders' default white; any other unset colour is clear black.
		public Color GetColor(string name) =>
			colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));

		public bool HasProperty(string name) =>
			name == "_Color" || name == "_MainTex" || textures.ContainsKey(name) || colors.ContainsKey(name);

		internal override Object CloneObject() => new Material(this) { name = name + "(Clone)" };
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		internal byte[] imageData;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }

		// Takes the size from a PNG or JPEG header and keeps the encoded bytes.
		public bool LoadImage(byte[] data)
		{
			if (data == null) throw new ArgumentNullException(nameof(data));
			bool png = PngSize(data, out int w, out int h);
			if (!png && !JpegSize(data, out w, out h)) return false;
			width = w;
			height = h;
			format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			imageData = data;
			return true;
		}

		// Copies from the frame buffer, which holds no picture here: the area becomes blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (destX < 0 || destY < 0 || destX + source.width > width || destY + source.height > height) {
				Debug.LogError("Trying to read pixel out of bounds");
				return;
			}
			imageData = null;
		}

		public void Apply()
		{
			// Uploads the pixels to the GPU in Unity; there is no GPU here and the data stays as it is.
		}

		static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
			if (Encoding.ASCII.GetString(d, 12, 4) != "IHDR") return false;
			w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
			h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
			return w > 0 && h > 0;
		}

		// Walks the JPEG markers to the first start-of-frame (SOF0..SOF15 but DHT, JPG, DAC).
		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 3 < d.Length) {
				if (d[i] != 0xFF) return false;
				int marker = d[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; }
				int len = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					if (i + 8 >= d.Length) return false;
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	// The legacy glyph fields. uv is the glyph's place in the atlas (0..1, origin bottom left);
	// vert is its box from the pen position: x the left bearing, y the top above the baseline,
	// height negative downward.
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A dynamic font: requested characters get a square cell of fontSize pixels in the atlas
	// texture, in request order. Nothing is rasterised.
	public class Font : Object
	{
		const int AtlasStart = 1024, AtlasMax = 4096;
		readonly Dictionary<char, int> cells = new Dictionary<char, int>();
		readonly Texture2D atlas;

		public Font() : this("") { }

		public Font(string name)
		{
			this.name = name;
			atlas = new Texture2D(AtlasStart, AtlasStart, TextureFormat.Alpha8, false) { name = "Font Texture" };
			material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material", mainTexture = atlas };
			fonts.Add(atlas, this);
		}

		public Material material { get; set; }

		public int fontSize { get; set; } = 28;

		// A full atlas doubles its sides up to 4096; past that it starts over with only the new
		// characters, as Unity rebuilds a full font texture.
		public void RequestCharactersInTexture(string characters)
		{
			foreach (char ch in characters) {
				if (cells.ContainsKey(ch)) continue;
				if (cells.Count >= CellsPerRow * (atlas.height / fontSize)) {
					if (atlas.width < AtlasMax) { atlas.width *= 2; atlas.height *= 2; }
					else cells.Clear();
				}
				cells[ch] = cells.Count;
			}
		}

		// Known only for requested characters. A wide (CJK, full-width) glyph advances fontSize,
		// a narrow one half of it.
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (!cells.TryGetValue(ch, out int cell)) return false;
			int size = fontSize, col = cell % CellsPerRow, row = cell / CellsPerRow;
			float advance = IsWide(ch) ? size : size / 2f, aw = atlas.width, ah = atlas.height;
			info.index = ch;
			info.width = advance;
			info.flipped = false;
			info.uv = new Rect(col * size / aw, 1f - (row + 1) * size / ah, advance / aw, size / ah);
			info.vert = new Rect(0f, size * 7f / 8f, advance, -size);
			return true;
		}

		int CellsPerRow => atlas.width / fontSize;

		// Not Unity's: the host reads the screen back through it. The character whose cell of the
		// font atlas texture holds the point uv, as GetCharacterInfo laid the cells out.
		public static bool GetCharacterAt(Texture texture, Vector2 uv, out char ch)
		{
			ch = '\0';
			if (texture == null || !fonts.TryGetValue(texture, out Font f)) return false;
			int cell = (int)(uv.x * f.atlas.width / f.fontSize) + (int)((1f - uv.y) * f.atlas.height / f.fontSize) * f.CellsPerRow;
			foreach (KeyValuePair<char, int> c in f.cells) {
				if (c.Value == cell) { ch = c.Key; return true; }
			}
			return false;
		}

		static readonly ConditionalWeakTable<Texture, Font> fonts = new ConditionalWeakTable<Texture, Font>();

		// Latin, with the half-width forms, is narrow; from Greek up a Japanese font draws full width.
		static bool IsWide(char c) => c >= 0x0370 && !(c >= 0xFF61 && c <= 0xFFDC) && !(c >= 0xFFE8 && c <= 0xFFEE);
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int hash, float time, float clipLength)
		{
			nameHash = shortNameHash = hash;
			normalizedTime = time;
			length = clipLength;
		}

		public int nameHash { get; }
		public int shortNameHash { get; }
		public float normalizedTime { get; }
		public float length { get; }
	}

	// No controller asset is loaded in this build: the Animator keeps its parameters and the state
	// last played, whose clip length is 0.
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		HashSet<string> triggers = new HashSet<string>();
		int stateHash;
		float stateTime;

		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

		public void SetTrigger(string name) { triggers.Add(name); }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			stateHash = stateNameHash;
			if (!float.IsNegativeInfinity(normalizedTime)) stateTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateHash, stateTime, 0f);

		internal override void OnCloned()
		{
			bools = new Dictionary<string, bool>(bools);
			triggers = new HashSet<string>(triggers);
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class AnimationState
	{
		internal bool playing;

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public AnimationClip clip { get; }
		public string name { get; set; }
		public float time { get; set; }
		public float length => clip != null ? clip.length : 0f;
	}

	// Legacy animation: states by name, one per clip; nothing advances their time here.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip defaultClip;

		public AnimationClip clip
		{
			get => defaultClip;
			set { defaultClip = value; if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name); }
		}

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(clip, newName); }

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

		public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.playing;

		public bool Play() => defaultClip != null && Play(defaultClip.name);

		// Plays the named state and stops the others, as PlayMode.StopSameLayer does.
		public bool Play(string animation)
		{
			if (!states.TryGetValue(animation, out AnimationState s)) return false;
			foreach (AnimationState other in states.Values) if (other != s) Stop(other);
			s.playing = true;
			return true;
		}

		// Stopping rewinds the state.
		public void Stop(string name) { if (states.TryGetValue(name, out AnimationState s)) Stop(s); }

		public void Stop() { foreach (AnimationState s in states.Values) Stop(s); }

		static void Stop(AnimationState s) { s.playing = false; s.time = 0f; }

		internal override void OnCloned()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states) copy[kv.Key] = new AnimationState(kv.Value.clip, kv.Value.name) { time = kv.Value.time };
			states = copy;
		}
	}

	public class ParticleSystem : Component
	{
		// Legacy name of main.simulationSpeed.
		public float playbackSpeed { get; set; } = 1f;
	}

	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	// No bundle is ever loaded in this build; a bundle answers only for the assets it holds.
	public class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object LoadAsset(string name)
		{
			if (name == null) throw new ArgumentNullException(nameof(name));
			return assets.TryGetValue(name, out Object o) ? o : null;
		}

		// Frees the bundle; with true the objects loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in assets.Values) Destroy(o);
			assets.Clear();
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox { get; set; }
	}

	// Unity's classic six quality levels, starting at "Good".
	public static class QualitySettings
	{
		static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int current = 3;

		public static string[] names => (string[])levels.Clone();

		public static int GetQualityLevel() => current;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			if (index < 0 || index >= levels.Length) throw new ArgumentOutOfRangeException(nameof(index), "Quality level index out of range");
			current = index;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") { }

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }

		internal TextAsset(byte[] bytes) { data = bytes; }

		public byte[] bytes => (byte[])data.Clone();

		public string text => Encoding.UTF8.GetString(data);
	}
}
