/*
 * Owns every on-screen feedback and tracks the one currently shown. init builds the list once.
 * playOSF picks a feedback by name, tears down any other current one, blurs the main camera and
 * starts the new one. update advances its phase on input or on eye-tracked auto activation. end,
 * called by a finished feedback, either starts a combined feedback or resumes the walk and
 * restores the blur.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class OSFManager 
{
    public List<OnScreenFeedback> m_osf_list = new List<OnScreenFeedback>();
	/// <summary>
	/// Null while nothing is shown; update clears it once the feedback's own update returns false.
	/// </summary>
	OnScreenFeedback m_current_osf = null;

    public List<OnScreenFeedback> m_osf_combi_list = new List<OnScreenFeedback>();

	tk2dSprite m_blur;
    public bool m_auto_play = false;
	public GameObject interact_go;

	public OnScreenFeedback current() {
		return m_current_osf;
	}

	public void init(List<tk2dSpriteCollectionData> a_data, PavilionCamera a_camera) {

		// One shared point that setInteractionPoint moves to each phase's interaction position for
		// the cursor to aim at.
		interact_go = new GameObject();
		interact_go.name = "OSF Interact Point";

		// create all Off screen feedbacks
		// LOCKER	~ as one image
		m_osf_list.Add(new LockerOSF(a_data, a_camera));

		// LETTER	~ 2 images
		m_osf_list.Add(new LetterLeftOSF(a_data, a_camera));
		m_osf_list.Add(new LetterRightOSF(a_data, a_camera));
        m_osf_list.Add(new LetterCombiOSF(a_data, a_camera));

        m_osf_list.Add(new DrawerOSF(a_data, a_camera));

        m_osf_list.Add(new DrawerLocketOSF(a_data, a_camera));
        m_osf_list.Add(new Key1OSF(a_data, a_camera));
        m_osf_list.Add(new Key2OSF(a_data, a_camera));

        m_osf_list.Add(new Shoe1(a_data, a_camera));
        m_osf_list.Add(new Shoe2(a_data, a_camera));

        m_osf_list.Add(new DrawerLocketKeyOSF(a_data, a_camera));
        m_osf_list.Add(new DrawerLocketKeyCombinedOSF(a_data, a_camera));

        m_osf_list.Add(new QRFrameOSF(a_data, a_camera));

        m_osf_list.Add(new UndergroundStartGate(a_data, a_camera));
        m_osf_list.Add(new UndergroundGateLeft(a_data, a_camera));
        m_osf_list.Add(new UndergroundGateRight(a_data, a_camera));
        m_osf_list.Add(new UndergroundBoxOSF(a_data, a_camera));

        m_osf_list.Add(new WomanFaceOSF(a_data, a_camera));
        m_osf_list.Add(new FeatherOSF(a_data, a_camera));
        m_osf_list.Add(new FenceOSF(a_data, a_camera));
        m_osf_list.Add(new FlowerOSF(a_data, a_camera));
        m_osf_list.Add(new Painting1OSF(a_data, a_camera));
        m_osf_list.Add(new Painting2OSF(a_data, a_camera));
        m_osf_list.Add(new Painting3OSF(a_data, a_camera));
        m_osf_list.Add(new ShrineOSF(a_data, a_camera));
        m_osf_list.Add(new TestOSF(a_data, a_camera));
        m_osf_list.Add(new WallSymbolOSF(a_data, a_camera));
        m_osf_list.Add(new WolfOSF(a_data, a_camera));

	}

    public void blurIn()
    {
		if (LevelManager.instance.camera() == null) {
			return;
		}

		TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();

		if(blur == null){
			return;
		}

		// SetTarget(blur) lets blurOut kill this fade before starting its own, so the two tweens
		// don't both drive blurArea.
		DOTween.To(()=> blur.blurArea, x=> blur.blurArea = x, 15.0f, 1.0f)
			.SetEase(Ease.Linear).SetTarget(blur);
    }

    public void disableBlur()
    {
		if(LevelManager.instance.camera()==null){
			return;
		}

		TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();

		if(blur==null){
			return;
		}

		DOTween.To(()=> blur.blurArea, x=> blur.blurArea = x, 15.0f, 0.0f)
			.SetEase(Ease.Linear);
    }

    public void blurOut()
    {
		if(LevelManager.instance.camera()==null){
			return;
		}

		TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();
		
		if(blur==null){
			return;
		}

        // Kills only tweens targeted at blur, which means the fade from blurIn; the fade back to
        // m_baseBlur then takes 0.5 seconds.
        DOTween.Kill(blur);
        DOTween.To(() => blur.blurArea, x => blur.blurArea = x, LevelManager.instance.m_baseBlur, 0.5f).SetEase(Ease.Linear);
    }

	private OnScreenFeedback getOsf(string a_name) {
		foreach(OnScreenFeedback i in m_osf_list) {

			for (int j = 0; j < m_osf_list.Count; j++) {
				if(m_osf_list[j].name==a_name){
					return m_osf_list[j];
				}

			}
		}

		return null;
	}

	public void update() {
		if(m_current_osf!=null){
			if(!m_current_osf.update()){
				m_current_osf = null;
			}
		}

		// Input alone doesn't advance a phase: the feedback must allow closing, and then one of
		// its highlights must be lit or the screen must have been touched. With an eye tracker, a
		// highlight held past its timer counts as a press.
		if (PavilionInput.Activate.WasPressed || PavilionInput.wasTouched() || (m_current_osf != null && m_current_osf.canAutoActivate() && LevelManager.instance.hasEyetracker))
        {
			if( m_current_osf!=null && m_current_osf.canClose  ){
				if (m_current_osf.hasActiveHighlight() || PavilionInput.wasTouched()) {
					m_current_osf.nextPhase();
				}
			}
        }
    }

	public bool isPlayingOsf(){
		if(m_current_osf!=null){
			return m_current_osf.isPlaying;
		}

		return false;
	}

    public void end(string a_name)
    {
        for (int i = 0; i < m_osf_list.Count; i++)
        {
            // updateCombi runs on each feedback in turn until a match is found, refreshing its
            // combination flags before they are read.
            m_osf_list[i].updateCombi();

            // When a feedback lists this name and all of its flags are true, it starts at once and
            // the unpause, overlay fade and unblur below are skipped.
            if (m_osf_list[i].hasCombination(a_name) && m_osf_list[i].isCombined())
            {    
                playOSF(m_osf_list[i].name);
                return;
            }
        }
		
		Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
		GameObject.FindGameObjectWithTag("cursor").GetComponent<Cursor>().old_directon = new Vector2(1337, 1337);
		LevelManager.instance.fadeOutOSFoverlay(true, 0.5f);
		
		GameObject nextHighlight = LevelManager.instance.m_cursor.updateHighlight();	
		blurOut();
    }

	public bool playOSF(string a_name, string a_argument = ""){		
        // Reset on every call, so m_auto_play holds only for a call whose name ends in ':auto'.
        m_auto_play = false;
        bool silent = false;
        // A name may carry a suffix after a colon. 'silent' skips the overlay, the blur and play,
        // using playSilent instead. 'auto' sets m_auto_play, which setCanHighlight and the
        // interaction-point methods read. Any other suffix is dropped.
        string[] n = a_name.Split(':');
        if (n.Length > 1)
        {
            if (n[1]=="silent") {
                silent = true;
            } else if (n[1]=="auto") {
                m_auto_play = true;
            }
            a_name = n[0];
        }
        if (!silent)
            LevelManager.instance.fadeInOSFoverlay(true, true, 0.5f);

		// if current playing return
		if (m_current_osf != null && m_current_osf.name == a_name) {


			// Replaying the current feedback re-runs init with the new argument, but it restarts
			// only if it has stopped playing; a feedback that is still running keeps going.
			m_current_osf.misc = a_argument;
			m_current_osf.init();
			if(!m_current_osf.isPlaying){
                if (!silent)
                    blurIn();

				m_current_osf.reset();
                if (!silent)
                    m_current_osf.play();
                else
                    m_current_osf.playSilent();
            }

			return true;
		 }

		if (m_current_osf != null) {
			// The other feedback is destroyed before the new name is looked up, so an unknown name
			// leaves nothing current and returns false.
			m_current_osf.destroy();
			m_current_osf = null;
		}

		OnScreenFeedback next = getOsf(a_name);

		if (next != null) {
            if (!silent)
                blurIn();

			m_current_osf = next;
			 
			m_current_osf.misc = a_argument;
			m_current_osf.init();
            if (!silent)
                m_current_osf.play();
            else
                m_current_osf.playSilent();
            return true;
		}

		return false;
	}
}
