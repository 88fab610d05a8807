/*
 * Plays an OSF prefab one stage at a time. play gathers every object tagged OSFStage. Update then
 * watches each stage's longest tween and starts the next stage when that tween ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

[Serializable]
public class OSFPrefabBase : MonoBehaviour
{
    List<OSFStage> stages = new List<OSFStage>();

    public void play()
    {
        // Found stages are appended to any stages already in the list and play in the order the
        // search returns them.
        GameObject[] stageList = GameObject.FindGameObjectsWithTag("OSFStage");
        for (int i = 0; i < stageList.Length; ++i)
        {
            stages.Add(stageList[i].GetComponent<OSFStage>());
        }
        current_stage = -1;
        stepAction();
    }

    int current_stage = -1;
    Tweener longest_tween = null;

    void stepAction()
    {
        Debug.Log("Step stage " + stages.Count);
        current_stage++;
        if (current_stage < stages.Count)
        {
            OSFStage stage = stages[current_stage];
            longest_tween = stage.play();
        }
    }

    void Start() {	
	}
	
	/// <summary>
	/// Moves to the next stage once longest_tween has finished.
	/// </summary>
	void Update () {
	    // A stage that returns no tween leaves longest_tween null, so stepping stops at that
	    // stage.
	    if(longest_tween != null && (!longest_tween.IsActive() || longest_tween.IsComplete())) {
            longest_tween = null;
            stepAction();
        }
	}

    public void newStage()
    {
        // Destroyed stages compare equal to null in Unity, so they are dropped before the count
        // names the new stage, e.g. 'Stage 2' when two remain.
        stages.RemoveAll(item => item == null);
        GameObject stageGo = new GameObject();
        stageGo.name = "Stage " + stages.Count;
        stageGo.transform.parent = this.transform;
        OSFStage stage = stageGo.AddComponent<OSFStage>();
        stage.osf_base = this;
        stageGo.tag = "OSFStage";
    }
}
