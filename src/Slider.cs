/*
 * Draws an immediate-mode horizontal slider with a text readout, offset from position, and stores
 * the slider's result in hSliderValue every GUI pass.
 */
using UnityEngine;

public class Slider : MonoBehaviour
{
    public Vector3 position;
    public float hSliderValue;
    public float low_value;
    public float high_value = 1f;

    void OnGUI()
    {
        hSliderValue = GUI.HorizontalSlider(new Rect(position.x + 25, position.y + 25, 100, 30), hSliderValue, low_value, high_value);
        GUI.TextField(new Rect(position.x + 135, position.y + 20, 50, 20), hSliderValue.ToString());
    }
}
