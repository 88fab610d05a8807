/*
 * Animates a furniture piece's sprite layers and a floating bob with DOTween. Start finds the
 * child sprites by name, can start the bob, and can schedule a stop. The flicker loops reschedule
 * themselves with Invoke until a stop flag is seen. The glow and pixel pulses restart from their
 * own OnComplete. showComplete fades the lit layer in, then hides every layer and reveals the root
 * sprite. The bob alternates moveUp and moveDown until turnOffNow sets the flag.
 */
using UnityEngine;
using DG.Tweening;

public class PortalFurniture : MonoBehaviour {

	public tk2dSprite lit;//Die erhellte version des moebel
	public tk2dSprite pixel;//Die pixelige version die umhuellt
	public tk2dSprite glow;//Der Schimmer
	
	Tween glow_tween;
	Tween glow_out_tween;
	Tween pixel_tween;
	Tween pixel_out_tween;
	
	bool turnOff;

	public tk2dSprite shadow;

	public string id = string.Empty;

	public bool startDirect;

	public bool stopHalfGlow = false;

	public bool stopHalfPixel = false;

	int counter;

	public float turnOffTimer = -1;

	public bool first = true;

	public bool canAnimate = true;

	public float startTimeOverride = -1;

	void Start () {
		start_pos = transform.position;



		// Children named exactly Lit, Pixel, Blur or Shadow replace the inspector values; the
		// search also covers this object itself.
		tk2dSprite[] a = gameObject.GetComponentsInChildren<tk2dSprite>();
		for(int i=0; i<a.Length; i++){
			if(a[i].name == "Lit") lit = a[i];
			else if(a[i].name == "Pixel") pixel = a[i];
			else if(a[i].name == "Blur") glow = a[i];
			else if(a[i].name == "Shadow") shadow = a[i];
		}
		
		if(startDirect){
			startAnimation();
		}

		// The default of -1, or any value up to zero, schedules no stop.
		if(turnOffTimer>0){
			Invoke("turnOffNow", turnOffTimer);
		}
	}

	#region Beginn
	public void hideAll(){

		// Each flag makes the next pending flicker tick return and clear it. If no loop is
		// running, the flag stays set and ends the next loop on its first tick.
		stopHalfGlow = true;
		stopHalfPixel = true;

		// Killing the stored tweens also ends the doGlow and doPixe cycles, because their
		// OnComplete never fires.
		if(glow_tween != null){
			glow_tween.Kill();
		}
		if(glow_out_tween != null){
			glow_out_tween.Kill();
		}
		if(pixel_tween != null){
			pixel_tween.Kill();
		}
		if(pixel_out_tween != null){
			pixel_out_tween.Kill();
		}

		if(glow!=null){
			DOTween.To(()=> glow.color, x=> glow.color = x, new Color(1,1,1,0), 1).SetEase(Ease.Linear);
		}

		if(pixel!=null){
			DOTween.To(()=> pixel.color, x=> pixel.color = x, new Color(1,1,1,0), 1).SetEase(Ease.Linear);
		}

		if(lit!=null){
			DOTween.To(()=> lit.color, x=> lit.color = x, new Color(1,1,1,0), 1).SetEase(Ease.Linear);
		}
	}

	public void fadeInBase(){
		tk2dSprite sprt = GetComponent<tk2dSprite>();

		DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(1,1,1,1), 1).SetEase(Ease.Linear);
	}

	public void startHalfGlow(){
		// Fades to half alpha in 0.5 s, then hands over to the flicker loop.
		DOTween.To(()=> lit.color, x=> lit.color = x, new Color(1,1,1,0.5f), 1f/2).SetEase(Ease.Linear).OnComplete(halfGlow);
	}

	public void halfGlow(){

		if(stopHalfGlow){
			stopHalfGlow = false;
			return;
		}

		float time = Random.Range(0.1f, 0.3f);

		// Each tick sets the alpha directly, for example 0.35 held for 0.2 s before the next
		// random value.
		lit.color = new Color(1, 1, 1, Random.Range(0.2f, 0.5f));

		Invoke("halfGlow", time);
	}

	public void startHalfPixel(){

		if(pixel==null) return;

		DOTween.To(()=> pixel.color, x=> pixel.color = x, new Color(1,1,1,0.5f), 1f/2).SetEase(Ease.Linear).OnComplete(halfPixel);
	}

	public void halfPixel(){

		if(stopHalfPixel){
			stopHalfPixel = false;
			return;
		}

		float time = Random.Range(0.1f, 0.3f);

		// Without a pixel sprite the loop ends, since nothing is rescheduled.
		if(pixel!=null){
			pixel.color = new Color(1, 1, 1, Random.Range(0.2f, 0.5f));

			Invoke("halfPixel", time);
		}
	}

	public void full(){
		
		stopHalfGlow = true;
		stopHalfPixel = true;

		// These two-second fades overlap the flickers, which stop on their next tick.
		DOTween.To(()=> pixel.color, x=> pixel.color = x, new Color(1,1,1,0.2f), 2).SetEase(Ease.Linear);
		DOTween.To(()=> lit.color, x=> lit.color = x, new Color(1,1,1,1f), 2).SetEase(Ease.Linear);
	}

	public void doGlow(){
		float time = 1.5f;

		// Both tweens start now, but the out tween waits 1.5 s. This gives a 3 s cycle of 0.7 then
		// 0.2, restarted by its completion.
		glow_tween = DOTween.To(()=> glow.color, x=> glow.color = x, new Color(1,1,1,0.7f), time).SetEase(Ease.Linear);
		glow_out_tween = DOTween.To(()=> glow.color, x=> glow.color = x, new Color(1,1,1,0.2f), time).SetEase(Ease.Linear).SetDelay(time).OnComplete(doGlow);
	}

	public void doPixe(){
		float time = 1f;
		
		// Same scheme with 1 s halves: 0.9, then 0.5.
		pixel_tween = DOTween.To(()=> pixel.color, x=> pixel.color = x, new Color(1,1,1,0.9f), time).SetEase(Ease.Linear);
		pixel_out_tween = DOTween.To(()=> pixel.color, x=> pixel.color = x, new Color(1,1,1,0.5f), time).SetEase(Ease.Linear).SetDelay(time).OnComplete(doPixe);
	}
	#endregion

	#region Ende
	public void showComplete(){
		// flash runs at the start and is empty. Reaching full alpha swaps to the real furniture.
		DOTween.To(()=> lit.color, x=> lit.color = x, new Color(1,1,1,1f), 1f).SetEase(Ease.Linear).OnComplete(showRealFurniture).OnStart(flash);
	}

	public void flash(){

	}

	public void showRealFurniture(){
		hideAll();
		fadeInBase();
	}
	#endregion

	#region Schweben 
	public void animate(){
		if(glow){
			doGlow();
		}
	}

	void Update () {
	
	}

	#endregion

	/// <summary>
	/// Set in Start so turn-off can return to the original height.
	/// </summary>
	private Vector3 start_pos = new Vector3();
	private float move = .5f;

	public void turnOffNow(){
		turnOff = true;
	}

	public void startAnimation(){
		float new_time = UnityEngine.Random.Range(.2f, .7f);

		// First rise of 0.5 units over the override or 2.2 to 2.7 s. The random tilt of 10 to 15
		// degrees either way is not repeated and lasts until turn-off.
		transform.DOMoveY(transform.position.y + .5f, startTimeOverride>0? startTimeOverride : 2f + new_time, false).OnComplete(moveUp).SetEase(Ease.InOutQuad);
		transform.DOLocalRotate(new Vector3(0f, 0f, UnityEngine.Random.Range(0, 2)==0 ? UnityEngine.Random.Range(-15f, -10f): UnityEngine.Random.Range(10f,15f)), startTimeOverride>0? startTimeOverride : 2f + new_time).SetEase(Ease.InOutQuad);
	}
	public void moveUp(){

		// turnOff is read only here, at the low point of the bob, so the return to start_pos and
		// zero rotation begins there. The shadow alpha is left as it is.
		if(turnOff){
			transform.DOMoveY(start_pos.y, 2).SetEase(Ease.InOutQuad);
			transform.DOLocalRotate(new Vector3(0f, 0f, 0), 2).SetEase(Ease.InOutQuad);
			
			return;
		}

		float new_time = UnityEngine.Random.Range(.2f, .7f);
		// Positions are relative to the current height: from y0 the bob rises to y0+0.5, then
		// cycles between y0+1.0 and y0+0.5, with the shadow fading to alpha 0.5 going up and back
		// to 1 going down.
		transform.DOMoveY(transform.position.y + move, startTimeOverride>0? startTimeOverride : 2f + new_time).OnComplete(moveDown).SetEase(Ease.InOutQuad);
		if(shadow!=null){
			DOTween.To(()=> shadow.color, x=> shadow.color = x, new Color(shadow.color.r, shadow.color.g, shadow.color.b, 1 - move), startTimeOverride>0? startTimeOverride : 2f + new_time).SetEase(Ease.Linear);
		}

		// The override therefore applies only to the first rise and this first moveUp; moveDown
		// never uses it.
		startTimeOverride = -1;
	}

	public void moveDown(){
		float new_time = UnityEngine.Random.Range(.2f, .7f);
		transform.DOMoveY(transform.position.y - move, 2f + new_time).OnComplete(moveUp).SetEase(Ease.InOutQuad);

		if(shadow!=null){
			DOTween.To(()=> shadow.color, x=> shadow.color = x, new Color(shadow.color.r, shadow.color.g, shadow.color.b, 1), 2f + new_time).SetEase(Ease.Linear);
		}

		// Cleared once the first descent begins.
		first = false;
	}
}
