// Stand-in for the Unity engine's player: the frame loop, message calls, coroutines, Instantiate, Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		internal float wakeTime;
		internal object waitFor;
	}

	public static class Engine
	{
		public static readonly string[] Scenes = { "GameToLobby", "GameLogo", "GameTitle", "GamePrologue", "GameRoom", "GameRuns", "GameEnding" };
		public static Action<string> SceneBuilder;
		public static Func<string, GameObject> PrefabBuilder;
		public static Action ResetHooks;
		public static List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested;
		public static string SceneName;
		public static int FrameCount;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static int building;
		internal static List<GameObject> built;
		internal static float time;
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static List<(Action action, int frame)> later = new List<(Action, int)>();
		static List<Object> toDestroy = new List<Object>();
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingLevel;

		public static IEnumerable<GameObject> AllObjects { get { return objects.ToArray(); } }

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.destroyed = true;
			objects.Clear(); coroutines.Clear(); invokes.Clear(); later.Clear(); toDestroy.Clear(); prefabs.Clear(); Errors.Clear();
			pendingLevel = null; SceneName = null; QuitRequested = false; FrameCount = 0; time = 0; building = 0;
			Time.timeScale = 1f; Time.realtimeSinceStartup = 0f; Time.deltaTime = 0f;
			// Each reset fixes the screen at 1067 by 640 and seeds Random with 0, so runs repeat;
			// in Unity the screen is the real window and the seed differs between launches.
			Screen.width = 1067; Screen.height = 640;
			Random.InitState(0);
			Input.Release();
			PlayerPrefs.Unload();
			ResetHooks?.Invoke();
		}

		public static void Later(Action action, int frames = 1) { later.Add((action, FrameCount + frames)); }

		// Runs a builder with new objects kept out of the scene (a prefab or a scene being put together).
		public static GameObject Build(Func<GameObject> build) { return Build(build, new List<GameObject>()); }

		static GameObject Build(Func<GameObject> build, List<GameObject> list)
		{
			List<GameObject> saved = built;
			built = list;
			building++;
			try { return build(); } finally { building--; built = saved; }
		}

		internal static GameObject Prefab(string path)
		{
			if (!prefabs.TryGetValue(path.ToLowerInvariant(), out GameObject go) && PrefabBuilder != null)
				prefabs[path.ToLowerInvariant()] = go = Build(() => PrefabBuilder(path));
			return go;
		}

		public static void LoadLevel(string name) { pendingLevel = name; }

		public static void Step()
		{
			FrameCount++;
			// Every step is one fortieth of a second of game time and of real time, whatever the
			// wall clock does, where Unity measures how long each frame really took.
			Time.deltaTime = Time.timeScale / 40f;
			time += Time.deltaTime;
			Time.realtimeSinceStartup += 1f / 40f;
			WWW.WaitForPending(25);
			foreach (var l in later.Where(l => l.frame <= FrameCount).ToList()) { later.Remove(l); Guard("later", l.action); }
			GameObject[] snapshot = objects.ToArray();
			// Start is called without starting a coroutine, so a Start that returns IEnumerator
			// never runs its body here, while Unity runs such a Start as a coroutine.
			foreach (GameObject go in snapshot)
				foreach (Behaviour b in Live(go))
					if (!b.started && b.gameObject.activeInHierarchy && b.enabled) { b.started = true; Call(b, "Start", null, false); }
			Message(snapshot, "Update");
			foreach (var inv in invokes.Where(i => i.at <= time).ToList())
			{
				invokes.Remove(inv);
				if (inv.owner != null && inv.owner.gameObject.activeInHierarchy) Call(inv.owner, inv.method, null, false);
			}
			RunCoroutines(false);
			Message(snapshot, "LateUpdate");
			// OnGUI runs once per step here; Unity can call it several times a frame, once for
			// each GUI event.
			Message(snapshot, "OnGUI");
			RunCoroutines(true);
			foreach (Object o in toDestroy.ToArray()) Destroy(o, true);
			toDestroy.Clear();
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Destroy(go, true);
				SceneName = level;
				List<GameObject> scene = new List<GameObject>();
				Build(() => { SceneBuilder(level); return null; }, scene);
				foreach (GameObject go in scene.Where(g => g.transform.parent == null)) Announce(go);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds * 40); i < n && !QuitRequested; i++) Step();
		}

		static IEnumerable<Behaviour> Live(GameObject go)
		{
			return go.destroyed ? Enumerable.Empty<Behaviour>() : go.components.OfType<Behaviour>().ToArray();
		}

		static void Message(GameObject[] snapshot, string method)
		{
			foreach (GameObject go in snapshot)
				foreach (Behaviour b in Live(go))
					if (b.started && b.enabled && !b.destroyed && go.activeInHierarchy) Call(b, method, null, false);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		// Makes a built template hierarchy part of the running scene.
		static void Announce(GameObject go)
		{
			if (go.template)
			{
				go.template = false;
				objects.Add(go);
			}
			foreach (Transform t in go.transform.children.ToArray()) Announce(t.gameObject);
			if (go.transform.parent == null) SyncActive(go);
		}

		internal static void SyncActive(GameObject go)
		{
			if (go.template || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now && !go.announced)
			{
				go.announced = true;
				foreach (Component c in go.components.ToArray()) Wake(c);
			}
			else if (!now && go.announced)
			{
				go.announced = false;
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
					if (b.enabled) Call(b, "OnDisable", null, false);
				StopCoroutines(go);
			}
			foreach (Transform t in go.transform.children.ToArray()) SyncActive(t.gameObject);
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken) { c.awoken = true; Call(c, "Awake", null, false); }
			if (c is Behaviour b && b.enabled && c.gameObject.announced) Call(c, "OnEnable", null, false);
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		internal static bool Call(Component c, string name, object arg, bool message)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			Guard(c.GetType().Name + "." + name, () =>
			{
				object result = m.Invoke(c, args);
				if (message && result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			});
			return true;
		}

		static bool Guard(string where, Action action)
		{
			try { action(); return true; }
			catch (Exception ex)
			{
				if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
				Console.Error.WriteLine(where + ": " + ex.GetType().Name + ": " + ex.Message + " " + ex.StackTrace?.Split('\n')[0].Trim());
				Errors.Add(ex);
				return false;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner) { foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true; }
		static void StopCoroutines(GameObject go) { foreach (Coroutine co in coroutines) if (co.owner.gameObject == (object)go) co.done = true; }

		static void Advance(Coroutine co)
		{
			co.waitFor = null; co.endOfFrame = false; co.wakeTime = 0;
			bool ok = Guard("coroutine of " + co.owner.GetType().Name, () =>
			{
				while (co.stack.Count > 0)
				{
					IEnumerator e = co.stack.Peek();
					if (!e.MoveNext()) { co.stack.Pop(); continue; }
					object y = e.Current;
					if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
					if (y is WaitForSeconds w) co.wakeTime = time + w.seconds;
					else if (y is WaitForEndOfFrame) co.endOfFrame = true;
					else co.waitFor = y;
					return;
				}
			});
			if (!ok || co.stack.Count == 0) co.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed || co.endOfFrame != endOfFrame || co.wakeTime > time) continue;
				if (co.waitFor is WWW www && !www.isDone) continue;
				if (co.waitFor is Coroutine other && !other.done) continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, time + delay)); }

		internal static void Destroy(Object obj, bool now)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (!now) { toDestroy.Add(obj); return; }
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject, true);
				bool wasActive = go.announced;
				foreach (Component c in go.components.ToArray())
				{
					if (wasActive && c is Behaviour b && b.enabled) Call(c, "OnDisable", null, false);
					if (c.awoken) Call(c, "OnDestroy", null, false);
					c.destroyed = true;
				}
				go.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				objects.Remove(go);
				StopCoroutines(go);
			}
			else if (obj is Component comp)
			{
				if (comp.gameObject.announced && comp is Behaviour b && b.enabled) Call(comp, "OnDisable", null, false);
				if (comp.awoken) Call(comp, "OnDestroy", null, false);
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		internal static Object Clone(Object original, Vector3? position)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return null;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool live = building == 0;
			GameObject copy = Build(() => CopyTree(source, null, map), built ?? new List<GameObject>());
			foreach (var pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (live) Announce(copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).SetEnabledQuiet(b.enabled);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>
		/// Only primitives, enums, strings, the listed Unity structs, Object references, and arrays
		/// or lists of these are copied. A field that holds any other serializable class or struct
		/// keeps whatever the new component gave it, where Unity's Instantiate copies it.
		/// </summary>
		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color)
				|| t == typeof(Rect) || t == typeof(Quaternion) || typeof(Object).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(CopyValue(x, map));
				return n;
			}
			return v;
		}
	}
}
