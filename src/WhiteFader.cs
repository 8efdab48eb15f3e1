/*
 * Covers the screen with a white-tinted texture whose alpha fades from opaque to clear; after
 * FadeOn it fades back to opaque using the second texture. OnGUI draws it on every GUI event, but
 * alpha changes only on Repaint events, so the fade advances once per frame. Nothing is drawn once
 * alpha reaches 0.
 */
using UnityEngine;

public class WhiteFader : MonoBehaviour {

    private Texture fade_texture;
    private Texture fade_texture_1;
    private Texture fade_texture_2;

    public float white_screen_speed_appear = 0.25f;

    /// <summary>
    /// True while fading out; FadeOn sets it false and nothing here sets it back.
    /// </summary>
    bool k = true;
    private float fade_alpha = 1f;

    private void DrawFadeWhiteTexture()
    {
        // White texture out
        if (fade_texture_1 == null)
		{
			fade_texture_1 = (Texture)Resources.Load("_GUI/tx_white_for_fade");
		}

        // White texture in
        if (fade_texture_2 == null)
        {
            fade_texture_2 = (Texture)Resources.Load("_GUI/tx_for_fade");
        }

        if (k)
        {
            fade_texture = fade_texture_1;
            if (Event.current.type == EventType.Repaint)
                fade_alpha -= white_screen_speed_appear * Time.deltaTime;
            if (fade_alpha < 0)
            {
                fade_alpha = 0;
            }
        }
        else
        {
            fade_texture = fade_texture_2;
            if (Event.current.type == EventType.Repaint)
                fade_alpha += white_screen_speed_appear * Time.deltaTime;
            if (fade_alpha > 1)
            {
                fade_alpha = 1;
            }
        }
        
		Color fade_color = Color.white;
        fade_color.a = fade_alpha;

		if (fade_alpha != 0)
		{
			GUI.color = fade_color;
			var screenRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(screenRect, fade_texture);
            GUI.color = Color.white;
		}
    }
    
    void Start()
    {
        fade_texture_1 = (Texture)Resources.Load("_GUI/tx_white_for_fade");
        fade_texture_2 = (Texture)Resources.Load("_GUI/tx_for_fade");
    }
	
    void FadeOn()
    {
        k = false;
    }

    void OnGUI()
    {
        DrawFadeWhiteTexture();
    }
}
