/*
 * Leaves a trail of fading ghost copies behind a moving object. While is_on, Update tracks elapsed
 * time, distance travelled and speed, and once any enabled threshold is passed it clones the whole
 * GameObject at the current position. SetFadeObj turns each clone into a fade-only copy before
 * that clone's Start runs, so the clone spawns no clones and only lowers its material alpha each
 * frame.
 */
using UnityEngine;

public class TrailMotionBlur : MonoBehaviour
{
	public float start_alpha = 1.0f;
	public float alpha_speed = 1.0f;
	public float time_to_trail = 0.05f;
	public float distance_to_trail = 6.0f;
	public bool check_time = false;
	public bool check_distance = true;
	public bool is_on = true;
	public float min_speed = 600.0f;
	public bool check_speed = true;
	
	float cur_time_to_trail = 0.0f;
	float fade_alpha = 0.0f;
	bool is_fade = false;
	Vector3 last_pos = new Vector3();
	float cur_distance = 0.0f;
	bool disable = false;
	
	[SerializeField]
	bool rotate_object = true;
	
	/// <summary>
	/// Called on a fresh clone, so the clone's Start sees is_fade and applies start_alpha.
	/// </summary>
	public void SetFadeObj()
	{
		is_on = false;
		is_fade = true;
	}
	
	void Start()
	{
		if (!GameSettings.FlagHQ)
		{
			disable = true;
			return;
		}

		last_pos = transform.position;
		
		if (is_fade)
		{
			fade_alpha = start_alpha;
			SetAlphaForAllMaterials(start_alpha);
		}
	}
	
	void Update()
	{
		if (disable) return;
		
		if (is_fade)
		{		
			if (fade_alpha != 0.0f)
			{
				// The fade is linear. With start_alpha 1 and alpha_speed 1 the copy reaches 0
				// after one second, and the != 0 check then stops further material writes.
				fade_alpha -= alpha_speed * Time.deltaTime;
				if (fade_alpha < 0.0f) fade_alpha = 0.0f;
				SetAlphaForAllMaterials(fade_alpha);
			}
		}
		
		if (!is_on) return;
		
		if (check_time) cur_time_to_trail += Time.deltaTime;
		
		float speed = 0.0f;
		
		// Speed is units per second from this frame's movement. With deltaTime 0 it stays 0 and
		// cannot trigger a copy.
		if (check_speed && Time.deltaTime != 0.0f)
			speed = (transform.position - last_pos).magnitude / Time.deltaTime;
		
		if (check_distance)
			cur_distance += (transform.position - last_pos).magnitude;
		
		last_pos = transform.position;
		
		// && binds tighter than ||, so the three checks are independent. For example, a 13-unit
		// jump in 0.02 s gives a speed of 650, which is above the default 600.
		if (check_time && cur_time_to_trail > time_to_trail || (check_speed && speed > min_speed) || (check_distance && cur_distance > distance_to_trail))
		{
			cur_time_to_trail = 0f;
			cur_distance = 0.0f;
			GameObject obj = (GameObject) Instantiate(gameObject,transform.position,Quaternion.identity);
			((TrailMotionBlur)obj.GetComponent(typeof(TrailMotionBlur))).SetFadeObj();
			((TrailMotionBlur)obj.GetComponent(typeof(TrailMotionBlur))).rotate_object = rotate_object;

			// The clone is created without a parent, so the source root's scale is multiplied into
			// the clone's copied local scale.
			obj.transform.localScale = new Vector3(obj.transform.localScale.x * transform.root.localScale.x,
													obj.transform.localScale.y * transform.root.localScale.y, 
													obj.transform.localScale.z * transform.root.localScale.z);
			
			if (rotate_object)
			{
				obj.transform.Rotate(new Vector3(270,0,0));
			}
			else
			{
				obj.transform.Rotate(new Vector3(316.65f,45,0));
			}
			
			ObjectDestructor destructor = (ObjectDestructor) obj.AddComponent("ObjectDestructor");
			destructor.time_out = 1.0f;
			
			FadeObject fader = (FadeObject) obj.GetComponent(typeof(FadeObject));
			if (fader != null)
			{
				fader.play_automatically = true;
				fader.Play();
			}
			
			ChangeMaterial colorizer = (ChangeMaterial) obj.GetComponent(typeof(ChangeMaterial));
			if (colorizer != null) colorizer.automatic_change = false;
			
			MoveHero mover = (MoveHero) obj.GetComponent(typeof(MoveHero));
			if (mover != null) mover.automatic_change = false;
			
			(((AnimatedTexture)obj.GetComponent(typeof(AnimatedTexture)))).play_automatically = false;
			(((AnimatedTexture)obj.GetComponent(typeof(AnimatedTexture)))).Frame = (((AnimatedTexture)GetComponent(typeof(AnimatedTexture)))).Frame;
			(((AnimatedTexture)obj.GetComponent(typeof(AnimatedTexture)))).Pause();
		}
	}

	void SetAlphaForAllMaterials(float alpha)
	{
		// Writes the alpha into the _Color property of every material on this renderer and keeps
		// the RGB values.
		for (int i = 0; i < renderer.materials.Length; ++i)
		{
			Color c = renderer.materials[i].GetColor("_Color");
			c.a = alpha;
			renderer.materials[i].SetColor("_Color", c);
		}
	}
}
