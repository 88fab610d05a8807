/*
 * Pulses a hatch's lit overlay until the hatch opens. fadeHatch tweens the lit sprite's colour
 * over one second and calls itself on completion, choosing the target each time from whether alpha
 * is above 0.5; openHatch ends that chain and tweens both sprites.
 */
using UnityEngine;
using DG.Tweening;

public class Hatch : MonoBehaviour {

    public string id = "";
    public tk2dSprite hatch_sprite;
    public tk2dSprite hatch_sprite_lit;

   

    private Tween hatch_tween;

	// Use this for initialization
	void Start () {
        if (hatch_sprite != null)
        {
            fadeHatch();
        }
	}

    public void fadeHatch()
    {
        bool _fade_out = hatch_sprite_lit.color.a > 0.5f ? true : false;


        hatch_tween = DOTween.To(() => hatch_sprite_lit.color, x => hatch_sprite_lit.color = x, LevelManager.spriteColor(hatch_sprite_lit, _fade_out), 1).SetEase(Ease.Linear).OnComplete(fadeHatch);
    }

    public void openHatch()
    {
        if (hatch_sprite != null)
        {
            // Killing the loop first stops its OnComplete from restarting the pulse over the
            // opening tweens.
            hatch_tween.Kill();
            DOTween.To(() => hatch_sprite_lit.color, x => hatch_sprite_lit.color = x, LevelManager.spriteColor(hatch_sprite_lit, true), 1).SetEase(Ease.Linear);
            DOTween.To(() => hatch_sprite.color, x => hatch_sprite.color = x, LevelManager.spriteColor(hatch_sprite, true), 1).SetEase(Ease.Linear);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
