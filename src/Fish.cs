using UnityEngine;
using DG.Tweening;

public class Fish : MonoBehaviour {

	// Use this for initialization
	void Start () {
        move();
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void move()
    {
        // Relative move, restarted from its own completion, so the fish drifts left 0.5 units
        // every 2 seconds forever.
        transform.DOMove(new Vector3(-0.5f, 0.0f, 0.0f), 2.0f).SetRelative().SetEase(Ease.Linear).OnComplete(move);
    }
}
