/*
 * Lights a group of lamps one after another when their shared trigger fires. In Start, each
 * SerialLamp joins the SerialLampTrigger in LevelManager.m_serial_lamps whose id equals
 * trigger_name, creating one if none exists. SerialLampTrigger.activate sorts its lamps by
 * GameObject name, gives each a staggered activation_time and flags the last. Each lamp's Update
 * counts time once shouldActivate is set, then lights its sprite or Light and flickers afterwards.
 * The last lamp resumes Repin's animation and path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG;
using DG.Tweening;

public class SerialLamp : MonoBehaviour
{
    public List<tk2dSprite> sprites = new List<tk2dSprite>();
    public List<GameObject> deactivate_on_activate = new List<GameObject>();
    private SerialLampTrigger lamp_trigger;
    public UndergroundLight underground_light;
    public float activation_time;
    public bool shouldActivate;
    private float activation_time_counter;
    public bool isLast;
    public string trigger_name = string.Empty;
    public bool updateRepinPath = true;
    public bool color;
    public bool goForGoal;
    public bool isOn;
    public float max_intensity = 16f;
    public bool alphaOverride = false;

    // Use this for initialization
    void Start()
    {
        // If several triggers share the name, the lamp joins each, and lamp_trigger keeps the
        // last.
        foreach (SerialLampTrigger t in LevelManager.instance.m_serial_lamps)
        {
            if (t.id == trigger_name)
            {
                t.lamps.Add(this);
                lamp_trigger = t;
                GetComponent<StaticLight>().hasChanged = false;
            }
        }

        // An empty trigger_name never creates a trigger, so such a lamp stays unregistered.
        if (lamp_trigger == null && trigger_name != string.Empty)
        {
            LevelManager.instance.m_serial_lamps.Add(new SerialLampTrigger(trigger_name));
            lamp_trigger = LevelManager.instance.m_serial_lamps[LevelManager.instance.m_serial_lamps.Count - 1];
            lamp_trigger.lamps.Add(this);
            GetComponent<StaticLight>().hasChanged = false;
        }
    }

    public void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Brightness is read from the red channel when color is set, otherwise from alpha.
        float alpha = color ? GetComponent<tk2dSprite>().color.r : GetComponent<tk2dSprite>().color.a;

        if (isOn)
        {
            // While on, brightness flickers randomly between 0.9 and 1 every frame.
            float r = Random.Range(0.9f, 1f);

            if (!color)
            {
                GetComponent<tk2dSprite>().color = new Color(GetComponent<tk2dSprite>().color.r, GetComponent<tk2dSprite>().color.g, GetComponent<tk2dSprite>().color.b, r);
            }
            else
            {
                GetComponent<tk2dSprite>().color = new Color(r, r, r, GetComponent<tk2dSprite>().color.a);
            }
        }

        if (!isOn)
        {
            // Time accumulates only while the lamp is not yet lit: a sprite alpha below 1, or a
            // Light intensity of exactly 0.
            if (shouldActivate &&
                ((GetComponent<StaticLight>().isSprite && alpha < 1)
            ||
                (!GetComponent<StaticLight>().isSprite && GetComponent<Light>().intensity == 0f)))
            {
                activation_time_counter += Time.deltaTime;

                if (activation_time_counter >= activation_time)
                {
                    LevelManager.instance.playSound("spotlight");
                    isOn = true;

                    if (underground_light)
                    {
                        underground_light.activate(GetComponent<Light>());
                    }

                    if (GetComponent<StaticLight>().isSprite)
                    {
                        // alphaOverride keeps the sprite's existing alpha instead of forcing 1.
                        GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, alphaOverride ? GetComponent<tk2dSprite>().color.a : 1f);
                    }
                    else
                    {
                        GetComponent<Light>().intensity = max_intensity;
                    }

                    for (int i = 0; i < sprites.Count; i++)
                    {
                        sprites[i].color = new Color(1f, 1f, 1f, 1f);
                    }

                    foreach (GameObject t in deactivate_on_activate)
                    {
                        t.SetActive(false);
                    }

                    GetComponent<StaticLight>().calculateLight();

                    if (isLast)
                    {
                        // The last lamp unpauses Repin's animation even when updateRepinPath is
                        // false.
                        Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
                    }

                    if (isLast && updateRepinPath)
                    {
                        // Without goForGoal Repin resumes through handleBasic, otherwise it walks
                        // to the level's goal tile, and traverse is set only if that call
                        // succeeds.
                        if (!goForGoal)
                        {
                            if (Repin.inst.repin_walk.m_repin_path.handleBasic(false, true))
                            {
                                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                            }
                        }
                        else
                        {
                            if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile))
                            {
                                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                            }
                        }
                    }

                    // Clearing isLast ensures the path update runs only once.
                    isLast = false;
                }
            }
        }
    }
}

public class SerialLampTrigger
{
    public SerialLampTrigger(string a_id)
    {
        id = a_id;
    }

    /// <summary>
    /// Activates the linked machine and stops LightBlockStatic objects on Repin's tile from giving
    /// a closest tile. It then clears the target flag on Repin's tile and staggers the lamps one
    /// second apart. With the default 1.5, lamps light at 1.5, 2.5, 3.5 s and so on, each measured
    /// from the lamp's own counter.
    /// </summary>
    public void activate(float a_start_offset = 1.5f)
    {
        if (machine != null)
        {
            machine.activate();
        }

        LightBlockStatic[] t = (LightBlockStatic[])Object.FindObjectsOfType<LightBlockStatic>();

        foreach (LightBlockStatic l in t)
        {
            if (l.myClosestTile != null &&
                l.myClosestTile.index == Repin.inst.onTile.index)
            {
                l.canGiveClosestTile = false;
            }
        }

        LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target = false;

        // Sorting uses the default string comparer, so "Lamp10" comes before "Lamp2".
        lamps = lamps.OrderBy(x => x.gameObject.name).ToList();

        int i = 0;

        foreach (SerialLamp l in lamps)
        {
            l.shouldActivate = true;
            l.activation_time = i == 0 ? a_start_offset : (float)(i) + a_start_offset;

            if (i == lamps.Count - 1)
            {
                l.isLast = true;
            }

            i++;
        }
    }

    public List<SerialLamp> lamps = new List<SerialLamp>();

    public string id = string.Empty;
    public int index = -1;
    public SerialLampMachine machine;
}
