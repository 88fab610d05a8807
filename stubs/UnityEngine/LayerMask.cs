// Stand-in for UnityEngine.LayerMask (Unity engine): layer names to numbers from a fixed table (the
// engine's built-in layers and the ones the game's code names).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Foreground", 8 }, { "NoLight", 9 }, { "OSF", 10 },
		};

		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
