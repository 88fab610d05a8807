/*
 * Makes every child tk2dSprite flicker: each call sets a random alpha between 0.5 and 1, starts a
 * colour tween, and reschedules itself.
 */
using UnityEngine;
using DG.Tweening;

public class LampFlicker : MonoBehaviour {

    tk2dSprite[] sprites;   

	// Use this for initialization
	void Start () {
        sprites = GetComponentsInChildren<tk2dSprite>();
        flicker();
	}

    // Update is called once per frame
    void Update () {
	
	}

    public void flicker()
    {
        float time = Random.Range(0.1f, 0.3f);
        for (int i = 0; i < sprites.Length; ++i)
        {
            tk2dSprite sprt = sprites[i];
            sprt.color = new Color(1.0f, 1.0f, 1.0f, Random.Range(0.5f, 1.0f));
            DOTween.To(() => (Color)sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), time).SetEase(Ease.OutSine);
        }
        // The next flicker starts once this cycle's random 0.1–0.3 second tween time has passed.
        Invoke("flicker", time);
    }
}
