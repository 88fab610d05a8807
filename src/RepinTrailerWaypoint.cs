/*
 * Holds settings for one trailer waypoint as public fields with defaults; its own Start and Update
 * are empty, so nothing in this class reads or changes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepinTrailerWaypoint : MonoBehaviour
{
	public List<tk2dSprite> fade_in_out_after = new List<tk2dSprite>();
	public List<tk2dSprite> change_background = new List<tk2dSprite>();
	public string animation = string.Empty;
	public string pause_animation;
	public float background_fade_timer = 2f;
	public float duration;
	public float fade_in_out_after_time;
	public float background_delay;
	public float wait_timer;
	public bool freeze;
	public bool pause;
	public int direction = 1;
	public string onCompleteCallback = string.Empty;
	/// <summary>
	/// Defaults to fully transparent black, since all four components, alpha included, are zero.
	/// </summary>
	public Color overlay_color = new Color(0, 0, 0 ,0);
	public float overlay_timer = 2;
	public bool linear_trans = true;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
