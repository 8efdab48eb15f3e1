/*
 * Eases this renderer's "_Emission" colour each frame. It moves toward emission_red while the
 * mouse is over the object, back to the colour read at Start otherwise, and toward Level's explode
 * colour once emission_for_explode is set. The red is held back while a FadeObject on this object
 * is below its maximum.
 */
using UnityEngine;

public class ChestEmissionRed : MonoBehaviourEx 
{
	public Color emission_red = Color.red;
	private Color standart_color;
	private Color current_color;
	
	private bool mouse_over;

	public bool emission_for_explode;

	private bool dont_set_current_color;
	
	void Start()
	{
		if (!dont_set_current_color)
		{
			standart_color = renderer.material.GetColor("_Emission");
			current_color = standart_color;
		}
	}
	
	void Update () 
	{
		
		if (emission_for_explode)
		{
			// A Lerp factor of game_delta_time*5 closes only a fraction of the gap each frame, so
			// the colour approaches its target over many frames.
			current_color = Color.Lerp(current_color, Level.instance.emission_for_explode_color, Level.game_delta_time * 5.0f); 
			renderer.material.SetColor("_Emission", current_color);
			
			return;
		}
		
		bool do_not_have_emisiion = true;
		
		FadeObject fade = (FadeObject)GetComponent(typeof(FadeObject));
		if (fade != null && !fade.IsMaximum() && fade.maximum > fade.minimum)
		{
			do_not_have_emisiion = false;	
		}
		
		if (mouse_over && do_not_have_emisiion)
		{
			current_color = Color.Lerp(current_color, emission_red, Level.game_delta_time * 5.0f); 
		}
		else
		{
			current_color = Color.Lerp(current_color, standart_color, Level.game_delta_time * 4.0f);
		}
		
		renderer.material.SetColor("_Emission", current_color);
	}
	
	public void OnMouseOver()
	{
		mouse_over = true;
	}
	
	public void OnMouseExit()
	{
		mouse_over = false;
	}
	
	public bool IsStartColor()
	{
		return current_color == standart_color;
	}
	
	public Color CurrentColor
	{
		get
		{
			return current_color;
		}
		set
		{
			// The setter rereads the material colour as the rest colour and sets the flag, so a
			// value assigned before Start survives Start.
			standart_color = renderer.material.GetColor("_Emission");
			current_color = value;
			dont_set_current_color = true;
			
			renderer.material.SetColor("_Emission", current_color);
		}
	}
}
