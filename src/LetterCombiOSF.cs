/*
 * Shows the two halves of a letter on either side of the camera, fades them in, slides them
 * together and fades them out again. The constructor registers fadeOut as the first phase and
 * fills the combination list from saved flags through updateCombi. In play, the right half's fade
 * calls combine. The right half's slide then places an interaction point and the left half's slide
 * calls activateClose. fadeOut's left fade calls end, which unlocks the camera, while destroy
 * removes the two objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening.Core.Surrogates;
using DG.Tweening;


public class LetterCombiOSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite left;
	private tk2dSprite right;
	public bool initialized = false;
	private GameObject gameObject1 = null;
	private GameObject gameObject2 = null;
	
	public LetterCombiOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		phaseDelegates = new PhaseDelegate[2];
		phaseDelegates[0] = new PhaseDelegate(fadeOut);

		interact_points = new List<KeyValuePair<Vector3, float> >();
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "letter_combi";
		combinations = new List<KeyValuePair<string, bool>>();
		updateCombi();
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			gameObject1 = newGameObject();
			// Each half starts a quarter screen width from the camera x and 0.5 above it,
			// transparent. For example, camera x 0 and width 20 put the halves at -5 and 5.
			gameObject1.transform.position = new Vector3(camera.transform.position.x - camera.ScreenExtents.width*0.25f, camera.transform.position.y+0.5f, -1798);

			this.left = tk2dSprite.AddComponent(gameObject1, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("letter_left"));
			left.color = new Color(left.color.r, left.color.g, left.color.b, 0);

			gameObject2 = newGameObject();
			gameObject2.transform.position = new Vector3(camera.transform.position.x + camera.ScreenExtents.width*0.25f, camera.transform.position.y+0.5f, -1798);
			
			this.right = tk2dSprite.AddComponent(gameObject2, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("osf_0010_LETTER_OSF_rightpiece"));
			right.color = new Color(right.color.r, right.color.g, right.color.b, 0);

			this.highlights.Add( gameObject1.AddComponent<OSFHighlight>() );
			this.highlights.Add( gameObject2.AddComponent<OSFHighlight>() );
			// Each half's highlight lists the other half as its companion.
			gameObject1.GetComponent<OSFHighlight>().highlightCompanion.Add(gameObject2);
			gameObject2.GetComponent<OSFHighlight>().highlightCompanion.Add(gameObject1);

		}
	}

	public override void updateCombi(){
		base.updateCombi();
		// Cleared first so repeated calls rebuild two entries instead of adding duplicates. A
		// saved value of exactly 1 counts as true; any other value, or a missing key read as 0,
		// counts as false.
		combinations.Clear ();

		bool letter_left = false;
		if (Save.GetInt ("letter_left", 0) == 1) {
			letter_left = true;
		}
		
		bool letter_right = false;
		if (Save.GetInt ("letter_right", 0) == 1) {
			letter_right = true;
		}

		combinations.Add (new KeyValuePair<string, bool>("letter_left", letter_left));
		combinations.Add (new KeyValuePair<string, bool>("letter_right", letter_right));
	}
	
	public override void reset()
	{
		base.reset();
	}
	
	public override bool update()
	{
		return base.update();
	}
	
	public override void play()
	{
		LevelManager.instance.cameraLocked = true;
		base.play();
		isPlaying = true;
		
		// Both halves fade over two seconds, and only the right fade's completion starts combine.
		DOTween.To(() => right.color, x => right.color = x, LevelManager.spriteColor(right, false), 2.0f).OnComplete(combine);

		DOTween.To(() => left.color, x => left.color = x, LevelManager.spriteColor(left, false), 2.0f);
	}

	public void activateInteraction(){
		LevelManager.instance.playSound("locket_open");
		interact_points.Clear();
		interact_points.Add( new KeyValuePair<Vector3, float>(new Vector3(camera.transform.position.x, camera.transform.position.y, -500), 550) );
		setInteractionPoint(interact_points[0]);
	}
	
	public void combine(){
		// Each half moves a quarter width toward the center from where it is, so both end at the
		// camera x (5 to 0 and -5 to 0 in the example above). The right half completes into
		// activateInteraction, the left into activateClose.
		right.transform.DOMove(new Vector3(right.transform.position.x - camera.ScreenExtents.width*0.25f, right.transform.position.y, right.transform.position.z ), 2).SetEase(Ease.OutSine).OnComplete(activateInteraction);
		left.transform.DOMove(new Vector3(left.transform.position.x + camera.ScreenExtents.width*0.25f, left.transform.position.y, left.transform.position.z ), 2).SetEase(Ease.OutSine).OnComplete(activateClose);;
	}
	
	public void fadeOut(){
		LevelManager.instance.playSound("letter");
		deactivateInteractionPoint();
		DOTween.To(() => right.color, x => right.color = x, LevelManager.spriteColor(right, true), 2.0f);
		
		// end is chained to the left fade, and the two objects stay until destroy.
		DOTween.To(() => left.color, x => left.color = x, LevelManager.spriteColor(left, true), 2.0f).OnComplete(end);
	}
	
	public override void end(){
		LevelManager.instance.cameraLocked = false;
		isPlaying = false;
		base.end();
	}
	
	public override void destroy()
	{
		base.destroy();
		destroyGameObject(ref gameObject1);
		destroyGameObject(ref gameObject2);
		isPlaying = false;
	}
}
