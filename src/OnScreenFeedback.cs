/*
 * Base class for an on-screen feedback. Subclasses fill phaseDelegates, highlights and
 * combinations, and the manager calls init, play, update and nextPhase. Each nextPhase clears the
 * highlights and runs the next delegate. end clears them, rewinds the index and hands control back
 * to the manager, which may then start a feedback whose combinations are all set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnScreenFeedback
{
    public OnScreenFeedback.PhaseDelegate[] phaseDelegates;
    public List<KeyValuePair<Vector3, float>> interact_points;
    public List<KeyValuePair<string, bool>> combinations;
    public PavilionCamera camera;

    /// <summary>
    /// -1 means no phase has run yet, so the first nextPhase calls delegate 0.
    /// </summary>
    public int phaseDelegateIndex = -1;
    public bool isPlaying;

    public List<OSFHighlight> highlights = new List<OSFHighlight>();

    public bool canClose;
    public string misc = string.Empty;
    public string name = string.Empty;

    public bool shouldStop = true;

    public OnScreenFeedback()
    {

    }

    public virtual void init()
    {

    }

    public virtual void reset()
    {

    }

    public virtual bool update()
    {
        // The manager drops this feedback as current once this returns false.
        return isPlaying;
    }

    public virtual void play()
    {

    }
    public virtual void playSilent()
    {
        // Playing silently only sets m_osf_ended on Repin's walk path; nothing is shown.
        Repin.inst.repin_walk.m_repin_path.m_osf_ended = true;
    }

    public virtual void close()
    {

    }

    public virtual void destroy()
    {

    }
    public virtual void updateCombi()
    {

    }

    public virtual void activateClose()
    {
        canClose = true;
    }

    public void nextPhase()
    {
        // With 3 delegates the index can reach 2; a call made at index 2 returns without touching
        // the highlights.
        if (phaseDelegateIndex + 1 > phaseDelegates.Length - 1)
            return;

        // Highlights are stopped and cleared before the next phase runs, so each phase starts with
        // an empty highlights list.
        turnHighlightsOff();

        phaseDelegateIndex++;

        phaseDelegates[phaseDelegateIndex]();

        if (interact_points != null && phaseDelegateIndex < interact_points.Count)
        {

        }
    }

    public void setCanHighlight()
    {
        for (int i = 0; i < highlights.Count; i++)
        {
            // Highlights are disabled for an ':auto' play, so no trigger can light them.
            highlights[i].canHighlight = !LevelManager.instance.osfManager().m_auto_play;
        }
    }

    public UnityEngine.GameObject newGameObject()
    {
        UnityEngine.GameObject go = new UnityEngine.GameObject();

        // New objects go on the OSF layer, except on mobile, where they go on Default.
        if (MenuManager.isMobile)
            go.layer = LayerMask.NameToLayer("Default");
        else
            go.layer = LayerMask.NameToLayer("OSF");

        return go;
    }

    /// <summary>
    /// Destroys an object that init made and clears the reference; a null one is skipped.
    /// </summary>
    public void destroyGameObject(ref UnityEngine.GameObject a_object)
    {
        if (a_object != null)
        {
            UnityEngine.Object.Destroy(a_object);
            a_object = null;
        }
    }

    public bool hasActiveHighlight()
    {
        foreach (OSFHighlight highlight in highlights)
        {
            if (highlight.isActive)
                return true;
        }

        return false;
    }

    public bool canAutoActivate()
    {
        foreach (OSFHighlight highlight in highlights)
        {
            if (highlight.can_auto_activate)
                return true;
        }

        return false;
    }

    public void turnHighlightsOff()
    {
        for (int i = 0; i < highlights.Count; i++)
        {
            highlights[i].stopLockHighlight();
        }
        
        highlights.Clear();
    }

    public void setInteractionPoint(KeyValuePair<Vector3, float> a_interact_point)
    {
        LevelManager.instance.osfManager().interact_go.transform.position = a_interact_point.Key;

        if (!LevelManager.instance.osfManager().m_auto_play)
        {
            // In auto play only the point is moved and the cursor isn't redirected. Otherwise the
            // pair's float is stored with the point as the cursor's override.
            LevelManager.instance.m_cursor.m_interact_override = new KeyValuePair<UnityEngine.GameObject, float>(LevelManager.instance.osfManager().interact_go, a_interact_point.Value);
            LevelManager.instance.m_cursor.toDistance = true;
        }
    }

    public void deactivateInteractionPoint()
    {
        if (LevelManager.instance.osfManager().m_auto_play)
            return;

        // Unlocks the cursor and clears both of its interaction targets, undoing
        // setInteractionPoint.
        LevelManager.instance.cursor_is_locked = false;
        LevelManager.instance.m_cursor.m_interact_override = new KeyValuePair<UnityEngine.GameObject, float>(null, 0f);
        LevelManager.instance.m_cursor.m_interact = new KeyValuePair<GameObject, float>(null, 0f);
        LevelManager.instance.m_cursor.toDistance = false;
    }

    public virtual void end()
    {
        turnHighlightsOff();
        phaseDelegateIndex = -1;

        LevelManager.instance.osfManager().end(name);
    }

    public bool hasCombination(string a_name)
    {
        // A feedback without combinations never matches, so the manager skips it in end.
        if (combinations == null)
            return false;

        for (int i = 0; i < combinations.Count; i++)
        {                      
            if (combinations[i].Key == a_name)
                return true;
        }

        return false;
    }

    public bool setCombine(string a_name, bool a_value)
    {
        for (int i = 0; i < combinations.Count; i++)
        {
            if (combinations[i].Key == a_name)
            {
                // KeyValuePair is immutable, so the entry is replaced. Only the first entry with
                // that name changes, and the result says whether all flags are now true.
                combinations[i] = new KeyValuePair<string, bool>(a_name, a_value);
                return isCombined();
            }
        }

        return false;
    }

    public bool isCombined()
    {
        // An empty list counts as combined, but hasCombination returns false when no entry has the
        // name, so end can't pick a feedback with an empty list.
        for (int i = 0; i < combinations.Count; i++)
        {
            if (!combinations[i].Value)
                return false;
        }

        return true;
    }

    public delegate void PhaseDelegate();

}
