using UnityEngine;
using DG.Tweening;

/// <summary>
/// Follows the hero's animated sprite in x and y while keeping its own z for draw order.
/// </summary>
public class FollowRepin : MonoBehaviour {

	private RepinAnimation repin;
	// Use this for initialization
	void Start () {
		repin=Repin.inst.repin_walk.m_repin_animation;
    }

	// Update is called once per frame
	void Update () {
		this.transform.position=new Vector3(repin.m_animated_sprite.transform.position.x,repin.m_animated_sprite.transform.position.y,this.transform.position.z);
	}
}
