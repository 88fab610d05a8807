/*
 * Spawns a PowerParticle sprite from Resources and tracks which of two objects it heads for. Not
 * being a MonoBehaviour, it relies on its owner to call update. update spins the sprite about its
 * own z axis by the angle between the two positions taken as vectors from the origin. It flips the
 * target only when the sprite's position equals the target's exactly.
 */
using UnityEngine;

public class CursorRepinParticle
{
    private GameObject target_first;
    private GameObject target_second;

    private GameObject current_target;

    private tk2dSprite sprite;

    public CursorRepinParticle(GameObject a_target_first, GameObject a_target_second)
    {
        sprite = ((GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("PowerParticle"))).GetComponent<tk2dSprite>();

        target_first = a_target_first;
        target_second = a_target_second;

        current_target = target_second;

        sprite.transform.position = target_first.transform.position;
        // MoveTowards never overshoots, so targets under 30 units apart leave the sprite sitting
        // on the second one.
        sprite.transform.position = Vector3.MoveTowards(sprite.transform.position, current_target.transform.position, 30);

        // After this toggle the current target is the first object, the one the sprite started
        // from.
        toggleTarget();

    }

    public void toggleTarget()
    {
        if (current_target == target_first)
        {
            current_target = target_second;
        }
        else
        {
            current_target = target_first;
        }
    }

    public void update()
    {
        sprite.transform.RotateAround(sprite.transform.position, new Vector3(0, 0, 1), Vector3.Angle(new Vector3(sprite.transform.position.x, sprite.transform.position.y, 0), new Vector3(current_target.transform.position.x, current_target.transform.position.y, 0)));

        var dist = Vector2.Distance(new Vector2(sprite.transform.position.x, sprite.transform.position.y), new Vector2(current_target.transform.position.x, current_target.transform.position.y));
        float speedcoefficient = 100 * dist;
        speedcoefficient = 300;

        if (sprite.transform.position.Equals(current_target.transform.position))
        {
            toggleTarget();
        }

    }
}
