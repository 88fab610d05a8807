using UnityEngine;

/// <summary>
/// Every callback is empty apart from a log line in Start.
/// </summary>
public class GazePoint : MonoBehaviour {
	

		public void Awake ()
		{
        
      
		}
		// Use this for initialization
		void Start () 
		{
			Debug.Log("Starting gazePoint");
		}
		
		public void OnEnable()
		{
           
		}
		
		public void OnDisable()
		{
        
		}
		
		public void OnApplicationQuit()
		{
        
		}

		// Update is called once per frame
		public void Update () 
		{

		}
		
}
