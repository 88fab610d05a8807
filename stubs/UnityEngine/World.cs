// Stand-in for the Unity engine's object registry and script runtime (Unity engine internals): the
// live scene objects, the MonoBehaviour messages found by name through reflection (private ones
// too), Awake/OnEnable/OnDisable/OnDestroy bookkeeping, deferred Awake while builders run, Destroy at
// the end of the frame, Invoke timers on scaled time and the trigger overlap check.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Hosting;

namespace UnityEngine
{
	internal static class World
	{
		static long s_Serial;
		internal static long NextSerial() { return ++s_Serial; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Component> s_Colliders = new List<Component>();
		static MonoBehaviour[] s_Sorted = new MonoBehaviour[0];
		static bool s_SortDirty;

		internal static int AssetDepth;      // > 0 while a prefab builder runs: new objects are assets
		static int s_DeferDepth;             // > 0 while a builder or a copy runs: Awake/OnEnable wait
		static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();

		// ---- registry ----

		internal static void RegisterObject(GameObject go)
		{
			if (AssetDepth > 0) go.m_IsAsset = true;
			else s_Objects.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			GameObject prev = Component.s_Constructing;
			Component.s_Constructing = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				throw;
			}
			finally { Component.s_Constructing = prev; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (!go.m_IsAsset)
			{
				var mb = c as MonoBehaviour;
				if (mb != null) { s_Behaviours.Add(mb); s_SortDirty = true; }
				if (c is Collider || c is Collider2D) s_Colliders.Add(c);
			}
			return c;
		}

		/// <summary>Live (not destroyed) scene objects in creation order, inactive ones too.</summary>
		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++)
				if (!s_Objects[i].m_Destroyed) yield return s_Objects[i];
		}

		/// <summary>Components (or GameObjects) of a type on active scene objects, as FindObjectsOfType.</summary>
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			for (int i = 0; i < s_Objects.Count; i++)
			{
				GameObject go = s_Objects[i];
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (wantObjects) yield return go;
				for (int j = 0; j < go.m_Components.Count; j++)
				{
					Component c = go.m_Components[j];
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		static int OrderOf(Type t)
		{
			for (; t != null; t = t.BaseType)
			{
				int o;
				if (Engine.ExecutionOrder.TryGetValue(t, out o)) return o;
			}
			return 0;
		}

		/// <summary>Scene behaviours sorted by ExecutionOrder, then creation.</summary>
		static MonoBehaviour[] Sorted()
		{
			if (s_SortDirty)
			{
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				var orders = new Dictionary<Type, int>();
				foreach (var b in s_Behaviours)
					if (!orders.ContainsKey(b.GetType())) orders[b.GetType()] = OrderOf(b.GetType());
				var arr = s_Behaviours.ToArray();
				Array.Sort(arr, (a, b) =>
				{
					int c = orders[a.GetType()].CompareTo(orders[b.GetType()]);
					return c != 0 ? c : a.m_Serial.CompareTo(b.m_Serial);
				});
				s_Sorted = arr;
				s_SortDirty = false;
			}
			return s_Sorted;
		}

		// ---- messages ----

		internal sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
			internal MethodInfo OnTriggerEnter, OnTriggerExit, OnTriggerEnter2D, OnTriggerExit2D;
		}

		static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_InvokeMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static Messages MessagesOf(Type t)
		{
			Messages m;
			if (s_Messages.TryGetValue(t, out m)) return m;
			m = new Messages
			{
				Awake = FindMethod(t, "Awake", null),
				OnEnable = FindMethod(t, "OnEnable", null),
				Start = FindMethod(t, "Start", null),
				Update = FindMethod(t, "Update", null),
				LateUpdate = FindMethod(t, "LateUpdate", null),
				OnGUI = FindMethod(t, "OnGUI", null),
				OnDisable = FindMethod(t, "OnDisable", null),
				OnDestroy = FindMethod(t, "OnDestroy", null),
				OnApplicationQuit = FindMethod(t, "OnApplicationQuit", null),
				OnTriggerEnter = FindMethod(t, "OnTriggerEnter", typeof(Collider)),
				OnTriggerExit = FindMethod(t, "OnTriggerExit", typeof(Collider)),
				OnTriggerEnter2D = FindMethod(t, "OnTriggerEnter2D", typeof(Collider2D)),
				OnTriggerExit2D = FindMethod(t, "OnTriggerExit2D", typeof(Collider2D)),
			};
			s_Messages[t] = m;
			return m;
		}

		// An instance method of that name, any visibility, declared on the script's classes (not the
		// engine's base classes); no parameter, or one taking argType when one is given.
		static MethodInfo FindMethod(Type t, string name, Type argType)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			MethodInfo noArg = null;
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
			{
				foreach (var m in k.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)) return m;
					if (ps.Length == 0 && noArg == null) noArg = m;
				}
				if (noArg != null && argType == null) return noArg;
			}
			return noArg;
		}

		static MethodInfo InvokeMethodOf(Type t, string name)
		{
			Dictionary<string, MethodInfo> map;
			if (!s_InvokeMethods.TryGetValue(t, out map)) s_InvokeMethods[t] = map = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!map.TryGetValue(name, out m)) map[name] = m = FindMethod(t, name, null);
			return m;
		}

		/// <summary>Calls a message; an exception is logged (as Unity does) and the frame goes on.</summary>
		internal static void Send(MonoBehaviour mb, MethodInfo m, object arg = null)
		{
			if (m == null) return;
			object[] args = arg != null && m.GetParameters().Length == 1 ? new object[] { arg } : null;
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
		}

		internal static void LogException(Exception e)
		{
			Engine.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- activation ----

		/// <summary>Awake (once) and OnEnable for a MonoBehaviour whose object is active; deferred while a builder runs.</summary>
		internal static void Activate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || (object)mb.m_GameObject == null || mb.m_GameObject.m_IsAsset) return;
			if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
			GameObject go = mb.m_GameObject;
			if (!go.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, MessagesOf(mb.GetType()).Awake);
				if (mb.m_Destroyed || !go.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Send(mb, MessagesOf(mb.GetType()).OnEnable);
			}
		}

		internal static void Deactivate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || !mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			Send(mb, MessagesOf(mb.GetType()).OnDisable);
		}

		/// <summary>After an object's activeInHierarchy changed: messages down its tree.</summary>
		internal static void PropagateActive(GameObject go, bool nowActive)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				if (nowActive) Activate(c);
				else if (!go.activeInHierarchy) Deactivate(c);
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.m_Destroyed) PropagateActive(child.m_GameObject, nowActive);
		}

		/// <summary>Starts a scope in which Awake/OnEnable wait; returns the mark for EndDefer.</summary>
		internal static int BeginDefer()
		{
			s_DeferDepth++;
			return s_Deferred.Count;
		}

		/// <summary>Ends a scope; the outermost one sends the waiting Awake/OnEnable in order.</summary>
		internal static void EndDefer(int mark)
		{
			if (--s_DeferDepth > 0) return;
			while (s_Deferred.Count > mark)
			{
				var mb = s_Deferred[mark];
				s_Deferred.RemoveAt(mark);
				Activate(mb);
			}
		}

		internal static void QueueActivate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && !mb.m_GameObject.m_IsAsset) s_Deferred.Add(mb);
		}

		// ---- frame phases ----

		static bool Ready(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
		}

		/// <summary>Start for every ready behaviour not started yet, looping while new ones appear.</summary>
		internal static void RunStarts()
		{
			for (int pass = 0; pass < 1000; pass++)
			{
				bool any = false;
				foreach (var mb in Sorted())
				{
					if (mb.m_Started || !Ready(mb)) continue;
					any = true;
					mb.m_Started = true;
					Send(mb, MessagesOf(mb.GetType()).Start);
				}
				if (!any) return;
			}
		}

		internal enum Phase { Update, LateUpdate, OnGUI }

		internal static void RunPhase(Phase phase)
		{
			foreach (var mb in Sorted())
			{
				Messages ms = MessagesOf(mb.GetType());
				MethodInfo m = phase == Phase.Update ? ms.Update : phase == Phase.LateUpdate ? ms.LateUpdate : ms.OnGUI;
				if (m == null || !mb.m_Started || !Ready(mb)) continue;
				Send(mb, m);
			}
		}

		internal static void RunApplicationQuit()
		{
			foreach (var mb in Sorted())
				if (!mb.m_Destroyed && mb.m_Awoken) Send(mb, MessagesOf(mb.GetType()).OnApplicationQuit);
		}

		// ---- Invoke ----

		sealed class InvokeEntry
		{
			internal MonoBehaviour target;
			internal string method;
			internal double due;
			internal float repeat;     // < 0: once
			internal long seq;
			internal bool cancelled;
		}

		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static long s_InvokeSeq;

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			if (mb.m_Destroyed) return;
			s_Invokes.Add(new InvokeEntry { target = mb, method = method, due = Time.s_Time + delay, repeat = repeat, seq = ++s_InvokeSeq });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (var e in s_Invokes)
				if (ReferenceEquals(e.target, mb) && (method == null || e.method == method)) e.cancelled = true;
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		/// <summary>Calls the invokes that are due (each at most once this frame).</summary>
		internal static void RunInvokes()
		{
			var due = s_Invokes.FindAll(e => e.due <= Time.s_Time + 1e-6);
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
			foreach (var e in due)
			{
				if (e.cancelled) continue;
				if (e.target.m_Destroyed) { e.cancelled = true; continue; }
				if (e.repeat < 0f) e.cancelled = true;
				else e.due += Math.Max(e.repeat, 1e-4f);
				MethodInfo m = InvokeMethodOf(e.target.GetType(), e.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
				else Send(e.target, m);
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		// ---- Destroy ----

		internal static void DestroyLater(Object o)
		{
			if ((object)o == null || o.m_Destroyed || s_PendingDestroy.Contains(o)) return;
			s_PendingDestroy.Add(o);
		}

		internal static void ProcessPendingDestroys()
		{
			for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
			{
				var list = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.m_Destroyed) return;
			var go = o as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			var c = o as Component;
			if ((object)c != null) { DestroyComponent(c); return; }
			o.m_Destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (var child in go.m_Transform.m_Children) Collect(child.m_GameObject, into);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed || go.m_Dying) return;
			var nodes = new List<GameObject>();
			Collect(go, nodes);
			foreach (var n in nodes) n.m_Dying = true;
			if (!go.m_IsAsset)
			{
				foreach (var n in nodes)
					foreach (var c in n.m_Components.ToArray()) Deactivate(c);
				foreach (var n in nodes)
					foreach (var c in n.m_Components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb == null || !mb.m_Awoken || mb.m_Destroyed) continue;
						mb.m_Awoken = false;
						Send(mb, MessagesOf(mb.GetType()).OnDestroy);
					}
			}
			Transform t = go.m_Transform;
			if ((object)t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
			nodes.Clear();
			Collect(go, nodes);
			foreach (var n in nodes)
			{
				n.m_Destroyed = true;
				foreach (var c in n.m_Components) c.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
			GameObject go = c.m_GameObject;
			var mb = c as MonoBehaviour;
			if (mb != null && (object)go != null && !go.m_IsAsset)
			{
				Deactivate(mb);
				if (mb.m_Awoken && !mb.m_Destroyed)
				{
					mb.m_Awoken = false;
					Send(mb, MessagesOf(mb.GetType()).OnDestroy);
				}
			}
			c.m_Destroyed = true;
			if ((object)go != null) go.m_Components.Remove(c);
		}

		/// <summary>Scene unload: destroys (with messages) every root object not kept by DontDestroyOnLoad.</summary>
		internal static void Unload()
		{
			ProcessPendingDestroys();
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_Keep) DestroyGameObject(go);
			s_Contacts.Clear();
			s_SortDirty = true;     // the execution order may have changed between scenes
			Compact();
		}

		/// <summary>Drops destroyed entries from the registries.</summary>
		internal static void Compact()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			if (s_Behaviours.RemoveAll(b => b.m_Destroyed) > 0) s_SortDirty = true;
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			s_Invokes.RemoveAll(e => e.cancelled || e.target.m_Destroyed);
		}

		/// <summary>Fresh world: everything is marked destroyed without messages.</summary>
		internal static void ResetAll()
		{
			foreach (var go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (var c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Colliders.Clear();
			s_Sorted = new MonoBehaviour[0];
			s_SortDirty = false;
			s_Deferred.Clear();
			s_DeferDepth = 0;
			AssetDepth = 0;
			s_PendingDestroy.Clear();
			s_Invokes.Clear();
			s_Contacts.Clear();
		}

		// ---- triggers ----

		struct Pair : IEquatable<Pair>
		{
			internal Component a, b;
			internal Pair(Component x, Component y)
			{
				if (x.m_InstanceID < y.m_InstanceID) { a = x; b = y; } else { a = y; b = x; }
			}
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return a.m_InstanceID * 397 ^ b.m_InstanceID; }
		}

		static HashSet<Pair> s_Contacts = new HashSet<Pair>();

		static bool Live(Component c)
		{
			if (c.m_Destroyed || (object)c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return false;
			var c3 = c as Collider;
			if ((object)c3 != null) return c3.enabled;
			return ((Behaviour)c).m_Enabled;
		}

		/// <summary>OnTriggerEnter/Exit (and the 2D ones) between overlapping colliders, one of them a trigger.</summary>
		internal static void CheckTriggers()
		{
			var live3 = new List<Collider>();
			var bounds3 = new List<Bounds>();
			var live2 = new List<Collider2D>();
			foreach (var c in s_Colliders)
			{
				if (!Live(c)) continue;
				var c3 = c as Collider;
				if ((object)c3 != null) { live3.Add(c3); bounds3.Add(c3.bounds); }
				else live2.Add((Collider2D)c);
			}
			var now = new HashSet<Pair>();
			// Pairs come only from overlapping axis-aligned bounds, with no Rigidbody needed and
			// no layer check; in Unity a trigger contact needs a Rigidbody on one of the two
			// colliders, skips layer pairs turned off in the physics settings and follows the
			// colliders' actual shapes.
			for (int i = 0; i < live3.Count; i++)
			{
				if (!live3[i].isTrigger) continue;
				for (int j = 0; j < live3.Count; j++)
				{
					if (i == j || ReferenceEquals(live3[i].m_GameObject, live3[j].m_GameObject)) continue;
					if (live3[j].isTrigger && j < i) continue;
					if (bounds3[i].Intersects(bounds3[j])) now.Add(new Pair(live3[i], live3[j]));
				}
			}
			// As with the 3D pairs, no Rigidbody2D and no layer setting is looked at here, while
			// Unity's 2D physics sends trigger messages only when one of the two has a Rigidbody2D
			// and their layers may collide.
			for (int i = 0; i < live2.Count; i++)
			{
				if (!live2[i].isTrigger) continue;
				for (int j = 0; j < live2.Count; j++)
				{
					if (i == j || ReferenceEquals(live2[i].m_GameObject, live2[j].m_GameObject)) continue;
					if (live2[j].isTrigger && j < i) continue;
					if (live2[i].IsTouching(live2[j])) now.Add(new Pair(live2[i], live2[j]));
				}
			}
			var old = s_Contacts;
			s_Contacts = now;
			foreach (var p in now)
				if (!old.Contains(p)) { SendTrigger(p.a, p.b, true); SendTrigger(p.b, p.a, true); }
			foreach (var p in old)
				if (!now.Contains(p) && Live(p.a) && Live(p.b)) { SendTrigger(p.a, p.b, false); SendTrigger(p.b, p.a, false); }
		}

		// Trigger messages go to every script on the collider's object, disabled ones too (as in Unity).
		static void SendTrigger(Component self, Component other, bool enter)
		{
			if (self.m_Destroyed) return;
			bool is3D = self is Collider;
			foreach (var c in self.m_GameObject.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || !mb.m_Awoken) continue;
				Messages ms = MessagesOf(mb.GetType());
				Send(mb, is3D ? (enter ? ms.OnTriggerEnter : ms.OnTriggerExit) : (enter ? ms.OnTriggerEnter2D : ms.OnTriggerExit2D), other);
			}
		}
	}
}
