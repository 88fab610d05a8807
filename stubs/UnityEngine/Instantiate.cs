// Stand-in for Unity's object cloning behind UnityEngine.Object.Instantiate (Unity engine): copies a
// GameObject hierarchy (names, tags, layers, active flags, transforms, components). A script's
// serialized fields are copied as Unity serializes them (public or [SerializeField], not readonly
// or [NonSerialized]; arrays and List<T> cloned, [Serializable] plain classes deep-copied);
// the engine's and plug-ins' own components (declared in the stand-in assembly) have all their
// fields copied (other plain objects they hold are shared, delegates are not copied). References to objects inside the copied hierarchy point to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		static readonly object Skip = new object();

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component) srcRoot = ((Component)original).m_GameObject;
			if ((object)srcRoot == null)
			{
				Object copy = original.ShallowCopy();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			int mark = World.BeginDefer();
			GameObject dstRoot;
			try
			{
				dstRoot = CopyTree(srcRoot, null, map, pairs);
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				dstRoot.m_Name = srcRoot.m_Name + "(Clone)";
				if (place)
				{
					dstRoot.m_Transform.position = position;
					dstRoot.m_Transform.rotation = rotation;
				}
				foreach (var p in pairs) World.QueueActivate(p.Value);
			}
			finally { World.EndDefer(mark); }
			return (object)original == srcRoot ? dstRoot : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.m_Name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition;
			dt.m_LocalRotation = st.m_LocalRotation;
			dt.m_LocalScale = st.m_LocalScale;
			if ((object)parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
			foreach (var c in src.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform) continue;
				Component copy = World.CreateComponent(dst, c.GetType());
				var sb = c as Behaviour;
				if (sb != null) ((Behaviour)copy).m_Enabled = sb.m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in st.m_Children.ToArray())
				if (!child.m_GameObject.m_Destroyed) CopyTree(child.m_GameObject, dt, map, pairs);
			return dst;
		}

		// The engine's own bookkeeping classes: their fields are handled above, never copied.
		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
			{
				bool engine = t.Assembly == s_EngineAssembly;
				foreach (var f in t.GetFields(flags))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && !IsSerialized(f)) continue;
					object v = CopyValue(f.GetValue(src), map, engine);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		// Unity's rule for a script field: public or [SerializeField], not readonly, of a serializable type.
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Assembly == s_EngineAssembly || (Marked(t) && !t.IsGenericType);
			return IsPlainSerializable(t);
		}

		// A [Serializable] class of the game's or a plug-in's own (not a framework collection).
		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && Marked(t)
				&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		static object CopyValue(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			var o = v as Object;
			if ((object)o != null)
			{
				object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Delegate) return Skip;
			object done;
			if (map.TryGetValue(v, out done)) return done;

			var arr = v as Array;
			if (arr != null && arr.Rank == 1)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				map[v] = copy;
				for (int i = 0; i < arr.Length; i++)
				{
					object e = CopyValue(arr.GetValue(i), map, engine);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (var item in (IList)v)
				{
					object e = CopyValue(item, map, engine);
					copy.Add(e == Skip ? null : e);
				}
				return copy;
			}
			if (IsPlainSerializable(t))
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			if (!engine) return Skip;
			// An engine component's other state: a framework collection is copied shallowly (when it
			// has a copying constructor); anything else (e.g. shared asset data) is shared.
			if (t.Assembly == typeof(object).Assembly && v is IEnumerable && t.IsGenericType)
			{
				try { object copy = Activator.CreateInstance(t, v); map[v] = copy; return copy; }
				catch (Exception) { }
			}
			return v;
		}
	}
}
