// Stand-in for the Unity 4 engine: time, input, screen, application, player prefs, the log, the
// camera, resources and the web access (WWW) that the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine {
	public static class Time {
		public static float time, deltaTime = Engine.FrameStep, timeScale = 1;
		public static int frameCount;
		public static float fixedDeltaTime { get { return Engine.FrameStep; } }
		internal static void Reset() { time = 0; deltaTime = Engine.FrameStep; timeScale = 1; frameCount = 0; }
	}

	public static class Random {
		/// <summary>
		/// The fixed seed gives the same sequence on every run, and Reset restarts it; Unity seeds
		/// its generator differently each run.
		/// </summary>
		static System.Random rng = new System.Random(1);
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		/// <summary>
		/// The point is drawn from a cube and then normalized, so directions cluster toward the
		/// corners rather than being uniform as in Unity.
		/// </summary>
		public static Vector3 onUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized; } }
		internal static void Reset() { rng = new System.Random(1); }
	}

	public static class Debug {
		/// <summary>Every line logged (print and Debug.Log), newest last; they also go to standard error.</summary>
		public static readonly List<string> Lines = new List<string>();
		public static bool Quiet;
		static void Write(string s) { Lines.Add(s); if (!Quiet) Console.Error.WriteLine(s); }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
	}

	public static class Screen {
		public static int width = 1024, height = 768;
		public static bool fullScreen, lockCursor;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { width = 1024; height = 768; fullScreen = false; lockCursor = false; }
	}

	public struct Resolution { public int width, height; }

	public static class Application {
		public static int loadedLevel;
		public static string loadedLevelName = "";
		/// <summary>The build's scene names, in build order (the host sets them).</summary>
		public static List<string> levelNames = new List<string>();
		/// <summary>How far each scene has streamed, 0..1 (streaming is instant unless a host says otherwise).</summary>
		public static Dictionary<string, float> streamProgress = new Dictionary<string, float>();
		public static readonly List<string> openedURLs = new List<string>();
		public static readonly List<string> externalCalls = new List<string>();
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static void LoadLevelAdditive(string name) {
			int index = levelNames.IndexOf(name);
			if (index < 0) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			Engine.Build(() => { if (Engine.SceneBuilder != null) Engine.SceneBuilder(index); });
		}
		public static void LoadLevel(string name) {
			if (!levelNames.Contains(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			Engine.pendingLevel = name;
		}
		static string Name(object level) { return level is int ? ((int)level < levelNames.Count ? levelNames[(int)level] : "") : (string)level; }
		public static float GetStreamProgressForLevel(int level) { return GetStreamProgressForLevel(Name(level)); }
		public static float GetStreamProgressForLevel(string name) { float p; return streamProgress.TryGetValue(name, out p) ? p : levelNames.Contains(name) ? 1 : 0; }
		public static bool CanStreamedLevelBeLoaded(int level) { return CanStreamedLevelBeLoaded(Name(level)); }
		public static bool CanStreamedLevelBeLoaded(string name) { return levelNames.Contains(name) && GetStreamProgressForLevel(name) >= 1; }
		/// <summary>
		/// The URL is only recorded and logged; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("[OpenURL] " + url); }
		/// <summary>
		/// The script is only recorded and logged; no page script runs.
		/// </summary>
		public static void ExternalEval(string script) { externalCalls.Add(script); Debug.Log("[ExternalEval] " + script); }
		internal static void Reset() { streamProgress.Clear(); openedURLs.Clear(); externalCalls.Clear(); loadedLevel = 0; loadedLevelName = ""; }
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Prefs live only in memory for the life of the process, while Unity saves them to disk
		/// between runs.
		/// </summary>
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public class Camera : Behaviour {
		static Camera mainCam;
		public float fieldOfView = 60, farClipPlane = 1000;
		/// <summary>The enabled camera tagged "MainCamera".</summary>
		public static Camera main {
			get {
				if (mainCam && mainCam.enabled && mainCam.gameObject.activeInHierarchy && mainCam.tag == "MainCamera") return mainCam;
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() && g.GetComponent<Camera>().enabled);
				return mainCam = go ? go.GetComponent<Camera>() : null;
			}
		}
		internal static void ResetMain() { mainCam = null; }
		float Focal() { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		/// <summary>Perspective projection: screen pixels from the bottom left, z the distance in front.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 l = transform.InverseTransformPoint(p);
			if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
			float f = Focal();
			return new Vector3(Screen.width * 0.5f + l.x / l.z * f, Screen.height * 0.5f + l.y / l.z * f, l.z);
		}
		public Ray ScreenPointToRay(Vector3 s) {
			float f = Focal();
			Vector3 dir = new Vector3(s.x - Screen.width * 0.5f, s.y - Screen.height * 0.5f, f);
			return new Ray(transform.position, transform.TransformDirection(dir));
		}
	}

	public static class RenderSettings {
		public static Color fogColor;
		public static float fogEndDistance;
	}

	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>The host's assets: a GameObject put here leaves the scene and becomes a prefab.</summary>
		public static void Add(string name, Object asset) {
			asset.name = name;
			if (asset is GameObject) Engine.Prefab((GameObject)asset);
			assets[name] = asset;
		}
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
		public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
		internal static void Clear() { assets.Clear(); }
	}

	public class AssetBundleRequest : YieldInstruction {
		public Object asset;
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
	}
	/// <summary>Unity's bundle format is not read: once downloaded it hands out the host's Resources by name.</summary>
	public class AssetBundle : Object {
		internal string file;
		public Object mainAsset { get { return Resources.Load(System.IO.Path.GetFileNameWithoutExtension(file)); } }
		public Object Load(string name) { return Resources.Load(name); }
		public Object Load(string name, Type type) { return Resources.Load(name, type); }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Resources.Load(name, type) }; }
		/// <summary>
		/// The argument is ignored; this only marks the bundle destroyed, whereas Unity also
		/// unloads its loaded objects when the argument is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}

	/// <summary>A real HTTP request, made at once and reported done from the next frame on. WWW_SERVER (e.g. http://127.0.0.1:8090) replaces the
	/// scheme and host of every URL and resolves relative ones, so the code's fixed addresses reach a
	/// server on this machine.</summary>
	public class WWW : IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public readonly string url;
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		readonly int frameStarted = Time.frameCount;
		public bool isDone { get { return Time.frameCount > frameStarted; } }
		public float progress { get { return isDone ? 1 : 0; } }

		public WWW(string url) : this(url, (WWWForm)null) {}
		public WWW(string url, WWWForm form) {
			this.url = url;
			try {
				// The request blocks the calling thread until it ends or hits the 10 s timeout,
				// unlike Unity's WWW, which downloads in the background.
				HttpResponseMessage response = form == null
					? http.GetAsync(Resolve(url)).Result
					: http.PostAsync(Resolve(url), new FormUrlEncodedContent(form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				text = System.Text.Encoding.UTF8.GetString(bytes);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
				text = ""; bytes = new byte[0];
			}
		}
		/// <summary>No cache here: the same as a plain download.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string Resolve(string url) {
			string server = Environment.GetEnvironmentVariable("WWW_SERVER");
			if (string.IsNullOrEmpty(server)) return url;
			Uri u;
			string path = Uri.TryCreate(url, UriKind.Absolute, out u) ? u.PathAndQuery : "/" + url.TrimStart('/');
			return server.TrimEnd('/') + path;
		}
		public AssetBundle assetBundle { get { return error == null ? new AssetBundle { file = url, name = url } : null; } }
		public void Dispose() {}
	}
}
