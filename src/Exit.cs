/*
 * When fade_out is off, makes the sprite invisible at Start by zeroing its alpha while keeping its
 * colour.
 */
using UnityEngine; 

public class Exit : MonoBehaviour
{
    public string exit_name = string.Empty; 
    public bool fade_out = true; 

	void Start () 
	{
        if(!fade_out)
        {
            GetComponent<tk2dSprite>().color = new Color(GetComponent<tk2dSprite>().color.r,GetComponent<tk2dSprite>().color.g,GetComponent<tk2dSprite>().color.b,0f);
        }
    }
	
    void Update()
    {
    }
}
