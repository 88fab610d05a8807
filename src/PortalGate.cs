/*
 * Runs a portal effect with three parts: a ring of spinning sprites, a swirl of spawned particles
 * around the portal, and timed fades and scaling. Start spawns the particles. If direct_start is
 * set, Start also schedules a scale tween whose start sets toCenter. While toCenter is set, Update
 * pulls every particle to the portal centre. Once they all arrive, it hides them, upgrades the
 * cursor, flashes, and recolours every child sprite. fadeIn is a separate sequence that ends by
 * loading the next level.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class PortalGate : MonoBehaviour {

    public List<tk2dSprite> sprites = new List<tk2dSprite>();
	public List<GameObject> particles = new List<GameObject>();

	public List<float> speed = new List<float>();

	public int maxParticles = 20;

	public tk2dSprite[] all_sprites;

	public ParticleSystem ps;

	// Use this for initialization
	void Start () {

        if(direct_start) {
            // The tween waits 5 seconds before it starts; the particle collapse in Update begins
            // only when zoomOutStart runs at that point.
            transform.DOScale(new Vector3(1f,1f,1f), 5f).SetEase(Ease.Linear).SetDelay(5f).OnStart(zoomOutStart);
        }

		spawnParticles();

		// Runs after spawnParticles; the spawned particles are created without a parent, so they
		// are not among these sprites.
		all_sprites = GetComponentsInChildren<tk2dSprite>();

	}

    public bool direct_start = true;

	/// <summary>
	/// Fills particles and speed in step, one entry each per particle, because Update reads
	/// speed[i] for particles[i].
	/// </summary>
	public void spawnParticles() {
        for(int i = 0; i < maxParticles;i++) {
			GameObject glob = (GameObject)Instantiate(Resources.Load("CursorParticlePortal"));
            // The scatter is ±0.4 of the screen size in hundredths, so a 1920-pixel-wide screen
            // gives x within ±7.68 units of the portal. The particles sit 10 units nearer on z.
            glob.transform.position = new Vector3(transform.position.x+Random.Range(((-Screen.width*0.01f)*0.4f), ((Screen.width*0.01f)*0.4f)), transform.position.y + Random.Range(((-Screen.height*0.01f) * 0.4f), ((Screen.height*0.01f) * 0.4f)), transform.position.z-10);
			particles.Add (glob);

            speed.Add (Random.Range(5f,50f));
        }
    }

    public void zoomOutStart() {
        toCenter = true;
    }

    public void fadeOut() {
		int i = 0;
		foreach (tk2dSprite sprt in all_sprites) {
			// Each sprite's tween lasts 0.3 seconds longer than the one before: 1, 1.3, 1.6
			// seconds and so on.
			DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, true), (i * 0.3f)+1f).SetEase(Ease.Linear);
			i++;
		}
    }

    public void fadeInStart() {
        Repin.inst.repin_walk.transform.position = new Vector3(Repin.inst.repin_walk.transform.position.x, Repin.inst.repin_walk.transform.position.y, -1100);
    }

    public void fadeIn() {

        tk2dBaseSprite repin_sprt = Repin.inst.repin_walk.GetComponent<tk2dSpriteAnimator>().Sprite;

        // Repin's sprite and shadow start changing at 14 seconds, the same moment the portal
        // starts scaling up.
        DOTween.To(() => repin_sprt.color, x => repin_sprt.color = x, LevelManager.spriteColor(repin_sprt, true), 1f).SetEase(Ease.Linear).SetDelay(14f);
        DOTween.To(() => Repin.inst.repin_walk.shadow.color, x => Repin.inst.repin_walk.shadow.color = x, LevelManager.spriteColor(Repin.inst.repin_walk.shadow, true), 1f).SetEase(Ease.Linear).SetDelay(14f);

		int i = 0;
		foreach (tk2dSprite sprt in all_sprites) {
			DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), 1f).SetEase(Ease.Linear).SetDelay(10f);
			i++;
		}

        // The portal grows to 4x over 3 seconds after a 14-second delay, and the level loads only
        // when that scale tween completes.
        transform.DOScale(new Vector3(4f, 4f, 1f), 3f).SetEase(Ease.Linear).SetDelay(14f).OnComplete(nextLevel);

    }

    public void nextLevel() {
        LevelManager.instance.nextLevel("a1_apartment", string.Empty, true);
    }

	bool toCenter = false;

	// Update is called once per frame
	void Update () {

        int i_s = 0;

        foreach (tk2dSprite sprt in sprites) {
            i_s++;
            // The first sprite turns at -8 degrees per second and each later one 3 degrees per
            // second faster, so the layers drift apart.
            sprt.transform.Rotate(Vector3.forward, (-5f - (i_s * 3)) * Time.deltaTime);
        }

		int i = 0;
		Vector2 goal_position = new Vector2 (transform.position.x, transform.position.y);
		// Stays true if no particle is still travelling, and also when the list is empty.
		bool done = true;
		foreach (GameObject glob in particles) {
			if (toCenter) {
				Vector2 pos = new Vector2 (glob.transform.position.x, glob.transform.position.y);
				if (Mathf.Abs (Vector2.Distance (pos, goal_position)) > 0.01f) {

					done = false;

					Vector2 direction = goal_position - pos;

					direction = direction.normalized;
					// Moves a fixed 2 units per second toward the centre. The 0.01 threshold above
					// keeps particles from oscillating across the goal.
					direction = direction*Time.deltaTime * 2f;

					glob.transform.position = new Vector3 (glob.transform.position.x + direction.x, glob.transform.position.y + direction.y, glob.transform.position.z);
				}
			}
			glob.transform.RotateAround (transform.position, Vector3.forward, -speed [i] * Time.deltaTime);
			// Every particle's orbit speeds up by 15–30 degrees per second each second, so the
			// swirl keeps accelerating.
			speed [i] += Random.Range(15f, 30f) * Time.deltaTime;
			i++;
		}
		if (done) {
			// Clearing toCenter makes the cursor upgrade and the flash happen once.
			if (toCenter) {
				foreach (GameObject glob in particles) {
					glob.SetActive (false);
				}
				toCenter = false;
                LevelManager.instance.m_cursor.upgrade();
                LevelManager.instance.lightningFlash(1f, 1f, false,0f);

                for (int ss = 0; ss < all_sprites.Length; ss++) {
                    tk2dSprite sprt = all_sprites[ss];
                    sprt.color = LevelManager.spriteColor(sprt, true);
                }
			}
		}
	}
}
