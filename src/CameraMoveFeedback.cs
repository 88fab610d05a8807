/*
 * Gathers every tk2dSprite on this object and its children into the sprites list at start; nothing
 * runs per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMoveFeedback : MonoBehaviour {

    public List<tk2dSprite> sprites = new List<tk2dSprite>();

    private void Start () {
        tk2dSprite[] all_sprites = GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite current in all_sprites)
        {
            sprites.Add(current);
        }
    }

    private void Update () {
	
	}
}
