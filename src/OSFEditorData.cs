/*
 * Keeps an editor-side list of OSF prefab names inside a serializable container, with lookup by
 * index, copying to an array, and adding or removing by name.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

[Serializable]
public class OSFEditorDataContainer
{
    public List<string> m_osf_prefabs = new List<string>();
}

[Serializable]
public class OSFEditorData : MonoBehaviour
{
    public tk2dSpriteCollectionData sprite_data;
    public OSFEditorDataContainer container = new OSFEditorDataContainer();
    
    public string prefabNameFromIndex(int a_index)
    {
        // Throws when the index is outside 0 to Count - 1.
        return container.m_osf_prefabs[a_index];
    }

    public string[] prefabList() {
        string[] list = new string[container.m_osf_prefabs.Count];
        for (int i = 0; i < container.m_osf_prefabs.Count; ++i)
        {
            list[i] = container.m_osf_prefabs[i];
        }
        return list;
    }

    public void addOSF(string a_name)
    {
        container.m_osf_prefabs.Add(a_name);
    }

    public void removeOSF(string a_name)
    {
        // Remove drops only the first matching name; a name that is absent leaves the list
        // unchanged.
        container.m_osf_prefabs.Remove(a_name);
    }
}
