/*
 * Stages a mirror scene with a dark double of the player character. move_dark_repin brings the
 * double into view at its first point. animate then chains DOTween steps, each starting from the
 * previous tween's completion callback: the wolf head emerges, the character falls to another
 * tile, and the double runs off. The player character's animation lock is set at the start of
 * animate and cleared in two later callbacks.
 */
using UnityEngine;
using DG.Tweening;

public class UndergroundPavilionMirror : MonoBehaviour {

	public tk2dSpriteAnimator dark_repin;
	public tk2dSpriteAnimator wolf_head;
	public tk2dSprite dark_mirror;
	public tk2dSprite dark_mirror_fg;
	public tk2dSprite fall_fg;
	
	public GameObject wolf_to;
	public GameObject dark_repin_to;
	public GameObject dark_repin_to_first;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Looked up by name through tileFromName when the wolf head finishes fading in.
	/// </summary>
	public string fall_to_tile = "";
	public void move_dark_repin(){
	
		dark_mirror_fg.color = new Color(1f,1f,1f,1f);
		dark_repin.Sprite.color = new Color(1f,1f,1f,1f);
		dark_repin.transform.DOMove(dark_repin_to_first.transform.position,0.3f).SetEase(Ease.Linear).OnComplete(delegate() { 
			dark_repin.Play("RepinIdle");
		});
	
	}
	
	public void animate(){
		
		// Negating the x scale mirrors the character horizontally, while y and z are forced to 1.
		Repin.inst.repin_walk.transform.localScale = new Vector3(-Repin.inst.repin_walk.transform.localScale.x,1f,1f);
		Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack",false);
		Repin.inst.repin_walk.m_repin_animation.lockSetAnimation = true;
		DOTween.To(()=> dark_repin.Sprite.color ,x=> dark_repin.Sprite.color = x , LevelManager.spriteColor(dark_repin.Sprite,false) ,0.1f).SetEase(Ease.Linear).OnComplete(delegate() { 
			
			// This branch and the 6 s timer below both start once the 0.1 s fade ends, so the
			// double turns black at about 3.1 s, long before the wolf appears.
			DOTween.To(()=> dark_repin.Sprite.color ,x=> dark_repin.Sprite.color = x , new Color(0f,0f,0f,1f) ,1f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(delegate() { 
				Repin.inst.repin_walk.m_repin_animation.lockSetAnimation = false;
				Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandDen",false);
			});
			
			// A zero relative move that only waits 6 s; the mirror fade then ends at about 7.1 s.
			transform.DOMove(new Vector3(0f,0f,0f),6f).SetRelative(true).OnComplete(delegate() {

				DOTween.To(()=> dark_mirror.color ,x=> dark_mirror.color = x , LevelManager.spriteColor(dark_mirror,false) ,1f).SetEase(Ease.Linear).OnComplete(delegate() { 
					wolf_head.transform.DOMove(wolf_to.transform.position,0.6f).SetEase(Ease.OutSine);
					wolf_head.Play();
					LevelManager.instance.playSound("wolf",null);
					// The clip's frame rate is cut to 60% after Play, so a 10 fps clip runs at 6
					// fps.
					wolf_head.ClipFps = wolf_head.ClipFps*0.6f;
					
					DOTween.To(()=> wolf_head.Sprite.color ,x=> wolf_head.Sprite.color = x , LevelManager.spriteColor(wolf_head.Sprite,false) ,1f).SetEase(Ease.Linear).OnComplete(delegate() { 
						// Reached about 8.1 s in, when the wolf's 1 s fade ends; fall_fg is shown
						// fully, then faded at once, and the character is unlocked and unpaused
						// before fallToTile so the fall can animate.
						Repin.inst.repin_walk.dontUpdate = false;
						fall_fg.color = new Color(1f,1f,1f,1f);
						DOTween.To(()=> fall_fg.color ,x=> fall_fg.color = x , LevelManager.spriteColor(fall_fg,false) ,0.1f).SetEase(Ease.Linear);
						Repin.inst.repin_walk.m_repin_animation.lockSetAnimation = false;
						Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
						Repin.inst.repin_walk.m_repin_path.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(fall_to_tile),Repin.inst.onTile,"left");
						DOTween.To(()=> wolf_head.Sprite.color ,x=> wolf_head.Sprite.color = x , LevelManager.spriteColor(wolf_head.Sprite,true) ,1f).SetEase(Ease.Linear).SetDelay(1f).OnComplete(delegate() { 
							DOTween.To(()=> dark_mirror.color ,x=> dark_mirror.color = x , LevelManager.spriteColor(dark_mirror,true) ,1f).SetEase(Ease.Linear).OnComplete(delegate() { 
								// After a 2 s wait the double moves for 0.5 s, so RunDown plays at
								// 0.5 s, while the flip and DarkCharacterDisappears come later,
								// from the fade's OnStart at 1.7 s.
								dark_repin.transform.DOMove(dark_repin_to.transform.position,0.5f).SetDelay(2f).SetEase(Ease.Linear).OnStart(delegate() { 
									dark_repin.Play("RepinDiscoverPathDownShort");
									DOTween.To(()=> dark_repin.Sprite.color ,x=> dark_repin.Sprite.color = x , LevelManager.spriteColor(dark_repin.Sprite,false) ,1f).SetDelay(1.7f).SetEase(Ease.Linear).OnStart(delegate() { 
										dark_repin.transform.localScale = new Vector3(-dark_repin.transform.localScale.x,1f,1f);
										dark_repin.Play("DarkCharacterDisappears");
									});
									LevelManager.instance.activateFade("towerEnd",0f);
								}).OnComplete(delegate() { 
									dark_repin.Play("RunDown");
								});
							});
						});
					});
				});
			
			});
		
		});
	
	}

}
