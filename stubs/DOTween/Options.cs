// Stand-in for DOTween (DG.Tweening.Plugins.Options, DG.Tweening.Core.Surrogates): the option types
// that appear in TweenerCore's type arguments (they carry no settings here), and the ColorWrapper
// surrogate that converts to and from Color.
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
	public interface IPlugOptions { }
	public struct ColorOptions : IPlugOptions { }
	public struct FloatOptions : IPlugOptions { }
	public struct VectorOptions : IPlugOptions { }
	public struct NoOptions : IPlugOptions { }
}

namespace DG.Tweening.Core.Surrogates
{
	public struct ColorWrapper
	{
		public float r, g, b, a;

		public ColorWrapper(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(ColorWrapper v) => new Color(v.r, v.g, v.b, v.a);
		public static implicit operator ColorWrapper(Color v) => new ColorWrapper(v.r, v.g, v.b, v.a);
	}
}

// Namespaces the game imports without using anything in them: one small type each.
namespace DG.Tweening.Core.Enums
{
	/// <summary>When tweens are advanced; here always after the frame's updates.</summary>
	public enum UpdateType { Normal }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	/// <summary>Path tweens are not used by the game; the type only keeps the namespace.</summary>
	public enum PathType { Linear }
}
