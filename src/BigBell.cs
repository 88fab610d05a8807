/*
 * A bell that is rung once, after something outside this class sets m_unlocked. Start sets up
 * highlighting and registers the bell for interaction. It also hides the lightning sprites and
 * creates two effect sprites. Update wobbles the bell by ±2 while it is highlighted and unused,
 * and eases it back when the highlight ends. On activation it runs the ring sequence: highlighting
 * is disabled, sounds and lightning play, the broken and unbroken bell sprites crossfade, the bell
 * swings with shrinking amplitude, and bellFeedback starts the spline walkers and retargets Repin.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BigBell : MonoBehaviour
{
    public bool m_used = false;
    /// <summary>
    /// Base angle for every swing and wobble tween; Start reads it once from transform.rotation.z.
    /// </summary>
    private float m_start_rotation = 0;
    public bool m_unlocked = false;
    public GameObject m_center;
    private GameObject m_weather;
    private Tweener highlight_tween;
    /// <summary>
    /// Swing amplitude for the ring: it starts at 5 and drops by 1.5 after each right swing, so the
    /// targets are +5, −3.5, +3.5, −2, +2, −0.5, +0.5 and then +1 once it turns negative, after
    /// which rotateRight stops because it is under 0.1.
    /// </summary>
    private float m_rotation_speed = 5;
    public tk2dSprite black_lodge;
    public tk2dSprite black_lodge_bg;
    private HighlightInterface highlightInterface;
    public tk2dSprite highlight_sprite;
    public tk2dSprite broken_bell;
    public tk2dSprite broken_bell_handle;
    public tk2dSprite unbroken_bell;
    public List<tk2dSprite> m_fade_out = new List<tk2dSprite>();
    public List<tk2dSprite> m_lightning = new List<tk2dSprite>();
    /// <summary>
    /// Two effect sprites that Start builds and spawnBellEffect reuses.
    /// </summary>
    private List<tk2dSprite> m_bell_effect = new List<tk2dSprite>();
    public List<SplineWalker> spline_walkers = new List<SplineWalker>();

    void Start()
    {
        // Gives m_center the same name that bellFeedback later passes as a string to
        // activateBellPointFromName and tileFromName.
        m_center.name = "BigBell";
        this.gameObject.AddComponent<HighlightableObject>();
        highlightInterface = this.gameObject.AddComponent<HighlightInterface>();
        // Without an eye tracker, the existing highlight_sprite is registered at 0.5. With one,
        // three sprites from newHighlightSprite are registered instead, placed at
        // highlight_sprite's position under the same parent.
        if (LevelManager.instance.hasEyetracker == false)
            highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_sprite, 0.5f));
        else
        {
            newHighlightSprite("interactive_highlights_0003_BIG_BELL_eyetracker_1", highlight_sprite.Collection, highlight_sprite.transform.position, new Vector2(1, 1), highlight_sprite.transform.parent.gameObject);
            newHighlightSprite("interactive_highlights_0003_BIG_BELL_eyetracker_2", highlight_sprite.Collection, highlight_sprite.transform.position, new Vector2(1, 1), highlight_sprite.transform.parent.gameObject);
            newHighlightSprite("interactiveh_highlights_0003_BIG_BELL_eyetracker", highlight_sprite.Collection, highlight_sprite.transform.position, new Vector2(1, 1), highlight_sprite.transform.parent.gameObject);
        }
        // Registers m_center with the value 270 in the level's interaction list.
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(m_center, 270), this.gameObject);
        m_weather = GameObject.FindGameObjectWithTag("weatherEffect");
        m_start_rotation = transform.rotation.z;

        // Lightning sprites start fully transparent; the ring sets them to alpha 1 and then fades
        // them again.
        foreach (tk2dSprite lightning in m_lightning)
        {
            lightning.color = new Color(lightning.color.r, lightning.color.g, lightning.color.b, 0);
        }

        for (int i = 0; i < 2; i++)
        {
            // Each of the two iterations loads the BigBellAlt prefab from Resources and keeps its
            // sprite in m_bell_effect.
            GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("BigBellAlt"));
            tk2dSprite sprite = effect.GetComponent<tk2dSprite>();
            m_bell_effect.Add(sprite);
            sprite.color = LevelManager.spriteColor(sprite, true);
        }
    }

    /// <summary>
    /// The object name and the sprite lookup in a_sprite_data both use a_name. The sprite starts at
    /// alpha 0 and is registered for highlighting with 0.5. highlightInterface must already exist,
    /// which Start ensures by adding it before any call.
    /// </summary>
    public tk2dSprite newHighlightSprite(string a_name, tk2dSpriteCollectionData a_sprite_data, Vector3 a_position, Vector2 a_scale, GameObject a_parent = null)
    {
        GameObject down = new GameObject();
        down.name = a_name;
        if (a_parent != null)
            down.transform.parent = a_parent.transform;
        down.transform.position = a_position;
        tk2dSprite sprite = tk2dSprite.AddComponent(down, a_sprite_data, a_sprite_data.GetSpriteIdByName(a_name));
        sprite.transform.localScale = new Vector3(a_scale.x, a_scale.y, 1);
        sprite.color = new Color(1, 1, 1, 0);
        highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(sprite, 0.5f));
        
        return sprite;
    }

    void Update()
    {
        // highlight_tween stays non-null while the wobble runs, because each callback reassigns
        // it. So this starts the wobble only once per highlight, and never after the bell is used.
        if (highlightInterface.isHighlighted && highlight_tween == null && !m_used)
        {
            rotateHighlightRight();
        }
        else if (!highlightInterface.isHighlighted && highlight_tween != null)
        {
			// Eases back to the base angle in 0.25 s, then kills and clears the wobble so a later
			// highlight can start it again.
			transform.DOLocalRotate(new Vector3(0, 0, m_start_rotation), 0.25f);
            highlight_tween.Kill();
            highlight_tween = null;
        }
        // A touch triggers this on its own, while a press or auto-activation also needs the cursor
        // to be highlighting; nothing happens unless m_unlocked is set.
        if (PavilionInput.wasTouched() || ((PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate) && LevelManager.instance.m_cursor.GetComponent<Cursor>().isHighlighting()))
        {
            if (m_unlocked)
            {
                // Highlighting is switched off and the wobble tween stopped before rotateRight
                // starts the swing, so two rotation tweens do not run on the transform at once.
                highlightInterface.off(false);
                highlightInterface.canHighlight = false;
                highlight_tween.Kill();
                highlight_tween = null;
                gameObject.GetComponent<HighlightableObject>().Die();
                m_used = true;
                spawnBellEffect();
                LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.Play("RepinPrayBell");

                // Fades the m_fade_out sprites over 1 s after a 0.5 s delay; the bell swap tweens
                // below use the same delay.
                foreach (tk2dSprite sprite in m_fade_out)
                    DOTween.To(()=> sprite.color, x=> sprite.color = x, LevelManager.spriteColor(sprite, true), 1).SetEase(Ease.Linear).SetDelay(0.5f);
                LevelManager.instance.fadeOutCorners();
                LevelManager.instance.m_cursor.GetComponent<Cursor>().toCenter = true;
                LevelManager.instance.unlockCamera();
                rotateRight();
                LevelManager.instance.playSound("BigIntroBell");
                LevelManager.instance.playSound("ritual_bell");
                // Clearing m_unlocked, together with setting m_used, keeps a later touch or press
                // from replaying the sequence.
                m_unlocked = false;
                LevelManager.instance.playSound("thunder");
                LevelManager.instance.m_lightning.Clear();
                LevelManager.instance.lightningFlash(1, 0.5f);
                // Each lightning sprite jumps to alpha 1, then fades over 1 s after its own random
                // delay of 0.1 to 0.5 s, so the strikes disappear unevenly.
                foreach (tk2dSprite lightning in m_lightning)
                {
                    lightning.color = new Color(lightning.color.r, lightning.color.g, lightning.color.b, 1);
                    DOTween.To(()=> lightning.color, x=> lightning.color = x,  LevelManager.spriteColor(lightning, true), 1).SetEase(Ease.Linear).SetDelay(Random.Range(0.1f, 0.5f));
                }
                showBlackLodge();
                // Crossfade between the bell sprites over 1 s: the broken bell and its handle
                // tween to spriteColor with false, and the unbroken bell with true.
                DOTween.To(()=> broken_bell.color, x=> broken_bell.color = x, LevelManager.spriteColor(broken_bell, false), 1).SetEase(Ease.Linear).SetDelay(0.5f);
                DOTween.To(()=> broken_bell_handle.color, x=> broken_bell_handle.color = x, LevelManager.spriteColor(broken_bell_handle, false), 1).SetEase(Ease.Linear).SetDelay(0.5f);
                DOTween.To(()=> unbroken_bell.color, x=> unbroken_bell.color = x, LevelManager.spriteColor(unbroken_bell, true), 1).SetEase(Ease.Linear).SetDelay(0.5f);
                bellFeedback();
            }
        }
    }

    /// <summary>
    /// Restarts each spline walker from its reset position in automatic mode, hands the list to the
    /// level's bell point named "BigBell", and points Repin at the tile with that name.
    /// </summary>
    public void bellFeedback()
    {
        for (int i = 0; i < spline_walkers.Count; i++)
        {
            spline_walkers[i].resetPosition();
            spline_walkers[i].start_automatic = true;
        }
        LevelManager.instance.activateBellPointFromName("BigBell", spline_walkers);
        Repin.inst.target = LevelManager.instance.getCurrentLevel().tileFromName("BigBell", string.Empty);
    }

    public void showBlackLodge()
    {
    }

    /// <summary>
    /// One swing of the ring: it tweens to +m_rotation_speed in 0.5 s, chains rotateLeft and lowers
    /// the amplitude (see m_rotation_speed for the full sequence).
    /// </summary>
    public void rotateRight()
    {
        if (m_rotation_speed < 0.1f)
            return;

        transform.DOLocalRotate(new Vector3(0, 0, m_start_rotation + m_rotation_speed), 0.5f).OnComplete(rotateLeft);
        m_rotation_speed -= 1.5f;
    }

    /// <summary>
    /// Mirror swing to −m_rotation_speed. It leaves the amplitude unchanged, so the back-and-forth
    /// ends only through rotateRight's guard.
    /// </summary>
    public void rotateLeft()
    {
        transform.DOLocalRotate(new Vector3(0, 0, m_start_rotation - m_rotation_speed), 0.5f).OnComplete(rotateRight);
    }

    /// <summary>
    /// Highlight wobble between +2 and −2 around the base angle, 0.5 s per side; each half stores
    /// its tween in highlight_tween so Update can kill it.
    /// </summary>
    public void rotateHighlightRight()
    {
		highlight_tween = transform.DOLocalRotate(new Vector3(0, 0, m_start_rotation + 2), 0.5f).OnComplete(rotateHighlightLeft);
    }

    public void rotateHighlightLeft()
    {
		highlight_tween = transform.DOLocalRotate(new Vector3(0, 0, m_start_rotation - 2), 0.5f).OnComplete(rotateHighlightRight);
    }

    /// <summary>
    /// Each effect sprite is reset to spriteColor with false, placed 1 unit below the bell and
    /// 100.1 lower in z, then faded to spriteColor with true and scaled to 2 over 1.5 s. Sprite i
    /// waits i × 0.5 s, so the second ring starts 0.5 s after the first.
    /// </summary>
    public void spawnBellEffect()
    {
        for (int i = 0; i < m_bell_effect.Count; i++)
        {
            tk2dSprite sprt = m_bell_effect[i];
            sprt.color = LevelManager.spriteColor(sprt,false);
            sprt.transform.position = new Vector3(transform.position.x,transform.position.y - 1,transform.position.z - 100.1f);
            DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor(sprt, true), 1.5f).SetEase(Ease.Linear).SetDelay(i * 0.5f);
            sprt.transform.DOScale(new Vector3(2, 2, sprt.scale.z), 1.5f).SetEase(Ease.Linear).SetDelay(i * 0.5f);
        }
    }
}
