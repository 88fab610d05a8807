/*
 * Runs one scene of the game as a singleton: Awake publishes the instance, and Start builds the
 * scene. Start sets up input and the save, spawns the loader, cameras and audio, reads the tile
 * index and level XML into a Level, creates it, then fills the ordered level chain in
 * m_level_info. Update runs every frame and handles touch, double-tap zoom, the script manager,
 * the current level, the idle timer and the pause menu. Scene exits are two steps: nextLevel or
 * restartLevel record the target and door in Save and fade music, then fadeIn or changeLevel fade
 * to black and load m_nextLevel. Most registries (lamps, blocks, bells, fades, switches) are
 * public lists that this class scans by name or layer but does not fill. Audio helpers do nothing
 * while no audio manager object has been found.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using InControl;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened manager. Many methods here call through instance
    /// rather than this, so it must be set before other components use it.
    /// </summary>
    public static LevelManager instance;

    /// <summary>
    /// Static, so it keeps its value across scene loads. It is true only until the first Start
    /// finishes, and while true, Start does not keep the saved door or lastScene when it wipes Save
    /// for a scene not entered through the menu.
    /// </summary>
    public static bool firstTime = true;

    /// <summary>
    /// Flipped by activateFade("secret") in scene a1_under_church and passed to fadeOutAllBlocks,
    /// so each such call moves every block between faded and not faded.
    /// </summary>
    bool m_faded_blocks = false;

    public bool isWalking = true;

    /// <summary>
    /// When false, fadeInRainOverlay and fadeOutRainOverlay return without tweening.
    /// </summary>
    public bool rainOverlay = true;

    /// <summary>
    /// When false, Update ignores double taps, so touch zoom is disabled.
    /// </summary>
    public bool canMoveCamera = true;

    /// <summary>
    /// Changes only the alpha. With a_children, every tk2dBaseSprite returned by
    /// GetComponentsInChildren, which in Unity includes a_sprite's own object, gets a_sprite's RGB
    /// with the new alpha, so each child's own RGB is replaced as well.
    /// </summary>
    public static void setSpriteAlphaColor(tk2dBaseSprite a_sprite, float a_color, bool a_children = false)
    {
        if(!a_children)
        {
            a_sprite.color = new Color(a_sprite.color.r, a_sprite.color.g, a_sprite.color.b, a_color);
        }
        else
        {
            var children = a_sprite.GetComponentsInChildren<tk2dBaseSprite>();

            for (int i = 0; i < children.Length; ++i)
            {
                children[i].color = new Color(a_sprite.color.r, a_sprite.color.g, a_sprite.color.b, a_color);
            }
        }
    }

    /// <summary>
    /// Returns the sprite's current RGB with alpha forced to 0 or 1. The corner and fade-item
    /// tweens use it as their end value, so only the alpha animates.
    /// </summary>
    public static Color spriteColor(tk2dBaseSprite a_sprite, bool a_transparent = false)
    {
        if(a_transparent)
        {
            return new Color(a_sprite.color.r, a_sprite.color.g, a_sprite.color.b, 0.0f);
        }
        else
        {
            return new Color(a_sprite.color.r, a_sprite.color.g, a_sprite.color.b, 1.0f);
        }
    }

    /// <summary>
    /// Read by fadeOutBGM. When true, every background track fades out over 4 seconds and the
    /// loader waits for the fade. When false, the track names go into BGMManager.old_bgm so the
    /// next scene's startBGM can keep them playing.
    /// </summary>
    public bool m_fade_out_bgm = true;

    /// <summary>
    /// Converts 0 to 255 channel values to Unity's 0 to 1 range without clamping; for example (255,
    /// 128, 0, 255) becomes about (1.0, 0.502, 0.0, 1.0).
    /// </summary>
    public static Color rgbToColor(float a_r, float a_g, float a_b, float a_a)
    {
        // The factor is about 1/255, so 255 maps to 1.0; inputs above 255 give components above 1.
        float multiply = 0.003921569f;
        return new Color(a_r * multiply, a_g * multiply, a_b * multiply, a_a * multiply);
    }

    /// <summary>
    /// Unity runs Awake on scene objects before any of their Start methods, so instance is already
    /// set when Start here or elsewhere reads it.
    /// </summary>
    public void Awake()
    {
        Debug.Log("Awake level manager");
        instance = this;
    }

    private bool m_cam_lock = true;
    /// <summary>
    /// While lockCameraLock is true, writes to this property are dropped. unlockCamera therefore
    /// clears lockCameraLock before writing false. Update reads the property to block double-tap
    /// zoom.
    /// </summary>
    [HideInInspector]
    public bool cameraLocked
    {
        get { return m_cam_lock; }
        set {
			// This early return is what pins the lock: changeLevel and nextLevel still set the
			// property to true, but those writes have no effect while lockCameraLock holds.
			if (lockCameraLock) {
				return;
			}
			m_cam_lock = value; }
    }
    AsyncOperation loader;
    float loader_prog = -1.0f;

    /// <summary>
    /// Built once in Start by PreLoadLevel, then updated every frame by Update. The path helpers
    /// write its m_current_path and m_path_index, and getCurrentLevel exposes it.
    /// </summary>
    Level m_current_level;
    /// <summary>
    /// Update adds Time.deltaTime to this every frame unless m_level_timer_paused is set.
    /// </summary>
    float m_level_timer;
    bool m_level_timer_paused;
    bool m_fade_mark;
    /// <summary>
    /// Full-screen black sprite created in Start only when a PavilionCamera exists. fadeIn, fadeOut
    /// and changeLevel tween its alpha through black_tween and assume it exists.
    /// </summary>
    tk2dSprite m_fade_sprite;
    tk2dSprite m_eyelid_top;
    tk2dSprite m_eyelid_down;
    bool record;
    tk2dSprite m_color_overlay;
    float m_restart_timer = -1.0f;

    /// <summary>
    /// Filled by LoadTileIndex from the second section of the tile index XML; targetTypeFromId
    /// searches it linearly.
    /// </summary>
    List<TargetIndexData> m_target_index = new List<TargetIndexData>();
    /// <summary>
    /// Keyed by scene name. PreLoadLevel uses Dictionary.Add, which throws on a duplicate key, so
    /// it can run only once per scene name on one manager.
    /// </summary>
    Dictionary<string, Level> m_levels = new Dictionary<string, Level>();

    List<List<tk2dSprite>> m_layer_sprites = new List<List<tk2dSprite>>();

    /// <summary>
    /// Initialised in Start with m_osf_data and the camera, and ticked in Update before the level.
    /// playScript, playOsfDelay, isPlayingScript and isOsfPlaying all go through it.
    /// </summary>
    OSFManager m_osf_manager = new OSFManager();
    string save_file_path = string.Empty;

    [HideInInspector]
    public Dictionary<string, DrawerFeedback> m_drawer_feedback = new Dictionary<string, DrawerFeedback>();
    [HideInInspector]
    public List<Tile> m_lit_tiles = new List<Tile>();

    [HideInInspector]
    public List<WindTree> m_wind_physics = new List<WindTree>();
    [HideInInspector]
    public List<Flower> flowers = new List<Flower>();

    /// <summary>
    /// Scanned by setActiveLamp, disableLayerLamps, saveLevelState and loadLevelState. Lamps
    /// sharing a non-empty id act as a group in which only one stays lit.
    /// </summary>
    [HideInInspector]
    public List<Lamp> m_lamps = new List<Lamp>();
    public int m_lamp_cap = 1;

    [HideInInspector]
    public List<Paralax> m_paralax = new List<Paralax>();
    [HideInInspector]
    public List<Train> m_trains = new List<Train>();
    [HideInInspector]
    public List<Bell> m_bells = new List<Bell>();
    [HideInInspector]
    public List<SecretBush> m_secret_bush = new List<SecretBush>();
    [HideInInspector]
    public Rect MainMenu = new Rect (10f, 10f, 200f, 200f);
	[HideInInspector]
	public int captureCounter = 1;
    [HideInInspector]
    public List<BellDoor> m_belldoors = new List<BellDoor>();

    [HideInInspector]
    public List<Block> m_blocks = new List<Block>();

    [HideInInspector]
    public List<StaticLight> m_static_lights = new List<StaticLight>();
    [HideInInspector]
    public List<BlockLight> m_block_lights = new List<BlockLight>();
    public int m_baseBlur = 4;
    public int m_block_light_size = 3;

    /// <summary>
    /// In Start it is given either the inspector list m_abilities, for a fresh game, or the saved
    /// cursor abilities, when SaveManager reports a loaded save.
    /// </summary>
    public AbilityManager ability_manager = new AbilityManager();
	[HideInInspector]
	public float captureTimer;

    /// <summary>
    /// Parallel to m_camera_position_value: entry i names a start tile, optionally as "tile:level".
    /// Start compares the part before the colon with the level's start tile, moves the camera to
    /// value i and, when a level part exists, stores it in m_nextLevel. Only the first match
    /// applies.
    /// </summary>
    public List<string> m_camera_position_name = new List<string>();
    public List<Vector2> m_camera_position_value = new List<Vector2>();

	/// <summary>
	/// Pairs of an interactable object and its reach. The float is in hundredths of a world unit,
	/// so getClosestInteract multiplies it by 0.01; a value of 150 means a reach of 1.5 units.
	/// </summary>
	[HideInInspector]
	public List<KeyValuePair<GameObject, float>> m_interact_list = new List<KeyValuePair<GameObject, float>>();
	/// <summary>
	/// Parallel to m_interact_list: addInteractList appends to both lists together, and
	/// getClosestInteract removes from both, so index i names the same interactable in each list.
	/// </summary>
	[HideInInspector]
	public List<KeyValuePair<GameObject, float>> m_interact_highlight_list = new List<KeyValuePair<GameObject, float>>();
	/// <summary>
	/// Start fills this with the empty string and "fall1" to "fall3"; isItem returns false for
	/// exactly these names.
	/// </summary>
	[HideInInspector]
	public List<string> m_no_item = new List<string>();
    [HideInInspector]
    public bool m_intro;

    public bool m_dark_level;

    [HideInInspector]
    public Telescope telescope;
    [HideInInspector]
    public WeatherManager m_weather_manager;

    [HideInInspector]
    public GameObject m_audio_listener;

    //data
    public TextAsset tile_index_file;
    /// <summary>
    /// Level XML text. PreLoadLevel deserializes it as a TileDataContainer; empty text leaves the
    /// level's container null.
    /// </summary>
    public TextAsset current_level;
    /// <summary>
    /// When set, Start adds a Record component to this object.
    /// </summary>
    public bool record_gif;
    /// <summary>
    /// Main lookup texture for addColorCorrection. Start calls that method only if this field or
    /// color_correction_alt is set.
    /// </summary>
    public Texture2D color_correction;
    public Texture2D color_correction_alt;
    [HideInInspector]
    public DarkCorners dark_corners;

    [HideInInspector]
    public CameraMoveFeedback camera_move_feedback;

    /// <summary>
    /// Sound-group names for this scene. startBGM starts them, fadeOutBGM and changeLevel fade
    /// them, and checkBackgroundMusic uses them to decide which sounds to keep.
    /// </summary>
    public List<string> m_background_music = new List<string>();

    /// <summary>
    /// Sprite collection. Start takes the "black" sprite from it for the fade overlay, and
    /// PreLoadLevel passes it to the new Level.
    /// </summary>
    public tk2dSpriteCollectionData data;
    public tk2dSpriteAnimation m_osf_animation;
    public tk2dSpriteCollectionData m_eyelid_data;
    /// <summary>
    /// Passed with the camera to m_osf_manager.init in Start.
    /// </summary>
    public List<tk2dSpriteCollectionData> m_osf_data = new List<tk2dSpriteCollectionData>();

    [HideInInspector]
    public Ritual m_ritual;

    public bool m_using_sprite_lightning = false;

    public GameObject pan_to;

    /// <summary>
    /// Update shows the in-game menu on the option button while this is false and hides it while
    /// true; this class never assigns it.
    /// </summary>
    [HideInInspector]
    public bool m_paused;

    /// <summary>
    /// Looked up in Start by the GameObject name "LightningFlash", and stays null if no such object
    /// exists. lightningFlash tweens its alpha.
    /// </summary>
    [HideInInspector]
    public tk2dSprite lightning_flash;

    /// <summary>
    /// Start sets the alpha of each of these sprites to zero.
    /// </summary>
    [HideInInspector]
    public List<tk2dSprite> m_lightning = new List<tk2dSprite>();

    public tk2dSprite debug_sprite;

    public tk2dSprite loading_img;
    public tk2dSprite loading_button_on;
    public tk2dSprite loading_button_off;

    /// <summary>
    /// Found in Start by the "OSFOverlay" tag. fadeInOSFoverlay and fadeOutOSFoverlay tween its
    /// alpha between 0 and 0.6.
    /// </summary>
    [HideInInspector]
    public tk2dSprite osf_overlay;

    /// <summary>
    /// Set by fadeIn and changeLevel while the screen goes black. While true, playSound returns
    /// null without playing, so no new sound starts during a scene exit.
    /// </summary>
    [HideInInspector]
    public bool fadingIn;

    /// <summary>
    /// Created in Start on non-mobile builds and given the main tk2dCamera's configuration. When
    /// present, addColorCorrection puts the color effect on it.
    /// </summary>
    [HideInInspector]
    public GameObject osf_camera;
    /// <summary>
    /// The rain overlay helpers fade the first tk2dSprite found under this object.
    /// </summary>
    [HideInInspector]
    public GameObject foreground_camera;

    /// <summary>
    /// Keyed by the "id" attribute. LoadTileIndex uses Add, so duplicate ids in the index file
    /// throw.
    /// </summary>
    public Dictionary<string, IndexData> m_tile_index = new Dictionary<string, IndexData>();

    //door switch
    public List<DoorSwitchInterface> m_door_switch_interface = new List<DoorSwitchInterface>();

    /// <summary>
    /// Start reads this from Save, defaulting to 0. When it is 2, the option button in Update quits
    /// the application instead of hiding the menu.
    /// </summary>
    [HideInInspector]
    public int input_mode = 1;
    // values of input_mode, the same as PavilionInput.InputMode
    public static class EInputModes { public const int KEYBOARD = 0, TOUCH = PavilionInput.InputMode.touch_mode; }
    [HideInInspector]
    public MirrorManager mirror_manager = new MirrorManager();

    [HideInInspector]
    public GameObject active_block_light;
    /// <summary>
    /// Keys that are allowed to load. addRealTimeSprite appends a key, keeping duplicates, and
    /// loadRealtimeSprite is a linear membership test on this list.
    /// </summary>
    [HideInInspector]
    private List<string> m_realtime_sprite_keys = new List<string>();
    [HideInInspector]
    public List<RealtimeSprite> m_realtime_sprite = new List<RealtimeSprite>();

    /// <summary>
    /// After adding the key, asks every registered RealtimeSprite to check again, so a sprite
    /// waiting on this key can load immediately.
    /// </summary>
    public void addRealTimeSprite(string a_key)
    {
        m_realtime_sprite_keys.Add(a_key);

        for(int i = 0; i < m_realtime_sprite.Count; ++i)
        {
            m_realtime_sprite[i].checkLoadSprite();
        }
    }

    public bool loadRealtimeSprite(string a_key)
    {
        for (int i = 0; i < m_realtime_sprite_keys.Count; ++i)
        {
            if (m_realtime_sprite_keys[i] == a_key)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// activateFade activates every entry whose name matches, and hasFade checks whether any entry
    /// has the name.
    /// </summary>
    [HideInInspector]
    public List<Fade> m_fade_sprites = new List<Fade>();

    /// <summary>
    /// moveDarkRepin moves all entries as a group, and checkDarkRepinCollide kills pairs that end
    /// up on the same tile.
    /// </summary>
    [HideInInspector]
    public List<DarkRepin> m_dark_repin = new List<DarkRepin>();

    /// <summary>
    /// Default abilities, unlocked in Start only when no save was loaded.
    /// </summary>
    public List<string> m_abilities = new List<string>();

    [HideInInspector]
    public List<tk2dSprite> m_camera_move_feedback = new List<tk2dSprite>();

    /// <summary>
    /// Set only by addColorCorrection. lightningFlash reads its LutBlendTexture and BlendAmount.
    /// </summary>
    [HideInInspector]
    public AmplifyColorEffect amplify_color;

    /// <summary>
    /// Each block is paired with a radius. fadeOutCloseBlock dims blocks to alpha 0.25 within that
    /// radius and restores them to 1 outside it.
    /// </summary>
    [HideInInspector]
    public List<KeyValuePair<Block, float>> m_block_list = new List<KeyValuePair<Block, float>>();

    /// <summary>
    /// Matched by name in activateTimedSwitch, and by substring of a trigger's unlockDoor in
    /// startTimedSwitch.
    /// </summary>
    [HideInInspector]
    public List<TimedSwitch> m_timed_switch = new List<TimedSwitch>();
    [HideInInspector]
    public List<TimedSwitchFence> m_timed_switch_fence = new List<TimedSwitchFence>();
    /// <summary>
    /// Searched by closestTimedSwitchFloor for the nearest switch with a given name.
    /// </summary>
    [HideInInspector]
    public List<TimedSwitch> m_timed_switch_floor = new List<TimedSwitch>();
    /// <summary>
    /// closestWolf picks the entry nearest to a tile.
    /// </summary>
    [HideInInspector]
    public List<tk2dSpriteAnimator> m_wolf = new List<tk2dSpriteAnimator>();
    /// <summary>
    /// Found in Start by the "Repin" tag before PreLoadLevel passes it to the Level, so Start needs
    /// an object with that tag.
    /// </summary>
    [HideInInspector]
    public tk2dSpriteAnimator m_repin_animation;

    [HideInInspector]
    public List<BellPoint> m_bell_points = new List<BellPoint>();

    /// <summary>
    /// Found in Start with FindObjectOfType. Update shows or hides it and is null-safe about it.
    /// </summary>
    [HideInInspector]
    public InGameMenu m_ingame_menu;

    [HideInInspector]
    public List<FireRandom> m_fire = new List<FireRandom>();

    [HideInInspector]
    public bool cursor_is_locked = false;

    public bool m_show_debug_tiles = false;
    /// <summary>
    /// Start overwrites any inspector value with "blockLadder".
    /// </summary>
    [HideInInspector]
    public string m_show_debug_tiles_layer = string.Empty;
    /// <summary>
    /// If non-empty, Start writes it as the saved "door" after the level has been created.
    /// </summary>
    [HideInInspector]
    public string m_door_override = string.Empty;
    /// <summary>
    /// If non-empty, Start begins playing this recording through PavilionRecorder.
    /// </summary>
    [HideInInspector]
    public string m_play_recording = string.Empty;
    /// <summary>
    /// Scene to load next. goNextLevel and nextLevelChange load it, and nextLevel, restartLevel,
    /// restartDemo and the camera position entries in Start set it. The value "menu" makes
    /// nextLevelChange destroy the audio manager first.
    /// </summary>
    public string m_nextLevel = string.Empty;
    public string m_nextLevelDoor = string.Empty;
    /// <summary>
    /// If non-empty, Start writes it to Save under "secret_bush_name".
    /// </summary>
    public string secret_bush_name = string.Empty;
	/// <summary>
	/// Holds the script name between playScript and playOsfDelay when a delay is used. It holds
	/// only one pending name, and playOsfDelay clears it after playing.
	/// </summary>
	[HideInInspector]
	public string tmp_name = string.Empty;
	[HideInInspector]
	public List<SerialLampTrigger> m_serial_lamps = new List<SerialLampTrigger>();
    /// <summary>
    /// Start replaces "step" or an empty value with "concrete footstep".
    /// </summary>
    public string basic_step_sound = "step";

	/// <summary>
	/// The single handle for the black screen fade. fadeIn, fadeOut and changeLevel kill it before
	/// starting a new tween, so two fades never write m_fade_sprite's color at the same time.
	/// </summary>
	Tweener black_tween;

	/// <summary>
	/// stopAllHighlight turns off each entry; fadeIn and changeLevel call it before the screen goes
	/// black.
	/// </summary>
	[HideInInspector]
	public List<HighlightInterface> m_highlight_interfaces = new List<HighlightInterface>();

	[HideInInspector]
	public List<Furniture> m_furniture = new List<Furniture>();

    /// <summary>
    /// When set, Start makes the lightning flash sprite fully opaque white, so the scene starts
    /// behind a white screen.
    /// </summary>
    public bool start_fade_white = false;

	/// <summary>
	/// Tiles whose item sprite activateFade shows or hides by tile name, only while the tile is not
	/// visited.
	/// </summary>
	public List<Tile> m_fade_items = new List<Tile>();

    [HideInInspector]
    public Tile m_top_tile;

	/// <summary>
	/// changeLevel, nextLevel, moveCursor and touch handling in Update use this without a null
	/// check.
	/// </summary>
	[HideInInspector]
	public Cursor m_cursor;

	[HideInInspector]
	public TileLink m_block_link;

    /// <summary>
    /// Taken from a child object if one exists, otherwise created in Start from the "Blink"
    /// resource on the OSF layer. nextLevel closes it.
    /// </summary>
    public Blink m_blink;

    /// <summary>
    /// Ordered chain of level links filled at the end of Start. getLevelInfoTo and getLevelInfoFrom
    /// return the first match, and levelIsFurther uses the order to rank levels.
    /// </summary>
    public List<LevelInfo> m_level_info = new List<LevelInfo>();

    public bool showFps;
	/// <summary>
	/// Smoothed frame time kept by Update as an exponential moving average with factor 0.1. For
	/// example, from 0.016 a 0.026 s frame gives 0.016 + 0.1 × 0.010 = 0.017. OnGUI shows it when
	/// showFps is set.
	/// </summary>
	float deltaTime = 0.0f;

    /// <summary>
    /// Read from Save key "eyeTracker" in Start when the scene was entered through the menu. While
    /// true, the idle timer in Update does not advance.
    /// </summary>
    public bool hasEyetracker;

    /// <summary>
    /// The touch Update saw this frame, or null when there is none.
    /// </summary>
    public InControl.Touch active_touch;

    /// <summary>
    /// World position of that touch, or zero without one; zoomIn moves the camera to it.
    /// </summary>
    public Vector2 touch_world_position = new Vector2();

    /// <summary>
    /// A value of -1 means no tap is pending. The first tap sets it to 0 and Update adds elapsed
    /// time; a second tap within 0.3 s toggles zoom, and after 0.3 s it resets to -1.
    /// </summary>
    public float doubleTapCounter = -1f;
    /// <summary>
    /// Kept so lightningFlash can kill a running flash before starting another on the same sprite.
    /// </summary>
    Tweener flash_tween = null;

    /// <summary>
    /// Pins cameraLocked while true; only unlockCamera clears it in this class.
    /// </summary>
    [HideInInspector]
    public bool lockCameraLock;

    /// <summary>
    /// Adds a new AmplifyColorEffect on each call, to the OSF camera if it exists and otherwise to
    /// this object; Start calls this at most once.
    /// </summary>
    public void addColorCorrection(Texture2D a_a, Texture2D a_b)
	{
        amplify_color = ((osf_camera == null) ? gameObject : osf_camera.gameObject).AddComponent<AmplifyColorEffect>();
        amplify_color.LutTexture = a_a;
        amplify_color.LutBlendTexture = a_b;

        if (a_a == null)
        {
            amplify_color.BlendAmount = 0.01f;
        }
    }

    /// <summary>
    /// Returns the first m_level_info entry whose leadsTo accepts the level and start tile, or
    /// null; entry order decides between several matches.
    /// </summary>
    public LevelInfo getLevelInfoTo(string a_current_level, string a_current_start_tile)
    {
        for(int i = 0; i < m_level_info.Count; ++i)
        {
            if(m_level_info[i].leadsTo(a_current_level, a_current_start_tile))
            {
                return m_level_info[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry whose comesFrom matches, or null. The demo branch of nextLevel(Tile)
    /// uses it to choose the next scene.
    /// </summary>
    public LevelInfo getLevelInfoFrom(string a_current_level, string a_current_start_tile)
    {
        for(int i = 0; i < m_level_info.Count; ++i)
        {
            if(m_level_info[i].comesFrom(a_current_level, a_current_start_tile))
            {
                return m_level_info[i];
            }
        }
        return null;
    }

    public void deActivateLamp(Lamp a_lamp)
    {
        a_lamp.turnOff();
    }

    /// <summary>
    /// The order matters: input and save come first, then the loader and scene objects. The "Repin"
    /// lookup must come before PreLoadLevel, which passes it to the Level. The level must be
    /// created before the camera and Repin placement read its start tile.
    /// </summary>
    void Start()
    {
        // Input is created with the saved mode, defaulting to 0, before anything else reads input.
        PavilionInput.Create(Save.GetInt("input_mode", 0));
        PavilionInput.input_binding.Enabled = true;

        save_manager = new SaveManager();
        // "shouldLoad" is a one-shot flag cleared before loading, so a later Start begins a new
        // save unless the flag is set again.
        if (Save.GetInt("shouldLoad", -1) == 1)
        {
            Save.SetInt("shouldLoad", 0);
            SaveManager.load();
        }
        else
        {
            SaveManager.newSave(Application.loadedLevel);
        }

        // LevelLoader prefab from Resources. Its own prefab position is kept as an offset from
        // this manager.
        level_loader = ((GameObject)Instantiate(Resources.Load("LevelLoader"))).GetComponent<LevelLoader>();

        Vector3 originalPosition = level_loader.transform.position;

        level_loader.transform.position = transform.position;
        level_loader.transform.parent = transform;

        // For example, a prefab at (0, 0, 10) under a manager at (5, 3, -10) ends up at (5, 3, 0).
        level_loader.transform.position += originalPosition;

		// Not entered through the menu: Save is wiped, keeping only door and lastScene, and only
		// when this is not the first Start of the process. input_mode is then forced to 1, the
		// input object created above is destroyed, and an InControl object is made if none is
		// tagged.
		if (!menuScript.startedThroughMenu) {
             
            string door = string.Empty;
            string lastScene = string.Empty;
            if (!firstTime)
            {
                if (Save.HasKey("door"))
                {
                    door = Save.GetString("door", string.Empty);
                }
                if (Save.HasKey("lastScene"))
                {
                    lastScene = Save.GetString("lastScene", string.Empty);
                }
            }

            Save.DeleteAll ();
            // Start reads this value back into input_mode further down, so in this branch
            // input_mode becomes 1.
            Save.SetInt("input_mode", 1);

            if (door != string.Empty)
            {
                Save.SetString("door", door);
            }
            if (lastScene != string.Empty)
            {
                Save.SetString("lastScene", lastScene);
            }

            PavilionInput.Destroy();

            if(!GameObject.FindGameObjectWithTag("InControl"))
            {
                UnityEngine.Object.Instantiate(Resources.Load("InControl"));
            }
        } else {
            // Convert.ToBoolean turns any non-zero stored value into true.
            hasEyetracker = Convert.ToBoolean(Save.GetInt("eyeTracker", 0));
        }

        m_pav_camera = GetComponent<PavilionCamera>();

        //unlock abilities
        if (!SaveManager.INST.loaded)
        {
            foreach(string s in m_abilities)
            {
                ability_manager.setAbility(s, true);
            }
        }
        else
        {
            foreach(string s in SaveManager.INST.cursor_abilities())
            {
                ability_manager.setAbility(s, true);
            }
        }

        input_mode = Save.GetInt("input_mode", 0);
        m_show_debug_tiles_layer = "blockLadder";

        // Desktop builds get the separate OSF camera. Mobile builds remove TiltShiftHdr and
        // Vignetting from this object and add HighlightingEffect, so the vignette corner fades
        // later find no Vignetting and return.
        if (!MenuManager.isMobile)
        {
            osf_camera = (GameObject)Instantiate(Resources.Load("OSFCamera"));
            osf_camera.GetComponent<tk2dCamera>().InheritConfig = GetComponent<tk2dCamera>();
        }
        else
        {
            TiltShiftHdr tilt = gameObject.GetComponent<TiltShiftHdr>();
            if(tilt != null)
            {
                Destroy(tilt);
            }
            
            Vignetting vig = gameObject.GetComponent<Vignetting>();
            if(vig != null)
            {
                Destroy(vig);
            }

            gameObject.AddComponent<HighlightingEffect>();
        }

        if(color_correction != null || color_correction_alt != null)
        {
            addColorCorrection(color_correction, color_correction_alt);
        }

        m_ritual = GetComponent<Ritual>();
        // Any DarkCorners object is hidden and the field is cleared, so after Start dark_corners
        // is null and the corner fades use the Vignetting path.
        dark_corners = FindObjectOfType<DarkCorners>();
        if(dark_corners != null)
        {
            dark_corners.gameObject.SetActive(false);
            dark_corners = null;
        }

        camera_move_feedback = FindObjectOfType<CameraMoveFeedback>();

        m_ingame_menu = FindObjectOfType<InGameMenu>();

        // The tag lookup is null-checked; without an overlay, osf_overlay stays null.
        if (GameObject.FindGameObjectWithTag("OSFOverlay") != null)
        {
            osf_overlay = GameObject.FindGameObjectWithTag("OSFOverlay").GetComponent<tk2dSprite>();
        }
        m_repin_animation = GameObject.FindGameObjectWithTag("Repin").GetComponent<tk2dSpriteAnimator>();
        m_osf_manager.init(m_osf_data, m_pav_camera);

        GameObject flash = GameObject.Find("LightningFlash");
        if(flash != null)
        {
            lightning_flash = flash.GetComponent<tk2dSprite>();
            if(start_fade_white)
            {
                lightning_flash.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        Debug.Log("Start level manager");

        // The tile index must be loaded before the level is built; LoadTileIndex takes the text of
        // tile_index_file.
        LoadTileIndex(tile_index_file.text);

        m_no_item.Add(string.Empty);
        m_no_item.Add("fall1");
        m_no_item.Add("fall2");
        m_no_item.Add("fall3");

        // PreLoadLevel registers the Level under the scene name. Create runs before the camera and
        // Repin placement below, which read its start tile.
        m_current_level = PreLoadLevel();

        m_current_level.Create();

        // The fade sprite is a child of the camera at z -1999.5 with scale 100, so it covers the
        // view. It starts fully transparent on the Foreground layer.
        if(m_pav_camera != null)
        {
            GameObject fadeSprite = new GameObject();
            m_fade_sprite = tk2dSprite.AddComponent(fadeSprite, data, data.GetSpriteIdByName("black"));
            m_fade_sprite.gameObject.layer = LayerMask.NameToLayer("Foreground");
            fadeSprite.transform.position = new Vector3(m_pav_camera.position.x, m_pav_camera.position.y, -1999.5f);
            fadeSprite.transform.parent = m_pav_camera.transform;
            m_fade_sprite.color = new Color(0f,0f,0f,0f);
            m_fade_sprite.scale = new Vector3(100f, 100f);
        }

        // Written after the level has been created, so it affects only later reads of "door", such
        // as restartLevel.
        if(m_door_override.Length > 0)
        {
            Save.SetString("door", m_door_override);
        }

        if(m_play_recording.Length > 0)
        {
            PavilionRecorder.inst.playRecording(m_play_recording);
        }

        // For example, an entry "lookout:a1_church" whose start tile is named lookout moves the
        // camera to the matching value and sets m_nextLevel to a1_church.
        for(int i = 0; i < m_camera_position_name.Count; ++i)
        {
            string a_name = m_camera_position_name[i];
            string[] split = a_name.Split(':');
            if(split.Length > 1)
            {
                a_name = split[0];
            }

            if(getCurrentLevel().m_start_tile.tile_data.name == a_name)
            {
                if(split.Length > 1)
                {
                    m_nextLevel = split[1];
                }
                m_pav_camera.position = new Vector3(m_camera_position_value[i].x, m_camera_position_value[i].y, m_pav_camera.position.z);
                break;
            }
        }
		
		// When a Ritual component exists, Repin starts idle on the start tile, keeping its own z.
		if (m_ritual != null) {
			m_repin_animation.Play("RepinIdle");
			Tile start_tile = getCurrentLevel().m_start_tile;
			Transform repin_transform = m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.transform;
			repin_transform.position = new Vector3 (start_tile.tile_data.position.x, start_tile.tile_data.position.y, repin_transform.position.z);
		}

        // If no object is tagged AudioManager, the MasterAudio prefab is created and both tags are
        // looked up again. The audio manager is then moved to the listener's position.
        m_audio_listener = GameObject.FindGameObjectWithTag("AudioListener");
        audioManager = GameObject.FindGameObjectWithTag("AudioManager");
        if (audioManager == null)
        {
            Instantiate(Resources.Load("MasterAudio"));
            m_audio_listener = GameObject.FindGameObjectWithTag("AudioListener");
            audioManager = GameObject.FindGameObjectWithTag("AudioManager");
        }

        audioManager.transform.position = m_audio_listener.transform.position;

        // startBGM runs one second later through Invoke by method name, so renaming that method
        // would silently stop the call.
        Invoke("startBGM", 1.0f);
        // Only scene a1_end_portal plays "end_music"; every other scene fades it out over 2 s and
        // stops it.
        if(Application.loadedLevelName == "a1_end_portal")
        {
			instance.playSound("end_music",null,0);
        }
        else
        {
            fadeOutAllOfSound("end_music", 2.0f, true);
        }
        m_weather_manager = gameObject.AddComponent<WeatherManager>();

        //rain init
        foreach (tk2dSprite sprite in m_lightning)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        }

        if(secret_bush_name.Length > 0)
        {
            Save.SetString("secret_bush_name", secret_bush_name);
        }

        if(record_gif)
        {
            gameObject.AddComponent<Record>();
        }

        if(basic_step_sound == "step" || basic_step_sound == string.Empty)
        {
            basic_step_sound = "concrete footstep";
        }
        // From here on, later Start calls in this process keep the door and lastScene when wiping
        // Save.
        firstTime = false;

        // Clears pending input so Update's idle check counts only input made after Start.
        PavilionInput.resetHasInput();

        // If no Blink is found among the children, one is created from Resources and parented at
        // this object's position.
        m_blink = GetComponentInChildren<Blink>();
        if(m_blink == null)
        {
            m_blink = ((GameObject)Instantiate(Resources.Load("Blink"))).GetComponent<Blink>();
            m_blink.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            m_blink.transform.parent = transform;
            m_blink.gameObject.layer = LayerMask.NameToLayer("OSF");
        }

        // The demo uses a shorter chain. The entry order here is the progression order that
        // levelIsFurther relies on, and first-match lookups see earlier entries first.
        if (MenuManager.isDemo)
        {
            m_level_info.Add(new LevelInfo("a1_water_entrance", "start", "a1_ritual", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_infront_church", "start", "a1_water_entrance", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_bell_room_first", "start", "a1_infront_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_inside_church", "start", "a1_bell_room_first", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_block_church_simple", "start", "a1_inside_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_under_church", "start", "a1_block_church_simple", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_apartment", "start", "a1_under_church", "start", "goal"));
        }
        else
        {
            m_level_info.Add(new LevelInfo("a1_water_entrance", "start", "a1_ritual", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_infront_church", "start", "a1_water_entrance", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_bell_room_first", "start", "a1_infront_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_inside_church", "start", "a1_bell_room_first", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_bell_room_second", "start", "a1_inside_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_heal_shrine", "start", "a1_bell_room_second", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_church", "start", "a1_heal_shrine", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_block_church_simple", "start", "a1_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_under_church", "start", "a1_block_church_simple", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_under_church_portal", "start", "a1_under_church", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_apartment_first", "start_first", "a1_under_church_portal", "start", "goal"));


            m_level_info.Add(new LevelInfo("a1_coast_first", "start", "a1_apartment_first", "start_first", "goal_first"));
            m_level_info.Add(new LevelInfo("a1_coast_second", "start", "a1_coast_first", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_train_station", "start", "a1_coast", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground", "start", "a1_train_station", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground_cursor_upgrade", "start", "a1_underground", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground", "second_start", "a1_underground_cursor_upgrade", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground_elevator", "start", "a1_underground", "second_start", "second_goal"));
            m_level_info.Add(new LevelInfo("a1_underground_prison_first", "start", "a1_underground_elevator", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground_prison_second", "start", "a1_underground_prison_first", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground_gate", "start", "a1_underground_prison_second", "start", "subGoal7"));
            m_level_info.Add(new LevelInfo("a1_underground_den", "start", "a1_underground_gate", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_underground_exit", "start", "a1_underground_den", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_apartment_first", "start_second", "a1_underground_exit", "start", "goal"));

            m_level_info.Add(new LevelInfo("a1_infront_church", "bridge_start", "a1_apartment_first", "start_second", "goal_second"));

            m_level_info.Add(new LevelInfo("a1_mansion_entrance", "start", "a1_infront_church", "bridge_start", "mansionGoal"));
            m_level_info.Add(new LevelInfo("a1_mansion_entrance", "startLeft", "a1_mansion_left", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_mansion_entrance", "startRight", "a1_mansion_right", "start", "goal"));
            m_level_info.Add(new LevelInfo("a1_mansion_right", "start", "a1_mansion_entrance", "start", string.Empty));
            m_level_info.Add(new LevelInfo("a1_mansion_left", "start", "a1_mansion_entrance", "start", string.Empty));
        }

        // Entered through the menu, the furthest level is only overwritten when nothing is saved
        // yet or the current scene is not behind the saved one in m_level_info order.
        if (menuScript.startedThroughMenu && (Save.GetString("save", string.Empty) == string.Empty || levelIsFurther(Application.loadedLevelName)))
        {
            Save.SetString("save",Application.loadedLevelName);
        }
    }

    /// <summary>
    /// Walks m_level_info in order. For example, with the saved level a1_inside_church and a_level
    /// a1_church, the saved level appears first, so the result is true; with the two swapped it is
    /// false. It also returns true when nothing is saved or when neither name appears.
    /// </summary>
    public bool levelIsFurther(string a_level)
    {
        if(Save.level_name == string.Empty)
        {
            return true;
        }

        foreach(LevelInfo li in m_level_info)
        {
            if(li.current_level == Save.level_name)
            {
                return true;
            }
            else if(li.current_level == a_level)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts each track not already in old_bgm, keeps tracks carried over from the previous scene,
    /// and fades out whatever remains. For example, old [rain, theme] and new [theme, bells] start
    /// bells, keep theme and fade rain over 4 s. BackgroundBus then returns to full volume over 0.5
    /// s.
    /// </summary>
    public void startBGM()
    {
        if(m_background_music.Count > 0 && audioManager != null)
        {
            BGMManager bgmm = audioManager.GetComponent<BGMManager>();
            for(int i = 0; i < m_background_music.Count; ++i)
            {
                if(!bgmm.old_bgm.Contains(m_background_music[i]))
                {
                    playSound(m_background_music[i], null, 0.0f);
                }
                else
                {
                    // Removing the carried-over track here means the loop below fades out only
                    // tracks this scene does not use.
                    bgmm.old_bgm.Remove(m_background_music[i]);
                }
            }

            for(int i = 0; i < bgmm.old_bgm.Count; ++i)
            {
                fadeOutAllOfSound(bgmm.old_bgm[i], 4.0f, true);
            }
            bgmm.old_bgm.Clear();
        }
        fadeBusToVolume("BackgroundBus", 1.0f, 0.5f, null);
    }

    public PavilionCamera camera()
    {
        return m_pav_camera;
    }

    public void activateDrawerFeedback(string a_drawer_name)
    {
        if(m_drawer_feedback.ContainsKey(a_drawer_name))
        {
            m_drawer_feedback[a_drawer_name].activate();
        }
    }

    /// <summary>
    /// Fades the first tk2dSprite under the foreground camera to alpha 0.31 over 0.5 s, linearly.
    /// </summary>
    public void fadeInRainOverlay()
    {
        if(!rainOverlay || foreground_camera == null)
        {
            return;
        }
        tk2dSprite overlay = foreground_camera.GetComponentInChildren<tk2dSprite>();
        DOTween.To(() => overlay.color, x => overlay.color = x, new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.31f), 0.5f).SetEase(Ease.Linear);
    }

    public void fadeOutRainOverlay()
    {
        if(!rainOverlay || foreground_camera == null)
        {
            return;
        }
        tk2dSprite overlay = foreground_camera.GetComponentInChildren<tk2dSprite>();
        DOTween.To(() => overlay.color, x => overlay.color = x, new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.0f), 0.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Fades the overlay to alpha 0.6. With a_move_cursor, the camera moves the cursor from the
    /// border only after the fade completes.
    /// </summary>
    public void fadeInOSFoverlay(bool a_corners = true, bool a_move_cursor = true, float a_time = 0.5f)
    {
        if(a_corners)
        {
            fadeInCorners();
        }

        if(a_move_cursor)
        {
            DOTween.To(() => osf_overlay.color, x => osf_overlay.color = x, new Color(osf_overlay.color.r, osf_overlay.color.g, osf_overlay.color.b, 0.6f), a_time).SetEase(Ease.Linear).OnComplete(camera().moveCursorFromBorder);
        }
        else
        {
            DOTween.To(() => osf_overlay.color, x => osf_overlay.color = x, new Color(osf_overlay.color.r, osf_overlay.color.g, osf_overlay.color.b, 0.6f), a_time).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Fades the overlay to transparent, and the corners too unless a_corners is false.
    /// </summary>
    public void fadeOutOSFoverlay(bool a_corners = true, float a_time = 0.5f)
    {
        if(a_corners)
        {
            fadeOutCorners();
        }

        DOTween.To(() => osf_overlay.color, x => osf_overlay.color = x, new Color(osf_overlay.color.r, osf_overlay.color.g, osf_overlay.color.b, 0.0f), a_time).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Joins with a comma, so an empty base gives a leading comma; for example ("", "a1_church")
    /// gives ",a1_church".
    /// </summary>
    public string addLevelStateData(string a_base, string a_add)
    {
        string res = a_base + "," + a_add;
        return res;
    }

    public void saveGameState()
    {
        string save_string = string.Empty;
        save_string = addLevelStateData(save_string, Application.loadedLevelName);
        save_string = addLevelStateData(save_string, camera().positionForSaveData());
    }

    /// <summary>
    /// The first wolf is taken unconditionally, and later ones replace it only when strictly
    /// closer, so ties keep the earlier entry. An empty list returns null.
    /// </summary>
    public tk2dSpriteAnimator closestWolf(Tile a_tile)
    {
        tk2dSpriteAnimator res = null;
        float currentDistance = 0.0f;
        for(int i = 0; i < m_wolf.Count; ++i)
        {
            Vector2 tmp = new Vector2(m_wolf[i].transform.position.x, m_wolf[i].transform.position.y);
            Vector2 tile = new Vector2(a_tile.tile_data.position.x, a_tile.tile_data.position.y);
            float dist = Mathf.Abs(Vector2.Distance(tmp, tile));
            if(dist < currentDistance || res == null)
            {
                currentDistance = dist;
                res = m_wolf[i];
            }
        }
        return res;
    }

    /// <summary>
    /// Turns a_lamp on, then turns off every other lit lamp with the same non-empty id. It returns
    /// true if any lamp was switched off; an empty id affects no other lamp.
    /// </summary>
    public bool setActiveLamp(Lamp a_lamp)
    {
        a_lamp.turnOn();

        bool res = false;

        for (int i = 0; i < m_lamps.Count; ++i)
        {
            // Instance ids separate a_lamp from other lamps that share its id.
            if(a_lamp.id.Length > 0 && m_lamps[i].id == a_lamp.id  && m_lamps[i].gameObject.GetInstanceID() != a_lamp.gameObject.GetInstanceID() )
            {
                Lamp tmpLamp = m_lamps[i];
                if (tmpLamp.isOn)
                {
                    tmpLamp.turnOff();
                    res = true;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Goes through instance and the current level's goal tile, so the demo and "from_last_scene"
    /// rules of nextLevel(Tile) apply.
    /// </summary>
    public void changeToNextLevel()
    {
        instance.nextLevel(instance.getCurrentLevel().m_goal_tile);
    }

    public void doInvoke(string a_method, float a_time)
    {
        Invoke(a_method, a_time);
    }

    /// <summary>
    /// Chosen by substring of the scene name: "a3_" and "a4_" get their own path types, while "a2_"
    /// and every other scene get RepinPath.
    /// </summary>
    public RepinPathBase repinPath()
    {
        if (Application.loadedLevelName.Contains("a2_"))
        {
            return new RepinPath();
        }
        else if (Application.loadedLevelName.Contains("a3_"))
        {
            return new RepinPathAct3();
        }
        else if (Application.loadedLevelName.Contains("a4_"))
        {
            return new RepinPathAct4();
        }

        return new RepinPath();
    }

    /// <summary>
    /// Logs when no level exists but still returns null, so callers must handle null.
    /// </summary>
    public Level getCurrentLevel()
    {
        if(m_current_level == null)
        {
            Debug.Log("NO LEVEL");
        }
        return m_current_level;
    }

    /// <summary>
    /// Toggles the disabled state of every lamp on the layer that allows a layer change and marks
    /// it as changed. It returns whether any lamp matched, which activateFade uses.
    /// </summary>
    public bool disableLayerLamps(string a_layer, float a_time = 1.0f)
    {
        bool was_existing = false;
        for (int i = 0; i < m_lamps.Count; ++i)
        {
            if (m_lamps[i].hasLayer(a_layer) && m_lamps[i].canLayerChange())
            {
                m_lamps[i].disable(!m_lamps[i].disabled, a_time);
                m_lamps[i].has_changed_layer = true;
                was_existing = true;
            }
        }

        return was_existing;
    }

    public bool isOsfPlaying()
    {
        return m_osf_manager.isPlayingOsf();
    }

    public void OnApplicationQuit()
    {
    }

    private static void AddText(FileStream fs, string value)
    {
        byte[] info = new UTF8Encoding(true).GetBytes(value);
        fs.Write(info, 0, info.Length);
    }

    bool shouldFade = true;

    //osf
    public OnScreenFeedback getCurrentScript()
    {
        return m_osf_manager.current();
    }
    //osf end

    //highlights
    public void stopAllHighlight()
    {
        for(int i = 0; i < m_highlight_interfaces.Count; ++i)
        {
            m_highlight_interfaces[i].off(false);
        }
    }
    //highlights end

    //save system
    public void saveLevelState()
    {
        for(int i = 0; i < m_lamps.Count; ++i)
        {
            int on_off = 0;
            if(m_lamps[i].isOn)
            {
                on_off = 1;
            }
            Save.SetInt(m_lamps[i].name, on_off);
        }
    }

    /// <summary>
    /// Returns the first train whose current tile equals a_tile, or null.
    /// </summary>
    public Train hasTrainTile(Tile a_tile)
    {
        for(int i = 0; i < m_trains.Count; ++i)
        {
            if(m_trains[i].current_tile.isEqual(a_tile))
            {
                return m_trains[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Lamps with no stored key read 0 and are turned off.
    /// </summary>
    public void loadLevelState()
    {
        for (int i = 0; i < m_lamps.Count; ++i)
        {
            int on_off = Save.GetInt(m_lamps[i].name, 0);
            if (on_off == 1)
            {
                m_lamps[i].turnOn();
            }
            else
            {
                m_lamps[i].turnOff();
            }
        }
    }

    /// <summary>
    /// Fades a_name out over 1 s unless it is one of this scene's background tracks.
    /// </summary>
    public void checkBackgroundMusic(string a_name)
    {
        if(audioManager == null)
        {
            return;
        }

        foreach(string sound in m_background_music)
        {
            if(sound == a_name)
            {
                return;
            }
        }
        MasterAudio.FadeOutAllOfSound(a_name, 1);
    }
    //save system

    Color m_color_overlay_start_safe = new Color(0.0f, 0.0f, 1.0f, 0.1f);
    /// <summary>
    /// colorIn and colorOut use only the RGB of this color; they pick alpha at random.
    /// </summary>
    public Color m_color_overlay_start = new Color(0.0f, 0.0f, 1.0f, 0.1f);

    public void doColorOverlay(Color a_color)
    {
        m_color_overlay_start = a_color;
    }

    public void endColorOverlay()
    {
        m_color_overlay_start = m_color_overlay_start_safe;
    }

    /// <summary>
    /// True for any name not in m_no_item, so an empty name or "fall1" to "fall3" count as no item.
    /// </summary>
    public bool isItem(string a_item)
    {
        foreach(string s in m_no_item)
        {
            if(a_item == s)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Together with colorOut, forms an endless loop: each tween's OnComplete starts the other.
    /// Alpha alternates between a random 0.1 to 0.15 and 0.05 to 0.1, with each leg lasting a
    /// random 3 to 10 s.
    /// </summary>
    public void colorIn()
    {
        DOTween.To(() => m_color_overlay.color, x => m_color_overlay.color = x, new Color(m_color_overlay_start.r, m_color_overlay_start.g, m_color_overlay_start.b, UnityEngine.Random.Range(0.1f, 0.15f)), UnityEngine.Random.Range(3.0f, 10.0f)).SetEase(Ease.Linear).OnComplete(colorOut);
    }

    public void colorOut()
    {
        DOTween.To(() => m_color_overlay.color, x => m_color_overlay.color = x, new Color(m_color_overlay_start.r, m_color_overlay_start.g, m_color_overlay_start.b, UnityEngine.Random.Range(0.05f, 0.1f)), UnityEngine.Random.Range(3.0f, 10.0f)).SetEase(Ease.Linear).OnComplete(colorIn);
    }

    /// <summary>
    /// Mutes new sounds through fadingIn, clears highlights, and marks the loader busy so Update
    /// ignores the menu. It then fades to black in 0.5 s and calls nextLevelChange, so m_nextLevel
    /// must already be set.
    /// </summary>
    public void fadeIn()
    {
        fadingIn = true;
        stopAllHighlight();
        level_loader.isLoading = true;
        if(black_tween != null)
        {
            black_tween.Kill();
        }
        black_tween = DOTween.To(() => m_fade_sprite.color, x => m_fade_sprite.color = x, new Color(0.0f, 0.0f, 0.0f, 1.0f), 0.5f).SetEase(Ease.Linear).OnComplete(nextLevelChange);
    }

    /// <summary>
    /// Makes every tile named "healShrine" unvisited and a goal again, so the shrine can be used
    /// once more.
    /// </summary>
    public void reActivateHealShrine()
    {
        List<Tile> healTiles = getCurrentLevel().tilesFromName("healShrine", false);
        for (int i = 0; i < healTiles.Count; ++i)
        {
            healTiles[i].visited = false;
            healTiles[i].tile_data.goal = true;
        }
    }

	/// <summary>
	/// Without DarkCorners objects, raises the camera's Vignetting intensity to 3 in 0.5 s, or does
	/// nothing if there is no Vignetting. Otherwise it makes each corner sprite opaque over 1 s.
	/// </summary>
	public void fadeInCorners()
	{
        if(dark_corners == null)
        {
            Vignetting vig = instance.camera().GetComponent<Vignetting>();
            if (vig == null){ return; }
            DOTween.To(() => vig.intensity, x => vig.intensity = x, 3.0f, 0.5f).SetEase(Ease.Linear);
            return;
        }
		for (int i = 0; i < dark_corners.sprites.Count; ++i)
		{
			tk2dSprite sprt = dark_corners.sprites[i];

			DOTween.To(() => sprt.color, x => sprt.color = x, spriteColor(sprt, false), 1.0f).SetEase(Ease.Linear);
		}
	}

	/// <summary>
	/// The reverse of fadeInCorners: vignette intensity goes to 0, or corner sprites become
	/// transparent.
	/// </summary>
	public void fadeOutCorners()
	{
        if(dark_corners == null)
        {
            Vignetting vig = instance.camera().GetComponent<Vignetting>();
            if (vig == null) { return; }
            DOTween.To(() => vig.intensity, x => vig.intensity = x, 0.0f, 0.5f).SetEase(Ease.Linear);
            return;
        }

		for (int i = 0; i < dark_corners.sprites.Count; ++i)
		{
			tk2dSprite sprt = dark_corners.sprites[i];

			DOTween.To(() => sprt.color, x => sprt.color = x, spriteColor(sprt, true), 1.0f).SetEase(Ease.Linear);
		}
	}

    /// <summary>
    /// Fades the black overlay back to transparent in 0.5 s after a_delay, replacing any running
    /// screen fade.
    /// </summary>
    public void fadeOut(float a_delay = 0.0f)
    {
		if(black_tween != null)
		{
			black_tween.Kill();
		}
        black_tween = DOTween.To(() => m_fade_sprite.color, x => m_fade_sprite.color = x, new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.5f).SetEase(Ease.Linear).SetDelay(a_delay);
    }

    /// <summary>
    /// Wrappers like this one check audioManager first, so sound calls before MasterAudio exists do
    /// nothing.
    /// </summary>
    public void fadeBusToVolume(string a_sound, float a_volume, float a_fade_time, System.Action a_callback = null)
    {
        if(audioManager == null)
        {
            return;
        }

        MasterAudio.FadeBusToVolume(a_sound, a_volume, a_fade_time, a_callback);
    }

    public void stopAllOfSound(string a_sound)
    {
        if(audioManager == null)
        {
            return;
        }

        MasterAudio.StopAllOfSound(a_sound);
    }

    /// <summary>
    /// Fades the group to silence, and stops it by default.
    /// </summary>
    public void fadeOutAllOfSound(string a_sounds, float a_time = 1f, bool a_stop = true)
    {
        if(audioManager == null)
        {
            return;
        }
        FadeSoundGroupToVolume(a_sounds, 0.0f, a_time, a_stop);
    }

    /// <summary>
    /// Captures the group volume before the fade. When a_stop is set, the completion stops the
    /// group and restores that volume, so the next play is not silent; for example 0.8 fades to 0,
    /// stops, and is set back to 0.8. With a_change_level, the completion also releases the
    /// loader's wait for sound.
    /// </summary>
    public void FadeSoundGroupToVolume(string a_sounds, float a_volume, float a_time, bool a_stop = false, bool a_change_level = false)
    {
        if(audioManager == null)
        {
            return;
        }
        float vol = MasterAudio.GetGroupVolume(a_sounds);
        MasterAudio.FadeSoundGroupToVolume(a_sounds, a_volume, a_time, delegate() 
            {
                if(a_stop)
                {
                    MasterAudio.StopAllOfSound(a_sounds);
                    MasterAudio.SetGroupVolume(a_sounds, vol);
                    if(a_change_level)
                    {
                        level_loader.waitForSound = false;
                    }
                }
                return;
            } 
        );
    }

    public void stopBus(string a_bus)
    {
        if(audioManager == null)
        {
            return;
        }

        MasterAudio.StopBus(a_bus);
    }

    /// <summary>
    /// Plays by sound-group name through MasterAudio. It returns null without playing while
    /// fadingIn is set or no audio manager exists.
    /// </summary>
    public PlaySoundResult playSound(string a_name, Transform a_position = null, float a_delay = 0.0f)
    {
		if(fadingIn || audioManager == null)
		{
			return null;
		}
        return MasterAudio.PlaySound(a_name);
    }

    public OSFManager osfManager()
    {
        return m_osf_manager;
    }

    /// <summary>
    /// Adds the door to every interface whose door_name equals its door_id, and returns the last
    /// matching interface, or null.
    /// </summary>
    public DoorSwitchInterface connectDoorToDoorSwitch(DoorSwitch a_door)
    {
        DoorSwitchInterface res = null;
        for(int i = 0; i < m_door_switch_interface.Count; ++i)
        {
            if(m_door_switch_interface[i].door_name == a_door.door_id)
            {
                m_door_switch_interface[i].doors.Add(a_door);
                res = m_door_switch_interface[i];
            }
        }
        return res;
    }

    /// <summary>
    /// Same as connectDoorToDoorSwitch but for switches: adds to every match and returns the last
    /// one, or null.
    /// </summary>
    public DoorSwitchInterface connectSwitchToDoorSwitch(Switch a_switch)
    {
        DoorSwitchInterface res = null;
        for(int i = 0; i < m_door_switch_interface.Count; ++i)
        {
            if(m_door_switch_interface[i].door_name == a_switch.door_id)
            {
                m_door_switch_interface[i].switches.Add(a_switch);
                res = m_door_switch_interface[i];
            }
        }
        return res;
    }

    /// <summary>
    /// Stops the camera follow tween, then cancels the block Repin is carrying, if any.
    /// </summary>
    public void cancelBlock()
    {
        camera().m_follow_tween.Kill();
        camera().m_follow_tween = null;
        if(Repin.inst.hasBlock != null)
        {
            Repin.inst.hasBlock.cancelPicked(true);
        }
    }

    /// <summary>
    /// Returns the first block other than a_me whose highlight is on. Only highlight state decides,
    /// not positions.
    /// </summary>
    public Block overlapOtherBlock(GameObject a_me)
    {
        for(int i = 0; i < m_blocks.Count; ++i)
        {
            if(a_me.GetInstanceID() != m_blocks[i].gameObject.GetInstanceID() && m_blocks[i].highlightInterface.isHighlighted)
            {
                return m_blocks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Blocks are cancelled unless the name carries ":silent" or ":auto". With no delay, the result
    /// of playOSF is returned. With a delay, an empty GameObject's DOMove tween acts only as a
    /// timer, and true is returned at once.
    /// </summary>
    public bool playScript(string a_name, bool a_cancel_block = false, float a_delay = 0.0f)
    {
        if(a_cancel_block && !a_name.Contains(":silent") && !a_name.Contains(":auto"))
        {
            cancelBlock();
        }

        if(a_delay == 0.0f)
        {
            return m_osf_manager.playOSF(a_name, string.Empty);
        }

        tmp_name = a_name;
        GameObject go = new GameObject();
        go.transform.DOMove(new Vector3(1000.0f, 100.0f, 100.0f), a_delay).OnComplete(playOsfDelay);
        return true;
    }
		
	public void playOsfDelay()
	{
		m_osf_manager.playOSF(tmp_name, string.Empty);
		tmp_name = string.Empty;
	}

    public bool isPlayingScript()
    {
        return m_osf_manager.isPlayingOsf();
    }

    /// <summary>
    /// Every object with the tag must carry a Block, which is then extinguished.
    /// </summary>
    public void removeWithTag(string a_tag)
    {
        GameObject[] go = GameObject.FindGameObjectsWithTag(a_tag);
        for(int i = 0; i < go.Length; ++i)
        {
            Block block = go[i].GetComponent<Block>();
            block.extinct();
        }
    }

    /// <summary>
    /// Starts the timer on every timed switch with this exact name.
    /// </summary>
    public void activateTimedSwitch(string a_name, bool a_inner)
    {
        for(int i = 0; i < m_timed_switch.Count; ++i)
        {
            if(m_timed_switch[i].name == a_name)
            {
                m_timed_switch[i].startSwitchTimer(a_inner);
            }
        }
    }

    /// <summary>
    /// Opens or closes every fence with this exact name.
    /// </summary>
    public void openTimedSwitchFence(string a_name, bool a_open)
    {
        for (int i = 0; i < m_timed_switch_fence.Count; ++i)
        {
            if (m_timed_switch_fence[i].name == a_name)
            {
                if (a_open)
                {
                    m_timed_switch_fence[i].open();
                }
                else
                {
                    m_timed_switch_fence[i].close();
                }
            }
        }
    }

    /// <summary>
    /// Matches by substring of the trigger's unlockDoor, so an unlockDoor of "gate2" also starts a
    /// switch named "gate".
    /// </summary>
    public void startTimedSwitch(Tile a_trigger, bool a_start_directly, bool a_inner)
    {
        for (int i = 0; i < m_timed_switch.Count; ++i)
        {
            if (a_trigger.tile_data.unlockDoor.Contains(m_timed_switch[i].name))
            {
                m_timed_switch[i].startSwitch(a_start_directly, a_inner, a_trigger);
            }
        }
    }

    /// <summary>
    /// Among the level's switch tiles whose unlockDoor contains a_name, takes the one nearest Repin
    /// and parses its item as seconds. An unparsable item gives 0, and no match gives -1.
    /// </summary>
    public float timeFromTimedSwitch(string a_name)
    {
        Tile res = null;
        float dist = -1.0f;
        for (int i = 0; i < getCurrentLevel().m_switch_tiles.Count; ++i)
        {
            if (getCurrentLevel().m_switch_tiles[i].tile_data.unlockDoor.Contains(a_name))
            {
                float tmpDist = Mathf.Abs(Vector2.Distance(new Vector2(m_repin_animation.transform.position.x, m_repin_animation.transform.position.y), getCurrentLevel().m_switch_tiles[i].tile_data.position));
                if(tmpDist < dist || dist == -1.0f)
                {
                    dist = tmpDist;
                    res = getCurrentLevel().m_switch_tiles[i];
                }
            }
        }

        if(res != null)
        {
            float res2 = 0.0f;
            float.TryParse(res.tile_data.item, out res2);
            return res2;
        }
        return -1.0f;
    }

    /// <summary>
    /// Sets the target to "menu" and starts the 2 s black fade; nextLevelChange's "menu" rule is
    /// not on this path.
    /// </summary>
    public void restartDemo()
    {
        m_nextLevel = "menu";
        changeLevel();
    }

    /// <summary>
    /// Stops all playlists, then records "main_menu" through nextLevel, which does not load the
    /// scene itself.
    /// </summary>
    public void goMainMenu()
    {
        MasterAudio.StopAllPlaylists();
        nextLevel("main_menu");
    }

    /// <summary>
    /// Targets the current scene again with the door it was entered through.
    /// </summary>
    public void restartLevel()
    {
        m_nextLevel = Application.loadedLevelName;
        nextLevel(Application.loadedLevelName, Save.GetString("door", string.Empty));
    }

    /// <summary>
    /// The -1 distance marks "nothing found yet"; only switches whose name equals a_name are
    /// considered, and null means none.
    /// </summary>
    public TimedSwitch closestTimedSwitchFloor(Vector2 a_position, string a_name)
    {
        TimedSwitch res = null;
        float dist = -1.0f;
        for (int i = 0; i < m_timed_switch_floor.Count; ++i)
        {
            TimedSwitch timedSwitch = m_timed_switch_floor[i];

            if(timedSwitch.name != a_name)
            {
                continue;
            }

            float tmpDist = Mathf.Abs(Vector2.Distance(a_position, timedSwitch.position()));
            if(tmpDist < dist || dist == -1.0f)
            {
                dist = tmpDist;
                res = timedSwitch;
            }
        }
        return res;
    }

    /// <summary>
    /// lockCameraLock must be cleared first, otherwise the setter would drop the write to
    /// cameraLocked.
    /// </summary>
    public void unlockCamera()
    {
		lockCameraLock = false;
        cameraLocked = false;
    }

    /// <summary>
    /// Converts the world point to screen pixels and tests it against the camera's pixel rectangle,
    /// shrunk on every side by a_remove_from_size. For example, a 1920 × 1080 view with (100, 50)
    /// accepts x 100 to 1820 and y 50 to 1030.
    /// </summary>
    public bool withinCamera(Vector2 a_position, Vector2 a_remove_from_size = new Vector2())
    {
        Vector3 pos = m_pav_camera.raw_camera().WorldToScreenPoint(new Vector3(a_position.x, a_position.y, 0.0f));
        if (a_remove_from_size.x == 0.0f && a_remove_from_size.y == 0.0f)
        {
            return    m_pav_camera.raw_camera().pixelRect.Contains(new Vector2(pos.x, pos.y));
        }
        else
        {
            Rect cam = m_pav_camera.raw_camera().pixelRect;
            cam.xMax -= a_remove_from_size.x;
            cam.xMin += a_remove_from_size.x;
            cam.yMax -= a_remove_from_size.y;
            cam.yMin += a_remove_from_size.y;

            return cam.Contains(new Vector2(pos.x, pos.y));
        }
    }

    /// <summary>
    /// Unlocks the big bell when an object tagged bigBell exists.
    /// </summary>
    public void unlockRitual()
    {
        if(GameObject.FindGameObjectWithTag("bigBell") != null)
        {
            GameObject.FindGameObjectWithTag("bigBell").GetComponent<BigBell>().m_unlocked = true;
        }
    }

    /// <summary>
    /// Moves the cursor at once, unlocks the big bell, and clears the cursor's current interaction.
    /// </summary>
    public void moveCursor(Vector3 a_position, float a_time)
    {
        m_cursor.transform.position = a_position;
        unlockRitual();
        m_cursor.GetComponent<Cursor>().m_interact = new KeyValuePair<GameObject, float>(null, 0f);
    }

    /// <summary>
    /// An object is a candidate only while it is closer than its reach (Value × 0.01) and
    /// isInteractiveAvailable accepts it; the nearest candidate wins. With no candidate, the result
    /// is (null, -1).
    /// </summary>
    public KeyValuePair<GameObject, float> getClosestInteract(Vector3 a_position)
    {
        GameObject current = null;
        float currentDistance = 0.0f;
        float go_distance = -1.0f;

        // Entries whose object has been destroyed compare equal to null and are pruned before
        // distances are taken, from both lists so that their indices keep naming the same object.
        for (int i = m_interact_list.Count - 1; i >= 0; --i)
        {
            if (m_interact_list[i].Key == null)
            {
                m_interact_list.RemoveAt(i);
                m_interact_highlight_list.RemoveAt(i);
            }
        }

        for (int i = 0; i < m_interact_list.Count; ++i)
        {
            float size = m_interact_list[i].Value * 0.01f;
            GameObject andure = m_interact_list[i].Key;
            Vector2 tmp = new Vector2(andure.transform.position.x, andure.transform.position.y);

            Vector2 vTmpA = new Vector2(a_position.x, a_position.y);

            float dist = Mathf.Abs(Vector2.Distance(tmp, vTmpA));
            if (dist < currentDistance || current == null)
            {
                if (dist < size && isInteractiveAvailable(andure))
                {
                    currentDistance = dist;
                    current = andure;
                    go_distance = size;
                }
            }
        }

        return new KeyValuePair<GameObject, float>(current, go_distance);
    }

    /// <summary>
    /// Checked by name substring, in order. "BigBell" comes before "Bell" because it contains that
    /// word, so a big bell is always available. Objects matching no rule are available.
    /// </summary>
    public bool isInteractiveAvailable(GameObject a_object)
    {
        if(a_object.name.Contains("BlockInteract"))
        {
            return !a_object.transform.parent.GetComponent<Block>().isInactive;
        }
        else if (a_object.name.Contains("BigBell"))
        {
            return true;
        }
        else if (a_object.name.Contains("Bell"))
        {
            return a_object.transform.parent.GetComponent<Bell>().canUse();
        }
        else if (a_object.name.Contains("Lamp"))
        {
            return !a_object.gameObject.GetComponentInChildren<Lamp>().disabled;
        }

        return true;
    }

    /// <summary>
    /// Uses the same selection as getClosestInteract but returns the HighlightInterface of the
    /// paired highlight object at the winning index, or null.
    /// </summary>
    public HighlightInterface getClosestInteractHighlight(Vector3 a_position)
    {
        int index = -1;
        GameObject current = null;
        float currentDistance = 0.0f;
        float go_distance = -1.0f;
        for (int i = 0; i < m_interact_list.Count; ++i)
        {

            float size = m_interact_list[i].Value * 0.01f;
            GameObject andure = m_interact_list[i].Key;
            Vector2 tmp = new Vector2(andure.transform.position.x, andure.transform.position.y);

            Vector2 vTmpA = new Vector2(a_position.x, a_position.y);

            float dist = Mathf.Abs(Vector2.Distance(tmp, vTmpA));
            if (dist < currentDistance || current == null)
            {
                if (dist < size && isInteractiveAvailable(andure))
                {
                    index = i;
                    currentDistance = dist;
                    current = andure;
                    go_distance = size;
                }
            }
        }

        if (current != null)
        {
            return m_interact_highlight_list[index].Key.GetComponent<HighlightInterface>();
        }

        return null;
    }

	/// <summary>
	/// Exact name match against the registered Fade objects.
	/// </summary>
	public bool hasFade(string a_layer)
	{
		for(int i = 0; i < m_fade_sprites.Count; ++i)
		{
			if(m_fade_sprites[i].name == a_layer)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Toggles everything tied to a name or layer: auto bells, fades, bells, static lights, blocks,
    /// fade items and lamps. Each is flipped rather than set, so calling twice restores the state.
    /// It returns true if anything matched.
    /// </summary>
    public bool activateFade(string a_name, float a_delay = 0.0f)
    {
        bool found_float = false;

		if(a_name == string.Empty)
		{
			return false;
		}
        // Special case for this scene only: "secret" flips every block between faded and not.
        if(a_name == "secret" && Application.loadedLevelName == "a1_under_church")
        {
            m_faded_blocks = !m_faded_blocks;
            fadeOutAllBlocks(m_faded_blocks, 1.0f, true);
            found_float = true;
        }
        for (int i = 0; i < BellAutomatic.allAutoBells.Count; ++i)
        {
            if (BellAutomatic.allAutoBells[i].id == a_name)
            {
                BellAutomatic.allAutoBells[i].toggleActive();
                found_float = true;
            }
        }

        for (int i = 0; i < m_fade_sprites.Count; ++i)
        {
            if (m_fade_sprites[i].name == a_name)
            {
				m_fade_sprites[i].activate(a_delay);
                found_float = true;
            }
        }

        for (int i = 0; i < m_bells.Count; ++i)
        {
            if (m_bells[i].hasLayer(a_name) && m_bells[i].canLayerChange())
            {
                m_bells[i].setCanUse(!m_bells[i].canUse(), true, true);
                m_bells[i].has_changed_layer = true;
                found_float = true;
            }
        }
        foreach(StaticLight o in m_static_lights)
        {
            if(o.hasLayer(a_name))
            {
                o.gameObject.SetActive(!o.gameObject.activeSelf);
                found_float = true;
            }
        }
        for (int i = 0; i < m_blocks.Count; ++i)
        {
            if (m_blocks[i].hasLayer(a_name))
            {
                m_blocks[i].setInactive(!m_blocks[i].isInactive, true, 0.5f);
                found_float = true;
            }
        }

        // Only unvisited tiles with exactly this name toggle. Alpha above 0.5 counts as shown, so
        // the item fades out and loses its highlight; otherwise it fades in with a yellow
        // highlight.
        for (int i = 0; i < m_fade_items.Count; ++i)
        {
            Tile tile = m_fade_items[i];

            if(tile.tile_data.name == a_name && tile.visited == false)
            {
                found_float = true;
                GameObject go = tile.item();
                tk2dSprite sprt = go.GetComponent<tk2dSprite>();
                if(sprt.color.a > 0.5f)
                {
                    go.GetComponent<HighlightableObject>().Off();

                    DOTween.To(() => sprt.color, x => sprt.color = x, spriteColor(sprt, true), 1.0f).SetEase(Ease.Linear);
                }
                else
                {
                    go.GetComponent<HighlightableObject>().On(Color.yellow);

                    DOTween.To(() => sprt.color, x => sprt.color = x, spriteColor(sprt, false), 1.0f).SetEase(Ease.Linear);
                }
            }
        }

        if(disableLayerLamps(a_name))
        {
            found_float = true;
        }

        return found_float;
    }

    /// <summary>
    /// Compares against the pair's Value as given, with no 0.01 scaling, so it fits the
    /// already-scaled reach that getClosestInteract returns.
    /// </summary>
    public bool isInteractableWithinReach(KeyValuePair<GameObject, float> a_interactable, Vector3 a_position)
    {
        float distance = a_interactable.Value;
        GameObject go = a_interactable.Key;
        Vector2 tmp = new Vector2(go.transform.position.x, go.transform.position.y);

        Vector2 vTmpA = new Vector2(a_position.x, a_position.y);

        float dist = Mathf.Abs(Vector2.Distance(tmp, vTmpA));
        if (dist < distance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a path to every "target" tile and keeps the shortest non-empty one by node count as
    /// the current path. It returns false if none is reachable.
    /// </summary>
    public bool returnToTarget()
    {
        List<Tile> targets = new List<Tile>();
        m_current_level.targetsOfType(targets, m_current_level.m_target_tiles, "target");
        List<List<SearchNode>> list_of_paths = new List<List<SearchNode>>();
        foreach(Tile t in targets)
        {
            list_of_paths.Add(m_current_level.getPathTo(t, true));
        }

        int shortestDist = 99999999;
        List<SearchNode> shortestPath = null;

        foreach(List<SearchNode> l in list_of_paths)
        {
            if (l.Count != 0 && l.Count < shortestDist)
            {
                shortestDist = l.Count;
                shortestPath = l;
            }
        }

        if (shortestPath != null)
        {
            m_current_level.m_current_path = shortestPath;
            return true;
        }
        return false;
    }

    public void activateBellPointFromName(string a_name, List<SplineWalker> a_walkers)
    {
        for (int i = 0; i < m_bell_points.Count; ++i)
        {
            if (m_bell_points[i].name == a_name)
            {
                m_bell_points[i].activate();
            }
        }
    }

    /// <summary>
    /// Considers unvisited exploration tiles with a direct path and walks to the nearest. With
    /// a_max_length above 0, a longer path returns false without walking.
    /// </summary>
    public bool walkToExplorable(int a_max_length = 0)
    {
        List<Tile> targets = new List<Tile>();
        for (int i = 0; i < m_current_level.m_exploration_tiles.Count; ++i)
        {
            if(m_current_level.getPathTo(m_current_level.m_exploration_tiles[i],true).Count > 0 && !m_current_level.m_exploration_tiles[i].visited)
            {
				Debug.Log("Adding explorable " + m_current_level.m_exploration_tiles[i].tile_data.tile_index);
                targets.Add(m_current_level.m_exploration_tiles[i]);
            }
        }

        Tile ans = closestTile(targets);
        if (ans != null && a_max_length > 0)
        {
            if (m_current_level.getPathTo(ans,true).Count > a_max_length)
            {
                return false;
            }
        }

        if (ans != null)
        {

            walkTo(ans, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only finds the nearest tile with this name through closestTile; no walk is started here.
    /// </summary>
    public Tile walkToClosestTileByName(string a_name)
    {
        List<Tile> found_tile = getCurrentLevel().tilesFromName(a_name, false);
        Tile target = closestTile(found_tile);
        return target;
    }

    /// <summary>
    /// Finds the closest goal from Repin's tile. A goal that unlocks something is returned as is;
    /// otherwise the nearest target from that goal is returned, unless none exists or
    /// a_target_over_link is false.
    /// </summary>
    public Tile walkToClosestLinkedTarget(bool a_check_goal = true, bool a_direct_path = true, bool a_target_over_link = true)
    {
        List<Tile> end = new List<Tile>();
        if(!a_check_goal)
        {
            end.Add(instance.getCurrentLevel().m_goal_tile);
        }

		Debug.Log("Start walking to closest linked target");
        Tile res = getCurrentLevel().getClosestGoal(instance.getCurrentLevel().getRepinTile(), false, end, a_direct_path);
        if (res == null)
        {
			Debug.Log("Could not find any linked target");
            return null;
        }

        if(res.tile_data.unlockDoor.Length > 0)
        {
            return res;
        }

		Tile goTo = getClosestTarget(0, true, res);
        if(goTo == null || !a_target_over_link)
        {
            return res;
        }

        return goTo;
    }

    /// <summary>
    /// Blocks within their radius dim to 0.25 alpha, and blocks beyond it return to 1 over 1 s. For
    /// example, with radius 2, a block 1.5 away dims, one 3 away restores, and one exactly 2 away
    /// is left unchanged.
    /// </summary>
    public void fadeOutCloseBlock(Vector2 a_position)
    {
        for (int i = 0; i < m_block_list.Count; ++i)
        {
            Block block = m_block_list[i].Key;
            float x = m_block_list[i].Key.transform.position.x - a_position.x;
            float y = m_block_list[i].Key.transform.position.y - a_position.y;
            float distance = Mathf.Sqrt(x * x + y * y);
            if (distance < m_block_list[i].Value)
            {
                if (m_block_list[i].Key.sprite.color.a > 0.25f)
                {
                    Color col = m_block_list[i].Key.sprite.color;

                    DOTween.To(() => block.sprite.color, v => block.sprite.color = v, new Color(col.r, col.g, col.b, 0.25f), 1.0f).SetEase(Ease.Linear);
                }
            }
            else if (distance > m_block_list[i].Value)
            {
                if (m_block_list[i].Key.sprite.color.a < 1.0f)
                {
                    Color col = m_block_list[i].Key.sprite.color;
                    DOTween.To(() => block.sprite.color, v => block.sprite.color = v, new Color(col.r, col.g, col.b, 1.0f), 1.0f).SetEase(Ease.Linear);
                }
            }
        }
    }

    Tile getClosestLink(List<Tile> a_used_tiles)
    {
        Tile target = getCurrentLevel().getClosestGoal(a_used_tiles[a_used_tiles.Count - 1], false, a_used_tiles, true);
        if (target != null)
        {
			Debug.Log("Found next linked target " + target.tile_data.tile_index);
            a_used_tiles.Add(target);
            return getClosestLink(a_used_tiles);
        }
        else
        {
            Tile targ = getClosestTarget(0, true,a_used_tiles[a_used_tiles.Count - 1]);
			Debug.Log("No more linked targets, ending with target " + targ.tile_data.tile_index);
            return targ;
        }
    }

    /// <summary>
    /// First walks, direct paths only, to the nearest flagged target other than Repin's tile. If
    /// there is none and a_direct_path is set, it returns false; otherwise it falls back to
    /// getClosestTarget, allowing indirect paths.
    /// </summary>
    public bool walkToClosestTarget(int a_max_length = 0, bool a_direct_path = false)
    {
        List<Tile> targets = new List<Tile>();
        for (int i = 0; i < m_current_level.m_target_tiles.Count; ++i)
        {
            if (m_current_level.m_target_tiles[i].index != m_current_level.getRepinTile().index)
            {
                Tile tmp = m_current_level.m_target_tiles[i];
                if (tmp.tile_data.target && m_current_level.getPathTo(tmp,true).Count > 0)
                {
                    targets.Add(tmp);
                }
            }
        }

                
        Tile ans = closestTile(targets);

        if(ans != null)
        {
            walkTo(ans, true);
            return true;
        }

        if(a_direct_path)
        {
            return false;
        }

        ans = getClosestTarget(a_max_length, false);
        if(ans != null)
        {
            walkTo(ans, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A priority target, when the level has one, wins regardless of distance.
    /// </summary>
    public Tile getClosestTarget(int a_max_length = 0, bool a_direct_path = true, Tile a_start_tile = null)
    {
        if(m_current_level.hasPrioTarget())
        {
            return m_current_level.prioTarget();
        }
        return closestTile(m_current_level.m_target_tiles, a_direct_path, a_start_tile);
    }

    /// <summary>
    /// Lengths of zero or less are treated as unreachable, and ties keep the earlier tile. For
    /// example, lengths [0, 7, 4, 4] select the third tile. With no reachable tile, the result is
    /// null.
    /// </summary>
    public Tile closestTile(List<Tile> a_tiles, bool a_direct_path = true, Tile a_start_tile = null)
    {
        Tile res = null;
        int dist = 100000000;

        foreach (Tile t in a_tiles)
        {
            int tmpDist = m_current_level.lengthToTile(t, a_direct_path, a_start_tile);
            if(tmpDist > 0)
            {
                if (tmpDist < dist)
                {
                    res = t;
                    dist = tmpDist;
                }
            }
        }
        
        return res;
    }

    /// <summary>
    /// Refuses a null target or the start tile. It tries a direct path first and falls back to a
    /// non-direct one unless a_direct_path_only is set.
    /// </summary>
    public bool walkTo(Tile a_to_tile, bool a_direct_path_only = false, Block a_running_from_block = null)
    {
        if (a_to_tile == null)
        {
			Debug.Log ("NO TILE");
            return false;
        }
        if (a_to_tile.index == m_current_level.getStartTile().index)
        {
            return false;
        }

        List<SearchNode> list = m_current_level.getPathTo(a_to_tile, true, null, a_running_from_block);

        if (list.Count == 0 && !a_direct_path_only)
        {
            Debug.Log("No direct path found");
            list = m_current_level.getPathTo(a_to_tile, false, null, a_running_from_block);
            if (list.Count == 0)
            {
                return false;
            }
        }
        if(list.Count == 0 && a_direct_path_only)
        {
            return false;
        }

        // A knocked door on the path after its first node makes the walk fail; index 0 is skipped
        // because it is where the walk begins.
        if(Repin.inst.knockedDoor != null)
        {
            for (int i = 1; i < list.Count; ++i)
            {
                if (Repin.inst.knockedDoor.index == list[i].owner.index)
                {
                    return false;
                }
            }
        }

        // Resetting the index to -1 makes the level start the new path from its beginning.
        m_current_level.m_current_path = list;
        m_current_level.m_path_index = -1;
        return true;
    }

    public bool startWalking()
    {
        Debug.Log("Start walking");
        return false;
    }

    /// <summary>
    /// Creates an interface for each tile named a_name that lacks one. While handling each such
    /// tile, it adds the trigger to every interface whose door_name is a_name. It returns all
    /// interfaces with that door_name.
    /// </summary>
    public List<DoorSwitchInterface> addDoorSwitchInterface(Tile a_trigger, string a_name)
    {
        List<DoorSwitchInterface> res = new List<DoorSwitchInterface>();

        List<Tile> found_tiles = instance.m_current_level.tilesFromName(a_name, false);
        for (int i = 0; i < found_tiles.Count; ++i)
        {
            if (found_tiles[i].m_door_switch_interface == null)
            {
                instance.m_door_switch_interface.Add(new DoorSwitchInterface(found_tiles[i].tile_data.name, false));
                found_tiles[i].m_door_switch_interface = instance.m_door_switch_interface[instance.m_door_switch_interface.Count - 1];
            }
            for (int j = 0; j < instance.m_door_switch_interface.Count; ++j)
            {
                if (instance.m_door_switch_interface[j].door_name == a_name)
                {
                    instance.m_door_switch_interface[j].triggers.Add(a_trigger);
                }
            }

        }

        for (int i = 0; i < instance.m_door_switch_interface.Count; ++i)
        {
            if (instance.m_door_switch_interface[i].door_name == a_name)
            {
                res.Add(instance.m_door_switch_interface[i]);
            }
        }
        return res;
    }

    /// <summary>
    /// unlockDoor may list several names separated by colons, such as "gateA:gateB"; the first name
    /// that has any tile gives the result.
    /// </summary>
    public Tile getGateTile(Tile a_trigger)
    {
        string[] splt = a_trigger.tile_data.unlockDoor.Split(':');
        for (int i = 0; i < splt.Length; ++i)
        {
            List<Tile> found_tiles = instance.getCurrentLevel().tilesFromName(splt[i], false);
            if (found_tiles.Count > 0)
            {
                return found_tiles[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes every interface named in the trigger's colon-separated unlockDoor.
    /// </summary>
    public void updateDoorSwitch(Tile a_trigger)
    {
        for (int i = 0; i < m_door_switch_interface.Count; ++i)
        {
            string[] names = a_trigger.tile_data.unlockDoor.Split(':');
            foreach (string s in names)
            {
                if (m_door_switch_interface[i].door_name == s)
                {
                    m_door_switch_interface[i].updateStatus();
                }
            }

        }
    }

    /// <summary>
    /// Marks the trigger visited and fires drawer feedback for each named door. "bellDoor" in
    /// unlockDoor opens the first bell door whose object name equals the trigger tile's name;
    /// otherwise every matching interface is activated.
    /// </summary>
    public void openDoorSwitch(Tile a_trigger, bool a_start_directly = true)
    {
        a_trigger.start_directly = a_start_directly;
        a_trigger.visited = true;

        string[] names = a_trigger.tile_data.unlockDoor.Split(':');
        foreach (string s in names)
        {
            instance.activateDrawerFeedback(s);
        }

        if (a_trigger.tile_data.unlockDoor.Contains("bellDoor"))
        {
            for (int i = 0; i < m_belldoors.Count; ++i)
            {
                if (m_belldoors[i].gameObject.name == a_trigger.tile_data.name)
                {
                    m_belldoors[i].openDoor();
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < m_door_switch_interface.Count; ++i)
            {
                for (int j = 0; j < names.Length; ++j)
                {
                    if (m_door_switch_interface[i].door_name == names[j])
                    {
                        Debug.Log("Open gate " + m_door_switch_interface[i].door_name);
                        m_door_switch_interface[i].activate(a_trigger, string.Empty);
                        // A flood gate sets the trigger back to unvisited, so it can be used
                        // again.
                        if (m_door_switch_interface[i].floodGate)
                        {
                            a_trigger.visited = false;
                        }
                    }
                }
            }
        }
    }

    public bool checkAssociation(Tile a_target)
    {
        return false;
    }

    public void resetLevel()
    {
    }

    /// <summary>
    /// Fades to black over 2 s, then goNextLevel loads m_nextLevel directly with
    /// Application.LoadLevel, not through level_loader as fadeIn does. When going to "main_menu",
    /// background tracks fade out over 4 s.
    /// </summary>
    public void changeLevel()
    {
        Debug.Log("Next level " + m_nextLevel);
        if(m_nextLevel == "main_menu" && audioManager != null)
        {
            foreach(string st in m_background_music)
            {
                fadeOutAllOfSound(st, 4.0f);
            }
        }
        cameraLocked = true;

        fadingIn = true;
        stopAllHighlight();

        if (m_cursor.upgradeTween != null)
        {
            m_cursor.upgradeTween.Kill();
        }
         if (black_tween != null)
            {
                black_tween.Kill();
            }
            black_tween = DOTween.To(() => m_fade_sprite.color, x => m_fade_sprite.color = x, new Color(0.0f, 0.0f, 0.0f, 1.0f), 2.0f).SetEase(Ease.Linear).OnComplete(goNextLevel);
        
    }

    /// <summary>
    /// Records the current scene as lastScene before loading, which "from_last_scene" links read.
    /// </summary>
    public void goNextLevel()
    {
        Save.SetString("lastScene", Application.loadedLevelName);
        Application.LoadLevel(m_nextLevel);
    }

    public void closeEyes()
    {
    }

    public void openEyes()
    {
    }

    /// <summary>
    /// With a_drop, the shadow is detached so it stays in place while fading. On completion it is
    /// reattached at its old offset from Repin, and its local scale is restored. An object tagged
    /// "shadow" is required.
    /// </summary>
    public void fadeOutRepinShadow(float a_speed = 0.5f, bool a_drop = false)
    {
        tk2dSprite shadow_sprite = GameObject.FindGameObjectWithTag("shadow").GetComponent<tk2dSprite>();
        if (a_drop)
        {
            Vector3 scale = shadow_sprite.transform.localScale;
            shadow_sprite.transform.parent = null;
            Vector3 shadow_repin_pos = shadow_sprite.transform.position - Repin.inst.repin_walk.transform.position;
            shadow_sprite.transform.localScale = scale;
            DOTween.To(() => shadow_sprite.color, x => shadow_sprite.color = x, new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.0f), a_speed).SetEase(Ease.Linear).OnComplete(() => 
                    {
                        shadow_sprite.transform.position = Repin.inst.repin_walk.transform.position + shadow_repin_pos;
                        shadow_sprite.transform.parent = Repin.inst.repin_walk.transform;
                        shadow_sprite.transform.localScale = scale;
                    });
        }
        else
        {
            DOTween.To(() => shadow_sprite.color, x => shadow_sprite.color = x, new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.0f), a_speed).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Each pair is checked once (j &gt; i); two living dark Repins on the same tile both die.
    /// </summary>
    public void checkDarkRepinCollide()
    {
        for (int i = 0; i < m_dark_repin.Count; ++i)
        {
            for (int j = i + 1; j < m_dark_repin.Count; ++j)
            {
                Tile t1 = m_dark_repin[i].m_current_tile;
                Tile t2 = m_dark_repin[j].m_current_tile;

                if (m_dark_repin[i].isAlive && m_dark_repin[j].isAlive && t1.index == t2.index)
                {
                    m_dark_repin[i].kill();
                    m_dark_repin[j].kill();
                }
            }
        }
    }

    /// <summary>
    /// Every dark Repin moves first, and collisions are checked only afterwards, so two that swap
    /// into the same tile are caught.
    /// </summary>
    public void moveDarkRepin(int a_x, int a_y, float a_speed, string a_animation, float a_scale)
    {
        for (int i = 0; i < m_dark_repin.Count; ++i)
        {
            m_dark_repin[i].moveTile(a_x, a_y, a_speed, a_animation, a_scale);
        }
        checkDarkRepinCollide();
    }

    /// <summary>
    /// Skips the dark Repin whose start tile is a_start_tile and returns the first other one within
    /// a_distance, which is not necessarily the nearest.
    /// </summary>
    public DarkRepin withinDarkRepin(Vector3 a_position, float a_distance, Tile a_start_tile)
    {
        for (int i = 0; i < m_dark_repin.Count; ++i)
        {
            if (a_start_tile.index != m_dark_repin[i].m_start_tile.index)
            {
                float diffX = a_position.x - m_dark_repin[i].vec2Position().x;
                float diffY = a_position.y - m_dark_repin[i].vec2Position().y;
                float diff = Mathf.Sqrt(diffX * diffX + diffY * diffY);
                if (diff < a_distance)
                {
                    return m_dark_repin[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Fades the shadow back to half alpha.
    /// </summary>
    public void fadeInRepinShadow(float a_speed = 0.5f)
    {
        tk2dSprite shadow_sprite = GameObject.FindGameObjectWithTag("shadow").GetComponent<tk2dSprite>();
        DOTween.To(() => shadow_sprite.color, x => shadow_sprite.color = x, new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.5f), a_speed).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Removes only the first occurrence of the name.
    /// </summary>
    public void removeMusic(string a_name)
    {
        for(int i = 0; i < m_background_music.Count; ++i)
        {
            if(m_background_music[i] == a_name)
            {
                m_background_music.RemoveAt(i);
                return;
            }
        }
    }

    public void updateBlockTransparancy()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            gos[i].GetComponent<Block>().updateBlockShadow();
        }
    }

    /// <summary>
    /// Records the target and, for a non-empty door, saves the previous door as lastSceneDoor; it
    /// does not load anything itself. "main_menu" clears carried tracks and fades them over 4 s,
    /// and any other scene fades through fadeOutBGM. It always returns true.
    /// </summary>
    public bool nextLevel(string a_level, string a_door = "", bool a_blink = true)
    {
        m_blink.close(true, !a_blink);

		cameraLocked = true;

        m_nextLevel = a_level;
        
        if(a_level == "main_menu")
        {
            audioManager.GetComponent<BGMManager>().old_bgm.Clear();
            foreach(string st in m_background_music)
            {
                fadeOutAllOfSound(st, 4.0f, true);
            }
        }
        else if(a_level != Application.loadedLevelName && audioManager != null)
        {
            fadeOutBGM();
        }

        if (a_door.Length > 0)
        {
            Save.SetString("lastSceneDoor", Save.GetString("door", string.Empty));
            Save.SetString("door", a_door);
        }
        
        if (m_cursor.upgradeTween != null)
        {
			m_cursor.upgradeTween.Kill();
        }

        return true;
    }

    /// <summary>
    /// In the demo, the next scene comes from the level chain, using "start" as the door in
    /// a1_ritual, and is written into the goal's link. "from_last_scene" becomes the saved
    /// lastScene. The goal's unlockDoor becomes the next saved door.
    /// </summary>
    public bool nextLevel(Tile a_goal_tile)
    {
        m_blink.close(true, false);
		cameraLocked = true;
        if(MenuManager.isDemo)
        {
            LevelInfo info = instance.getLevelInfoFrom(Application.loadedLevelName, (Application.loadedLevelName == "a1_ritual") ? "start" : Save.GetString("door", string.Empty));
            if(info != null)
            {
                m_nextLevel = a_goal_tile.tile_data.link = info.current_level;
            }
        }
        else if (a_goal_tile.tile_data.link == "from_last_scene")
        {
            m_nextLevel = Save.GetString("lastScene", string.Empty);
            a_goal_tile.tile_data.link = Save.GetString("lastScene", string.Empty);
        }

        Debug.Log(a_goal_tile.tile_data.link);
        m_nextLevel = a_goal_tile.tile_data.link;

        if (m_nextLevel != Application.loadedLevelName && audioManager != null)
        {
            fadeOutBGM();
        }

        Save.SetString("lastSceneDoor", Save.GetString("door", string.Empty));
        Save.SetString("door", a_goal_tile.tile_data.unlockDoor);
        if (m_cursor.upgradeTween != null)
        {
            m_cursor.upgradeTween.Kill();
        }

        return true;
    }

    public void fadeOutBGM()
    {
        // The loader waits for sound until a fade started with a_change_level reaches its
        // callback; tracks that carry over are not faded, so then it does not wait.
        level_loader.waitForSound = m_fade_out_bgm;
        
        // For example, with tracks [rain, theme], only theme's fade carries a_change_level, so the
        // loader is released when that last fade completes.
        if(!m_fade_out_bgm)
        {
            BGMManager bgmm = audioManager.GetComponent<BGMManager>();
            foreach(string str in m_background_music)
            {
                bgmm.old_bgm.Add(str);
            }
        }
        else
        {
            audioManager.GetComponent<BGMManager>().old_bgm.Clear();
            foreach (string str in m_background_music)
            {
                FadeSoundGroupToVolume(str, 0.0f, 4.0f, true, str == m_background_music[m_background_music.Count - 1] ? true : false);
            }
        }
    }

    /// <summary>
    /// Appends to both parallel lists together, and the highlight entry reuses the same reach.
    /// </summary>
    public void addInteractList(KeyValuePair<GameObject, float> a_interactive, GameObject a_highlight)
    {
        m_interact_list.Add(a_interactive);
        m_interact_highlight_list.Add(new KeyValuePair<GameObject, float>(a_highlight, a_interactive.Value));
    }

    /// <summary>
    /// For "menu", the audio manager is destroyed immediately; a later Start then finds none and
    /// creates MasterAudio again.
    /// </summary>
    public void nextLevelChange()
    {
        if (m_nextLevel == "menu")
        {
            DestroyImmediate(GameObject.FindGameObjectWithTag("AudioManager"));
        }
        Save.SetString("lastScene", Application.loadedLevelName);
        level_loader.changeLevel(m_nextLevel);
    }

    /// <summary>
    /// Nearest object tagged Block in the plane, or null when there are none; ties keep the earlier
    /// object.
    /// </summary>
    public Block closestBlock(Vector3 a_position)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        if(gos.Length == 0)
        {
            return null;
        }
        GameObject current = null;
        float currentDistance = 0.0f;
        Vector2 vTmpA = new Vector2(a_position.x, a_position.y);
        for (int i = 0; i < gos.Length; ++i)
        {
            Vector2 tmp = new Vector2(gos[i].transform.position.x, gos[i].transform.position.y);
            float dist = Mathf.Abs(Vector2.Distance(tmp, vTmpA));
            if (dist < currentDistance || current == null)
            {
                currentDistance = dist;
                current = gos[i];
            }
        }

        return current.GetComponent<Block>();
    }

    /// <summary>
    /// Returns the first Block whose current tile has this tile's index, or null.
    /// </summary>
    public Block blockFromTile(Tile a_tile)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            if (gos[i].GetComponent<Block>().m_current_tile.index == a_tile.index)
            {
                return gos[i].GetComponent<Block>();
            }
        }
        return null;
    }

    /// <summary>
    /// Measures from Repin's animated sprite rather than from a given point; with no blocks the
    /// result is null.
    /// </summary>
    public Block closestBlock()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        GameObject current = null;
        float currentDistance = 0.0f;
        for (int i = 0; i < gos.Length; ++i)
        {
            Vector2 tmp = new Vector2(gos[i].transform.position.x, gos[i].transform.position.y);
            Transform repin_transform = m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.transform;
            Vector2 repin_pos = new Vector2(repin_transform.position.x, repin_transform.position.y);
            float dist = Mathf.Abs(Vector2.Distance(tmp, repin_pos));
            if (dist < currentDistance || current == null)
            {
                currentDistance = dist;
                current = gos[i];
            }
        }

        if (current == null)
        {
            return null;
        }
        return current.GetComponent<Block>();
    }

    public bool canWalk()
    {
        return true;
    }

	/// <summary>
	/// Takes XML text, not a file name. Under the document's second top-level node, the first child
	/// lists tiles with id, type and script attributes and inner text, and the second lists targets
	/// with id and tile. A missing attribute throws.
	/// </summary>
	private void LoadTileIndex(string a_data_file_name)
	{
		XmlDocument xReader = new XmlDocument();

		xReader.LoadXml(a_data_file_name);

		//Read TileIndex
		XmlNodeList objects = xReader.ChildNodes[1].ChildNodes[0].ChildNodes;
		for (int j = 0; j < objects.Count; ++j)
		{
			m_tile_index.Add(objects[j].Attributes["id"].Value, new IndexData(objects[j].InnerText, objects[j].Attributes["type"].Value, objects[j].Attributes["id"].Value, objects[j].Attributes["script"].Value));
		}
		objects = xReader.ChildNodes[1].ChildNodes[1].ChildNodes;

		for (int j = 0; j < objects.Count; ++j)
		{
			m_target_index.Add(new TargetIndexData(objects[j].Attributes["id"].Value, objects[j].Attributes["tile"].Value));
		}
	}

    /// <summary>
    /// Returns the id of the first target entry whose tile equals a_tile, or an empty string.
    /// </summary>
    public string targetTypeFromId(string a_tile)
    {
        foreach (TargetIndexData s in m_target_index)
        {
            for (int i = 0; i < m_target_index.Count; ++i)
            {
                if (a_tile == m_target_index[i].tile)
                {
                    return m_target_index[i].id;
                }
            }
        }

        return string.Empty;
    }

    private string LoadXML(string a_level_name)
    {
        string myString = string.Empty;
        StreamReader theReader = File.OpenText(Application.dataPath + "/Pavilion/Levels/" + a_level_name);
        myString = theReader.ReadToEnd();
        theReader.Close();
        Debug.Log("File Read");
        return myString;
    }

    private byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }

    /// <summary>
    /// Deserializes TileDataContainer from the UTF-8 bytes of the text.
    /// </summary>
    private object DeserializeObject(string pXmlizedString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(TileDataContainer));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));

        return xs.Deserialize(memoryStream);
    }

    /// <summary>
    /// Registers the Level under the loaded scene's name and attaches the deserialized container,
    /// which is null for empty level text.
    /// </summary>
    private Level PreLoadLevel()
    {
        string level_name = Application.loadedLevelName;
		TileDataContainer new_container = null;
		
        string level_text = current_level.text;
        if(level_text != string.Empty)
        {
            new_container = (TileDataContainer)DeserializeObject(level_text);
            Debug.Log("Loaded " + new_container.name);
        }

        m_levels.Add(level_name, new Level(level_name, data, m_repin_animation));
        m_levels[level_name].tile_data_container = new_container;
        
        
        return m_levels[level_name];
    }

    /// <summary>
    /// Tells every parallax layer to record the current camera position.
    /// </summary>
    public void updateParalaxLastCameraPosition()
    {
        foreach (Paralax pr in m_paralax)
        {
            pr.updateLastCameraPosition();
        }
    }

    public void exitGame()
    {
        Application.Quit();
    }

    public void reset()
    {
    }

    public void resume()
    {
    }

    public void openMenu()
    {
    }

    //debug
    void OnGUI()
    {
        // Draws nothing unless showFps is set.
        if(!showFps)
        {
            return;
        }

		int w = Screen.width, h = Screen.height;

		GUIStyle style = new GUIStyle();

		// Label height and font size are 2 % of the screen height with integer division; 1080
		// gives 21 px. A smoothed 0.0167 s frame shows "16.7 ms (60 fps)".
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = Color.yellow;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string fps_label = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, fps_label, style);
	}

    SaveManager save_manager;
    PavilionCamera m_pav_camera;
    GameObject audioManager;

    /// <summary>
    /// Seconds without input. In demo builds, going past 60 s opens the menu as if the option
    /// button had been pressed.
    /// </summary>
    float time_since_last_input = 0.0f;

    /// <summary>
    /// Created in Start from Resources and parented to this object. fadeIn and Update read its
    /// isLoading flag, and sound fades clear its waitForSound flag.
    /// </summary>
    public LevelLoader level_loader;

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // Hides the system cursor every frame, so anything that shows it is undone on the next
        // frame.
        UnityEngine.Cursor.visible = false;

        // Picks up an audio manager that appears after Start and moves it to the listener's
        // position.
        if(audioManager == null)
        {
            audioManager = GameObject.FindGameObjectWithTag("AudioManager");
            if(audioManager != null)
            {
                audioManager.transform.position = m_audio_listener.transform.position;
            }
        }

        // On a touch, the game cursor follows it and updates its highlight, unless Repin carries a
        // block or the cursor is locked.
        InControl.Touch touch = PavilionInput.hasTouch();
        if (touch != null)
        {
            active_touch = touch;

            Vector3 w_touch = tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0.0f));

            touch_world_position = new Vector2(w_touch.x, w_touch.y);

            if (Repin.inst.hasBlock == null && !m_cursor.isLocked)
            {
                m_cursor.transform.position = new Vector3(w_touch.x, w_touch.y, m_cursor.transform.position.z);
                m_cursor.updateHighlight();
            }
        }
        else
        {
            active_touch = null;
            touch_world_position = Vector2.zero;
        }

        if(doubleTapCounter >= 0.0f)
        {
            doubleTapCounter += Time.deltaTime;
            if(doubleTapCounter > 0.3f)
            {
                doubleTapCounter = -1.0f;
            }
        }

        if (PavilionInput.wasTouched())
        {
            //double tap
            if(!(!instance.canMoveCamera || cameraLocked || instance.m_cursor.isLocked || (m_pav_camera.m_follow_object != null)))
            {
                if(doubleTapCounter < 0.0f)
                {
                    doubleTapCounter = 0.0f;
                }
                else
                {
                    doubleTapCounter = -1.0f;
                    if(zoom_update < 1.5f)
                    {
                        zoomIn();
                    }
                    else
                    {
                        zoomOut(1.0f);
                    }
                }
            }
        }

        // Scripts update before the level each frame.
        m_osf_manager.update();
        if (m_current_level != null)
        {
            m_current_level.update();
        }

        if (!m_level_timer_paused)
        {
            m_level_timer += Time.deltaTime;
        }

        // Any input resets the idle timer; without input it grows, unless an eye tracker is in
        // use.
        if (PavilionInput.hasInput())
        {
            PavilionInput.resetHasInput();
            time_since_last_input = 0.0f;
        }
        else
        {
            if(!hasEyetracker)
            {
                time_since_last_input += Time.deltaTime;
            }
        }
        // While the loader is busy, this is ignored, so the menu cannot open during a scene
        // change. With input_mode 2, closing the menu quits the application.
        if (PavilionInput.Option.WasPressed || ((MenuManager.isDemo && time_since_last_input > 60)))
        {

            if (!level_loader.isLoading)
            {

                PavilionInput.resetHasInput();
                time_since_last_input = 0.0f;

                if (!m_paused && m_ingame_menu != null)
                {
                    m_ingame_menu.show(0.5f);
                    fadeOutRainOverlay();
                }
                else
                {
                    if(input_mode == 2)
                    {
                        Application.Quit();
                        return;
                    }

					if(audioManager != null)
					{
                        DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1.0f, 0.5f);
					}

                    if(m_ingame_menu != null)
                    {
                        m_ingame_menu.hide(0.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies only in secret_bush scenes with a start tile named with "left" or "right". "left" is
    /// checked first, so a name containing both counts as left.
    /// </summary>
    public bool setFlippedLevel(Tile a_start_tile)
    {
        if (!Application.loadedLevelName.Contains("secret_bush") || (!a_start_tile.tile_data.name.Contains("left") && !a_start_tile.tile_data.name.Contains("right")))
        {
            return false;
        }

        if (a_start_tile.tile_data.name.Contains("left"))
        {
            Save.SetString("flipped", "left");
        }
        else
        {
            Save.SetString("flipped", "right");
        }
        return true;
    }

    /// <summary>
    /// Normally snaps the flash to white at a_alpha and fades it to 0 over a_time after a_delay. In
    /// a1_ritual with a blend texture, color grading also snaps to blend 1 and returns to 0 in half
    /// the time, 0.2 s later. With a_reverse, it fades from 0 up to a_alpha.
    /// </summary>
    public void lightningFlash(float a_time = 0.5f, float a_alpha = 0.5f, bool a_reverse = false, float a_delay = 0.0f)
    {
        if(flash_tween != null)
        {
            flash_tween.Kill();
        }
        if (!a_reverse)
        {
            if(instance.amplify_color != null && instance.amplify_color.LutBlendTexture != null && Application.loadedLevelName == "a1_ritual")
            {
                instance.amplify_color.BlendAmount = 1.0f;
                DOTween.To(() => instance.amplify_color.BlendAmount, x => instance.amplify_color.BlendAmount = x, 0.0f, (a_time * 0.5f)).SetDelay(a_delay + 0.2f).SetEase(Ease.Linear);
            }
            lightning_flash.color = new Color(1.0f, 1.0f, 1.0f, a_alpha);
            flash_tween = DOTween.To(() => lightning_flash.color, x => lightning_flash.color = x, new Color(lightning_flash.color.r, lightning_flash.color.g, lightning_flash.color.b, 0.0f), a_time).SetDelay(a_delay).SetEase(Ease.Linear);
        }
        else
        {
            lightning_flash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            flash_tween = DOTween.To(() => lightning_flash.color, x => lightning_flash.color = x, new Color(lightning_flash.color.r, lightning_flash.color.g, lightning_flash.color.b, a_alpha), a_time).SetDelay(a_delay).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Parents Repin to the object so it moves with it, and records the object on Repin.
    /// </summary>
    public void lockRepinToObject(GameObject a_repin, GameObject a_game_object)
    {
        Debug.Log("Locking repin to object");
		a_repin.transform.parent = a_game_object.transform;
		Repin.inst.lockedObject = a_game_object;
    }

    public void openExit()
    {
        Repin.inst.hasKey = true;
    }

    //tile layers
    public int layerIndexFromString(string a_layer)
    {
        foreach (KeyValuePair<int, string> pr in m_current_level.m_layer_index)
        {
            if (pr.Value == a_layer)
            {
                return pr.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the layer name for the index, or an empty string.
    /// </summary>
    public string layerStringFromIndex(int a_layer_index)
    {
        foreach (KeyValuePair<int, string> pr in m_current_level.m_layer_index)
        {
            if (pr.Key == a_layer_index)
            {
                return pr.Value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Looks up the layer one index higher, so 2 gives the name of layer 3; the result is empty if
    /// there is none.
    /// </summary>
    public string getAboveLayer(int a_layer_index)
    {
        int find = a_layer_index + 1;
        foreach (KeyValuePair<int, string> pr in m_current_level.m_layer_index)
        {
            Debug.Log("Looking for " + find + ": "+ pr.Key + " " + pr.Value);
            if (pr.Key == find)
            {
                return pr.Value;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Looks up the layer one index lower, with an empty result if none.
    /// </summary>
    public string getBeneathLayer(int a_layer_index)
    {
        int find = a_layer_index - 1;
        foreach (KeyValuePair<int, string> pr in m_current_level.m_layer_index)
        {
            if (pr.Key == find)
            {
                return pr.Value;
            }
        }
        return string.Empty;
    }


    /// <summary>
    /// Returns -1 when Repin carries no block; Unity's implicit bool conversion on the Block
    /// reference makes that test.
    /// </summary>
    public float distanceToBlock(Vector3 a_position)
    {
        if (!Repin.inst.hasBlock)
        {
            return -1.0f;
        }

        return Vector3.Distance(a_position, Repin.inst.blockGameObject.transform.position);
    }

    /// <summary>
    /// Skips every block whose GameObject name equals a_me's, so blocks sharing that name are also
    /// skipped.
    /// </summary>
    public BlockLadder hasBlockLadderTile(Tile a_tile, Block a_me)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for(int i = 0; i < gos.Length; ++i)
        {
            if(a_me == null || a_me.name != gos[i].name)
            {
                BlockLadder res = gos[i].GetComponent<Block>().hasLadderTile(a_tile);
                if(res != null)
                {
                    return res;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first block other than a_me, by name, whose upper tile is a_tile.
    /// </summary>
    public Block hasBlockUpperTile(Tile a_tile, Block a_me = null)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for(int i = 0; i < gos.Length; ++i)
        {
            if(a_me == null || a_me.name != gos[i].name)
            {
                if(gos[i].GetComponent<Block>().hasUppertile(a_tile))
                {
                    return gos[i].GetComponent<Block>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first block other than a_me, by name, for which a_tile is a ladder top tile.
    /// </summary>
    public Block hasBlockTopTile(Tile a_tile, Block a_me = null)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for(int i = 0; i < gos.Length; ++i)
        {
            if(a_me == null || a_me.name != gos[i].name)
            {
                if(gos[i].GetComponent<Block>().isLadderTopTile(a_tile))
                {
                    return gos[i].GetComponent<Block>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sets every tagged block inactive or active with a 0.5 s transition.
    /// </summary>
    public void disableAllBlocks(bool a_inactive, bool a_visible = false)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            Block block = gos[i].GetComponent<Block>();
            block.setInactive(a_inactive, a_visible, 0.5f);
        }
    }

    /// <summary>
    /// Tests against each block's BoxCollider2D bounds at the block's own z, so only x and y
    /// decide.
    /// </summary>
    public Block coveredByBlock(Vector2 a_position)
    {   
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            Block b = gos[i].GetComponent<Block>();
            Bounds bounds = b.GetComponent<BoxCollider2D>().bounds;
            if(bounds.Contains(new Vector3(a_position.x, a_position.y, b.transform.position.z)))
            {
                return b;
            }
        }
        return null;
    }

    public void fadeOutAllBlocks(bool a_fade, float a_time = 0.5f, bool a_disable = true)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            Block block = gos[i].GetComponent<Block>();
            block.setInactive(a_fade, a_disable, a_time);
        }
    }

    /// <summary>
    /// Blocks whose shadow covers the tile turn transparent, and all others turn opaque, so only
    /// the covering blocks stay see-through.
    /// </summary>
    public void fadeOutBlock(Tile a_tile)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Block");
        for (int i = 0; i < gos.Length; ++i)
        {
            Block block = gos[i].GetComponent<Block>();
            if (block.hasShadowTile(a_tile))
            {
                block.transparant(true);
            }
            else
            {
                block.transparant(false);
            }
        }
    }

    //zoom
    public float zoom_update = 1.0f;

    /// <summary>
    /// Called on every zoom tween update: it applies the factor and then clamps the camera into
    /// bounds.
    /// </summary>
    public void updateZoom()
    {
        gameObject.GetComponent<tk2dCamera>().ZoomFactor = zoom_update;
        checkCameraBounds();
    }

    /// <summary>
    /// Keeps the view inside the bound sprites. For example, with a half width of 5 and the right
    /// bound at x 20, a camera at x 17 moves to 15. Only one side per axis is corrected, so a view
    /// wider than the bounds stays against the right or top edge.
    /// </summary>
    public void checkCameraBounds()
    {
        gameObject.GetComponent<tk2dCamera>().UpdateCameraMatrix();
        Vector3 v = transform.position;

        Rect r = gameObject.GetComponent<tk2dCamera>().ScreenExtents;
        Vector2 v2 = new Vector2(r.width * 0.5f, r.height * 0.5f);

        if (v.x + v2.x > m_pav_camera.right_sprite.transform.position.x)
        {
            v.x = m_pav_camera.right_sprite.transform.position.x - v2.x;
        }
        else if (v.x - v2.x < m_pav_camera.left_sprite.transform.position.x)
        {
            v.x = m_pav_camera.left_sprite.transform.position.x + v2.x;
        }

        if (v.y + v2.y > m_pav_camera.top_sprite.transform.position.y)
        {
            v.y = m_pav_camera.top_sprite.transform.position.y - v2.y;
        }
        else if (v.y - v2.y < m_pav_camera.down_sprite.transform.position.y)
        {
            v.y = m_pav_camera.down_sprite.transform.position.y + v2.y;
        }

        m_pav_camera.position = new Vector3(v.x, v.y, m_pav_camera.position.z);
    }

    /// <summary>
    /// Moves the camera to the touch point and zooms to 2, both over 0.4 s.
    /// </summary>
    public void zoomIn()
    {
        gameObject.transform.DOMove(new Vector3(touch_world_position.x, touch_world_position.y, m_pav_camera.position.z), 0.4f).SetEase(Ease.InOutSine);
        DOTween.To(() => zoom_update, x => zoom_update = x, 2.0f, 0.4f).SetEase(Ease.InOutSine).OnUpdate(updateZoom);
    }

    /// <summary>
    /// Starts from the camera's current zoom, waits 1 s, then eases back to 1 over a_time. The
    /// tween is returned so callers can chain or kill it.
    /// </summary>
    public Tweener zoomOut(float a_time = 1.0f)
    {
        zoom_update = gameObject.GetComponent<tk2dCamera>().ZoomFactor;
        return DOTween.To(() => zoom_update, x => zoom_update = x, 1.0f, a_time).SetEase(Ease.InOutSine).OnUpdate(updateZoom).SetDelay(1.0f);
    }

    public void zoomToRepin(float a_time)
    {
    }
    //zoom end

    public Vector2 gazePointVec()
    {
        // Mouse position in screen pixels.
        return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// The -1 distance marks "nothing found yet"; null means the list is empty.
    /// </summary>
    public FireRandom closestFire(Vector2 a_position)
    {
        FireRandom ans = null;
        float dist = -1.0f;
        for(int i = 0; i < m_fire.Count; ++i)
        {
            float t_dist = Vector2.Distance(a_position, m_fire[i].position);
            Debug.Log("Closest distance to fire " + t_dist);
            if(t_dist < dist || dist == -1.0f)
            {
                dist = t_dist;
                ans = m_fire[i];
            }
        }
        return ans;
    }
}
