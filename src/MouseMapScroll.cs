/*
 * Edge-scrolls this object over the XZ plane when the mouse touches a screen edge, moving relative
 * to its own yaw. Each LateUpdate sets a goal position one frame's worth of scroll speed away for
 * each enabled edge the mouse is on. Edges are checked left, right, bottom, top, and later ones
 * overwrite earlier goals. The bottom and top goals are clamped against the level limits, then x
 * and z ease toward the goal; y is never changed.
 */
using UnityEngine;

public class MouseMapScroll : MonoBehaviour {

    float mx = 0;
    float my = 0;

    public float scrollSpeedX = 400;
    public float scrollSpeedY = 400;

	public bool is_enabled = true;

	public bool top_scrolling_enabled = true;
	public bool bottom_scrolling_enabled = true;
	public bool left_scrolling_enabled = false;
	public bool right_scrolling_enabled = false;

    float mrot_y = 0;
    float deltapos_x = 0;
    float deltapos_z = 0;

	public float level_start_scroll_limit = 300;
	public float level_end_scroll_limit = 0;

	Vector3 tmp_pos;

    /// <summary>
    /// Lerp factor per second: at 60 fps t is about 0.0083, so each frame closes under 1% of the
    /// gap to tmp_pos. tmp_pos persists between frames, so the object keeps easing toward the last
    /// goal after the mouse leaves the edge.
    /// </summary>
    float scroll_damping = 0.5f;

    void Start () {
		tmp_pos = transform.position;
	
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if (is_enabled)
		{
			//take mouse position
			mx = Input.mousePosition.x;
			my = Input.mousePosition.y;

			//get rotation of object which goes "scrolling"
			mrot_y = transform.eulerAngles.y;

			//scrolling left?
			if (left_scrolling_enabled)
	        if (mx <= 0)
	        {
				//calculate deltapositions x & z
                deltapos_x = scrollSpeedX * Mathf.Sin(mrot_y * Mathf.Deg2Rad);
                // sin and cos of the yaw give the forward direction (sin, cos) in XZ. The left
                // step uses its perpendicular (-cos, sin), so at yaw 0 this moves along -x.
                deltapos_z = scrollSpeedY * Mathf.Cos(mrot_y * Mathf.Deg2Rad);
                //get new position
				tmp_pos = new Vector3(transform.position.x - deltapos_z * Time.deltaTime, transform.position.y, transform.position.z + deltapos_x * Time.deltaTime);
	        }

			//scrolling right?
			if (right_scrolling_enabled)
	        if (mx >= Screen.width - 1)
	        {
				//calculate deltapositions x & z
                deltapos_x = scrollSpeedX * Mathf.Sin(mrot_y * Mathf.Deg2Rad);
                deltapos_z = scrollSpeedY * Mathf.Cos(mrot_y * Mathf.Deg2Rad);
				//get new position
                tmp_pos = new Vector3(transform.position.x + deltapos_z * Time.deltaTime, transform.position.y, transform.position.z - deltapos_x * Time.deltaTime);
	        }

			//scrolling bottom?
			if (bottom_scrolling_enabled)
	        if (my <= 1)
	        {
				//calculate deltapositions x & z
                deltapos_x = scrollSpeedX * Mathf.Sin(mrot_y*Mathf.Deg2Rad);
                deltapos_z = scrollSpeedY * Mathf.Cos(mrot_y*Mathf.Deg2Rad);
				//get new position
				tmp_pos = new Vector3(transform.position.x - deltapos_x * Time.deltaTime, transform.position.y, transform.position.z - deltapos_z * Time.deltaTime);

				// Both x and z are snapped to the same limit, so at the default 300 a goal with x
				// 310 becomes (300, y, 300).
				if (tmp_pos.x > level_start_scroll_limit)
				{
					tmp_pos = new Vector3 (level_start_scroll_limit, tmp_pos.y, (level_start_scroll_limit));
				}
	        }

			//scrolling top?
			if (top_scrolling_enabled)
	        if (my >= Screen.height)
	        {
				//calculate deltapositions x & z
                deltapos_x = scrollSpeedX * Mathf.Sin(mrot_y * Mathf.Deg2Rad);
                deltapos_z = scrollSpeedY * Mathf.Cos(mrot_y * Mathf.Deg2Rad);
				//get new position
                tmp_pos = new Vector3(transform.position.x + deltapos_x * Time.deltaTime, transform.position.y, transform.position.z + deltapos_z * Time.deltaTime);

				if (tmp_pos.x < level_end_scroll_limit)
				{
					tmp_pos = new Vector3 (level_end_scroll_limit, tmp_pos.y, (level_end_scroll_limit));
				}
	        }

            //scrolling - if scroll is enabled just do it
            transform.position = new Vector3(
            Mathf.Lerp(transform.position.x, tmp_pos.x, scroll_damping * Time.deltaTime),
            transform.position.y,
            Mathf.Lerp(transform.position.z, tmp_pos.z, scroll_damping * Time.deltaTime));

		} //is_enabled

	} //update
}
