// Stand-in for DOTween Pro's 2D Toolkit module (DG.Tweening.ShortcutExtensionsTk2d): a colour tween
// on a tk2d sprite, which is its target.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensionsTk2d
	{
		public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration) =>
			new TweenerCore<Color, Color, ColorOptions>(() => target.color, c => target.color = c,
				endValue, duration, Plug<Color>.Resolve, Lerps.C, target);
	}
}
