/*
 * Fades a sprite when LevelManager activates it. Every instance registers in LevelManager's
 * m_fade_sprites at Start. activate either updates camera bounds, hands off to a callback, or
 * tweens alpha toward a target chosen from the current alpha.
 */
using UnityEngine; 
using DG.Tweening; 
using System; 

public class Fade : MonoBehaviour
{
    public string name = string.Empty; 
    public float  time = 1f;
    public bool  permanent; 
    public bool  camera_bounds; 
    public float max_alpha = 1f;
    /// <summary>
    /// -1 means unlimited; 2 allows two fades, after which 0 blocks further calls.
    /// </summary>
    public int max_numbers = -1; 
    public bool hasFadeHalf; 
    public float delay; 
    public GameObject camera_bounds_camera_to; 

    bool hasChanged; 
    public bool force_positive;
    public bool disableOnComplete; 

    [HideInInspector] 
    public bool shouldReturnOnCallback = true;  
    [HideInInspector]
    public Action callback; 

	void Start () 
	{
        LevelManager.instance.m_fade_sprites.Add(this);
	}
	
    void Update()
    {
    }

    public void updateCameraBounds()
    {
        LevelManager.instance.camera().updateScreenBounds(gameObject);
        if(camera_bounds_camera_to != null)
        {
            LevelManager.instance.camera().followObject(camera_bounds_camera_to,true);
        }
    }

    public void activate(float a_delay = 0f)
    {
        if(camera_bounds)
        {
            updateCameraBounds();
            return;
        }

        // Reads as (permanent and already faded) or the count used up.
        if(permanent && hasChanged || max_numbers == 0)
        {
            return;
        }

        if(callback != null)
        {
            callback();
            if(shouldReturnOnCallback)
            {
                return; 
            }
        }

        if(max_numbers != -1)
        {
            max_numbers--;
        }

        hasChanged = true; 
        tk2dSprite sprite = GetComponent<tk2dSprite>();

        if(sprite == null) 
        {
            Debug.Log("sdsd");
        }
        // Picks the target alpha. With max_alpha 1: 0.8 goes to 0, 0.3 goes to 1, and 0.3 with
        // hasFadeHalf goes to 0.5. Exactly 0.5 stays at max_alpha.
        float alpha = max_alpha;

        if(!force_positive)
        {
            if(hasFadeHalf)
            {
                if(sprite.color.a < max_alpha*0.5f)
                {
                    alpha= 0.5f;
                }
            }
            if(sprite.color.a > max_alpha*0.5f)
            {
                alpha= 0.0f;
            }
        }

        // force_positive also forces white. A zero a_delay falls back to the delay field.
        sprite.DOColor(new Color(force_positive ? 1f : sprite.color.r, force_positive ? 1f : sprite.color.g,force_positive? 1f : sprite.color.b,alpha), time).SetEase(Ease.Linear).SetDelay(a_delay == 0 ? delay : a_delay).OnComplete(()=>
        {
            if(disableOnComplete)
            {
                gameObject.SetActive(false);
            }
        });

    }
}
