/*
 * Marks a level point that lights up when activated, in one of two modes chosen by isSprite. Start
 * registers it, finds the nearest tile with its name and hides sprites. activate either replays
 * the "bellPoint" animation three times while alpha steps down, or fades in the extra sprites and
 * sets glowing. Once glowing, Update fades those sprites out after Repin stops targeting this tile
 * or stands on it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BellPoint : MonoBehaviour {

	public string name = "";
	public float alpha = 1f;
	public bool isSprite = true;
	public List<tk2dSprite> sprites = new List<tk2dSprite>();
	public float duration = 1.2f;
	/// <summary>
	/// Number of plays done in the animated sequence; -1 marks it finished.
	/// </summary>
	private int counter;
	private bool glowing;
	public tk2dSprite glow;
	public float start_time;
	public List<string> layers = new List<string>();
	private Tile tile;
	// Use this for initialization
	void Start () {
		LevelManager.instance.m_bell_points.Add (this);
		tile = LevelManager.instance.getCurrentLevel().closestTileWithName(new Vector2(transform.position.x,transform.position.y),name);


		if (!isSprite) {
			for (int i = 0; i < sprites.Count; i++) {
				sprites [i].color = new Color (1f, 1f, 1f, 0f);
			}
			// In animated mode every sprite starts transparent, including the animator's own
			// sprite.
			GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = HitCompleteDelegate;
			GetComponent<tk2dSpriteAnimator> ().Sprite.color = new Color(GetComponent<tk2dSpriteAnimator> ().Sprite.color.r,GetComponent<tk2dSpriteAnimator> ().Sprite.color.g,GetComponent<tk2dSpriteAnimator> ().Sprite.color.b,0);
		} else{
			// In sprite mode sprites[0] stays visible and only the rest are hidden.
			for (int i = 1; i < sprites.Count; i++) {
				sprites [i].color = new Color (1f, 1f, 1f, 0f);
			}
		}
		foreach(string n in layers){
			// One Fade per layer name, all on sprites[0]'s object, so a non-empty layers list
			// needs a non-empty sprites list.
			Fade fade = sprites[0].gameObject.AddComponent<Fade>();
			fade.name = n;
			fade.time = 1;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (glowing) {
			if (Repin.inst.target == null || Repin.inst.target.index != tile.index || Repin.inst.onTile.index == tile.index) {
				glowing = false;
				for (int i = 1; i < sprites.Count; i++) {
					tk2dSprite fade_sprite = sprites[i];
					DOTween.To (()=> fade_sprite.color, x=> fade_sprite.color = x, new Color(1f,1f,1f,0f),1f).SetEase (Ease.Linear);
				}
			}
		}
	}

	public void HitCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if(counter == -1){
			return;
		}
		counter++;
		GetComponent<tk2dSpriteAnimator>().Play("bellPoint");

		// The target is alpha minus 0.3, taken at this moment. From activate, play 1 fades 1 to
		// 0.7, counter 2 fades to 0.4, and counter 3 fades to 0.1 and sets -1 so later completions
		// stop.
		DOTween.To(()=>alpha, x=> alpha = x, alpha-0.3f, 0.8f).OnUpdate(onUpdate).SetEase (Ease.Linear);

		if(counter == 3){
			counter = -1;
		}
	}
	public void onUpdate(){
		GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(GetComponent<tk2dSpriteAnimator>().Sprite.color.r,GetComponent<tk2dSpriteAnimator>().Sprite.color.g,GetComponent<tk2dSpriteAnimator>().Sprite.color.b,alpha);
	}

	public void startGlow(){
		glowing = true;
	}

	public void activate(){
		if (!isSprite) {
			alpha = 1f;
			onUpdate ();
			counter = 1;
			DOTween.To(()=>alpha, x=> alpha = x, alpha-0.3f, 0.8f).OnUpdate(onUpdate).SetEase (Ease.Linear);
			GetComponent<tk2dSpriteAnimator>().Play("bellPoint");
		}else{
			for (int i = 1; i < sprites.Count; i++) {
				tk2dSprite fade_sprite = sprites[i];
				DOTween.To (()=> fade_sprite.color, x=> fade_sprite.color = x, new Color(1f,1f,1f,1f),1f).SetEase(Ease.Linear).OnComplete(startGlow).SetDelay (start_time);
			}
		}
	}

}
