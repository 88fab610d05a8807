/*
 * Moves the object through a list of waypoint objects one leg at a time, each finished tween
 * calling animate again. Its one-time base sound and optional delayed sound play on the first
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class Box : MonoBehaviour {

    public List<GameObject> animation_waypoints = new List<GameObject>();
    public List<float> animation_waypoint_speed = new List<float>();
    public List<Ease> animation_waypoint_Ease = new List<Ease>();
    /// <summary>
    /// Index of the current leg; -1 before the first animate call.
    /// </summary>
    private int current_animation = -1;
    
    public bool repinWait;
    
    public string sound = string.Empty;
    private string tmp_sound = string.Empty;
    public float delay;
    public float sound_delay;
    
    public string base_sound = "box_push";
    
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    public void playSound() {
        if (base_sound != string.Empty) {
           LevelManager.instance.playSound(base_sound); 
        }
        base_sound = string.Empty;
        if (sound != string.Empty) {
            tmp_sound = sound;
            // A zero relative move on the first waypoint acts as a sound_delay timer; this needs
            // at least one waypoint.
            animation_waypoints[0].transform.DOMove(new Vector3(0f,0f,0f),sound_delay).SetRelative().OnComplete(()=>{LevelManager.instance.playSound(tmp_sound);});
            sound = string.Empty;
        }
    }
    public void animate() {
        if (base_sound != string.Empty) {
            LevelManager.instance.playSound(base_sound); 
        }
        base_sound = string.Empty;
        if (sound != string.Empty) {
            tmp_sound = sound;
            animation_waypoints[0].transform.DOMove(new Vector3(0f,0f,0f),sound_delay).SetRelative().OnComplete(()=>{LevelManager.instance.playSound(tmp_sound);});
            sound = string.Empty;
        }
        current_animation++;
        // Past the last waypoint, any delayed sound is faded out and the chain ends.
        if (current_animation >= animation_waypoints.Count) {
            if (tmp_sound != string.Empty) {
                LevelManager.instance.fadeOutAllOfSound(tmp_sound);
            }
            return;
        }
        // Each leg's speed entry serves as its duration; a leg without an ease entry uses Linear.
        base.transform.DOMove(animation_waypoints[current_animation].transform.position, animation_waypoint_speed[current_animation]).SetDelay(delay).SetEase(current_animation < animation_waypoint_Ease.Count ? animation_waypoint_Ease[current_animation] : Ease.Linear).OnComplete(animate);
    }
}
