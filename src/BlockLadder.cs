/*
 * Builds and tears down the tile links that make a block act as a ladder, and keeps Repin's
 * on-ladder state in step when the ladder is removed. reLinkTopLadder joins the last ladder tile
 * to a new top tile. resetLadder undoes every link, from the bottom tile through the list to the
 * top. resetTopLadder clears only the top, and both of the other methods call it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Ladder links made by a block: index 0 of m_ladder_tiles is the block's own start, so loops skip
/// it, and reLinkTopLadder records the new top tile in m_ladder_top_tile rather than in the list.
/// </summary>
public class BlockLadder
{
    private Block m_block;

    public Tile m_ladder_bottom_tile;
    public Tile m_ladder_top_tile;
    public List<Tile> m_ladder_tiles = new List<Tile>();

    public BlockLadder(Block a_block)
    {
        m_block = a_block;
    }

    public Boolean hasRepin()
    {
        for (int i = 1; i < m_ladder_tiles.Count; i++)
        {
            if(m_ladder_tiles[i].hasRepin)
                return true;
        }
        return false;
    }

    public void reLinkTopLadder(Tile a_tile)
    {
        // Does nothing unless both a top tile and the block's start entry exist.
        if (m_ladder_top_tile == null || m_ladder_tiles[0] == null)
            return;
        
        // The old top is unlinked before m_ladder_top_tile is replaced.
        resetTopLadder();
        Tile tile = m_ladder_tiles[m_ladder_tiles.Count - 1];
        // With the block on tile index 7 and three ladder tiles, the last tile is named
        // "ladder7-3". It sits 10 z units in front of the block and links both ways to a_tile.
        tile.tile_data.name = "ladder" + m_block.m_current_tile.index + "-" + m_ladder_tiles.Count;
        tile.tile_data.ladder = true;
        tile.z_value = m_block.transform.position.z - 10;
        tile.tile_data.link = a_tile.tile_data.name;
        tile.addLinkedTile(a_tile);
        tile.addBackLinkedTile(a_tile);
        m_ladder_top_tile = a_tile;
    }

    public void resetLadder(List<Tile> a_upper)
    {
        // Repin's block-ladder flag is cleared if it names this block, matched by game object
        // name. The loop below sets it again if Repin still stands on one of these ladder tiles.
        if (Repin.inst.onBlockLadder && m_block.gameObject.name == Repin.inst.setLadderBlock.gameObject.name)
        {
            Repin.inst.onBlockLadder = false;
        }
        if(m_ladder_bottom_tile != null)
        {
            m_ladder_bottom_tile.tile_data.ladder = false;
            m_ladder_bottom_tile.tile_data.link = string.Empty;
            m_ladder_bottom_tile.resetMessage();
            if (m_ladder_tiles.Count > 1)
                m_ladder_bottom_tile.removeLinkedTile(m_ladder_tiles[1]);
            // If Repin stands on the bottom tile and is not falling, its path is reset and that
            // tile becomes the level's start tile and Repin tile.
            if (m_ladder_bottom_tile.hasRepin && Repin.inst.fallToTile == null)
            {
                Repin.inst.repin_walk.m_repin_path.resetTraverseData();
                Repin.inst.repin_walk.m_repin_path.setIdle(null, null, false);
                LevelManager.instance.getCurrentLevel().setStartTile(m_ladder_bottom_tile, true);
                LevelManager.instance.getCurrentLevel().setHasRepinTile(m_ladder_bottom_tile);
            }
            m_ladder_bottom_tile.layer_change = false;
        }

        for (int i = 1; i < m_ladder_tiles.Count; i++)
        {
            if(m_ladder_tiles[i].hasRepin)
            {
                Repin.inst.setLadderBlock = m_block;
                Repin.inst.onBlockLadder = true;
            }
            m_ladder_tiles[i].tile_data.name = string.Empty;
            m_ladder_tiles[i].resetLink();
            m_ladder_tiles[i].tile_data.ladder = false;
            m_ladder_tiles[i].removeLinkedTiles();
            m_ladder_tiles[i].layer_change = false;
        }

        if (m_ladder_top_tile != null) 
            resetTopLadder();
        m_ladder_tiles.Clear();
        m_ladder_bottom_tile = null;
        m_ladder_top_tile = null;
    }

    public void resetTopLadder()
    {
        // The top tile is disabled unless the block still counts it as an upper tile.
        // m_ladder_top_tile must be non-null here, and both callers check this first.
        if (!m_block.hasUppertile(m_ladder_top_tile))
        {
            m_ladder_top_tile.DISABLED = true;
        }
        m_ladder_top_tile.resetLadder();
        m_ladder_top_tile.tile_data.link = string.Empty;
        m_ladder_top_tile.resetMessage();
        if (m_ladder_tiles.Count > 0) 
            m_ladder_top_tile.removeLinkedTile(m_ladder_tiles[m_ladder_tiles.Count - 1]);
        m_ladder_top_tile.layer_change = false;

    }
}
