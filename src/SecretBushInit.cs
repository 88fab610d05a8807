using UnityEngine;

public class SecretBushInit : MonoBehaviour
{
	public GameObject 	m_left_flipped;
	public GameObject 	m_right_flipped;
	
	// Use this for initialization
	void Start ()
	{
		// Only "right" or "left" activate an object; any other value leaves both as they are.
		if(Save.GetString("flipped",string.Empty ) == "right") {
			m_right_flipped.SetActive(true);
		} else if( Save.GetString("flipped",string.Empty ) == "left") {
			m_left_flipped.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
}
