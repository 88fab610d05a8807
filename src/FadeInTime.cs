/*
 * Fades a sprite from a set alpha down to zero over fadeTime, then destroys its object.
 * SetInitAlpha sets the starting alpha and StartFading begins the countdown.
 */
using UnityEngine;

public class FadeInTime : MonoBehaviour
{

    public  Transform followPosition; 
    
    private bool _ready = false;
    public tk2dSprite mySprite;
    public float fadeTime = 0.5f;
    private float _timePassed = 0;
    private float _initAlpha;

    private MotionBlurHandler _motionHandler;

	void Start () {
        
        mySprite = this.gameObject.GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (_ready)
        {
            _timePassed += Time.deltaTime;
            if (_timePassed < fadeTime)
            {
                Color _c = new Color();
                _c.r = mySprite.color.r;
                _c.g = mySprite.color.g;
                _c.b = mySprite.color.b;
                // Linear in elapsed time. With an initial alpha of 0.8 and fadeTime 0.5, alpha is
                // 0.4 after 0.25 s.
                _c.a = Mathf.Lerp(_initAlpha, 0, _timePassed / fadeTime);
                mySprite.color = _c;
            }
            else
            {
                // Destroys the object rather than leaving it at zero alpha.
                Destroy(this.gameObject);
            }
        }
	}

    public void StartFading(float fTime)
    {
        fadeTime = fTime;
        _ready = true;
    }
    public void SetInitAlpha(float initAlpha, MotionBlurHandler mh)
    {
        _initAlpha = initAlpha;
        _motionHandler = mh;
        // Fetches the sprite here as well, because this can run before Start.
        mySprite = this.gameObject.GetComponent<tk2dSprite>();
        Color _c = new Color();
        _c.r = mySprite.color.r;
        _c.g = mySprite.color.g;
        _c.b = mySprite.color.b;
        _c.a = _initAlpha;
        mySprite.color = _c;
    }



}
