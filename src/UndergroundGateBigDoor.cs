/*
 * Drives a two-stage scripted door opening with DOTween. The first stage shakes the camera and
 * slides both door leaves sideways. The second pushes the leaves further apart while the player
 * character knocks, then sends the character walking through. Each stage starts the shared rumble
 * sound and camera shake and stops them from a later tween callback.
 */
using UnityEngine;
using DG.Tweening;

public class UndergroundGateBigDoor : MonoBehaviour {
	
	public tk2dSprite inside;
	public tk2dSprite left_wall;
	public tk2dSprite right_wall;
	public tk2dSprite right_door;
	public tk2dSprite left_door;
	public tk2dSprite left_door_fg;
	
	public tk2dSprite shadow_center;
	public tk2dSprite shadow_right_wall;
	public tk2dSprite shadow_left_wall;
	public tk2dSprite shadow_big_door;
	public tk2dSprite left_platorm;

	public tk2dSprite top_bush;

	void Start(){

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void firstStage() {
		
		LevelManager.instance.playSound("waterhouse_rumble",null);
		LevelManager.instance.camera().rumble = true;
		gameObject.GetComponent<SerialLamp>().alphaOverride = true;

		// A zero relative move changes nothing and acts as a 1.5 s timer; its completion hides
		// this object's own sprite by zeroing its alpha and queues the rest of the stage.
		transform.DOMove(new Vector3(0f,0f,0f),1.5f).SetRelative(true).OnComplete(delegate() { 
			gameObject.GetComponent<tk2dSprite>().color = new Color(gameObject.GetComponent<tk2dSprite>().color.r,gameObject.GetComponent<tk2dSprite>().color.g,gameObject.GetComponent<tk2dSprite>().color.b,0f);
			// Both leaves slide 0.57 left together, linearly, from 1 s after the timer ends,
			// finishing about 4.5 s after firstStage was called; only the right leaf's completion
			// nudges its z by 0.003 and stops the rumble and sound.
			right_door.transform.DOMove(new Vector3(-0.57f,0f,0f),2f).SetRelative(true).SetEase(Ease.Linear).SetDelay(1f).OnComplete(delegate() { 
				right_door.transform.position = new Vector3(right_door.transform.position.x,right_door.transform.position.y,right_door.transform.position.z+0.003f);
				LevelManager.instance.camera().rumble = false;
				LevelManager.instance.fadeOutAllOfSound("waterhouse_rumble",0.2f,true);
			});
			left_door.transform.DOMove(new Vector3(-0.57f,0f,0f),2f).SetRelative(true).SetEase(Ease.Linear).SetDelay(1f);
			// The wall shadows start fading 2 s after the timer and take 1 s, so they run from 3.5
			// s to 4.5 s and end together with the door slide.
			DOTween.To(()=> shadow_right_wall.color ,x=> shadow_right_wall.color = x , LevelManager.spriteColor(shadow_right_wall,false) ,1f).SetDelay(2f).SetEase(Ease.Linear);
			DOTween.To(()=> shadow_left_wall.color ,x=> shadow_left_wall.color = x , LevelManager.spriteColor(shadow_left_wall,false) ,1f).SetDelay(2f).SetEase(Ease.Linear);
		});

	}
	
	public void secondStage() {
	
		// Both leaves wait 3 s, then move for 4 s: the right one by (1.6, 0.8) and the left by
		// (-0.6, -0.3); the rumble restarts only when the right leaf's move begins.
		right_door.transform.DOMove(new Vector3(1.6f,0.8f,0f),4f).SetRelative(true).SetEase(Ease.Linear).SetDelay(3f).OnStart(delegate() { 
			LevelManager.instance.playSound("waterhouse_rumble",null);
			LevelManager.instance.camera().rumble = true;
		});
		left_door.transform.DOMove(new Vector3(-0.6f,-0.3f,0f),4f).SetRelative(true).SetEase(Ease.Linear).SetDelay(3f).OnComplete(delegate() { 
			// The character is released only when walkTo accepts the level's goal tile: the left
			// wall is unparented, the path's z override is set 0.001 past the wall's z and copied
			// onto the character at once, traversal starts, and the rumble and sound stop.
			if(LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile)) {
				left_wall.transform.parent = null;
				Repin.inst.repin_walk.m_repin_path.z_override = left_wall.transform.position.z+0.001f;
				Repin.inst.repin_walk.transform.position = new Vector3(Repin.inst.repin_walk.transform.position.x,Repin.inst.repin_walk.transform.position.y,Repin.inst.repin_walk.m_repin_path.z_override);
				Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
				Repin.inst.repin_walk.dontUpdate = false;
				LevelManager.instance.camera().rumble = false;
				LevelManager.instance.fadeOutAllOfSound("waterhouse_rumble",0.2f,true);
			}
		});
		
		// These run immediately, well before the 3 s delay ends, so the character stands idle
		// knocking, with its own updates suspended, until the left leaf finishes.
		Repin.inst.repin_walk.m_repin_path.resetTraverseData();
		Repin.inst.repin_walk.m_repin_path.setIdle();
		Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("Knock",false);
		Repin.inst.repin_walk.dontUpdate = true;
	}
}
