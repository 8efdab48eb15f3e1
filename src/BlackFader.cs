/*
 * Fades a full-screen texture from opaque to invisible when a level starts. Each repaint lowers
 * the alpha, and once it reaches 0 the texture is no longer drawn.
 */
using UnityEngine;

public class BlackFader: MonoBehaviour {
	
	Texture fade_texture;
	Texture fade_texture_2;

	float fade_alpha = 1.0f;

	public float white_screen_speed_appear = 0.25f;

	/// <summary>
	/// Only Repaint events lower the alpha, because OnGUI runs several times per frame; at the
	/// default 0.25 per second the fade lasts 4 seconds.
	/// </summary>
	void DrawFadeWhiteTexture()
	{
		if(fade_texture_2 == null){
			fade_texture_2 = (Texture)Resources.Load("_GUI/tx_for_fade");
		}
		fade_texture = fade_texture_2;

		//текстура для затемнения экрана при старте уровня
		if (Event.current.type == EventType.Repaint)
			fade_alpha -= white_screen_speed_appear * Time.deltaTime;
		if (fade_alpha < 0.0f) fade_alpha = 0.0f;
		Color fade_color = Color.white;
		fade_color.a = fade_alpha;
		if (fade_alpha != 0.0f)
		{
			GUI.color = fade_color;
			Rect fadein_texture_coords = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
			GUI.DrawTexture(fadein_texture_coords, fade_texture);
			// Resets the tint so later GUI drawing is not faded.
			GUI.color = Color.white;
		}
	
	
	}

	void Start(){
		fade_texture_2 = (Texture)Resources.Load("_GUI/tx_for_fade");
	}
	
	void OnGUI () {
		DrawFadeWhiteTexture();
	}
	
}//class BlackFader
