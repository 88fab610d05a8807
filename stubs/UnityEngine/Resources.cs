// Stand-in for UnityEngine.Resources (Unity engine): prefabs by name from the host's registry
// (Engine.Prefabs). A prefab is built once, as an asset (not in the scene, no messages); Instantiate
// makes live copies. Shaders asked for by type are renderer assets, not rebuilt: Shader.Find(name).
// An unknown name gives null and a log line.
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(Shader)) return Shader.Find(path);
			GameObject prefab = Prefab(path);
			if ((object)prefab == null)
			{
				Engine.Log("Resources.Load: no resource named " + path);
				return null;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
			if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
			Engine.Log("Resources.Load: " + path + " is not a " + systemTypeInstance.Name);
			return null;
		}

		// Builds the registered prefab once; objects made meanwhile are assets.
		static GameObject Prefab(string path)
		{
			GameObject go;
			if (s_Prefabs.TryGetValue(path, out go) && !go.m_Destroyed) return go;
			Func<GameObject> builder;
			if (path == null || !Engine.Prefabs.TryGetValue(path, out builder)) return null;
			World.AssetDepth++;
			try { go = builder(); }
			finally { World.AssetDepth--; }
			if ((object)go != null) s_Prefabs[path] = go;
			return go;
		}

		internal static void ResetCache()
		{
			foreach (var go in s_Prefabs.Values) World.DestroyNow(go);
			s_Prefabs.Clear();
		}
	}
}
