/*
 * Makes the sprite drift endlessly between random nearby points, and each linear move's completion
 * picks the next target.
 */
using UnityEngine;
using DG.Tweening;
public class Nackros : MonoBehaviour {
	private tk2dSprite sprite;
	public CircleCollider2D area;
	public float range = 10f;
	private Vector3 start_position = new Vector2(0, 0);
	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dSprite> ();
		start_position = sprite.transform.position;
		newFloat ();
	}

	public void newFloat()
	{
		Vector2 newPosition = new Vector2 (Random.Range (-range, range), Random.Range (-range, range));
		if (area != null) {
			// When area is set, offsets are redrawn until the target lies inside the collider;
			// without area, any offset up to range on each axis is used.
			while (!area.OverlapPoint (new Vector2 (sprite.transform.position.x + newPosition.x, sprite.transform.position.y + newPosition.y))) {
				newPosition = new Vector2 (Random.Range (-range, range), Random.Range (-range, range));
			}
		}
		// Each move keeps the starting z, lasts 10 to 15 seconds and begins after a delay of 5 to
		// 15 seconds.
		sprite.transform.DOMove (new Vector3(sprite.transform.position.x + newPosition.x, sprite.transform.position.y + newPosition.y, start_position.z), Random.Range(10f, 15f)).OnComplete(newFloat).SetEase(Ease.Linear).SetDelay(Random.Range(5f,15f));
	}
	// Update is called once per frame
	void Update () {

	}
}
