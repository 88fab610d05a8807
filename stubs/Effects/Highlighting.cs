// Stand-in for the Highlighting System's HighlightingEffect and HighlightableObject (outline glow;
// renderer parts, not rebuilt): the camera effect keeps its blur settings, the object keeps its
// highlight state and colour. Nothing is drawn.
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
	// One-shot highlight (On/Off) and constant highlight (ConstantOn/ConstantOff), each with its colour.
	public bool highlighted;
	public Color highlightColor;
	public bool constant;
	public Color constantColor;
	// Set by ReinitMaterials: the renderer's materials would be gathered again here.
	public int materialReinits;

	public void On(Color color)
	{
		highlighted = true;
		highlightColor = color;
	}

	public void Off()
	{
		highlighted = false;
	}

	public void ConstantOn(Color color)
	{
		constant = true;
		constantColor = color;
	}

	public void ConstantOff()
	{
		constant = false;
	}

	// Turns every highlight off and removes the component.
	public void Die()
	{
		highlighted = false;
		constant = false;
		Destroy(this);
	}

	public void ReinitMaterials()
	{
		materialReinits++;
	}
}
