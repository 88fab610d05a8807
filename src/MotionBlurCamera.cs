/*
 * Its Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class MotionBlurCamera : MonoBehaviour
{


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
