// Stand-in for the Unity engine: its static services (Input, Time, Application, Screen, Debug,
// Resources, SystemInfo, Handheld) and WWW. The host program feeds Input and advances Time once per
// frame through members of the stand-in's own (marked "host"); Resources reads the project's
// Resources/ folder; Debug writes to the console; WWW runs its request with System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		PageUp = 280, PageDown = 281, Menu = 319
	}

	public static class Input
	{
		static readonly List<Touch> touches = new List<Touch>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static readonly HashSet<int> mouse = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
		static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		// host: starts a frame. Touches, and the presses and releases that hold for one frame, are
		// cleared; held keys, buttons, axes and the mouse position stay.
		public static void NewFrame()
		{
			touches.Clear();
			keysDown.Clear(); keysUp.Clear();
			mouseDown.Clear(); mouseUp.Clear();
			buttonsDown.Clear(); buttonsUp.Clear();
		}

		// host: the touches of this frame, each with its finger, position (pixels, origin bottom
		// left) and phase.
		public static void AddTouch(Touch touch) { touches.Add(touch); }

		public static void PressKey(KeyCode key) { if (keys.Add(key)) keysDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { if (keys.Remove(key)) keysUp.Add(key); }

		public static void PressMouseButton(int button) { if (mouse.Add(button)) mouseDown.Add(button); }
		public static void ReleaseMouseButton(int button) { if (mouse.Remove(button)) mouseUp.Add(button); }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		public static void PressButton(string buttonName) { if (buttons.Add(buttonName)) buttonsDown.Add(buttonName); }
		public static void ReleaseButton(string buttonName) { if (buttons.Remove(buttonName)) buttonsUp.Add(buttonName); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		// The device's tilt in g; this machine has no accelerometer, so it stays at rest unless the
		// host sets it.
		public static Vector3 acceleration { get; set; }

		public static int touchCount => touches.Count;

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touches.Count) throw new ArgumentException("Index out of bounds.");
			return touches[index];
		}

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

		public static bool GetMouseButton(int button) => mouse.Contains(button);
		public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
		public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
		public static Vector3 mousePosition { get; private set; }

		// An axis that was never moved rests at 0.
		public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => buttonsUp.Contains(buttonName);
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		// Real time, as in Unity: the wall clock since start, whatever the frames do.
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		// host: begins the next frame, seconds after the last one.
		public static void Advance(float seconds)
		{
			deltaTime = seconds;
			time += seconds;
			frameCount++;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public static class Application
	{
		// The folder named by UNITY_PERSISTENT_DATA_PATH, else "persistent" under the working folder.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// The player of the machine this runs on; the host may set another.
		public static RuntimePlatform platform { get; set; } =
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
			: RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
			: RuntimePlatform.LinuxPlayer;

		public static int targetFrameRate { get; set; } = -1;

		// host: set by Quit; the host ends the run when it sees it.
		public static bool quitRequested { get; private set; }

		public static void Quit() { quitRequested = true; }

		// host: the URLs opened, in order.
		public static readonly List<string> openedURLs = new List<string>();

		// There is no browser here: the URL is kept in openedURLs and goes to the console.
		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Screen
	{
		// host: the window size in pixels; a phone in landscape unless the host says otherwise.
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public class AsyncOperation
	{
		internal AsyncOperation(bool done) { isDone = done; }

		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;
	}

	// Reads assets from the folder Root: the path "a/b" names the file a/b.<any extension>, whose
	// extension gives the type: .png/.jpg/.jpeg a Texture2D, .ttf/.otf a Font, .prefab a GameObject
	// (text, one component type name a line, '#' starts a comment; it stays out of the scene until
	// instantiated), .asset a ScriptableObject of the type asked, filled from JSON; any other file a
	// TextAsset. A loaded asset is kept per file and handed out again until it is unloaded.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, WeakReference<Object>> unloadable = new Dictionary<string, WeakReference<Object>>();
		static readonly JsonSerializerOptions json = new JsonSerializerOptions {
			IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
		};

		// host: the folder the projects copy Resources/ into.
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path, systemTypeInstance);
			if (file == null) return null;
			if (loaded.TryGetValue(file, out Object asset)) return asset;
			if (unloadable.TryGetValue(file, out WeakReference<Object> weak) && weak.TryGetTarget(out asset) && asset) {
				loaded[file] = asset;
				return asset;
			}
			asset = Read(file, systemTypeInstance);
			if (asset == null) return null;
			asset.name = Path.GetFileNameWithoutExtension(file);
			loaded[file] = asset;
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component) {
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			foreach (string file in new List<string>(loaded.Keys)) if (ReferenceEquals(loaded[file], assetToUnload)) loaded.Remove(file);
			foreach (string file in new List<string>(unloadable.Keys)) {
				if (unloadable[file].TryGetTarget(out Object o) && ReferenceEquals(o, assetToUnload)) unloadable.Remove(file);
			}
		}

		// Assets that nothing references any more are let go; those still in use stay the same objects.
		public static AsyncOperation UnloadUnusedAssets()
		{
			foreach (KeyValuePair<string, Object> kv in loaded) unloadable[kv.Key] = new WeakReference<Object>(kv.Value);
			loaded.Clear();
			return new AsyncOperation(true);
		}

		static string FindFile(string path, Type type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			string stem = Path.GetFileName(path);
			if (stem.Length == 0 || !Directory.Exists(dir)) return null;
			List<string> files = new List<string>();
			foreach (string f in Directory.GetFiles(dir)) {
				if (Path.GetFileNameWithoutExtension(f) == stem && Path.GetExtension(f) != ".meta") files.Add(f);
			}
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files) if (Fits(f, type)) return f;
			return files.Count > 0 ? files[0] : null;
		}

		static bool Fits(string file, Type type)
		{
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".png": case ".jpg": case ".jpeg": return type.IsAssignableFrom(typeof(Texture2D));
				case ".ttf": case ".otf": return type.IsAssignableFrom(typeof(Font));
				case ".prefab": return type.IsAssignableFrom(typeof(GameObject));
				case ".asset": return typeof(ScriptableObject).IsAssignableFrom(type);
				default: return type.IsAssignableFrom(typeof(TextAsset));
			}
		}

		static Object Read(string file, Type type)
		{
			string stem = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".png": case ".jpg": case ".jpeg":
					Texture2D tex = new Texture2D(2, 2);
					return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
				case ".ttf": case ".otf":
					return new Font(stem);
				case ".prefab":
					return ReadPrefab(file, stem);
				case ".asset":
					// The type comes from the caller: Load(path) alone cannot tell it.
					if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
					return (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, json);
				default:
					return new TextAsset(File.ReadAllBytes(file));
			}
		}

		static GameObject ReadPrefab(string file, string stem)
		{
			GameObject go = new GameObject(stem, false);
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Type t = ComponentType(line);
				if (t == null) Debug.LogError("Prefab " + file + ": no component type " + line);
				else go.AddComponent(t);
			}
			return go;
		}

		static Type ComponentType(string typeName)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) {
					if (t != null && (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) return t;
				}
			}
			return null;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem => RuntimeInformation.OSDescription;

		// What Unity reports when it runs without graphics: there is no GPU here.
		public static string graphicsDeviceName => "Null Device";
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class Handheld
	{
		// host: how many times Vibrate was called; there is no vibrator here.
		public static int vibrations { get; private set; }

		// host: the movies asked for, each as "path controlMode scalingMode".
		public static readonly List<string> movies = new List<string>();

		// There is no movie player here: the movie is kept in movies and not played.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.Full,
			FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
		{
			movies.Add(path + " " + controlMode + " " + scalingMode);
			Debug.Log("Handheld.PlayFullScreenMovie: no movie player, not played: " + movies[movies.Count - 1]);
			return false;
		}

		public static void Vibrate() { vibrations++; }
	}

	// The request runs in the background with System.Net.Http; a failure sets error.
	public class WWW : IDisposable
	{
		// No time limit of its own: the callers keep theirs and dispose of a request they give up.
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data;
		string failure;
		long received, total = -1;
		static int in_flight;

		// host: whether a request is still running.
		public static bool busy => Volatile.Read(ref in_flight) > 0;

		public WWW(string url)
		{
			Interlocked.Increment(ref in_flight);
			Task.Run(() => Fetch(url));
		}

		async Task Fetch(string url)
		{
			try {
				using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					total = response.Content.Headers.ContentLength ?? -1;
					using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token)) {
						MemoryStream buffer = new MemoryStream();
						byte[] chunk = new byte[81920];
						int n;
						while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0) {
							buffer.Write(chunk, 0, n);
							Interlocked.Add(ref received, n);
						}
						data = buffer.ToArray();
					}
				}
			} catch (Exception e) {
				failure = e.Message;
				data = new byte[0];
			} finally {
				done = true;
				Interlocked.Decrement(ref in_flight);
			}
		}

		public bool isDone => done;

		public float progress => done ? 1f : (total > 0 ? (float)Interlocked.Read(ref received) / total : 0f);

		public int bytesDownloaded => (int)Interlocked.Read(ref received);

		public string error => done ? failure : null;

		public byte[] bytes
		{
			get
			{
				if (!done) throw new InvalidOperationException("WWW is not ready downloading yet");
				return data;
			}
		}

		public string text => Encoding.UTF8.GetString(bytes);

		public void Dispose() { cancel.Cancel(); }

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

		// Form-style escaping as Unity does: space becomes '+', and control, non-ASCII and the
		// characters @&;:<>=?"'/\!#%+$,{}|^[]` become %xx (lower-case hex) of their bytes.
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
	}
}
