/*
 * Fades the material color of shadow objects in or out together, because the color and the enabled
 * flag are static and shared, so ShadowEnable switches every instance at once.
 */
using UnityEngine;

public class FadeShadow : MonoBehaviour {

	private static bool shadow_enabled = true;
	
	private static Color shadow_color = new Color(0,0,0,1);
	
	void Start () 
	{
        renderer.material.color = shadow_color;
	}
	
	void Update () 
	{
		
		
		if(shadow_enabled)
		{
			// Every instance's Update steps the same shared alpha by Level.game_delta_time, so
			// with two instances a full fade takes about half a second instead of one.
			shadow_color.a += Level.game_delta_time;
			if(shadow_color.a > 1.0f)shadow_color.a = 1.0f;
		}
		else
		{
			shadow_color.a -= Level.game_delta_time;
			if(shadow_color.a < 0.0f)shadow_color.a = 0.0f;
		}
		
		renderer.material.color = shadow_color;
	}
	
	public static bool ShadowEnable
	{
		set { if(shadow_enabled != value){ shadow_enabled = value;}}
		get { return shadow_enabled; }
	}

    
}
