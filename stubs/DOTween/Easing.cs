// Stand-in for DOTween (DG.Tweening.Core.Easing): the ease curves the game names, plus OutQuad
// (the library's default ease). Standard easing formulas; t runs 0..1.
using System;

namespace DG.Tweening.Core.Easing
{
	public static class EaseCurves
	{
		const float Back = 1.70158f * 1.525f;

		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.OutQuad: return t * (2f - t);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case Ease.InOutBack:
					if (t < 0.5f) { float u = 2f * t; return u * u * ((Back + 1f) * u - Back) / 2f; }
					else { float u = 2f * t - 2f; return (u * u * ((Back + 1f) * u + Back) + 2f) / 2f; }
				default: return t;
			}
		}
	}
}
