/*
 * Loops a sprite from its start position to target. Each pass hides it and waits a random 1.1 to 4
 * s. It then restores the starting alpha and animation as the move begins, and restarts on
 * arrival.
 */
using UnityEngine;
using DG.Tweening;

public class WaterWave : MonoBehaviour {

	public GameObject target;
	private Vector3 start_pos;
	private float start_alpha;
	public float time = 2f;

	// Use this for initialization
	void Start () 
	{
		start_pos = transform.position;
		start_alpha = GetComponent<tk2dSprite>().color.a;
		wave();
	}

	public void wave()
	{
		GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,0f);
		transform.position = start_pos;
		transform.gameObject.transform.DOMove(target.transform.position, time).SetEase(Ease.Linear).OnComplete(wave).OnStart(show).SetDelay(Random.Range(1.1f,4f));
	}

	public void show()
	{
		GetComponent<tk2dSpriteAnimator>().Play();
		GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,start_alpha);
	}
}
