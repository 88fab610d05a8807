/*
 * Moves a character through a list of waypoints, taking each leg's duration from waypoint_time at
 * the same index. startWife starts the first leg, and nextWaypoint chains the rest through tween
 * callbacks. At waypoint 3 the walk stops for a key-dropping animation, and that animation's frame
 * events start it again. play_counter counts calls to startWife, so the first run behaves
 * differently at that stop.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WifeTrigger : MonoBehaviour {

    public List<GameObject> waypoints = new List<GameObject>();
    public List<float> waypoint_time = new List<float>();

    public tk2dSpriteAnimator wife;
    int current_waypoint = 0;
    bool wife_started = false;
    bool keyThrown = false;
    Vector3 start_position;

    public GameObject mid_object;

    public int play_counter = 0;

	// Use this for initialization
	void Start () {

        // Without a mid_object, this object itself is registered with the level's interact list,
        // with the value 120.
        if (mid_object == null) mid_object = gameObject;

        // The assignment replaces any handler already set on the animator.
        wife.AnimationEventTriggered = HandleAnimationEvent;

        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(mid_object, 120), gameObject);

        gameObject.AddComponent<HighlightInterface>();
        gameObject.AddComponent<HighlightableObject>();

        start_position = wife.transform.position;

        GetComponent<tk2dSprite>().color = LevelManager.spriteColor(GetComponent<tk2dSprite>(), true);
        GetComponent<HighlightInterface>().canHighlight = false;


    }


    /// <summary>
    /// Handles the frame events of the dropKey animation. "throwKey" plays the sound and sets
    /// keyThrown. "throwDone" fades the sound out, plays RunUp and calls nextWaypoint, which now
    /// passes waypoint 3 because keyThrown is true.
    /// </summary>
    public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {

        var frame = clip.GetFrame(frameNo);

        if (frame.eventInfo == "throwDone") {
            LevelManager.instance.fadeOutAllOfSound("throwkey", 1f, true);
            wife.Play("RunUp");
            nextWaypoint();
        }
        else if (frame.eventInfo == "throwKey") {
            LevelManager.instance.playSound("throwkey");
            throwKey();
        }
    }

    public void throwKey() {
        keyThrown = true;
    }

    public void startWife() {
        play_counter++;
        wife_started = true;
        // waypoint_time needs at least as many entries as waypoints.
        if (wife != null && current_waypoint < waypoints.Count) {

            DOTween.To(() => wife.Sprite.color, x => wife.Sprite.color = x, new Color(wife.Sprite.color.r, wife.Sprite.color.g, wife.Sprite.color.b, 0.8f), 0.5f).SetEase(Ease.Linear);
            // The character fades to alpha 0.8 over 0.5 s, then to 0 after a 1.5 s delay.
            DOTween.To(() => wife.Sprite.color, x => wife.Sprite.color = x, new Color(wife.Sprite.color.r, wife.Sprite.color.g, wife.Sprite.color.b, 0.0f), 0.5f).SetEase(Ease.Linear).SetDelay(1.5f);
            wife.transform.DOMove(waypoints[current_waypoint].transform.position, waypoint_time[current_waypoint], false).OnComplete(nextWaypoint).SetEase(Ease.Linear);
        }
    }

    public void nextWaypoint() {

        // On the first run the counter is 1. Here it rises to 2, and dropKey is started and
        // stopped at once, so the walk halts at waypoint 3 without advancing.
        if (play_counter == 1 && current_waypoint == 3) {
            play_counter++;
            wife.Play("dropKey");
            wife.Stop();
            return;
        }
        else if (current_waypoint == 3 && !keyThrown) {
            LevelManager.instance.playSound("woman2");
            wife.Play("dropKey");
            return;
        }
        else if(current_waypoint == 2) {
            // A scale of 1 on x undoes the mirroring applied at waypoint 1.
            wife.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if(current_waypoint == 1) {
            DOTween.To(() => wife.Sprite.color, x => wife.Sprite.color = x, new Color(wife.Sprite.color.r, wife.Sprite.color.g, wife.Sprite.color.b, 0.8f), 0.5f).SetEase(Ease.Linear);
            // A negative x scale flips the sprite to face the other way.
            wife.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        current_waypoint++;

        // After the last waypoint no further move is started.
        if (current_waypoint >= waypoints.Count) return;
            wife.transform.DOMove(waypoints[current_waypoint].transform.position, waypoint_time[current_waypoint], false).OnComplete(nextWaypoint).SetEase(Ease.Linear);

        // With 5 waypoints, reaching index 4 starts the last leg. The character then fades out
        // over 2 s after a 2 s delay and calls resetWife.
        if(current_waypoint == waypoints.Count -1) {
            DOTween.To(() => wife.Sprite.color, x => wife.Sprite.color = x, new Color(wife.Sprite.color.r, wife.Sprite.color.g, wife.Sprite.color.b, 0f), 2f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(resetWife) ;
        }
    }

    public void resetWife() {
    }

	void Update () {
	

	}
}
