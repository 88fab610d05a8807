/*
 * On dark levels, switches every tk2dSprite under this object, inactive ones included, to the lit
 * shader at Start and back at quit. setShader loads by name from Resources and does nothing if it
 * isn't found.
 */
using UnityEngine;

public class LitObject : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if(LevelManager.instance.m_dark_level){
			setShader("LitPremulVertexColor");
		}
	}
	
	public void OnApplicationQuit(){
			if(LevelManager.instance.m_dark_level){
				setShader("PremulVertexColor");
			}
	}
	
	public void setShader(string a_shader){
		// set the shader
		Shader ts = Resources.Load(a_shader, typeof(Shader)) as Shader;
		if (ts != null)
		{
			// lit sprites
			tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>(true); // include inactive
			foreach (tk2dSprite sprite in sprites) 
			{
				sprite.GetComponent<Renderer>().material.shader = ts;
			}
		}
	}
}
