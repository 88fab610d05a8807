/*
 * Stores the grid's layers as three parallel lists of keys, depths and tile lists, where one index
 * names one layer, and looks layers up by name and tiles by index. Layers are found by linear
 * search on the keys, and the other lists are indexed with that result, so every add or remove
 * must change all three at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TileDataContainer
{
    public string name = "";
    public List<string> tile_data_layer_keys = new List<string>();
    public List<int> tile_data_layer_depth = new List<int>();
    public List<List<TileData>> tile_data_layer_value = new List<List<TileData>>();

    public TileDataContainer()
    { 
    }

    public int indexFromLayer(string a_layer)
    {
        for (int i = 0; i < tile_data_layer_keys.Count; ++i)
        {
            if (tile_data_layer_keys[i] == a_layer)
            {
                return i;
            }
        }

        return -1;
    }

    private void updateDepth()
    {
        // Seeds a single 0 when layers exist but no depths were stored.
        if (tile_data_layer_keys.Count > 0 && tile_data_layer_depth.Count == 0)
        {
            tile_data_layer_depth.Add(0);
        }
    }

    public int depthFromLayer(string a_layer)
    {
        if (tile_data_layer_depth.Count == 0)
        {
            updateDepth();
        }

        for (int i = 0; i < tile_data_layer_keys.Count; ++i)
        {
            if (tile_data_layer_keys[i] == a_layer)
            {
                return tile_data_layer_depth[i];
            }
        }

        Debug.Log("NO DEPTH");
        return -1;
    }

    public bool hasLayer(string a_layer)
    {
        for (int i = 0; i < tile_data_layer_keys.Count; ++i)
        {
            if (tile_data_layer_keys[i] == a_layer)
            {
                return true;
            }
        }

        return false;
    }

    public TileData tileFromIndex(int a_x, int a_y, string a_layer)
    {
 

        if (!hasLayer(a_layer))
        {
            return null;
        }

        int index = indexFromLayer(a_layer);

        // Returns the first tile at that index, so a later duplicate is never found; null for a
        // missing layer or index.
        foreach (TileData _tile_data in tile_data_layer_value[index])
        {
            if (_tile_data.tile_index.x == a_x && _tile_data.tile_index.y == a_y)
            {
                return _tile_data;
            }
        }

        return null;
    }

    public void addTile(string a_layer, TileData a_tile_data)
    {
        int index = indexFromLayer(a_layer);

        // A missing layer silently drops the tile, and nothing stops a second tile at an index
        // already used.
        if (index != -1)
        {
            tile_data_layer_value[index].Add(a_tile_data);
        }
    }

    public void removeUnused()
    {
        int removedCount = 0;
        int keptCount = 0;
        foreach (List<TileData> _tile_data_list in tile_data_layer_value)
        {
            // Walking backwards keeps RemoveAt from shifting tiles not yet visited.
            for (int i = _tile_data_list.Count-1; i >= 0; --i)
            {
                if (_tile_data_list[i].isUnused())
                {
                    _tile_data_list.RemoveAt(i);
                    ++removedCount;
                }
                else
                {
                    ++keptCount;
                }
            }
        }
        Debug.Log("Removed unused tiles, removed:" + removedCount + " saved" + keptCount);
    }

    public void updateTileDataPosition()
    {
        foreach (List<TileData> _tile_data_list in tile_data_layer_value)
        {
            for (int i = 0; i < _tile_data_list.Count; ++i)
            {
                // Covers every layer, not just the one that was shifted.
                _tile_data_list[i].calculate_postion();
            }
        }
    }
}
