/*
 * Waits until the clip Take 001 passes event_time, or reaches zero when play_back is set. It then
 * activates the target, plays any FadeScale and FadeObject on this object, emits the target's
 * particles and loads next_scene_name. Escape skips straight to the scene load.
 */
using UnityEngine;


public class OnAnimationFinishedScript : MonoBehaviour
{
    bool flag = true;
    public Transform target;
    public float event_time = 31.5f;
    public string next_scene_name = "_Room";
    public float load_timeout;
	
	[SerializeField]
	private bool play_back;
	
	void Start ()
    {
        Screen.showCursor = false;
        fs = gameObject.GetComponent(typeof(FadeScale)) as FadeScale;
        fo = gameObject.GetComponent(typeof(FadeObject)) as FadeObject;
    }

    FadeScale fs;
    FadeObject fo;
    bool load_scene = false;
    
    void Update ()
    {
		// && binds tighter than ||, so this is true either when playing forward past event_time or
		// when playing backward at or below zero.
		if (!play_back && animation["Take 001"].time > event_time || play_back && animation["Take 001"].time <= 0f)
		{
	        if (flag) 
			{
	            // flag lets this fire only once; with a null target it only logs and loads no
	            // scene.
	            flag = false;
	            if (target != null)
	            {
					target.gameObject.SetActiveRecursively(true);
	                if (fs != null)
	                    fs.Play();
	                if (fo != null)
	                    fo.Play();
					target.particleEmitter.Emit();


	                LoadNextScene();
	            }
	            else
	            {
	                Debug.Log(this.GetType().ToString() + "target==null");
	            }
	        }
    	}

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LoadNextScene();
        }

    }
    void LoadNextScene()
    {
        // Stops a second load when both Escape and the animation trigger call this.
        if (load_scene == false)
        {
            load_scene = true;
        }
        else
        {
            return;
        }


        if (MegaGUI.watch_intro_again_mode)
        {
            MegaGUI.entered_from_game = true;
            MegaGUI.entered_from_game_into_menu = false;
        }
        // Both room scenes load with NeedWhite set and no loading screen.
        if (next_scene_name == "_Room" || next_scene_name == "_Room_end")
        {
            SceneManager.NeedWhite = true;
            SceneManager.I.need_loading_screen = false;
        }

        SceneManager.LoadLevel(next_scene_name);
    }

}
