/*
 * Runs a door made of two halves plus switches. Each frame it highlights the hovered locked switch
 * and the halves that switch serves. While the left half is active, it also highlights every
 * locked part when the cursor is within one unit of the door center. It remembers what it lit so
 * it can clear all highlights once the cursor leaves. unlock opens or unlocks halves by side.
 * After both halves fire doorOpen, it calls removeDoors on the interface that LevelManager
 * returned.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DoorSwitch : MonoBehaviour {

	public GameObject center;
	public List<Switch> switches = new List<Switch>();

	public DoorSwitchHalf m_left_side;
	public DoorSwitchHalf m_right_side;

	public string door_id = string.Empty;

	public DoorSwitchInterface door_switch_interface;

	/// <summary>
	/// Counts doorOpen events from both halves combined.
	/// </summary>
	int open_counter = 0;

	// Use this for initialization
	void Start () {

		door_switch_interface = LevelManager.instance.connectDoorToDoorSwitch( this );

		m_left_side.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = HandleAnimationEvent;
		m_right_side.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = HandleAnimationEvent;

	}

	Switch hooverSwitch;
	GameObject hooverDoor;

	public bool isCursorHoovering() {

		float dist = 0;
		// Distance ignores z; a cursor at (3,4) with the center at (3,4.5) is 0.5 away, which
		// counts as hovering.
		dist = Vector2.Distance( new Vector2 ( LevelManager.instance.m_cursor.transform.position.x , LevelManager.instance.m_cursor.transform.position.y ) ,  new Vector2 ( center.transform.position.x , center.transform.position.y ) );

		if ( dist < 1f) {

			return true;
		}

		return false;

	}
	
	// Update is called once per frame
	void Update () {
	
		// Clearing runs before the checks below, so when the cursor moves from one target to
		// another, the old highlights go off and the new target lights up in the same frame.
		if ( hooverDoor != null ) {

			if ( !isCursorHoovering() ) {

				foreach( Switch s in switches ) {

					s.highlight(false);

				}

				m_left_side.highlight(false);
				m_right_side.highlight(false);

				hooverDoor = null;

			}
		}


		if ( hooverSwitch != null ) {

				if ( !hooverSwitch.isCursorHoovering() ) {
					
					foreach( Switch s in switches ) {
						
						s.highlight(false);
						
					}

					m_left_side.highlight(false);
					m_right_side.highlight(false);

					hooverSwitch = null;
					
				}

		}


		foreach( Switch s in switches ) {
			
			if ( s.isCursorHoovering() && !s.unlocked ) {

				s.highlight(true);

				// Center switches light both halves; Left and Right switches light only their own
				// half.
				if ( s.side_id == "Center" || s.side_id == "Left" ) {
					m_left_side.highlight(true);
				}
				if ( s.side_id == "Center" || s.side_id == "Right" ) {
					m_right_side.highlight(true);
				}

				hooverSwitch = s;
				// Only the first hovered locked switch in list order is highlighted and
				// remembered.
				break;

			}
			
		}

		// The whole-door hover below is skipped while the left half is inactive; the switch checks
		// above still run.
		if ( !m_left_side.isActive ) {
			return;
		}

		if ( isCursorHoovering() ) {
			
			foreach( Switch s in switches ) {
				
				if ( !s.unlocked ) {
					s.highlight(true);
				}
				
			}

			if ( !m_left_side.unlocked ) {
				
				m_left_side.highlight(true);

			}

			if ( !m_right_side.unlocked ) {
				
				m_right_side.highlight(true);
				
				
			}

			hooverDoor = center;

		}
	}

	public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		
		if (frame.eventInfo == "doorOpen") {

			open_counter++;

			// Because of the exact match, only the second doorOpen triggers removal; later events
			// do nothing, since the counter is never reset.
			if ( open_counter == 2 ) {

				door_switch_interface.removeDoors();

				return;

			}
					
		}
	}

	/// <summary>
	/// Tweens each half's color toward LevelManager.spriteColor over one second while their locks
	/// are removed at once.
	/// </summary>
	public void removeDoors() {
		
		tk2dBaseSprite door_sprite = m_left_side.GetComponent<tk2dSpriteAnimator>().Sprite;
		DOTween.To(()=> door_sprite.color, x=> door_sprite.color = x, LevelManager.spriteColor(door_sprite , true ) , 1f ).SetEase(Ease.Linear);
		
		tk2dBaseSprite door_sprite_right = m_right_side.GetComponent<tk2dSpriteAnimator>().Sprite;
		DOTween.To(()=> door_sprite_right.color, x=> door_sprite_right.color = x, LevelManager.spriteColor(door_sprite_right , true ) , 1f ).SetEase(Ease.Linear);
		
		m_left_side.removeLock();
		m_right_side.removeLock();

	}

	public void unlock( string a_side) {

		// Center opens both halves directly, while Left or Right only unlocks its own side.
		if ( a_side == "Center" ) {
			m_left_side.open();
			m_right_side.open();
			
		}

		if ( a_side == "Left") {


			m_left_side.unlock();

		} else if ( a_side == "Right") {

			m_right_side.unlock();

		}

	}

	public void open( ) {

	}



}
