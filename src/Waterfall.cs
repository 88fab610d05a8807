/*
 * Repeatedly slides a sprite from its start position to target over speed seconds. It fades the
 * sprite in as the move starts and out as it ends. A start_alpha of 0 stops the loop at the next
 * launch.
 */
using UnityEngine;
using DG.Tweening;

public class Waterfall : MonoBehaviour 
{
	public GameObject target;
	public float speed;
	private float start_alpha = 0.35f;
	public float start_delay;
	private float start_delay_safe;
	private Vector3 start_pos = Vector3.zero;
	private bool paused = false;
	private Tweener color_tween;

	void Start () 
	{
		start_pos = gameObject.transform.position;
		start_delay_safe = start_delay;
		GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1f,1f,1f,0f);
		launch();
	}

	public void setAlpha(float a_alpha)
	{
		start_alpha = a_alpha;
		// Killing the stored tween keeps it from overriding the new alpha.
		color_tween.Kill();
		DOTween.To(()=> GetComponent<tk2dSpriteAnimator>().Sprite.color, x=>GetComponent<tk2dSpriteAnimator>().Sprite.color = x, new Color(1f,1f,1f, a_alpha), 0.5f).SetEase(Ease.Linear);
	}

	public void startWaterfall()
	{
		color_tween = DOTween.To(()=> GetComponent<tk2dSpriteAnimator>().Sprite.color, x=>GetComponent<tk2dSpriteAnimator>().Sprite.color = x, new Color(1f,1f,1f, start_alpha), 0.5f).SetEase(Ease.Linear);
	}

	public void launch()
	{
		if(start_alpha==0f)
		{
			paused = true;
			return;
		}

		GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1f,1f,1f,0f);
		gameObject.transform.position = start_pos;
		gameObject.transform.DOMove(target.transform.position, speed).SetEase(Ease.Linear).OnComplete(launch).OnStart(startWaterfall).SetDelay(start_delay);
		// The fade-out starts 0.5 s before the move ends. With start_delay 1 and speed 3, it runs
		// from 3.5 to 4. start_delay is then zeroed, so later passes start at once.
		color_tween = DOTween.To(()=> GetComponent<tk2dSpriteAnimator>().Sprite.color, x=>GetComponent<tk2dSpriteAnimator>().Sprite.color = x, new Color(1f,1f,1f,0f), 0.5f).SetEase(Ease.Linear).SetDelay(start_delay+speed-0.5f);
		start_delay = 0f;
	}
}
