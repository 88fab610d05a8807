/*
 * Settings for one stop that RepinMirror reads: tween delay, three clips and scale.
 */
using UnityEngine;

public class RepinMirrorWaypoint : MonoBehaviour {
    public float delay;
    public string animation = string.Empty;
    public string start_animation = string.Empty;
    public string end_animation = string.Empty;
    public Vector2 scale;


}
