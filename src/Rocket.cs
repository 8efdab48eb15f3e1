/*
 * Flies a rocket from its spawn point to 40 units above its target, following a straight line
 * raised by a sine arc while it grows to full size and its mesh spins half a turn. Start fixes the
 * endpoints, the arc height, a randomized speed and a detached trail. Update advances a 0-to-1
 * progress value each frame. On arrival it explodes the target's Block, spawns the effect, shakes
 * the camera and destroys itself.
 */
using UnityEngine;

public class Rocket : MonoBehaviour 
{
	// **** HANDLED PUBLIC VARIABLES **** 
	
	public GameObject 			target;


	[SerializeField]
	private GameObject 			effect;

	/// <summary>
	/// The arc's peak height is picked once, between the min and max distances; the defaults give
	/// 400 to 600 units.
	/// </summary>
	[SerializeField]
	private float 				min_y_distance = 400f;
	
	[SerializeField]
	private float 				max_y_distance = 600f;


	/// <summary>
	/// Start spreads speed by this fraction in both directions: 300 with 0.15 gives a speed between
	/// 255 and 345.
	/// </summary>
	[SerializeField]
	private float 				random_speed_percent = 0.15f;

	
	// **** END OF HANDLED PUBLIC VARIABLES **** 


	private Level 				level;

	#region private time vars

	private float 				time;

	private float 				current_speed;
	
	#endregion
	
	private Vector3 			target_pos = Vector3.zero;
	private Vector3 			start_pos = Vector3.zero;

	public float 				speed = 300f;
	public float				acceleration = 0.5f;
	public float 				start_scale = 0.5f; 
	
	#region trail

	public GameObject 			trail;
	private GameObject 			create_trail;
	
	#endregion

	private MeshRenderer 		child_renderer;
	
	private Vector3				rotate_angles = Vector3.zero;
	
	private bool 				back_direction;
	
	private float 				y_dist;

	void Start()
	{
		current_speed = 0;

		level = Level.instance;

		
		start_pos = transform.position;

		child_renderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
		if(child_renderer != null)
		{
			// This is the base orientation; Update sets the spin relative to it rather than adding
			// to it each frame.
			rotate_angles = child_renderer.gameObject.transform.eulerAngles;
		}

		if(target != null)
		{
			float angle = BaseObj.DirectionAngle(transform.position, target.transform.position);
			
			if(angle > 180.0f)
			{
				back_direction = true;
			}
		}
	
		if(target != null)
		{
			target_pos = new Vector3(target.transform.position.x, target.transform.position.y + 40f, target.transform.position.z);
		}

		if(trail != null)
		{
			// The trail is not parented to the rocket, so it can finish its particles after the
			// rocket is destroyed.
			create_trail = (GameObject)Instantiate(trail, transform.position, Quaternion.identity);
		}

		y_dist = Random.Range(min_y_distance, max_y_distance);
		speed = Random.Range(speed - speed * random_speed_percent, speed + speed * random_speed_percent);

	}


	void Update()
	{
		// if something gonna go wrong, and level ref lose
		if(level == null)
		{	
			
			return;
		}


		// Stopping emission and setting autodestruct lets particles already in the air fade out
		// before the trail removes itself.
		if (target == null || Level.need_stop_fly)
		{
			if(create_trail != null)
			{
				ParticleEmitter[] emitter = create_trail.GetComponentsInChildren<ParticleEmitter>();
			
				
				foreach(ParticleEmitter em in emitter)
				{
					em.emit = false;
				}
				
				ParticleAnimator[] anim = create_trail.GetComponentsInChildren<ParticleAnimator>();
				
				foreach(ParticleAnimator an in anim)
				{
					an.autodestruct = true;
					
				}
			}
			
			Destroy(gameObject);
			
			return;
		}


		float start_target_dist = (target_pos - start_pos).magnitude;
		
		// Eases current_speed up from 0; acceleration 0.5 with a 0.02 step closes 1% of the gap
		// per frame.
		current_speed = Mathf.Lerp(current_speed, speed , Level.game_delta_time * acceleration); 
		
		// Adds the fraction of the path covered this frame: speed 300, step 0.02 and distance 600
		// add 0.01.
		time = time + current_speed * Level.game_delta_time / start_target_dist;
		
		// our center position
		Vector3 center = Vector3.Lerp(start_pos, target_pos, time);
		float curr_dist = (target_pos - center).magnitude;

		// Vector3.Lerp clamps progress, so this equals 1 - time and stays 0 once time passes 1.
		float normalized_dist = curr_dist / start_target_dist;
	
		float angle = (1.0f - normalized_dist) * 180f;

		
		if(child_renderer != null)
		{
			if(back_direction)
			{
				child_renderer.gameObject.transform.eulerAngles = new Vector3(rotate_angles.x, rotate_angles.y, rotate_angles.z - (1.0f - normalized_dist) * 180f);
			} else {
				child_renderer.gameObject.transform.eulerAngles = new Vector3(rotate_angles.x, rotate_angles.y, rotate_angles.z + (1.0f - normalized_dist) * 180f);
			}
		}


		// Scale goes from start_scale at launch to 1 at arrival; halfway with start_scale 0.5 it
		// is 0.75.
		transform.localScale = new Vector3(1.0f - normalized_dist * (1.0f - start_scale), 1.0f - normalized_dist * (1.0f - start_scale), 1.0f - normalized_dist * (1.0f - start_scale));

		// The sine is 0 at both ends and 1 midway, so the arc peaks at y_dist and lands on
		// target_pos.
		normalized_dist = y_dist * Mathf.Sin(normalized_dist * Mathf.PI);

		transform.position = new Vector3(center.x, center.y + normalized_dist, center.z);

		Vector3 trail_diff = new Vector3(3f, 0f, 3f);

		trail_diff.x = trail_diff.x * Mathf.Cos(angle * Mathf.Deg2Rad) - trail_diff.z * Mathf.Sin(angle * Mathf.Deg2Rad);
		trail_diff.y = trail_diff.x * Mathf.Sin(angle * Mathf.Deg2Rad) + trail_diff.z * Mathf.Cos(angle * Mathf.Deg2Rad);


		if(create_trail != null)
		{		
			if(back_direction)
			{
				create_trail.transform.position = transform.position + trail_diff;
			} else {
				create_trail.transform.position = transform.position - trail_diff;
			}
		}

		// This is true once time reaches 1: the clamped center equals target_pos and the lift is
		// 0.
		if(transform.position == target_pos)
		{
			if(create_trail != null)
			{
				ParticleEmitter[] emitter = create_trail.GetComponentsInChildren<ParticleEmitter>();
			
				
				foreach(ParticleEmitter em in emitter)
				{
					em.emit = false;
				}
				
				ParticleAnimator[] anim = create_trail.GetComponentsInChildren<ParticleAnimator>();
				
				foreach(ParticleAnimator an in anim)
				{
					an.autodestruct = true;
					
				}
			}

			if(target != null)
			{
				Block b = (Block)target.GetComponent(typeof(Block));

				if(b != null)
				{
					level.ExplodeBlock(b, false);
				}

			}

			if(effect != null)
			{
				Instantiate(effect, transform.position, Quaternion.identity);
			}
			if(create_trail != null)
			{
				FadeObject[] fade_objs = create_trail.GetComponentsInChildren<FadeObject>();
				foreach(FadeObject fade_obj in fade_objs)
				{
					fade_obj.Play();
				}

			}
			Level.SetSaveCameraPos();
			level.SmallShake(1);
			Destroy(gameObject);
		}


	}


}
