// Stand-in for Amplify Color's AmplifyColorBase and AmplifyColorEffect (colour grading; renderer part,
// not rebuilt): a camera component that keeps its lookup textures and blend amount and draws nothing.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
	// The grading lookup texture, and the one blended towards by BlendAmount (0 = LutTexture only).
	public Texture LutTexture;
	public Texture LutBlendTexture;
	public float BlendAmount;
}

public class AmplifyColorEffect : AmplifyColorBase
{
}
