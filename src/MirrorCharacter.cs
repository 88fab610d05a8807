/*
 * Makes a mirror character follow the walking character at a fixed offset and copy its running
 * animation. On Start it registers with the level's mirror manager and caches its animator and a
 * shadow sprite. Each frame it moves to the walker's x and y plus repin_offset, keeping its own z.
 * It then plays the matching run clip or an idle clip.
 */
using UnityEngine;

public class MirrorCharacter :MonoBehaviour
{

    //
    // Fields
    //
    public tk2dSpriteAnimator anim;

    public tk2dSprite shadow;

    public Vector2 repin_offset = default(Vector2);

    public bool using_repin_anim = true;

    //
    // Methods
    //
    private void Start()
    {
        LevelManager.instance.mirror_manager.mirror_characters.Add(this);
        anim = GetComponent<tk2dSpriteAnimator>();
        // GetComponentsInChildren also returns this object's own tk2dSprite, and index 1 takes the
        // second sprite found.
        shadow = GetComponentsInChildren<tk2dSprite>()[1];
    }

    private void Update()
    {

        transform.position = new Vector3(Repin.inst.repin_walk.transform.position.x + repin_offset.x, Repin.inst.repin_walk.transform.position.y + repin_offset.y, transform.position.z);

        //First prefab change animation
        string animRepin = Repin.inst.repin_walk.m_repin_animation.currentAnimation();
        // Animation and scale change only on frames where this clip's name differs from the
        // walker's current animation.
        if (anim.CurrentClip.name != animRepin)
        {
            if (animRepin == "RunDown" || animRepin == "RunUp")
            {
                // Run clips play under the walker's clip name, and copying the walker's scale
                // makes both face the same way.
                anim.Play(animRepin);
                transform.localScale = Repin.inst.repin_walk.transform.localScale;
            }
            else if (using_repin_anim)
            {
                if (anim.CurrentClip.name != "RepinIdleBack")
                {
                    anim.Play("RepinIdleBack");
                    // The x scale is negated only when switching into RepinIdleBack, so the idle
                    // pose flips horizontally once rather than every frame.
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            }
            else
            {
                if (anim.CurrentClip.name != "idleBack")
                {
                    anim.Play("idleBack");
                }
            }
        }

    }


}
