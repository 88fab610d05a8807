/*
 * Fades the colour grade in as the LevelManager object nears the end marker: blend is 1 minus
 * distance over the start-to-end distance. Example: total 10 and distance 4 give 0.6. Outside that
 * radius the blend keeps its last value.
 */
using UnityEngine;

public class ColorGradeTween : MonoBehaviour {

    public GameObject start;
    public GameObject end;

    public Vector2 end_pos = new Vector2();
    public float total_distance = 0.0f;

	private void Start () {
        end_pos = new Vector2(end.transform.position.x, end.transform.position.y);
        total_distance = Vector2.Distance(new Vector2(start.transform.position.x, start.transform.position.y), end_pos);

        LevelManager.instance.amplify_color.BlendAmount = 0.0001f;
    }
	
	private void Update () {

        var dist = Vector2.Distance(new Vector2(LevelManager.instance.transform.position.x, LevelManager.instance.transform.position.y), end_pos);
        if (dist <= total_distance && dist >= 0)
        {
            float current_blend = Mathf.Clamp(1.0f - dist / total_distance, 0, 1);
            LevelManager.instance.amplify_color.BlendAmount = current_blend;
        }
    }
}
