/*
 * Turns a piece of furniture into a grid-bound object the player selects and pushes one tile at a
 * time. Start registers it for interaction and reserves its starting tiles through markTiles.
 * Update toggles selection on the activate input and, while selected and idle, calls the
 * parameterless moveShelf, which maps stick or arrow input to one of four grid steps. The
 * four-argument moveShelf reserves the target tiles and tweens the object there, and endShelfMove
 * then chains the next step or, once movement stops, may send Repin toward the nearest waypoint.
 * The static runningForSign flag is shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class BookShelf : MoveAble {
    
    /// <summary>
    /// Tile name looked up in Start; if no tile matches, current_tile stays null and moveShelf
    /// refuses to move.
    /// </summary>
    public string start_tile = string.Empty;
    public List<Book> books = new List<Book>();
    public bool canMove = true;
    public float interact_distance = 220f;
    
    private Tile lastSignTile;
    
    /// <summary>
    /// For non-table shelves, picks the footprint axis in markTiles and which input angles move the
    /// shelf in moveShelf.
    /// </summary>
    public bool flipped = false;
	
	public Tile current_tile;
    /// <summary>
    /// Tiles this shelf currently reserves by setting DISABLED; markTiles replaces the whole set on
    /// each successful move.
    /// </summary>
    public List<Tile> marked_tiles = new List<Tile>();
    /// <summary>
    /// When set to "up", "right", "left" or "down", moveShelf takes that direction whatever the
    /// input angle; a blocked move clears it.
    /// </summary>
    private string auto_move = string.Empty;
    
    /// <summary>
    /// Selects which arrow sprite the four-argument moveShelf shows.
    /// </summary>
    private string direction = string.Empty;
    
    /// <summary>
    /// A table has a 2x2 footprint and can move along both grid axes, while a shelf moves only
    /// along its own axis.
    /// </summary>
    public bool table;
    
    /// <summary>
    /// Number of neighbour tiles reserved beside the middle tile; Start lowers it to 1 for a half
    /// shelf.
    /// </summary>
    private int size = 2;

	
	public tk2dSpriteAnimator up_dir;
	public tk2dSpriteAnimator down_dir;
	public tk2dSpriteAnimator right_dir;
	public tk2dSpriteAnimator left_dir;

	public PortalApartment portal_apartment;
    public tk2dSprite sign;
    /// <summary>
    /// Filled lazily in Update and searched for the waypoint closest to the shelf.
    /// </summary>
    private List<Tile> waypoints = new List<Tile>();

    public ApartmentPortal portal;
    
    public HighlightInterface highlightInterface;
    public tk2dSprite highlight_sprite;
    public tk2dSprite highlight_goldbars;
    public bool isMoving = false;
    public bool isHalf = false;
    /// <summary>
    /// Flipped by toggleDisable (the Fade callback); while true the activate input is ignored.
    /// </summary>
    private bool isDisable = false;
    
    public bool selected = false;
    /// <summary>
    /// True at the start of a push; when the four-argument moveShelf finds a reachable waypoint it
    /// turns false, and endShelfMove then walks Repin at once instead of after a delay.
    /// </summary>
    private bool firstMove = true;
    
    public string bookshelf_id = string.Empty;
    
    private Tile closest_tile;
    /// <summary>
    /// Tile before the latest move; Update compares it with current_tile so Repin is turned to face
    /// the shelf once per move.
    /// </summary>
    private Tile last_checked_tile;
    
    /// <summary>
    /// Set by disable(); nothing in this class clears it, and it cuts Update short every frame.
    /// </summary>
    private bool isDisabled = false;

    /// <summary>
    /// Camera-follow tween from selection; while it is non-null Update does not move the shelf, so
    /// the camera pans first.
    /// </summary>
    private Tweener moveTween;
    /// <summary>
    /// When set, the next endShelfMove stops the push and calls disable.
    /// </summary>
    public bool forceDisable;

	void Start () {
        // A half shelf reserves only one neighbour tile.
        if (isHalf == true)
        {
            size = 1;
        }
        gameObject.AddComponent<HighlightableObject>();
        highlightInterface = gameObject.AddComponent<HighlightInterface>();
        highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_sprite, 0.25f));
        interactive_point = gameObject;
        // Registers the object with its reach so LevelManager can offer it for interaction.
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(interactive_point, interact_distance), gameObject);
        portal = FindObjectOfType<ApartmentPortal>() as ApartmentPortal;
        current_tile = LevelManager.instance.getCurrentLevel().tileFromName(start_tile, string.Empty);
        
        if (current_tile != null) {
            // Reserves the starting footprint, and the z value comes from the tile for depth
            // sorting.
            markTiles(current_tile);
            transform.position = new Vector3(transform.position.x, transform.position.y, current_tile.z_value);
        }
        Fade fade = GetComponent<Fade>();
        if (fade != null) {
            // The fade's completion toggles the disabled state instead of returning.
            fade.callback = toggleDisable;
            fade.shouldReturnOnCallback = false;
        }
        
        if (!canMove) {
            // Inverts canHighlight, so an immovable shelf starts with the opposite highlight state
            // from a movable one.
            highlightInterface.canHighlight = !highlightInterface.canHighlight;
        }
	}
    
    /// <summary>
    /// Animates every book, pins z to -0.1, blocks movement and highlighting, and deselects without
    /// the highlight fade-in.
    /// </summary>
    public void disable() {
        isDisabled = true;
        foreach (Book book in books) {
            book.startAnimation();
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, -0.1f);
        canMove = false;
        if (selected) {
            toggleActivate(false);
        }
        highlightInterface.canHighlight = false;
    }
    
    public void toggleCanMove() {
        highlightInterface.canHighlight = !highlightInterface.canHighlight;
        canMove = !canMove;
    }
    
    /// <summary>
    /// Fades the highlight sprite out on every call, deselects if needed, and flips isDisable and
    /// canHighlight together.
    /// </summary>
    public void toggleDisable() {
        DOTween.To(()=> highlight_sprite.color, x=> highlight_sprite.color = x, new Color(highlight_sprite.color.r, highlight_sprite.color.g, highlight_sprite.color.b, 0f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
        if (selected) {
            toggleActivate(false);
        }
        isDisable = !isDisable;
        highlightInterface.canHighlight = !highlightInterface.canHighlight;
    }
    
	void Update () {
        // A disabled shelf keeps z pinned at -0.1 each frame and skips all other logic.
        if (isDisabled) {
            transform.position = new Vector3(transform.position.x, transform.position.y, -0.1f);
            return;
        }
        if (waypoints.Count == 0) {
            // Retried every frame until the level returns at least one waypoint.
            waypoints = LevelManager.instance.getCurrentLevel().tilesFromName ("waypoint", true);
        }
        // While the portal is starting, a highlighted shelf drops its selection, restores the
        // cursor and releases the camera; nothing else runs.
        if (portal != null && portal.isStarting) {
            if (highlightInterface.isHighlighted) {
                selected = false;
                if (!LevelManager.instance.hasEyetracker) {
                    LevelManager.instance.m_cursor.PlayActive();
                }
                LevelManager.instance.camera().followObject(null, false, 1f);
                Repin.inst.moveAble = null;
            }
            return;
        }
		if (canMove && !isDisable && highlightInterface.isHighlighted && PavilionInput.Activate.WasPressed)
        {
			toggleActivate();
		}
        if (moveTween != null) {
            // An elapsed percentage of 0 clears the tween, which unblocks moveShelf below.
            if (moveTween.ElapsedPercentage(true) == 0f) {
                moveTween = null;
            }
        }
        // Polls input for the next step only when no move tween is running and the camera-follow
        // tween is gone.
        if (selected && !isMoving && moveTween == null) {
			moveShelf();
		}
        // After a move, an idle Repin turns toward the shelf tile: larger x mirrors him (scale
        // -1), smaller x does not, larger y plays IdleAnimation and smaller y IdleBackAnimation.
        // If either coordinate is equal, nothing changes.
        if (!runningForSign && Repin.inst.repin_walk.m_repin_animation.isIdling() && last_checked_tile != null && current_tile.index != last_checked_tile.index) {
            last_checked_tile = current_tile;
            Vector3 p1 = Repin.inst.repin_walk.transform.position;
            Vector2 p2 = current_tile.tile_data.position;
            
            if (p2.x > p1.x && p2.y > p1.y) {
                Repin.inst.repin_walk.transform.localScale = new Vector3(-1f, 1f, 1f);
                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation(Repin.inst.repin_walk.m_repin_animation.IdleAnimation, false);
            }
            else if (p2.x > p1.x && p2.y < p1.y) {
                Repin.inst.repin_walk.transform.localScale = new Vector3(-1f, 1f, 1f);
                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation(Repin.inst.repin_walk.m_repin_animation.IdleBackAnimation, false);
            }
            else if (p2.x < p1.x && p2.y > p1.y) {
                Repin.inst.repin_walk.transform.localScale = new Vector3(1f, 1f, 1f);
                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation(Repin.inst.repin_walk.m_repin_animation.IdleAnimation, false);
            }
            else if (p2.x < p1.x && p2.y < p1.y) {
                Repin.inst.repin_walk.transform.localScale = new Vector3(1f, 1f, 1f);
                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation(Repin.inst.repin_walk.m_repin_animation.IdleBackAnimation, false);
            }
        }
        // While the sign is mostly visible (alpha above 0.9) and Repin is idle, the
        // nearest-waypoint search runs once for each new tile Repin stands on.
        if (!runningForSign && sign != null) {
            if (sign.color.a > 0.9f && Repin.inst.repin_walk.m_repin_animation.isIdling()) {
                if (lastSignTile == null || lastSignTile.index != Repin.inst.onTile.index) {
                    lastSignTile = Repin.inst.onTile;
                    closest_tile = null;
                    float shortest_length = 0;
                    for (int j = 0; j < waypoints.Count; j++) {
                        Tile a_tile = waypoints[j];
                        float l = LevelManager.instance.getCurrentLevel().lengthToTile(a_tile, true, current_tile);
                        // Path lengths of 0 or less are skipped, and the tile name must contain
                        // "waypoint".
                        if (l > 0 && a_tile.tile_data.name.Contains("waypoint")) {
                            if (closest_tile == null || l < shortest_length) {
                                shortest_length = l;
                                closest_tile = a_tile;
                            }
                        }
                    }
                    if (closest_tile != null && closest_tile.tile_data.tile_index != Repin.inst.onTile.tile_data.tile_index) {
                        float current_length = LevelManager.instance.getCurrentLevel().lengthToTile(closest_tile, true);
                        // Repin walks only when his own path length to the waypoint is above 0 and
                        // below 13; runningForSign then suppresses this block and the facing
                        // logic.
                        if (current_length > 0f && current_length < 13f) {
                            LevelManager.instance.walkTo(closest_tile, true);
                            Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                            runningForSign = true;
                        }
                        else {
                            closest_tile = null;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Shared by all shelves; set when Repin is sent toward a waypoint for the sign, and cleared
    /// when a move fades a visible sign out.
    /// </summary>
    public static bool runningForSign = false;

	/// <summary>
	/// Flips selection; callers pass a_highlight false to skip fading the highlight sprite.
	/// </summary>
	public void toggleActivate(bool a_highlight = true) {
        firstMove = true;
		selected = !selected;
        if (selected) {
            DOTween.To(()=> highlight_goldbars.color, x=> highlight_goldbars.color = x, new Color(highlight_goldbars.color.r, highlight_goldbars.color.g, highlight_goldbars.color.b, 1f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
            if (a_highlight) {
                DOTween.To(()=> highlight_sprite.color, x=> highlight_sprite.color = x, new Color(highlight_sprite.color.r, highlight_sprite.color.g, highlight_sprite.color.b, 0f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
            }
            LevelManager.instance.m_cursor.activePS().Stop();
            // The returned tween is kept so Update holds movement until the camera pan settles.
            moveTween = LevelManager.instance.camera().followObject(gameObject, false, 1f);

            // Tells Repin which object is being moved; deselection sets it back to null.
            Repin.inst.moveAble = this;
        } else {
            if (!LevelManager.instance.hasEyetracker) {
                LevelManager.instance.m_cursor.PlayActive();
            }
            // All arrow sprites are hidden on deselect; left_dir and right_dir may be unassigned.
            up_dir.Sprite.color = new Color(1f, 1f, 1f, 0f);
            down_dir.Sprite.color = new Color(1f, 1f, 1f, 0f);
            if (left_dir != null) {
                left_dir.Sprite.color = new Color(1f, 1f, 1f, 0f);
            }
            if (right_dir != null) {
                right_dir.Sprite.color = new Color(1f, 1f, 1f, 0f);
            }

            if (a_highlight) {
                DOTween.To(()=> highlight_sprite.color, x=> highlight_sprite.color = x, new Color(highlight_sprite.color.r, highlight_sprite.color.g, highlight_sprite.color.b, 1f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
            }
            DOTween.To(()=> highlight_goldbars.color, x=> highlight_goldbars.color = x, new Color(highlight_goldbars.color.r, highlight_goldbars.color.g, highlight_goldbars.color.b, 0f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
            LevelManager.instance.camera().followObject(null, false, 1f);
            Repin.inst.moveAble = null;
        }
	}
	
	/// <summary>
	/// Takes a grid-index offset and the matching world offset; returns false if the shelf is
	/// unselected, has no tile, or the target footprint is blocked.
	/// </summary>
	private bool moveShelf(int a_index_x, int a_index_y, float a_move_x, float a_move_y) {
		if (!selected || current_tile == null) return false;
		
		Tile new_tile = LevelManager.instance.getCurrentLevel().getTileAt(current_tile.xIndex() + a_index_x, current_tile.yIndex() + a_index_y, current_tile.tile_data.layer);
        
        // Arrows are reset and the current direction's arrow shown before the tile check, so it
        // also shows on a blocked step.
        up_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
        down_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
        if (left_dir != null) {
            left_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
        }
        if (right_dir != null) {
            right_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
        }

        if (direction == "up") {
			up_dir.Sprite.color = new Color (1f, 1f, 1f, 1f);
		}
        if (direction == "down") {
			down_dir.Sprite.color = new Color (1f, 1f, 1f, 1f);
		}
        if (direction == "left") {
			left_dir.Sprite.color = new Color (1f, 1f, 1f, 1f);
		}
        if (direction == "right") {
			right_dir.Sprite.color = new Color (1f, 1f, 1f, 1f);
		}
        // markTiles both checks and reserves the new footprint; on failure the old reservation
        // stays.
        if (new_tile == null || !markTiles(new_tile)) {
            auto_move = string.Empty;
            return false;
        }
        last_checked_tile = current_tile;
        current_tile = new_tile;
        isMoving = true;
		
        float time = 0.6f;
		
        // Entering a tile whose message contains "showSign" fades the sign's sprites in; any other
        // tile fades a visible sign out.
        if (current_tile.tile_data.message.Contains("showSign") && sign != null) {
            var a = sign.GetComponentsInChildren<tk2dSprite>();
            foreach (var sprt in a) {
                DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(1f, 1f, 1f, 1f), 1f);
            }
        }
        else if (sign != null) {
            Color c = sign.color;
            if (c.a > 0f) {
                runningForSign = false;
                var a = sign.GetComponentsInChildren<tk2dSprite>();
                foreach (var sprt in a) {
                    DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(1f, 1f, 1f, 0f), 1f);
                }
            }
        }
        
        // On the first step of a push: a running Repin is told to stop; otherwise the nearest
        // reachable waypoint is found, and if it is within range firstMove turns false.
        if (firstMove && !runningForSign) {
            if (Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Run")) {
                Repin.inst.shouldStop = true;
            }
            else {
                // A table's own tiles are freed during the search so paths through its footprint
                // count, then reserved again.
                if (table) {
                    for (int i = 0; i < marked_tiles.Count; i++) {
                        marked_tiles[i].DISABLED = false;
                    }
                }
                closest_tile = null;
                float shortest_length = 0;
                for (int j = 0; j < waypoints.Count; j++) {
                    Tile a_tile = waypoints[j];
                    float l = LevelManager.instance.getCurrentLevel().lengthToTile(a_tile, true, current_tile);
                    if (l > 0 && a_tile.tile_data.name.Contains("waypoint")) {
                        if (closest_tile == null || l < shortest_length) {
                            shortest_length = l;
                            closest_tile = a_tile;
                        }
                    }
                }
                if (table) {
                    for (int i = 0; i < marked_tiles.Count; i++) {
                        marked_tiles[i].DISABLED = true;
                    }
                }
                if (!Repin.inst.repin_walk.dontUpdate && closest_tile != null && closest_tile.tile_data.tile_index != Repin.inst.onTile.tile_data.tile_index) {
                    float current_length = LevelManager.instance.getCurrentLevel().lengthToTile(closest_tile, true);
                    if (current_length > 0f && current_length < 13f) {
                        firstMove = false;
                    }
                    else {
                        Repin.inst.shouldStop = false;
                    }
                }
            }
        }

		LevelManager.instance.playSound("furniture_drag", null, 0f);
        LevelManager.instance.FadeSoundGroupToVolume("furniture_drag", 0.4f, 0.2f);
        
		// Slides the object by the world offset over 0.6 s with the new tile's z, then
		// endShelfMove chains the next step.
		base.gameObject.transform.DOMove(new Vector3(base.gameObject.transform.position.x + a_move_x, base.gameObject.transform.position.y + a_move_y, new_tile.z_value), time).SetEase(DG.Tweening.Ease.Linear).OnComplete(endShelfMove);
		return true;
	}
	
	/// <summary>
	/// Turns stick or arrow-key input into an angle and then into one grid step; returns whether a
	/// move started.
	/// </summary>
	private bool moveShelf() {
		
		float angle = 0;
		Vector2 axis = PavilionInput.Stick.Value;
		var keys = PavilionInput.pushedArrowKeys();
		if (keys != string.Empty) {
			Debug.Log(keys);
			// Two-key combinations are tested before single keys, so each diagonal pair maps to
			// one cardinal degree, such as Up+Right to UpDegree.
			if (keys.Contains("Up") && keys.Contains("Right")) {
				angle = PavilionInput.UpDegree;
			}
			else if (keys.Contains("Down") && keys.Contains("Left")) {
				angle = PavilionInput.DownDegree;
			}
			else if (keys.Contains("Left") && keys.Contains("Up")) {
				angle = PavilionInput.LeftDegree;
			}
			else if (keys.Contains("Right") && keys.Contains("Down")) {
				angle = PavilionInput.RightDegree;
			}
			else if (keys.Contains("Up")) {
				angle = PavilionInput.UpDegree;
			}
			else if (keys.Contains("Down")) {
				angle = PavilionInput.DownDegree;
			}
			else if (keys.Contains("Left")) {
				angle = PavilionInput.LeftDegree;
			}
			else if (keys.Contains("Right")) {
				angle = PavilionInput.RightDegree;
			}
		}
		// With no keys and the stick under 0.9 magnitude, the arrows are hidden and no move
		// happens.
		if (axis.magnitude < 0.9f && keys == string.Empty) {
			up_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
			down_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
            if (left_dir != null) {
                left_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
            }
            if (right_dir != null) {
                right_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
            }
            if (direction == "up") {
				up_dir.Sprite.color = new Color (1f, 1f, 1f, 0f);
			}
			return false;
		}
		if (keys == string.Empty) {
			// Atan2(x, y) gives clockwise degrees from straight up: axis (1,0) gives 90 and (0,-1)
			// gives 180.
			angle = Mathf.Atan2(axis.x, axis.y)*180/Mathf.PI;
		}
        
		// One grid step moves 64 units across and 32 units up, both scaled by RESOLUTION_FIX and
		// 0.01.
		float cardinal_distance_x = 64f * TileData.RESOLUTION_FIX * (float)0.01;
		float cardinal_distance_y = 32f * TileData.RESOLUTION_FIX * (float)0.01;
		
		// Ranges overlap by a degree and are tested in order. A non-flipped shelf moves only along
		// x and a flipped one only along y. For example, angle 0 on a non-flipped shelf fails the
		// first test and the second, then matches the third, a step to x-1.
		if ((angle > -1 && angle < 91 && auto_move == string.Empty && (flipped || table)) || auto_move == "up") {
			direction = "up";
			return moveShelf(0, 1, cardinal_distance_x, cardinal_distance_y);
		}
		else if ((angle < 181 && angle > 89 && auto_move == string.Empty && (!flipped || table)) || auto_move == "right") {
			// Shelves show the up arrow for this step; tables show the left one.
			direction = "up";
            if (table) {
                direction = "left";
            }
			return moveShelf(1, 0, cardinal_distance_x, -cardinal_distance_y);
		}
		else if ((angle > -91 && angle < 1 && auto_move == string.Empty && (!flipped || table)) || auto_move == "left") {
			direction = "down";
            if (table) {
                direction = "right";
            }
			return moveShelf(-1, 0, -cardinal_distance_x, cardinal_distance_y);
		}
		else if ((angle > -181 && angle < -89 && auto_move == string.Empty && (flipped || table)) || auto_move == "down") {
			direction = "down";
			return moveShelf(0, -1, -cardinal_distance_x, -cardinal_distance_y);
		}
		return false;
	}
	/// <summary>
	/// The next step is tried first, and a push continues while input is held. When it stops, the
	/// sound fades, the portal checks its result, and Repin may head to the nearest waypoint.
	/// </summary>
	private void endShelfMove() {
        if (forceDisable || !moveShelf() || !selected) {
            LevelManager.instance.fadeOutAllOfSound("furniture_drag", 0.5f);
            isMoving = false;
            if (portal_apartment != null) {
                portal_apartment.checkResult();
            }
            if (forceDisable) {
                disable();
            }
            // No waypoint walk when Repin may not go to one, is already heading for the sign, or
            // the portal has started.
            if (!Repin.inst.canGoToWaypoint || runningForSign || (portal_apartment != null && portal_apartment.started)) return;
            if (table) {
                for (int i = 0; i < marked_tiles.Count; i++) {
                    marked_tiles[i].DISABLED = false;
                }
            }
            closest_tile = null;
            float shortest_length = 0;
            for (int j = 0; j < waypoints.Count; j++) {
                Tile a_tile = waypoints[j];
                float l = LevelManager.instance.getCurrentLevel().lengthToTile(a_tile, true, current_tile);
                if (l > 0 && a_tile.tile_data.name.Contains("waypoint")) {
                    if (closest_tile == null || l < shortest_length) {
                        shortest_length = l;
                        closest_tile = a_tile;
                    }
                }
            }
            if (table) {
                for (int i = 0; i < marked_tiles.Count; i++) {
                    marked_tiles[i].DISABLED = true;
                }
            }
            if (!Repin.inst.repin_walk.dontUpdate && closest_tile != null && closest_tile.tile_data.tile_index != Repin.inst.onTile.tile_data.tile_index) {
                float current_length = LevelManager.instance.getCurrentLevel().lengthToTile(closest_tile, true);
                if (current_length > 0f && current_length < 13f) {
                    // Without a waypoint found during the push, the walk starts after 0.83 s
                    // through runToClosestTile; otherwise it starts now.
                    if (firstMove) {
                        base.Invoke("runToClosestTile", 0.83f);
                    }
                    else {
                        LevelManager.instance.walkTo(closest_tile, true);
                        Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                    }
                }
                else {
                    closest_tile = null;
                }
            }
            firstMove = true;
        }
    }

	/// <summary>
	/// Invoked by name from endShelfMove, and walks to whatever closest_tile holds when it runs.
	/// </summary>
	public void runToClosestTile() {
		LevelManager.instance.walkTo(closest_tile, true);
		Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
	}
	
	/// <summary>
	/// Frees the current footprint first, so a one-tile move may overlap old tiles. It then checks
	/// the new footprint and restores the old one if any tile is missing or disabled.
	/// </summary>
	public bool markTiles(Tile a_mid_tile) {
		for (int i = 0; i < marked_tiles.Count; i++) {
			Tile a_tile = marked_tiles[i];
			a_tile.DISABLED = false;
		}
        if (a_mid_tile.DISABLED) {
            for (int i = 0; i < marked_tiles.Count; i++) {
                Tile a_tile = marked_tiles[i];
                a_tile.DISABLED = true;
            }
            return false;
        }
        List<Tile> temp_tiles = new List<Tile>();
		temp_tiles.Add(a_mid_tile);
        // Table footprint is a 2x2 block: the middle tile and the tiles at (x,y+1), (x-1,y+1) and
        // (x-1,y).
        if (table) {
            List<Tile> marked = new List<Tile>();
            marked.Add(LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x, (int)a_mid_tile.tile_data.tile_index.y+1));
            marked.Add(LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x-1, (int)a_mid_tile.tile_data.tile_index.y+1));
            marked.Add(LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x-1, (int)a_mid_tile.tile_data.tile_index.y));
            for (int i = 0; i < marked.Count; i++) {
                Tile a_tile = marked[i];
                if (a_tile != null && !a_tile.DISABLED) {
                    temp_tiles.Add(a_tile);
                } else {
                    for (int j = 0; j < marked_tiles.Count; j++) {
                        Tile c_tile = marked_tiles[j];
                        c_tile.DISABLED = true;
                    }
                    return false;
                }
            }
        }
		else if (!table && !flipped) {
			for (int i = 0; i < size; i++) {
				Tile a_tile = null;
				if (i == 0) {
					a_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x+1, (int)a_mid_tile.tile_data.tile_index.y);
				}
				else {
					a_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x-1, (int)a_mid_tile.tile_data.tile_index.y);
				}
                if (a_tile != null && !a_tile.DISABLED) {
					temp_tiles.Add(a_tile);
				}
				else {
					for (int j = 0; j < marked_tiles.Count; j++) {
						Tile c_tile = marked_tiles[j];
						c_tile.DISABLED = true;
					}
					return false;
				}
			}
		}
		else if (!table) {
			for (int i = 0; i < size; i++) {
				Tile a_tile = null;
				if (i == 0) {
					a_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x, (int)a_mid_tile.tile_data.tile_index.y+1);
				}
				else {
					a_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_mid_tile.tile_data.tile_index.x, (int)a_mid_tile.tile_data.tile_index.y-1);
				}
                if (a_tile != null && !a_tile.DISABLED) {
					temp_tiles.Add(a_tile);
				}
				else {
					for (int j = 0; j < marked_tiles.Count; j++) {
						Tile c_tile = marked_tiles[j];
						c_tile.DISABLED = true;
					}
					return false;
				}
			}
		}
		// Only a fully free footprint replaces and reserves marked_tiles.
		marked_tiles.Clear();
		marked_tiles.AddRange(temp_tiles);
		for (int i = 0; i < marked_tiles.Count; i++) {
			Tile a_tile = marked_tiles[i];
			a_tile.DISABLED = true;
		}
        return true;
	}
}
