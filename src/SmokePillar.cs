/*
 * Plays a smoke pillar sequence, then turns every "Mist"-tagged spawner black and tries to resume
 * Repin's path. In animate, a 1 s zero-distance move works as a delay. After it, the child sprite
 * fades (2 s) run alongside a 15 s eased move to to_position, and the mist and path work runs when
 * that move completes. animators is filled in Start, so animate relies on Start having run.
 */
using UnityEngine;
using DG.Tweening;
using DG;

public class SmokePillar : MonoBehaviour
{
	public GameObject to_position;
	public tk2dSpriteAnimator[] animators;

	// Use this for initialization
	void Start ()
    {
        animators = GetComponentsInChildren<tk2dSpriteAnimator>();
	}
	
    public void animate()
    {
        // A relative move by zero changes nothing and only waits 1 s before the callback.
        transform.DOMove(new Vector3(0, 0, 0), 1f).SetRelative().OnComplete(
            () =>
            {
                foreach (tk2dSpriteAnimator a in animators)
                {
                    tk2dBaseSprite s = a.Sprite;
                    // Each animator's sprite fades to opaque white over 2 s while the pillar
                    // travels.
                    DOTween.To(() => s.color, x => s.color = x, new Color(1f, 1f, 1f, 1f), 2f).SetEase(Ease.Linear);
                }

                transform.DOMove(to_position.transform.position, 15f).SetEase(Ease.InOutSine).OnComplete(() =>
                    {
                        GameObject[] w = GameObject.FindGameObjectsWithTag("Mist");

                        for (int i = 0; i < w.Length; i++)
                        {
                            // Spawners not started on wake are given a black colour and fired, and
                            // those already started are recoloured in place through setRGBColor.
                            if (!w[i].GetComponent<WaterParticleSpawner>().startOnWakeUp)
                            {
                                w[i].GetComponent<WaterParticleSpawner>().rgb_color = new Color(0f, 0f, 0f);
                                w[i].GetComponent<WaterParticleSpawner>().fire();
                            }
                            else
                            {
                                w[i].GetComponent<WaterParticleSpawner>().setRGBColor(new Color(0f, 0f, 0f), false);
                            }
                        }

                        // Repin switches to traverse only when handleBasic reports success.
                        if (Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
                        {
                            Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                        }
                    }
                );
            }
        );
    }

	// Update is called once per frame
	void Update ()
    {
	}
}
