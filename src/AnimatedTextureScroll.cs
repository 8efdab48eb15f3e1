/*
 * Scrolls the texture on this object's renderer material every frame. The horizontal offset grows
 * steadily with time. The vertical offset follows how far the camera has moved along x since
 * Start, as a share of the Level's scroll range. Start finds the camera and the "Game" object by
 * name and logs any that are missing; in that case the vertical offset is never computed.
 */
using UnityEngine;


public class AnimatedTextureScroll : MonoBehaviour 
{
    private bool paused;
    
    public string mat_name = "_MainTex";

    public bool play_automatically = false;

	public Vector2 speed = new Vector2(0,1f);

	private Vector2 offset;

    private Transform cam_transform;
    private Vector3 base_camera_position;

    private GameObject go_game;
    private Level lev_script;

    private float top_limit;
    private float bottom_limit;
    private float scroll_distance;
    private float cam_offset;

	
	void Start () 
	{
        GameObject cam_go = GameObject.Find("maine_base_camera");
        if (cam_go != null) { cam_transform = cam_go.transform; }

        if (cam_transform != null)
        {
            base_camera_position = cam_transform.position;
        }

        if (cam_transform == null)
        {
            Debug.Log("cam not found!");
        }

        go_game = GameObject.Find("Game");
        if (go_game != null)
        {
            lev_script = go_game.GetComponent(typeof(Level)) as Level;
        }

        if (go_game == null)
        {
            Debug.Log("Game go not found");
        }

        if (lev_script != null)
        {
            top_limit = lev_script.topscroll_limit;
            bottom_limit = lev_script.bottomscroll_limit;
            // The range is positive only when topscroll_limit is above bottomscroll_limit.
            // Otherwise SetSpriteAnimation never updates cam_offset.
            scroll_distance = top_limit - bottom_limit;
        }

        if (lev_script == null)
        {
            Debug.Log("Level script not found");
        }
	}

	
	void Update ()
	{
        SetSpriteAnimation();
	}
		
    void SetSpriteAnimation ()
    {
        if (paused)
        {
            return;
        }
        if (scroll_distance > 0f && cam_transform != null)
        {
            // Example: the camera moved 50 units right, speed.y is 1 and scroll_distance is 200,
            // so cam_offset = -(50*1)/200 = -0.25.
            cam_offset = -((cam_transform.position.x - base_camera_position.x) * speed.y) / scroll_distance;
        }

        offset = new Vector2(offset.x + speed.x * Time.deltaTime, cam_offset);
        
        // Past 1 the offset resets to 0 instead of wrapping by 1, so the fractional overshoot is
        // dropped.
        if (offset.x > 1f) { offset.x = 0f; }

        renderer.material.SetTextureOffset(mat_name, offset);
    }
}
