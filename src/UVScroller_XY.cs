/*
 * Scrolls a texture offset on this renderer at a set rate, updating only while visible.
 */
using UnityEngine;

public class UVScroller_XY : MonoBehaviour 
{
	private Renderer r;
	private float counter;
	private float offsetX, offsetY;
	
	public string texture_name = "_Reflect";
	public float scrollSpeedX = 0.1f;
	public float scrollSpeedY = 0.1f;
	public float updateSpeed = 1;
	
	void Start()
	{
		r = (Renderer)GetComponent(typeof(Renderer));
	}
	
	void Update ()
	{
		// The offset refreshes every 1/updateSpeed seconds, so a value of 2 refreshes it every 0.5
		// s.
		if(counter >= 1/updateSpeed)
		{
			RedUpdate();
			counter = 0;
		}
		counter += Time.deltaTime;
	}
	
	void RedUpdate()
	{
		if (r.isVisible)
		{
			offsetX = Time.time * scrollSpeedX;
			offsetY = Time.time * scrollSpeedY;
			
			// The offset comes from total elapsed time rather than accumulated steps.
			r.material.SetTextureOffset(texture_name, new Vector2(offsetX / 3, offsetY / -3));
		}
	}
}
