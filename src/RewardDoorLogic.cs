/*
 * Drives a reward door through two AnimatedTexture animations: the closed one on the child named
 * door and the open one on this object. SetState switches which renderer is visible and which
 * animation anim points to. Hovering plays sounds chosen by door_num and state, emits particles
 * and plays anim forward. Update reverses anim at its last frame when closed, or pauses it there
 * when open. Hover sounds and particles play again only 1.5 seconds after the pointer leaves.
 */
using UnityEngine;
using System.Collections;

public class RewardDoorLogic : MonoBehaviour
{
    AnimatedTexture anim;
    AnimatedTexture anim1;
    AnimatedTexture anim2;

    SoundControl sound_control;
	
	public Transform fx;
    public int door_num;

    /// <summary>
    /// Each exit starts its own coroutine, which allows the hover sound again after 1.5 s.
    /// </summary>
    void OnMouseExit()
    {
        hover_once = false;
        StartCoroutine(AllowHoverSound());
    }
	// Use this for initialization
	void Start ()
    {
        GameObject go = GameObject.Find("Music");
        sound_control = (SoundControl)go.GetComponent(typeof(SoundControl));

        anim2 = gameObject.GetComponent<AnimatedTexture>();
        // Requires a child named door.
        anim1 = transform.Find("door").gameObject.GetComponent<AnimatedTexture>();
        // Starts on the closed animation, matching closed's default of true.
        anim = anim1;
        if (anim == null || anim2 == null)
        {
            Debug.Log("reward door AnimatedTexture not found!");
        }
    }
	
	/// <summary>
	/// RewardsLogic sends this by message. true shows anim2 and plays it; false shows anim1.
	/// </summary>
	void SetState(bool b)
	{
		closed = !b;
		if (closed)
		{
			anim1.renderer.enabled = true;
			anim2.renderer.enabled = false;
            anim = anim1;
		}
		else
		{
			anim2.renderer.enabled = true;
			anim1.renderer.enabled = false;
            anim = anim2;
            anim.Play();
		}
	}
    IEnumerator AllowHoverSound()
    {
        yield return new WaitForSeconds(1.5f);
        allow_hover_sound = true;
    }
    bool allow_hover_sound = true;
    void OnMouseEnter()
    {
        if (allow_hover_sound)
        {
            if (closed)
            {
                sound_control.PlaySound("rewards_closed_door_hover", transform.position, null);
                sound_control.PlaySound("rewards_closed_animal_" + door_num + "_hover", transform.position, null);
            }
            else
            {
                sound_control.PlaySound("rewards_opened_animal_" + door_num + "_hover", transform.position, null);
            }
		
			if(fx==null) 
				fx = transform;
			if(fx.particleEmitter!=null) 
				fx.particleEmitter.Emit();
				
            allow_hover_sound = false;
        }
		
        if (closed)
        {
            anim = anim1;
        }
        else
        {
            anim = anim2;
        }


            // Plays forward unless the animation already sits on its last frame.
            if (anim != null && anim.Frame != anim.total_cells - 1)
            {
                anim.reverse = false;
                anim.Play();
            }
        
	}

    /// <summary>
    /// RewardsLogic sends this after SetState. It replays anim, emits particles from fx or, if fx
    /// is unset, from this transform, and plays the opened door sound.
    /// </summary>
    void P()
    {
        anim.Play();

        if (fx == null)
            fx = transform;
        if (fx.particleEmitter != null)
            fx.particleEmitter.Emit();
        sound_control.PlaySound("rewards_opened_door_hover", Vector3.zero, transform);
    }

    void P2()
    {
        anim.Play();
        sound_control.PlaySound("rewards_opened_door_hover", Vector3.zero, transform);
    }


    public bool closed = true;
    bool hover_once = false;
    void OnEnable()
	{

	}
	void Update ()
    {
        // On the last frame a closed door plays back in reverse, while an open one stays on that
        // frame.
        if (anim != null && anim.Frame == anim.total_cells - 1)
        {
            if (closed)
            {
                anim.reverse = true;
                anim.Play();
            }
            else
            {
                anim.Pause();
            }
        }
    }
}
