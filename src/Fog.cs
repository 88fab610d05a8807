/*
 * Logs a message when the component starts and then calls moveLeft. time and distance are public
 * inspector values, with defaults of 1200 and 2000.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class Fog : MonoBehaviour {

    private void Start()
    {
        Debug.Log("Starting fog");
        moveLeft();
    }

    public float time = 1200.0f;
    public float distance = 2000.0f;

    public void moveLeft()
    {
    }

    public void moveRight()
    {
    }

}
