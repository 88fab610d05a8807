/*
 * Repeatedly floats the object upward by a random 1 to 3 units over about a second while fading
 * its sprite in and then out, snapping back to its start position after each rise. move must be
 * called once from outside. That first call only schedules the real start after a random 0 to 4
 * second delay, and each later call reschedules itself with Invoke.
 */
using UnityEngine;
using DG.Tweening;

public class Static : MonoBehaviour {
    public tk2dSprite sprite;
    public Vector3 start_pos = new Vector3();

    private bool first = true;
	void Start () {
        start_pos = transform.position;
        sprite = GetComponent<tk2dSprite>();
	}
	
    public void move()
    {
        if(first)
        {
            Invoke("move", Random.Range(0.0f, 4.0f));
            first = false;
            return;
        }

        float time = Random.Range(0.8f, 1.2f);

        // The fade-out lasts 0.5 s and ends with the rise: with time 1.0 it starts after 0.5 s.
        DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 0.0f), 0.5f).SetEase(Ease.Linear).SetDelay(time-0.5f);
        transform.DOLocalMoveY(Random.Range(1.0f, 3.0f), time).SetRelative().SetEase(Ease.Linear).OnStart(() =>
        { 
            // Fades to full opacity when the rise begins.
            DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 1), 0.5f).SetEase(Ease.Linear);
        }).OnComplete(() => 
        {
            // Snaps back to the world position captured in Start.
            transform.position = start_pos;
        }); 
        // The next cycle is scheduled for the moment this rise ends.
        Invoke("move", time);
    }
	
	void Update () {
	    
	}
}
