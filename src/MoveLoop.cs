/*
 * Holds a time and a relative 2D move, but Start and Update are empty.
 */
using UnityEngine;

public class MoveLoop : MonoBehaviour
{
    //
    // Fields
    //
    public float time;

    public Vector2 relative_move = default(Vector2);

    //
    // Methods
    //
    private void Start()
    {

    }

    private void Update()
    {

    }
}
