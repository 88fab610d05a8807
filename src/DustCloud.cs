/*
 * On Start, moves the object once by the same random amount, 0 to 600, on both x and y. For
 * example, 200 gives (x+200, y+200).
 */
using UnityEngine; 
using DG.Tweening;

public class DustCloud : MonoBehaviour
{
    Vector2 start_pos = new Vector2(0,0);

	void Start () 
	{
        start_pos = new Vector2(transform.position.x,transform.position.y);
        move();
    }

    void move()
    {
        float _rand = Random.Range(0f,600f);

        transform.position = new Vector3(start_pos.x + _rand,start_pos.y + _rand,transform.position.z);
    }

    void Update()
    {

    }
}
