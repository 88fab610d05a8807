/*
 * Runs the actions of an OSF stage on a named tk2dSprite. Each play starts a DOTween tween lasting
 * the action's duration and returns it, so OSFStage can pick the longest one. The base play does
 * nothing and returns null; move and color override it.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class OSFActionBase : MonoBehaviour
{
    public string sprite_name = string.Empty;
    public OSFStage stage;
    public float duration;

    public virtual Tweener play(tk2dSprite a_sprite)
    {
        return null;
    }
}

[Serializable]
public class OSFActionMove : OSFActionBase
{
    public bool relative = true;
    public Vector3 move_vector = new Vector3();

    public override Tweener play(tk2dSprite a_sprite)
    {
        Debug.Log("Play action move");
        // With DOMove the vector is the target world position, or an offset when relative is set.
        return a_sprite.transform.DOMove(move_vector, duration).SetRelative(relative).SetEase(Ease.Linear);
    }
}

[Serializable]
public class OSFActionRotate : OSFActionBase
{
    public float rotation = 0f;
}

[Serializable]
public class OSFActionScale : OSFActionBase
{
    public Vector2 scale = new Vector2();
}

[Serializable]
public class OSFActionColor : OSFActionBase
{
    public Color color;

    public override Tweener play(tk2dSprite a_sprite)
    {
        Debug.Log("Play action color");
        // Only the alpha of color is tweened, and the sprite keeps its current red, green and
        // blue, so a color action works as a fade in or out.
        return DOTween.To(() => a_sprite.color, x => a_sprite.color = x, new Color(a_sprite.color.r, a_sprite.color.g, a_sprite.color.b, color.a), duration).SetEase(Ease.Linear);
    }
}
