/*
 * Reveals reward gems on four poles. CheckGems reads current counts and per-pole deltas from
 * InsertHighScore, saves the counts as the old ones and passes them to Up. Up hides gems beyond
 * each count, shows the ones already owned and queues the newly earned ones for a staggered
 * reveal. Queued gems appear one per EnableTrue call with an effect, a sound and an alpha fade.
 * After all the delays, DelayedCombine tells the gem groups to combine.
 */
using UnityEngine;
using System.Collections;

public class RewardsLogic : MonoBehaviour
{

    public GameObject lotki;
    public GameObject[] gem_groups_to_combine;
    public GameObject[] doors;
    bool flag = false;
    RewardsGemLogic tmp_rend;

    SoundControl sound_control;

    public GameObject[] gem_explode_effect;
    GameObject gem_fx_tmp;
    Vector3 ui_pos;
    public void Start()
    {
        GameObject go = GameObject.Find("Music");
        sound_control = (SoundControl)go.GetComponent(typeof(SoundControl));
    }

    float new_gem_show_delay_start = 2.0f;
    float gem_appear_speed = 3f;
    float new_gem_show_delay = 0.5f;
    public float combine_delay = 2f;
    public float counter_increment_speed = 1f;
    /// <summary>
    /// type is one-based, so type - 1 indexes the per-pole arrays. A gem whose id is no more than
    /// the count is owned, and it is new if its id is above count minus delta. For count 7 and
    /// delta 3, ids 5 to 7 are new, 1 to 4 show at once, and 8 and up are hidden.
    /// </summary>
    void Up(int[] gem_quantity_on_pole)
    {
        if (lotki == null)
        {
            Debug.Log("Lotki not set");
            return;
        }
        flag = false;
		
        // counter grows by counter_increment_speed for each new gem, which staggers their reveal
        // times.
        float counter = 0;

        RewardsGemLogic[] gems = lotki.GetComponentsInChildren<RewardsGemLogic>();
        foreach (RewardsGemLogic r in gems)
        {
            if (r.type > 4) Debug.Log(r.type + " type!");
            if (r.id < gem_quantity_on_pole[r.type - 1] + 1)
            {
                if (r.id > gem_quantity_on_pole[r.type - 1] - gems_per_pole_delta[r.type - 1])
                {
                    tmp_rend = r;

                    r.renderer.enabled = false;
                    bool open_door_or_not = false;
                    // A new gem with id 20 opens its pole's door only the first time; once the
                    // viewed flag is stored, later visits open the door without the animation.
                    if (r.id == 20)
                    {
                        if (InsertHighScore.GetViewedGemDoor(r.type - 1) == 0)
                        {
                            open_door_or_not = true;
                            InsertHighScore.SetViewedGemDoor(r.type - 1, 1);
                        }
                    }

                    // With the defaults, the third new gem appears at 2 + 2 * 0.5 = 3 s.
                    DelayedEnableTrue(tmp_rend, new_gem_show_delay_start + counter * new_gem_show_delay, open_door_or_not);
                    counter += counter_increment_speed;
                }
                else
                {
                    r.renderer.enabled = true;

                    if (r.id == 20)
                    {
                        if (InsertHighScore.GetViewedGemDoor(r.type - 1) != 0)
                        {
                            Debug.Log("I order you to open the door!");
                            doors[r.type - 1].SendMessage("SetState", true);
                        }
                    }
                }
            }
            else
            {
                r.renderer.enabled = false;
            }


            // flag becomes true once any gem is found, which enables the combine step.
            if (!flag) flag = true;
        }



        // For three new gems with the defaults, combine runs at 2 + 2 + 3 = 7 s.
        StartCoroutine(DelayedCombine(new_gem_show_delay_start + combine_delay + counter));
    }
	
	void SpawnGemExplodeEffect(Transform tr, int fx_id)
	{
		// fx_id is type - 1, and a null entry for that type skips the effect.
		if (gem_explode_effect[fx_id] != null)
		{
			Renderer r = tr.GetComponentInChildren<Renderer>();
			Vector3 p = r.bounds.center;
			
			gem_fx_tmp = Instantiate(gem_explode_effect[fx_id], p, Quaternion.identity) as GameObject;
			gem_fx_tmp.transform.parent = tr;
		}
	}
	
	
    void DelayedEnableTrue(RewardsGemLogic tr, float time, bool to_open_door_or_not_to_open_door)
    {
        // Each EnableTrue call takes the first queued gem, so gems appear in the order they were
        // queued.
        gem_array_list.Add(tr);

        Invoke("EnableTrue", time);
        if (to_open_door_or_not_to_open_door)
        {
            // The door opens 0.2 s after its gem appears.
            StartCoroutine(Cor(doors[tr.type - 1], time + 0.2f));
        }
    }

    IEnumerator Cor(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);

        // SetState opens the door, and P replays its animation with particles and sound.
        go.SendMessage("SetState", true);
        go.SendMessage("P", true);
    }
    ArrayList gem_array_list = new ArrayList();
    void EnableTrue()
    {
        // If the rewards screen has been closed, coroutines stop and the queue is cleared, so the
        // remaining invokes return at once.
        if (MegaGUI.rewards_go_.active == false)
        {
            StopAllCoroutines();
            gem_array_list = new ArrayList();
            return;
        }

        if (gem_array_list.Count == 0) return;

        RewardsGemLogic tr = gem_array_list[0] as RewardsGemLogic;
        gem_array_list.Remove(tr);
		
        SpawnGemExplodeEffect(tr.transform, tr.type-1); 


        sound_control.PlaySound("rewards_new_gem_appear", Vector3.zero, tr.transform);

        tr.renderer.enabled = true;

        hide_target = tr.transform;
        // Makes the gem fully transparent before BonusShowing raises its alpha.
        bonus_color = hide_target.renderer.material.GetColor("_Color");
        bonus_alpha = 0f;
        bonus_color.a = bonus_alpha;
        hide_target.renderer.material.SetColor("_Color", bonus_color);
        StartCoroutine(BonusShowing(gem_appear_speed));
    }
    Color bonus_color;
    float bonus_alpha;
    Transform hide_target;
    /// <summary>
    /// Raises alpha by speed per second, restarting itself each frame until alpha reaches 1; at
    /// speed 3 this takes about a third of a second.
    /// </summary>
    IEnumerator BonusShowing(float speed)
    {
        bonus_alpha += speed * Time.deltaTime;
        bonus_color.a = bonus_alpha;
        hide_target.renderer.material.SetColor("_Color", bonus_color);
        yield return new WaitForEndOfFrame();
        if (bonus_alpha < 1f)
        {
            StartCoroutine(BonusShowing(speed));
        }
    }

    IEnumerator DelayedCombine(float time)
    {
        yield return new WaitForSeconds(time);

        if (flag == true)
        {
            // Sends Combine to the first four groups; a group without a receiver is allowed.
            for (int i = 0; i < 4; i++)
            {
                gem_groups_to_combine[i].SendMessage("Combine", true, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// One entry per pole, indexed by type - 1.
    /// </summary>
    int[] gems_per_pole_delta; // разница сколько надо домонтировать

    int[] gems_old;
    /// <summary>
    /// Saves the current counts as the old counts first, then runs Up with them.
    /// </summary>
    void CheckGems()
    {
        int[] gems_quantity_on_pole;
        InsertHighScore.GetGems(out gems_quantity_on_pole);

        InsertHighScore.GetGemDelta(out gems_per_pole_delta);

        InsertHighScore.SetOldGems(gems_quantity_on_pole[0], gems_quantity_on_pole[1], gems_quantity_on_pole[2], gems_quantity_on_pole[3]);

        Up(gems_quantity_on_pole);
    }
}
