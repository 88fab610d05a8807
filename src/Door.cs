/*
 * Drives either a door or a trigger sprite, chosen by the door and trigger flags. Start fetches
 * the matching sprite component and makes its glows fully transparent. activate plays the door
 * sound and starts the end portal's SwitchStart clip. HandleAnimationEvent, hooked to the door
 * animator and the end portal, moves the portal into SwitchLoop when the switchStart event frame
 * fires.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Door : MonoBehaviour {

	public bool door;
	public bool trigger;

	[HideInInspector]
	public tk2dSprite switch_sprite;

	public tk2dSprite switch_glow;
	public tk2dSprite circle_glow;
	public tk2dSprite scatter_glow;
	public tk2dSprite door_glow;

	[HideInInspector]
	public tk2dSpriteAnimator door_sprite;
	public tk2dSpriteAnimator end_portal;



	public string name = string.Empty;
	public string index = string.Empty;



	public List<tk2dSprite> fade_out_on_open = new List<tk2dSprite>();

	// Use this for initialization
	void Start () {
		
		// door takes precedence when both flags are set; with neither set, only the end portal
		// hook below runs.
		if ( door ) {

			door_sprite = GetComponent<tk2dSpriteAnimator>();

			// Assigning rather than adding replaces any handler already set on this animator.
			GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = HandleAnimationEvent;

			door_glow.color = new Color( door_glow.color.r , door_glow.color.g , door_glow.color.b , 0f);

		} else if ( trigger ) {

			switch_sprite = GetComponent<tk2dSprite>();

			switch_sprite.color = new Color( switch_sprite.color.r , switch_sprite.color.g , switch_sprite.color.b , 0f);
			circle_glow.color = new Color( circle_glow.color.r , circle_glow.color.g , circle_glow.color.b , 0f);

			if ( scatter_glow != null ) {
				scatter_glow.color = new Color( scatter_glow.color.r , scatter_glow.color.g , scatter_glow.color.b , 0f);
			}

		}

		// Hooked independently of the flags, so a trigger with a portal still gets the switchStart
		// event.
		if ( end_portal != null ) {

			end_portal.AnimationEventTriggered = HandleAnimationEvent;

		}

	}

	public void killSound() {
		// Fades out every playing sound named door over two seconds.
		LevelManager.instance.fadeOutAllOfSound( "door" , 2f , true );
	}
	
	public void activate() {
		LevelManager.instance.playSound( "door" , null , 0f );

		if ( scatter_glow != null ) {

		}

		if ( end_portal != null ) {

			end_portal.Play("SwitchStart");

		}

	}


			
	public void fadeDoorGlowIn() {

	}
	
	public void fadeDoorGlowOut() {
		
	}

	public void fadeDoorInOut() {
	}

	public void fadeSwitchIn() {
	}

	public void fadeSwitchOut() {
	}
	

	public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		
		// Event names come from the frame event info on the tk2d clips; frames with any other name
		// are ignored.
		if (frame.eventInfo == "gateOpen") {


			foreach( tk2dSprite sprt in fade_out_on_open ) {
			}
			

		} else if ( frame.eventInfo == "switchStart") {

			end_portal.Play("SwitchLoop");

		}
		
	}

	public void killDoorGlow() {
		
	}


	// Update is called once per frame
	void Update () {

	}
}
