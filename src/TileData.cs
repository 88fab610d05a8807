/*
 * Holds one grid cell: its index, world position, type flags and string attributes. Flags are set
 * and read by name through setObjectType and getObjectType, and summarised by objectType,
 * tileType, hasObject and isUnused, each testing them in its own fixed order. Position is derived
 * from tile_index, so after move the caller must run calculate_postion; calculate_z derives a
 * draw-order value from index and depth.
 */
using UnityEngine;

[System.Serializable]
public class TileData
{
    /// <summary>
    /// With it each index step is 64 * 0.9375 * 0.01 = 0.6 world units across and 0.3 up or down.
    /// </summary>
    public static float RESOLUTION_FIX = 0.9375f;

    public bool start = false;
    public bool goal = false;
    public bool solid = false;
    public bool target = false;
    public bool block = false;
    public bool bridge = false;
    public bool upper = false;
    public bool ladder = false;
    public bool gate_door = false;
    public bool block_tile = false;
    public bool single_linked = false;

    /// <summary>
    /// Copied in from the layer by Grid.setDepthData; raises calculate_z only when positive.
    /// </summary>
    public int depth = 0;
    public float z_value = 0.0f;

    public string icon = "";
    public string name = "";
    public Vector2 position = new Vector2();
    public Vector2 tile_index = new Vector2();
    public string message = "";
    public string item = "";
    public string link = "";
    public string tileGraphicsOverride = "";
    public string objectGraphicsOverride = "";
    public string unlockDoor = "";
    public string lightning = "normal";
    public string step_sound = "basic";

    /// <summary>
    /// Set at construction and kept by reset.
    /// </summary>
    public string layer = "";



    public TileData()
    {
    }

    public TileData(int a_x, int a_y, string a_layer)
    {

        // x grows with a_x + a_y and y with a_y - a_x, e.g. index (2,3) gives position (3.0, 0.3).
        position.x = (a_x * (64f * RESOLUTION_FIX) + a_y * (64f * RESOLUTION_FIX)) * 0.01f;
        position.y = (a_y * (32f * RESOLUTION_FIX) - a_x * (32f * RESOLUTION_FIX)) * 0.01f;

        tile_index.x = a_x;
        tile_index.y = a_y;

        layer = a_layer;

        lightning = "normal";
        step_sound = "basic";
    }

    public bool explorable()
    {
        // True only when single_linked is set together with a door switch, an item or a bridge.
        if (unlockDoor != "" || item.Length > 0 || bridge)
        {
            if (single_linked)
            {
                return true;
            }

        }

        return false;
    }

    public bool hasObject()
    {
        // link alone does not count here, although objectType reports it as "stair".
        if (block || goal || start || target || ladder || unlockDoor != "" || item.Length > 0 || gate_door)
        {
            return true;
        }

        return false;
    }

    public string objectType()
    {
        // Order decides overlaps: a tile that is both block and goal reports "block", and
        // "darkRepin" comes back only when nothing above matches.
        if (block)
        {
            return "block";
        }
        else if (goal)
        {
            return "goal";
        }
        else if (start)
        {
            return "repin";
        }
        else if (target)
        {
            return "target";
        }
        else if (ladder || link != "")
        {
            return "stair";
        }
        else if (unlockDoor != "")
        {
            return "gate_switch";
        }
        else if (gate_door)
        {
            return "gate_door";
        }
        else if (item.Length > 0)
        {
            return "item";
        }
        else if (name == "darkRepin")
        {
            return name;
        }

        return "";
    }

    public void setObjectType(string a_type, bool a_value)
    {
        // An unknown name changes nothing.
        if (a_type == "start")
        {
            start = a_value;
        }
        else if (a_type == "goal")
        {
            goal = a_value;
        }
        else if (a_type == "solid")
        {
            solid = a_value;
        }
        else if (a_type == "target")
        {
            target = a_value;
        }
        else if (a_type == "block")
        {
            block = a_value;
        }
        else if (a_type == "bridge")
        {
            bridge = a_value;
        }
        else if (a_type == "upper")
        {
            upper = a_value;
        }
        else if (a_type == "ladder")
        {
            ladder = a_value;
        }
        else if (a_type == "block_tile")
        {
            block_tile = a_value;
        }
        else if (a_type == "gate_door")
        {
            gate_door = a_value;
        }
        else if (a_type == "single_linked")
        {
            single_linked = a_value;
        }

    }

    public bool getObjectType(string a_type)
    {
        if (a_type == "start")
        {
            return start;
        }
        else if (a_type == "goal")
        {
            return goal;
        }
        else if (a_type == "solid")
        {
            return solid;
        }
        else if (a_type == "target")
        {
            return target;
        }
        else if (a_type == "block")
        {
            return block;
        }
        else if (a_type == "bridge")
        {
            return bridge;
        }
        else if (a_type == "upper")
        {
            return upper;
        }
        else if (a_type == "ladder")
        {
            return ladder;
        }
        else if (a_type == "block_tile")
        {
            return block_tile;
        }
        else if (a_type == "gate_door")
        {
            return gate_door;
        }
        else if (a_type == "single_linked")
        {
            return single_linked;
        }
        return false;
    }

    public void printReport()
    {
        Debug.Log("");
        Debug.Log("Printing report for tile x:" + tile_index.x + " y:" + tile_index.y);
        Debug.Log(("Block: " + block));
        Debug.Log(("Block Tile: " + block_tile));
        Debug.Log(("Goal: " + goal));
        Debug.Log(("Start: " + start));
        Debug.Log(("Target: " + target));
        Debug.Log(("Ladder: " + ladder));
        Debug.Log(("Solid: " + solid));
        Debug.Log(("Bridge: " + bridge));
        Debug.Log(("Upper: " + upper));
        Debug.Log(("Gate Door: " + gate_door));
        Debug.Log(("Name: " + name));
        Debug.Log(("Unlock Door " + unlockDoor));
        Debug.Log(("Link " + link));
        Debug.Log(("Single linked " + single_linked));
        Debug.Log(("Tile Override " + tileGraphicsOverride));
        Debug.Log(("Object Override " + objectGraphicsOverride));
        Debug.Log(("Item " + item));
        Debug.Log(("Message " + message));
        Debug.Log(("Layer " + layer));
        Debug.Log("");
    }

    public string tileType()
    {
        // bridge outranks every other case; a tile matching none gives "".
        if (bridge)
        {
            return "bridge";
        }
        else if (upper)
        {
            return "upper_tile";
        }
        else if (unlockDoor.Length > 0)
        {
            return "key";
        }
        else if (block_tile)
        {
            return "block_tile";
        }
        else if (solid)
        {
            return "basic_tile";
        }

        return "";
    }

    public void reset()
    {
        // Clears content only: icon, position, tile_index, layer and z_value stay, so the tile
        // keeps its place on its layer.
        block = false;
        bridge = false;
        goal = false;
        upper = false;
        solid = false;
        start = false;
        target = false;
        ladder = false;
        gate_door = false;
        block_tile = false;
        single_linked = false;
        message = "";
        item = "";
        name = "";
        unlockDoor = "";
        link = "";
        tileGraphicsOverride = "";
        objectGraphicsOverride = "";
        lightning = "normal";
        step_sound = "basic";
        depth = 0;
    }

    public string getIcon()
    {
        // Grid uses only whether this result is empty, drawing non-empty ones as coloured spheres.
        if (solid)
        {
            return "dsd";
        }

        return "";
    }

    /// <summary>
    /// The overrides are not checked, so a tile holding only those is treated
    /// as unused and dropped by removeUnused.
    /// </summary>
    public bool isUnused()
    {
        // single_linked, name, lightning, step_sound and depth are not checked either.
        if (start)
        {
            return false;
        }
        else if (goal)
        {
            return false;
        }
        else if (solid)
        {
            return false;
        }
        else if (target)
        {
            return false;
        }
        else if (block)
        {
            return false;
        }
        else if (bridge)
        {
            return false;
        }
        else if (upper)
        {
            return false;
        }
        else if (ladder)
        {
            return false;
        }
        else if (gate_door)
        {
            return false;
        }
        else if (block_tile)
        {
            return false;
        }
        else if (item.Length > 0)
        {
            return false;
        }
        else if (message.Length > 0)
        {
            return false;
        }
        else if (unlockDoor != "" || link != "")
        {
            return false;
        }


        return true;
    }

    public void calculate_z()
    {
        // z is -(x + (100 - y) + 10 * depth when depth is positive), e.g. index (3,10) at depth 2
        // gives -(3 + 90 + 20) = -113.
        z_value = 0.0f;

        z_value += tile_index.x + ((100 - tile_index.y));

        if (depth > 0)
        {
            z_value += depth * 10.0f;
        }

        z_value = -z_value;
    }

    public void calculate_postion()
    {
        // Same formula as the constructor, rebuilt from the current tile_index.
        position.x = (tile_index.x * (64f * RESOLUTION_FIX) + tile_index.y * (64f * RESOLUTION_FIX)) * 0.01f;
        position.y = (tile_index.y * (32f * RESOLUTION_FIX) - tile_index.x * (32f * RESOLUTION_FIX)) * 0.01f;
    }

    public void move(int a_x, int a_y)
    {
        // position stays as before until calculate_postion runs.
        tile_index = new Vector2(tile_index.x + a_x, tile_index.y + a_y);
    }
}
