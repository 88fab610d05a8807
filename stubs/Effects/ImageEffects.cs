// Stand-in for the Standard Assets image effects TiltShiftHdr, Vignetting and Fisheye (Unity 4 names,
// global namespace; renderer parts, not rebuilt): camera components that keep the fields the code
// writes and reads back, and draw nothing.
using UnityEngine;

public class TiltShiftHdr : MonoBehaviour
{
	// Width of the sharp band; larger blurs more of the screen.
	public float blurArea = 1f;
}

public class Vignetting : MonoBehaviour
{
	// Darkening of the screen corners.
	public float intensity = 0.375f;
}

public class Fisheye : MonoBehaviour
{
	public float strengthX = 0.05f;
	public float strengthY = 0.05f;
}
