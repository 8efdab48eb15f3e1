/*
 * Measures frame rate over one-second intervals. It either shows the average in the attached
 * guiText or, while need_test is set, takes the best interval average over five intervals and uses
 * it to choose the high-quality setting and the custom cursor.
 */
using UnityEngine;
 
public class showFPS : MonoBehaviour
{
	public static bool need_test = true;
	[SerializeField]
    public bool update_gui = true;
    float update_interval = 1f;
    private float accum = 0f; // FPS accurulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float time_left; // Left time for current interval
	private int max_fps;
	private int second_count;
	
	void Start ()
	{
    	time_left = update_interval;   
	}
	
  	void Update ()
	{
    	if (!update_gui && !need_test)
		{
			return;
		}
		time_left -= Time.deltaTime;
    	// Summing timeScale/deltaTime and dividing by frames gives the mean rate: 60 frames of
    	// 1/60 s at scale 1 sum to 3600, which is 60 fps.
    	accum += Time.timeScale/Time.deltaTime;
    	++frames;
    
		// Interval ended - update GUI text and start new interval
  		if(time_left <= 0.0) 
		{

			if (need_test)
			{
			if ((int)(accum/frames) > max_fps)
			{
				max_fps = (int)(accum/frames);
			}

			second_count ++;
			// The fifth finished interval ends the test. A best average above 30 enables HQ and
			// the custom cursor, and setting need_test to false stops the test for every instance.
			if (second_count > 4)
			{
			if (max_fps > 30) GameSettings.FlagHQ = true;
			else GameSettings.FlagHQ = false;
			InsertHighScore.SetOptionsHQ(GameSettings.FlagHQ);	
			
			InsertHighScore.SetOptionsCustomCursor(GameSettings.FlagHQ);
			GameSettings.flag_show_cursor = GameSettings.FlagHQ;
			
			Debug.Log ("set custom cursor: " + GameSettings.FlagHQ);
			
			
			need_test = false;
			Debug.Log ("test finished, flag: " + GameSettings.FlagHQ + " fps: " + max_fps);
			}
			}
			if(guiText != null)    	
			{
				if (update_gui)
				{
				guiText.enabled = true;
				// display two fractional digits (f2 format)
				string format = System.String.Format (" fps: {0:F2}", accum/frames);
				guiText.text = format;
    			}
    			else
    			{
				guiText.enabled = false;	
    			}
			}

		    time_left = update_interval;
    		accum = 0.0f;
		    frames = 0;
		}
  	}
}
