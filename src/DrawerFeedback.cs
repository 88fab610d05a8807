/*
 * Registers itself with LevelManager under door_name. When activated, it shows an opaque sprite
 * that rises half a unit and then fades away.
 */
using UnityEngine; 
using DG.Tweening;

public class DrawerFeedback : MonoBehaviour
{
    tk2dSprite sprt; 

    public string door_name = string.Empty; 

	void Start () 
	{
        LevelManager.instance.m_drawer_feedback.Add(door_name,this);
        sprt     = GetComponent<tk2dSprite>(); 
	}
	
    void Update()
    {

    }

    public void activate()
    {
        sprt.color = new Color(1f,1f,1f,1f);
        transform.DOLocalMoveY(0.5f, 1f).SetRelative(true).SetEase(Ease.Linear);
        // The colour was just set to white, so this fades to transparent white. It starts after
        // the 1 s rise.
        sprt.DOColor(new Color(sprt.color.r,sprt.color.g,sprt.color.b,0f), 1.5f).SetEase(Ease.Linear).SetDelay(1f);
    }
}
