/*
 * Makes an object follow another object's position plus an offset, with an option to pin each axis
 * to its starting value. Start picks the followed object and the offset once, and Update rewrites
 * the position every frame.
 */
using UnityEngine;
using DG.Tweening;

public class FixedPosition : MonoBehaviour {

	public bool fixed_y = false;
	public bool fixed_x = false;
    public bool fixed_z = false;
    public GameObject follow_position;
    public GameObject follow_position_fallback;
	private Vector3 start_position = new Vector3();
	public bool offset = false;
	public Vector3 start_offset = new Vector3();
	// Use this for initialization
	void Start () {
        // The fallback replaces a primary target that is missing or inactive at start; later
        // activity changes are not checked again.
        if (follow_position_fallback != null)
        {
            if (follow_position == null || follow_position.activeSelf == false)
            {
                follow_position = follow_position_fallback;
            }
        }

		if (offset)
        {
			// Measured in x and y only, and it overwrites the inspector value; follow_position
			// must be non-null here or this throws.
			start_offset=new Vector3(this.transform.position.x-follow_position.transform.position.x,this.transform.position.y-follow_position.transform.position.y,0.0f);
		}

		start_position=this.transform.position;
	
	}

	void Update () {

        if (follow_position != null)
        {
            transform.position = follow_position.transform.position + start_offset;
        }

		if (fixed_x)
        {
			// Pinned axis keeps start position plus offset, while the other axis keeps the
			// followed position, which already includes the offset.
			transform.position=new Vector3(start_position.x+start_offset.x,this.transform.position.y,this.transform.position.z);
		}
        if (fixed_y)
        {
			transform.position=new Vector3(this.transform.position.x,start_position.y+start_offset.y,this.transform.position.z);
		}
        if (fixed_z)
        {
			// The z pin uses the start value alone, because start_offset.z is not added.
			transform.position=new Vector3(this.transform.position.x,this.transform.position.y,start_position.z);
		}
	
	}
}
