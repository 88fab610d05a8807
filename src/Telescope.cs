/*
 * Runs a telescope view mode. Without an eye tracker, activate fades a black overlay in, and on
 * completion realActivate centers the pavilion and telescope on LevelManager, shows their sprites,
 * lights the fog, and turns on blur, fisheye, corners and full color blend. While active, Update
 * pans the pavilion with the stick inside four bounding transforms and moves the parallax sprites
 * with it at different speeds. Pressing Activate fades to black again; realDeactivate then hides
 * everything, restores camera and cursor, marks the linked tile as a goal and resumes the walking
 * path. With an eye tracker, activate goes straight to realDeactivate.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Telescope : MonoBehaviour 
{
    public bool isActivated = false;
    public tk2dSprite black;
    public tk2dSprite pavilion_sprite;
    public GameObject telescope;
    public Texture2D color_correction;

    /// <summary>
    /// Set by activate and read by realDeactivate, so activate must run before any deactivation.
    /// </summary>
    private Tile telescope_tile;
    
    /// <summary>
    /// Looked up by name in Start; when found it becomes a goal after each deactivation.
    /// </summary>
    Tile linkAfterDeactivate = null;

    /// <summary>
    /// Panning bounds: the pavilion moves on an axis only while its next position lies strictly
    /// between these.
    /// </summary>
    public Transform top;
    public Transform bottom;
    public Transform left;
    public Transform right;
    /// <summary>
    /// Set when Activate is pressed so input is ignored until the next activate clears it.
    /// </summary>
    bool stopUpdate = false;

    public List<tk2dSprite> parallax_sprites = new List<tk2dSprite>();
    public List<WaterParticleSpawner> fog = new List<WaterParticleSpawner>();
    public List<MoveUpDown> side_fog = new List<MoveUpDown>();
    
    private void Start()
	{
        // Registers itself so LevelManager can reach the telescope.
        LevelManager.instance.telescope = this;
        linkAfterDeactivate = LevelManager.instance.getCurrentLevel().tileFromName("telescopeLink");
        
        foreach(WaterParticleSpawner f in fog)
        {
            // Fog starts fully transparent and only becomes visible in realActivate.
            f.setRGBColor(new Color(1, 1, 1, 0));
        }

        // With no amplify_color yet, addColorCorrection is asked to supply one; otherwise only the
        // LUT blend texture is swapped. The blend starts at 0.01 and is raised to 1 only in
        // realActivate.
        if (color_correction != null)
        {
            if (LevelManager.instance.amplify_color == null)
            {
                LevelManager.instance.addColorCorrection(null, color_correction);
            }
            else
            {
                LevelManager.instance.amplify_color.LutBlendTexture = color_correction;
            }
            LevelManager.instance.amplify_color.BlendAmount = 0.01f;
        }
    }

    public void activate(Tile a_tile)
    {
        stopUpdate = false;
        telescope_tile = a_tile;
        // Without an eye tracker the view swap happens under a black fade; with one, activate
        // resets straight to the deactivated view.
        if (!LevelManager.instance.hasEyetracker)
        {
            fadeInOut(true);
            return;
        }
        realDeactivate();
    }
    /// <summary>
    /// Timeline in both branches: 0–1 s black alpha rises to 1 and its OnComplete swaps the view,
    /// then 1.5–2.5 s the third tween brings alpha back to 0. The swap therefore happens under full
    /// black.
    /// </summary>
    public void fadeInOut(bool a_activate)
    {
        if (a_activate)
        {
            DOTween.To(
                 () => { return black.color; },
                 x => { black.color = x; },
                 new Color(black.color.r, black.color.g, black.color.b, 1), 1f).SetEase(Ease.Linear).OnComplete(realActivate);
            // The cursor is stopped only when entering the view; realDeactivate restarts it.
            LevelManager.instance.m_cursor.Stop();
        }
        else
        {
            DOTween.To(
                 () => { return black.color; },
                 x => { black.color = x; },
                 new Color(black.color.r, black.color.g, black.color.b, 1), 1f).SetEase(Ease.Linear).OnComplete(realDeactivate);
        }

        DOTween.To(
                 () => { return black.color; },
                 x => { black.color = x; },
                 new Color(black.color.r, black.color.g, black.color.b, 0), 1f).SetEase(Ease.Linear).SetDelay(1.5f);
    }
    public void realActivate()
    {
        isActivated = true;
        LevelManager.instance.cameraLocked = true;

        // Both move to LevelManager's x and y but keep their own depth.
        pavilion_sprite.transform.position = new Vector3(LevelManager.instance.transform.position.x, LevelManager.instance.transform.position.y, pavilion_sprite.transform.position.z);
        this.transform.position = new Vector3(LevelManager.instance.transform.position.x, LevelManager.instance.transform.position.y, this.transform.position.z);

        tk2dSprite[] sprite2d = pavilion_sprite.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprite2d.Length; i++)
        {
            sprite2d[i].color = new Color(sprite2d[i].color.r, sprite2d[i].color.g, sprite2d[i].color.b, 1);
        }

        foreach (tk2dSprite spr in parallax_sprites)
        {
            // Unparented so the parallax offsets applied in Update are not carried along by a
            // parent.
            spr.transform.parent = null;
            spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1);
        }

        foreach (WaterParticleSpawner f in fog)
        {
            f.setRGBColor(new Color(1f,1f,1f,1f));
        }

        tk2dSprite[] telescope2d = this.telescope.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite sprite in telescope2d)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
        }

        // Without TiltShiftHdr on the camera the method ends here, skipping fisheye, corners, side
        // fog and color blend.
        TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();
        if (blur == null)
            return;
        blur.blurArea = 8;

        Fisheye fish = LevelManager.instance.camera().GetComponent<Fisheye>();
        if (fish == null)
        {
            // A Fisheye is added on first use and reused afterwards.
            fish = LevelManager.instance.camera().gameObject.AddComponent<Fisheye>();
        }
        fish.strengthX = 0.2f;
        fish.strengthY = 0.2f;

        LevelManager.instance.fadeInCorners();

        foreach(MoveUpDown m in side_fog)
        {
            m.doMove();
        }

        //check if color correction exists
        if (color_correction)
            LevelManager.instance.amplify_color.BlendAmount = 1f;
    }
    public void deactivate()
    {
        this.fadeInOut(false);
    }
    /// <summary>
    /// Reverses realActivate by setting alpha to 0 on every sprite it showed, including parallax
    /// children.
    /// </summary>
    public void realDeactivate()
    {
        isActivated = false;
        LevelManager.instance.cameraLocked = false;

        foreach (tk2dSprite spr in parallax_sprites)
        {
            tk2dSprite[] sprites2d = spr.GetComponentsInChildren<tk2dSprite>();
            foreach (tk2dSprite s in sprites2d)
            {
                s.color = new Color(s.color.r, s.color.g, s.color.b, 0);
            }
        }

        tk2dSprite[] sprite2d = pavilion_sprite.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprite2d.Length; i++)
        {
            sprite2d[i].color = new Color(sprite2d[i].color.r, sprite2d[i].color.g, sprite2d[i].color.b, 0);
        }

        tk2dSprite[] telescope2d = this.telescope.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite sprite in telescope2d)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        }

        foreach (WaterParticleSpawner f in fog)
        {
            f.setRGBColor(new Color(1f,1f,1f,0f));
        }

        // Either missing camera component ends the method early, skipping the cursor restore, tile
        // message, goal, path resume, side fog stop and color reset below.
        TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();
        if (blur == null)
            return;
        blur.blurArea = LevelManager.instance.m_baseBlur;

        Fisheye fish = LevelManager.instance.camera().GetComponent<Fisheye>();
        if (fish == null)
        {
            return;
        }
        fish.strengthX = 0f;
        fish.strengthY = 0f;

        LevelManager.instance.fadeOutCorners();

        // Cursor play and recentring apply only without an eye tracker, matching the Stop call in
        // fadeInOut.
        if(!LevelManager.instance.hasEyetracker)
        {
            LevelManager.instance.m_cursor.PlayActive();
            LevelManager.instance.m_cursor.transform.position = new Vector3(LevelManager.instance.transform.position.x, LevelManager.instance.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
        }
        telescope_tile.disableMessage(2);
        if(linkAfterDeactivate != null)
        {
            linkAfterDeactivate.tile_data.goal = true;
        }
        // Resumes the Repin walk path that the telescope paused.
        LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_path.handleAfterPause();
       
        foreach(MoveUpDown m in side_fog)
        {
            m.doStop();
        }

        // Returns the blend to the low resting value set in Start.
        if (color_correction)
            LevelManager.instance.amplify_color.BlendAmount = 0.01f;
    }

    void Update()
    {
        // After an Activate press, input stays ignored until activate resets the flag.
        if (stopUpdate)
        {
            return;
        }
 
        if (isActivated)
        {
            if (PavilionInput.Activate.WasPressed)
            {
                stopUpdate = true;
                deactivate();
                return;
            }
        }

        if (isActivated)
        {
            Vector2 delta = PavilionInput.Stick.Value;

            if (delta.magnitude > 0)
            {
                // The stick is inverted and scaled by 2 per second; example: stick (1, 0) at 60
                // fps gives delta.x ≈ −0.033.
                delta.x = -delta.x;
                delta.y = -delta.y;
                Vector2 pos = new Vector2(pavilion_sprite.transform.position.x, pavilion_sprite.transform.position.y);
                delta = new Vector2(delta.x * (2 * Time.deltaTime), delta.y * (2 * Time.deltaTime));
                Vector2 next = pos + delta;
                // The x and y axes are checked separately, so panning can continue on one axis
                // while the other is held at a bound.
                if (next.x < right.transform.position.x)
                {
                    if (next.x > left.transform.position.x) 
                    {
                        pavilion_sprite.transform.position = new Vector3(next.x, pavilion_sprite.transform.position.y, pavilion_sprite.transform.position.z);
                        // The counter starts at 2 and is incremented before use, so the parallax
                        // sprites move 1.5×, 2×, 2.5× … of delta. Example: delta.x −0.033 moves
                        // the first sprite −0.05.
                        int counter = 2;
                        foreach (tk2dSprite s in parallax_sprites)
                        {
                            counter++;
                            s.transform.position = new Vector3(s.transform.position.x + delta.x * (counter * 0.5f), s.transform.position.y, s.transform.position.z);
                        }
                    }
                }

                // Same rule on y, between bottom and top, with the same parallax multipliers.
                if (next.y < top.transform.position.y)
                {
                    if (next.y > bottom.transform.position.y)
                    {
                        pavilion_sprite.transform.position = new Vector3(pavilion_sprite.transform.position.x, next.y, pavilion_sprite.transform.position.z);
                        int counter = 2;
                        foreach (tk2dSprite s in parallax_sprites)
                        {
                            counter++;
                            s.transform.position = new Vector3(s.transform.position.x, s.transform.position.y + delta.y *(counter * 0.5f), s.transform.position.z);
                        }
                    }
                }
            }
        }
    }
}
