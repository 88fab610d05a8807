/*
 * Makes a furniture sprite bob up and down endlessly and, optionally, flash a lightning overlay.
 * moveUp and moveDown each start a DOTween move that calls the other on completion, so a single
 * call keeps the cycle running. The overlay gets a matching move without a callback, which keeps
 * it in step. Start registers the object with LevelManager when asked, hides the overlay and
 * starts the cycle.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class Furniture : MonoBehaviour{

    private tk2dSprite origin_sprite;

    public tk2dSprite lightning_sprite = null;
    public float move = 0.5f;
    public float move_time = 1.0f;

    public bool add_to_levelmanger = true;
    public bool moveOnStart = true;

    private void Start()
    {
        if (add_to_levelmanger)
        {
            LevelManager.instance.m_furniture.Add(this);
        }
        origin_sprite = GetComponent<tk2dSprite>();

        if(lightning_sprite != null)
        {
            // The overlay starts fully transparent; lightning later raises it to full alpha.
            lightning_sprite.color = new Color(lightning_sprite.color.r, lightning_sprite.color.g, lightning_sprite.color.b, 0.0f);
        }

        if (moveOnStart)
        {
            moveUp();
        }
    }

    public void moveUp()
    {
        // Each half cycle lasts move_time plus 0.2 to 0.7 s, so the default of 1.0 gives 1.2 to
        // 1.7 s. The overlay uses the same value.
        float deviation = Random.Range(0.2f, 0.7f);
        // The target is computed from the current position, so each move covers move units from
        // wherever the sprite is when the tween starts.
        ShortcutExtensions.DOMove(origin_sprite.transform, new Vector3(origin_sprite.transform.position.x, origin_sprite.transform.position.y + move, origin_sprite.transform.position.z), move_time + deviation).OnComplete(moveDown).SetEase(Ease.InOutQuad);

        if (lightning_sprite != null)
        {
            ShortcutExtensions.DOMove(lightning_sprite.transform, new Vector3(lightning_sprite.transform.position.x, lightning_sprite.transform.position.y + move, lightning_sprite.transform.position.z), move_time + deviation).SetEase(Ease.InOutQuad);
        }
    }

    public void moveDown()
    {
        float deviation = Random.Range(0.2f, 0.7f);
        ShortcutExtensions.DOMove(origin_sprite.transform, new Vector3(origin_sprite.transform.position.x, origin_sprite.transform.position.y - move, origin_sprite.transform.position.z), move_time + deviation).OnComplete(moveUp).SetEase(Ease.InOutQuad);

        if (lightning_sprite != null)
        {
            ShortcutExtensions.DOMove(lightning_sprite.transform, new Vector3(lightning_sprite.transform.position.x, lightning_sprite.transform.position.y - move, lightning_sprite.transform.position.z), move_time + deviation).SetEase(Ease.InOutQuad);
        }
    }

    //public interface

    public void lightning()
    {
        if (lightning_sprite != null)
        {
            // Jumps the overlay to full alpha, then fades it over 1 s to the color that
            // LevelManager.spriteColor returns.
            lightning_sprite.color = new Color(lightning_sprite.color.r, lightning_sprite.color.g, lightning_sprite.color.b, 1.0f);

            DOTween.To(() => lightning_sprite.color, x => lightning_sprite.color = x, LevelManager.spriteColor(lightning_sprite, true), 1.0f)
                .SetEase(Ease.Linear);
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
