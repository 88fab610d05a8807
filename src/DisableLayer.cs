/*
 * Groups objects into named layers held in a static registry so that only the current layer's
 * objects are active. Each object joins its layer in Start and is deactivated if that layer is not
 * current. changeToLayer deactivates the old layer and activates the new one, and the fade methods
 * tween sprite alpha over one second. Locked entries are skipped by these methods, and oneTime
 * entries lock themselves on first activation, so later layer changes leave them active.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DisableLayer : MonoBehaviour {

	public bool locked;
	public bool oneTime;
	public string myLayer = string.Empty;

	/// <summary>
	/// Static, so it outlives any one object; destroyed entries are removed only in changeToLayer.
	/// </summary>
	public static Dictionary<string , List<DisableLayer> > layers = new Dictionary<string, List<DisableLayer>>();
	public static string current_layer = "startLayer";

	 public static Tweener fadeInLayer( string a_layer ) {
	
		Tweener fading_tween = null;

		// Throws KeyNotFoundException if no object has joined a_layer. It returns the first
		// sprite's tween so callers can wait on one of the parallel fades, or null when no sprite
		// was found.
		foreach( DisableLayer dl in layers[a_layer] ) {

			if ( dl.locked ) {
				continue;
			}

			tk2dSprite sprt = dl.GetComponent<tk2dSprite>();

			if ( sprt != null ) {

				// Alpha is zeroed first so each fade starts from fully transparent.
				sprt.color = new Color( sprt.color.r , sprt.color.g , sprt.color.b  , 0f);

				Tweener t =	DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color( sprt.color.r , sprt.color.g , sprt.color.b  , 1f) , 1f ).SetEase(Ease.Linear);

				if ( fading_tween == null ) {

					fading_tween = t;

				}



			}
		}

		return fading_tween;

	}


	public static Tweener fadeOutCurrentLayer( ) {

		// An empty current layer means nothing is shown, so there is nothing to fade.
		if ( current_layer == string.Empty ) {
			return null;
		}

		Tweener fading_tween = null;

		foreach( DisableLayer dl in layers[current_layer] ) {
			
			if ( dl.locked ) {
				continue;
			}
			
			tk2dSprite sprt = dl.GetComponent<tk2dSprite>();

			if ( sprt != null ) {

				Tweener t = DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color( sprt.color.r , sprt.color.g , sprt.color.b  , 0f) , 1f ).SetEase(Ease.Linear);

				if ( fading_tween == null ) {
					
					fading_tween = t;
					
				}

			}
		}

		return fading_tween;
		
	}


	public static void changeToLayer( string a_layer_name ) {



		// Unknown names are ignored, leaving the current layer unchanged.
		if ( !layers.ContainsKey(a_layer_name) ) {
			return;
		}

		if ( current_layer != string.Empty ) {
			layers[current_layer].RemoveAll( p => p == null );
			layers[  current_layer ].ForEach( p => { if ( !p.locked ) {  p.gameObject.SetActive(false); } } ) ;

		}

		current_layer = a_layer_name;


		layers[current_layer].RemoveAll( p => p == null );
		layers[  current_layer ].ForEach( p => { if ( !p.locked ) {  p.gameObject.SetActive(true); if ( p.oneTime ) { p.locked = true; } } } ) ;


	}

	public static void addToLayer( string a_layer_name , DisableLayer a_object ) {

		if ( !layers.ContainsKey( a_layer_name ) ) {

			layers.Add( a_layer_name  , new List<DisableLayer>() );

		}

		layers[a_layer_name].Add(a_object);
		if ( current_layer != a_layer_name ) {

			a_object.gameObject.SetActive(false);

		}

	}

	// Use this for initialization
	void Start () {

		if ( myLayer != string.Empty ) {

			addToLayer( myLayer , this );

		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
