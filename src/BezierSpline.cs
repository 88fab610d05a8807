using UnityEngine;

/// <summary>
/// A chain of cubic Bezier curves: points 0-3 make the first curve, 3-6 the second and so on, so
/// each curve starts on the last point of the one before. t runs from 0 to 1 over the whole chain,
/// each curve taking an equal share. invisible flags control points (one entry per point); the
/// curve a walker is on counts as invisible when its start point is flagged.
/// </summary>
public class BezierSpline : MonoBehaviour {

	public Vector3[] points;

	public bool[] invisible;

	/// <summary>
	/// Start point of the curve last evaluated by GetPoint, GetVelocity or GetDirection.
	/// </summary>
	private int current_point;

	public void Reset () {
		points = new Vector3[] {
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
		invisible = new bool[points.Length];
	}

	public Vector3 GetPoint (float t) {
		int i = curveStart(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	public Vector3 GetVelocity (float t) {
		int i = curveStart(ref t);
		return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) -
			transform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}

	/// <summary>
	/// True when the curve of the last evaluated t starts on a control point flagged invisible.
	/// Points without a flag are visible.
	/// </summary>
	public bool GetCurrentControlPointInvisible () {
		return invisible != null && current_point < invisible.Length && invisible[current_point];
	}

	/// <summary>
	/// Turns the spline's t into the index of the curve's first point and t on that curve. For
	/// example, with two curves t = 0.75 gives point 3 and t = 0.5; t = 1 gives the last curve's
	/// end.
	/// </summary>
	private int curveStart (ref float t) {
		int i;
		if (t >= 1f) {
			t = 1f;
			i = points.Length - 4;
		}
		else {
			t = Mathf.Clamp01(t) * ((points.Length - 1) / 3);
			i = (int)t;
			t -= i;
			i *= 3;
		}
		current_point = i;
		return i;
	}
}
