/*
 * Moves a tile-bound double of the hero. moveTile picks a neighbouring tile, tweens there and
 * marks it DISABLED, and Update calls completeMove to pick an idle pose once the hero's walk
 * animation is idle or at a fire. Each frame Update also checks for contact with other doubles and
 * with the hero. Start registers the object with LevelManager and records the start tile that
 * resetDarkRepin returns to.
 */
using UnityEngine;
using DG.Tweening;

public class DarkRepin : MonoBehaviour {

	public Tile m_current_tile;
	Tile m_last_tile;

	tk2dSpriteAnimator m_dark_repin;

	public Tile m_start_tile;

	public Tweener moveTween;

	public bool isAlive = true;

	// Use this for initialization
	void Start () {
	
		name = "DarkRepin";

		LevelManager.instance.m_dark_repin.Add(this);

		m_dark_repin = GetComponent<tk2dSpriteAnimator>();
		setPosition(m_current_tile);

		// Recorded after the first placement, so resetDarkRepin returns to the tile assigned
		// before Start.
		m_start_tile = m_current_tile;

		m_dark_repin.Play("RepinIdle");

	}

	public void resetDarkRepin() {

		if ( moveTween != null ) {

			moveTween.Kill(false);
			moveTween = null;

		}

		// Unblocks the tile being left before switching back to the start tile.
		m_current_tile.DISABLED = false;

		m_last_tile = null;

		m_current_tile = m_start_tile;

		setPosition( m_start_tile );


	}

	public void setPosition( Tile a_tile) {

		m_dark_repin.transform.position = new Vector3( a_tile.tile_data.position.x , a_tile.tile_data.position.y , a_tile.z_value );

	}

	public Vector2 vec2Position() {

		return new Vector3( transform.position.x , transform.position.y);

	}
	
	// Update is called once per frame
	void Update () {

		// A move counts as finished while a non-idle clip plays and the hero's walk animation is
		// idle or at a fire.
		if ( !isIdling() ) {

			if ( Repin.inst.repin_walk.m_repin_animation.isIdling() || Repin.inst.repin_walk.m_repin_animation.isAtFire() ) {

				completeMove();

			}

		}

		// If this double comes within 0.2 units of another double, both go back to their start
		// tiles.
		DarkRepin dr = LevelManager.instance.withinDarkRepin( transform.position , 0.2f , m_start_tile );

		if ( dr != null ) {

			resetDarkRepin();
			dr.resetDarkRepin();

		}

		// Contact with the hero within 0.2 units sends the hero to this double's start tile, not
		// its own.
		float dist = Vector2.Distance( vec2Position() , new Vector2( GameObject.FindGameObjectWithTag("Repin").transform.position.x , GameObject.FindGameObjectWithTag("Repin").transform.position.y ) );

		if ( dist < 0.2f ) {

			Repin.inst.repin_walk.m_repin_path.transportToTile( m_start_tile);

		}


	}

	public bool isIdling() {

		if ( m_dark_repin.CurrentClip.name == "RepinIdle" || m_dark_repin.CurrentClip.name == "RepinIdleBack" ) {
			return true;
		}

		return false;
	}

	public void kill () {

		gameObject.SetActive(false);
		m_current_tile.DISABLED = false;
		isAlive = false;


	}


	public void completeMove() {


		

		// With no previous tile, as at start or after a reset, there is no direction to face, so
		// the front idle plays.
		if ( m_last_tile == null ) {
			m_dark_repin.Play("RepinIdle");
			return;
		}

		// From index (2,3) to (1,3) x fell, so the back idle plays; from (1,3) to (2,3) x rose, so
		// the front idle plays. When both tests would match, the first branch wins.
		if ( ( m_current_tile.tile_data.tile_index.y > m_last_tile.tile_data.tile_index.y ) || ( m_current_tile.tile_data.tile_index.x < m_last_tile.tile_data.tile_index.x ) ) {

			m_dark_repin.Play("RepinIdleBack");

		} else if  ( ( m_current_tile.tile_data.tile_index.x > m_last_tile.tile_data.tile_index.x ) || ( m_current_tile.tile_data.tile_index.y < m_last_tile.tile_data.tile_index.y )  ) {
		
			m_dark_repin.Play("RepinIdle");

		}

	}

	public void moveTile( int a_x , int a_y , float a_speed , string a_animation , float a_scale ) {

		// The target stays on the current layer; a null result means no tile there, and the double
		// only settles into its idle pose.
		Tile new_tile = LevelManager.instance.getCurrentLevel().tileFromIndex( m_current_tile.xIndex() + a_x , m_current_tile.yIndex() + a_y , m_current_tile.tile_data.layer , string.Empty );

		if ( new_tile != null ) {
		
			// a_scale sets the horizontal scale, so the caller can mirror the sprite for the
			// direction of travel.
			transform.localScale = new Vector3( a_scale , transform.localScale.y);

			m_dark_repin.Play( a_animation );

			m_last_tile = m_current_tile;
	
			m_current_tile = new_tile;

			moveTween = m_dark_repin.transform.DOMove( new Vector3 ( new_tile.tile_data.position.x , new_tile.tile_data.position.y , new_tile.z_value ) , a_speed ).SetEase( Ease.Linear );

			// The target tile stays blocked until kill or resetDarkRepin clears it.
			m_current_tile.DISABLED = true;

		} else {

			completeMove();

		}


	}

}
