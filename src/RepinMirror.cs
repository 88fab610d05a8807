/*
 * Moves a tk2d animator through waypoints one at a time with DOTween, each leg a linear tween
 * lasting 0.35 × RESOLUTION_FIX after the waypoint's delay. startWaypoint plays the moving clip
 * when the tween begins. completeWaypoint plays the end clip or hides the sprite, then calls
 * stepWaypoint to chain the next leg.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class RepinMirror : MonoBehaviour {
    public tk2dSpriteAnimator repin;
    public List<RepinMirrorWaypoint> waypoints = new List<RepinMirrorWaypoint>();
    /// <summary>
    /// Starts at -1 so that the first stepWaypoint call lands on index 0.
    /// </summary>
    int current_waypoint = -1;

    void Start() {

    }


    void Update() {

    }

    public void stepWaypoint() {
        current_waypoint++;
        if(current_waypoint >= waypoints.Count) return;

        repin.transform
            .DOMove(waypoints[current_waypoint].transform.position, 0.35f*TileData.RESOLUTION_FIX)
            .SetEase(Ease.Linear)
            .OnComplete(completeWaypoint)
            .OnStart(startWaypoint)
            .SetDelay(waypoints[current_waypoint].delay);

        if(waypoints[current_waypoint].start_animation != string.Empty) {
            repin.Play(waypoints[current_waypoint].start_animation);
        }

        repin.transform.localScale = waypoints[current_waypoint].scale;
    }

    public void startWaypoint() {
        repin.Play(waypoints[current_waypoint].animation);
    }

    public void completeWaypoint() {
        if(waypoints[current_waypoint].end_animation != string.Empty) {
            repin.Play(waypoints[current_waypoint].end_animation);
        } else {
            repin.Sprite.color = new Color(1f, 1f, 1f, 0f);
        }

        // After the last waypoint, Repin's reference to this mirror is cleared.
        if(current_waypoint >= waypoints.Count - 1) {
            Repin.inst.repin_mirror = null;
        }

        stepWaypoint();
    }
}
