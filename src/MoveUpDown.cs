/*
 * Bobs an object vertically after doMove is called. It moves up first, reverses each time the
 * distance travelled reaches move, and picks a fresh random speed of 0.05 to 0.1 units per second
 * per leg. doStop halts it and puts it back at the saved position.
 */
using DG.Tweening;
using UnityEngine;

public class MoveUpDown : MonoBehaviour
{
	public float move = 0f;

	private bool isMoving = false;

	private float startTime;

	private float moved = 0f;

	private Tweener[] tweeners = new Tweener[2];

	private bool moveUp = true;

	private Vector3 start_pos = default(Vector3);
    private Vector2 speed_val = new Vector2(0.05f, 0.1f);
    private float speed = 1;

    //
    // Methods
    //
    private void Start()
	{
		start_pos = base.transform.position;
	}

	public void doStop()//resetea posicion
	{
		isMoving = false;
		base.transform.position = start_pos;
		// A sprite that is partly transparent is made fully transparent white.
		if (base.GetComponent<tk2dSprite>().color.a < 1f)
		{
			base.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
		}
	}

	public void doMove()
	{
		// The anchor is re-captured only when idle, so repeated doMove calls mid-motion keep the
		// original start position.
		if (!isMoving)
		{
			start_pos = base.transform.position;
		}
		isMoving = true;
        startTime = Time.time;
        speed = Random.Range(speed_val.x, speed_val.y);
    }

	private void Update()
	{
		if (!isMoving)
		{
			return;
		}

   
        float val = speed * Time.deltaTime;
        moved +=val;
        if (moveUp)//up
        {
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + val, base.transform.position.z);
        }
        else//down
        {
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - val, base.transform.position.z);
        }

          // The overshoot past move is discarded when moved resets to 0, so each leg can travel
          // slightly more than move.
          if (moved >= move)
        {
            moved = 0;
            moveUp = !moveUp;
            speed = Random.Range(speed_val.x, speed_val.y);

        }

    }
}
