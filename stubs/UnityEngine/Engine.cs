// Stand-in for the Unity 4 player loop: the scene's objects, creation (Awake, UnityScript's Main),
// Instantiate as a deep copy, Destroy with a delay, messages by name, coroutines and the frame loop
// (Start, FixedUpdate and physics, Update, coroutines, LateUpdate, OnGUI) in simulated game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		/// <summary>
		/// In this stub every frame lasts this fixed 0.02 seconds of game time, times
		/// Time.timeScale, unlike Unity, whose frame time varies with the real time each frame
		/// takes.
		/// </summary>
		public const float FrameStep = 0.02f;
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int deferAwake;
		internal static object pendingLevel;
		/// <summary>The host builds scene N when it is loaded (the Unity player reads it from the build).</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Every exception a script threw (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToList(); }
		internal static void Register(GameObject go) { scene.Add(go); }

		internal static void Created(Component c) {
			if (deferAwake > 0) pendingAwake.Add(c); else Awaken(c);
		}
		static void Awaken(Component c) {
			// Here Awake runs whether or not the object is active, unlike Unity, which calls Awake
			// on an inactive object only when it is first activated.
			if (c.destroyed || c.go.isAsset || !(c is MonoBehaviour)) return;
			Call(c, "Awake");
			if (!c.destroyed) Call(c, "Main");
		}

		/// <summary>Clears the scene, runs the host's builder for that scene, then wakes its objects.</summary>
		public static void LoadScene(int index) {
			foreach (GameObject go in scene.ToList()) DestroyNow(go);
			scene.RemoveAll(g => g.destroyed);
			Application.loadedLevel = index;
			Application.loadedLevelName = Application.levelNames[index];
			Build(() => { if (SceneBuilder != null) SceneBuilder(index); });
		}

		/// <summary>Creates objects whose Awake waits until all of them exist, as a scene's do.</summary>
		public static void Build(Action create) {
			deferAwake++;
			try { create(); } finally { deferAwake--; }
			if (deferAwake == 0) {
				List<Component> awake = pendingAwake.ToList();
				pendingAwake.Clear();
				foreach (Component c in awake) Awaken(c);
			}
		}

		/// <summary>Takes the object (and its children) out of the scene: a prefab asset.</summary>
		public static void Prefab(GameObject go) {
			go.isAsset = true;
			scene.Remove(go);
			foreach (Transform c in go.transform) Prefab(c.gameObject);
		}

		// ---------------- Instantiate: a deep copy of the hierarchy ----------------
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, bool awake) {
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = null;
			Build(() => {
				if (!awake) deferAwake++;
				copy = CopyHierarchy(source, null, map);
				foreach (Object o in map.Values) if (o is Component && !(o is Transform)) Remap(o, map);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				if (!awake) { deferAwake--; pendingAwake.RemoveAll(c => map.Values.Contains(c)); }
			});
			return original is GameObject ? copy : map[original];
		}
		/// <summary>A copy whose Awake the caller runs later (PUN sets up the view first).</summary>
		public static GameObject InstantiateAsleep(GameObject original, Vector3 position, Quaternion rotation) {
			return (GameObject)Instantiate(original, position, rotation, false);
		}
		public static void Wake(GameObject go) {
			foreach (Component c in go.components.ToList()) Awaken(c);
			foreach (Transform t in go.transform) Wake(t.gameObject);
		}

		static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.SetParentLocal(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent == null) { go.transform.position = src.transform.position; go.transform.rotation = src.transform.rotation; }
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				// This copies every field, including private and non-serialized ones, and leaves
				// lists and other non-array reference fields shared with the original, unlike
				// Unity, whose Instantiate copies only serialized fields and gives the copy its
				// own lists.
				Component nc = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
				nc.go = go;
				nc.order = ++Component.created;
				if (nc is MonoBehaviour) ((MonoBehaviour)nc).started = false;
				map[c] = nc;
				go.components.Add(nc);
			}
			foreach (Transform child in src.transform.children.ToList()) CopyHierarchy(child.gameObject, go.transform, map);
			foreach (Component c in go.components.Skip(1)) Created(c);
			return go;
		}

		/// <summary>
		/// Each Material that a component field holds is replaced by a copy, unlike Unity, whose
		/// Instantiate keeps references to assets outside the copied hierarchy shared.
		/// </summary>
		static void Remap(Object o, Dictionary<Object, Object> map) {
			for (Type t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.Name == "go") continue;
					object v = f.GetValue(o);
					if (v is Object && map.ContainsKey((Object)v)) f.SetValue(o, map[(Object)v]);
					else if (v is Array && !(v is string)) {
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) { object e = a.GetValue(i); if (e is Object && map.ContainsKey((Object)e)) a.SetValue(map[(Object)e], i); }
						f.SetValue(o, a);
					} else if (v is Material) f.SetValue(o, Instantiate((Material)v, null, null, true));
				}
			}
		}

		// ---------------- Destroy ----------------
		internal static void Destroy(Object obj, float delay) {
			if (delay > 0) { delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); return; }
			delayedDestroys.Add(new KeyValuePair<float, Object>(float.NegativeInfinity, obj)); // at the end of the frame, as Unity does
		}
		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject) {
				GameObject go = (GameObject)obj;
				foreach (Transform c in go.transform.children.ToList()) DestroyNow(c.gameObject);
				foreach (Component c in go.components.ToList()) { Call(c, "OnDestroy"); c.destroyed = true; }
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.SetParentLocal(null);
				scene.Remove(go);
			} else if (obj is Transform) {
				DestroyNow(((Transform)obj).gameObject);
			} else {
				Component c = obj as Component;
				if (c != null) { Call(c, "OnDestroy"); c.go.components.Remove(c); }
				obj.destroyed = true;
			}
			coroutines.RemoveAll(co => co.owner.destroyed);
		}

		// ---------------- messages ----------------
		internal static MethodInfo FindMethod(Type type, string name, bool withArg) {
			string key = type.FullName + "." + name + withArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault(m => m.GetParameters().Length <= 1);
			}
			return methods[key] = found;
		}

		/// <summary>Calls the method of that name on one component; an IEnumerator result runs as a coroutine.</summary>
		public static bool Call(Component c, string name, object arg = null, bool withArg = false) {
			if (!(c is MonoBehaviour) || c.destroyed) return false;
			MethodInfo m = FindMethod(c.GetType(), name, withArg);
			if (m == null) return false;
			try {
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			} catch (TargetInvocationException e) {
				Errors.Add(e.InnerException);
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + c.GetType().Name + "." + name + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg, bool withArg) {
			bool received = false;
			foreach (Component c in go.components.ToList()) received |= Call(c, name, arg, withArg);
			return received;
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static bool Ready(Coroutine co) {
			if (co.waitingOn is Coroutine) return ((Coroutine)co.waitingOn).done;
			if (co.waitingOn is WWW) return ((WWW)co.waitingOn).isDone;
			return Time.time >= co.waitUntil;
		}

		static void Step(Coroutine co) {
			co.waitingOn = null; co.waitUntil = 0;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) {
					Errors.Add(e);
					Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + co.owner.GetType().Name + "\n" + e.StackTrace);
					more = false; co.stack.Clear(); break;
				}
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is WaitForSeconds) { co.waitUntil = Time.time + ((WaitForSeconds)y).seconds; return; }
				if (y is Coroutine) { if (((Coroutine)y).done) continue; co.waitingOn = y; return; }
				if (y is WWW) { if (((WWW)y).isDone) continue; co.waitingOn = y; return; }
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitUntil = Time.time + 1e-6f; // null and anything else: the next frame
				return;
			}
			co.done = true;
		}

		// ---------------- the frame loop ----------------
		// In the order the scripts were created, which is the order they woke in.
		static IEnumerable<MonoBehaviour> Behaviours() {
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && !b.destroyed).OrderBy(b => b.order).ToList();
		}
		static void Each(string message) { foreach (MonoBehaviour b in Behaviours()) if (b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy) Call(b, message); }

		/// <summary>Runs one frame of FrameStep seconds of game time (scaled by Time.timeScale).</summary>
		public static void Frame() {
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			foreach (MonoBehaviour b in Behaviours()) if (!b.started) { b.started = true; Call(b, "Start"); }
			// Here FixedUpdate and one physics step run exactly once per frame, unlike Unity,
			// which runs them on a fixed timestep, zero or several times a frame.
			Each("FixedUpdate");
			Physics.Step(Time.deltaTime);
			Each("Update");
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co)) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
			Each("LateUpdate");
			GUI.BeginPass();
			Each("OnGUI");
			GUI.EndPass();
			Input.EndFrame();
			foreach (var d in delayedDestroys.Where(d => d.Key <= Time.time).ToList()) { delayedDestroys.Remove(d); DestroyNow(d.Value); }
			if (pendingLevel != null) {
				object level = pendingLevel;
				pendingLevel = null;
				LoadScene(level is int ? (int)level : Application.levelNames.IndexOf((string)level));
			}
		}

		public static void RunSeconds(float seconds) {
			for (float t = 0; t < seconds - 1e-4f; t += FrameStep) Frame();
		}

		/// <summary>Forgets everything: a new player process (tests use it between runs).</summary>
		public static void Reset() {
			scene.Clear(); pendingAwake.Clear(); coroutines.Clear(); delayedDestroys.Clear(); Errors.Clear();
			pendingLevel = null; deferAwake = 0;
			Time.Reset(); Random.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); Resources.Clear(); GUI.Reset(); Physics.Reset();
			Application.Reset(); AudioListener.pause = false; AudioListener.volume = 1; Screen.Reset(); Camera.ResetMain();
		}

		internal static Type FindType(string name) {
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) { Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name); if (t != null) return t; }
			return null;
		}
	}
}
