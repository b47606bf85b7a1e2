// Stand-in for the Unity player loop: the scene table, scene loading, the frame loop, messages sent
// by name, coroutines and object lifetime. The host program drives it through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// What a player sees and hears: scene loads, log lines, sounds, opened URLs, shares.
		public static Action<string> Output = Console.WriteLine;
		public static void Emit(string line) { Output(line); }

		// Each scene's builder creates its objects and sets their inspector fields.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static string LoadedLevel { get; private set; }
		public static bool DebugBuild;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static string pendingLevel;
		static bool loading;
		static float fixedClock;

		public static IEnumerable<GameObject> ActiveObjects()
		{
			return objects.Where(go => go.inScene && go.activeInHierarchy).ToList();
		}

		// Builds the named scene now: every object not kept is destroyed first, and Awake runs once
		// all the scene's objects and fields are set, as when Unity loads a scene file.
		public static void Load(string name)
		{
			foreach (GameObject go in objects.ToList())
				if (go.transform.parent == null && !go.kept) DestroyNow(go);
			LoadedLevel = name;
			Emit("scene: " + name);
			loading = true;
			try { Scenes[name](); }
			finally { loading = false; }
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) Awake(go);
			FlushDestroyed();
		}

		// Keeps an object out of the scene, as a prefab asset that Instantiate copies.
		public static GameObject MakePrefab(GameObject go) { go.isAsset = true; return go; }

		// Runs one frame of dt real seconds: Start, FixedUpdate and physics each 0.02 s of game time,
		// Update, coroutines, then the end-of-frame destroys and level load.
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledTime += dt;
			float scaled = dt * Time.timeScale;
			Time.time += scaled;
			Time.deltaTime = scaled;
			fixedClock += scaled;
			foreach (Behaviour b in Behaviours())
				if (!b.started) { b.started = true; object r = Call(b, "Start"); if (r is IEnumerator e) ((MonoBehaviour)b).StartCoroutine(e); }
			while (fixedClock >= Time.fixedDeltaTime)
			{
				fixedClock -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (Behaviour b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
				foreach (GameObject go in ActiveObjects())
				{
					Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
					if (rb != null) rb.Simulate(Time.fixedDeltaTime);
				}
			}
			Time.deltaTime = scaled;
			foreach (Behaviour b in Behaviours()) if (b.started) Call(b, "Update");
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || co.steppedFrame == Time.frameCount) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.waitFor is WWW w && !w.isDone) continue;
				StepCoroutine(co);
			}
			coroutines.RemoveAll(co => co.done);
			FlushDestroyed();
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; Load(level); }
			Input.EndFrame();
		}

		// Destroys everything, kept objects too, and clears the clock and input: a fresh start.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
			coroutines.Clear(); destroyQueue.Clear(); pendingLevel = null;
			Time.timeScale = 1; Time.time = Time.unscaledTime = fixedClock = 0; Time.frameCount = 0;
			Input.Clear();
		}

		static List<Behaviour> Behaviours()
		{
			return ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>())
				.Where(b => b.enabled && b.awoken && !b.destroyed).Cast<Behaviour>().ToList();
		}

		// Awake runs once for each component of an active object in the scene, when it is added or
		// its object first becomes active.
		internal static void Awake(GameObject go)
		{
			if (loading || !go.inScene || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList()) Awake(c);
			foreach (Transform child in go.transform) Awake(child.gameObject);
		}

		internal static void Awake(Component c)
		{
			if (loading || c.awoken || c.destroyed || !c.go.inScene || !c.go.activeInHierarchy) return;
			c.awoken = true;
			Call(c, "Awake");
		}

		// Sends a message by name to each script on the object, private or public, with or without
		// its parameter. True when some script has it.
		public static bool Send(GameObject go, string message, object arg = null)
		{
			bool found = false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = FindMethod(b.GetType(), message);
				if (m == null || b.destroyed) continue;
				found = true;
				object r = Invoke(b, m, arg);
				if (r is IEnumerator e) b.StartCoroutine(e);
			}
			return found;
		}

		// Sends a message to every active object, as Unity does with OnApplicationPause.
		public static void Broadcast(string message, object arg = null)
		{
			foreach (GameObject go in ActiveObjects()) Send(go, message, arg);
		}

		// A collision or trigger between two objects, sent to both: phase Enter, Stay or Exit.
		public static void Collide(GameObject a, GameObject b, string phase)
		{
			Send(a, "OnCollision" + phase + "2D", new Collision2D(b));
			Send(b, "OnCollision" + phase + "2D", new Collision2D(a));
		}
		public static void Trigger(GameObject a, GameObject b, string phase)
		{
			Send(a, "OnTrigger" + phase + "2D", Collider2D.Of(b));
			Send(b, "OnTrigger" + phase + "2D", Collider2D.Of(a));
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		static object Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			return m == null ? null : Invoke(c, m, null);
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		internal static object Invoke(Component c, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException ex) { LogException(ex.InnerException, c.GetType().Name + "." + m.Name); }
			return null;
		}

		static void LogException(Exception ex, string where)
		{
			Debug.LogError(ex.GetType().Name + ": " + ex.Message + " (in " + where + ")");
		}

		internal static void StepCoroutine(Coroutine co)
		{
			co.steppedFrame = Time.frameCount;
			try
			{
				if (co.routine.MoveNext()) co.waitFor = co.routine.Current;
				else co.done = true;
			}
			catch (Exception ex) { co.done = true; LogException(ex, co.owner.GetType().Name + " coroutine"); }
		}

		static void FlushDestroyed()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o is GameObject go) DestroyNow(go);
				else if (o is Component c && !c.destroyed) { c.destroyed = true; c.go.components.Remove(c); }
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			go.transform.SetParent(null, false);
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
		}

		// Copies an object with its children and components; references inside the copied tree
		// point at the copies.
		internal static GameObject Clone(GameObject original, bool awake = true)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original, null, map);
			clone.name = original.name + "(Clone)";
			foreach (Object o in map.Values.ToList())
			{
				if (!(o is MonoBehaviour)) continue;
				for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object copy)) f.SetValue(o, copy);
			}
			if (awake) Awake(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag, active = src.active };
			go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = c.CloneRaw();
				copy.awoken = copy.started = false;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map);
			return go;
		}
	}
}
