/*
 * Builds a lookup from the text before the first colon of each block_layer_id entry to the parts
 * after it, filled once in Start and read through layerFromId.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockData : MonoBehaviour
{
    public List<string> block_layer_id = new List<string>();
    private Dictionary<string, List<string>> block_layer_data= new Dictionary<string, List<string>>();
    // Start is called before the first frame update
    void Start()
    {
        // "a:b:c" adds "b" and "c" under key "a"; an entry without a colon adds nothing, and a
        // repeated key keeps appending to the same list.
        foreach (string i in block_layer_id)
        {
            string[] l = i.Split(':');
            for (int j=1; j<l.Length; j++)
            {
                if (!block_layer_data.ContainsKey(l[0])) 
                { 
                    block_layer_data.Add(l[0], new List<string>());
                    block_layer_data[l[0]].Add(l[j]);
                }
                else
                {
                    block_layer_data[l[0]].Add(l[j]);
                }
            }
        }
    }

    public List<string> layerFromId(string a_id)
    {
        // Hands back the stored list itself, or null for an unknown id or before Start has run.
        if (block_layer_data.ContainsKey(a_id))
        {
            return block_layer_data[a_id];
        }
        else
        {
            return null;
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
