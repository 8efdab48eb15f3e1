using UnityEngine;

public class IntroMusic : MonoBehaviour {
	
	public float stop_time = 29;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Needs an AudioSource on the same object. It stops the clip once playback passes
		// stop_time seconds.
		if(audio.clip!=null&&audio.isPlaying)
			if(audio.time >stop_time)
				audio.Stop();
		
	}
}
