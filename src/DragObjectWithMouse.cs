/*
 * Moves the target transform to wherever the mouse ray hits this object's own collider, so that
 * collider acts as a drag surface. Update runs DragLoop every frame while target is set. DragLoop
 * skips frames when the mouse is outside the camera's pixel rectangle plus a 5% margin. The target
 * is held at a fixed height computed when the target was assigned.
 */
using UnityEngine;

public class DragObjectWithMouse : MonoBehaviour
{
	public Vector3 target_position;
	public RaycastHit hit;
    public Camera used_camera;

	public Transform target;

	Vector3 mouse_hit;
	public Vector3 mouse_hit_wts;

	/// <summary>
	/// Added to the target's height in Start and SetTarget, so a target at y 20 is held at y 9
	/// while dragged.
	/// </summary>
	float y_offset = -11;
	float start_y_offset = -11;

	public Ray target_ray = new Ray();

    public bool is_enabled = true;

	float mx;
	float my;
	float camera_x;
	float camera_y;

	float rect_x;
	float rect_y;

	void Start () 
	{
		if (target != null)
		{
			y_offset = target.transform.position.y + start_y_offset;
		}
	}

	public void SetTarget(Transform _target)
	{
		if (_target != null)
		{
            target = _target;
            y_offset = target.transform.position.y + start_y_offset;
		}
	}

	public void DragLoop()
    { 
        mx = Input.mousePosition.x;
        my = Input.mousePosition.y;

        camera_x = (int)used_camera.pixelRect.x;
        camera_y = (int)used_camera.pixelRect.y;
        rect_x = used_camera.pixelWidth;
        rect_y = used_camera.pixelHeight;

		// Example: a camera rect at x 0 with width 800 accepts mx from -40 up to, but not
		// including, 840.
		if (
			mx < camera_x-rect_x*0.05f ||
			my < camera_y-rect_y*0.05f ||
			my > camera_y+rect_y+rect_y*0.05f ||
			mx >= camera_x+rect_x+rect_x*0.05f
			)
		{
			return;
		}
		
            target_ray = used_camera.ScreenPointToRay(Input.mousePosition);

            if (collider.Raycast(target_ray, out hit, 1000))
            {
                Debug.DrawLine(target_ray.origin, hit.point);
                mouse_hit = new Vector3(hit.point.x, y_offset, hit.point.z);
                target.position = mouse_hit;
                mouse_hit_wts = used_camera.WorldToScreenPoint(mouse_hit);
            }

	}

	
	void Update()
	{
            if (this.enabled) if (target != null)
            {
                    DragLoop(); 
               
            }
	}
}
