using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen I=null;
	/// <summary>
	/// Set by Switch and used up by the next OnGUI pass, which copies fade_pause into
	/// cur_fade_pause.
	/// </summary>
	public static bool need_set_fade_pause=false;
	
	private float cur_fade_pause;
		
	public float fade_pause = 3.0f;
	/// <summary>
	/// Opacity of the black overlay, which DrawFadeTexture keeps between 0 and 1.
	/// </summary>
	private float fade_alpha = 1.0f;
	Texture fade_texture;	
	
	bool show_level = true;
	public float black_screen_speed_appear = 5.0f;
	public float black_screen_speed_disappear = 0.5f;
	
	public GameObject loading_screen;
	public float loading_screen_scale_factor = 1;
	GameObject created_loading_screen;
	public Vector3 loading_screen_offset;
	public float loading_screen_rotation_x;
	
	void Awake()
	{
		I=this;
		// Starts disabled so that OnGUI does nothing until Load enables it.
		enabled=false;
	}
	
	void DrawFadeTexture()
	{
		Color color = Color.black;
		// Alpha changes only on Repaint because OnGUI runs for several events each frame, and each
		// event would otherwise step the fade again.
		if (Event.current.type == EventType.Repaint)
			if(show_level)
			{
				if(created_loading_screen != null)
				{
				// While a loading screen is still up, the overlay first fades to black; at full
				// black the screen is destroyed, and the else branch then fades the overlay out.
				fade_alpha += black_screen_speed_appear * Time.deltaTime;
				if(fade_alpha > 1)
				{
					fade_alpha = 1;
					Destroy(created_loading_screen);
				}
				}
				else
					fade_alpha -= black_screen_speed_disappear * Time.deltaTime;
				
				if(fade_alpha < 0)
					fade_alpha = 0;
			}
			else
			{
				// Loading: with an appear speed of 5, alpha climbs from 0 to 1 in 0.2 s; the
				// prefab is then spawned, and the overlay fades out at 0.5 per second, taking 2 s.
				if(created_loading_screen == null)
				{
					fade_alpha += black_screen_speed_appear * Time.deltaTime;
					if(fade_alpha > 1)
					{
						fade_alpha = 1;
						// The prefab is placed at the camera's x and z on the ground plane, then
						// parented to the camera, tilted, scaled and set to local y 0 plus the
						// offset.
						Vector3 ppp = new Vector3(Camera.mainCamera.transform.position.x,0,Camera.mainCamera.transform.position.z);
						created_loading_screen = (GameObject)Instantiate (loading_screen,ppp,Quaternion.identity);
						created_loading_screen.transform.parent = Camera.mainCamera.transform;
						created_loading_screen.transform.localEulerAngles = new Vector3(loading_screen_rotation_x,0,0);
						created_loading_screen.transform.localScale *= loading_screen_scale_factor;
						created_loading_screen.transform.localPosition = new Vector3(created_loading_screen.transform.localPosition.x,0,created_loading_screen.transform.localPosition.z)+loading_screen_offset;
					}
				}
				else
				{
					fade_alpha -= black_screen_speed_disappear * Time.deltaTime;
					if(fade_alpha < 0)
						fade_alpha = 0;
				}
			}
		
		color.a = fade_alpha;
		if (fade_alpha != 0)
		{
			GUI.color = color;
			Rect buff_rect=new Rect(0,0,Screen.width,Screen.height);
			GUI.DrawTexture(buff_rect, fade_texture);
			GUI.color = Color.white;
		}
	}
	
	
	
	
	public static void Load(string scene_name)
	{
		I.enabled=true;
		I.Switch(scene_name);
	}
	
	
	void Switch(string scene_name)
	{		
		need_set_fade_pause = true;
		
		next_scene_name = scene_name;			
	}
	
	public static bool stop_all_coroutines = false;
	string next_scene_name;
	bool go_to_main_menu;
	int pos_x;
	void OnGUI()
 	{	
		if(need_set_fade_pause)
		{
			cur_fade_pause = fade_pause;
			need_set_fade_pause = false;
		}		
		if(fade_texture == null)
		{
			fade_texture = (Texture) Resources.Load("_GUI/tx_for_fade");			
		}
		// Cleared on every pass and raised only while the countdown runs, so other code sees it
		// true only during a switch.
		stop_all_coroutines = false;
		
		if(go_to_main_menu || (cur_fade_pause>0))
		{	
			stop_all_coroutines = true;
			StopAllCoroutines();
			
			cur_fade_pause -= Time.deltaTime;
			show_level = false;
			// Once the countdown crosses zero it is clamped so this branch stops running, and the
			// stored scene is loaded.
			if(cur_fade_pause<0)
			{	
				cur_fade_pause = 0;
				SceneManager.LoadLevel(next_scene_name);
			}
			
		}
		DrawFadeTexture();
	}	
}
