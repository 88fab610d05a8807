/*
 * Shows three sign sprites according to the sign1 to sign3 ints in Save, and moves an optional
 * sprite up and down in an endless loop. Start sets each sign's visibility without fading, starts
 * that loop and registers the bush with LevelManager. setSign stores a sign's state and, when
 * fading, tweens the sign's color and the sun shaft. When a fade-in finishes and all three signs
 * are 1, the qr_frame script plays.
 */
using UnityEngine;
using DG.Tweening;

public class SecretBush : MonoBehaviour
{
	/// <summary>
	/// Includes every tk2dSprite on this object and its children; setSign finds a sign by a
	/// substring of its name.
	/// </summary>
	private tk2dSprite[] signs;
	
	public tk2dSprite 	thing;
	public tk2dSprite 	thing_open;
	public tk2dSprite 	qr_item;
	public tk2dSprite			sun_shaft;
	
	public float		thing_move_y			= 50f;
	public float 		thing_move_dur			= 1f;
	
	// Use this for initialization
	void Start ()
	{	
		signs = gameObject.GetComponentsInChildren<tk2dSprite>();
		
		validateSigns(false);
		
		thingUp();
		
		LevelManager.instance.m_secret_bush.Add( this );
	}
	
	public void thingUp(  ) {
		if(thing==null) 
			return;
		
		// Each move is relative and starts the other when done, so the sprite goes 50 up, then 50
		// down, back to its start, over and over.
		thing.transform.DOLocalMoveY( thing_move_y , thing_move_dur ).SetRelative().OnComplete( thingDown );
	}
	
	public void thingDown(  ) {
		thing.transform.DOLocalMoveY( -thing_move_y , thing_move_dur ).SetRelative().OnComplete( thingUp );
	}
	
	public void validateSigns( bool a_fade ) {
		// Covers sign1 through sign3.
		for(int i=1;i<4;i++) {
			setSign("sign"+i, Save.GetInt("sign"+i,0), a_fade );
		}
	}
	
	public bool hasAll () {
		for(int i=1;i<4;i++) {
			if(Save.GetInt("sign"+i,0) != 1 ){
				return false;
			}
		}	
		
		return true;
	}
	
	public void finishSetSign() {
		if( !hasAll() ) return;
		
		LevelManager.instance.playScript("qr_frame",false,0 );
	}
	
	/// <summary>
	/// Returns false and saves nothing when no sprite name contains a_name. A state of 0 hides the
	/// sign and any other value shows it.
	/// </summary>
	public bool setSign( string a_name , int a_state, bool a_fade  ) {
		for(int i=0;i<signs.Length;i++) {
			if(signs[i].name.Contains( a_name )) {
				
				Save.SetInt(a_name,a_state);
				
				if(a_state == 0) {
					if(a_fade) {
						// The lambdas capture i, which keeps the matched index because the method
						// returns straight after.
						DOTween.To( ()=>signs[i].color , x=> signs[i].color = x , LevelManager.spriteColor(signs[i],true), 1f).SetEase(Ease.Linear).SetDelay(1f); 
					} else {
						signs[i].color = new Color(1f,1f,1f,0f);
					}
				} else {
					if(a_fade) {
						DOTween.To( ()=>signs[i].color , x=> signs[i].color = x , LevelManager.spriteColor(signs[i],false), 1f).SetEase(Ease.Linear).SetDelay(1f).OnComplete( finishSetSign );
					} else {
						signs[i].color = new Color(1f,1f,1f,1f);
					}
				}
				
				if(a_fade) {					
					
					if(null != sun_shaft){
						// The second tween starts at 3 seconds, after the first has run from 1 to
						// 2 seconds toward 0.2 alpha.
						DOTween.To( ()=>sun_shaft.color , x=> sun_shaft.color = x , new Color(1f,1f,1f,0.2f), 1f).SetEase(Ease.Linear).SetDelay(1f);
						DOTween.To( ()=>sun_shaft.color , x=> sun_shaft.color = x , LevelManager.spriteColor(sun_shaft,true), 1f).SetEase(Ease.Linear).SetDelay(3f);
					}
				}

				return true;
			}
		}
		
		return false;
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
}
