// Stand-in for the Highlighting System's HighlightingEffect and HighlightableObject (outline glow;
// renderer parts, not rebuilt): the camera effect keeps its blur settings; the object takes the
// highlight calls. Nothing is drawn.
using UnityEngine;

public class HighlightingEffect : MonoBehaviour
{
	public int _downsampleFactor = 4;
	public int iterations = 2;
	public float blurMinSpread = 0.65f;
	public float blurSpread = 0.25f;
	public float _blurIntensity = 0.3f;
}

public class HighlightableObject : MonoBehaviour
{
	// Nothing reads a highlight back, so the calls keep no state.
	public void On(Color color) { }
	public void Off() { }
	public void ConstantOn(Color color) { }
	public void ConstantOff() { }
	public void ReinitMaterials() { }

	// Turns every highlight off and removes the component.
	public void Die()
	{
		Destroy(this);
	}
}
