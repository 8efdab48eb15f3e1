/*
 * Runs a logo splash. The first plane fades in over about one second, then FadeGUI plays and
 * drives the second plane's alpha. A black fade is shown once FadeGUI's alpha reaches 1, and after
 * delay seconds the _Splash scene is loaded.
 */
using UnityEngine;

public class ShowLogo : MonoBehaviour {

	public Texture2D 	tx_logo;
	public Texture2D 	tx_logo_grey;
	private FadeGUI 	f;
	public GameObject 	black_go;

	public float 		box_width = 1024f;
	public float 		box_height = 768f;

	public float 		delay = 4f;
	private float		speed_in = 1f;
	public float 		black_delay = 0.1f;
	public GUISkin 		fairy_gui_skin;

	public GameObject 	plane_1;
	public GameObject 	plane_2;

	private Color 		c_1;
	private Color 		c_2;

	private bool 		grey_logo_shown;

	private float 		gui_alpha;
	private float 		t;

	private bool 		loading_label_show;

	private FadeController fade_controller;
	public GameObject loading_text;

	void Start()
	{
		f = (FadeGUI)gameObject.GetComponent(typeof(FadeGUI));

		fade_controller = black_go.GetComponent<FadeController>();

		if(!Application.isEditor)
		{
			Screen.showCursor = false;
			Screen.lockCursor = true;
		}


		// The original colors are kept so Update can vary only the alpha; both planes start
		// invisible.
		c_1 = plane_1.renderer.material.GetColor("_Color");
		c_2 = plane_2.renderer.material.GetColor("_Color");

		plane_1.renderer.material.SetColor("_Color", new Color(c_1.r, c_1.g, c_1.b, 0f));
		plane_2.renderer.material.SetColor("_Color", new Color(c_2.r, c_2.g, c_2.b, 0f));

		Invoke("Some", delay);
	}

	private void FadeControl()
	{
		fade_controller.Show();
	}
	void Update()
	{

		// t grows by speed_in per second, so with speed_in 1 the first plane is fully opaque after
		// one second.
		gui_alpha = Mathf.Lerp(0f, 1f, t);
		
		t = t + speed_in * Time.deltaTime;
		
		if(gui_alpha >= 1f)
		{
			grey_logo_shown = true;
			f.Play();
		}
		
		if(f.gui_alpha >= 1f)
		{
			// Schedules FadeControl black_delay seconds later, on every frame that FadeGUI's alpha
			// is at 1.
			Invoke("FadeControl",  black_delay);

		}

		CheckSceneFinished();

		plane_1.renderer.material.SetColor("_Color", new Color(c_1.r, c_1.g, c_1.b, gui_alpha));
		if(grey_logo_shown && f != null)
		{
			plane_2.renderer.material.SetColor("_Color", new Color(c_2.r, c_2.g, c_2.b, f.gui_alpha));

		}


	}

	private void CheckSceneFinished()
	{
		if(f.finished)
		{
		}

	}

	private void Some()
	{

		loading_label_show = true;
		
		SceneManager.LoadLevel("_Splash");

	}
}
