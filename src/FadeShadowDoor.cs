/*
 * Fades this object's material between opaque black and transparent: the static ShadowEnable flag
 * sets the direction, and each Update moves the static shared alpha by Level.game_delta_time,
 * clamps it to 0..1 and applies it.
 */
using UnityEngine;

public class FadeShadowDoor : MonoBehaviour
{
	private static bool shadow_enabled = true;
	private static Color shadow_color = new Color(0,0,0,1);
	
	void Start()
	{
		renderer.material.color = shadow_color;
	}

    public static bool ShadowEnable
    {
        get{return shadow_enabled;}
        set{if (shadow_enabled != value){shadow_enabled=value;}}
    }

	void Update()
	{
		if (shadow_enabled)
		{
            shadow_color.a += Level.game_delta_time;
            if (shadow_color.a > 1){shadow_color.a = 1;}
		}
		else
		{
            shadow_color.a -= Level.game_delta_time;
            if (shadow_color.a < 0){shadow_color.a = 0;}
		}
		renderer.material.color = shadow_color;
	}
}
