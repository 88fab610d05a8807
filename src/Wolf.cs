using UnityEngine;

public class Wolf : MonoBehaviour
{
public tk2dSpriteAnimator m_animator;

	// Use this for initialization
	void Start ()
	{
		m_animator = GetComponent<tk2dSpriteAnimator> ();
		// LevelManager.instance must already exist when Start runs.
		LevelManager.instance.m_wolf.Add (m_animator);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
