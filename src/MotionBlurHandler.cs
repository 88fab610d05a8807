/*
 * Leaves a trail of fading sprite copies behind a moving rigidbody. While the object's speed
 * exceeds startSpeed, it clones its own sprite on a timer, up to maxCopies. Each clone sits
 * further back along the horizontal velocity, starts at a lower alpha, gets a stepped sorting
 * order and a FadeInTime, and is parented to this object. When the speed drops, it fades and drops
 * one copy per frame, newest first. Once none remain, it resets offset, alpha and layer.
 */
using UnityEngine;
using System.Collections.Generic;

//PONER EN EL GAMEObjecto padre eddge! no hacer detached
public class MotionBlurHandler : MonoBehaviour
{

    //
    // Fields
    //
    public tk2dSprite trailMotionSpriteObject;

    public Material fadeMaterial;

    private tk2dSprite _mySprite;

    private float _timer;

    private bool _createNow;

    private int _currentCopies;

    private int _currentLayer;

    private Vector3 _currentOffset;

    private List<GameObject> _copyList;

    public bool front = true;

    public float startSpeed = 0.005f;

    public float copyFadeTime = 0.1f;

    public float maxCopies = 5f;

    public float offsetCopies = 0.01f;

    public float timeBetweenCopies = 0.02f;

    public float initAlpha = 0.5f;

    public float alphaOffset = 0.15f;

    private float _currentAlpha = 1f;

    //
    // Methods
    //
    private void Start()
    {
        _copyList = new List<GameObject>();
        _currentOffset = Vector3.zero;
        _currentAlpha = initAlpha;
        _mySprite = GetComponent<tk2dSprite>();
    }

    private void Update()
    {
        trailMotionSpriteObject = GetComponent<tk2dSprite>();
        // The timer grows until it passes timeBetweenCopies, then one frame sets _createNow and
        // resets it. At 0.02 s and about 60 fps it goes 0, 0.0167, 0.033, then creates, so there
        // is one copy every third frame.
        if (_timer <= timeBetweenCopies)
        {
            _createNow = false;
            _timer += Time.deltaTime;
        }
        else
        {
            _createNow = true;
            _timer = 0f;
        }
        bool isMovingFast = Mathf.Abs(Vector3.Magnitude(GetComponent<Rigidbody>().velocity)) > startSpeed;
        if (isMovingFast)
        {
            bool shouldCreateCopy = (float)_currentCopies < maxCopies && _createNow;
            if (shouldCreateCopy)
            {
                Vector3 velocity = GetComponent<Rigidbody>().velocity;
                // Dropping y keeps the trail along the x/z movement direction. If only y is
                // moving, Normalize of the zero vector gives zero, and the offset stays put.
                velocity.y = 0f;
                _currentOffset += Vector3.Normalize(velocity) * offsetCopies;
                // With initAlpha 0.5 and alphaOffset 0.15, five copies start at 0.35, 0.2, 0.05,
                // -0.1 and -0.25.
                _currentAlpha -= alphaOffset;
                Vector3 one = Vector3.zero;
                one.x = base.transform.localPosition.x - _currentOffset.x;
                one.y = base.transform.localPosition.y - _currentOffset.y;
                one.z = base.transform.localPosition.z - _currentOffset.z;
                // Each clone comes from this object's own sprite, which Update reassigns every
                // frame. It is placed at the local position minus the accumulated offset.
                tk2dSprite tk2dSprite = Object.Instantiate(trailMotionSpriteObject, base.transform.localPosition - _currentOffset, base.transform.rotation) as tk2dSprite;
                // A copy keeps only its sprite: no trail handler, no physics body and no earlier copies.
                Destroy(tk2dSprite.GetComponent<MotionBlurHandler>());
                Destroy(tk2dSprite.GetComponent<Rigidbody>());
                foreach (FadeInTime oldCopy in tk2dSprite.GetComponentsInChildren<FadeInTime>())
                {
                    Destroy(oldCopy.gameObject);
                }
                _copyList.Add(tk2dSprite.gameObject);
                _currentCopies++;
                if (front)
                {
                    // With front set, each newer copy sorts one above the previous, starting from
                    // layer 0; otherwise each sorts one below.
                    _currentLayer++;
                }
                else
                {
                    _currentLayer--;
                }
                FadeInTime fadeInTime = tk2dSprite.gameObject.AddComponent<FadeInTime>();
                tk2dSprite.GetComponent<tk2dSprite>().SortingOrder = _currentLayer;
                tk2dSprite.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
                fadeInTime.SetInitAlpha(_currentAlpha, this);
                tk2dSprite.transform.parent = base.gameObject.transform;
            }
        }
        else
        {
            bool noCopies = _currentCopies == 0;
            if (!noCopies)
            {
                // The newest copy is last in the list. Its FadeInTime does the fade, and the list
                // only drops the reference.
                _copyList[_currentCopies - 1].GetComponent<FadeInTime>().StartFading(copyFadeTime);
                _copyList.RemoveAt(_currentCopies - 1);
                _currentCopies--;
                bool noCopiesLeft = _currentCopies == 0;
                if (noCopiesLeft)
                {
                    // Resetting here makes the next trail start again from zero offset, initAlpha
                    // and layer 0.
                    _currentOffset = Vector3.zero;
                    _currentAlpha = initAlpha;
                    _currentLayer = 0;
                }
            }
        }
    }
}
