/*
 * Keeps one static InputLayer reference, set by inst(); Activate, Start and Select each just
 * return true.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InputLayer {
    
    /// <summary>
    /// Stays null until inst() runs, and each later call replaces it with the calling object.
    /// </summary>
    public static InputLayer instance;	
		
		public InputLayer inst(){
			instance = this;
            return instance;
		}
		
        public bool Activate()
        {
            return true;
        }

        public bool Start()
        {
            return true;
        }

        public bool Select()
        {
            return true;
        }	
		
		
}
