/*
 * Controls one pushable 3x3 block on the tile grid. It marks the tiles the block covers, collects
 * the upper-layer tiles on top of it, builds ladder tiles on its sides, and for light blocks
 * lights the tiles around it. Start takes the next block tile from the level, builds the helper
 * children and registers the block. Update turns activate input into picking the block, then turns
 * stick, arrow or gaze input into one-tile moveBlock steps. Each step checks the new footprint
 * with markTiles, pushes or drags Repin, rebuilds ladders and light, and tweens the transform.
 * endBlockMove then either chains the next step or saves the block. A block whose nine top tiles
 * all hold another block carries that block along. The static canUseBlock and blockMove flags gate
 * every block at once.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Block : MonoBehaviour
{
	
  /// <summary>
  /// Shared by every block. When true, Update never moves a picked block: stick or arrow input only
  /// plays the can't-move shake.
  /// </summary>
  public static bool blockMove = false;
	/// <summary>
	/// Holds the tween of the step in progress. Each moveBlock call replaces it, and its OnComplete
	/// ends the step.
	/// </summary>
	private Tweener m_traverse_tween;

  private Vector2 m_picked_offset = new Vector2(0f, 0f);

  /// <summary>
  /// True while the player has this block selected for moving. Update toggles it, and cancelPicked
  /// clears it.
  /// </summary>
  private bool m_picked;

  /// <summary>
  /// Set when moveBlock starts a step and cleared when the step ends. While it is set, Update
  /// starts no input-driven step.
  /// </summary>
  private bool m_block_is_moving;
  /// <summary>
  /// Shared by every block. When false, Update returns at once for all blocks. endBlockMove clears
  /// it on its darkness and portal paths, and createDirections sets it again.
  /// </summary>
  public static bool canUseBlock = true;

  /// <summary>
  /// Tile index from Start. endBlockMove keys the save record on it, so the record stays tied to
  /// the starting tile however far the block moves.
  /// </summary>
  private int start_tile_index = -1;

  /// <summary>
  /// Forces illuminate to rebuild its tile lists even when the light size has not changed.
  /// moveBlock sets it before relighting after a step.
  /// </summary>
  private bool shouldUpdateIllumanation = false;

  /// <summary>
  /// Raw item string of the start tile. Start splits it on ':' into m_layers, and endBlockMove
  /// saves it with the block.
  /// </summary>
  public string layers = string.Empty;

  public Tile go_to_tile = null;

  public string message = string.Empty;

  tk2dSprite block_glow;
  GameObject glow_go;
  Tweener glow_tween;
  List<ParticleSystem> m_smoke_particles = new List<ParticleSystem>();

  /// <summary>
  /// Anchor of the footprint. The block covers the tiles from x down to x-2 and from y up to y+2 of
  /// this tile, so every offset in this class is relative to it.
  /// </summary>
  public Tile m_current_tile;

  public tk2dSprite sprite;

  /// <summary>
  /// Child placed at 0.4 of the collider height. It is registered as the interactable, and Update
  /// compares the cursor's closest interactable with its instance id to decide that this block was
  /// selected.
  /// </summary>
  public GameObject m_mid_go;
  /// <summary>
  /// Child placed at 0.16 of the collider height. The light mask is positioned from it, and Update
  /// keeps the mask over it.
  /// </summary>
  public GameObject m_mid_tile;

  public GameObject m_shadow_obj;

  /// <summary>
  /// Tiles whose z_value was lowered by boostZ or pushRepin. The next boostZ call resets them
  /// before boosting a new set.
  /// </summary>
  List<Tile> z_boost = new List<Tile>();

  string type = string.Empty;

  /// <summary>
  /// Four direction indicators, in the order up, left, right, down. setDirectionSprites and
  /// showAllDirectionSprites address them by these indexes, and gaze code matches them by their
  /// GameObject names.
  /// </summary>
  List<tk2dSpriteAnimator> directions = new List<tk2dSpriteAnimator>();

  public bool isInteracting;

  public float m_z_boost = 0.5f;
  public string layer = string.Empty;
  public string upper_layer = string.Empty;
  List<tk2dSprite> darkness_sprites = new List<tk2dSprite>();
  /// <summary>
  /// Grey level used for r, g and b when a light block stands on an unlit tile in a dark level.
  /// </summary>
  private float dark_color = 0.05f;

  public int index = -1;

  GameObject mask_go;

  public bool lightBlock = false;
  /// <summary>
  /// Tiles this light block currently lights. illuminate rebuilds it, and other blocks query it
  /// through hasIlluminatedTile.
  /// </summary>
  public List<Tile> illuminated_tiles = new List<Tile>();
  /// <summary>
  /// Size used by the last illuminate call. illuminate rebuilds the lit tiles only when the size
  /// changes or shouldUpdateIllumanation is set.
  /// </summary>
  public int lastIllumiSize = -1;
  public bool canIlluminate = true;

  /// <summary>
  /// First tile of each of the twelve side rays that illuminate casts.
  /// </summary>
  public List<Tile> prio_illumi_tiles = new List<Tile>();
  /// <summary>
  /// First two tiles of each side ray, plus the first two tiles of the corner rays one and two
  /// columns out. moveBlock drags Repin along only when Repin stands on one of these.
  /// </summary>
  public List<Tile> prio_illumi_tiles_extra = new List<Tile>();

  /// <summary>
  /// Current 3x3 footprint as kept by markTiles. canMoveBlockTo does not count these tiles as
  /// obstacles, because the block itself is what disables them.
  /// </summary>
  public List<Tile> check_list = new List<Tile>();
  /// <summary>
  /// Scratch copy of the previous footprint. markTiles re-enables it before checking the new
  /// position and restores it when the check fails.
  /// </summary>
  private List<Tile> tmp_occupied = new List<Tile>();

  /// <summary>
  /// Staircase of up to 28 tiles behind the block, built by add_block_shadow. If Repin stands on
  /// one of them, the block turns half transparent.
  /// </summary>
  List<Tile> block_shadow = new List<Tile>();

  /// <summary>
  /// Alpha tweened between 0.5 and 1 by transparant. updateBlockAlpha applies it to the block and
  /// shadow sprites.
  /// </summary>
  public float block_alpha = 1.0f;

  /// <summary>
  /// Centre of the footprint. markTiles takes the fifth tile in its i-then-j order, which is (x-1,
  /// y+1), so it is the centre only when all nine tiles exist.
  /// </summary>
  public Tile mid_tile = null;

  /// <summary>
  /// Decides which input speeds up or slows down the portal pull in Update. If true, Right or Up
  /// pulls at half speed and Left or Down at 1.5 times. If false, the other way round.
  /// </summary>
  public bool fromRight = true;
  /// <summary>
  /// Grows by itself times deltaTime each frame while pulled, clamped at 30. From 10 at 0.02 s per
  /// frame it becomes 10.2 after one frame.
  /// </summary>
  private float pull_speed = 10f;

  public BlockLight m_block_light;

  private string[] m_layers = null;

  public BlockLadder m_left_block_ladder = null;
  public BlockLadder m_right_block_ladder = null;

  string ladder_type = string.Empty;

  public bool ladder = false;

  public bool isInactive;

  /// <summary>
  /// Upper-layer tiles lying on top of the block, up to nine, kept by markUpper. hasBlockOnTop,
  /// topTile and the ladder resets all read this list.
  /// </summary>
  List<Tile> upper_check_list = new List<Tile>();
  List<Tile> upper_tmp_occupied = new List<Tile>();

  public bool m_transparant = false;

  /// <summary>
  /// World offset summed over all steps since the block was picked. The pick resets it to zero.
  /// </summary>
  public Vector2 block_moved = new Vector2();
  /// <summary>
  /// Name of the direction that repeats by itself. While it is non-empty, Update starts no new step
  /// and each finished step chains the same direction. moveBlock copies it from tmp_auto_move, and
  /// cancelPicked or a blockPoint tile clear it.
  /// </summary>
  private string auto_move = string.Empty;
  /// <summary>
  /// Direction chosen by the current input call, before moveBlock commits it into auto_move.
  /// </summary>
  private string tmp_auto_move = string.Empty;
  /// <summary>
  /// Set by cantMoveBlockFeedback so that blockMove mode shakes only once per push. It is cleared
  /// when the shake ends (auto-cancel) or by the next input-driven moveBlock.
  /// </summary>
  private bool cantMoveFeedback = false;

  public HighlightInterface highlightInterface;

  private Vector2 mouse_offset;
  public Vector2 mouse_moved = new Vector2();
  public Vector2 cursorDir = new Vector2();

  List<tk2dSprite> ladder_sprites = new List<tk2dSprite>();

  /// <summary>
  /// Duration in seconds of one step tween. forceMove also uses it, so a pushed Repin moves in step
  /// with the block.
  /// </summary>
  private float m_block_speed = 0.6f;

  public tk2dSprite m_block_light_dark;

  /// <summary>
  /// If set before Start runs, Start makes the block inactive without fading it.
  /// </summary>
  public bool shouldSetInactive = false;

  public GameObject block_goldbars;
  public GameObject block_goldbars_glow;
  public Vector2 last_block_pos = new Vector2();
  /// <summary>
  /// Makes the first input-driven move record last_block_pos once.
  /// </summary>
  public bool first_block_move = true;

  public KeyValuePair<GameObject, float> interactable;

  public Block standingOnBlock = null;

  /// <summary>
  /// Set when a chain of moves ends. With an eyetracker, Update then waits one second of
  /// accumulated deltaTime before allowing the next move.
  /// </summary>
  bool eyetracker_cooldown = false;
  private float eyetracker_cooldown_timer = 0.0f;
  /// <summary>
  /// Camera follow tween started by picking. Update does nothing while it is playing.
  /// </summary>
  Tweener start_tweener;
  /// <summary>
  /// Child at 0.8 of the collider height that the camera follows while the block is picked.
  /// </summary>
  private GameObject followblock;
  GameObject ladderLeft;
  GameObject ladderRight;
  public bool standingOnDarkness = false;
  public BlockData block_data;
  public tk2dSprite in_shadow_overlay;
  ApartmentEntrancePortal portal;

  public tk2dSpriteAnimator block_dir_left;
  public tk2dSpriteAnimator block_dir_right;

  tk2dSprite shadow_sprite;

  public bool hoover = false;
  public GameObject mansion_portal;
  public CircleCollider2D portal_collider;
  /// <summary>
  /// When true, Update runs only the portal pull toward mansion_portal and returns.
  /// </summary>
  public bool pulled_by_portal = false;

  public MansionPortal mansionportal;

  private Tile setToRepinStart; 

  /// <summary>
  /// Fade-in tween of the active direction indicator. It is killed before a new direction is shown
  /// and when the pick is cancelled.
  /// </summary>
  public Tweener dir_tween = null;
  public List<Tweener> dir_tweens = new List<Tweener>();

  public bool startedTouch = false;

  public bool isPicked()
  {
    return m_picked;
  }
  /// <summary>
  /// Start never moves the transform. Every child is placed relative to transform.position, so the
  /// object must already sit where its tile is. m_current_tile must be set first, because names,
  /// footprint marking, shadow, light and ladders all read it.
  /// </summary>
  void Start()
  {
    Debug.Log("Starting block script");
    sprite = GetComponent<tk2dSprite>();
    block_data = FindObjectOfType<BlockData>();
    gameObject.tag = "Block";
    gameObject.layer = LayerMask.NameToLayer("NoLight");
    BoxCollider2D coll = gameObject.AddComponent<BoxCollider2D>();

    coll.size = coll.size;
    CircleCollider2D circle_coll = gameObject.AddComponent<CircleCollider2D>();
    circle_coll.offset = new Vector2(circle_coll.offset.x, 1.5f);
    circle_coll.radius = 2.5f;
    // The level hands out the block tiles one by one, so the order in which blocks start decides
    // which tile each one gets.
    m_current_tile = LevelManager.instance.getCurrentLevel().getNextBlockTile();


    message = upper_layer;

    start_tile_index = m_current_tile.index;
    // Clears the block flag of the anchor tile. markTiles counts block-flagged tiles in a
    // footprint and rejects some layouts of them.
    m_current_tile.tile_data.block = false;

    if (m_current_tile.tile_data.name.Contains("darkness"))
    {
      standingOnDarkness = true;
    }

    layer = m_current_tile.tile_data.layer;
    m_mid_go = new GameObject();
    gameObject.name = "BlockInteract" + m_current_tile.index;
    m_mid_go.name = "-BlockInteract" + m_current_tile.index;
    // All three helper children scale with the collider height. For a collider two units tall,
    // m_mid_go sits 0.8 above the pivot, followblock 1.6 above it, and m_mid_tile 0.32 above it.
    m_mid_go.transform.position = new Vector3(transform.position.x, transform.position.y + coll.size.y * 0.4f, transform.position.z);
    m_mid_go.transform.parent = transform;
    m_mid_go.tag = "BlockInteract";

    followblock = new GameObject();
    followblock.transform.position = new Vector3(transform.position.x, transform.position.y + coll.size.y * 0.8f, transform.position.z);
    followblock.transform.parent = transform;

    m_mid_tile = new GameObject();
    m_mid_tile.name = "-BlockInteractMidTile" + m_current_tile.index;
    m_mid_tile.transform.position = new Vector3(transform.position.x, transform.position.y + coll.size.y * 0.16f, transform.position.z);
    m_mid_tile.transform.parent = transform;
    // Adds the block to m_block_list, which hasOtherBlockIlluminatedTile walks so that one light
    // never darkens a tile another block still lights.
    LevelManager.instance.m_block_list.Add(new KeyValuePair<Block, float>(this, 320));

    glow_go = new GameObject();
    glow_go.transform.position = new Vector3(transform.position.x - 0.045f, transform.position.y + 0.063f, transform.position.z + 0.1f);

    glow_go.transform.parent = transform;

    //-------------------

    block_goldbars = new GameObject();
    block_goldbars.transform.parent = this.gameObject.transform;
    string block_gold_bar_graphic = "block_gold_bars";
    // Light blocks switch the main sprite and the gold bar graphic, and place the bars with no x
    // or y offset, unlike plain blocks.
    if (lightBlock)
    {
      this.GetComponent<tk2dSprite>().SetSprite("light_block_lit");
      block_gold_bar_graphic = "light_block_gold_bars";
      block_goldbars.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
      // The overlay is made only when the light_block ability is missing and the start tile's name
      // contains darkness. It starts fully transparent.
      if (!LevelManager.instance.ability_manager.hasAbility("light_block") && standingOnDarkness)
      {
        GameObject in_light_go = new GameObject();
        in_light_go.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.08f);
        in_light_go.transform.parent = this.transform;
        in_shadow_overlay = tk2dSprite.AddComponent(in_light_go, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("light_block_in_dark"));
        in_shadow_overlay.color = new Color(1f, 1f, 1f, 0f);
      }
    }
    else
    {
      block_goldbars.transform.position = new Vector3(transform.position.x+0.05f, transform.position.y-0.1f, transform.position.z - 0.1f);
    }
    tk2dSprite.AddComponent(block_goldbars, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName(block_gold_bar_graphic));
    block_goldbars.layer = LayerMask.NameToLayer("NoLight");
    // Gold bars and their glow start at alpha 0. Picking tweens them to 1 over 0.5 s, and
    // cancelPicked tweens them back.
    block_goldbars.GetComponent<tk2dSprite>().color = lightBlock ? new Color(1f, 0.78f, 0.2f, 0f) : new Color(1f, 1f, 1f, 0f);

    block_goldbars_glow = new GameObject();
    block_goldbars_glow.transform.parent = this.gameObject.transform;
    string block_gold_bar_graphic_glow = "block_gold_bars_glow";
    if (lightBlock)
    {
      block_gold_bar_graphic_glow = "light_block_gold_bars_glow";
      block_goldbars_glow.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
    }
    else
    {
      block_goldbars_glow.transform.position = new Vector3(transform.position.x + 0.05f, transform.position.y - 0.1f, transform.position.z - 0.1f);
    }
    tk2dSprite.AddComponent(block_goldbars_glow, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName(block_gold_bar_graphic_glow));
    block_goldbars_glow.layer = LayerMask.NameToLayer("NoLight");
    block_goldbars_glow.GetComponent<tk2dSprite>().color = lightBlock ? new Color(1f, 0.78f, 0.2f, 0f) : new Color(1f, 1f, 1f, 0f);

    //-----------------



    if (!lightBlock)
    {
      block_glow = tk2dSprite.AddComponent(glow_go, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_glow"));
    }
    else
    {
      block_glow = tk2dSprite.AddComponent(glow_go, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_light_glow"));
    }

    // Both branches leave the glow at alpha 0. Only the colour differs: white-based in dark
    // levels, orange otherwise. glowIn and transparant raise the alpha later.
    if (LevelManager.instance.m_dark_level)
    {
      block_glow.color = new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 0f);
    }
    else
    {
      block_glow.color = LevelManager.rgbToColor(255f, 179f, 0f, 0f);
    }

    HighlightableObject high = gameObject.AddComponent<HighlightableObject>();
    highlightInterface = gameObject.AddComponent<HighlightInterface>();
    highlightInterface.isBlock = this;
    GetComponent<HighlightInterface>().highlightObj = GetComponent<HighlightableObject>();
    // The glow sprite is the one the highlight drives, with the pair value 0.25 passed to
    // HighlightInterface.
    GetComponent<HighlightInterface>().highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(block_glow, 0.25f));
    interactable = new KeyValuePair<GameObject, float>(m_mid_go, 270);
    // Only this registration makes the block selectable. extinct later removes an entry for
    // m_mid_go from the same list.
    LevelManager.instance.addInteractList(interactable, this.gameObject);

    // Two smoke emitters on the left and right faces, 500 units toward the camera in z. They play
    // on every move and on every failed push.
    GameObject smoke_left = (GameObject)Instantiate(Resources.Load("WhiteSmokeLeft"));
    smoke_left.transform.position = new Vector3(gameObject.transform.position.x - 0.95f, gameObject.transform.position.y + 0.54f, gameObject.transform.position.z - 500);
    smoke_left.transform.parent = gameObject.transform;
    m_smoke_particles.Add(smoke_left.GetComponent<ParticleSystem>());

    smoke_left = (GameObject)Instantiate(Resources.Load("WhiteSmokeRight"));
    smoke_left.transform.position = new Vector3(gameObject.transform.position.x + 1.02f, gameObject.transform.position.y + 0.57f, gameObject.transform.position.z - 500);
    smoke_left.transform.parent = gameObject.transform;
    m_smoke_particles.Add(smoke_left.GetComponent<ParticleSystem>());

    index = m_current_tile.index;
    // cleanStartTiles first enables the 3x3 area, so markTiles can then disable exactly the
    // footprint. check_list is still empty here, so markTiles has no old footprint to restore.
    cleanStartTiles((int)m_current_tile.tile_data.tile_index.x, (int)m_current_tile.tile_data.tile_index.y, 3, m_current_tile.tile_data.layer);
    markTiles(m_current_tile, 3, check_list, tmp_occupied, true);
    // A zero move vector means that if Repin is already on top, markUpper keeps Repin locked to
    // the same tile.
    markUpper((int)m_current_tile.tile_data.tile_index.x, (int)m_current_tile.tile_data.tile_index.y, 0, 0, 3);
    // Lowers the z of the tiles just in front of the block, so sprites on them draw over the
    // block.
    boostZ(m_z_boost, m_current_tile);

    type = m_current_tile.tile_data.objectGraphicsOverride;
    //Add shodows to block;
    m_shadow_obj = new GameObject();

    m_shadow_obj.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z + 0.001f);
    m_shadow_obj.transform.parent = gameObject.transform;

    tk2dSprite.AddComponent(m_shadow_obj, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("a1_0005_Block_shadow"));

    // Builds the shadow tiles from the anchor and sets the first transparency state.
    add_block_shadow(m_current_tile);

    //Add and create light mask
    if (lightBlock)
    {
      createLightMask();
      // Passes false for the other-block check, so any tile Repin stands on inside the old lit
      // list is also darkened before the rebuild.
      illuminate(LevelManager.instance.m_block_light_size, true, null, false);

      if(block_data != null && m_current_tile.tile_data.name != string.Empty)
      {
        List<string> layer_list = block_data.layerFromId(m_current_tile.tile_data.name);
      }
    }

    // A ladder start tile gives the block a ladder on the side named in the tile name, or on both
    // sides if neither left nor right appears. The tile's ladder flag moves onto the block.
    if (m_current_tile.tile_data.ladder)
    {
      // Ladder sprites sit 0.85 to the left or right and 1.5 up. The left one is mirrored with a
      // negative x scale.
      Vector2 tile_size = new Vector2(-0.85f, 1.5f);
      if (m_current_tile.tile_data.name.Contains("left"))
      {

        ladderLeft = new GameObject();

        ladderLeft.transform.position = new Vector3(transform.position.x + tile_size.x, transform.position.y + tile_size.y, transform.position.z - 0.11f);
        ladderLeft.transform.localScale = new Vector3(-1, 1, 1);
        ladderLeft.transform.parent = transform;
        ladder_sprites.Add(tk2dSprite.AddComponent(ladderLeft, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_ladder")));
        ladder_type = "left";
      }
      else if (m_current_tile.tile_data.name.Contains("right"))
      {
        ladderRight = new GameObject();

        ladderRight.transform.position = new Vector3(transform.position.x - tile_size.x, transform.position.y + tile_size.y, transform.position.z - 0.11f);

        ladderRight.transform.parent = transform;
        ladder_sprites.Add(tk2dSprite.AddComponent(ladderRight, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_ladder")));
        ladder_type = "right";
      }
      else
      {
        ladderLeft = new GameObject();

        ladderLeft.transform.position = new Vector3(transform.position.x + tile_size.x, transform.position.y + tile_size.y, transform.position.z - 0.11f);

        ladderLeft.transform.localScale = new Vector3(-1, 1, 1);
        ladderLeft.transform.parent = transform;
        ladder_sprites.Add(tk2dSprite.AddComponent(ladderLeft, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_ladder")));

        ladderRight = new GameObject();

        ladderRight.transform.position = new Vector3(transform.position.x - tile_size.x, transform.position.y + tile_size.y, transform.position.z - 0.11f);

        ladderRight.transform.parent = transform;
        ladder_sprites.Add(tk2dSprite.AddComponent(ladderRight, LevelManager.instance.data, LevelManager.instance.data.GetSpriteIdByName("block_ladder")));
      }

      // The ladder flag moves from the tile to the block, and createLadder then rebuilds the real
      // ladder tiles around the current position.
      m_current_tile.tile_data.ladder = false;
      ladder = true;
      createLadder();


    }

    m_current_tile.DISABLED = true;
    if (GameObject.FindGameObjectWithTag("blockShrine") != null)
    {
      GameObject.FindGameObjectWithTag("blockShrine").GetComponent<BlockShrine>().setBlock();
    }

    layers = m_current_tile.tile_data.item;
    // m_layers holds the ':'-separated items. hasLayer checks each of them for an active fade in
    // LevelManager.
    m_layers = m_current_tile.tile_data.item.Split(':');

    // With an empty name, hasLayer matches any item. So if any listed item has a fade, the block
    // starts inactive and its sprite, ladders and shadow are set to spriteColor's hidden colour.
    if (hasLayer(string.Empty))
    {
      setInactive(true, false, 0f);
      sprite.color = LevelManager.spriteColor(sprite, true);

      for (int i = 0; i < ladder_sprites.Count; i++)
      {
        tk2dSprite lsprt = ladder_sprites[i];

        lsprt.color = LevelManager.spriteColor(lsprt, true);
      }
      m_shadow_obj.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(m_shadow_obj.GetComponent<tk2dSprite>(), true);

    }

    // Inactive without fading. setInactive only forwards the state to the light when a_visible is
    // false.
    if (shouldSetInactive)
    {
      setInactive(true, false, 0f);
    }

    // Must come after the ladder sprites exist. It also sets the static canUseBlock flag to true
    // for every block.
    createDirections();
    LevelManager.instance.m_blocks.Add(this);
    if(lightBlock)
    {
       // The shader swap is done only when the level does not use sprite lighting.
       // OnApplicationQuit puts the plain shader back.
       if(!LevelManager.instance.m_using_sprite_lightning)
       {
          setShader("LitPremulVertexColor");
       }
      

    }

    portal = FindObjectOfType<ApartmentEntrancePortal>();
    if (portal != null)
    {
      portal.over_black_sprites.Add(this.gameObject);
    }

    // If a mansion portal exists and its gate is in the darkness state, the block switches to
    // darkness sprites and adds left and right pull indicators, which the portal branch of Update
    // colours. It also hides the ladder sprites.
    GameObject apartment_helPortal = GameObject.FindGameObjectWithTag("MansionPortal");
    if(apartment_helPortal != null)
    {
      if(apartment_helPortal.GetComponent<MansionPortal>().gateState == (int)MansionPortal.gateStates.darkness)
      {
        this.sprite.SetSprite("block_darkness");
        this.block_glow.SetSprite("block_glow_darkness");
        this.block_goldbars_glow.GetComponent<tk2dSprite>().SetSprite("block_gold_bars_glow_darkness");
        this.block_goldbars.GetComponent<tk2dSprite>().SetSprite("block_gold_bars_darkness");

        GameObject left = (GameObject)Instantiate(Resources.Load("BlockDarkDirLeft"));
        block_dir_left = left.GetComponent<tk2dSpriteAnimator>();
        block_dir_left.transform.position = new Vector3(gameObject.transform.position.x-2.0f, gameObject.transform.position.y+1.0f, gameObject.transform.position.z - 4f);
        block_dir_left.transform.parent = gameObject.transform;
        GameObject right = (GameObject)Instantiate(Resources.Load("BlockDarkDirRight"));
        block_dir_right = right.GetComponent<tk2dSpriteAnimator>();
        block_dir_right.transform.position = new Vector3(gameObject.transform.position.x+2.0f, gameObject.transform.position.y+1.0f, gameObject.transform.position.z - 4f);
        block_dir_right.transform.parent = gameObject.transform;

        if (ladderLeft != null)
        {
          ladderLeft.SetActive(false);
        }
        if (ladderRight != null)
        {
          ladderRight.SetActive(false);
        }
      }
    }
  }

  /// <summary>
  /// In a dark level, a block on an unlit tile darkens each frame until it reaches dark_color.
  /// Otherwise it snaps back to white. Alpha is kept in both cases.
  /// </summary>
  public void updateLitColor()
  {
    if (LevelManager.instance.m_dark_level && !isLitTile(m_current_tile))
    {
      float speed = 5f;
      Color c = GetComponent<tk2dSprite>().color;

      if (c.r > dark_color)
      {
        // Each frame lowers r, g and b by deltaTime × 5 × lightSpeed × 0.83, clamped between
        // dark_color and 1. With lightSpeed 1 and 0.02 s frames, that is about 0.083 per frame, so
        // full white reaches 0.05 in about 12 frames.
        float cc = Mathf.Clamp(c.r - Time.deltaTime * (speed * BlockLight.lightSpeed * 0.83f), dark_color, 1f);
        GetComponent<tk2dSprite>().color = new Color(cc, cc, cc, GetComponent<tk2dSprite>().color.a);
      }
    }
    else
    {
      GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, GetComponent<tk2dSprite>().color.a);
    }
  }

  /// <summary>
  /// Puts the plain premultiplied shader back on every child sprite, including the ones Start gave
  /// a lit shader.
  /// </summary>
  public void OnApplicationQuit()
  {
    setShader("PremulVertexColor");
  }

  /// <summary>
  /// Loads the shader by resource name and does nothing if it is not found. Inactive children are
  /// included, so hidden indicators and ladders change too.
  /// </summary>
  public void setShader(string a_shader)
  {
    Shader shader = Resources.Load(a_shader, typeof(Shader)) as Shader;
    if (shader != null)
    {
      tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>(true);

      for (int i = 0; i < sprites.Length; i++)
      {
        sprites[i].GetComponent<Renderer>().material.shader = shader;

      }
    }
  }

  /// <summary>
  /// Compares by tile index, not by reference, against LevelManager's lit tile list.
  /// </summary>
  public bool isLitTile(Tile a_tile)
  {
    for (int i = 0; i < LevelManager.instance.m_lit_tiles.Count; i++)
    {
      if (a_tile.index == LevelManager.instance.m_lit_tiles[i].index)
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Builds the four direction indicators, in the order up, left, right, down. Setting the
  /// animator's name renames its GameObject, and that name is what gaze hovering and auto_move
  /// match. Each indicator starts hidden.
  /// </summary>
  public void createDirections()
  {

    GameObject o = (GameObject)Instantiate(Resources.Load("EyetrackerBlockUp"));
    tk2dSpriteAnimator animator = o.GetComponent<tk2dSpriteAnimator>();
    animator.name = "up";
    o.transform.position = transform.position;
    o.transform.parent = transform;
    // Offsets are added after parenting and pushed 1000 units toward the camera, so the indicators
    // draw over the level. The up and right indicators are mirrored with a negative x scale.
    o.transform.position += new Vector3(2.215643f, 2.094466f,- 1000f);
    o.transform.localScale = new Vector3(-1, 1, 1);

    directions.Add(animator);

    animator.Sprite.color = LevelManager.spriteColor(animator.Sprite, true);


    o = (GameObject)Instantiate(Resources.Load("EyetrackerBlockUp"));
    animator = o.GetComponent<tk2dSpriteAnimator>();
    animator.name = "left";
    o.transform.position = transform.position;
    o.transform.parent = transform;
    o.transform.position += new Vector3(-2.08794f, 2.184664f, -1000f);
    directions.Add(animator);

    animator.Sprite.color = LevelManager.spriteColor(animator.Sprite, true);

    o = (GameObject)Instantiate(Resources.Load("EyetrackerBlockDown") );
    animator = o.GetComponent<tk2dSpriteAnimator>();
    animator.name = "right";
    o.transform.position = transform.position;
    o.transform.parent = transform;
    o.transform.position += new Vector3(1.045931f, 1.067007f, -1000f);
    o.transform.localScale = new Vector3(-1, 1, 1);
    directions.Add(animator);

    animator.Sprite.color = LevelManager.spriteColor(animator.Sprite, true);

    o = (GameObject)Instantiate(Resources.Load("EyetrackerBlockDown"));
    animator = o.GetComponent<tk2dSpriteAnimator>();
    animator.name = "down";
    o.transform.position = transform.position;
    o.transform.parent = transform;
    o.transform.position += new Vector3(-1.020283f, 1.017088f, -1000f);
    directions.Add(animator);

    animator.Sprite.color = LevelManager.spriteColor(animator.Sprite, true);

    canUseBlock = true;
  }
  /// <summary>
  /// Returns true when an item equal to a_name, or any item if a_name is empty, has an active fade.
  /// For items {a, b}, hasLayer("b") is true only if LevelManager has a fade for b.
  /// </summary>
  public bool hasLayer(string a_name = "")
  {

    foreach (string item in m_layers)
    {
      if (item == a_name || a_name == string.Empty)
      {
        if (LevelManager.instance.hasFade(item))
        {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Tweens the ladders and the block sprite to spriteColor's visible colour over a_time. The
  /// shadow always takes one second.
  /// </summary>
  private void fadeIn(float a_time = 0.5f, float a_delay = 0f)
  {
    for (int i = 0; i < ladder_sprites.Count; i++)
    {
      tk2dSprite lsprt = ladder_sprites[i];

      DOTween.To(delegate () { return lsprt.color; }, delegate (Color x) { lsprt.color = x; }, LevelManager.spriteColor(lsprt, false), a_time).SetEase(Ease.Linear);
    }

    DOTween.To(delegate () { return sprite.color; }, delegate (Color x) { sprite.color = x; }, LevelManager.spriteColor(sprite, false), a_time).SetEase(Ease.Linear);
    tk2dSprite shadow_sprite = m_shadow_obj.GetComponent<tk2dSprite>();

    DOTween.To(delegate () { return shadow_sprite.color; }, delegate (Color x) { shadow_sprite.color = x; }, LevelManager.spriteColor(shadow_sprite, false), 1.0f).SetEase(Ease.Linear);
  }

  private void fadeOut(float a_time = 0.5f, float a_delay = 0f)
  {
    for (int i = 0; i < ladder_sprites.Count; i++)
    {
      tk2dSprite lsprt = ladder_sprites[i];

      DOTween.To(delegate () { return lsprt.color; }, delegate (Color x) { lsprt.color = x; }, LevelManager.spriteColor(lsprt, true), a_time).SetEase(Ease.Linear);
    }

    DOTween.To(delegate () { return sprite.color; }, delegate (Color x) { sprite.color = x; }, LevelManager.spriteColor(sprite, true), a_time).SetEase(Ease.Linear);

    tk2dSprite shadow_sprite = m_shadow_obj.GetComponent<tk2dSprite>();

    DOTween.To(delegate () { return shadow_sprite.color; }, delegate (Color x) { shadow_sprite.color = x; }, LevelManager.spriteColor(shadow_sprite, true), 1.0f).SetEase(Ease.Linear);
  }

  /// <summary>
  /// Toggles visibility by the current alpha. Above 0.25 the block and its light fade out,
  /// otherwise they fade in. Both use 0.5 s.
  /// </summary>
  public void fade(float a_time = 0.5f)
  {
    if (sprite.color.a > 0.25f)
    {
      fadeOut(0.5f, 0f);
      if (m_block_light != null)
      {
        m_block_light.fadeOut(0.5f, 0f); ;
      }
    }
    else
    {
      fadeIn(0.5f, 0f);
      if (m_block_light != null)
      {
        m_block_light.fadeIn(0.5f, 0f);
      }
    }
  }

  /// <summary>
  /// Turns highlighting off and drops the pick, and fades or forwards the state to the light
  /// depending on a_visible. Note that the visible path toggles by current alpha rather than by
  /// a_inactive.
  /// </summary>
  public void setInactive(bool a_inactive, bool a_visible, float a_time = 0.5f)
  {
    isInactive = a_inactive;
    gameObject.GetComponent<HighlightInterface>().canHighlight = !a_inactive;
    gameObject.GetComponent<HighlightInterface>().off();
    if (m_picked)
    {
      cancelPicked();
      // Moves the cursor 0.1 units up and right after releasing it, the same nudge Update applies
      // when the player drops the block.
      LevelManager.instance.m_cursor.transform.position = new Vector3 (LevelManager.instance.m_cursor.transform.position.x + 0.1f, LevelManager.instance.m_cursor.transform.position.y + 0.1f, LevelManager.instance.m_cursor.transform.position.z);
    }

    if (a_visible)
    {
      fade(a_time);
    }
    else if (m_block_light != null)
    {
      m_block_light.setInactive(a_inactive);
    }


  }

  /// <summary>
  /// Enables an a_size by a_size square running from x down to x-(size-1) and from y up to
  /// y+(size-1), the same shape markTiles uses. Missing tiles are skipped.
  /// </summary>
  private void cleanStartTiles(int a_x, int a_y, int a_size, string a_layer)
  {

    for (int x = 0; x < a_size; x++)
    {
      for (int y = 0; y < a_size; y++)
      {
        Tile t = LevelManager.instance.getCurrentLevel().getTileAt(a_x - x, a_y + y, a_layer);
        if (t != null)
        {
          t.DISABLED = false;
        }
      }
    }
  }

  /// <summary>
  /// OnUpdate callback of the alpha tweens in transparant. It caches the shadow sprite the first
  /// time it runs.
  /// </summary>
  public void updateBlockAlpha()
  {
    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, block_alpha);
    if(shadow_sprite == null )
    {
      shadow_sprite = m_shadow_obj.GetComponent<tk2dSprite>();
    }
    shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, block_alpha);


  }
  /// <summary>
  /// Acts only on a change of state. Turning on tweens block_alpha to 0.5 over one second, and
  /// turning off tweens it to 1. The glow follows only while highlighted. Inactive blocks return
  /// before m_transparant is updated.
  /// </summary>
  public void transparant(bool a_transparant = true)
  {
    if (isInactive)
    {
      return;
    }
    float time = 1f;
    if (a_transparant && !m_transparant)
    {
      if (glow_tween != null) { glow_tween.Kill(); };
      if (highlightInterface.isHighlighted)
      {
        glow_tween = DOTween.To(delegate () { return block_glow.color; }, delegate (Color x) { block_glow.color = x; }, new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 0.5f), time).SetEase(Ease.Linear);
      }

      for (int i = 0; i < ladder_sprites.Count; i++)
      {
        tk2dSprite lsprt = ladder_sprites[i];

        DOTween.To(delegate () { return lsprt.color; }, delegate (Color x) { lsprt.color = x; }, new Color(lsprt.color.r, lsprt.color.g, lsprt.color.b, 0.5f), time).SetEase(Ease.Linear);
      }

      // The block sprite is not tweened directly. block_alpha is tweened and updateBlockAlpha
      // copies it to the block and shadow on each update.
      DOTween.To(delegate () { return block_alpha; }, delegate (float x) { block_alpha = x; }, 0.5f, time).SetEase(Ease.Linear).OnUpdate(updateBlockAlpha);
    }
    else if (!a_transparant && m_transparant)
    {
      if(glow_tween != null) { glow_tween.Kill();};
      if (highlightInterface.isHighlighted)
      {
        glow_tween = DOTween.To(delegate () { return block_glow.color; }, delegate (Color x) { block_glow.color = x; }, new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 1f), time).SetEase(Ease.Linear);
      }

      for (int i = 0; i < ladder_sprites.Count; i++)
      {
        tk2dSprite lsprt = ladder_sprites[i];
        DOTween.To(delegate () { return lsprt.color; }, delegate (Color x) { lsprt.color = x; }, new Color(lsprt.color.r, lsprt.color.g, lsprt.color.b, 1f), time).SetEase(Ease.Linear);
      }
      DOTween.To(delegate () { return block_alpha; }, delegate (float x) { block_alpha = x; }, 1.0f, time).SetEase(Ease.Linear).OnUpdate(updateBlockAlpha);

    }
    m_transparant = a_transparant;
  }

	private void resetLadder(BlockLadder a_ladder)
  {
    if(a_ladder != null)
    {
      a_ladder.resetLadder(upper_check_list);
    }
  }

  /// <summary>
  /// That tile is closest to a_position
  /// </summary>
  /// <param name="a_position"></param>
  /// <returns></returns>
  public Tile closestLadderTile(Vector2 a_position, float a_min_distance = 10000f)
  {
    // Searches the enabled rung tiles of the ladders that ladder_type allows and keeps the nearest
    // one closer than a_min_distance. A tile replaces the current best only when it is strictly
    // closer.
    Tile closest_tile = null;
    float closest_distance = -1f;
    int i = 0;
    if ((ladder_type == "left" || ladder_type.Length == 0) && m_left_block_ladder != null)
    {
      i = 0;
      for (; i < m_left_block_ladder.m_ladder_tiles.Count; i++)
      {
        Tile t = m_left_block_ladder.m_ladder_tiles[i];
        float d = Vector2.Distance(a_position, t.tile_data.position);
        if (!t.DISABLED)
        {
          if (closest_tile == null || d < closest_distance)
          {
            if (d < a_min_distance)
            {
              closest_tile = t;
              closest_distance = d;
            }
          }
        }
      }
    }
    if ((ladder_type == "right" || ladder_type.Length == 0) && m_right_block_ladder != null)
    {
      i = 0;
      for (; i < m_right_block_ladder.m_ladder_tiles.Count; i++)
      {
        Tile t = m_right_block_ladder.m_ladder_tiles[i];
        float d = Vector2.Distance(a_position, t.tile_data.position);
        if (!t.DISABLED)
        {
          if (closest_tile == null || d < closest_distance)
          {
            if (d < a_min_distance)
            {
              closest_tile = t;
              closest_distance = d;
            }
          }
        }
      }
    }

    // If all nine top tiles hold one block, the search moves to that block, with the best distance
    // found here as its limit (or a_min_distance if none was found). The top block's result is
    // returned.
    Block block_on_top = null;
    if (hasBlockOnTop(ref block_on_top) == 9)
    {
      if(closest_tile == null)
      {
        closest_distance = a_min_distance;
      }
      return block_on_top.closestLadderTile(a_position, closest_distance);
    }

    return closest_tile;
  }

  /// <summary>
  /// Builds the left ladder as a diagonal chain from the bottom tile at (x-1, y-1) to the top tile
  /// at (x-5, y+3). With a new bottom tile, the rungs land on (x-2, y), (x-3, y+1) and (x-4, y+2)
  /// in the blockLadder layer. It fails and resets when rungs are missing.
  /// </summary>
  private bool createLeftLadder(Block a_extended_block = null)
  {

    if (ladder_type == "right")
    {
      return false;
    }
    // With an extended block (this block sitting on it), the bottom starts from that block's
    // anchor on that block's layer, so the ladder runs down to the lower ground.
    Vector2 bottom_tile_index = new Vector2(m_current_tile.xIndex() - 1, m_current_tile.yIndex() - 1);
    if (a_extended_block != null)
    {
      bottom_tile_index = new Vector2(a_extended_block.m_current_tile.xIndex() - 1, a_extended_block.m_current_tile.yIndex() - 1);
      m_left_block_ladder.m_ladder_bottom_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)bottom_tile_index.x, (int)bottom_tile_index.y, a_extended_block.m_current_tile.tile_data.layer);


    }
    else
    {
      m_left_block_ladder.m_ladder_bottom_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)bottom_tile_index.x, (int)bottom_tile_index.y, m_current_tile.tile_data.layer);

    }



    // The top tile must lie on upper_layer, must not carry a jumpto message, and must be an upper
    // tile, or it is dropped. A ladder can exist with only a bottom or only a top.
    Vector2 top_ladder_index = new Vector2(m_current_tile.xIndex() - 5, m_current_tile.yIndex() + 3);
    Tile top_ladder_tile = LevelManager.instance.getCurrentLevel().tileFromIndex(m_current_tile.xIndex() - 5, m_current_tile.yIndex() + 3, upper_layer);
    m_left_block_ladder.m_ladder_top_tile = null;
    if (top_ladder_tile != null && !top_ladder_tile.tile_data.message.Contains("jumpto"))
    {
      m_left_block_ladder.m_ladder_top_tile = top_ladder_tile;
    }

    // When the top tile was accepted or never found, the blockLadder tile at the same index may
    // name a link. That named tile becomes top_link and is joined to the top tile further down.
    Tile top_link = null;
    if (m_left_block_ladder.m_ladder_top_tile != null && !m_left_block_ladder.m_ladder_top_tile.tile_data.upper)
    {
      m_left_block_ladder.m_ladder_top_tile = null;
    }
    else
    {
      Tile ladder_start_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)top_ladder_index.x, (int)top_ladder_index.y, "blockLadder");
      if (ladder_start_tile != null && ladder_start_tile.tile_data.link.Length > 0)
      {
        top_link = LevelManager.instance.getCurrentLevel().tileFromName(ladder_start_tile.tile_data.link);
      }
    }



    // Nothing is built when both ends are missing.
    if (m_left_block_ladder.m_ladder_bottom_tile != null || m_left_block_ladder.m_ladder_top_tile != null)
    {
      UnityEngine.Debug.Log("Got ladder tiles");
      if(m_left_block_ladder.m_ladder_top_tile != null)
      {
        m_left_block_ladder.m_ladder_top_tile.DISABLED = false;
        m_left_block_ladder.m_ladder_top_tile.z_value = transform.position.z - 10;
        m_left_block_ladder.m_ladder_top_tile.tile_data.name = "topLadderLeft" + m_current_tile.index;
        m_left_block_ladder.m_ladder_top_tile.tile_data.message = string.Empty;
      }

      // The chain needs size tiles: 3 rungs, or 7 when extended. A fresh bottom tile joins as the
      // first entry, which raises size by one and drops addInt to 0, so the rung positions stay
      // the same either way.
      int i = 0;
      int size = 3;
      int addInt = 1;
      if (a_extended_block != null)
      {
        size = 7;
      }
      // A bottom tile already flagged as a ladder is left as it is and does not join this chain.
      if(m_left_block_ladder.m_ladder_bottom_tile != null && !m_left_block_ladder.m_ladder_bottom_tile.tile_data.ladder)
      {
        m_left_block_ladder.m_ladder_bottom_tile.tile_data.name = "bottomLadderLeft" + m_current_tile.index;
        m_left_block_ladder.m_ladder_bottom_tile.tile_data.ladder = true;
        m_left_block_ladder.m_ladder_bottom_tile.tile_data.message = "bottomLadderRight";
        m_left_block_ladder.m_ladder_bottom_tile.layer_change = true;
        m_left_block_ladder.m_ladder_tiles.Add(m_left_block_ladder.m_ladder_bottom_tile);

        ++i;
        ++size;
        --addInt;
      }
      int first_index = i;
      // Rung i sits at (bx-(i+addInt), by+(i+addInt)). Each rung after the first links both ways
      // to the entry added before it.
      for (; i < size; i++)
      {
        int x = (int)bottom_tile_index.x -(i + addInt);
        int y = (int)bottom_tile_index.y +(i + addInt);

        Tile t = LevelManager.instance.getCurrentLevel().tileFromIndex(x, y, "blockLadder");
        if (t != null)
        {
          t.tile_data.name = "ladderLeft" + m_current_tile.index+"-"+i;
          t.tile_data.ladder = true;
          t.z_value = transform.position.z - 10f;
          if(i > 0)
          {
            t.tile_data.link = m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1].tile_data.name;
            t.addLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
            t.addBackLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
          }
          m_left_block_ladder.m_ladder_tiles.Add(t);
        }
      }

      // The bottom tile's link names the first rung, which is entry 1 in the list.
      if (m_left_block_ladder.m_ladder_bottom_tile != null && m_left_block_ladder.m_ladder_tiles.Count > 1)
      {
        m_left_block_ladder.m_ladder_bottom_tile.tile_data.link = m_left_block_ladder.m_ladder_tiles[1].tile_data.name;
      }


      // Fewer tiles than size means a rung is off the map. The half-built ladder is reset and the
      // side reports failure.
      if (m_left_block_ladder.m_ladder_tiles.Count < size)
      {
        m_left_block_ladder.resetLadder(upper_check_list);
        return false;
      }

      // Links each entry to the next one in both directions, and the last rung to the top tile, so
      // pathfinding can walk the whole chain.
      int ii = 0;
      for (; ii < m_left_block_ladder.m_ladder_tiles.Count; ii++)
      {
        Tile ladder = m_left_block_ladder.m_ladder_tiles[ii];
        if (ii < m_left_block_ladder.m_ladder_tiles.Count - 1)
        {
          m_left_block_ladder.m_ladder_tiles[ii].addLinkedTile(m_left_block_ladder.m_ladder_tiles[ii + 1]);
          m_left_block_ladder.m_ladder_tiles[ii].addBackLinkedTile(m_left_block_ladder.m_ladder_tiles[ii + 1]);
        }
        else if (m_left_block_ladder.m_ladder_top_tile != null)
        {
          m_left_block_ladder.m_ladder_tiles[ii].addLinkedTile(m_left_block_ladder.m_ladder_top_tile);
          m_left_block_ladder.m_ladder_tiles[ii].addBackLinkedTile(m_left_block_ladder.m_ladder_top_tile);
        }

      }
      // The first rung and the last rung are flagged as layer changes, as are the bottom and top
      // tiles. These are the points where the chain joins the two floor layers.
      m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1].layer_change = true;
      m_left_block_ladder.m_ladder_tiles[first_index].layer_change = true;

      // Without a top_link, the top tile points to the last rung and gets the topLadder message.
      // With one, it is also joined both ways to top_link.
      if(m_left_block_ladder.m_ladder_top_tile != null)
        {
          m_left_block_ladder.m_ladder_top_tile.tile_data.ladder = true;
          if (top_link == null)
          {
            m_left_block_ladder.m_ladder_top_tile.tile_data.link = m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1].tile_data.name;
            m_left_block_ladder.m_ladder_top_tile.tile_data.message = "topLadder";
            m_left_block_ladder.m_ladder_top_tile.addLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
            m_left_block_ladder.m_ladder_top_tile.addBackLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
          }
          else
          {
            m_left_block_ladder.m_ladder_top_tile.addLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
            m_left_block_ladder.m_ladder_top_tile.addBackLinkedTile(m_left_block_ladder.m_ladder_tiles[m_left_block_ladder.m_ladder_tiles.Count - 1]);
            m_left_block_ladder.m_ladder_top_tile.tile_data.link = top_link.tile_data.name;
            m_left_block_ladder.m_ladder_top_tile.addLinkedTile(top_link);
            m_left_block_ladder.m_ladder_top_tile.addBackLinkedTile(top_link);
            top_link.addLinkedTile(m_left_block_ladder.m_ladder_top_tile);
            top_link.addBackLinkedTile(m_left_block_ladder.m_ladder_top_tile);
          }
          m_left_block_ladder.m_ladder_top_tile.layer_change = true;

        }

      return true;
    }
    return false;
  }

  /// <summary>
  /// Forwards the new top tile to the ladder's own relinking.
  /// </summary>
  private void connectLadderTiles(BlockLadder a_link_ladder, Tile a_new_ladder_tile)
  {
    a_link_ladder.reLinkTopLadder(a_new_ladder_tile);
  }

  /// <summary>
  /// Returns the ladder whose top tile has the same grid index as a_tile, checking the left ladder
  /// first. Returns null if neither matches.
  /// </summary>
  public BlockLadder hasLadderTile(Tile a_tile)
  {
    if(m_left_block_ladder != null && m_left_block_ladder.m_ladder_top_tile != null && a_tile.tile_data.tile_index == m_left_block_ladder.m_ladder_top_tile.tile_data.tile_index)
    {
      return m_left_block_ladder;
    }
    if (m_right_block_ladder != null && m_right_block_ladder.m_ladder_top_tile != null && a_tile.tile_data.tile_index == m_right_block_ladder.m_ladder_top_tile.tile_data.tile_index)
    {
      return m_right_block_ladder;
    }
    return null;
  }

  /// <summary>
  /// True when a_tile is one of the rung tiles of either ladder. The top tile is not in that list.
  /// </summary>
  public bool isLadderTile(Tile a_tile)
  {
    if(m_left_block_ladder != null && m_left_block_ladder.m_ladder_tiles.Contains(a_tile))
    {
      return true;
    }
    if (m_right_block_ladder != null && m_right_block_ladder.m_ladder_tiles.Contains(a_tile))
    {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Mirror of createLeftLadder. The bottom is (x+1, y+1) and the top (x-3, y+5), so with a fresh
  /// bottom tile the rungs are (x, y+2), (x-1, y+3) and (x-2, y+4). The rules for size, linking and
  /// reset are the same.
  /// </summary>
  private bool createRightLadder(Block a_extended_block = null)
  {
    if (ladder_type == "left")
    {
      return false;
    }
    // The extended case again starts from the lower block's anchor, so a carried block's ladder
    // reaches the ground.
    Vector2 bottom_tile_index = new Vector2(m_current_tile.xIndex()+1, m_current_tile.yIndex()+1);


    if (a_extended_block != null)
    {
      bottom_tile_index = new Vector2(a_extended_block.m_current_tile.xIndex() + 1, a_extended_block.m_current_tile.yIndex() + 1);
      m_right_block_ladder.m_ladder_bottom_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)bottom_tile_index.x, (int)bottom_tile_index.y, a_extended_block.m_current_tile.tile_data.layer);


    }
    else
    {
      m_right_block_ladder.m_ladder_bottom_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)bottom_tile_index.x, (int)bottom_tile_index.y, m_current_tile.tile_data.layer);

    }



    // Same acceptance rules for the top tile as on the left side.
    Vector2 top_ladder_index = new Vector2(m_current_tile.xIndex() - 3, m_current_tile.yIndex() + 5);
    Tile top_ladder_tile = LevelManager.instance.getCurrentLevel().tileFromIndex(m_current_tile.xIndex() - 3, m_current_tile.yIndex() + 5, upper_layer);
    m_right_block_ladder.m_ladder_top_tile = null;
    if (top_ladder_tile != null && !top_ladder_tile.tile_data.message.Contains("jumpto"))
    {
      m_right_block_ladder.m_ladder_top_tile = top_ladder_tile;
    }

    Tile top_link = null;
    if (m_right_block_ladder.m_ladder_top_tile != null && !m_right_block_ladder.m_ladder_top_tile.tile_data.upper)
    {
      m_right_block_ladder.m_ladder_top_tile = null;
    }
    else
    {
      Tile ladder_start_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)top_ladder_index.x, (int)top_ladder_index.y, "blockLadder");
      if (ladder_start_tile != null && ladder_start_tile.tile_data.link.Length > 0)
      {
        top_link = LevelManager.instance.getCurrentLevel().tileFromName(ladder_start_tile.tile_data.link);
      }
    }



    if (m_right_block_ladder.m_ladder_bottom_tile != null || m_right_block_ladder.m_ladder_top_tile != null)
    {
      UnityEngine.Debug.Log("Got ladder tiles");
      if (m_right_block_ladder.m_ladder_top_tile != null)
      {
        m_right_block_ladder.m_ladder_top_tile.DISABLED = false;
        m_right_block_ladder.m_ladder_top_tile.z_value = transform.position.z - 10;
        m_right_block_ladder.m_ladder_top_tile.tile_data.name = "topLadderRight" + m_current_tile.index;
        m_right_block_ladder.m_ladder_top_tile.tile_data.message = string.Empty;

      }

      // Same counting as on the left: 3 rungs, 7 when extended, and one more when a fresh bottom
      // tile joins.
      int i = 0;
      int size = 3;
      int addInt = 1;
      if (a_extended_block != null)
      {
        size = 7;
      }
      if (m_right_block_ladder.m_ladder_bottom_tile != null && !m_right_block_ladder.m_ladder_bottom_tile.tile_data.ladder)
      {
        m_right_block_ladder.m_ladder_bottom_tile.tile_data.name = "bottomLadderRight" + m_current_tile.index;
        m_right_block_ladder.m_ladder_bottom_tile.tile_data.ladder = true;
        m_right_block_ladder.m_ladder_bottom_tile.tile_data.message = "bottomLadderLeft";
        m_right_block_ladder.m_ladder_bottom_tile.layer_change = true;
        m_right_block_ladder.m_ladder_tiles.Add(m_right_block_ladder.m_ladder_bottom_tile);

        ++i;
        ++size;
        --addInt;
      }
      int first_index = i;
      for (; i < size; i++)
      {
        int x = (int)bottom_tile_index.x - (i + addInt);
        int y = (int)bottom_tile_index.y + (i + addInt);

        Tile t = LevelManager.instance.getCurrentLevel().tileFromIndex(x, y, "blockLadder");
        if (t != null)
        {
          t.tile_data.name = "ladderRight"+ m_current_tile.index + "-" + i;
          t.tile_data.ladder = true;
          t.z_value = transform.position.z - 10f;
          if (i > 0)
          {
            t.tile_data.link = m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1].tile_data.name;
            t.addLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);
            t.addBackLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);
          }
          m_right_block_ladder.m_ladder_tiles.Add(t);
        }
      }

      if(m_right_block_ladder.m_ladder_bottom_tile != null && m_right_block_ladder.m_ladder_tiles.Count > 1)
      {
        m_right_block_ladder.m_ladder_bottom_tile.tile_data.link = m_right_block_ladder.m_ladder_tiles[1].tile_data.name;
        foreach(Tile tile in m_right_block_ladder.m_ladder_bottom_tile.m_linked_tiles)
        {
          Debug.Log(tile.m_tile_name);
        }
      }


      // A short chain is reset and reported as failed, exactly as on the left side.
      if (m_right_block_ladder.m_ladder_tiles.Count < size)
      {
        m_right_block_ladder.resetLadder(upper_check_list);
        return false;
      }

      int ii = 0;
      for (; ii < m_right_block_ladder.m_ladder_tiles.Count; ii++)
      {
        Tile ladder = m_right_block_ladder.m_ladder_tiles[ii];
        if (ii < m_right_block_ladder.m_ladder_tiles.Count - 1)
        {
          m_right_block_ladder.m_ladder_tiles[ii].addLinkedTile(m_right_block_ladder.m_ladder_tiles[ii + 1]);
          m_right_block_ladder.m_ladder_tiles[ii].addBackLinkedTile(m_right_block_ladder.m_ladder_tiles[ii + 1]);
        }
        else if (m_right_block_ladder.m_ladder_top_tile != null)
        {
          m_right_block_ladder.m_ladder_tiles[ii].addLinkedTile(m_right_block_ladder.m_ladder_top_tile);
          m_right_block_ladder.m_ladder_tiles[ii].addBackLinkedTile(m_right_block_ladder.m_ladder_top_tile);
        }

      }
      m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1].layer_change = true;
      m_right_block_ladder.m_ladder_tiles[first_index].layer_change = true;

      if(m_right_block_ladder.m_ladder_top_tile != null)
        {
          m_right_block_ladder.m_ladder_top_tile.tile_data.ladder = true;
          if (top_link == null)
          {
            m_right_block_ladder.m_ladder_top_tile.tile_data.link = m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1].tile_data.name;
            m_right_block_ladder.m_ladder_top_tile.tile_data.message = "topLadder";
            m_right_block_ladder.m_ladder_top_tile.addLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);
            m_right_block_ladder.m_ladder_top_tile.addBackLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);

          }
          else
          {
            m_right_block_ladder.m_ladder_top_tile.addLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);
            m_right_block_ladder.m_ladder_top_tile.addBackLinkedTile(m_right_block_ladder.m_ladder_tiles[m_right_block_ladder.m_ladder_tiles.Count - 1]);
            m_right_block_ladder.m_ladder_top_tile.tile_data.link = top_link.tile_data.name;
            m_right_block_ladder.m_ladder_top_tile.addLinkedTile(top_link);
            m_right_block_ladder.m_ladder_top_tile.addBackLinkedTile(top_link);
            top_link.addLinkedTile(m_right_block_ladder.m_ladder_top_tile);
            top_link.addBackLinkedTile(m_right_block_ladder.m_ladder_top_tile);
            top_link.tile_data.message = string.Empty;
          }
          m_right_block_ladder.m_ladder_top_tile.layer_change = true;

        }


      return true;
    }
    return false;
  }

  /// <summary>
  /// Creates the BlockLadder objects on first use, only for the sides ladder_type allows. It then
  /// resets both ladders and rebuilds them from the current position. A side that fails is only
  /// logged.
  /// </summary>
  public void createLadder(Block a_extended_left = null, Block a_extended_right = null)
  {
    if (m_left_block_ladder == null)
    {
      if (ladder_type == "left" || ladder_type.Length == 0)
      {
        m_left_block_ladder = new BlockLadder(this);
      }
    }
    if (m_right_block_ladder == null)
    {
      if (ladder_type == "right" || ladder_type.Length == 0)
      {
        m_right_block_ladder = new BlockLadder(this);
      }
    }

    // Resetting a ladder may clear Repin.onBlockLadder. The value read after the left reset is
    // restored if the right reset cleared it, so Repin stays on the ladder through the rebuild.
    bool on_ladder = false;
    if(m_left_block_ladder != null)
    {
      resetLadder(m_left_block_ladder);
    }
    on_ladder = Repin.inst.onBlockLadder;

    if (m_right_block_ladder != null)
    {
      resetLadder(m_right_block_ladder);
    }
    if(on_ladder && !Repin.inst.onBlockLadder)
    {
      Repin.inst.onBlockLadder = true;
    }
    // The extended blocks pass through unchanged, so each side can start from the lower block's
    // anchor.
    if (ladder_type != "right" && !createLeftLadder(a_extended_left))
    {
      UnityEngine.Debug.Log("Can't create left ladder");
    }
    if (ladder_type != "left" && !createRightLadder(a_extended_right))
    {
      UnityEngine.Debug.Log("Can't create right ladder");
    }
  }

  /// <summary>
  /// Index match against the tiles on top of the block.
  /// </summary>
  public bool hasUppertile(Tile a_tile)
  {
    for (int i = 0; i < upper_check_list.Count; i++)
    {
      if (upper_check_list[i].index == a_tile.index)
      {
        return true;
      }
    }
    return false;
  }

  public bool hasShadowTile(Tile a_tile)
  {
    for (int i = 0; i < block_shadow.Count; i++)
    {
      if (block_shadow[i].index == a_tile.index)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Re-runs the transparency decision of add_block_shadow without rebuilding the shadow tiles.
  /// </summary>
  public void updateBlockShadow()
  {
    bool has_repin = false;

    foreach (Tile t in block_shadow)
    {
      if (t.hasRepin)
      {
        has_repin = true;
      }
    }

    // && binds tighter than ||, so the block turns transparent either when Repin is behind it and
    // not on top of it, or when the portal's furniture overlaps the block's middle.
    if (has_repin && !hasUpperRepin() || portal != null && portal.overlapFurnitures(new Vector2(m_mid_go.transform.position.x, m_mid_go.transform.position.y)))
    {
      transparant();
    }
    else
    {
      transparant(false);
    }


  }
  /// <summary>
  /// Builds a staircase of tiles behind the block. From the top row down, it covers 4, 5, 6 and 7
  /// tiles starting at x-6 on rows y+6 to y+3, then 3 tiles from x-5 on y+2, 2 from x-4 on y+1, and
  /// x-3 on row y. A null tile falls back to the current anchor.
  /// </summary>
  public void add_block_shadow(Tile a_tile)
  {
    if (a_tile == null)
    {
      a_tile = m_current_tile;
    }
    // The list is rebuilt from scratch on every call, so a moved block leaves no stale shadow
    // tiles.
    block_shadow.Clear();
    int i = 0;
    for (i = 0; i < 4; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 6 + i, a_tile.yIndex() + 6, a_tile.tile_data.layer));

    }
    for (i = 0; i < 5; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 6 + i, a_tile.yIndex() + 5, a_tile.tile_data.layer));

    }
    for (i = 0; i < 6; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 6 + i, a_tile.yIndex() + 4, a_tile.tile_data.layer));

    }
    for (i = 0; i < 7; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 6 + i, a_tile.yIndex() + 3, a_tile.tile_data.layer));

    }
    for (i = 0; i < 3; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 5 + i, a_tile.yIndex() + 2, a_tile.tile_data.layer));

    }
    for (i = 0; i < 2; i++)
    {
      block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 4 + i, a_tile.yIndex() + 1, a_tile.tile_data.layer));

    }
    block_shadow.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(a_tile.xIndex() - 3, a_tile.yIndex(), a_tile.tile_data.layer));

    // Tiles off the map come back null and are dropped, so near an edge the list is shorter than
    // 28.
    block_shadow.RemoveAll(item => item == null);

    bool has_repin = false;

    foreach (Tile t in block_shadow)
    {
      if (t.hasRepin)
      {
        has_repin = true;
      }
    }

    if (has_repin && !hasUpperRepin() || portal != null && portal.overlapFurnitures(new Vector2(m_mid_go.transform.position.x, m_mid_go.transform.position.y)))
    {
      transparant();
    }
    else
    {
      transparant(false);
    }
  }

  /// <summary>
  /// True if Repin stands on any tile on top of the block. Repin there keeps the block opaque even
  /// when Repin's tile is also a shadow tile.
  /// </summary>
  public bool hasUpperRepin()
  {
    for (int i = 0; i < upper_check_list.Count; i++)
    {
      if (upper_check_list[i].hasRepin)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Sets the same 3x3 area (x..x-2, y..y+2) to a_disable using getTileAt without a layer, and
  /// appends each tile to check_list. The list is not cleared first.
  /// </summary>
  public void disableBlockTiles(bool a_disable)
  {
    List<Tile> disable_tiles = new List<Tile>();
    disable_tiles.Add(m_current_tile);
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 1, m_current_tile.yIndex()));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 2, m_current_tile.yIndex()));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex(), m_current_tile.yIndex() + 1));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 1, m_current_tile.yIndex() + 1));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 2, m_current_tile.yIndex() + 1));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex(), m_current_tile.yIndex() + 2));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 1, m_current_tile.yIndex() + 2));
    disable_tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() - 2, m_current_tile.yIndex() + 2));

    for (int i = 0; i < disable_tiles.Count; i++)
    {
      disable_tiles[i].DISABLED = a_disable;
      check_list.Add(disable_tiles[i]);
    }
  }
  /// <summary>
  /// With sprite lighting, the block is tinted dark unless its tile is lit. A light sprite is then
  /// placed over m_mid_tile, keeping the prefab's z, and the method returns early. Otherwise a spot
  /// light is made at z -200 together with a dark overlay, and the tiles are lit.
  /// </summary>
  public void createLightMask()
  {
    if (LevelManager.instance.m_using_sprite_lightning)
    {
      if(!isLitTile(m_current_tile))
      {
        GetComponent<tk2dSprite>().color = new Color(dark_color, dark_color, dark_color, GetComponent<tk2dSprite>().color.a);
      }

		  
      mask_go = (GameObject)Instantiate(Resources.Load("BlockLightSprite"));
      mask_go.transform.position = new Vector3(m_mid_tile.transform.position.x, m_mid_tile.transform.position.y, mask_go.transform.position.z);
      mask_go.name = "BlockLight";
      m_block_light = mask_go.GetComponent<BlockLight>();
      m_block_light.m_block = this;
      return;
    }
    // The spot path sets the range before illuminate, so the light and the lit tiles start out
    // together.
    mask_go = (GameObject)Instantiate(Resources.Load("BlockLightSpot"));
    mask_go.transform.position = new Vector3(m_mid_tile.transform.position.x, m_mid_tile.transform.position.y, -200);
    mask_go.name = "BlockLight";
    m_block_light = mask_go.GetComponent<BlockLight>();
    m_block_light.m_block = this;

    m_block_light.setRange();

    GameObject m_block_light_dark_go = (GameObject)Instantiate(Resources.Load("BlockLightDark"));

    m_block_light_dark_go.AddComponent<LitObject>();

    updateBlockLightRange();
    illuminate(LevelManager.instance.m_block_light_size);

  }

  public void updateBlockLightRange()
  {
	}

  /// <summary>
  /// glowIn and glowOut chain each other through OnComplete. The glow pulses between alpha 0.8 and
  /// 0 every second until cancelGlow or transparant kills the tween.
  /// </summary>
  public void glowIn()
  {
    if (glow_tween != null) { glow_tween.Kill(); };
    glow_tween = DOTween.To(delegate () { return block_glow.color; }, delegate (Color x) { block_glow.color = x; }, new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 0.8f), 1f).SetEase(Ease.Linear).OnComplete(glowOut);
  }
  public void glowOut()
  {
    if (glow_tween != null) { glow_tween.Kill(); };
    glow_tween = DOTween.To(delegate () { return block_glow.color; }, delegate (Color x) { block_glow.color = x; }, new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 0f), 1f).SetEase(Ease.Linear).OnComplete(glowIn);
  }

  /// <summary>
  /// Kills the pulse and fades the glow to 0 without chaining a new tween.
  /// </summary>
  public void cancelGlow()
  {
    if (glow_tween != null) { glow_tween.Kill(); };
    glow_tween = DOTween.To(delegate () { return block_glow.color; }, delegate (Color x) { block_glow.color = x; }, new Color(block_glow.color.r, block_glow.color.g, block_glow.color.b, 0f), 1f).SetEase(Ease.Linear);
  }

  /// <summary>
  /// Order matters. The portal pull runs first and returns. Then come the static and tween gates,
  /// the light follow, the interaction gates, and the pick toggle. Move processing is last, so a
  /// pick and a move never start in the same frame.
  /// </summary>
  public void Update()
  {

    // Pulls the block toward the portal each frame, with the step scaled by the pull speed and by
    // input. For example, with pull_speed 10.2, fromRight true, Right held and 0.02 s frames, the
    // step is 10.2 × 0.5 × 0.02 = 0.102 units. The indicators show the input direction.
    if(pulled_by_portal)
    {
      pull_speed = Mathf.Clamp(pull_speed + pull_speed * Time.deltaTime, 0f, 30f);
      string arrows = PavilionInput.pushedArrowKeys();
      if (arrows.Contains("Right") || arrows.Contains("Up") || PavilionInput.Stick.Right.IsPressed || PavilionInput.Stick.Up.IsPressed)
      {
 
        if ( arrows.Contains("Right") || PavilionInput.Stick.Right.IsPressed)
        {
          setDirectionSprites(1, 0);

        }
        else if (arrows.Contains("Up") || PavilionInput.Stick.Up.IsPressed)
        {
          setDirectionSprites(0, 1);
        }
        // The same input gives opposite speeds depending on fromRight: 0.5 times when it matches
        // the side the block came from, and 1.5 times otherwise.
        if (fromRight)
        {
          gameObject.transform.position += ((mansion_portal.transform.position - transform.position).normalized) * (pull_speed*0.5f * Time.deltaTime);
        }
        else
        {
          gameObject.transform.position += (( mansion_portal.transform.position - transform.position).normalized) * (pull_speed * 1.5f * Time.deltaTime);
        }

      }
      else if (arrows.Contains("Left") || arrows.Contains("Down") || PavilionInput.Stick.Left.IsPressed || PavilionInput.Stick.Down.IsPressed)
      {

        if (arrows.Contains("Left") || PavilionInput.Stick.Left.IsPressed)
        {
          setDirectionSprites(-1, 0);
        }
       else  if (arrows.Contains("Down") || PavilionInput.Stick.Down.IsPressed)
        {
          setDirectionSprites(0, -1);
        }
        if (!fromRight)
        {
          gameObject.transform.position += (( mansion_portal.transform.position - transform.position).normalized) * (pull_speed*0.5f * Time.deltaTime);
        }
        else
        {
          gameObject.transform.position += (( mansion_portal.transform.position - transform.position).normalized) * (pull_speed * 1.5f * Time.deltaTime);
        }

      }
      else
      {

          // With no input, the block moves at the plain pull speed and all direction indicators
          // hide.
          gameObject.transform.position += ((mansion_portal.transform.position - transform.position).normalized) * (pull_speed * Time.deltaTime);
        setDirectionSprites(0, 0);
      }
      Vector3 sample_face_position = mansion_portal.transform.position;
      sample_face_position = new Vector2(sample_face_position.x, sample_face_position.y);

      // Within 0.1 units of the portal in x and y, the pull ends and the block is set to z -98.
      // After the portal fades in, the block fades out after a 4 s delay and sinks 3 units over 4
      // s, then turns inactive. After the portal fades out, a 2 s zero move acts as a pause before
      // the next level loads.
      if (Vector2.Distance(sample_face_position, new Vector2(transform.position.x, transform.position.y)) < 0.1f)
      {
        LevelManager.instance.playSound("apartment");
        block_dir_right.Sprite.color = LevelManager.spriteColor(block_dir_right.Sprite, true);
        block_dir_left.Sprite.color = LevelManager.spriteColor(block_dir_left.Sprite, true);
        this.setDirectionSprites(0, 0);
        pulled_by_portal = false;
        transform.position = new Vector3(transform.position.x, transform.position.y, -98f);

        // Everything after the arrival waits for the portal tween, and each later stage is started
        // from the OnComplete of the one before.
        UnityEngine.Object.FindObjectOfType<MansionPortal>().fadeInPortal().OnComplete(delegate{
          tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
          for (int i = 0; i < sprites.Length; i++)
          {
            tk2dSprite bsprite = sprites[i];
              DOTween.To(delegate () {return bsprite.color;},delegate(Color c){ bsprite.color = c;},new Color(1f,1f,1f,0f), 1f).SetDelay(4f);
          }
          LevelManager.instance.camera().followObject(null, false);
          transform.DOMove(new Vector3(0f, -3f, 0f), 4.0f).SetRelative().SetEase(Ease.InSine).SetDelay(1.0f).OnComplete(delegate ()
          {

            setInactive(true, false, 0.5f);

            LevelManager.instance.m_cursor.Stop();

              FindObjectOfType<MansionPortal>().fadeOutPortal().OnComplete(delegate 
              {
                transform.DOMove(new Vector3(0f, 0f, 0f), 2.0f).SetRelative().OnComplete(delegate ()
               {

                 LevelManager.instance.nextLevel("a1_end", "start", true);

               });
              
            });
          });

        });
      }
      // While pulled, no other Update logic runs, so the block cannot be picked or moved.
      return;
    }

    // The static flag stops every block at once, for example during the darkness ladder sequence
    // in endBlockMove.
    if (canUseBlock == false)
    {
      return;
    }

    // Waits for the pick camera tween, so the block cannot move before the camera has reached it.
    if (start_tweener != null && start_tweener.IsPlaying()) { return; }
    //Update Light position
    if (lightBlock && mask_go != null)
    {
      mask_go.transform.position = new Vector3(m_mid_tile.transform.position.x, m_mid_tile.transform.position.y + 0.2f, mask_go.transform.position.z);
      updateBlockLightRange();
    }

    // No input is handled while interacting, during an OSF, or while inactive.
    if (isInteracting || LevelManager.instance.isOsfPlaying() || isInactive)
    {
      return;
    }

    GameObject sel_obj = LevelManager.instance.m_cursor.GetComponent<Cursor>().m_closest_interact.Key;
    // Outside eyetracker mode, when the camera follows nothing and hoover is off, some non-lamp
    // interactable must be selected, or the rest is skipped.
    if (LevelManager.instance.camera().m_follow_object == null && PavilionInput.input_mode != (int)PavilionInput.InputMode.eyetracker_mode && !hoover)
    {
      if (sel_obj == null || sel_obj != null && sel_obj.tag == "Lamp")
      {
        return;
      }
    }

    if (m_picked && sel_obj == null)
    {
      LevelManager.instance.m_cursor.updateHighlight();
    }

    // A pick toggle needs activate input, an auto-activate from the highlight, or a touch, and the
    // cursor's closest interactable must be this block's m_mid_go.
    if (!LevelManager.instance.isOsfPlaying() && (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate || PavilionInput.wasTouched()))
    {
      if (sel_obj != null && sel_obj.GetInstanceID() == m_mid_go.GetInstanceID())
      {

        // With an eyetracker, activation toggles the pick and shows all indicators. Picking shows
        // the gold bars and starts the camera follow, and unpicking releases both.
        if (LevelManager.instance.hasEyetracker == true)
        {
          m_picked = !m_picked;
          showAllDirectionSprites(true);
          highlightInterface.off(true);
          highlightInterface.resetAutoHighlight();
          if (!m_picked)
          {
            LevelManager.instance.camera().followObject(null, false);
            cancelPicked();
          }
          else
          {
            Repin.inst.hasBlock = this;
            DOTween.To(delegate () { return block_goldbars.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars.GetComponent<tk2dSprite>().color.r, block_goldbars.GetComponent<tk2dSprite>().color.g, block_goldbars.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);
            DOTween.To(delegate () { return block_goldbars_glow.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars_glow.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars_glow.GetComponent<tk2dSprite>().color.r, block_goldbars_glow.GetComponent<tk2dSprite>().color.g, block_goldbars_glow.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);

            start_tweener = LevelManager.instance.camera().followObject(followblock);

          }
        }
        else
        {
          // Dropping a picked block puts the cursor back under the camera, nudges it 0.1 units,
          // and turns the yellow highlight back on.
          if (m_picked)
          {
            LevelManager.instance.m_cursor.gameObject.transform.parent = LevelManager.instance.camera().transform;
            LevelManager.instance.camera().followObject(null, false);
            cancelPicked();
            LevelManager.instance.m_cursor.transform.position = new Vector3(LevelManager.instance.m_cursor.transform.position.x + 0.1f, LevelManager.instance.m_cursor.transform.position.y + 0.1f, LevelManager.instance.m_cursor.transform.position.z);
            this.gameObject.GetComponent<HighlightInterface>().on(new Color(0.77f, 0.68f, 0.2f));
          }
          else if (!m_picked)
          {
            // Picking starts the camera follow and resets the other block lights. Outside touch
            // mode it locks the cursor under m_mid_go. It also stores the mouse offset, shows the
            // gold bars and marks the block as Repin's.
            start_tweener = LevelManager.instance.camera().followObject(followblock);
            if (m_block_light)
            {
              for (int i = 0; i < LevelManager.instance.m_block_lights.Count; i++)
              {
                if (LevelManager.instance.m_block_lights[i].m_block.GetInstanceID() != GetInstanceID())
                {
                  LevelManager.instance.m_block_lights[i].reset();
                }
              }

            }

            LevelManager.instance.m_cursor.activePS().Stop();

            // In touch mode the cursor is not locked or reparented.
            if (PavilionInput.input_mode != (int)PavilionInput.InputMode.touch_mode)
            {
              LevelManager.instance.m_cursor.isLocked = true;
              LevelManager.instance.m_cursor.gameObject.transform.parent = m_mid_go.transform;
              LevelManager.instance.m_cursor.GetComponentInChildren<ParticleSystem>().startSize = 0.5f;
            }
            block_moved.x = 0f;
            block_moved.y = 0f;

            Vector2 screenPos = LevelManager.instance.camera().ScreenToWorldPoint(Input.mousePosition);
            // Offset from the pointer's world position to the block pivot, taken when the block is
            // picked.
            mouse_offset = new Vector2(gameObject.transform.position.x - screenPos.x, gameObject.transform.position.y - screenPos.y);
            m_picked = true;

            DOTween.To(delegate () { return block_goldbars.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars.GetComponent<tk2dSprite>().color.r, block_goldbars.GetComponent<tk2dSprite>().color.g, block_goldbars.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);
            DOTween.To(delegate () { return block_goldbars_glow.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars_glow.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars_glow.GetComponent<tk2dSprite>().color.r, block_goldbars_glow.GetComponent<tk2dSprite>().color.g, block_goldbars_glow.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);

            gameObject.GetComponent<HighlightInterface>().off();
            Repin.inst.hasBlock = this;
            startedTouch = true;
            // Returning here stops the same activate press from also starting a move.
            return;
          }
        }
      }
    }

    if (LevelManager.instance.hasEyetracker)
    {
      updateDirectionColors();
    }

    // Counts the post-move cooldown only when an eyetracker is present. It is reset to zero once
    // it reaches one second.
    if(LevelManager.instance.hasEyetracker && eyetracker_cooldown)
    {
      eyetracker_cooldown_timer += Time.deltaTime;

      if(eyetracker_cooldown_timer >= 1.0f)
      {
        eyetracker_cooldown_timer = 0.0f;
        eyetracker_cooldown = false;
      }
    }

    // A step starts only when the block is picked and idle, no auto move is pending, and the
    // eyetracker cooldown has passed. The camera's follow tween must also be missing or complete.
    if (!LevelManager.instance.isOsfPlaying() && m_picked && !m_block_is_moving && auto_move == string.Empty && (!LevelManager.instance.hasEyetracker || !eyetracker_cooldown))
    {
      if (LevelManager.instance.camera().m_follow_tween == null || LevelManager.instance.camera().m_follow_tween.IsComplete())
      {
        // In blockMove mode, any arrow, or a stick pushed past 0.9, plays one shake, which clears
        // itself when done. The block never moves in this mode.
        if (blockMove)
        {
          Vector2 dir = PavilionInput.Stick.Value;
          string arrows = PavilionInput.pushedArrowKeys();

          if (!cantMoveFeedback )
          {
              if(arrows != string.Empty || dir.magnitude > 0.9f)
                  cantMoveBlockFeedback(0, 1, true); 
          }

        } 
        else
        {
          Repin.inst.hasBlock = this;
          moveBlock();
        }
      }
    }
  }

  /// <summary>
  /// Disables every lit tile. For each one Repin stands on, it tells Repin's path to handle
  /// darkness. It then clears all light lists and hides the light object.
  /// </summary>
  public void turnLightOff()
  {
    for (int i = 0; i < illuminated_tiles.Count; i++)
    {
      illuminated_tiles[i].DISABLED = true;
      if(illuminated_tiles[i].hasRepin)
      {
        RepinWalk repin_walk = Repin.inst.repin_walk;
        repin_walk.m_repin_path.handleOnDark();
      }
    }
    illuminated_tiles.Clear();
    prio_illumi_tiles.Clear();
    prio_illumi_tiles_extra.Clear();
    mask_go.SetActive(false);
  }

  /// <summary>
  /// Shows the light object again and calls illuminate with the level's light size. illuminate
  /// rebuilds the lit tiles only under its own size and flag conditions.
  /// </summary>
  public void turnLightOn()
  {
    mask_go.SetActive(true);
    illuminate(LevelManager.instance.m_block_light_size);
  }

  /// <summary>
  /// If the block was picked, the cursor effect replays (unless a level is loading or an eyetracker
  /// is used), the camera stops following, and the cursor snaps to m_mid_go. Unlocking, clearing
  /// auto_move, hiding the gold bars and hiding the indicators happen even when the block was not
  /// picked.
  /// </summary>
  public void cancelPicked(bool a_from_osf = false)
  {
    if (m_picked)
    {
      if (LevelManager.instance.level_loader.loader == null && !LevelManager.instance.hasEyetracker)
      {
        LevelManager.instance.m_cursor.PlayActive();
      }

      LevelManager.instance.camera().followObject(null, false);

      LevelManager.instance.m_cursor.transform.position = new Vector3(m_mid_go.transform.position.x, m_mid_go.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
    }
    // Clearing Repin.hasBlock hands movement input back from the block.
    LevelManager.instance.m_cursor.isLocked = false;
    m_picked = false;
    cursorDir.x = 0f;
    cursorDir.y = 0f;
    Repin.inst.hasBlock = null;
    auto_move = string.Empty;
    DOTween.To(delegate () { return block_goldbars.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars.GetComponent<tk2dSprite>().color.r, block_goldbars.GetComponent<tk2dSprite>().color.g, block_goldbars.GetComponent<tk2dSprite>().color.b, 0f), 0.5f).SetEase(Ease.Linear);
    DOTween.To(delegate () { return block_goldbars_glow.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars_glow.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars_glow.GetComponent<tk2dSprite>().color.r, block_goldbars_glow.GetComponent<tk2dSprite>().color.g, block_goldbars_glow.GetComponent<tk2dSprite>().color.b, 0f), 0.5f).SetEase(Ease.Linear);
    if(dir_tween != null)
    {
      dir_tween.Kill();
      dir_tween = null;
    }
    setDirectionSprites(0, 0);
    // Only a cancel coming from an OSF switches the light's isOn off.
    if (m_block_light != null && a_from_osf)
    {
      m_block_light.isOn = false;
    }
  }

  /// <summary>
  /// Re-enables the footprint tiles and fades the block, ladders and shadow to transparent black
  /// over one second. It then removes an (m_mid_go, 220) pair from the interact list. List.Remove
  /// on KeyValuePair compares both key and value.
  /// </summary>
  public void extinct()
  {
    for (int i = 0; i < check_list.Count; i++)
    {
      check_list[i].DISABLED = false;
    }
    for (int i = 0; i < ladder_sprites.Count; i++)
    {
      tk2dSprite lsprt = ladder_sprites[i];
      DOTween.To(delegate () { return lsprt.color; }, delegate (Color x) { lsprt.color = x; }, new Color(0f, 0f, 0f, 0f), 1f).SetEase(Ease.Linear);
    }

    DOTween.To(delegate () { return sprite.color; }, delegate (Color x) { sprite.color = x; }, new Color(0f, 0f, 0f, 0f), 1f).SetEase(Ease.Linear);

    DOTween.To(delegate () { return m_shadow_obj.GetComponent<tk2dSprite>().color; }, delegate (Color x) { m_shadow_obj.GetComponent<tk2dSprite>().color = x; }, new Color(0f, 0f, 0f, 0f), 1f).SetEase(Ease.Linear);

    // Only a pair with the same GameObject and the same float value is removed.
    LevelManager.instance.m_interact_list.Remove(new KeyValuePair<GameObject, float>(m_mid_go, 220));
  }
  /// <summary>
  /// Collects the a_size by a_size square at the target anchor on its layer. The block fits only
  /// when every tile exists and none is disabled, except tiles the block itself covers. When moving
  /// up one tile, six of the nine target tiles are in check_list and pass.
  /// </summary>
  private bool canMoveBlockTo(Tile a_tile, int a_size)
  {
    if (a_tile == null)
    {
      return false;
    }
    List<Tile> tmp_list = new List<Tile>();
    for (int i = 0; i < a_size; i++)
    {
      for (int j = 0; j < a_size; j++)
      {
        Tile t = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_tile.tile_data.tile_index.x - i, (int)a_tile.tile_data.tile_index.y + j, a_tile.tile_data.layer);
        if (t != null)
        {
          tmp_list.Add(t);
        }
      }
    }
    // A missing tile means the square reaches off the map.
    if (tmp_list.Count != (a_size * a_size))
    {
      return false;
    }
    // && binds tighter than ||, so a disabled tile is tolerated only when it is in check_list.
    foreach (Tile t in tmp_list)
    {
      if (t == null || LevelManager.instance.getCurrentLevel().checkDisable(t) && !check_list.Contains(t))
      {
        return false;
      }
    }

    return true;


  }
  /// <summary>
  /// Passing between two tiles is allowed when either is not a block tile, or when the first links
  /// to the second. A fence made of block tiles stops the move unless the tiles are linked.
  /// </summary>
  private bool isBlockTileLinked(Tile a_tile_a, Tile a_tile_b)
  {
    if (!a_tile_a.tile_data.block || !a_tile_b.tile_data.block)
    {
      return true;
    }
    if (a_tile_a.hasLink(a_tile_b))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Tile overload. It forwards the tile's grid index and layer.
  /// </summary>
  private bool markTiles(Tile a_tile, int a_size, List<Tile> a_check_list, List<Tile> a_tmp_list, bool a_disable, bool a_ground = true)
  {
    return markTiles(a_tile.xIndex(), a_tile.yIndex(), a_tile.tile_data.layer, a_size, a_check_list, a_tmp_list, a_disable, a_ground);
  }
  /// <summary>
  /// Moves the footprint. The old tiles are re-enabled, the new square is collected and checked,
  /// and it is then disabled, locked to this block and scanned for fire. On any failure the old
  /// footprint is disabled again and false is returned, so the block stays marked where it was.
  /// </summary>
  private bool markTiles(int a_x, int a_y, string a_layer, int a_size, List<Tile> a_check_list, List<Tile> a_tmp_list, bool a_disable, bool a_ground = true)
  {
    go_to_tile = null;

    // tmp keeps the old footprint, so failures can restore it and the link check can pair each new
    // tile with its old one.
    a_tmp_list.Clear();
    a_tmp_list.AddRange(a_check_list);
    // Upper tiles are touched only when a block stands on them. Each old tile gets DISABLED set to
    // the opposite of a_disable, and LOCKED flips, so with a_disable true the old footprint is
    // freed before the new one is tested.
    foreach (Tile t in a_tmp_list)
    {
      if (!t.tile_data.upper || LevelManager.instance.hasBlockUpperTile(t, this))
      {
        if (t.LOCKED)
        {
          t.LOCKED = false;
          t.DISABLED = !a_disable;
        }
        else
        {
          t.DISABLED = !a_disable;
          t.LOCKED = true;
        }
      }
      t.stuckTo = null;
    }
    a_check_list.Clear();
    // Collects the new square in the same order as the old one, i first, then j. Entry k of both
    // lists is the same relative slot.
    for (int i = 0; i < a_size; i++)
    {
      for (int j = 0; j < a_size; j++)
      {
        Tile t = LevelManager.instance.getCurrentLevel().getTileAt(a_x - i, a_y + j, a_layer);
        if (t != null)
        {
          a_check_list.Add(t);
        }
      }
    }

    // Fewer than size² tiles means the square leaves the map. The old footprint is put back and
    // re-marked.
    if (a_disable && a_size * a_size != a_check_list.Count)
    {
      a_check_list.Clear();
      foreach (Tile t in a_tmp_list)
      {
        a_check_list.Add(t);
        if (t.LOCKED)
        {
          t.LOCKED = false;
          t.DISABLED = a_disable;
        }
        else
        {
          t.DISABLED = a_disable;
          t.LOCKED = true;
        }
        t.stuckTo = gameObject;
      }

      return false;
    }

    // ci runs with the new tiles, so each new tile is compared with the old tile in the same slot.
    // For a step of +1 in x, new (x+1-i, y+j) is checked against old (x-i, y+j), the tile it moves
    // from.
    int ci = 0;
    int block_count = 0;
    int block_corner_count = 0;
    if (a_ground)
    {
      foreach (Tile t in a_check_list)
      {
        if (t.tile_data.block)
        {
          block_count++;
          if (t.tile_data.message.Contains("corner"))
          {
            block_corner_count++;
          }
        }

        if (t.tile_data.name == "a21")
        {
          UnityEngine.Debug.Log("sdd");
        }
        // Fails when the step crosses an unlinked block-tile pair, lands on a block tile with the
        // blocked message, or hits a tile checkDisable rejects. The old tiles were re-enabled
        // above, so overlap with the block's own previous tiles does not count.
        if ((a_tmp_list.Count > 0 && !isBlockTileLinked(t, a_tmp_list[ci])) || (t.tile_data.block && t.tile_data.message == "blocked") ||
          (a_disable && (t == null || LevelManager.instance.getCurrentLevel().checkDisable(t))))
        {
          a_check_list.Clear();
          foreach (Tile tt in a_tmp_list)
          {
            a_check_list.Add(tt);
            tt.LOCKED = false;
            tt.DISABLED = a_disable;
            tt.stuckTo = gameObject;
          }

          return false;
        }
        ci++;
      }
    }
    // Four block tiles of which two carry a corner message also reject the square, even when every
    // single tile passed.
    if (block_corner_count == 2 && block_count == 4)
    {
      a_check_list.Clear();
      foreach (Tile tt in a_tmp_list)
      {
        a_check_list.Add(tt);
        tt.LOCKED = false;
        tt.DISABLED = a_disable;
        tt.stuckTo = gameObject;
      }

      return false;
    }


    // Commits the new footprint. The fifth tile, (x-1, y+1), becomes mid_tile, fire targets make
    // the block transparent and expand the nearest fire, and each tile gets the new disabled
    // state, a flipped LOCKED flag and stuckTo set to this block.
    int cii = 0;
    foreach (Tile t in a_check_list)
    {
      cii++;

      // The fifth tile in i-then-j order is i=1, j=1, the centre of a full 3x3.
      if (cii == 5)
      {
        mid_tile = t;
      }


      // Fire is handled only on the ground pass and only on tiles marked as targets with a fire
      // message.
      if (a_ground && t.tile_data.target && t.tile_data.message.Contains("fire"))
      {
        transparant(true);
        FireRandom fire = LevelManager.instance.closestFire(t.tile_data.position);
        if (fire != null)
        {
          fire.expand();
        }
      }


      if (t.LOCKED)
      {
        t.LOCKED = false;
        t.DISABLED = a_disable;
      } else
      {
        t.DISABLED = a_disable;
        t.LOCKED = true;
      }
      t.stuckTo = gameObject;
    }
    return true;

  }

  /// <summary>
  /// Refreshes the tiles on top of the block, a square from (x-4, y+4) going down in x and up in y
  /// on upper_layer. If Repin was on top and the matching tile still exists, Repin stays on it. The
  /// old tile is returned only when Repin has lost its footing.
  /// </summary>
  private Tile markUpper(int a_x, int a_y, int a_move_x, int a_move_y, int a_size)
  {
    Tile repined_tile = null;
    for (int k = 0; k < upper_check_list.Count; k++)
    {
      // All old top tiles are disabled first. The tile holding Repin is remembered before the list
      // is cleared.
      upper_check_list[k].DISABLED = true;
      if (upper_check_list[k].hasRepin)
      {
        repined_tile = upper_check_list[k];
      }
    }
    upper_check_list.Clear();
    // The top square is offset by (-4, +4) from the anchor. For an anchor at (10, 5), it covers x
    // 6 down to 4 and y 9 up to 11 on upper_layer.
    int new_x = a_x - 4;
    int new_y = a_y + 4;
    for (int i = 0; i < a_size; i++)
    {
      for (int j = 0; j < a_size; j++)
      {
        Tile t = LevelManager.instance.getCurrentLevel().getTileAt(new_x - i, new_y + j, upper_layer);
        if (t != null && t.tile_data.upper)
        {
          upper_check_list.Add(t);
        }
      }
    }

    // New top tiles are unlocked and enabled. Repin's old top tile moved by the step vector gives
    // the tile Repin now stands on, so Repin is idled (unless on a ladder animation), set as
    // standing there, and locked to the block.
    for (int i = 0; i < upper_check_list.Count; i++)
    {
      upper_check_list[i].LOCKED = false;
      upper_check_list[i].DISABLED = false;
      // With a zero move vector, as in Start and setToTile, the match is the same tile, so Repin
      // keeps its place.
      if (repined_tile != null && upper_check_list[i].xIndex() == repined_tile.xIndex() + a_move_x && upper_check_list[i].yIndex() == repined_tile.yIndex() + a_move_y)
      {
        if (!Repin.inst.repin_walk.m_repin_animation.isIdling() && Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Ladder")==false)
        {
          Repin.inst.repin_walk.m_repin_path.resetTraverseData();
          Repin.inst.repin_walk.m_repin_path.setIdle();
        }

        LevelManager.instance.getCurrentLevel().setHasRepinTile(upper_check_list[i]);
        RepinWalk repin_walk = Repin.inst.repin_walk;
        LevelManager.instance.getCurrentLevel().setStartTile(upper_check_list[i]);
        LevelManager.instance.lockRepinToObject(Repin.inst.repin_walk.gameObject, gameObject);
        repined_tile = null;
      }
    }

    // A remembered tile that is still part of the new top is not reported as a fall.
    if (repined_tile != null && hasUppertile(repined_tile))
    {
      repined_tile = null;
    }
    return repined_tile;
  }
  /// <summary>
  /// OnComplete of a carried block's step. It only clears the moving state and never chains, saves
  /// or plays sound.
  /// </summary>
  private void endBlockMoveControlled()
  {
    m_block_is_moving = false;
    auto_move = string.Empty;
    
  }
  /// <summary>
  /// OnComplete of an input-driven step. It handles the darkness portal triggers and the darkness
  /// ladder sequence, then the fence z callback. It then either chains the next step or finishes
  /// the move and saves the block.
  /// </summary>
  private void endBlockMove()
  {
    bool didPortal = false;
    bool should_disable = false;
    // In darkness, the mansion portal is found by tag once and cached. If its end triggers fire,
    // the block stops and every block is disabled.
    if (Repin.inst.inDarkness)
    {
      if(mansionportal == null)
      {
        mansionportal = GameObject.FindGameObjectWithTag("MansionPortal").GetComponent<MansionPortal>();
      }
      if(mansionportal.updateEndTriggers())
      {
        didPortal = should_disable = true;
        this.setDirectionSprites(0, 0);
      }
      else
      {
        #region get this when in darkness zone in potions cave
        // When Repin stands on the repinInDarkness tile, the path to the block centre is 1 to 4
        // nodes long, and walking to the top tile succeeds, input is frozen. Repin then plays a
        // reverse animation, is placed on the node after the first bottomLadder node of the new
        // path, and resumes walking from there.
        if (Repin.inst.onTile.tile_data.name == "repinInDarkness" && Repin.inst.inDarkness)
        {

          int l = LevelManager.instance.getCurrentLevel().getPathTo(mid_tile, false).Count;

          if (l > 0 && l < 5 && LevelManager.instance.walkTo(topTile(), true))
          {
            canUseBlock = false;
            Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinOutOfWaterReverse").OnComplete(delegate ()
            {
              Tile to_go = topTile();
              LevelManager.instance.walkTo(to_go, true);
              Tile found_tile = null;
              Tile start_tile = null;
              int index = 0;
              // The path index is set to that next node, so traversal resumes after the ladder's
              // bottom tile rather than from the start of the path.
              foreach (SearchNode node in LevelManager.instance.getCurrentLevel().m_current_path)
              {
                if (node.owner.tile_data.message.Contains("bottomLadder"))
                {
                  found_tile = node.owner;
                  start_tile = LevelManager.instance.getCurrentLevel().m_current_path[index + 1].owner;
                  break;
                }
                index++;
              }

              LevelManager.instance.getCurrentLevel().m_path_index = index + 1;
              LevelManager.instance.getCurrentLevel().setStartTile(start_tile);
              LevelManager.instance.getCurrentLevel().setHasRepinTile(start_tile);
              Repin.inst.repin_walk.transform.position = new Vector3(start_tile.tile_data.position.x, start_tile.tile_data.position.y, start_tile.z_value);
              Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinOutOfWaterNoTriggers").OnComplete(delegate() 
              {
                Repin.inst.repin_walk.m_repin_path.pos_offset = new Vector2(0f, 0.25f);
                Repin.inst.endedBlock = false;
                Repin.inst.repin_walk.dontUpdate = false;
                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                Repin.inst.repin_walk.m_repin_path.traverse(false);
              }
              );
            });
            didPortal = true;
            this.setDirectionSprites(0, 0);
          }
         
        }
        #endregion
      }
    }

    // The anchor's message has the form blockCallback:name. fenceZUp sets every fenceZ object to z
    // -110, and moveBlock applies fenceZDown, which sets -105.
    if(m_current_tile.tile_data.message.Contains("blockCallback"))
    {
      string[] messages = m_current_tile.tile_data.message.Split(':');
      if(messages[1] == "fenceZUp")
      {
        GameObject[] fences = GameObject.FindGameObjectsWithTag("fenceZ");
        foreach(GameObject fence in fences)
        {
          fence.transform.position = new Vector3(fence.transform.position.x, fence.transform.position.y,-110);
        }
      }
    }

    // Short-circuit order matters. While the block is still picked (or in eyetracker mode) and no
    // portal fired, moveBlock() is tried at once. If it succeeds, the new tween's OnComplete calls
    // this method again and the cleanup below is skipped, so held input or auto_move chains steps.
    if (didPortal||(!m_picked && PavilionInput.input_mode != (int)PavilionInput.InputMode.eyetracker_mode) || (!moveBlock() || this.isInactive))
    {

      mouse_moved = Vector2.zero;
      eyetracker_cooldown = true;
      LevelManager.instance.fadeOutAllOfSound("block", 0.5f);
      if (LevelManager.instance.hasEyetracker)
      {
        showAllDirectionSprites(true);
        highlightInterface.canHighlight = true;
      }
      Repin.inst.block_is_moving = false;
      m_block_is_moving = false;
      Repin.inst.endedBlock = true;
      auto_move = string.Empty;
      // Saves the anchor index, ladder flag, layers, graphics type and message under the start
      // tile's record.
      SaveManager.INST.getBlockSaveData(start_tile_index).setData(m_current_tile.index, ladder, layers, type, message);
      if(didPortal && should_disable)
      {
        canUseBlock = false;
      }
    }
  }
  /// <summary>
  /// True when another block in m_block_list, or any static light, lights a_tile. illuminate uses
  /// this so it does not darken tiles other lights still cover.
  /// </summary>
  public bool hasOtherBlockIlluminatedTile(Tile a_tile)
  {
    for (int i = 0; i < LevelManager.instance.m_block_list.Count; i++)
    {
      KeyValuePair<Block, float> pair = LevelManager.instance.m_block_list[i];
      Block t = pair.Key;
      if (t.GetInstanceID() != GetInstanceID())
      {
        if (t.hasIlluminatedTile(a_tile))
        {
          return true;
        }
      }

    }


    foreach (StaticLight sl in LevelManager.instance.m_static_lights)
    {
      if (sl.hasTile(a_tile))
      {
        return true;
      }
    }

    return false;
  }
  /// <summary>
  /// With no tile, it reports whether anything is lit. Otherwise it matches by index.
  /// </summary>
  public bool hasIlluminatedTile(Tile a_tile = null)
  {
    if (a_tile == null)
    {
      if (illuminated_tiles.Count == 0)
      {
        return false;
      }
      return true;
    }
    for (int i = 0; i < illuminated_tiles.Count; i++)
    {
      if (illuminated_tiles[i].index == a_tile.index)
      {
        return true;
      }
    }

    return false;

  }

  /// <summary>
  /// Lights tiles in rays around the block and enables them. The return value tells the caller
  /// whether Repin is affected: either the old lit area held the end of Repin's path and that end
  /// went dark, or Repin's tile lies on a ray while Repin.withinIllumination was null.
  /// </summary>
  public bool illuminate(int a_size, bool a_check_if_other_block_has_tile = true, GameObject a_change_to_block = null, bool a_should_boost_z = false)
  {
    // A tile named noLight caps the light size at 1.
    if(m_current_tile.tile_data.name== "noLight")
    {
      a_size = 1;
    }
    if (a_size > 0 && a_should_boost_z)
    {
      boostZ(m_z_boost, m_current_tile);
    }
    Tile go_to_tile = null;
    bool has_repin = false;
    int i = 0;


    // A rebuild happens only for a new size or a forced update. Otherwise the old list is just
    // re-enabled below.
    if (lastIllumiSize != a_size || shouldUpdateIllumanation)
    {
      shouldUpdateIllumanation = false;
      i = 0;
      for (; i < illuminated_tiles.Count; i++)
      {
        bool has_other_block_tile = hasOtherBlockIlluminatedTile(illuminated_tiles[i]);
        // An old tile goes dark only if no other light covers it and no block covers it. If it is
        // the last node of Repin's current path, it is remembered as go_to_tile.
        if (!has_other_block_tile && illuminated_tiles[i].stuckTo == null)
        {
          illuminated_tiles[i].LOCKED = false;
          illuminated_tiles[i].DISABLED = true;

          if (illuminated_tiles[i].hasRepin)
          {
            has_repin = true;
          }

          if (LevelManager.instance.getCurrentLevel().m_current_path != null
            && illuminated_tiles[i].index == LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner.index)
          {
            go_to_tile = illuminated_tiles[i];
          }
        }
        // When the other-block check is off, Repin's tile is unlocked even if another light covers
        // it, but it is still disabled only when no other light does.
        if (!a_check_if_other_block_has_tile)
        {
          if (illuminated_tiles[i].hasRepin && illuminated_tiles[i].stuckTo == null)
          {
            has_repin = true;
            illuminated_tiles[i].LOCKED = false;
            if (!hasOtherBlockIlluminatedTile(illuminated_tiles[i]))
            {
              illuminated_tiles[i].DISABLED = true;
            }
          }
        }
      }

      Repin.inst.withinIllumination = null;
      illuminated_tiles.Clear();
      prio_illumi_tiles.Clear();
      prio_illumi_tiles_extra.Clear();
      // Size 0 only darkens. It returns true and unscares Repin if the path end went dark.
      // Otherwise it reports whether Repin stood on a darkened tile.
      if (a_size == 0)
      {
       
        lastIllumiSize = a_size;
        if (go_to_tile != null)
        {
          Repin.inst.scared = false;
          return true;
        }
        return has_repin;
      }

      // has_repin is reused. From here it means that Repin's tile lies on one of the new rays.
      has_repin = false;
      Vector2 up = new Vector2(0, 1);
      Vector2 down = new Vector2(0, -1);
      Vector2 left = new Vector2(-1, 0);
      Vector2 right = new Vector2(1, 0);
      // Twelve side rays of length a_size, three per face. Down from row y, left from column x-2,
      // up from row y+2, right from column x. With size 2 that is 24 tiles.
      addPrioTiles(tilesInDirection(m_current_tile.tile_data.tile_index, down, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 1, m_current_tile.yIndex()), down, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 2, m_current_tile.yIndex()), down, a_size, illuminated_tiles, ref has_repin));

      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 2, m_current_tile.yIndex()), left, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 2, m_current_tile.yIndex() + 1), left, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 2, m_current_tile.yIndex() + 2), left, a_size, illuminated_tiles, ref has_repin));

      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex(), m_current_tile.yIndex() + 2), up, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 1, m_current_tile.yIndex() + 2), up, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex() - 2, m_current_tile.yIndex() + 2), up, a_size, illuminated_tiles, ref has_repin));

      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex(), m_current_tile.yIndex()), right, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex(), m_current_tile.yIndex() + 1), right, a_size, illuminated_tiles, ref has_repin));
      addPrioTiles(tilesInDirection(new Vector2(m_current_tile.xIndex(), m_current_tile.yIndex() + 2), right, a_size, illuminated_tiles, ref has_repin));
      prio_illumi_tiles.RemoveAll(item => item == null);

      // Four corner fans fill the diagonal quadrants. For each i from 1 to size, one ray starts i
      // columns beyond a corner. With size 2 that adds 16 tiles, for 40 in all if none is off the
      // map.
      i = 1;
      /*To the right*/
      for (; i < a_size + 1; i++)
      {
        Vector2 index = new Vector2(m_current_tile.xIndex() + i, m_current_tile.yIndex());
        List<Tile> a = tilesInDirection(index, down, a_size, illuminated_tiles, ref has_repin);
        addPrioTileExtra(a, i);
      }
      i = 1;
      /*To the left*/
      for (; i < a_size + 1; i++)
      {
        Vector2 index = new Vector2(m_current_tile.xIndex() - 2 - i, m_current_tile.yIndex());
        List<Tile> a = tilesInDirection(index, down, a_size, illuminated_tiles, ref has_repin);
        addPrioTileExtra(a, i);
      }
      i = 1;
      /*To the left*/
      for (; i < a_size + 1; i++)
      {
        Vector2 index = new Vector2(m_current_tile.xIndex() - 2 - i, m_current_tile.yIndex() + 2);
        List<Tile> a = tilesInDirection(index, up, a_size, illuminated_tiles, ref has_repin);
        addPrioTileExtra(a, i);
      }

      /*To the right*/
      i = 1;
      for (; i < a_size + 1; i++)
      {
        Vector2 index = new Vector2(m_current_tile.xIndex() + i, m_current_tile.yIndex() + 2);
        List<Tile> a = tilesInDirection(index, up, a_size, illuminated_tiles, ref has_repin);
        addPrioTileExtra(a, i);
      }
      prio_illumi_tiles_extra.RemoveAll(item => item == null);
    }
    // Everything in the lit list is enabled. If Repin is on a lit tile, withinIllumination points
    // at this block. A path end that is lit again is no longer reported.
    lastIllumiSize = a_size;
    i = 0;
    for (; i < illuminated_tiles.Count; i++)
    {
      illuminated_tiles[i].DISABLED = false;
      if (illuminated_tiles[i].tile_data.tile_index == new Vector2(10, 25))
      {
        UnityEngine.Debug.Log("sfsfsf");
      }
      if(illuminated_tiles[i].hasRepin)
      {
        Repin.inst.withinIllumination = this;
      }
      if (go_to_tile != null && go_to_tile.index == illuminated_tiles[i].index)
      {
        go_to_tile = null;
      }
    }
    
    // If the path end went dark, Repin is unscared and true is returned.
    if(go_to_tile != null)
    {
      if (has_repin)
      {
        Repin.inst.withinIllumination = this;
      }
      Repin.inst.scared = false;
      return true;
    }
    // Repin on a ray but on no lit tile, for example a tile a block covers, still counts as within
    // this light.
    if(Repin.inst.withinIllumination == null && has_repin)
    {
      if (has_repin)
      {
        Repin.inst.withinIllumination = this;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Only corner rays one and two columns out contribute, and only their first two tiles. Nulls are
  /// removed by illuminate afterwards.
  /// </summary>
  public void addPrioTileExtra(List<Tile> a_list, int a_index)
  {
    if (a_index == 1 || a_index == 2)
    {
      if (a_list.Count > 0)
      {
        prio_illumi_tiles_extra.Add(a_list[0]);
      }
      if (a_list.Count > 1)
      {
        prio_illumi_tiles_extra.Add(a_list[1]);
      }
    }
  }

  /// <summary>
  /// The first tile of a side ray goes to both priority lists. The second tile goes only to the
  /// extra list.
  /// </summary>
  public void addPrioTiles(List<Tile> a_list)
  {
    if (a_list.Count > 0)
    {
      if (a_list[0] != null)
      {
        prio_illumi_tiles.Add(a_list[0]);
        prio_illumi_tiles_extra.Add(a_list[0]);
      }
    }
    if (a_list.Count > 1 && a_list[1] != null)
    {
      prio_illumi_tiles_extra.Add(a_list[1]);
    }
  }
  /// <summary>
  /// Walks 1 to a_max_length steps from a_start along a_direction, so the start tile itself is not
  /// included. From (5, 5) going (0, -1) with length 3, it visits (5, 4), (5, 3) and (5, 2).
  /// </summary>
  public List<Tile> tilesInDirection(Vector2 a_start, Vector2 a_direction, int a_max_length, List<Tile> a_list, ref bool a_has_repin)
  {
    Vector2 repin_index = LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.tile_index;
    List<Tile> tiles = new List<Tile>();
    for (int i = 1; i < a_max_length + 1; i++)
    {
      Tile t = null;
      t = LevelManager.instance.getCurrentLevel().tileFromLevelLayer((int)a_start.x + ((int)a_direction.x) * i, (int)a_start.y + (int)a_direction.y * i, m_current_tile.tile_data.layer);
      // Nulls are kept in the returned list so positions match distances, and the priority lists
      // rely on entries 0 and 1. Only tiles not under a block go into a_list, but Repin's index is
      // matched on every tile found.
      tiles.Add(t);
      if (t != null)
      {
        if (repin_index.Equals(t.tile_data.tile_index))
        {
          a_has_repin = true;
        }
        if (t.stuckTo == null)
        {
          a_list.Add(t);
        }

      }
    }
    return tiles;
  }

  /// <summary>
  /// Moves Repin one step after a light block that has just moved. start is the new centre (x-1,
  /// y+1), and end is start minus the move, which is where the centre was before. Returns true when
  /// Repin was moved.
  /// </summary>
  private bool repinFollow(int a_direction_x, int a_direction_y)
  {
    List<SearchNode> a = null;
    List<SearchNode> b = null;
    Tile repin_tile = LevelManager.instance.getCurrentLevel().getRepinTile();
    Vector2 repin_index = new Vector2(repin_tile.xIndex(), repin_tile.yIndex());
    // m_current_tile already holds the new anchor when moveBlock calls this, so start is the
    // block's new centre.
    Tile start = LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.tile_data.tile_index.x - 1, m_current_tile.tile_data.tile_index.y + 1);
    Tile end = LevelManager.instance.getCurrentLevel().getTileAt(start.tile_data.tile_index.x - a_direction_x, start.tile_data.tile_index.y - a_direction_y);

    Tile next = LevelManager.instance.getCurrentLevel().getTileAt(repin_index.x + a_direction_x, repin_index.y + a_direction_y);

    // When Repin's tile or the tile ahead is a block tile and they are not linked, Repin can only
    // follow by pathfinding. The path's second node is used if the new centre is farther than the
    // old one and fewer than six nodes away.
    if ((repin_tile != null && repin_tile.tile_data.block) || (next != null && next.tile_data.block))
    {

      if (!repin_tile.hasLink(next))
      {
        a = LevelManager.instance.getCurrentLevel().getPathTo(start, false);
        b = LevelManager.instance.getCurrentLevel().getPathTo(end, false);
        Tile through_fence = null;
        if (a.Count > 0)
        {
          through_fence = a[1].owner;
          if (through_fence.tile_data.block && !through_fence.DISABLED)
          {
            Repin.inst.stuckOnFence = true;
          }

        }
        if (a.Count > b.Count && a.Count > 0 && a.Count < 6 && !through_fence.DISABLED)
        {
          RepinWalk repin_walk = Repin.inst.repin_walk;
          repin_walk.forceMove(through_fence, m_block_speed, repin_tile, upper_layer, false);
          repin_tile.hasRepin = false;
          return true;
        }

        if (Repin.inst.repin_walk.m_repin_animation.isAnimation(Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockUp) || Repin.inst.repin_walk.m_repin_animation.isAnimation(Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockDown))
        {
          Repin.inst.repin_walk.m_repin_path.setIdle();
        }
        return false;
      }
    }

    // A free tile ahead is taken only if it does not move Repin farther from the new centre than
    // Repin already is.
    if (next != null && !next.DISABLED)
    {

      float next_dist = Vector2.Distance(next.tile_data.tile_index, start.tile_data.tile_index);
      float repin_dist = Vector2.Distance(repin_tile.tile_data.tile_index, start.tile_data.tile_index);
      // repin_dist < next_dist means the step would increase Repin's distance from the centre, so
      // Repin stays and a chase animation is stopped.
      if (repin_dist < next_dist)
      {
        if (Repin.inst.repin_walk.m_repin_animation.currentAnimation() == Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockUp || Repin.inst.repin_walk.m_repin_animation.currentAnimation() == Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockDown)
        {
          Repin.inst.repin_walk.m_repin_path.setIdle();
        }

        return false;
      }
      RepinWalk repin_walk_s = Repin.inst.repin_walk;
      repin_walk_s.forceMove(next, m_block_speed, repin_tile, upper_layer, true);
      repin_tile.hasRepin = false;
      if (next.tile_data.block)
      {
        Repin.inst.stuckOnFence = true;
      }


      return true;
    }

    // Fallback: walk one path node toward the new centre when that path is longer than the path to
    // the old centre.
    a = LevelManager.instance.getCurrentLevel().getPathTo(start, false);
    b = LevelManager.instance.getCurrentLevel().getPathTo(end, false);

    if (a.Count > b.Count && a.Count > 0)
    {
      Tile through_fence = a[1].owner;
      if (!through_fence.DISABLED)
      {
        RepinWalk repin_walk = Repin.inst.repin_walk;
        repin_walk.forceMove(through_fence, m_block_speed, repin_tile, upper_layer, false);
        repin_tile.hasRepin = false;
        if (through_fence.tile_data.block)
        {
          Repin.inst.stuckOnFence = true;
        }
        return true;
      }


    }
    if (Repin.inst.repin_walk.m_repin_animation.isAnimation(Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockUp) || Repin.inst.repin_walk.m_repin_animation.isAnimation(Repin.inst.repin_walk.m_repin_animation.RepinChasedBlockDown))
    {
      Repin.inst.repin_walk.m_repin_path.setIdle();
    }

    return false;

  }
  /// <summary>
  /// Walks the path from its end backward and returns the first node that is a lit tile, so the lit
  /// tile nearest the destination wins.
  /// </summary>
  public Tile tileFromPath(List<SearchNode> a_path)
  {
    for (int j = 0; j < a_path.Count; j++)
    {
      foreach (Tile t in illuminated_tiles)
      {
        if (t.index == a_path[a_path.Count - (j + 1)].owner.index)
        {
          return t;
        }
      }
    }
    return null;
  }
  private float zFromPush()
  {
    return 1f;
  }
  /// <summary>
  /// Looks at the three tiles the block is about to enter. Return codes: 1 means Repin was pushed
  /// one tile further, 2 means Repin is there and cannot be pushed (or the area is dark), 3 means
  /// Repin is not there.
  /// </summary>
  private int pushRepin(int a_direction_x, int a_direction_y)
  {
    Vector2 indexes = new Vector2(m_current_tile.xIndex(), m_current_tile.yIndex());
    List<Tile> tiles = new List<Tile>();


    // The entered face depends on the direction. Right checks column x+1, up checks row y+3, left
    // checks column x-3, and down checks row y-1, each across the three tiles of that face.
    if (a_direction_x == 1 && a_direction_y == 0)
    {

      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x + 1, (int)indexes.y, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x + 1, (int)indexes.y + 1, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x + 1, (int)indexes.y + 2, m_current_tile.tile_data.layer));
    }
    else if (a_direction_x == 0 && a_direction_y == 1)
    {
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x, (int)indexes.y + 3, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 1, (int)indexes.y + 3, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 2, (int)indexes.y + 3, m_current_tile.tile_data.layer));
    }
    else if (a_direction_x == -1 && a_direction_y == 0)
    {
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 3, (int)indexes.y, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 3, (int)indexes.y + 1, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 3, (int)indexes.y + 2, m_current_tile.tile_data.layer));
    }
    else if (a_direction_x == 0 && a_direction_y == -1)
    {
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x, (int)indexes.y - 1, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 1, (int)indexes.y - 1, m_current_tile.tile_data.layer));
      tiles.Add(LevelManager.instance.getCurrentLevel().getTileAt((int)indexes.x - 2, (int)indexes.y - 1, m_current_tile.tile_data.layer));
    }
    tiles.RemoveAll(item => item == null);
    RepinWalk repin_walk = Repin.inst.repin_walk;
    // Only the first tile holding Repin is handled, and every branch from there returns.
    for (int i = 0; i < tiles.Count; i++)
    {
      if (tiles[i].hasRepin)
      {
        if (Repin.inst.inDarkness)
        {
          return 2;
        }
        Tile push_at = LevelManager.instance.getCurrentLevel().getTileAt(tiles[i].xIndex() + a_direction_x, tiles[i].yIndex() + a_direction_y, m_current_tile.tile_data.layer);
        if (push_at != null)
        {
          // The push target must be enabled or be an upper tile. A gate door counts only once it
          // has been visited.
          if ((!push_at.DISABLED || push_at.tile_data.upper) && (!push_at.tile_data.gate_door || push_at.tile_data.gate_door && push_at.visited))
          {
            // For right and down pushes, the target's z is lowered by m_z_boost × (i+1) and
            // recorded for the next reset, so Repin draws over the block. With 0.5 on the second
            // face tile, that is 1.0.
            if (a_direction_x == 1 || a_direction_y == -1)
            {
              z_boost.Add(push_at);
              push_at.z_value -= m_z_boost * (i + 1);
            }
            if (!repin_walk.forceMove(push_at, m_block_speed, tiles[i], upper_layer, true) &&
              !repin_walk.forceMove(push_at, m_block_speed, tiles[i], LevelManager.instance.getCurrentLevel().currentLayer(), true))
            {
              return 2;
            }
            tiles[i].hasRepin = false;
            return 1;
          }


          return 2;
        }
        return 2;
      }


    }
    // No Repin on the entered face.
    return 3;

  }

  /// <summary>
  /// Rocks the block one degree toward the direction and back, 0.1 s each way, and plays the block
  /// sound and smoke. The flag is cleared when the shake ends only if a_auto_cancel is true.
  /// Otherwise the next input-driven moveBlock clears it.
  /// </summary>
  public void cantMoveBlockFeedback(int a_move_x, int a_move_y, bool a_auto_cancel = false)
  {
    // A positive quaternion z means the block is still rotated from a running shake, so no new one
    // starts.
    if(this.gameObject.transform.localRotation.z > 0.0f)
    {
      return;
    }
    cantMoveFeedback = true;
    LevelManager.instance.playSound("block");
    LevelManager.instance.FadeSoundGroupToVolume("block", 0.4f, 0.2f, false, false);
    float time = 0.1f;
    float rotation = 1.0f;
    // Right and up tilt to negative z, left and down to positive z. Any other vector rotates
    // nothing but still plays sound and smoke.
    if (a_move_x > 0 && a_move_y == 0 || a_move_x == 0 && a_move_y == 1)
    {
      gameObject.transform.DORotate(new Vector3(0, 0, -rotation), time).SetRelative(false).SetEase(Ease.Linear);
      gameObject.transform.DORotate(new Vector3(0, 0, 0), time).SetRelative(false).SetEase(Ease.Linear).SetDelay(time).OnComplete(() => { if(a_auto_cancel) {cantMoveFeedback = false; } });
    }
    else if (a_move_x < 0 && a_move_y == 0 || a_move_x == 0 && a_move_y == -1)
    {
      gameObject.transform.DORotate(new Vector3(0, 0, rotation), time).SetRelative(false).SetEase(Ease.Linear);
      gameObject.transform.DORotate(new Vector3(0, 0, 0), time).SetRelative(false).SetEase(Ease.Linear).SetDelay(time).OnComplete(() => { if (a_auto_cancel) { cantMoveFeedback = false; } });
    }
    foreach (ParticleSystem ps in m_smoke_particles)
    {
      ps.Play();
    }
  }


  /// <summary>
  /// Counts the top tiles whose stuckTo holds a Block and returns the last such block through the
  /// ref argument. A count of 9 means another block sits fully on top, and 1 to 8 means one
  /// overlaps only partly.
  /// </summary>
  public int hasBlockOnTop(ref Block a_block_on_top)
  {
    int has_block = 0;
    foreach (Tile t in upper_check_list)
    {
      if (t.stuckTo != null && t.stuckTo.GetComponent<Block>() != null)
      {
        has_block++;
        a_block_on_top = t.stuckTo.GetComponent<Block>();
      }
    }

    return has_block;
  }

  /// <summary>
  /// Index match against the top tiles of both ladders.
  /// </summary>
  public bool isLadderTopTile(Tile a_tile)
  {
    if(m_left_block_ladder != null && m_left_block_ladder.m_ladder_top_tile != null && a_tile.index == m_left_block_ladder.m_ladder_top_tile.index)
    {
      return true;
    }
    if (m_right_block_ladder != null && m_right_block_ladder.m_ladder_top_tile != null && a_tile.index == m_right_block_ladder.m_ladder_top_tile.index)
    {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Entry 4 is the centre (x-5, y+5) of the top square when all nine top tiles exist, because of
  /// the i-then-j order of markUpper.
  /// </summary>
  public Tile topTile()
  {
    if(upper_check_list.Count > 0)
    {
      return upper_check_list[4];
    }
    return null;
  }
  /// <summary>
  /// Places the block directly on a_tile. It marks the footprint, boosts z, refreshes the top
  /// tiles, rebuilds ladders and shadow, then tweens to the tile's position and z in 0.1 s.
  /// markTiles' result is not checked here.
  /// </summary>
  public void setToTile(Tile a_tile)
  {
    markTiles(a_tile, 3, check_list, tmp_occupied, true);
    boostZ(m_z_boost, a_tile);
    markUpper((int)a_tile.tile_data.tile_index.x, (int)a_tile.tile_data.tile_index.y, 0, 0, 3);
    m_current_tile = a_tile;
    if (ladder)
    {
      Block a = null;
      Block b = null;
      createLadder(a, b);
    }
    add_block_shadow(a_tile);
    float z = a_tile.z_value;
    gameObject.transform.DOMove(new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, z), 0.1f).SetEase(Ease.Linear);
  }

  /// <summary>
  /// One step of (a_index_x, a_index_y) on the grid and (a_move_x, a_move_y) in world units. When
  /// a_controlled is true, the step is being carried by the block underneath, so no indicator,
  /// sound or smoke is shown and endBlockMoveControlled ends it. Returns false when the block does
  /// not move.
  /// </summary>
  public bool moveBlock(int a_index_x, int a_index_y, float a_move_x, float a_move_y, bool a_controlled = false, int a_ladder_side = -1)
  {


    if (isInactive)
    {
      return false;
    }
    if (!a_controlled)
    {
      setDirectionSprites(a_index_x, a_index_y);
    }
    // The next anchor is looked up on the block's own layer.
    Tile next_tile = LevelManager.instance.getCurrentLevel().getTileAt(m_current_tile.xIndex() + a_index_x, m_current_tile.yIndex() + a_index_y, m_current_tile.tile_data.layer);
    // The blockPoint check reads the tile the block stands on before moving, so an auto move stops
    // on such a tile without starting another step.
    if (auto_move != string.Empty && m_current_tile.tile_data.message.Contains("blockPoint"))
    {
      auto_move = string.Empty;
      return false;
    }
    Block block_on_top = null;
    int has_block = hasBlockOnTop(ref block_on_top);
    // A partial load on top (1 to 8 tiles) blocks the move, and so do a missing tile and a
    // rejected footprint. Only a full nine-tile block on top is carried.
    if (next_tile == null || (has_block > 0 && has_block < 9) || !markTiles(next_tile, 3, check_list, tmp_occupied, true))
    {
      cantMoveBlockFeedback(a_index_x, a_index_y);
      auto_move = string.Empty;
      return false;
    }

    RepinWalk repin_walk = Repin.inst.repin_walk;
    boostZ(m_z_boost, next_tile);
    // After markTiles the new footprint is already marked. If Repin cannot be pushed, marking the
    // current anchor again restores the old position before returning.
    int has_repin = pushRepin(a_index_x, a_index_y);
    if (has_repin == 2)
    {
      markTiles(m_current_tile, 3, check_list, tmp_occupied, true);
      auto_move = string.Empty;
      return false;
    }
    else if (has_repin == 3)
    {
      if (!canIlluminate && Repin.inst.canAffect)
      {
        repin_walk.m_repin_path.setIdle();
      }
    }
    // The move vector lets markUpper keep Repin on the same spot of the top when the block moves.
    Tile repined_tile = markUpper((int)next_tile.tile_data.tile_index.x, (int)next_tile.tile_data.tile_index.y, a_index_x, a_index_y, 3);
    // When Repin rides a locked object and is not on a ladder, Repin is released onto its current
    // tile if the tile one step along the move is missing or disabled.
    if (!Repin.inst.onBlockLadder && Repin.inst.lockedObject != null)
    {
      Tile closestTile = LevelManager.instance.getCurrentLevel().closestAvailableTile(new Vector2(Repin.inst.repin_walk.transform.position.x, Repin.inst.repin_walk.transform.position.y), Repin.inst.onTile.tile_data.layer);
      Tile next = LevelManager.instance.getCurrentLevel().tileFromIndex(closestTile.xIndex() + a_index_x, closestTile.yIndex() + a_index_y, closestTile.tile_data.layer);
      if (next == null || next.DISABLED)
      {
        Repin.inst.lockedObject = null;
        Repin.inst.repin_walk.transform.parent = null;
        LevelManager.instance.getCurrentLevel().setHasRepinTile(closestTile);

      }
    }
    else if(!Repin.inst.onBlockLadder && repined_tile != null)
    {
      // Repin has lost its top tile. It falls to (x+4, y-4) from that tile on the block's layer,
      // with fall direction "right" for moves toward negative x or y and "left" otherwise.
      Tile top_link = LevelManager.instance.getCurrentLevel().tileFromIndex(repined_tile.xIndex() + 4, repined_tile.yIndex() - 4, m_current_tile.tile_data.layer);
      string fall = "left";
     if(a_index_x == -1 || a_index_y == -1)
      {
        fall = "right";
      }
      LevelManager.instance.getCurrentLevel().setHasRepinTile(top_link);
      Repin.inst.repin_walk.m_repin_path.fallToTile(top_link, repined_tile, fall);
    }
    if (!a_controlled)
    {
      LevelManager.instance.playSound("block");
      LevelManager.instance.FadeSoundGroupToVolume("block", 0.4f, 0.2f, false, false);
    }
    // The anchor is committed here. Everything below, including repinFollow and the ladder
    // rebuild, uses the new position.
    m_current_tile = next_tile;
    // For a light block Repin can be affected by, the lit list is checked for Repin before the
    // light is rebuilt. Repin is dragged only when the block did not just push it and Repin stands
    // on one of the extra priority tiles. Repin is idled if its tile went dark.
    if (Repin.inst.canAffect && lightBlock && canLit() && !LevelManager.instance.isOsfPlaying())
    {
      bool has = illuminated_tiles.Exists(item => item.index == Repin.inst.onTile.index);
      shouldUpdateIllumanation = true;

      illuminate(LevelManager.instance.m_block_light_size);
      if (Repin.inst.withinIllumination && has_repin != 1)
      {

        if (prio_illumi_tiles_extra.Exists(item => item.index == Repin.inst.onTile.index))
        {
          repinFollow(a_index_x, a_index_y);
        }
      }
      if(!Repin.inst.withinIllumination && has && Repin.inst.onTile.DISABLED)
      {
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null, true);

      }
    }
    // If Repin's path is about to step from this block's ladder top tile onto a rung, Repin is
    // placed on that rung directly, so the moved ladder does not leave Repin behind.
    if (LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_path_index!= -1 && LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
    {
      Tile repin_tile = Repin.inst.onTile;
      Tile currentOwner = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
      Tile nextOwner = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index+1].owner;
      if(this.isLadderTile(nextOwner) && this.isLadderTopTile(currentOwner))
      {

        Repin.inst.repin_walk.transform.position = new Vector3(nextOwner.tile_data.position.x, nextOwner.tile_data.position.y, nextOwner.z_value);
      }
    }




    // When this block now sits fully on another block, that block's ladders are reset on the sides
    // where both blocks have one. a_ladder_side then records left (1), right (2) or both (0), so
    // this block's ladders can extend down to the lower block's base.
    Block standing_block = LevelManager.instance.hasBlockUpperTile(m_current_tile, this);
    if(standing_block != null)
    {
      int count = standing_block.hasBlockOnTop(ref block_on_top);
      if(count == 9)
      {
        standingOnBlock = standing_block;
        if(m_left_block_ladder != null && standing_block.m_left_block_ladder != null)
        {
          standing_block.resetLadder(standing_block.m_left_block_ladder);
          a_ladder_side = 1;
        }
        if (m_right_block_ladder != null && standing_block.m_right_block_ladder != null)
        {
          standing_block.resetLadder(standing_block.m_right_block_ladder);
          if(a_ladder_side == 1)
          {
            a_ladder_side = 0;
          } else
          {
            a_ladder_side = 2;
          }
        }
      }
    }
    // Blocks carrying another block keep their ladders. If this block leaves a block it stood on
    // without extending onto another, the lower block gets its own ladder back.
    if (ladder && has_block != 9)
    {
      Block a_extended_left_block = null;
      Block a_extended_right_block = null;



      if (a_ladder_side == 1)
      {
        a_extended_left_block = standing_block;
        
      }
      else if (a_ladder_side == 2)
      {
        a_extended_right_block = standing_block;
      }
      else if (a_ladder_side == 0)
      {
        a_extended_left_block = standing_block;
        a_extended_right_block = standing_block;
        
      }
      createLadder(a_extended_left_block, a_extended_right_block);
      if(a_extended_left_block == null && a_extended_right_block == null && standingOnBlock != null)
      {
        standingOnBlock.createLadder();
        standingOnBlock = null;
      }
    }

    if (!a_controlled)
    {
      foreach (ParticleSystem ps in m_smoke_particles)
      {
        ps.Play();
      }
    }

    // Both moving flags stay set until the tween's OnComplete clears them.
    Repin.inst.block_is_moving = true;
    m_block_is_moving = true;
    add_block_shadow(next_tile);

    LevelManager.instance.updateBlockTransparancy();

    // Summed world offset. The input path passes 64 and 32 scaled by RESOLUTION_FIX × 0.01, so x
    // moves twice as far as y and each step runs along a 2:1 diagonal.
    block_moved.x += a_move_x;
    block_moved.y += a_move_y;
    if (LevelManager.instance.hasEyetracker == true && auto_move == string.Empty)
    {
      showAllDirectionSprites(false, tmp_auto_move);
    }
    float z = next_tile.z_value;
    // auto_move takes the direction chosen by the input call. When it is non-empty, the next
    // endBlockMove repeats it.
    auto_move = tmp_auto_move;
    if (!a_controlled)
    {
      // Moves in x and y by the world offset and snaps z to the next tile's z_value, over
      // m_block_speed seconds.
      m_traverse_tween = gameObject.transform.DOMove(new Vector3(gameObject.transform.position.x + a_move_x, gameObject.transform.position.y + a_move_y, z), m_block_speed).SetEase(Ease.Linear).OnComplete(endBlockMove);
    }
    else
    {
      m_traverse_tween = gameObject.transform.DOMove(new Vector3(gameObject.transform.position.x + a_move_x, gameObject.transform.position.y + a_move_y, z), m_block_speed).SetEase(Ease.Linear).OnComplete(endBlockMoveControlled);
    }

    // fenceZDown sets every fenceZ object to z -105 as soon as the step starts. fenceZUp is
    // handled when a step ends.
    if (m_current_tile.tile_data.message.Contains("blockCallback"))
    {
      string[] messages = m_current_tile.tile_data.message.Split(':');
      if (messages[1] == "fenceZDown")
      {
        GameObject[] fences = GameObject.FindGameObjectsWithTag("fenceZ");
        foreach (GameObject fence in fences)
        {
          fence.transform.position = new Vector3(fence.transform.position.x, fence.transform.position.y, -105);
        }
      }
    }
    // A fully loaded top moves with the block by the same step, as a carried move. Its ladder side
    // code says which ladders this block has: 0 both, 1 left only, 2 right only, -1 none.
    if (has_block == 9)
    {
      int ladder_side = -1;
      if(m_right_block_ladder != null && m_left_block_ladder != null)
      {
        ladder_side = 0;
      } else if (m_left_block_ladder != null)
      {
        ladder_side = 1;
      }else if (m_right_block_ladder != null)
      {
        ladder_side = 2;
      }
      upper_check_list[4].stuckTo.GetComponent<Block>().moveBlock(a_index_x, a_index_y, a_move_x, a_move_y, true, ladder_side);
    }
    return true;

  }


  /// <summary>
  /// Needs canIlluminate and the light_block ability.
  /// </summary>
  public bool canLit()
  {
    if (!canIlluminate)
    {
      return false;
    }

    return LevelManager.instance.ability_manager.hasAbility("light_block");
  }

  /// <summary>
  /// Sets every indicator except a_exception to spriteColor's visible or hidden colour. When
  /// showing, in eyetracker mode the gazed indicator is drawn at full alpha and the others at 0.5.
  /// Indicators whose target square fails canMoveBlockTo are then hidden. Returns whether an
  /// indicator is gazed at.
  /// </summary>
  public bool showAllDirectionSprites(bool a_show, string a_exception = "")
  {
    bool hover = false;
    foreach (tk2dSpriteAnimator anim in directions)
    {
      if (anim.name != a_exception)
      {
        anim.Sprite.color = LevelManager.spriteColor(anim.Sprite, !a_show);
      }
    }
    if (a_show)
    {
      string hovered_over = string.Empty;
      if (PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
      {
        Vector2 gaze_point_vec = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
        foreach (tk2dSpriteAnimator anim in directions)
        {
          CircleCollider2D circle = anim.GetComponent<CircleCollider2D>();
          if (circle.OverlapPoint(gaze_point_vec))
          {
            hovered_over = anim.name;
          }
        }
      }

      if (hovered_over != string.Empty)
      {
        hover = true;
      }
      foreach (tk2dSpriteAnimator anim in directions)
      {
        if (hovered_over == anim.name)
        {
          anim.Sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
          anim.Sprite.color = new Color(1f, 1f, 1f, 0.5f);
        }
      }
      // Indexes follow createDirections. Index 0 checks (x, y+1), 1 checks (x-1, y), 2 checks
      // (x+1, y), and 3 checks (x, y-1), the same vectors moveBlock uses for up, left, right and
      // down.
      if (!canMoveBlockTo(LevelManager.instance.getCurrentLevel().tileFromIndex((int)m_current_tile.tile_data.tile_index.x, (int)m_current_tile.tile_data.tile_index.y + 1, m_current_tile.tile_data.layer), 3))
      {
        directions[0].Sprite.color = LevelManager.spriteColor(directions[0].Sprite, true);
      }
      if (!canMoveBlockTo(LevelManager.instance.getCurrentLevel().tileFromIndex((int)m_current_tile.tile_data.tile_index.x - 1, (int)m_current_tile.tile_data.tile_index.y, m_current_tile.tile_data.layer), 3))
      {
        directions[1].Sprite.color = LevelManager.spriteColor(directions[1].Sprite, true);
      }
      if (!canMoveBlockTo(LevelManager.instance.getCurrentLevel().tileFromIndex((int)m_current_tile.tile_data.tile_index.x + 1, (int)m_current_tile.tile_data.tile_index.y, m_current_tile.tile_data.layer), 3))
      {
        directions[2].Sprite.color = LevelManager.spriteColor(directions[2].Sprite, true);
      }
      if (!canMoveBlockTo(LevelManager.instance.getCurrentLevel().tileFromIndex((int)m_current_tile.tile_data.tile_index.x, (int)m_current_tile.tile_data.tile_index.y - 1, m_current_tile.tile_data.layer), 3))
      {
        directions[3].Sprite.color = LevelManager.spriteColor(directions[3].Sprite, true);
      }
    }
    return hover;


  }

  /// <summary>
  /// Kills the previous fades and fades each listed indicator that is at all visible to
  /// spriteColor's hidden colour in 0.25 s. Indicators already at alpha 0 are left alone.
  /// </summary>
  public void showDirectionSprites(bool a_show, params int[] a_indexes)
  {
    foreach(Tweener dirtweens in dir_tweens)
    {
      dirtweens.Kill();
    }
    dir_tweens.Clear();
    foreach (int index in a_indexes)
    {
      tk2dBaseSprite sprt = directions[index].Sprite;
      if(sprt.color.a > 0.0f)
      {
        dir_tweens.Add(DOTween.To(delegate () { return sprt.color; }, delegate (Color x) { sprt.color = x; }, LevelManager.spriteColor(sprt, true), 0.25f).SetEase(Ease.Linear));
      }

    }
  }

  /// <summary>
  /// A zero vector hides all indicators. Otherwise the matching indicator fades in over 0.5 s and
  /// the other three fade out. The mapping is (0, 1) to 0, (-1, 0) to 1, (1, 0) to 2 and (0, -1) to
  /// 3.
  /// </summary>
  public void setDirectionSprites(int a_move_x, int a_move_y)
  {
    if(dir_tween != null)
    {
      dir_tween.Kill();
      dir_tween = null;
    }
    if (a_move_x == 0 && a_move_y == 0)
    {
      showDirectionSprites(false, 1, 2, 3, 0);
      return;
    }
    if (a_move_x == 0 && a_move_y == 1)
    {
      tk2dBaseSprite baseSprt = directions[0].Sprite;

      dir_tween = DOTween.To(delegate () { return baseSprt.color; }, delegate (Color x) { baseSprt.color = x; }, LevelManager.spriteColor(baseSprt, false), 0.5f).SetEase(Ease.Linear);
      showDirectionSprites(false, 1, 2, 3);
    }
    else if (a_move_x == -1 && a_move_y == 0)
    {
      tk2dBaseSprite baseSprt = directions[1].Sprite;

      dir_tween = DOTween.To(delegate () { return baseSprt.color; }, delegate (Color x) { baseSprt.color = x; }, LevelManager.spriteColor(baseSprt, false), 0.5f).SetEase(Ease.Linear);
      showDirectionSprites(false, 0, 2, 3);
    }
    else if (a_move_x == 1 && a_move_y == 0)
    {
      tk2dBaseSprite baseSprt = directions[2].Sprite;

      dir_tween = DOTween.To(delegate () { return baseSprt.color; }, delegate (Color x) { baseSprt.color = x; }, LevelManager.spriteColor(baseSprt, false), 0.5f).SetEase(Ease.Linear);
      showDirectionSprites(false, 1, 0, 3);
    }
    else if (a_move_x == 0 && a_move_y == -1)
    {
      tk2dBaseSprite baseSprt = directions[3].Sprite;

      dir_tween = DOTween.To(delegate () { return baseSprt.color; }, delegate (Color x) { baseSprt.color = x; }, LevelManager.spriteColor(baseSprt, false), 0.5f).SetEase(Ease.Linear);
      showDirectionSprites(false, 1, 2, 0);
    }
  }

  /// <summary>
  /// True if Repin is on either ladder, checking the right ladder first.
  /// </summary>
  public bool repinOnLadder()
  {
    if(m_right_block_ladder != null && m_right_block_ladder.hasRepin())
    {
      return true;
    }
    if (m_left_block_ladder != null && m_left_block_ladder.hasRepin())
    {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Resets the tiles boosted last time, then lowers the z of the row below the block (x to x-2 at
  /// y-1) and the column to its right (x+1 at y to y+2). Ladder tiles are skipped.
  /// </summary>
  private void boostZ(float a_z, Tile a_move_tile)
  {

    foreach (Tile tile in z_boost)
    {
      tile.resetZ();
    }
    z_boost.Clear();
    int i = 0;
    // The boost grows with distance from the anchor and adds the anchor's own z_boost. With a_z
    // 0.5 and z_boost 0, the three tiles drop by 0.5, 1.0 and 1.5. If Repin is on one of them,
    // Repin's sprite also moves by a_z.
    for (i = 0; i < 3; i++)
    {

      Tile t = LevelManager.instance.getCurrentLevel().getTileAt((int)a_move_tile.tile_data.tile_index.x - i, (int)a_move_tile.tile_data.tile_index.y - 1, a_move_tile.tile_data.layer);
      if (t != null && !t.tile_data.ladder)
      {
        t.z_value -= a_z * (i + 1) + a_move_tile.z_boost;
        if (t.hasRepin)
        {
          tk2dSpriteAnimator anim = LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite;
          anim.transform.position = new Vector3(anim.transform.position.x, anim.transform.position.y, anim.transform.position.z - a_z);

        }
        z_boost.Add(t);
      }
    }

    // The right-hand column uses the same growing boost going up in y.
    for (i = 0; i < 3; i++)
    {
      Tile t = LevelManager.instance.getCurrentLevel().getTileAt((int)a_move_tile.tile_data.tile_index.x + 1, (int)a_move_tile.tile_data.tile_index.y + i, a_move_tile.tile_data.layer);
      if (t != null && !t.tile_data.ladder)
      {
        t.z_value -= a_z * (i + 1) + a_move_tile.z_boost;
        if (t.hasRepin)
        {

          tk2dSpriteAnimator anim = LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite;
          anim.transform.position = new Vector3(anim.transform.position.x, anim.transform.position.y, anim.transform.position.z - a_z);
        }
        z_boost.Add(t);
      }
    }
  }

  /// <summary>
  /// Fades indicators toward the cursor position used as gaze point. A gazed indicator with alpha
  /// between 0.1 and 1 gains deltaTime per frame, but only when the block is idle or it is the auto
  /// move direction. From 0.5, it reaches 1 after about half a second. Indicators not gazed at fade
  /// toward 0.5 while the block is idle.
  /// </summary>
  public void updateDirectionColors()
  {
      Vector2 gaze_point_vec = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
      foreach (tk2dSpriteAnimator anim in directions)
      {
        CircleCollider2D circle = anim.GetComponent<CircleCollider2D>();
        bool overlap = circle.OverlapPoint(gaze_point_vec);
        if (overlap)
        {
          if (anim.Sprite.color.a < 1.0f)
          {
            if (anim.Sprite.color.a > 0.1f)
            {
              if (!m_block_is_moving || auto_move == anim.name)
              {
                anim.Sprite.color = new Color(1f, 1f, 1f, anim.Sprite.color.a + Time.deltaTime);
              }

            }
          }
        }
        else
        {
          if (anim.Sprite.color.a > 0.5f && !m_block_is_moving)
          {
            anim.Sprite.color = new Color(1f, 1f, 1f, anim.Sprite.color.a - Time.deltaTime);
          }
        }
      }
    }

  /// <summary>
  /// Eyetracker input. With no auto move pending, the gazed indicator is the direction, and
  /// highlighting is suppressed while the gaze is on one. In eyetracker mode the cursor is locked
  /// to the block and the camera follows it. The chosen direction is stored for auto repeat.
  /// </summary>
  private bool moveBlockEyetracker()
  {
    string hover_direction = string.Empty;
    if (auto_move == string.Empty)
    {
      Vector3 vec = new Vector3(LevelManager.instance.gazePointVec().x, LevelManager.instance.gazePointVec().y, 0f);
      Vector2 point = tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(vec);
      foreach (tk2dSpriteAnimator anim in directions)
      {
        CircleCollider2D circle = anim.GetComponent<CircleCollider2D>();
        if (circle.OverlapPoint(point))
        {
          hover_direction = anim.name;
        }
      }

      if (hover_direction == string.Empty)
      {
        highlightInterface.canHighlight = true;
      }
      else
      {

        highlightInterface.off(true);
        highlightInterface.resetAutoHighlight();
        highlightInterface.canHighlight = false;
      }

    }

    // The eyetracker mode setup runs on every call, so each step locks the cursor and sets the
    // camera follow again.
    if(PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
    {
      LevelManager.instance.m_cursor.isLocked = true;
      LevelManager.instance.m_cursor.gameObject.transform.parent = m_mid_go.transform;
      LevelManager.instance.m_cursor.GetComponentInChildren<ParticleSystem>().startSize = 0.5f;
      LevelManager.instance.m_cursor.activePS().Stop();

      LevelManager.instance.camera().setFollowObject(followblock);
      gameObject.GetComponent<HighlightInterface>().off();
      DOTween.To(delegate () { return block_goldbars.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars.GetComponent<tk2dSprite>().color.r, block_goldbars.GetComponent<tk2dSprite>().color.g, block_goldbars.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);
      DOTween.To(delegate () { return block_goldbars_glow.GetComponent<tk2dSprite>().color; }, delegate (Color x) { block_goldbars_glow.GetComponent<tk2dSprite>().color = x; }, new Color(block_goldbars_glow.GetComponent<tk2dSprite>().color.r, block_goldbars_glow.GetComponent<tk2dSprite>().color.g, block_goldbars_glow.GetComponent<tk2dSprite>().color.b, 1f), 0.5f).SetEase(Ease.Linear);

    }

    // Same step sizes as the stick path. x is twice y, so each direction moves along a 2:1
    // diagonal.
    float view_port_width = 64f * TileData.RESOLUTION_FIX  * 0.01f;

    float view_port_height = 32f * TileData.RESOLUTION_FIX  * 0.01f;
    if ((hover_direction == "up" && auto_move == string.Empty) || auto_move == "up")
    {
      if (LevelManager.instance.hasEyetracker)
      {
        tmp_auto_move = "up";
      }
      return moveBlock(0, 1, view_port_width, view_port_height);

    }
    else if ((hover_direction == "right" && auto_move == string.Empty) || auto_move == "right")
    {
      if (LevelManager.instance.hasEyetracker)
      {
        tmp_auto_move = "right";
      }
      return moveBlock(1, 0, view_port_width, -view_port_height);
    }
    else if ((hover_direction == "left" && auto_move == string.Empty) || auto_move == "left")
    {
      if (LevelManager.instance.hasEyetracker)
      {
        tmp_auto_move = "left";
      }
      return moveBlock(-1, 0, -view_port_width, view_port_height);
    }
    else if ((hover_direction == "down" && auto_move == string.Empty) || auto_move == "down")
    {
      if (LevelManager.instance.hasEyetracker)
      {
        tmp_auto_move = "down";
      }
      return moveBlock(0, -1, -view_port_width, -view_port_height);
    }
    return false;
  }


  /// <summary>
  /// Stick and arrow input. It turns the input into a compass angle and maps each quadrant to one
  /// grid direction. A pending auto move keeps its direction until the stick is pushed again. With
  /// an eyetracker, control goes to moveBlockEyetracker instead.
  /// </summary>
  private bool moveBlock()
  {
    if (LevelManager.instance.hasEyetracker)
    {
      return moveBlockEyetracker();
    }

    // The position is recorded only on the first input-driven move of this block.
    if (first_block_move)
    {
      first_block_move = false;
      last_block_pos = new Vector2(transform.position.x, transform.position.y);
    }

    float angle = 0f;
    float min_dist = 0.9f;

    Vector2 dir = PavilionInput.Stick.Value;
    string arrows = PavilionInput.pushedArrowKeys();
    // Arrow combinations map to the four angle constants. A diagonal pair takes the constant of
    // its first key, so Up+Right uses UpDegree and Down+Left uses DownDegree.
    if (arrows != string.Empty)
    {
      Debug.Log(arrows);
      if (arrows.Contains("Up") && arrows.Contains("Right"))
      {
        angle = PavilionInput.UpDegree;
      }
      else if (arrows.Contains("Down") && arrows.Contains("Left"))
      {
        angle = PavilionInput.DownDegree;
      }
      else if (arrows.Contains("Left") && arrows.Contains("Up"))
      {
        angle = PavilionInput.LeftDegree;
      }
      else if (arrows.Contains("Right") && arrows.Contains("Down"))
      {
        angle = PavilionInput.RightDegree;
      }
      else if (arrows.Contains("Up"))
      {
        angle = PavilionInput.UpDegree;
      }
      else if (arrows.Contains("Down"))
      {
        angle = PavilionInput.DownDegree;
      }
      else if (arrows.Contains("Left"))
      {
        angle = PavilionInput.LeftDegree;
      }
      else if (arrows.Contains("Right"))
      {
        angle = PavilionInput.RightDegree;
      }
    }

    // Any input-driven call clears the shake flag and fades the block sound, so the next failed
    // push can shake again.
    if(cantMoveFeedback )
    {
        cantMoveFeedback = false;
        LevelManager.instance.fadeOutAllOfSound("block", 0.5f);
    }

    // With no auto move, the stick must be pushed past 0.9 or nothing moves, even when arrows are
    // held. Arrows only replace the angle once that test passes.
    if (auto_move == string.Empty)
    {
      if (dir.magnitude < min_dist)
      {
        showDirectionSprites(false, 0, 1, 2, 3);

        return false;
      }


      if (arrows == string.Empty)
      {
        // Atan2(x, y) measures clockwise from up. (0, 1) gives 0, (1, 0) gives 90, (0, -1) gives
        // 180 and (-1, 0) gives -90.
        angle = (Mathf.Atan2(dir.x, dir.y) * 180) / Mathf.PI;
      }
      Debug.Log(angle);
    }
    else
    {
      // Pushing the stick during an auto move cancels it and starts no step this call.
      if (dir.magnitude >= min_dist && auto_move != string.Empty)
      {

        auto_move = string.Empty;
        return false;
      }
    }

    // World step per grid step. x moves twice as far as y, and the sign of each depends on the
    // direction.
    float dist_x = 64f * TileData.RESOLUTION_FIX  * 0.01f;

    float dist_y = 32f * TileData.RESOLUTION_FIX  * 0.01f;

    // The ranges overlap at their edges and are tested in order, so 0 and 90 both count as up and
    // -90 as left. Stick up-right moves (0, 1), down-right moves (1, 0), up-left moves (-1, 0),
    // and down-left moves (0, -1).
    if ((angle > -1f && angle < 91F && auto_move == string.Empty) || auto_move == "up")
    {
      if (LevelManager.instance.hasEyetracker || PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
      {
        tmp_auto_move = "up";
      }
      return moveBlock(0, 1, dist_x, dist_y);

    }
    else if ((angle < 181f && angle > 89f && auto_move == string.Empty) || auto_move == "right")
    {
      if (LevelManager.instance.hasEyetracker || PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
      {
        tmp_auto_move = "right";
      }
      return moveBlock(1, 0, dist_x, -dist_y);
    }
    else if ((angle > -91f && angle < 1F && auto_move == string.Empty) || auto_move == "left")
    {
      if (LevelManager.instance.hasEyetracker || PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
      {
        tmp_auto_move = "left";
      }
      return moveBlock(-1, 0, -dist_x, dist_y);
    }
    else if ((angle > -181f && angle < -89f && auto_move == string.Empty) || auto_move == "down")
    {
      if (LevelManager.instance.hasEyetracker || PavilionInput.input_mode == (int)PavilionInput.InputMode.eyetracker_mode)
      {
        tmp_auto_move = "down";
      }
      return moveBlock(0, -1, -dist_x, -dist_y);
    }


    showDirectionSprites(false, 0, 1, 2, 3);
    return false;
  }
}
