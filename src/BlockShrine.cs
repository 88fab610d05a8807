/*
 * Runs a shrine sequence that upgrades the cursor and gives the player an ability. Start resolves
 * the tiles, disables the optional block tile and starts an endless rotation of the space sprites.
 * activate makes Repin pray, then reaches startTransform directly with an eye tracker, or without
 * one after flying the locked cursor to cursor_to_point. startTransform fades the effect sprites,
 * and its shrine tween's completion calls finished, which restores the block tile, clears Repin's
 * target tile and reattaches the cursor to the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BlockShrine : MonoBehaviour
{
	[HideInInspector]
	private Cursor m_cursor;

	[HideInInspector]
	public bool atShrine = false;
	
	[HideInInspector]
	public List<tk2dSprite> shrine_effects = new List<tk2dSprite>();

	[HideInInspector]
	public List<tk2dSprite> circle_effects = new List<tk2dSprite>();

	public GameObject cursor_to_point;
	
	public tk2dSprite highlight;
	
	public string tile_name = string.Empty;
	
	/// <summary>
	/// Optional; when empty no block tile is looked up. A tile that is found stays DISABLED from
	/// Start until finished runs.
	/// </summary>
	public string block_tile_name = string.Empty;
	
	[HideInInspector]
	private Block m_block;
	
	[HideInInspector]
	private Tile shrine_tile = null;
	
	[HideInInspector]
	private Tile block_tile = null;
	
	[HideInInspector]
	private int shrineEffectCounter = 0;
	
	[HideInInspector]
	private int circleEffectCounter = 0;

	public List<tk2dSprite> space = new List<tk2dSprite>();

	[HideInInspector]
	private float current_rotation = 0.0f;

	public tk2dSpriteAnimator tri_anim = null;

	public tk2dSprite tri_glow = null;

	public string ability = "block";
	
	void Start () 
	{
		shrine_tile = LevelManager.instance.getCurrentLevel().tileFromName(tile_name, string.Empty);
		if(block_tile_name != string.Empty)
		{
			block_tile = LevelManager.instance.getCurrentLevel().tileFromName(block_tile_name, string.Empty);
			if(block_tile != null)
			{
				block_tile.DISABLED = true;
			}
		}
		if(tri_anim != null)
		{
			tri_anim.Sprite.color = LevelManager.spriteColor(tri_anim.Sprite);
		}
		// Needs an object tagged cursor with a Cursor component; every later method uses m_cursor.
		m_cursor = GameObject.FindGameObjectWithTag("cursor").GetComponent<Cursor>();
		rotateSpace();
	}

	public void rotateSpace(){
		// Each sprite turns a further 180 degrees over 50 seconds, and only the last sprite's
		// tween calls rotateSpace again on completion, so the targets run 180, 360, 540 and so on.
		// With an empty list no tween starts, and the loop stops after one call.
		for(int i = 0; i < space.Count; i++){
			tk2dSprite sprt = space[i];
			if(i == (space.Count - 1))
				sprt.gameObject.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, current_rotation+180.0f), 50.0f).SetEase(Ease.Linear).OnComplete(rotateSpace);
			else 
				sprt.gameObject.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, current_rotation+180.0f), 50.0f).SetEase(Ease.Linear);
		}
		current_rotation += 180.0f;
	}
	
	public void setBlock()
	{
		m_block = LevelManager.instance.closestBlock(this.gameObject.transform.position);
	}
	
	public void finished()
	{
		// Undoes the disabling done in Start, so the block tile works again once the sequence
		// ends.
		if(block_tile != null)
		{
			block_tile.DISABLED = false;
		}
		if(tri_anim != null)
		{
			DOTween.To(()=> (Color)tri_anim.Sprite.color, x=> tri_anim.Sprite.color = x, LevelManager.spriteColor(tri_anim.Sprite), 1.0f).SetEase(Ease.Linear);
		}

		LevelManager.instance.fadeOutOSFoverlay(true, 1.0f);
		LevelManager.instance.fadeOutAllOfSound ("lastportal", 1.0f, true);
		Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinTurn");
		Tile repinTile = LevelManager.instance.getCurrentLevel().getRepinTile();
		// Repin's current tile stops being a target and leaves the level's target list.
		repinTile.tile_data.target = false;
		LevelManager.instance.getCurrentLevel().m_target_tiles.Remove(repinTile);
		// Puts the cursor, which activate or startTransform detached, back under the camera.
		m_cursor.gameObject.transform.parent = LevelManager.instance.camera().transform;
		LevelManager.instance.ability_manager.setAbility(ability);
	}

	public void startTransform(){

		if (LevelManager.instance.hasEyetracker) { 
			// With an eye tracker the cursor jumps straight to cursor_to_point, keeps its own z
			// and upgrades there.
			m_cursor.gameObject.transform.position = new Vector3(cursor_to_point.transform.position.x, cursor_to_point.transform.position.y, m_cursor.gameObject.transform.position.z);
			m_cursor.isLocked = true;
			LevelManager.instance.cursor_is_locked = true;
			m_cursor.upgrade ();
			m_cursor.gameObject.transform.parent = null;
		} else {
			m_cursor.instantUpgrade(false);
		}


		if(tri_glow != null)
		{
			DOTween.To(()=> (Color)tri_glow.color, x=> tri_glow.color = x, LevelManager.spriteColor(tri_glow), 1.0f).SetEase(Ease.Linear);
		}
		
		
		//Clear Fog and Allow for Movement
		if(LevelManager.instance.m_dark_level == false) {
			LevelManager.instance.fadeInOSFoverlay(true, false, 1.0f);
			
		}
		
		//Play Sound
		LevelManager.instance.playSound ("lastportal");
		
		//Fade In title white
		tk2dSprite shrineEffect = shrine_effects[shrine_effects.Count - 1];
		// Needs at least one shrine effect. The last one fades to the false variant of its color
		// over two seconds, then after a four-second delay fades back to its default color over
		// one second. That tween's completion calls finished, about five seconds from here.
		DOTween.To(()=> shrineEffect.color, x=> shrineEffect.color = x, LevelManager.spriteColor(shrineEffect,false), 2.0f).SetEase(Ease.Linear);
		shrineEffect = shrine_effects[shrine_effects.Count - 1];
		DOTween.To(()=> shrineEffect.color, x=> shrineEffect.color = x, LevelManager.spriteColor(shrineEffect), 1.0f).SetEase(Ease.Linear).SetDelay(4.0f).OnComplete(finished);
		
		//Fade In ring white
		if(circle_effects.Count > 0)
		{
			// The ring uses the same timing on the last circle effect but triggers nothing on
			// completion.
			tk2dSprite circleEffect = circle_effects[circle_effects.Count - 1];
			DOTween.To(()=> circleEffect.color, x=> circleEffect.color = x, LevelManager.spriteColor(circleEffect,false), 2.0f).SetEase(Ease.Linear);
			circleEffect = circle_effects[circle_effects.Count - 1];
			DOTween.To(()=> circleEffect.color, x=> circleEffect.color = x, LevelManager.spriteColor(circleEffect), 1.0f).SetEase(Ease.Linear).SetDelay(4.0f);
		}
	}
	
	public void activate()
	{
		// Negating the x scale flips Repin to face the other way before the praying loop.
		Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.transform.localScale = new Vector3 (-Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.transform.localScale.x, 1.0f, 1.0f);
		Repin.inst.repin_walk.m_repin_animation.setRepinAnimation ("RepinPrayLoop");

		// New idol glows
		if(tri_anim != null)
		{
			tri_anim.Play();

			DOTween.To(()=> (Color)tri_anim.Sprite.color, x=> tri_anim.Sprite.color = x, LevelManager.spriteColor(tri_anim.Sprite, false), 1.0f).SetEase(Ease.Linear);
			// tri_glow is optional; its glow only fades in when it is assigned.
			if(tri_glow != null)
				DOTween.To(()=> (Color)tri_glow.color, x=> tri_glow.color = x, LevelManager.spriteColor(tri_glow, false), 1.0f).SetEase(Ease.Linear);
		}

		
		if(LevelManager.instance.hasEyetracker == false)
		{
			LevelManager.instance.cursor_is_locked = true;
			m_cursor.isLocked = true;
			m_cursor.gameObject.transform.parent = null;
			if(Repin.inst.hasBlock != null) 
			{
				LevelManager.instance.cancelBlock();
			}
			// toPosition returns the cursor's travel time and calls upgrade on arrival.
			float time = m_cursor.toPosition(cursor_to_point.transform.position, m_cursor.upgrade) ;
			// This tween also moves cursor_to_point away; its completion fires startTransform 0.1
			// seconds after the cursor's travel time ends.
			cursor_to_point.transform.DOMove(new Vector3(12.0f, 123.0f, 123.0f), time+0.1f).OnComplete(startTransform);
			LevelManager.instance.playSound ("block_upgrade2");
			LevelManager.instance.camera ().followObject (Repin.inst.repin_walk.gameObject, true, time);
		}
		else{
			startTransform();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
