// Stand-in for Unity's player loop (engine): the frame loop, lifecycle calls, coroutines, Invoke and deferred Destroy, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static float DeltaTime = 1f / 60f;
		public static event Action EndOfFrame;

		internal static double time, realtime;
		internal static int frame;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour mb, string name, double due)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
		const double Eps = 1e-5;

		// Safe to call from another thread (SDK callbacks); the action still runs on the frame loop.
		public static void Later(Action action, int frames = 1) { lock (later) later.Add((frame + frames, action)); }

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / DeltaTime - 1e-3); n > 0; n--) Frame();
		}

		public static void Frame()
		{
			FlushDestroys(); // Destroy()s asked for between frames belong to the frame that has ended
			frame++;
			// Each frame advances game and real time by the fixed DeltaTime rather than by
			// measured wall-clock time as in Unity, so runs are repeatable frame for frame.
			time += DeltaTime * Time.timeScale;
			realtime += DeltaTime;
			Input.NewFrame();
			List<(int frame, Action action)> due;
			lock (later)
			{
				due = later.Where(l => l.frame <= frame).ToList();
				later.RemoveAll(l => l.frame <= frame);
			}
			foreach (var l in due) Safe(l.action);
			foreach (var b in behaviours.ToArray())
				if (!b.started && b.enabledCalled) { b.started = true; Call(b, "Start"); }
			foreach (var b in behaviours.ToArray())
				if (b.started && b.enabledCalled) Call(b, "Update");
			foreach (var c in coroutines.ToArray())
				if (!c.done && frame > c.frame && (c.wait is WaitForSeconds ? time >= c.due - Eps : c.wait is Coroutine w ? w.done : c.wait is AsyncOperation op ? op.isDone : c.wait is not YieldInstruction))
					Step(c);
			var calls = invokes.Where(i => i.due <= time + Eps).ToList();
			invokes.RemoveAll(i => i.due <= time + Eps);
			foreach (var i in calls)
				if (!i.mb.destroyed) Safe(() => Method(i.mb.GetType(), i.name).Invoke(i.mb, null));
			// WaitForFixedUpdate routines resume once per frame, after Update and the Invoke
			// calls; Unity runs fixed steps on their own timestep before Update, zero or several
			// times in a frame.
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.wait is WaitForFixedUpdate && frame > c.frame) Step(c);
			foreach (var b in behaviours.ToArray())
				if (b.started && b.enabledCalled) Call(b, "LateUpdate");
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
			Safe(() => EndOfFrame?.Invoke());
			FlushDestroys();
		}

		static void FlushDestroys()
		{
			var due = destroys.Where(d => d.due <= time + Eps).ToList();
			destroys.RemoveAll(d => d.due <= time + Eps);
			foreach (var d in due) DestroyNow(d.obj);
		}

		// A prefab: a root that stays out of the world (no Awake/Update, not found, not unloaded) for Instantiate to clone.
		// Build it like any object: children parented under it and components added to it are part of the prefab.
		public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

		public static void Reset()
		{
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			lock (later) later.Clear();
			time = realtime = 0; frame = 0;
			Time.timeScale = 1f;
			Input.Reset();
			SceneManagement.SceneManager.Reset();
		}

		// ---- lifecycle ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[(type, name)] = m;
		}

		internal static void Call(object target, string name)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return;
			try
			{
				if (m.Invoke(target, null) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static void Safe(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Awake once when first active in the hierarchy, then OnEnable/OnDisable as the state changes.
		internal static void Activate(Behaviour b)
		{
			if (!b.awoken && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			Refresh(b);
		}

		internal static void Refresh(Behaviour b)
		{
			bool on = b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (on == b.enabledCalled) return;
			b.enabledCalled = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool was)
		{
			if (go.activeInHierarchy == was) return;
			var tree = Tree(go);
			if (was) StopCoroutines(c => tree.Contains(c.owner.go));
			foreach (var g in tree)
				foreach (var b in g.components.OfType<Behaviour>().ToArray())
					if (!b.destroyed) Activate(b);
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children.ToArray()) Walk(c); }
			Walk(root.transform);
			return list;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				var tree = Tree(go);
				foreach (var g in tree)
					foreach (var c in g.components.ToArray()) DestroyComponent(c);
				foreach (var g in tree) { g.destroyed = true; objects.Remove(g); }
				go.transform.Detach();
			}
			else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead: " + t.name);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				b.destroyed = true;
				Refresh(b);
				if (b.awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
				if (b is MonoBehaviour mb)
				{
					StopCoroutines(co => ReferenceEquals(co.owner, mb));
					invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
				}
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (var c in coroutines.Where(c => which(c)).ToList()) Stop(c);
		}

		static void Stop(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			if (c.child != null) Stop(c.child);
		}

		static void Step(Coroutine co)
		{
			co.child = null;
			while (true)
			{
				object cur;
				try
				{
					if (!co.routine.MoveNext())
					{
						Stop(co);
						if (co.waiter != null && !co.waiter.done && co.waiter.wait == co) Step(co.waiter); // the waiting routine goes on at once
						return;
					}
					cur = co.routine.Current;
				}
				catch (Exception e) { Debug.LogException(e); Stop(co); return; }
				if (co.done) return;
				co.wait = cur;
				co.frame = frame;
				if (cur is IEnumerator nested) // a nested routine runs as part of this one
				{
					var child = StartCoroutine(co.owner, nested, null);
					if (child == null || child.done) continue;
					co.wait = co.child = child;
					child.waiter = co;
				}
				else if (cur is Coroutine c)
				{
					if (c.done) continue;
					c.waiter = co;
				}
				else if (cur is WaitForSeconds w) co.due = time + w.seconds;
				return;
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal Coroutine child, waiter;
		internal int frame;
		internal double due;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		public virtual bool isDone => m_Done;
		public virtual float progress => m_Progress;
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// A handler added after Complete has run is never called here, whereas Unity calls a
		/// handler registered on an already finished operation at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete()
		{
			m_Progress = 1f;
			m_Done = true;
			completed?.Invoke(this);
		}
	}
}
