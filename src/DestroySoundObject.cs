/*
 * Destroys this object once its AudioSource clip's length has elapsed. Looping clips keep it
 * alive.
 */
using UnityEngine;

public class DestroySoundObject : MonoBehaviour 
{
	private bool wait_load_sound;
	
	private float clip_lenght;
	
	private bool loop;
	
	public bool remove_game_object;
	
	void Start()
	{
		AudioSource audio_source = (AudioSource)GetComponent(typeof(AudioSource));
		
		if (audio_source != null && audio_source.clip != null)
		{
			clip_lenght = audio_source.clip.length;
			loop = audio_source.loop;
		}
		else
		{
			// With no clip yet, Update polls until one appears and times the clip from that frame.
			wait_load_sound = true;
		}
	}
	
	void Update () 
	{
		if (wait_load_sound)
		{
			AudioSource audio_source = (AudioSource)GetComponent(typeof(AudioSource));
			
			if (audio_source != null && audio_source.clip != null)
			{
				clip_lenght = audio_source.clip.length;
				loop = audio_source.loop;
				wait_load_sound = false;
			}
		}
		else if (!loop)
		{
			clip_lenght -= Time.deltaTime;
			
			if (clip_lenght <= 0)
			{
				Destroy(gameObject);
				// Destroy takes effect at the end of the frame, so other scripts can still read
				// this flag during the current frame.
				remove_game_object = true;
			}
		}
	}

}
