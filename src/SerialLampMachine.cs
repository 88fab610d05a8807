/*
 * Pulses a list of sprites between their level colour and half alpha, and snaps them to full
 * colour when activated. flickerLightOn and flickerLightOff call each other through the completion
 * of the first sprite's tween, which makes an endless loop. Every pulse tween carries this
 * component as its DOTween id, so activate can kill them all at once. Update polls LevelManager's
 * serial-lamp triggers until one has the same id, then links both ways, which is how
 * SerialLampTrigger.activate reaches activate.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;

public class SerialLampMachine : MonoBehaviour
{
    public string id = string.Empty;
    public List<tk2dSprite> activate_sprites = new List<tk2dSprite>();
    public SerialLampTrigger trigger;

    // Use this for initialization
    void Start()
    {
        // The pulse loop starts here; with an empty sprite list no tween is created and the loop
        // never begins.
        flickerLightOn();
    }

    public void OnDestroy()
    {
    }

    public void flickerLightOn()
    {
        for (int i = 0; i < activate_sprites.Count; i++)
        {
            tk2dSprite s = activate_sprites[i];
            // Only the first sprite's tween schedules the next phase, so each cycle chains once
            // rather than once per sprite.
            if (i == 0)
            {
                // Fades over 0.5 s toward the colour LevelManager.spriteColor returns for this
                // sprite.
                DOTween.To(() => s.color, x => s.color = x, LevelManager.spriteColor(s), 0.5f).SetEase(Ease.Linear).SetId(this).OnComplete(flickerLightOff);
            }
            else
            {
                DOTween.To(() => s.color, x => s.color = x, LevelManager.spriteColor(s), 0.5f).SetEase(Ease.Linear).SetId(this);
            }
        }
    }

    public void flickerLightOff()
    {
        for (int i = 0; i < activate_sprites.Count; i++)
        {
            tk2dSprite s = activate_sprites[i];
            if (i == 0)
            {
                // Keeps the current RGB and fades alpha to 0.5 over 1 s, so a full on/off cycle
                // lasts 1.5 s.
                DOTween.To(() => s.color, x => s.color = x, new Color(s.color.r, s.color.g, s.color.b, 0.5f), 1f).SetEase(Ease.Linear).SetId(this).OnComplete(flickerLightOn);
            }
            else
            {
                DOTween.To(() => s.color, x => s.color = x, new Color(s.color.r, s.color.g, s.color.b, 0.5f), 1f).SetEase(Ease.Linear).SetId(this);
            }
        }
    }

    /// <summary>
    /// The pulse tweens are killed here first, so the running chain cannot retarget the colours
    /// after these 0.2 s tweens.
    /// </summary>
    public void activate()
    {
        DOTween.Kill(this);
        for (int i = 0; i < activate_sprites.Count; i++)
        {
            tk2dSprite s = activate_sprites[i];

            if (i == 0)
            {
                // These tweens have no id, so a later DOTween.Kill(this) does not stop them.
                DOTween.To(() => s.color, x => s.color = x, LevelManager.spriteColor(s), 0.2f).SetEase(Ease.Linear).OnComplete(() => { });
            }
            else
            {
                DOTween.To(() => s.color, x => s.color = x, LevelManager.spriteColor(s), 0.2f).SetEase(Ease.Linear);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // An empty id never links, and once a trigger is found the search stops for good.
        if (trigger == null && id != string.Empty)
        {
            foreach (SerialLampTrigger t in LevelManager.instance.m_serial_lamps)
            {
                // Every matching trigger gets this machine, but the field keeps only the last
                // match in list order.
                if (t.id == id)
                {
                    trigger = t;
                    t.machine = this;
                }
            }
        }
    }
}
