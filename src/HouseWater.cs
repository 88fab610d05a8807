/*
 * Moves this object to house_to over eight seconds while the camera rumbles. The move fades the
 * water sprite out as it starts, and on arrival it ends the rumble and its sound. It then pushes
 * every foreground sprite 110 units back along z. show() first sends a callback along the repin
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HouseWater : MonoBehaviour
{
  public GameObject house_to;
  public tk2dSprite water;
  public List<tk2dSprite> foregrounds = new List<tk2dSprite>();
  
  void Start()
  {
    
  }

  void Update()
  {
    
  }
  
  public void show()
  {
    Repin.inst.repin_walk.m_repin_path.doCallback("callback:butterfly:butterflyBox");
    LevelManager.instance.playSound("waterhouse_rumble");
        LevelManager.instance.camera().rumble = true;
    transform.DOMove(house_to.transform.position, 8.0f).SetEase(Ease.Linear).SetDelay(0.0f).OnStart(() => {
        // The water's alpha reaches zero within the first second of the eight-second move.
        DOTween.To(() => water.color, x => water.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.Linear);
    }).OnComplete(() => {
        LevelManager.instance.playSound("RumbleEnd");
        LevelManager.instance.camera().rumble = false;
        LevelManager.instance.fadeOutAllOfSound("waterhouse_rumble", 0.2f);
        for (int i = 0; i < foregrounds.Count; i++) {
          // Only z changes; x and y of each foreground stay as they were.
          foregrounds[i].transform.position = new Vector3(foregrounds[i].transform.position.x, foregrounds[i].transform.position.y, foregrounds[i].transform.position.z - 110);
        }
    });
  }
}
