/*
 * Drives a door switch's sprites. A repeating idle pulse steps through the idle sprites one after
 * another, and the outer circle changes colour when highlighted. open and unlock stop the pulse,
 * fade the first half of the idle sprites and play the animator. Start also adds one Fade per
 * layer name, optionally wired to toggleActive. All colour changes are DOTween tweens toward
 * colours from LevelManager.spriteColor.
 */
using UnityEngine; 
using System.Collections.Generic; 
using System; 
using DG.Tweening;
public class DoorSwitchHalf : MonoBehaviour
{
    private tk2dSpriteAnimator m_animator; 
    public Tweener outer_circle_tween;
    public Tweener inner_circle_tween; 
    /// <summary>
    /// Stepped through in order by updateIdle, which indexes it without checking for emptiness, so
    /// it needs at least one entry whenever the pulse runs.
    /// </summary>
    public List<tk2dSprite> idle = new List<tk2dSprite>(); 
    public tk2dSprite outer_circle; 
    public tk2dSprite inner_circle; 
    public bool isActive = true; 
    public bool unlocked; 
    public List<string> layers = new List<string>(); 
    public bool useCallback; 

    Tweener idle_tween;

    /// <summary>
    /// Starts at -1 so the first updateIdle call moves it to index 0.
    /// </summary>
    private int m_current_idle = -1; 
    private bool isHighlighting; 

    private void Start()
    {
        // Cache the animator for later.
        m_animator = GetComponent<tk2dSpriteAnimator>();

        if(isActive)
        {
            updateIdle();
        }

        foreach(string _name in layers)
        {
            Fade _fade = gameObject.AddComponent<Fade>();
            _fade.name = _name;
            _fade.time = 1f; 
            if(useCallback)
            {
                // With its default shouldReturnOnCallback, Fade runs this callback instead of its
                // own alpha tween, so fading this layer only toggles the switch's pulse.
                _fade.callback = toggleActive;
            }
        }
    }

    public void highlight(bool a_highlight)
    {
        // Tweens only when the state changes: turning highlight on does nothing once unlocked,
        // while turning it off always reverts the outer circle.
        if(a_highlight && !isHighlighting && !unlocked)
        {
            outer_circle_tween = outer_circle.DOColor(LevelManager.spriteColor(outer_circle), 1f).SetEase(Ease.Linear);
        }
        else if(!a_highlight && isHighlighting)
        {
            outer_circle_tween = outer_circle.DOColor(LevelManager.spriteColor(outer_circle,true), 1f).SetEase(Ease.Linear);
        }

        isHighlighting = a_highlight;
    }

    public void toggleActive()
    {
        isActive = !isActive; 
        if(isActive)
        {
            updateIdle();

            // FADE IN
            tk2dBaseSprite _sprt = m_animator.Sprite;
            _sprt.DOColor(LevelManager.spriteColor(_sprt), 1f).SetEase(Ease.Linear);
        }
        else
        {
            // FADE OUT

            // KILL IDLE TWEEN INITIALY 
            idle_tween.Kill(); 

            tk2dBaseSprite _sprt = m_animator.Sprite;
            _sprt.DOColor(LevelManager.spriteColor(_sprt, true), 1f).SetEase(Ease.Linear);

            for(int i = 0; i < idle.Count; i++)
            {
                _sprt = idle[i];
                _sprt.DOColor(LevelManager.spriteColor(_sprt, true), 1f).SetEase(Ease.Linear);
            }

        }
    }

    public void updateIdle()
    {
        // Advances and wraps; with three idle sprites the index runs 0, 1, 2, 0, and so on.
        m_current_idle++; 
        if(m_current_idle == idle.Count)
        {
            m_current_idle = 0;
        }

        tk2dSprite _sprt = idle[m_current_idle];

        // Each sprite flips between the two spriteColor results depending on whether its alpha is
        // below half. OnComplete then starts the next sprite, so the pulse keeps going until
        // idle_tween is killed.
        if(_sprt.color.a < 0.5f)
        {
            idle_tween = _sprt.DOColor(LevelManager.spriteColor(_sprt), 2f).SetEase(Ease.Linear).OnComplete(updateIdle);
        }
        else
        {
            idle_tween = _sprt.DOColor(LevelManager.spriteColor(_sprt, true), 2f).SetEase(Ease.Linear).OnComplete(updateIdle);
        }
    }

    void Update()
    {
    }

    public void removeLock()
    {
        outer_circle_tween = outer_circle.DOColor(LevelManager.spriteColor(outer_circle, true), 0.75f).SetEase(Ease.Linear);
        inner_circle_tween = inner_circle.DOColor(LevelManager.spriteColor(inner_circle, true), 0.75f).SetEase(Ease.Linear);
    }

    public void open()
    {
        idle_tween.Kill();
        // Covers the first half, rounded up: with 5 idle sprites, i runs 0, 1, 2 because 2 < 2.5.
        for(var i = 0; i < idle.Count*0.5f; i++)
        {
            tk2dSprite _sprt = idle[i];
            _sprt.DOColor(LevelManager.spriteColor(_sprt, true), 0.1f).SetEase(Ease.Linear);
        }
        m_animator.Play();
        unlocked = true;
    }

    public void unlock()
    {
        open();

        unlocked = true;
        // Stops any running highlight tween before both circles are retargeted to their plain
        // spriteColor.
        outer_circle_tween.Kill();

        if(inner_circle_tween != null)
        {
            inner_circle_tween.Kill();
        }

        outer_circle_tween = outer_circle.DOColor(LevelManager.spriteColor(outer_circle), 1f).SetEase(Ease.Linear);
        inner_circle_tween = inner_circle.DOColor(LevelManager.spriteColor(inner_circle), 1f).SetEase(Ease.Linear);

    }
}
