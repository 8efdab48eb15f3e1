using UnityEngine;


public class RoomMusic : MonoBehaviour 
{
	private AudioSource intro;
	private AudioSource menu;

	private bool start_menu_music;
	private bool set_intro_time;
	
	
	// **** HANDLED OBJECTS **** 
	
	public float start_intro_time = 20.0f;

	// **** END OF HANDLED OBJECTS ****


	void Start()
	{
		Component[] components = GetComponents(typeof(AudioSource));
		
		

		if(components[0] != null)
		{
			intro = (AudioSource)components[0];
		}

		// Start intro music
		intro.Play();
		// The time is set again in Update once the source is playing, because the seek here may
		// not hold before playback starts.
		intro.time = start_intro_time;

		if(components[1] != null)
		{
			menu = (AudioSource)components[1];
			// The menu source takes the intro's volume so both tracks play at the same level.
			menu.volume = intro.volume;
		}

	}

	void Update()
	{
		// Skip the beginning of the intro
		if(!set_intro_time)
		{
			// Wait until source time is changed
			if(intro.isPlaying)
			{
				intro.time = start_intro_time;

				set_intro_time = true;
			}

		}
		
		// at the end of intro...
		if(set_intro_time && !start_menu_music)
		{

			// Menu music starts only after the intro has finished, once the skip has been applied.
			if(!intro.isPlaying)
			{
				menu.Play();
				
				// stop this Update condition
				start_menu_music = true;
			}
		}
		

	}



}
