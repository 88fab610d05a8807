/*
 * Keeps a sprite alternating forever between its spriteColor(false) and spriteColor(true) colours,
 * each fade taking speed seconds. Each tween's completion starts the other.
 */
using UnityEngine;
using DG.Tweening;

public class Pulse : MonoBehaviour {

    public bool start_delay = false;
    public float speed = 1f;

    tk2dSprite sprt;

	// Use this for initialization
	void Start () {

        sprt = GetComponent<tk2dSprite>();
        if (!start_delay)
            fadeIn();
        else
            Invoke("fadeIn", Random.Range(0f, speed * 3f));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void fadeIn() {
        DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), speed).SetEase(Ease.Linear).SetDelay(start_delay ? Random.Range(0f, speed) : 0f).OnComplete(fadeOut);
    }

    public void fadeOut() {
        DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, true), speed).SetEase(Ease.Linear).OnComplete(fadeIn);
    }
}
