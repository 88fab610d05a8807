/*
 * Drives one particle sprite that appears near a spawner and drifts by a relative offset. launch
 * stores the settings and places the sprite. It also starts a move tween, and optionally alpha
 * fades timed to match that move. A repeating particle calls launch again when each move
 * completes. A one-shot particle goes transparent instead. show and hide only set flags that
 * preStart reads when the next move starts.
 */
using UnityEngine;
using DG.Tweening;

public class PowerParticle : MonoBehaviour {

	public enum SPAWN_OFFSET {MIDDLE, LEFT, RIGHT, TOP, DOWN};

	tk2dSprite sprite;

	Vector2 move = Vector2.zero;

	GameObject spawner;

	bool repeate = false;

	float time = 0f;

	public bool showing = true;

	bool fadeInOut = false;

	SPAWN_OFFSET spawn_offset = SPAWN_OFFSET.MIDDLE;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dSprite> ();
	}

	/// <summary>
	/// The result is added to the spawn x for LEFT and RIGHT, and to the spawn y otherwise. It is the spawner's full world scale, or 0 for MIDDLE.
	/// </summary>
	public float offsetPosition() {
		if (spawn_offset == SPAWN_OFFSET.LEFT) {
			return -spawner.transform.lossyScale.x;
		} else if (spawn_offset == SPAWN_OFFSET.RIGHT) {
			return spawner.transform.lossyScale.x;
		} else if (spawn_offset == SPAWN_OFFSET.TOP) {
			return spawner.transform.lossyScale.y;
		} else if (spawn_offset == SPAWN_OFFSET.DOWN) {
			return -spawner.transform.lossyScale.y;
		}
		return 0f;
	}

	public void launch(GameObject a_spawner, Vector2 a_move, bool a_repeat, float a_time, SPAWN_OFFSET a_spawn_offset, bool a_fadeInOut = true) {
		spawner = a_spawner;
		move = a_move;
		repeate = a_repeat;
		time = a_time;
		fadeInOut = a_fadeInOut;
		spawn_offset = a_spawn_offset;
		launch ();
	}

	public void show(bool a_fade_in_out) {
		showing = true;
		fadeInOut = a_fade_in_out;
	}

	public void hide(bool a_fade_in_out) {
		showing = false;
		fadeInOut = a_fade_in_out;
	}

	public void launch() {

		// launch can run before Start has cached the sprite, so the sprite is fetched here. On
		// that first call, a particle without fades is also marked as hidden.
		if (sprite == null) {
			sprite = GetComponent<tk2dSprite>();
			if(!fadeInOut) {
				hide(fadeInOut);
			}
		}

		float random_range = Random.Range(0f,1f);

		sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,0f);

		if (fadeInOut) {
			DOTween.To(() => sprite.color, x => sprite.color = x, LevelManager.spriteColor(sprite, false), 0.5f).SetEase(Ease.Linear).SetDelay(random_range);
			// The second fade starts 0.5 seconds before the move ends, so both finish together.
			// For example, with time 2 and a delay of 0.3, the fade in runs 0.3–0.8, the move
			// 0.3–2.3 and the fade out 1.8–2.3.
			DOTween.To(() => sprite.color, x => sprite.color = x, LevelManager.spriteColor(sprite, true), 0.5f).SetEase(Ease.Linear).SetDelay((random_range)+(time-0.5f));
		}

		bool horizontal_offset = spawn_offset == SPAWN_OFFSET.LEFT || spawn_offset == SPAWN_OFFSET.RIGHT;
		// x gets ±0.25 of jitter plus the offset for LEFT or RIGHT; y gets the offset for the
		// other values. z sits 0.1 behind the spawner.
		transform.position = new Vector3 (spawner.transform.position.x+Random.Range(-0.25f,0.25f)+(horizontal_offset ? offsetPosition() : 0f), spawner.transform.position.y+(horizontal_offset ? 0f : offsetPosition()), spawner.transform.position.z+0.1f);

		if (!repeate) {
			transform.DOMove(new Vector3(move.x, move.y+Random.Range(-0.2f,0.5f), 0f), time).SetRelative(true).SetDelay(random_range).SetEase(Ease.Linear).OnStart(preStart).OnComplete(done);
		} else {
			// Repeating relaunches from the spawner each time, so the particle never accumulates
			// drift.
			transform.DOMove(new Vector3(move.x, move.y+Random.Range(-0.2f,0.5f), 0f), time).SetRelative(true).SetDelay(random_range).SetEase(Ease.Linear).OnStart(preStart).OnComplete(launch);
		}
	}

	public void preStart() {
		// Without fades, the sprite appears all at once when the move begins, but only while it is
		// marked as showing.
		if (!fadeInOut && showing) {
			sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, 1f);
		}
	}

	public void done() {
		sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b, 0f);
	}
}
