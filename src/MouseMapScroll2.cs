/*
 * Scrolls the camera over the XZ plane when the pointer is at a screen edge. Each LateUpdate calls
 * CheckSpace, which builds a wanted position along the camera's yaw from the pointer, on-screen
 * buttons, level flags or an automatic show-level mode. It can snap that target to the hero when
 * Space is pressed, clamps it to the level limits and eases the transform toward it. ResetScroll
 * puts the current and wanted positions at 300,300, the same offset the hero snap adds.
 * CheckIntersection is a standalone 2D segment test.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 162

public class MouseMapScroll2 : MonoBehaviour
{
	float mx, my, mrot_y;
	float deltapos_x, deltapos_z;
	public float scrollSpeedX = 400f;
	public float scrollSpeedY = 400f;
	public bool is_enabled = true;
	public float scroll_damping = 2f;
	
	/// <summary>
	/// current_* is the eased position written to the transform; wanted_* is the target that
	/// CheckSpace sets and clamps.
	/// </summary>
	float current_position_x;
	float wanted_position_x;
	float current_position_z;
	float wanted_position_z;
	
	public bool top_scrolling_enabled=true;
	public bool bottom_scrolling_enabled=true;
	public bool left_scrolling_enabled=false;	
	public bool right_scrolling_enabled=false;
	
	Transform center_target;
	bool show_level = false;
	public float show_level_speed_coeff = 1.3f;
	float curr_wait_time_for_show_level=0;
	public float wait_time_for_show_level = 5f;
	
	public float level_start_scroll_limit = -75;
	public float level_end_scroll_limit = 300;
	
	public static MouseMapScroll2 I;
	
	void Awake()
	{
		I=this;		
	}
	
	void Start()
	{			
		ResetScroll();			
	}
	
	public void ResetScroll()
	{
		// StopCoroutine with a name cancels a WaitAndCheckSpace only if it was started with the
		// same name string.
		StopCoroutine("WaitAndCheckSpace");
		current_position_x = wanted_position_x = 300;
		current_position_z = wanted_position_z = 300;
		transform.position = new Vector3(current_position_x, transform.position.y, current_position_z);		
	}
	
	
	[HideInInspector]
	public bool button1bottom_pressed = false;
	[HideInInspector]
	public bool button2bottom_pressed = false;
	[HideInInspector]
	public bool button1up_pressed = false;
	[HideInInspector]
	public bool button2up_pressed = false;
	
	void LateUpdate()
	{
		CheckSpace(false);
	}
	
	
	/// <summary>
	/// Runs CheckSpace once after the delay; a true _press forces the hero snap as if Space had
	/// been pressed.
	/// </summary>
	public IEnumerator WaitAndCheckSpace(float _time,bool _press)
	{
      	yield return new WaitForSeconds(_time);
     	CheckSpace(_press);
  	}
	
	public Transform mouse_plane;
	public bool ShowLevel
	{	get
		{return show_level;}
		// Setting the value restarts the delay before automatic scrolling begins, even when the
		// value does not change.
		set
		{
			show_level = value;
			curr_wait_time_for_show_level = wait_time_for_show_level;
		}
	}
	
	
	bool is_scrollable = false;
	void SetScrollable(bool value)
	{
		is_scrollable = value;
	}
	
	void CheckSpace(bool _press)
	{
		// Nothing moves until SetScrollable(true) has been called.
		if (!is_scrollable)
			return;
		if(is_enabled)
		{
			float speed_coeff = 1;		
			if(show_level)
			{
				// Show-level mode waits wait_time_for_show_level, counted down in
				// Level.game_delta_time. It then scrolls toward the top edge at
				// show_level_speed_coeff times the normal speed.
				curr_wait_time_for_show_level-=Level.game_delta_time;
				if(curr_wait_time_for_show_level>0)
					return;
				speed_coeff = show_level_speed_coeff;
				my = Screen.height;
			}
			else
			{
				mx = Input.mousePosition.x;
				my = Input.mousePosition.y;
				// Level.hole_up and hole_down only override a pointer that is outside the 5-pixel
				// edge bands: hole_up forces bottom scrolling and hole_down forces top scrolling.
				if(my>=5 && my<=(Screen.height-5))
				{
					if(Level.hole_up)
						my = 0;
					if(Level.hole_down)
						my = Screen.height;
				}
			}
								
			mrot_y = transform.eulerAngles.y;
			if (left_scrolling_enabled)
			if(mx < 0)
			{
				// 0.017453292 is pi/180, and (sin, cos) of the yaw is the camera's forward
				// direction in XZ. At yaw 0 and speed 400, the top edge sets wanted z to the
				// transform's z plus 400 and leaves x unchanged. Left and right use the
				// perpendicular direction.
				deltapos_x = scrollSpeedX*Mathf.Sin(mrot_y * 0.017453292f);
				deltapos_z = scrollSpeedY*Mathf.Cos(mrot_y * 0.017453292f);
				wanted_position_x = transform.position.x-deltapos_z;
				wanted_position_z = transform.position.z+deltapos_x;
			}
			if (right_scrolling_enabled)
			if (mx > Screen.width-1)
			{
				deltapos_x = scrollSpeedX*Mathf.Sin(mrot_y * 0.017453292f);
				deltapos_z = scrollSpeedY*Mathf.Cos(mrot_y * 0.017453292f);
				wanted_position_x = transform.position.x+deltapos_z;
				wanted_position_z = transform.position.z-deltapos_x;
			}
			if(bottom_scrolling_enabled)
			if ((my < 5) || button1bottom_pressed || button2bottom_pressed)
			{
				deltapos_x = speed_coeff*scrollSpeedX*Mathf.Sin(mrot_y * 0.017453292f);
				deltapos_z = speed_coeff*scrollSpeedY*Mathf.Cos(mrot_y * 0.017453292f);
				wanted_position_x = transform.position.x-deltapos_x;
				wanted_position_z = transform.position.z-deltapos_z;
			}
			// The branches run in order, so when several fire, the last one, top, decides the
			// target.
			if(top_scrolling_enabled)
			if ((my > (Screen.height-5)) || button1up_pressed || button2up_pressed)
			{
				deltapos_x = speed_coeff*scrollSpeedX*Mathf.Sin(mrot_y * 0.017453292f);
				deltapos_z = speed_coeff*scrollSpeedY*Mathf.Cos(mrot_y * 0.017453292f);
				wanted_position_x = transform.position.x+deltapos_x;
				wanted_position_z = transform.position.z+deltapos_z;
			}			

			// True when _press is set or when Space went down this frame.
			if (!_press && Input.GetKeyDown(KeyCode.Space) || _press)
			{				
				if (mouse_plane != null)
				{
					// The snap runs only when level_start_scroll_limit isn't -75 or
					// level_end_scroll_limit isn't 300, and only with the pointer more than 5
					// pixels inside the camera's vertical pixel range.
					if (level_start_scroll_limit != -75 ||  level_end_scroll_limit != 300)
					{
						if (Input.mousePosition.y < Camera.main.pixelRect.yMax - 5)
						{
						if (Input.mousePosition.y > Camera.main.pixelRect.y + 5)
						{
						Vector3 convert_my_pos = Camera.main.WorldToScreenPoint(Level.hero_script.transform.position);
						// The hero's screen height is kept but x moves to the screen centre. A ray
						// from there, up to 1000 units long, is cast against mouse_plane to find
						// the ground point, and adding 300 to both axes matches the offset
						// ResetScroll uses.
						convert_my_pos.x = Screen.width * 0.5f;
						Ray p2p_ray = Camera.main.ScreenPointToRay(new Vector3(convert_my_pos.x, convert_my_pos.y, 1000));
						RaycastHit hit_result = new RaycastHit();
						if (mouse_plane.collider.Raycast(p2p_ray,out hit_result,1000))
						{
							wanted_position_x = hit_result.point.x + 300;
							wanted_position_z = hit_result.point.z + 300;
						}
						}
						}
					}
				}
			}
			
			// Show-level mode ends once the target comes within 10 units of the end limit.
			if(show_level && wanted_position_x < level_end_scroll_limit + 10)
				show_level = false;
			
			// Both coordinates take the same limit value, so a clamped target lies on the line
			// where x equals z.
			if (wanted_position_x > level_start_scroll_limit) 
			{
				wanted_position_x  = level_start_scroll_limit;
				wanted_position_z  = level_start_scroll_limit;
			}			
			if (wanted_position_x < level_end_scroll_limit) 
			{
				wanted_position_x  = level_end_scroll_limit;
				wanted_position_z  = level_end_scroll_limit;
			}			
		  	// Each frame closes scroll_damping times delta time of the remaining gap; at damping 2
		  	// and a delta of 0.02, that is 4 percent.
		  	current_position_x = Mathf.Lerp(current_position_x, wanted_position_x, scroll_damping * Level.game_delta_time);
			current_position_z = Mathf.Lerp(current_position_z, wanted_position_z, scroll_damping * Level.game_delta_time);		 		  
			transform.position = new Vector3(current_position_x, transform.position.y, current_position_z);
		}		
	}
	
	/// <summary>
	/// Tests whether two segments properly cross and returns the crossing point. Each line is
	/// written as a*x+b*y+c=0 with normal (-dir.y, dir.x), and each segment's endpoints must fall
	/// on opposite sides of the other line, so touching or collinear cases return false. For
	/// (0,0)-(2,0) against (1,-1)-(1,1), the side values are 2 and -2, giving t = 2/4 = 0.5 and the
	/// point (1,0).
	/// </summary>
	bool CheckIntersection(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2, out Vector2 intersection)
	{	//	 пересечение
    	intersection = Vector2.zero;           
    	Vector2 b = end1 - start1;
    	Vector2 d = end2 - start2;
    	float line1_a = -b.y;
    	float line1_b = b.x;
    	float line1_c = -(line1_a * start1.x + line1_b * start1.y);
    	float line2_a = -d.y;
    	float line2_b = d.x;
    	float line2_c = -(line2_a * start2.x + line2_b * start2.y);
    	float side_start1 = line2_a * start1.x + line2_b * start1.y + line2_c;
    	float side_end1 = line2_a * end1.x + line2_b * end1.y + line2_c;
    	float side_start2 = line1_a * start2.x + line1_b * start2.y + line1_c;
    	float side_end2 = line1_a * end2.x + line1_b * end2.y + line1_c;
    	if (side_start1 * side_end1 >= 0 || side_start2 * side_end2 >= 0)
    		return false;
    	float t = side_start1 / (side_start1 - side_end1);
    	intersection = start1 + t * b;
    	return true;
	}
}
