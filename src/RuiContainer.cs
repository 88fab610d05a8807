/*
 * Returns the inspector-set foods array as a new array, copying the items into a cached list the
 * first time getListFoods finds that list empty.
 */
using UnityEngine;
using System.Linq;

public class RuiContainer : MonoBehaviour {
	public string[] foods = new string[]{"ramen","chicken burger","tempura","curry","sausage"};
	private System.Collections.Generic.List<string> list_foods=new System.Collections.Generic.List<string>();
	
	// Use this for initialization
	void Start () {
	}
	public string[] getListFoods () {
		if (list_foods.Count==0) {
			for (int i=0;i<foods.Length;i++) {
				list_foods.Add (foods[i]);
			}
		}
		return list_foods.ToArray();
	}
	// Update is called once per frame
	void Update () {
	
	}
}
