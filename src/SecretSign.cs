/*
 * Holds a sign's on flag; turning it on lets every listed bell activate, while turning it off
 * leaves the bells unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecretSign : MonoBehaviour
{
	private 			bool 				is_on 				= false;
	
	public				float 				scale 				= 1f;
	
	public				string 				id 					= string.Empty;
	public				List<BellAutomatic> activate_bells 		= new List<BellAutomatic>();
	
	public bool isOn {
		get{ return is_on; }
		set{ 
			is_on = value; 
			if(value) {
				foreach( BellAutomatic ba in activate_bells )
					ba.canActivate = true;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{		
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
}
