/*
 * Makes the attached camera render a depth texture, and keeps any depth mode that is already set.
 */
using UnityEngine;

// At least for annoying forward mode
[RequireComponent (typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour {
    void Start () {
        Set ();
    }

    void Set () {
       if(GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
          GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
     }
}
