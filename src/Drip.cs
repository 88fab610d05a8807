/*
 * Loops a falling drip. The sprite starts 10 units above its spot and falls back down. On landing
 * it jumps to a nearby point, plays the splash there, then lifts and falls again with fresh random
 * timings.
 */
using UnityEngine; 
using DG.Tweening; 

public class Drip : MonoBehaviour
{
    public tk2dSpriteAnimator splash_animation; 
    Vector2 start_pos = new Vector2(); 

	void Start () 
	{
        start_pos = new Vector2(transform.position.x,transform.position.y);
        // Lifts the drip 10 units so that the relative -10 tween below lands it back on its start
        // position.
        transform.position = new Vector3(start_pos.x,start_pos.y+10f,transform.position.z);

        transform.DOMoveY(-10f,Random.Range(0.5f,1f)).SetRelative(true).OnComplete(doDrip).SetDelay(Random.Range(0.5f,2f)).SetEase(Ease.Linear);
        splash_animation.AnimationCompleted = animComplete;

        GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,0f);
        GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,0f);
    }

    public void doDrip()
    {
        // Jitters the landing point by up to 0.2 units around the start on each axis.
        transform.position = new Vector3(start_pos.x + Random.Range(-0.2f,0.2f),start_pos.y + Random.Range(-0.2f,0.2f),transform.position.z);
        splash_animation.transform.position = transform.position;
        splash_animation.Sprite.color= new Color(1f,1f,1f,1f);

        var _sprt = GetComponent<tk2dSprite>();
        GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,0f);
        float _rand = Random.Range(0.5f,2f);
        // Uses the same random delay as the next fall, so the drip reappears as that fall begins.
        _sprt.DOColor(new Color(_sprt.color.r,_sprt.color.g,_sprt.color.b,1f), 0.2f).SetEase(Ease.Linear).SetDelay(_rand);

        splash_animation.Play();

        transform.position = new Vector3(transform.position.x,transform.position.y + 10f,transform.position.z);

        transform.DOMoveY(-10f,Random.Range(0.5f,1f)).SetRelative(true).OnComplete(doDrip).SetDelay(_rand).SetEase(Ease.Linear);

    }

    /// <summary>
    /// Hides both the splash and the drip once the splash clip ends.
    /// </summary>
    public void animComplete(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip)
    {
        splash_animation.Sprite.color = new Color(1f,1f,1f,0f);
        GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,0f);
    }

    void Update()
    {

    }
}
