// Stand-in for InControl.TwoAxisInputControl (InControl plug-in): an X/Y value (a stick) with its
// four directions as one-axis controls (Up is the positive part of Y, Down the negative part, ...).
using System;
using UnityEngine;

namespace InControl
{
	public class TwoAxisInputControl
	{
		public Vector2 Value { get; private set; }

		public OneAxisInputControl Up { get; } = new OneAxisInputControl();
		public OneAxisInputControl Down { get; } = new OneAxisInputControl();
		public OneAxisInputControl Left { get; } = new OneAxisInputControl();
		public OneAxisInputControl Right { get; } = new OneAxisInputControl();

		// Called once a frame; the vector is kept within the unit circle, as a stick's is.
		internal void UpdateWithAxes(float x, float y)
		{
			float length = (float)Math.Sqrt(x * x + y * y);
			if (length > 1f)
			{
				x /= length;
				y /= length;
			}
			Value = new Vector2(x, y);
			Up.UpdateWithValue(Math.Max(0f, y));
			Down.UpdateWithValue(Math.Max(0f, -y));
			Left.UpdateWithValue(Math.Max(0f, -x));
			Right.UpdateWithValue(Math.Max(0f, x));
		}

		internal void ClearInputState()
		{
			Value = Vector2.zero;
			Up.ClearInputState();
			Down.ClearInputState();
			Left.ClearInputState();
			Right.ClearInputState();
		}
	}
}
