// Stand-in for the Unity engine: the player loop (frames, fixed steps, messages, coroutines, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int wait;          // 0 next frame, 1 seconds, 2 fixed step, 3 end of frame, 4 another coroutine
		internal float until;
		internal int frame;
		internal Coroutine other;
	}

	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frameCount;
		internal static float fixedTimeAccumulator;
		internal static int levelToLoad = -1;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static IEnumerable<GameObject> Live()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.asset) yield return go;
		}

		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
			methods[key] = m;
			return m;
		}

		internal static bool Runs(Component c)
		{
			return Application.isPlaying || c.GetType().IsDefined(typeof(ExecuteInEditMode), true);
		}

		// Calls a message on a script by reflection; an IEnumerator result runs as a coroutine.
		internal static bool Send(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour) || c.destroyed) return false;
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return false;
			object result;
			try { result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { Host.Fail(e.InnerException); return true; }
			if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); co.done = true; return co; }
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { co.done = true; Host.Fail(e); return; }
			if (!more) { co.done = true; return; }
			object y = co.routine.Current;
			co.frame = frameCount;
			if (y is WaitForSeconds) { co.wait = 1; co.until = Time.time + ((WaitForSeconds)y).seconds; }
			else if (y is WaitForFixedUpdate) co.wait = 2;
			else if (y is WaitForEndOfFrame) co.wait = 3;
			else if (y is Coroutine) { co.wait = 4; co.other = (Coroutine)y; }
			else co.wait = 0;
		}

		static void Resume(int phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready;
				switch (co.wait)
				{
					case 1: ready = phase == 0 && Time.time >= co.until; break;
					case 2: ready = phase == 2; break;
					case 3: ready = phase == 3; break;
					case 4: ready = phase == 0 && co.other.done; break;
					default: ready = phase == 0 && frameCount > co.frame; break;
				}
				if (ready) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
		}

		static List<MonoBehaviour> Scripts(bool needStarted)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Live())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour m = c as MonoBehaviour;
					if (m != null && m.enabled && m.awoken && !m.destroyed && Runs(m) && (!needStarted || m.started)) list.Add(m);
				}
			}
			return list;
		}

		static void SendAll(string name, bool needStarted = true)
		{
			foreach (MonoBehaviour m in Scripts(needStarted))
				if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy) Send(m, name);
		}

		internal static void Frame(float dt)
		{
			frameCount++;
			float scaled = dt * Time.timeScale;
			Time.unscaledTime += dt;
			fixedTimeAccumulator += scaled;
			float frameStart = Time.time;
			Time.time = frameStart + scaled - fixedTimeAccumulator;	// the fixed clock trails the frame's, as Unity's does
			// This loop runs every fixed step that a long dt covers, with no cap, while Unity
			// limits the catch-up to Time.maximumDeltaTime a frame.
			while (fixedTimeAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedTimeAccumulator -= Time.fixedDeltaTime;
				Time.time += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendAll("FixedUpdate");
				Physics.CheckTriggers();
				Resume(2);
			}
			Time.time = frameStart + scaled;
			Time.deltaTime = scaled;
			Network.Pump();
			foreach (MonoBehaviour m in Scripts(false))
				if (!m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy) { m.started = true; Send(m, "Start"); }
			SendAll("Update");
			Resume(0);
			Animation.Advance(scaled);
			SendAll("LateUpdate");
			// OnGUI gets one call a frame here, while Unity calls it once for each GUI event, so
			// at least for layout and repaint in every frame.
			SendAll("OnGUI");
			Resume(3);
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
				if (d.Value <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.Key); }
			if (levelToLoad >= 0) LoadLevelNow();
			Input.EndFrame();
		}

		static void LoadLevelNow()
		{
			int level = levelToLoad;
			levelToLoad = -1;
			foreach (GameObject go in Live()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
			pendingDestroys.RemoveAll(d => d.Key.destroyed);
			Application.loadedLevel = level;
			Time.levelLoadTime = Time.time;
			if (Host.onLevelLoad != null) Host.onLevelLoad(level);
			foreach (GameObject go in Live())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && go.activeInHierarchy) Send(c, "OnLevelWasLoaded", level);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				TearDown(c, c.gameObject.live);
				c.gameObject.components.Remove(c);
				return;
			}
			bool wasLive = go.live;
			foreach (Transform child in go.transform.Children()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) TearDown(c, wasLive);
			go.destroyed = true;
			go.transform.SetParentRaw(null);
			objects.Remove(go);
		}

		// OnDisable and OnDestroy for a component that woke on a live object, then its coroutines stop.
		static void TearDown(Component c, bool wasLive)
		{
			if (wasLive && c is Behaviour && ((Behaviour)c).enabled && c.awoken) Send(c, "OnDisable");
			if (wasLive && c.awoken) Send(c, "OnDestroy");
			StopCoroutines(c);
			c.destroyed = true;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			frameCount = 0;
			fixedTimeAccumulator = 0f;
			levelToLoad = -1;
		}
	}
}
