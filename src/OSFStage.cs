/*
 * Runs one stage. play starts every action on this object at once, each on the sprite found by its
 * sprite_name, and returns the tween with the longest duration so OSFPrefabBase knows when the
 * stage is over.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

[Serializable]
public class OSFStage : MonoBehaviour
{
    public OSFPrefabBase osf_base;
    public List<OSFActionBase> actions = new List<OSFActionBase>();

    List<Tweener> tweens = new List<Tweener>();

    void Start()
    {

    }

    void Update()
    {

    }

    public Tweener play()
    {
        OSFActionBase[] actionsInChildren = this.GetComponents<OSFActionBase>();
        for (int i = 0; i < actionsInChildren.Length; ++i) {
            this.actions.Add(actionsInChildren[i]);
        }

        Debug.Log("Play Action " + actions.Count);
        tweens.Clear();
        Tweener longestTween = null;
        float biggestDuration = -1;
        for (int i = 0; i < actions.Count; ++i) {
            // GameObject.Find returns null when no object has that name, so an unmatched sprite
            // name throws here.
            tk2dSprite sprite = GameObject.Find(actions[i].sprite_name).GetComponent<tk2dSprite>();
            Tweener tween = actions[i].play(sprite);
            tweens.Add(tween);
            // On a tie the earlier action is kept; e.g. durations 1, 2, 2 return the second
            // action's tween.
            if (biggestDuration == -1 || actions[i].duration > biggestDuration) {
                biggestDuration = actions[i].duration;
                longestTween = tweens[tweens.Count -1];
            }
        }
        return longestTween;
    }

    public void newAction(string a_action_type) {

    }
}
