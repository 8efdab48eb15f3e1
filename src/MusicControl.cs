/*
 * Owns the level's audio. It instantiates a music prefab as a child and sorts that prefab's
 * AudioSources by clip name into music, voice, day ambience and night ambience. Volumes follow
 * either the option values or explicit 0–100 levels. Update fades the voice in or out and
 * cross-fades between day and night ambience after a delay set by ToggleNightMode. A repeating
 * WaitMusicEnd coroutine counts music cycles, and the PlayVoice setter lets the voice start only
 * on the cycle held in voice_start_cicle. While is_pause is set, volume changes are refused and
 * the listener is kept paused.
 */
using UnityEngine;
using System.Collections;

public class MusicControl : MonoBehaviour {

	[SerializeField]
	private GameObject music_object;
	private GameObject music_prefab;
	private AudioSource music;
	private AudioSource voice;
	private AudioSource ambient;
	private AudioSource ambient_night;
	
	private bool start_voice;
	private bool finish_voice;
	
	private bool from_start;
	private bool night_mode;
	private bool wait_for_night_mode;
	private bool wait_for_day_mode;
	
	[SerializeField]
	private float voice_speed = 1f;
	private float change_ambience_speed = 0.1f;
	private float wait_night_mode_time;
	
	public bool dont_set_in_start;
	
	/// <summary>
	/// Awake sets this to the newest instance, so other code can reach the controller directly.
	/// </summary>
	public static MusicControl I;
	
	void Awake() {
		I = this;
	}
	
	IEnumerator Start () {
		
		// Waits until a music object is assigned, because SetMusic and the cycle timer both depend
		// on it.
		while(music_object == null){
			yield return null;
		}
		
		if(dont_set_in_start == false) {
			// from_start makes SetMusic load the prefab even though this object is already
			// music_object, and leaves the ambient volumes as they are.
			from_start = true;
			SetMusic(music_object);
			from_start = false;
			
			StartCoroutine(WaitMusicEnd(music.clip.length));
			// Random.Range with ints gives 0–3 here, which picks the music cycle on which a voice
			// may first begin.
			voice_start_cicle = Random.Range(0, 4);
		}
	}
	
	float last_time_time;
	
	void Update () {
		
		// An unchanged Time.time means game time did not advance since the last frame, so all
		// audio is silenced and the listener paused.
		if(last_time_time == Time.time) {
			SetMusicAndSoundVolume(0f,0f);
			AudioListener.pause = true;
		}
		
		last_time_time = Time.time;
		
		if(is_pause) {
			AudioListener.pause = true;
			return;
		}
		
		if(voice != null) {
			
			if(start_voice == true) {
				
				float volume = voice.volume;
				volume += voice_speed * Time.deltaTime;
				
				// The voice rises at voice_speed per second but never above the music volume; for
				// example, at speed 1 with music at 0.8 it reaches 0.8 in 0.8 s.
				if(volume > music.volume) {
					volume = music.volume;
					start_voice = false;
				}
				
				voice.volume = volume;
				
			}
			
			if(finish_voice == true) {
				
				float volume = voice.volume;
				volume -= voice_speed * Time.deltaTime;
				
				if(volume < 0f) {
					volume = 0f;
					finish_voice = false;
					// Once silent, the voice is stopped, so a later PlayVoice restarts it at the
					// music's position.
					voice.Stop();
				}
				
				voice.volume = volume;
				
			}
			
		}
		
		if(wait_for_night_mode == true) {
			
			if(ambient != null && ambient_night != null) {
				
				// Example: ToggleNightMode(true, 3) waits 3 s of game time, then at
				// change_ambience_speed 0.1 takes about 10 s to move day from 1 to 0 and night
				// from 0 to 1.
				wait_night_mode_time -= Level.game_delta_time;
				
				if(wait_night_mode_time <= 0f) {
					
					if(!ambient_night.isPlaying) {
						ambient_night.Play();
					}
					
					wait_night_mode_time = 0f;

					float norm_volume = ambient.volume;
					float norm_volume_night = ambient_night.volume;

					norm_volume -= Level.game_delta_time * change_ambience_speed;
					if(norm_volume < 0f) norm_volume = 0f;
					
					norm_volume_night += Level.game_delta_time * change_ambience_speed;
					if(norm_volume_night > 1f) norm_volume_night = 1f;
					
					ambient.volume = norm_volume;
					ambient_night.volume = norm_volume_night;
					
					// Clamping makes both end values exact, so this test can end the fade; the day
					// ambience is paused rather than stopped.
					if(ambient.volume == 0f && ambient_night.volume == 1f) {
						wait_for_night_mode = false;
						night_mode = true;
						ambient.Pause();
					}
					
				}
				
			}else{
				// Without both ambient sources no cross-fade is possible, so the day track is set
				// to full and the request is dropped.
				if(ambient != null){
					ambient.volume = 1f;
				}
				wait_for_night_mode = false;
			}
			
		}
		
		if(wait_for_day_mode == true) {

			if(ambient != null && ambient_night != null) {
				
				wait_night_mode_time -= Level.game_delta_time;
				
				if(wait_night_mode_time <= 0f) {
					
					if(!ambient.isPlaying) {
						ambient.Play();
					}
					
					wait_night_mode_time = 0f;
					
					float norm_volume = ambient.volume;
					float norm_volume_night = ambient_night.volume;
					
					norm_volume += Level.game_delta_time * change_ambience_speed;
					if(norm_volume > 1f) norm_volume = 1f;
					
					norm_volume_night -= Level.game_delta_time * change_ambience_speed;
					if(norm_volume_night < 0f) norm_volume_night = 0f;
					
					ambient.volume = norm_volume;
					ambient_night.volume = norm_volume_night;

					if(ambient.volume == 1f && ambient_night.volume == 0f) {
						wait_for_day_mode = false;
						night_mode = false;
						ambient_night.Pause();
					}
					
				}
				
			}else{
				if(ambient != null){
					ambient.volume = 1f;
				}
				wait_for_day_mode = false;
			}
			
		}
		
	}
	
	private bool is_play_voice;
	public bool play_voice_ever;
	
	static int voice_start_cicle = 0;
	static int music_count_cicles;
	
	IEnumerator WaitMusicEnd (float _time) {
		
		yield return new WaitForSeconds(_time);
		
		// Cycles are counted from zero; when the count equals voice_start_cicle, a new target of 3
		// or 4 is drawn before the count advances.
		if(voice_start_cicle == music_count_cicles) {
			voice_start_cicle = Random.Range(3, 5);
		}
		
		++music_count_cicles;
		
		// Each run re-arms itself with the current clip length, so music swapped in by SetMusic
		// changes the interval.
		StartCoroutine(WaitMusicEnd(music.clip.length));
		
	}
	
	public void ToggleNightMode(bool _is_night_mode, float _time) {
		
		if(_is_night_mode) {
			
			if(ambient != null && ambient_night != null) {
				wait_night_mode_time = _time;
				wait_for_night_mode = true;
				wait_for_day_mode = false;
			}
			
		}else{
			
			if(ambient != null && ambient_night != null) {
				wait_night_mode_time = _time;
				wait_for_night_mode = false;
				wait_for_day_mode = true;
			}
		}
		
	}
	
	public void StartWithNightMode() {
		
		if(ambient != null && ambient_night != null) {
			
			ambient.volume = 0f;
			ambient_night.volume = 1f;
			ambient.Pause();
			
			if(!ambient_night.isPlaying) {
				ambient_night.Play();
			}

			night_mode = true;
		}
		
	}
	
	public void SetMusic(GameObject _music) {
		
		if(_music == null) {
			return;
		}
		
		// Passing the current music again only returns to day: day ambience goes to full, night is
		// stopped, and any pending fade is replaced by an immediate day switch.
		if(music_object == _music && from_start == false) {
			
			if(ambient != null && ambient_night != null) {
				ambient.volume = 1f;
				ambient_night.volume = 0f;
				ambient_night.Stop();
			}
			
			ToggleNightMode(false, 0f);
			
			return;
		}
		
		music_object = _music;
		
		if(music_prefab != null) {
			Destroy(music_prefab);
		}
		
		music_prefab = (GameObject)(Instantiate(_music, transform.position, Quaternion.identity));
		music_prefab.transform.parent = transform;
		
		Component[] sources = music_prefab.GetComponentsInChildren<AudioSource>();
		
		foreach(AudioSource s in sources) {
			
			// Sources are matched by substring of the clip name, and later sources overwrite
			// earlier ones; a clip name containing both 'ambience' and 'night' fills both slots.
			if(s.clip.name.Contains("music")) {
				music = s;
			}
			
			if(s.clip.name.Contains("voice")) {
				voice = s;
			}
			
			if(s.clip.name.Contains("ambience")) {
				ambient = s;
			}
			
			if(s.clip.name.Contains("night")) {
				ambient_night = s;
			}
			
		}
		
		if(music != null) {
			// Music and voice ignore the listener volume, so AudioListener.volume, the sound
			// option, scales only effects and ambience.
			music.ignoreListenerVolume = true;
		}
		
		if(voice != null) {
			voice.ignoreListenerVolume = true;
		}
		
		SetMusicAndSoundVolume();
		
		if(from_start == false) {
			
			if(ambient != null && ambient_night != null) {
				ambient.volume = 1f;
				ambient_night.volume = 0f;
				ambient_night.Stop();
			}
		}
		
	}
	
	public bool Loop {
		get { 
			if(music == null) {
				return false;
			}
			return (music.loop);
		}
		set { 
			
			if(music != null) {
				music.loop = value;
			}
			
			if(voice != null) {
				voice.loop = value;
			}
			
			if(ambient != null) {
				ambient.loop = value;
			}
			
			if(ambient_night != null) {
				ambient_night.loop = value;
			}
			
		}
	}
	
	public bool IsPlaying() {
		if(music == null) {
			return false;
		}
		return (music.isPlaying);
	}
	
	public bool PlayVoice {
		get { return (is_play_voice); }
		set {
			
			// Clearing play_voice_ever first makes the gate below apply on every call: outside the
			// chosen cycle, any request is turned into false.
			play_voice_ever = false;
			
			if(voice_start_cicle != music_count_cicles && !play_voice_ever) {
				value = false;
			}   
			
			if(voice != null && is_play_voice == true && Level.hero_script != null) {
				
				if(Level.hero_script.BigGirl) {
					voice.pitch = Level.hero_script.big_girl_pitch;
				}else if(Level.hero_script.SmallGirl) {
					voice.pitch = Level.hero_script.small_girl_pitch;
				}else{
					voice.pitch = 1f;
				}
				
			}
			
			// Requests are dropped when the voice or music is missing, the music is silent, or the
			// value matches the current state.
			if(voice == null || value == is_play_voice || music == null || music.volume == 0f) {
				return;
			}
			
			if(value == true) {
				music_count_cicles = 0;
				voice_start_cicle = 0; 
			}
			
			is_play_voice = value;
			
			if(is_play_voice == true) {
				
				voice.ignoreListenerVolume = true;
				voice.volume = 0f;
				start_voice = true;
				voice.Play();
				// The voice starts silent and jumps to the music's sample position, so it plays in
				// sync while Update fades it in.
				voice.timeSamples = music.timeSamples;
				
			}else{
				finish_voice = true;
			}
			
		}
	}
	
	public float GetMusicVolume() {
		if(music == null) {
			return 0f;
		}
		return (music.volume);
	}
	
	private bool is_pause;
	
	public void SetMusicAndSoundVolume() {
		
		if(is_pause) {
			return;
		}
		
		if(music != null) {
			// Option values are on a 0–100 scale; for example, 75 becomes 0.75.
			music.volume = InsertHighScore.GetOptionsMusicVolume() / 100f;
		}
		
		if(voice != null) {
			voice.volume = music.volume;
		}
		
		AudioListener.volume = InsertHighScore.GetOptionsSoundVolume() / 100f;
		
		if(night_mode == false && ambient != null) {
			
			if(AudioListener.volume == 0f) {
				ambient.Pause();
			}else{
				if(!ambient.isPlaying){
					ambient.Play();
				}
			}
			
		}
		
		if(night_mode == true && ambient_night != null) {
			
			if(AudioListener.volume == 0f) {
				ambient_night.Pause();
			}else{
				if(!ambient_night.isPlaying){
					ambient_night.Play();
				}
			}
			
		}
		
		// A zero music volume pauses rather than stops the music, so a later nonzero volume
		// resumes from the same point.
		if(music != null && music.volume == 0f) {
			music.Pause();
			PlayVoice = false;
		}else if(music != null && music.clip != null && !music.isPlaying){
			music.Play();
		}
	}
	
	public void SetMusicAndSoundVolume(float _music_volume, float _sound_volume) {
		
		if(is_pause) {
			return;
		}
		
		if(music != null) {
			music.volume = _music_volume / 100f;
		}
		
		if(voice != null) {
			voice.volume = music.volume;
		}
		
		AudioListener.volume = _sound_volume / 100f;
		
		if(night_mode == false && ambient != null) {
			
			if(AudioListener.volume == 0f) {
				ambient.Pause();
			}else{
				if(!ambient.isPlaying){
					ambient.Play();
				}
			}
			
		}
		
		if(night_mode == true && ambient_night != null) {
			
			if(AudioListener.volume == 0f) {
				ambient_night.Pause();
			}else{
				if(!ambient_night.isPlaying){
					ambient_night.Play();
				}
			}
			
		}
		
		if(music != null && music.volume == 0f) {
			music.Pause();
			if(voice != null) {
				voice.Pause();
			}
		}else if(music != null && music.clip != null && !music.isPlaying){
			music.Play();
			// PlayVoice reads is_play_voice, so the voice resumes only if it was already on.
			if(PlayVoice == true && voice != null) {
				voice.Play();
			}
		}
		
	}
	
	void OnApplicationPause(bool pause) {
		// is_pause is cleared first because both volume setters return early while it is set; it
		// takes the new value only after the change is applied.
		is_pause = false;
		
		if(pause == true) {
			SetMusicAndSoundVolume(0f,0f);
		}else{
			SetMusicAndSoundVolume();
		}
		is_pause = pause;
	}
	
}
