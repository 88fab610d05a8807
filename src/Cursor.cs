/*
 * Drives the on-screen cursor each frame from stick or gaze input. Depending on state, it steers
 * freely, stays on a ring around a held block or movable object, or drifts and locks onto the
 * nearest interactable. Start places the cursor, fills the eight child offsets and picks the
 * particle system. Update then mirrors Repin's temporary upgrade into which particle system is
 * active, pulses particles on Activate, and chooses one movement mode per frame. Highlight state
 * lives in ho and is switched through highlight and updateHighlight, which ask LevelManager for
 * the closest interactable; upgrade plays a timed colour and scale sequence whose delayed tween
 * calls stopUpgrade, which swaps to the upgrade particles and finally calls unlockCursor.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using PavilionExtensions;

public class Cursor : MonoBehaviour
{
	public List<GameObject> m_cursor_sprites_go = new List<GameObject>();
	/// <summary>
	/// Filled by registreChild. Update unhovers every entry during stick movement and makes each
	/// one hover m_interact's object when the cursor settles.
	/// </summary>
	public List<CursorChild> m_cursor_sprites = new List<CursorChild>();
	/// <summary>
	/// Eight offsets added in Start in a fixed order; registreChild hands them out by registration
	/// index.
	/// </summary>
	List<Vector2> m_cursor_child_pos = new List<Vector2>();

	private float start_distance;
	/// <summary>
	/// Object the cursor is currently settled on, paired with the float from LevelManager's lookup;
	/// the pair (null, 0) means nothing. Update empties it after each free or gaze move.
	/// </summary>
	public KeyValuePair<GameObject,float> m_interact = new KeyValuePair<GameObject,float>(null,0.0f);
    /// <summary>
    /// When its key is set, Update skips the closest-object search and adopts this pair only while
    /// toDistance is true or LevelManager reports it within reach.
    /// </summary>
    public KeyValuePair<GameObject, float> m_interact_override = new KeyValuePair<GameObject, float>(null, 0.0f);
	/// <summary>
	/// Last result of getClosestInteract, refreshed by updateHighlight and the gaze paths.
	/// </summary>
	public KeyValuePair<GameObject, float> m_closest_interact = new KeyValuePair<GameObject, float>(null, 0.0f);
    public bool toBack = false;
    public bool toCenter = false;
    public bool toDistance = false;
    Tweener cursor_tween = null;
    /// <summary>
    /// Direction of the last stick move, reused for the idle drift; 1337 in both components means
    /// no stored direction, and completeDrag and stopUpgrade put it back to that value.
    /// </summary>
    public Vector2 old_directon = new Vector2(1337f,1337f);
    /// <summary>
    /// Currently lit highlight; it is switched off before being replaced or cleared.
    /// </summary>
    HighlightInterface ho = null;
    List<CursorRepinParticle> power_particles = new List<CursorRepinParticle>();
    private GameObject mask_go = null;
    /// <summary>
    /// Speed of the last stick move, used as the drift speed until the drag tween drives it to
    /// zero.
    /// </summary>
    public float old_speed = 0.0f;
    public Tweener drag_tween = null;
    float velocity = 0.0f;
    public tk2dSpriteAnimator cursorAnimations;
    public tk2dSpriteAnimator cursorAnimation2;
    /// <summary>
    /// When true, Update returns right after updating power_particles, so the cursor neither moves
    /// nor changes highlight.
    /// </summary>
    bool locked = false;
    public ParticleSystem standard_cursor;
    public ParticleSystem upgrade_cursor;
    public ParticleSystem beginning_particles;
	/// <summary>
	/// Local copy of Repin.inst.tempUpgrade; comparing the two lets Update act only when an upgrade
	/// starts or ends.
	/// </summary>
	private string tempUpgrade = string.Empty;
    /// <summary>
    /// Set when Activate is pressed; while set, Update grows the active particle size back to 0.5.
    /// </summary>
    bool restartParticles = false;
    /// <summary>
    /// Start colour captured in Start; resetCursorColor restores it after setCursorAlpha has faded
    /// it.
    /// </summary>
    public Color cursor_color = Color.white;
    Color cursor_color_lifetime = Color.white;
    /// <summary>
    /// Circle collider on the particle object chosen in Start; wind trees whose position lies
    /// inside it are hit.
    /// </summary>
    CircleCollider2D foot_collider = null;
    /// <summary>
    /// Seconds accumulated by setCursorAlpha since the last resetCursorColor.
    /// </summary>
    float cursor_alpha_counter = 0.0f;
    /// <summary>
    /// Makes the stick branch of Update run once even with no stick input, provided the cursor is
    /// inside the cursor rect.
    /// </summary>
    public bool forceUpdateCursor = false;
    /// <summary>
    /// Keeps Update from parenting the cursor to the camera each frame.
    /// </summary>
    public bool dontParent = false;
    public bool isLocked
    {
        get
        {
            return locked;
        }
        set
        {
            locked = value;
        }
    }
    public Tweener upgradeTween = null;
    // Use this for initialization
    void Start()
    {
        // On mobile the cursor uses layer 0, otherwise the OSF layer, which is forced back to 0
        // below when LevelManager has no OSF camera.
        if (MenuManager.isMobile)
        {
            gameObject.layer = 0;
        }
        else
        {
             gameObject.layer = LayerMask.NameToLayer("OSF");
        }
        // Outside the a1_ritual scene the cursor starts two units left of the LevelManager,
        // keeping its own z.
        if (Application.loadedLevelName != "a1_ritual")
        {
            transform.position = new Vector3(LevelManager.instance.transform.position.x - 2.0f, LevelManager.instance.transform.position.y, transform.position.z);
        }

        // Without an OSF camera, the cursor, all its child particle systems and both animators
        // move to layer 0.
        if (LevelManager.instance.osf_camera == null)
        {
            gameObject.layer = 0;

            ParticleSystem[] ps_arr = GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem child_ps in ps_arr)
            {
                child_ps.gameObject.layer = 0;
            }


            if (cursorAnimations != null)
            {
                cursorAnimations.gameObject.layer = 0;
            }
            if (cursorAnimation2 != null)
            {
                cursorAnimation2.gameObject.layer = 0;
            }   



        }

        LevelManager.instance.m_cursor = this;
        // The order matters, since registreChild takes these by index.
        float offset = 0.5f;
        m_cursor_child_pos.Add(new Vector2(0f, offset));
        m_cursor_child_pos.Add(new Vector2(offset, offset));
        m_cursor_child_pos.Add(new Vector2(offset, 0f));
        m_cursor_child_pos.Add(new Vector2(offset,-offset));
        m_cursor_child_pos.Add(new Vector2(0f, -offset));
        m_cursor_child_pos.Add(new Vector2(-offset, -offset));
        m_cursor_child_pos.Add(new Vector2(-offset, 0));
        m_cursor_child_pos.Add(new Vector2(-offset, offset));

		// An assigned standard_cursor wins; otherwise the first ParticleSystem found in the
		// children is used.
		ParticleSystem ps = standard_cursor == null ? GetComponentInChildren<ParticleSystem>() : standard_cursor;

		// With an eye tracker the particles stay stopped.
		if(LevelManager.instance.hasEyetracker)
		{
			ps.Stop();
		}
		else
		{
			// A relative scale tween by zero leaves the scale unchanged and serves as a one-second
			// timer; the particles then start only if Train.current is null at that moment.
			transform.DOScale(new Vector3(0, 0, 0), 1f).SetRelative().OnComplete(() =>
			{
				if (Train.current == null)
				{
					fireParticles(ps);
				}
			});
		}
        if (ps != null)
        {
            // The foot collider sits on the same object as the chosen particle system.
            foot_collider = ps.GetComponent<CircleCollider2D>();
        }
        if (standard_cursor == null)
        {
            standard_cursor = GetComponentInChildren<ParticleSystem>();
        }
        // Captured so resetCursorColor can undo the fade from setCursorAlpha.
        cursor_color = standard_cursor.startColor;
    }

    /// <summary>
    /// Called from the stick branch of Update on each move, which restarts the four-second wait in
    /// setCursorAlpha.
    /// </summary>
    public void resetCursorColor()
    {
        standard_cursor.startColor = cursor_color;
        cursor_alpha_counter = 0.0f;
    }

    public void setCursorAlpha()
    {
        // After four seconds without resetCursorColor, each call lowers r, g, b and alpha by
        // deltaTime while alpha is above 0.1. At 60 frames a second that is about 0.017 per call,
        // so an alpha of 1 reaches 0.1 in roughly 54 calls, and the last step may land slightly
        // below 0.1.
        cursor_alpha_counter += Time.deltaTime;
        if (standard_cursor.startColor.a > 0.1f && cursor_alpha_counter>= 4.0f)
        {
            standard_cursor.startColor = new Color(standard_cursor.startColor.r - Time.deltaTime, standard_cursor.startColor.g - Time.deltaTime, standard_cursor.startColor.b - Time.deltaTime, standard_cursor.startColor.a - Time.deltaTime);                    
        }
    }

    /// <summary>
    /// True while an object is held in ho, even if that object could not be lit.
    /// </summary>
    public bool isHighlighting()
    {
        if (ho != null)
        {
            return true;
        }
        return false;
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("SD");
    }

    /// <summary>
    /// The children take the eight compass offsets in registration order, starting at north and
    /// going clockwise, each half a unit out. A ninth child would index past the end of the list.
    /// </summary>
    public void registreChild(CursorChild a_child)
    {
        m_cursor_sprites.Add(a_child);
        a_child.offset = new Vector2(m_cursor_child_pos[(m_cursor_sprites.Count - 1)].x, m_cursor_child_pos[(m_cursor_sprites.Count - 1)].y);
    }

    void addCursorSprites(int a_number)
    {
        for (int i = 0; i < a_number; i++)
        {
        }
    }

    /// <summary>
    /// Returns inside when the cursor's screen point lies in the camera's cursorRect; otherwise it
    /// joins a horizontal word and a vertical word, e.g. a point at (-5, 900) with yMax 720 gives
    /// leftup. A point outside the rect but between 0 and xMax/yMax on both axes returns an empty
    /// string.
    /// </summary>
    public string insideScreen()
    {
        Vector3 pos = LevelManager.instance.camera().WorldToScreenPoint(transform.position);
        if(LevelManager.instance.camera().cursorRect().Contains(new Vector2(pos.x,pos.y)))
        {
            return "inside";
        }
        string result = string.Empty;

        if (pos.x < 0)
        {
            result += "left";
        }
        else if (pos.x > LevelManager.instance.camera().cursorRect().xMax)
        {
            result += "right";
        }
        if (pos.y < 0)
        {
            result += "down";
        }
        else if (pos.y > LevelManager.instance.camera().cursorRect().yMax)
        {
            result += "up";
        }
        return result;
    }
   
    /// <summary>
    /// Records the distance from the cursor to the closest interactable; getClosestInteract must
    /// return a non-null key here.
    /// </summary>
    public void interact()
    {
        KeyValuePair<GameObject, float> go = LevelManager.instance.getClosestInteract(transform.position);
        Vector2 cpos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
        Vector2 dpos = new Vector2(go.Key.transform.position.x, go.Key.transform.position.y);
        start_distance = Mathf.Abs(Vector2.Distance(cpos, dpos));
    }

    /// <summary>
    /// Clears the three movement flags and the cursor_tween reference.
    /// </summary>
    public void inCenter()
    {
        toBack = false;
        toCenter = false;
        toDistance = false;
        cursor_tween = null;
    }

    /// <summary>
    /// Kill(false) stops the drag tween without jumping it to its end, and resetting old_directon
    /// to the 1337 marker stops the idle drift in Update; the drag tween's own OnComplete also
    /// lands here.
    /// </summary>
    public void completeDrag()
    {
        if (drag_tween != null)
        {
            drag_tween.Kill(false);
        }
        old_directon.x = 1337f;
        old_directon.y = 1337f;
        drag_tween = null;
    }

    void highlight(HighlightInterface a_override = null)
    {
		// No highlight changes happen while the OSF sequence plays.
		if(LevelManager.instance.isOsfPlaying())
		{
			return;
		}

        HighlightInterface ho_new = null;
        if (a_override == null)
        {
            ho_new = LevelManager.instance.getClosestInteractHighlight(transform.position);
        }
        else
        {
            ho_new = a_override;
        }
        // The old highlight is switched off only when the object changes. The same object is kept
        // lit without being turned off and on again. A null ho_new also switches the old one off.
        if (ho != null && ho.highlightObj != null && (ho_new == null || ho.highlightObj.GetInstanceID() != ho_new.highlightObj.GetInstanceID()))
        {
            ho.off();
            ho = null;
        }
        ho = ho_new;
        // A Block is not lit while it is picked, but ho still holds it so it is switched off
        // later.
        Block b = ho != null ? ho.GetComponent<Block>() : null;
        if (ho != null && ho.canHighlight)
        {
            if (b == null || !b.isPicked())
            {
                ho.on(new Color(0.77f, 0.68f, 0.20f));
            }
        }
    }

    public void upgradeScale()
    {
        // Repeats itself: the sprite shrinks to 0.6 over 0.25 s, and a second tween starting at
        // 0.5 s grows it to 0.8 over 0.25 s, then calls upgradeScale again on completion, so one
        // cycle lasts 0.75 s.
        tk2dBaseSprite sprt = cursorAnimations.Sprite;
        sprt.transform.DOScale(new Vector3(0.6f, 0.6f, 1.0f), 0.25f);
        sprt.transform.DOScale(new Vector3(0.8f, 0.8f, 1.0f), 0.25f).SetDelay(0.5f).OnComplete(new TweenCallback(upgradeScale));
    }

    public void upgradeSound()
    {
        LevelManager.instance.playSound("CursorCreation");
    }

	/// <summary>
	/// Saves the LevelManager position minus the cursor position; with the LevelManager at (10, 0)
	/// and the cursor at (12, 1) it saves -2 and -1.
	/// </summary>
	public void Stop()
	{
		if(standard_cursor != null)
			standard_cursor.Stop();
		if(upgrade_cursor!=null)
			upgrade_cursor.Stop();

		transform.parent = LevelManager.instance.transform;
		Save.SetFloat("cursor_x", LevelManager.instance.transform.position.x - transform.position.x);
		Save.SetFloat("cursor_y", LevelManager.instance.transform.position.y - transform.position.y);
	}

    /// <summary>
    /// Switches straight to the upgrade particles without the timed sequence of upgrade;
    /// a_set_new_ps also hides the standard particle object, so activePS then returns the upgrade
    /// system.
    /// </summary>
    public void instantUpgrade(bool a_set_new_ps = false)
    {
        standard_cursor.Stop();
        upgrade_cursor.gameObject.SetActive(true);
        fireParticles(upgrade_cursor);
        if (a_set_new_ps)
        {
            standard_cursor.gameObject.SetActive(false);
        }
    }

    public void fireParticles(ParticleSystem a_ps)
    {
        if (a_ps != null)
        {
            a_ps.Play();
        }
    }

    /// <summary>
    /// Sound, both animations, thunder and a lightning flash start at once, and both sprites tween
    /// linearly to gold over 4.5 s while the second sprite grows from half to full scale over 4 s.
    /// After a 4 s delay both sprites fade to LevelManager.spriteColor(..., true) over 0.5 s, and
    /// the start of the first sprite's fade calls stopUpgrade.
    /// </summary>
    public void upgrade()
    {
        GameObject temp_go = new GameObject();
        upgradeSound();
        cursorAnimations.Play();
        cursorAnimation2.Play();
        tk2dBaseSprite sprt = cursorAnimations.Sprite;
        sprt.color = new Color(1f, 1f, 1f, 1f);
        if (beginning_particles != null)
        {
            beginning_particles.Stop();
        }
        upgradeTween = DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt,true), 0.5f).SetEase(Ease.Linear).OnStart(new TweenCallback(stopUpgrade)).SetDelay(4f);
        tk2dBaseSprite sprt_two = cursorAnimation2.Sprite;
        sprt_two.color = new Color(1f, 1f, 1f, 1f);
        DOTween.To(() => sprt_two.color, x => sprt_two.color = x, LevelManager.spriteColor(sprt_two, true), 0.5f).SetEase(Ease.Linear).SetDelay(4f);

        // Example: a local x scale of 2 sets all three axes to 1, then tweens them all back to 2.
        float size = sprt_two.transform.localScale.x * 0.5f;
        float originalSize = sprt_two.transform.localScale.x;
        sprt_two.transform.localScale = new Vector3(size,size,size);

        sprt_two.transform.DOScale(new Vector3(originalSize, originalSize, originalSize), 4f);

        LevelManager.instance.playSound("thunder");
        LevelManager.instance.lightningFlash(0.5f, 0.5f);
        // These overwrite the white set above before the gold tweens start.
        sprt.color = LevelManager.spriteColor(sprt,false);
        sprt_two.color = LevelManager.spriteColor(sprt_two, false);
        DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1f, 0.8f, 0f, 1f), 4.5f).SetEase(Ease.Linear);

        DOTween.To(() => sprt_two.color, x => sprt_two.color = x, new Color(1f, 0.8f, 0f, 1f), 4.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Plays whichever particle system activePS picks; nothing plays when neither is active.
    /// </summary>
    public void PlayActive()
    {
        fireParticles(activePS());
    }

    /// <summary>
    /// Clears both the local lock and LevelManager's cursor_is_locked; stopUpgrade calls it when
    /// its shrink finishes.
    /// </summary>
    public void unlockCursor()
    {
        LevelManager.instance.cursor_is_locked = false;
        locked = false;
    }

    /// <summary>
    /// The standard system wins when both objects are active; returns null when neither is assigned
    /// and active.
    /// </summary>
    public ParticleSystem activePS()
    {
        if (standard_cursor != null && standard_cursor.gameObject.activeSelf)
        {
            return standard_cursor;
        }else if (upgrade_cursor != null && upgrade_cursor.gameObject.activeSelf)
        {
            return upgrade_cursor;
        }

        return null;
    }

    public void stopUpgrade()
    {
        // Unity's overloaded null check returns here when this component was destroyed before the
        // delayed tween started.
        if(this==null)
        {
            return;
        }
        // Blurs the OSF view and switches off the closest block's highlight before swapping
        // particle systems.
        LevelManager.instance.osfManager().blurOut();
        Block b = LevelManager.instance.closestBlock();
        if (b != null)
        {
            b.GetComponent<HighlightInterface>().off();
        }
        standard_cursor.gameObject.SetActive(false);
        upgrade_cursor.gameObject.SetActive(true);
		if(!LevelManager.instance.hasEyetracker)
        {
            fireParticles(upgrade_cursor);
        }
        tk2dBaseSprite sprt2 = cursorAnimation2.Sprite;
        // Both sprites shrink to zero over 0.5 s, and the first one's completion unlocks the
        // cursor.
        sprt2.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f);
        tk2dBaseSprite sprt = cursorAnimations.Sprite;
        sprt.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f).OnComplete(new TweenCallback(unlockCursor));

        old_directon = new Vector2(1337f, 1337f);
    }

    /// <summary>
    /// Moves only x and y at 4 world units per second and returns the duration, e.g. 8 units away
    /// takes 2 s. With a callback the move eases in and calls it at the end; without one it eases
    /// out.
    /// </summary>
    public float toPosition(Vector3 a_position ,TweenCallback a_callback=null)
    {
        float distance = Vector2.Distance(new Vector2(a_position.x, a_position.y), new Vector2(transform.position.x, transform.position.y));

        float length = distance / 4f ;
        if (a_callback != null)
        {
            transform.DOMove(new Vector3(a_position.x, a_position.y, transform.position.z), length).OnComplete(a_callback).SetEase(Ease.InSine);
        }
        else
        {
            transform.DOMove(new Vector3(a_position.x, a_position.y, transform.position.z), length).SetEase(Ease.OutSine);
        }

        return length;

    }

	/// <summary>
	/// Refreshes the highlight for the closest interactable, empties m_interact so the idle branch
	/// of Update searches again, and returns the closest object or null. Setting forceUpdateCursor
	/// makes the next Update run the stick branch even without stick input.
	/// </summary>
	public GameObject updateHighlight()
	{
		forceUpdateCursor = true;
		m_closest_interact = LevelManager.instance.getClosestInteract(transform.position);
		if (m_closest_interact.Key == null)
		{
			if (ho != null)
			{
				ho.off();
				ho = null;
			}
		}else 
		{
			highlight();
		}
		m_interact = new KeyValuePair<GameObject, float>(null, 0.0f);

		return m_closest_interact.Key;
	}

    
    void Update()
    {
        // Power particles advance even while the cursor is locked.
        foreach (CursorRepinParticle crp in power_particles)
        {
            crp.update();
        }

        if (locked)
        {
            return;
        }
		// Only transitions act. When an upgrade appears in Repin the cursor swaps to the upgrade
		// particles, and for block upgrades it calls disableAllBlocks(false). When the upgrade
		// disappears it swaps back and calls disableAllBlocks(true).
		if (tempUpgrade == string.Empty && Repin.inst.tempUpgrade.Length > 0)
        {
            standard_cursor.gameObject.SetActive(false);
            upgrade_cursor.gameObject.SetActive(true);
            if (!LevelManager.instance.hasEyetracker)
            {
                fireParticles(upgrade_cursor);
            }
			tempUpgrade = Repin.inst.tempUpgrade;
            if (tempUpgrade == "block")
            {
                LevelManager.instance.disableAllBlocks(false);
            }
			
        }
		else if(tempUpgrade != string.Empty && Repin.inst.tempUpgrade.Length == 0)
        {
            standard_cursor.gameObject.SetActive(true);
            if (!LevelManager.instance.hasEyetracker)
            {
                fireParticles(standard_cursor);
            }
            upgrade_cursor.gameObject.SetActive(false);
            if (tempUpgrade == "block")
            {
                LevelManager.instance.disableAllBlocks(true);
            }
			tempUpgrade = string.Empty;
        }

        // Grows the particle size by deltaTime up to 0.5; from the 0.25 set on Activate that takes
        // a quarter second.
        if(restartParticles)
        {
            activePS().startSize += Time.deltaTime;
            if(activePS().startSize>= 0.5f)
            {
                activePS().startSize = 0.5f;
                restartParticles = false;
            }
        }

        // An Activate press, ignored while the pulse runs or with an eye tracker, shrinks the
        // particles and hits every wind tree whose position lies in the foot collider.
        if(restartParticles == false && PavilionInput.Activate.WasPressed)
        {
            if (!LevelManager.instance.hasEyetracker)
            {
                activePS().startSize = 0.25f;
                restartParticles = true;
                for (int i = 0; i < LevelManager.instance.m_wind_physics.Count; i++)
                {
                    WindTree w = LevelManager.instance.m_wind_physics[i];
                    if (foot_collider.OverlapPoint(new Vector2(w.transform.position.x, w.transform.position.y)))
                    {
                        w.hit("mouse");
                    }
                }
            }
        }


        // Reparented every frame, so the cursor follows the camera again after the lock-on branch
        // below detaches it.
        if (LevelManager.instance.camera() != null && !dontParent)
        {
            gameObject.transform.parent = LevelManager.instance.camera().transform;
        }
        
		Vector2 move = PavilionInput.Stick.Value;
		Vector2 zeroVector = new Vector2(0.0f,0.0f);
		Vector2 gaze = LevelManager.instance.gazePointVec();

        // While Repin holds a block the cursor is tied to it, and Update returns before free
        // movement unless the OSF sequence plays without auto-play.
        if (Repin.inst.hasBlock != null)
        {
            if(!LevelManager.instance.isOsfPlaying() || LevelManager.instance.osfManager().m_auto_play)
            {
                Vector2 hasB_pos = new Vector2(Repin.inst.hasBlock.m_mid_go.transform.position.x, Repin.inst.hasBlock.m_mid_go.transform.position.y);
            float b_distance = 2.2f;

 
                // In input mode 1 the offset from the block's mid equals move times 2.2. For
                // example, a full stick at (0.6, 0.8) puts the cursor 1.32 right and 1.76 up, and
                // a released stick puts it on the mid.
                if(!LevelManager.instance.hasEyetracker && LevelManager.instance.input_mode == 1)
                {
                Vector2 pos = hasB_pos + move;
                Vector2 direction = (pos - hasB_pos);
                direction = direction.normalized;
                direction *= b_distance * move.magnitude;


                transform.position = new Vector3(Repin.inst.hasBlock.m_mid_go.transform.position.x + direction.x, Repin.inst.hasBlock.m_mid_go.transform.position.y + direction.y, transform.position.z);
                }else if(LevelManager.instance.hasEyetracker)
                {
                    // With an eye tracker the cursor follows the gaze. When the block is not
                    // moving and the closest interactable is not the block's mid, the block's
                    // highlight tweens are cancelled and Update returns.
                    Vector2 e_pos = (Vector2)LevelManager.instance.camera().ScreenToWorldPoint(new Vector3(gaze.x, gaze.y));
                    gameObject.transform.position = new Vector3(e_pos.x,e_pos.y,gameObject.transform.position.z);
                    if(LevelManager.instance.hasEyetracker && !Repin.inst.block_is_moving)
                    {
                        KeyValuePair<GameObject, float> closest = LevelManager.instance.getClosestInteract(transform.position);
                        if(closest.Key == null || closest.Key.GetInstanceID() != Repin.inst.hasBlock.m_mid_go.GetInstanceID())
                        {
                            Repin.inst.hasBlock.gameObject.GetComponent<HighlightInterface>().cancelTweens();
                            
                            return;
                        }
                        m_closest_interact = Repin.inst.hasBlock.interactable;
                        if (m_closest_interact.Key == null)
                        {
                            if (ho != null)
                            {
                                ho.off();
                                ho = null;
                            }
                        }
                        else
                        {
                            highlight();
                        }
                        m_interact = new KeyValuePair<GameObject, float>(null, 0.0f);
                    }
                    else if(LevelManager.instance.hasEyetracker)
                    {
                        Repin.inst.hasBlock.gameObject.GetComponent<HighlightInterface>().cancelTweens();
                    }
                }

                return;
            }
        }
        // A movable object ties the cursor to its interactive point the same way, with radius 1.2
        // and no OSF check.
        if (Repin.inst.moveAble != null)
        {
            Vector2 hasB_pos = new Vector2(Repin.inst.moveAble.interactive_point.transform.position.x, Repin.inst.moveAble.interactive_point.transform.position.y);
            float b_distance = 1.2f;

            Vector2 pos = hasB_pos + move;
            Vector2 direction = (pos - hasB_pos);
            direction = direction.normalized;
            direction *= b_distance * move.magnitude;

            transform.position = new Vector3(Repin.inst.moveAble.interactive_point.transform.position.x + direction.x, Repin.inst.moveAble.interactive_point.transform.position.y + direction.y, transform.position.z);

			return;
        }
        else
        {
            // OSF playback drops any highlight.
            if(LevelManager.instance.isOsfPlaying() && ho!=null)
            {
                ho.off();
                ho = null;
            }
        }

        // Repin itself is highlighted while Activate is held and nothing else is.
        if (ho == null && PavilionInput.Activate.IsPressed)
        {
            GameObject repinGO = GameObject.FindWithTag("Repin");
            repinGO.GetComponent<RepinWalk>().highlight(true);
        }
        else if (GameObject.FindWithTag("Repin") != null)
        {
            GameObject repinGO = GameObject.FindWithTag("Repin");
            repinGO.GetComponent<RepinWalk>().highlight(false);
        }

			// Free movement runs when the stick moved or a refresh is forced and the cursor is
			// inside the cursor rect, or always in input mode 2, but never while LevelManager
			// locks the cursor.
			if ((((move.magnitude > 0f || forceUpdateCursor) && insideScreen() == "inside") || LevelManager.instance.input_mode == 2) && !LevelManager.instance.cursor_is_locked)
        {
                forceUpdateCursor = false;
                resetCursorColor();
                for (int i = 0; i < LevelManager.instance.m_wind_physics.Count; i++)
                {
                    WindTree w = LevelManager.instance.m_wind_physics[i];
                    if (foot_collider.OverlapPoint(new Vector2(w.transform.position.x, w.transform.position.y)))
                    {
                        w.hit("mouse");
                    }
                }
                for (int i = 0; i < LevelManager.instance.flowers.Count; i++)
                {
                    Flower f = LevelManager.instance.flowers[i];
                    f.checkHit(new Vector2(transform.position.x, transform.position.y));
                }
                if (drag_tween != null)
                {
                    drag_tween.Kill(false);
                    drag_tween = null;
                }

                foreach (CursorChild c in m_cursor_sprites)
                {
                    c.unHoover();
                }

                toBack = false;
                toCenter = false;
                toDistance = false;

                Vector2 cursorWorldPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
                // Worked step: a full stick of magnitude 1 becomes 0.01 and speed becomes 800 ×
                // 0.01 = 8. At 60 frames a second the target then lies about 0.01 + 0.133 world
                // units ahead along the stick.
                move = new Vector2(move.x * 0.01f, move.y * 0.01f);

                Vector2 moveTo = cursorWorldPos + move;
                Vector2 direction = (moveTo - cursorWorldPos).normalized;
                float speed = 800.0f * move.magnitude;
                old_directon = direction;
                direction = direction * Time.deltaTime * speed;
                moveTo += direction;

                float b_left = LevelManager.instance.camera().screen_bound_left;
                float b_right = LevelManager.instance.camera().screen_bound_right;
                float b_top = LevelManager.instance.camera().screen_bound_top;
                float b_bottom = LevelManager.instance.camera().screen_bound_bottom;

                // A locked or unmovable camera zeroes the margins, so the cursor may reach the
                // screen edge.
                if (LevelManager.instance.cameraLocked || !LevelManager.instance.canMoveCamera)
                {
                    b_bottom = b_left = b_right = b_top = 0.0f;
                }
                // Each axis moves only if the target's screen point stays inside the margin on the
                // side it is heading toward; a zero stick component leaves that axis alone.
                Vector3 vec = LevelManager.instance.camera().WorldToScreenPoint(new Vector3(moveTo.x, moveTo.y, gameObject.transform.position.z));

                //outside from left bound
                if (move.x < 0 && vec.x > b_left)
                {
                    gameObject.transform.position = new Vector3(moveTo.x, gameObject.transform.position.y, gameObject.transform.position.z);
                }
                //outside from right bound
                else if (move.x > 0 && vec.x < LevelManager.instance.camera().raw_camera().pixelWidth - b_right)
                {
                    gameObject.transform.position = new Vector3(moveTo.x, gameObject.transform.position.y, gameObject.transform.position.z);
                }

                //outside from bottom bound
                if (move.y < 0 && vec.y > b_bottom)
                {
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, moveTo.y, gameObject.transform.position.z);
                }
                // outside from top bound
                else if (move.y > 0 && vec.y < LevelManager.instance.camera().raw_camera().pixelHeight - b_top)
                {
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, moveTo.y, gameObject.transform.position.z);
                }

                // Saved so the idle branch can keep drifting at this speed.
                old_speed = speed;
            
            // Refreshing the highlight here also sets forceUpdateCursor to true, so it is cleared
            // again afterwards; the stick branch then runs on the next frame only with stick input.
            updateHighlight();
            forceUpdateCursor = false;
        }else if(LevelManager.instance.hasEyetracker && gaze.magnitude >0)
		{
			Vector2 pos = (Vector2)LevelManager.instance.camera().ScreenToWorldPoint(new Vector3(gaze.x, gaze.y));
			gameObject.transform.position = new Vector3(pos.x,pos.y,gameObject.transform.position.z);
			m_closest_interact = LevelManager.instance.getClosestInteract(transform.position);
			if (m_closest_interact.Key == null)
			{
				if (ho != null)
				{
					ho.off();
					ho = null;
				}
			}else 
			{
				highlight();
			}
			m_interact = new KeyValuePair<GameObject, float>(null, 0.0f);
		}
        else
        {
			// With no override, the cursor settles on the closest interactable once one is found,
			// and otherwise drifts along the last stick direction.
			if(m_interact_override.Key == null)
			{
					
				KeyValuePair<GameObject,float> go = LevelManager.instance.getClosestInteract(transform.position);
				if(go.Key != null && m_interact.Key == null)
				{
					m_interact = m_closest_interact = go;

					highlight();
				}else
                {
                    if ((old_directon.x != 1337f && old_directon.y != 1337f))
                    {
                        Vector2 position = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
                        // Each axis drifts only if the drifted point stays on screen.
                        Vector2 dragPos = old_directon * Time.deltaTime * old_speed;                        
                        Vector3 vec = LevelManager.instance.camera().WorldToScreenPoint(new Vector3(gameObject.transform.position.x + dragPos.x, gameObject.transform.position.y + dragPos.y, gameObject.transform.position.z));
                        //outside from left bound
                        if (vec.x > 0 && vec.x < LevelManager.instance.camera().raw_camera().pixelWidth)
                        {
                            gameObject.transform.position = new Vector3(gameObject.transform.position.x + dragPos.x, gameObject.transform.position.y, gameObject.transform.position.z);
                        }

                        //outside from bottom bound
                        if (vec.y > 0 && vec.y < LevelManager.instance.camera().raw_camera().pixelHeight)
                        {
                            gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + dragPos.y, gameObject.transform.position.z);
                        }
                        if (drag_tween == null)
                        {
                            // A zero-length tween drives old_speed to zero and calls completeDrag,
                            // which resets old_directon, so the drift stops once DOTween runs it.
                            drag_tween = DOTween.To(() => old_speed, x => old_speed = x, 0f, 0f).OnComplete(completeDrag);
                        }

                    }
                }
			}else if(toDistance || LevelManager.instance.isInteractableWithinReach(m_interact_override, transform.position))
			{
				m_interact = m_interact_override;
			}

            // Since zeroVector is always zero, this holds whenever m_interact has an object. The
            // drag then stops, the cursor leaves the camera parent keeping its world position, and
            // every child hovers the object.
            if ((zeroVector.magnitude < 0.1f && m_interact.Key != null) || m_interact.Key != null )
            {
				completeDrag();
                gameObject.transform.parent = null;
                if (m_cursor_sprites.Count > 0)
                {
                    foreach (CursorChild c in m_cursor_sprites)
                    {
                        c.hooverObject(m_interact.Key);
                    }
                }
            }
            else
            {
                // With nothing to settle on, the highlight goes off and m_interact is emptied.
                if (ho != null)
                {
                    ho.off();
                    ho = null;
                }

                m_interact = new KeyValuePair<GameObject, float>(null, 0.0f);
            }
        }
    }
}

// namespace named by the using above; nothing from it is used yet
namespace PavilionExtensions { }
