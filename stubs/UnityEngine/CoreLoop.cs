// Stand-in for the Unity engine: the frame loop (EngineLoop, a static driver that the host and the
// tests call), Time, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal const float Frame = 1f / 60f;
		const double Eps = 1e-6;

		internal static readonly List<GameObject> objects = new List<GameObject>(); // live ones, not prefab assets
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(MonoBehaviour mb, string name, double due)> invokes = new List<(MonoBehaviour, string, double)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int assetDepth, deferDepth;
		internal static bool inFrame;
		internal static double now, unscaledNow, fixedAcc;

		// Exceptions thrown by scripts: the engine logs them and goes on; so does the loop.
		public static readonly List<Exception> Errors = new List<Exception>();

		public static void Step()
		{
			if (inFrame) throw new InvalidOperationException("EngineLoop.Step inside a frame");
			inFrame = true;
			try
			{
				Time.frameCount++;
				float dt = Frame * Time.timeScale;
				now += dt;
				unscaledNow += Frame;
				Time.unscaledDeltaTime = Frame;
				RunStarts();
				for (fixedAcc += dt; fixedAcc >= Time.fixedDeltaTime - Eps; fixedAcc -= Time.fixedDeltaTime)
				{
					Time.deltaTime = Time.fixedDeltaTime;
					Phase("FixedUpdate");
					Resume(1);
				}
				Time.deltaTime = dt;
				RunStarts();
				Phase("Update");
				Resume(0);
				foreach (var i in invokes.ToArray())
					if (now >= i.due - Eps && invokes.Remove(i) && !i.mb.destroyed) Call(i.mb, i.name);
				Phase("LateUpdate");
				Resume(2);
				foreach (var d in destroys.ToArray())
					if (now >= d.due - Eps && destroys.Remove(d)) DestroyNow(d.obj);
			}
			finally { inFrame = false; }
			if (SceneManager.pending != null)
			{
				string scene = SceneManager.pending;
				SceneManager.pending = null;
				SceneManager.Load(scene);
			}
			Input.NextFrame();
		}

		// Destroys every object (DontDestroyOnLoad ones too) and puts time, PlayerPrefs, Input, Screen,
		// Application and the Resources cache back; registered prefabs and scenes stay registered.
		public static void Reset()
		{
			inFrame = false;
			deferDepth = assetDepth = 0;
			deferred.Clear();
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			foreach (GameObject g in objects) // made while tearing down: dropped without calls
			{
				g.destroyed = true;
				foreach (Component c in g.comps) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			Resources.Clear();
			SceneManager.Clear();
			now = unscaledNow = fixedAcc = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = Time.deltaTime = Time.unscaledDeltaTime = Frame;
			EngineValues.Reset();
			Errors.Clear();
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.lcAwake && mb.enabledFlag && mb.gameObject.activeInHierarchy;

		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.lcStart && Live(mb))
					{
						mb.lcStart = true;
						any = true;
						Call(mb, "Start");
					}
			}
		}

		static void Phase(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				MethodInfo m = Method(mb.GetType(), name);
				if (m != null && mb.lcStart && Live(mb)) Call(mb, m, null);
			}
		}

		// kind 0: after Update (null, WaitForSeconds, custom, Coroutine); 1: WaitForFixedUpdate; 2: WaitForEndOfFrame.
		static void Resume(int kind)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				object w = c.wait;
				if (c.done || (w is WaitForFixedUpdate ? 1 : w is WaitForEndOfFrame ? 2 : 0) != kind) continue;
				bool later = Time.frameCount > c.frame, ready;
				try
				{
					ready = kind != 0 || (w is Coroutine inner ? inner.done
						: w is WaitForSeconds ? later && now >= c.until - Eps
						: w is CustomYieldInstruction y ? later && !y.keepWaiting
						: later);
				}
				catch (Exception e) { Report(e); StopCoroutine(c); continue; }
				if (ready) c.Advance();
			}
		}

		internal static void Report(Exception e)
		{
			// Exceptions past the first thousand are dropped here, whereas Unity logs every one.
			if (Errors.Count < 1000) Errors.Add(e);
		}

		// The parameterless overload, private ones and base classes included.
		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[(type, name)] = m;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m != null) Call(mb, m, null);
		}

		// A method that returns an IEnumerator (e.g. IEnumerator Start) runs as a coroutine.
		static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (Exception e) { Report(e); }
		}

		internal static void Send(MonoBehaviour mb, string name, object value)
		{
			for (Type t = mb.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { Call(mb, m, null); return; }
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						Call(mb, m, new[] { value });
						return;
					}
				}
		}

		// ---- lifecycle ----

		// Awake then OnEnable, once the script is on an active object (deferred while a scene or a clone is built).
		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.lcAwake || mb.destroyed || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
			if (deferDepth > 0)
			{
				if (!deferred.Exists(d => ReferenceEquals(d, mb))) deferred.Add(mb);
				return;
			}
			mb.lcAwake = true;
			Call(mb, "Awake");
			Enable(mb);
		}

		internal static void Release()
		{
			if (--deferDepth > 0) return;
			while (deferred.Count > 0)
			{
				MonoBehaviour[] list = deferred.ToArray();
				deferred.Clear();
				foreach (MonoBehaviour mb in list) Wake(mb);
			}
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.lcEnable || !mb.lcAwake || !mb.enabledFlag || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.lcEnable = true;
			Call(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.lcEnable) return;
			mb.lcEnable = false;
			Call(mb, "OnDisable");
		}

		// g's active-in-hierarchy state turned to `on`; its children that are active themselves follow.
		internal static void ActiveChanged(GameObject g, bool on)
		{
			if (g.isAsset) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (!on) { Disable(mb); StopCoroutines(mb); }
					else if (!mb.lcAwake) Wake(mb);
					else Enable(mb);
				}
			foreach (Transform ch in g.transform.children.ToArray())
				if (ch.gameObject.activeFlag) ActiveChanged(ch.gameObject, on);
		}

		// Inside a frame (or with a delay) the object goes at the end of the frame; outside, at once.
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			// Between frames with no delay this stub destroys the object on the spot, unlike
			// Unity, whose Destroy always waits until after the current update loop.
			if (!inFrame && t <= 0) DestroyNow(obj);
			else destroys.Add((obj, now + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject g)
			{
				if (g.dying) return;
				var all = new List<GameObject>();
				Gather(g, all);
				foreach (GameObject x in all) x.dying = true;
				foreach (GameObject x in all)
					foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb) End(mb);
				Transform p = g.transform.parent;
				if (p != null) p.children.RemoveAll(c => ReferenceEquals(c, g.transform));
				foreach (GameObject x in all)
				{
					objects.RemoveAll(o => ReferenceEquals(o, x));
					foreach (Component c in x.comps) c.destroyed = true;
					x.destroyed = true;
				}
			}
			else if (obj is Component c)
			{
				// Destroying a Transform is silently ignored here, while Unity also refuses it but
				// logs an error telling you to destroy the game object instead.
				if (c is Transform) return;
				if (c is MonoBehaviour mb) End(mb);
				c.gameObject.comps.RemoveAll(o => ReferenceEquals(o, c));
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void Gather(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform ch in g.transform.children) Gather(ch.gameObject, into);
		}

		static void End(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
			bool awake = mb.lcAwake;
			Disable(mb);
			mb.lcAwake = false;
			if (awake) Call(mb, "OnDestroy");
			behaviours.RemoveAll(b => ReferenceEquals(b, mb));
		}

		// Scene change: every root object that is not DontDestroyOnLoad goes.
		internal static void UnloadScene()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.persistent) DestroyNow(g);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (mb.destroyed || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(mb, routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c == null) return;
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void ResumeWaiters(Coroutine finished)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && ReferenceEquals(c.wait, finished)) c.Advance();
		}

		// routine null: all of mb's coroutines.
		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, mb)) StopCoroutine(c);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = EngineLoop.Frame;
		/// <summary>
		/// This stub does no smoothing and gives the raw deltaTime, unlike Unity, which averages it
		/// over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float unscaledDeltaTime { get; internal set; } = EngineLoop.Frame;
		public static float fixedDeltaTime { get; set; } = EngineLoop.Frame;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Inside FixedUpdate this still gives the time already advanced for the whole frame,
		/// unlike Unity, which returns fixedTime there.
		/// </summary>
		public static float time => (float)EngineLoop.now;
		// Simulated like the rest: 1/60 s a frame, whatever the wall clock says.
		public static float realtimeSinceStartup => (float)EngineLoop.unscaledNow;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested, at once).
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			this.owner = owner;
			stack.Push(root);
		}

		internal void Advance()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { EngineLoop.Report(ex); break; }
				if (done) return; // stopped from inside
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator n && !(y is CustomYieldInstruction)) { stack.Push(n); continue; }
				if (y is Coroutine c && c.done) continue;
				wait = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds s) until = EngineLoop.now + s.seconds;
				return;
			}
			EngineLoop.StopCoroutine(this);
			EngineLoop.ResumeWaiters(this); // `yield return StartCoroutine(..)` goes on in the same frame
		}
	}
}
