/*
 * Makes a butterfly either flit in short random hops inside a circular collider or perch at one of
 * a list of idle positions. Start either begins hopping or schedules the idle animation loop.
 * startMove switches to hopping; it is called directly or when the cursor's box collider covers
 * the butterfly. When a perched butterfly leaves without stayMovingAfterIdle, startMove also arms
 * an 8–10 second timer. Update then flies it to the nearest perch no butterfly in the scene has
 * claimed and resumes the idle loop there. The returnToIdle flag halts both the hop chain and the
 * idle loop while that flight runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

public class Butterfly : MonoBehaviour {

    public string id = "";

    public CircleCollider2D area;
    public bool idle = false;
    private bool returnToIdle = false;

    public List<GameObject> idle_positions = new List<GameObject>();

    private float returnToIdleTimer = 0.0f;
    /// <summary>
    /// A value of -1 means no return is pending, and Update only advances the timer while this is
    /// positive.
    /// </summary>
    private float returnToIdleTime = -1;

    public GameObject current_idle_pos;
    public bool stayMovingAfterIdle = false;

    public bool activateByCursor;

	private void Start () {
        if (!idle)
        {
            move();
        }
        else
        {
            Invoke("doIdle", UnityEngine.Random.Range(0.0f, 2.0f));
        }
	}

    public void doReturnToIdle()
    {
        returnToIdle = true;
    }
    public void startMove()
    {
        // Only a butterfly leaving a perch schedules a return, and it drops its perch claim so
        // others can take it; with stayMovingAfterIdle it keeps current_idle_pos and never returns
        // on its own.
        if (idle && !stayMovingAfterIdle)
        {
            returnToIdleTime = UnityEngine.Random.Range(8.0f, 10.0f);
            current_idle_pos = null;
        }
        idle = false;

        GetComponent<tk2dSpriteAnimator>().Play("Butterfly");
        move();
    }

    /// <summary>
    /// Replays the idle clip and reschedules itself after 0–2 seconds; the chain ends once idle is
    /// cleared or a return flight sets returnToIdle.
    /// </summary>
    public void doIdle()
    {
        if (idle && !returnToIdle)
        {
            GetComponent<tk2dSpriteAnimator>().Play("ButterflyIdle");
            Invoke("doIdle", UnityEngine.Random.Range(0.0f, 2.0f));
        }
    }

    private void Update()
    {
        if(idle && activateByCursor)
        {
            if(LevelManager.instance.m_cursor.GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(transform.position.x, transform.position.y)))
            {
                startMove();
            }
        }

        if(returnToIdleTime > 0)
        {
            returnToIdleTimer += Time.deltaTime;
            if(returnToIdleTimer >= returnToIdleTime)
            {
                // Returns null when every perch is taken or the list is empty; the butterfly then
                // keeps flitting and tries again after another full wait.
                GameObject free_pos = closestIdlePosition();
                if (free_pos == null)
                {
                    returnToIdleTimer = 0;
                    return;
                }

                // This ends the hop chain, because the running hop's OnComplete calls move, which
                // returns at once while the flag is set.
                returnToIdle = true;
                returnToIdleTime = -1;
                returnToIdleTimer = 0;

                current_idle_pos = free_pos;

                transform.DOMove(current_idle_pos.transform.position, UnityEngine.Random.Range(0.4f, 0.6f)).SetEase(Ease.Linear).OnComplete(()=> {
                    // The flag is cleared before doIdle because doIdle does nothing while
                    // returnToIdle is set.
                    returnToIdle = false;
                    idle = true;
                    doIdle();
                });
            }
        }
    }

    /// <summary>
    /// Checks the claimed perch of every Butterfly in the scene, this one included, so a perch this
    /// butterfly already holds also counts as taken.
    /// </summary>
    public bool isIdlePosFree(GameObject a_idle_post)
    {
        Butterfly[] other = FindObjectsOfType<Butterfly>();
        for(int i =0; i < other.Length; i++)
        {
            if(other[i].current_idle_pos != null && other[i].current_idle_pos.gameObject.GetInstanceID() == a_idle_post.gameObject.GetInstanceID())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Keeps the nearest free perch in 2D; the first free one wins through the null check despite
    /// distance starting at -1. Example: perches at distances 3 (taken), 5 and 2 give the one at 2.
    /// </summary>
    public GameObject closestIdlePosition()
    {
        GameObject found_tile = null;
        float distance = -1;
        Vector2 current_pos = new Vector2(transform.position.x, transform.position.y);

        foreach (GameObject _tile in idle_positions)
        {
            var dist = Vector2.Distance(current_pos, new Vector2(_tile.transform.position.x, _tile.transform.position.y));

            if (isIdlePosFree(_tile))
            {
                if (found_tile == null || dist < distance)
                {
                    found_tile = _tile;
                    distance = dist;
                }
            }
        }

        return found_tile;
    }

    public void move()
    {
        if (returnToIdle)
        {
            return;
        }

        if (idle) return;

        // Each hop is an offset with both parts within ±r, where r is 0.2–0.4, redrawn until
        // current position plus offset lies inside area.
        float r = UnityEngine.Random.Range(0.2f, 0.4f);
        Vector2 target = new Vector3(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r));

        Vector2 current_pos = new Vector2(transform.position.x, transform.position.y);

        while (!area.OverlapPoint(current_pos + target))
        {
            target = new Vector3(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r));
        }

        // SetRelative makes target an offset, and OnComplete chains the next hop so flight
        // continues until idle or returnToIdle stops it.
        transform.DOMove(target, UnityEngine.Random.Range(0.2f, 0.4f)).SetEase(Ease.Linear).SetRelative(true).OnComplete(move);
    }
}
