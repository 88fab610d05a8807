/*
 * Keeps an isometric level grid made of named layers, each a list of TileData in a
 * TileDataContainer whose key, tile and depth lists stay aligned by index. createTiles adds a
 * missing layer, fills an x_size by y_size block of tiles and makes that layer current;
 * updateTiles shifts the current layer's tiles, fills the gaps and recomputes positions.
 * current_layer selects the layer that getTileData searches and OnDrawGizmos draws. OnDrawGizmos
 * builds "base_layer" when the container is empty, so the grid fills as soon as the scene view
 * draws it.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Grid : MonoBehaviour
{ 
    public GameObject sceneCamObj;

    /// <summary>
    /// Set by setMarked and drawn larger by OnDrawGizmos, which matches it by tile_index alone, so
    /// the highlight falls on the same index in whichever layer is current.
    /// </summary>
    public TileData m_marked_tile;
    public float y_size = 60;
    public float x_size = 60;
    public Vector2 pos = new Vector2(0.0f, 0.0f);

    public TileDataContainer tile_data_container = new TileDataContainer();

    /// <summary>
    /// Each entry is a name that TileData.setObjectType and getObjectType accept; other strings are
    /// ignored there.
    /// </summary>
    public string[] object_types = { "start", "goal", "solid", "target", "block", "bridge", "upper", "ladder", "block_tile", "gate_door", "single_linked" };
    /// <summary>
    /// Tiles store a step sound by name; the two helpers below convert between an index here and
    /// that name, and index 0, "basic", is TileData's default.
    /// </summary>
    public string[] step_types = { "basic", "stone", "wood", "grass", "water", "gravel", "carpet", "metal", "cave", "wood floor" };
    public string[] lightning_types = { "normal", "shadow", "fire" };

    /// <summary>
    /// Set by createTiles, removeLayer and setCurrentLayerIndex.
    /// </summary>
    public string current_layer = "";

    public string stepSoundFromIndex(int a_index)
    {
        // Returns step_types[a_index] for any index in range; a negative or too-large index falls
        // through to "".
        for (int i = 0; i < step_types.Length; ++i)
        {
            if (i == a_index)
            {
                return step_types[i];
            }
        }

        return "";
    }

    public int stepSoundFromName(string a_name)
    {
        // Exact, case-sensitive match, e.g. "stone" gives 1 but "Stone" gives -1.
        for (int i = 0; i < step_types.Length; ++i)
        {
            if (step_types[i] == a_name)
            {
                return i;
            }
        }

        return -1;
    }


    public string lightningFromIndex(int a_index)
    {
        for (int i = 0; i < lightning_types.Length; ++i)
        {
            if (i == a_index)
            {
                return lightning_types[i];
            }
        }

        return "";
    }

    public int lightningFromName(string a_name)
    {
        for (int i = 0; i < lightning_types.Length; ++i)
        {
            if (lightning_types[i] == a_name)
            {
                return i;
            }
        }

        return -1;
    }

    public bool addLayer(string a_layer_name)
    {
        // createTiles with its default overwrite adds a full set of tiles without checking for
        // existing ones, so an existing name is rejected here rather than having every tile
        // duplicated.
        if (tile_data_container.hasLayer(a_layer_name))
        {
            return false;
        }

        createTiles(a_layer_name);
        return true;
    }

    public bool removeLayer(string a_layer_name)
    {
        // Refuses to remove the last remaining layer.
        if (tile_data_container.tile_data_layer_value.Count == 1)
        {
            return false;
        }

        int index = tile_data_container.indexFromLayer(a_layer_name);

        if (index != -1)
        {
            // All three lists are cut at the same index to keep them aligned.
            tile_data_container.tile_data_layer_keys.RemoveAt(index);
            tile_data_container.tile_data_layer_value.RemoveAt(index);
            tile_data_container.tile_data_layer_depth.RemoveAt(index);
        }

        // Falls back to the first layer even when a_layer_name was not found, and the method still
        // returns true in that case.
        current_layer = tile_data_container.tile_data_layer_keys[0];

        return true;
    }

    public string[] getLayerNames()
    {
        string[] _names = new string[tile_data_container.tile_data_layer_keys.Count];

        int i = 0;
        foreach (string _key in tile_data_container.tile_data_layer_keys)
        {
            _names[i] = _key;
            ++i;
        }

        return _names;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setDepthData()
    {
        // Copies each layer's depth onto all its tiles; the depth list needs an entry per key,
        // which createTiles adds for each new layer.
        for (int i = 0; i < tile_data_container.tile_data_layer_keys.Count; ++i)
        {
            int depth = tile_data_container.tile_data_layer_depth[i];

            foreach (TileData _tile_data in tile_data_container.tile_data_layer_value[i])
            {
                _tile_data.depth = depth;
            }
        }
    }

    public void updateTiles(int a_move_x, int a_move_y)
    {
        // With overwrite off, existing tiles are shifted by the offset and only indices left
        // without a tile get a new one.
        createTiles(current_layer, false, a_move_x, a_move_y);

        // move changes only tile_index, so positions on every layer are rebuilt from their indices
        // afterwards.
        tile_data_container.updateTileDataPosition();
    }

    public void setCurrentLayerIndex(int a_index)
    {
        string[] _layer_names = getLayerNames();

        for (int i = 0; i < _layer_names.Length; ++i)
        {
            if (i == a_index)
            {
                current_layer = _layer_names[i];
            }
        }
    }

    public int getCurrentLayerIndex()
    {
        string[] _layer_names = getLayerNames();

        for (int i = 0; i < _layer_names.Length; ++i)
        {
            if (_layer_names[i] == current_layer)
            {
                return i;
            }
        }

        // A current_layer that names no layer also gives 0, the same as the first layer.
        return 0;
    }

    /// <summary>
    /// New tiles get x from 0 to x_size-1 and y from 1 to y_size, because y is computed as y_size -
    /// i.
    /// </summary>
    void createTiles(string a_layer_name, bool a_overwrite = true, int a_move_x = 0, int a_move_y = 0)
    {
        int index = tile_data_container.indexFromLayer(a_layer_name);

        if (index == -1)
        {
            Debug.Log("Adding layer " + a_layer_name);
            tile_data_container.tile_data_layer_keys.Add(a_layer_name);
            tile_data_container.tile_data_layer_value.Add(new List<TileData>());
            tile_data_container.tile_data_layer_depth.Add(0);
        }

        // Any negative offset, or zero in both directions, skips the shift.
        if (a_move_x >= 0 && a_move_y >= 0 && (a_move_x > 0 || a_move_y > 0))
        {
            // Walking from high to low indices means a tile moved to a higher index has already
            // been passed and is not moved twice; e.g. with a_move_x 1, the tile at x 59 goes to
            // 60 before x 58 goes to 59.
            for (int i = (int)y_size - 1; i > -1; --i)
            {
                for (int j = (int)x_size - 1; j > -1; --j)
                {
                  
                    TileData _tile_data = tile_data_container.tileFromIndex(j, i, a_layer_name);

                    if (_tile_data != null)
                    {
                        _tile_data.move(a_move_x, a_move_y);
                    }
                }
            }
        }

        for (int i = 0; i < y_size; ++i)
        {
            for (int j = 0; j < x_size; ++j)
            {
                // With overwrite every index gets a new tile; without it only indices that have no
                // tile are filled, while shifted tiles that ended outside the range stay in the
                // list.
                if (a_overwrite || (!a_overwrite && tile_data_container.tileFromIndex(j, (int)y_size - i, a_layer_name) == null))
                {
                    tile_data_container.addTile(a_layer_name, new TileData(j, (int)y_size - i, a_layer_name));
                }
            }
        }

        current_layer = a_layer_name;
    }

    public void setMarked(float a_x, float a_y)
    {
        m_marked_tile = getTileData(a_x, a_y);

    }

    public void clearAllTiles()
    {
        for (int i = 0; i < tile_data_container.tile_data_layer_value.Count; ++i)
        {
            for (int j = 0; j < tile_data_container.tile_data_layer_value[i].Count; ++j)
            {
                // reset keeps each tile's index, position and layer, so the grid shape survives
                // while its content is cleared.
                tile_data_container.tile_data_layer_value[i][j].reset();
            }
        }

    }

    public TileData getTileData(float a_x, float a_y)
    {
        int index = tile_data_container.indexFromLayer(current_layer);


        if (index == -1)
        {
            return null;
        }

        TileData _return_tile_data = null;
        // Because the comparison is strict, the first of several equally distant tiles is kept;
        // the result is null when the layer has no tiles.
        float _shortest_dist = 100000000.0f;
        for (int i = 0; i < tile_data_container.tile_data_layer_value[index].Count; ++i)
        {
            float dx = tile_data_container.tile_data_layer_value[index][i].position.x - a_x;
            float dy = tile_data_container.tile_data_layer_value[index][i].position.y - a_y;

            // Euclidean distance in world units, e.g. tile (1,0) sits at (0.6, -0.3), so a point
            // at (0.6, 0) is 0.3 away.
            float dist = Mathf.Sqrt(dx * dx + dy * dy);
            if (dist < _shortest_dist)
            {
                _shortest_dist = dist;
                _return_tile_data = tile_data_container.tile_data_layer_value[index][i];
            }
        }

        return _return_tile_data;
    }

    public void setMouse(Vector2 a_pos)
    {
        pos = a_pos;
    }

    public bool insideSceneView(Vector2 a_position)
    {
        if (sceneCamObj == null)
        {
            // Found by name once and cached in the field; the object is expected to carry a
            // Camera.
            sceneCamObj = GameObject.Find("SceneCamera");
        }

        // Projects the point at z 0 to screen pixels and tests it against the camera's pixel
        // rectangle.
        Vector3 _scene_cam_point = sceneCamObj.GetComponent<Camera>().WorldToScreenPoint(new Vector3(a_position.x, a_position.y, 0.0f));
        if (sceneCamObj.GetComponent<Camera>().pixelRect.Contains(new Vector2(_scene_cam_point.x, _scene_cam_point.y)))
        {
            return true;
        }

        return false;
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            return;
        }

        // Keys and depths are cleared first so all three lists stay aligned when base_layer is
        // added at index 0.
        if (tile_data_container.tile_data_layer_value.Count == 0)
        {
            Debug.Log("Adding base layer");
            tile_data_container.tile_data_layer_keys.Clear();
            tile_data_container.tile_data_layer_depth.Clear();
            createTiles("base_layer");
        }

       
        int index = tile_data_container.indexFromLayer(current_layer);

        if (index == -1)
        {
            Debug.Log("No layer named " + current_layer);
            return;
        }

        for (int i = 0; i < tile_data_container.tile_data_layer_value[index].Count; ++i)
        {
            if (!insideSceneView(tile_data_container.tile_data_layer_value[index][i].position))
            {
                continue;
            }

            // getIcon is non-empty only for solid tiles, so non-solid tiles are drawn as small
            // white dots and only solid ones reach the coloured branch.
            if (tile_data_container.tile_data_layer_value[index][i].getIcon() == "")
            {
                Gizmos.color = Color.white;
                Gizmos.DrawSphere(new Vector3(tile_data_container.tile_data_layer_value[index][i].position.x, tile_data_container.tile_data_layer_value[index][i].position.y, 0.0f), 0.05f);
            }
            else
            {

                // Sizes are in hundredths of a world unit: 15 gives radius 0.15, objects 20 give
                // 0.2 and the marked tile 40 gives 0.4.
                float size = 15f;

                // The first matching case wins, e.g. a solid start tile named "shadow" is drawn
                // black at size 15; since only solid tiles get here, the final case always sets a
                // colour.
                if (tile_data_container.tile_data_layer_value[index][i].name == "shadow")
                {
                    Gizmos.color = Color.black;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].name == "fallDown")
                {
                    Gizmos.color = Color.yellow;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].start)
                {
                    Gizmos.color = Color.red;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].goal)
                {
                    Gizmos.color = Color.green;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].target)
                {
                    Gizmos.color = Color.black;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].upper)
                {
                    Gizmos.color = Color.magenta;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].bridge)
                {
                    Gizmos.color = Color.cyan;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].unlockDoor.Length > 0 || tile_data_container.tile_data_layer_value[index][i].gate_door)
                {
                    Gizmos.color = Color.blue;
                    size = 20f;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].block)
                {
                    size = 20f;
                    Gizmos.color = Color.yellow;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].block_tile)
                {
                    Gizmos.color = Color.yellow;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].link.Length > 0)
                {
                    Gizmos.color = Color.yellow;
                }
                else if (tile_data_container.tile_data_layer_value[index][i].solid)
                {
                    Gizmos.color = Color.white;
                }




                if (m_marked_tile != null)
                {
                    if (m_marked_tile.tile_index.x == tile_data_container.tile_data_layer_value[index][i].tile_index.x && m_marked_tile.tile_index.y == tile_data_container.tile_data_layer_value[index][i].tile_index.y)
                    {
                        size = 40f;
                    }
                }

                size *= 0.01f;

                Gizmos.DrawSphere(new Vector3(tile_data_container.tile_data_layer_value[index][i].position.x, tile_data_container.tile_data_layer_value[index][i].position.y, 0.0f), size);
            }
        }


  

 
    }
}
