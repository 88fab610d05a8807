/*
 * A flower that opens while a checked point lies inside its circle collider and closes when the
 * point leaves. Start registers it in LevelManager's flowers list.
 */
using UnityEngine;
using DG.Tweening;

public class Flower : MonoBehaviour {


    public bool open = false;
    private CircleCollider2D collider;
    private float fps = 0.0f;

    private string anim_name = string.Empty;

    private void Start()
    {
        LevelManager.instance.flowers.Add(this);
        collider = this.GetComponent<CircleCollider2D>();
        anim_name = this.GetComponent<tk2dSpriteAnimator>().DefaultClip.name;
        fps = this.GetComponent<tk2dSpriteAnimator>().ClipFps;
    }

    private void Update()
    {
    }

    public void checkHit(UnityEngine.Vector2 a_pos)
    {
        if (!open && collider.OverlapPoint(a_pos))
        {
            open = true;
            this.GetComponent<tk2dSpriteAnimator>().Play(anim_name);

			if(fps == -1f)
				fps = this.GetComponent<tk2dSpriteAnimator>().ClipFps;

			// Each opening plays at a random speed within half the base rate either way; a base of
			// 12 fps gives 6 to 18.
			this.GetComponent<tk2dSpriteAnimator>().ClipFps = fps + Random.Range(-(fps * 0.5f), fps * 0.5f);
            
        }
        else if (open && !collider.OverlapPoint(a_pos))
        {
            open = false;
            this.GetComponent<tk2dSpriteAnimator>().Play(anim_name + "Reverse");
        }
    }
}
