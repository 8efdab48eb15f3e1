/*
 * Shows two looping image slideshows on paired screen planes and turns 3D menu buttons into quit
 * or open-address actions. Start reads an optional address from a text file under the data folder.
 * It starts the slideshow coroutine only when both texture arrays are non-empty. The coroutine
 * swaps textures and resets the alpha fields every screen_delay seconds, alternating between the
 * two screens. Update then eases those alphas toward their targets each frame, so the visible fade
 * happens in Update, not in the coroutine. The first quit request is cancelled once so the address
 * can be opened before the game quits.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;

public class DownloadController : MonoBehaviour
{
	/// <summary>
	/// Alpha units per second, used both for fading the outgoing plane out and the incoming plane
	/// in; at 3.0 each stage takes about a third of a second.
	/// </summary>
	public float screen_appear_speed = 3.0f;
	
	public UIControl3D[] button3d_scripts;
	
	public Texture[] screens_1;
	public Texture[] screens_2;
	/// <summary>
	/// Set from the file read in Start; ExitGameWithURL replaces an empty value with a fixed
	/// fallback before opening it.
	/// </summary>
	private string url = string.Empty;
	
	private static Dictionary<string, int> he;
	
	/// <summary>
	/// Each screen is a pair of planes: screen_plane_1 and screen_plane_2 show the old texture and
	/// fade out, then screen_plane_1_2 and screen_plane_2_2 show the new texture and fade in.
	/// </summary>
	public Renderer screen_plane_1;
	public Renderer screen_plane_1_2;
	public Renderer screen_plane_2;
	public Renderer screen_plane_2_2;
	public float screen_delay = 3.0f;
	/// <summary>
	/// Index of the texture on the incoming plane of each screen; wraps to 0 past the end of its
	/// array.
	/// </summary>
	private int id1 = 0;
	private int id2 = 0;
	
	/// <summary>
	/// alpha_1 and alpha_2 drive the incoming planes, alpha_1_2 and alpha_2_2 the outgoing ones.
	/// Starting all at 1 makes Update fade the outgoing planes out during the first frames, before
	/// the first swap.
	/// </summary>
	float alpha_1 = 1.0f;
	float alpha_2 = 1.0f;
	float alpha_1_2 = 1.0f;
	float alpha_2_2 = 1.0f;
	
	/// <summary>
	/// Lets OnApplicationQuit cancel only the first quit.
	/// </summary>
	bool can_exit = true;
	
	void Start ()
	{
		// The file is optional; without it url stays empty and the fallback is used.
		string path = Application.dataPath+"/screenbranding/url.txt";
		
		if(File.Exists(path))
		{		
			byte[] bytes = FileToByteArray(path);
			
			// The bytes are decoded as ASCII, so the whole file content, including any trailing
			// newline, becomes the address.
			ASCIIEncoding asciiEncoding = new ASCIIEncoding();
			url = asciiEncoding.GetString(bytes);
		}
		
		
		// Both arrays must be non-null and non-empty, because the coroutine reads element 0 of
		// each and wraps by Length.
		if(screens_1 != null && screens_2 != null && screens_1.Length != 0 && screens_2.Length != 0)
		{
			StartCoroutine("ScreenSlideShow");
		}
	}
	
	
	
	IEnumerator ScreenSlideShow()
	{
		// The first textures go on the outgoing planes; each later swap copies the incoming
		// plane's texture onto them.
		screen_plane_1.material.mainTexture = screens_1[id1];
		screen_plane_2.material.mainTexture = screens_2[id2];
		
		int count_1 = screens_1.Length;
		int count_2 = screens_2.Length;
		
		while(true)
		{
			// Screen 1 swaps, then after another screen_delay screen 2 swaps, so each screen
			// changes every 2 × screen_delay seconds, half a cycle apart; with 3.0 that is every 6
			// s.
			yield return new WaitForSeconds(screen_delay);
			id1++;
			// With 4 textures id1 runs 1, 2, 3, 0, 1 and so on.
			if(id1 > count_1-1)id1 = 0;
			
			
			// Outgoing alpha back to 1 and incoming to 0 restarts the two-stage fade that Update
			// runs.
			alpha_1 = 0.0f;
			alpha_1_2 = 1.0f;
			
			screen_plane_1.material.color = new Color(screen_plane_1.material.color.r,screen_plane_1.material.color.g,screen_plane_1.material.color.b,alpha_1_2);
			// The previous image moves onto the fully opaque outgoing plane, which then fades out
			// to reveal the new one.
			screen_plane_1.material.mainTexture = screen_plane_1_2.material.mainTexture;
			
			
			
			screen_plane_1_2.material.color = new Color(screen_plane_1_2.material.color.r,screen_plane_1_2.material.color.g,screen_plane_1_2.material.color.b,alpha_1);
			screen_plane_1_2.material.mainTexture = screens_1[id1];
			
			yield return new WaitForSeconds(screen_delay);
			
			
			
			
			id2++;
			if(id2 > count_2-1)id2 = 0;
			
			alpha_2 = 0.0f;
			alpha_2_2 = 1.0f;
			
			
			screen_plane_2.material.color = new Color(screen_plane_2.material.color.r,screen_plane_2.material.color.g,screen_plane_2.material.color.b,alpha_2_2);
			screen_plane_2.material.mainTexture = screen_plane_2_2.material.mainTexture;
			
			screen_plane_2_2.material.color = new Color(screen_plane_2_2.material.color.r,screen_plane_2_2.material.color.g,screen_plane_2_2.material.color.b,alpha_2);
			screen_plane_2_2.material.mainTexture = screens_2[id2];
			
		}
	}
	
	void Update ()
	{
		// Stores this frame's delta in the shared Level.game_delta_time, which the fades below
		// read.
		Level.game_delta_time = Time.deltaTime;
		
		
		// Two stages per screen: the outgoing plane falls to 0 first, and only then does the
		// incoming plane rise to 1.
		if(alpha_1_2 > 0.0f)
		{
			alpha_1_2 -= screen_appear_speed*Level.game_delta_time;
			if(alpha_1_2 < 0.0f)alpha_1_2 = 0.0f;
			screen_plane_1.material.color = new Color(screen_plane_1.material.color.r,screen_plane_1.material.color.g,screen_plane_1.material.color.b,alpha_1_2);
			
		}
		else if(alpha_1 < 1.0f)
		{
			alpha_1 += screen_appear_speed*Level.game_delta_time;
			if(alpha_1 > 1.0f)alpha_1 = 1.0f;
			screen_plane_1_2.material.color = new Color(screen_plane_1_2.material.color.r,screen_plane_1_2.material.color.g,screen_plane_1_2.material.color.b,alpha_1);
		}
		
		
		
		if(alpha_2_2 > 0.0f)
		{
			alpha_2_2 -= screen_appear_speed*Level.game_delta_time;
			if(alpha_2_2 < 0.0f)alpha_2_2 = 0.0f;
			screen_plane_2.material.color = new Color(screen_plane_2.material.color.r,screen_plane_2.material.color.g,screen_plane_2.material.color.b,alpha_2_2);
			
		}
		else if(alpha_2 < 1.0f)
		{
			alpha_2 += screen_appear_speed*Level.game_delta_time;
			if(alpha_2 > 1.0f)alpha_2 = 1.0f;
			screen_plane_2_2.material.color = new Color(screen_plane_2_2.material.color.r,screen_plane_2_2.material.color.g,screen_plane_2_2.material.color.b,alpha_2);
		}
		
		
		// Every button is polled each frame, so button3d_scripts must be assigned with non-null
		// entries.
		for(var i=0;i<button3d_scripts.Length;i++)
		{
			if(button3d_scripts[i].ButtonDown())
			{
				// purpose_in_menu selects the action; other values do nothing.
				switch(button3d_scripts[i].purpose_in_menu)
				{
				case "exit":
					Application.Quit();
					break;
				case "download":
					ExitGameWithURL();
				break;
				}
				
				
			}
			
			// Called for every button each frame, pressed or not, after any press has been
			// handled.
			button3d_scripts[i].TempResetPressedState();
		}
		
	}
	
	
	/// <summary>
	/// The first quit is cancelled so ExitGameWithURL can open the address. can_exit is cleared
	/// first so the Quit inside ExitGameWithURL reaches here again and goes through.
	/// </summary>
	void OnApplicationQuit()
	{
		if(can_exit)
		{
			can_exit = false;
			Application.CancelQuit();
			
			ExitGameWithURL();
			
			
		}
	}
	
	
	void ExitGameWithURL()
	{
		// An empty address, as left when the file is missing, falls back to a fixed one.
		if(url == string.Empty)
		{
			url = "www.lanvomex.com";
		}
		
		// Opens the address with both calls, then requests quit.
		Application.OpenURL(url);
		Application.ExternalCall("window.open", url);
		
		Application.Quit();
	}
	
	
	/// <summary>
	/// Reads a whole file into a byte array; on any exception it logs and returns null. The length
	/// is cast to Int32, so files must be under 2 GB.
	/// </summary>
	public static byte[] FileToByteArray(string _FileName) 
	{ 

		
		byte[] _Buffer = null; 

   
		try 
		{ 
			// Open file for reading 
			FileStream _FileStream = new FileStream(_FileName, FileMode.Open, FileAccess.Read); 

			// attach filestream to binary reader 
			BinaryReader _BinaryReader = new BinaryReader(_FileStream); 

			// get total byte length of the file 
			long _TotalBytes = new FileInfo(_FileName).Length; 

			// read entire file into buffer 
			_Buffer = _BinaryReader.ReadBytes((Int32) _TotalBytes); 

			// close file reader 
			_FileStream.Close(); 
			_FileStream.Dispose(); 
			_BinaryReader.Close(); 
	  } 
	  catch (Exception _Exception) 
	  { 
			// Error 
			Debug.Log("Exception caught in process: {0} " + _Exception.ToString());
	  } 


   // return buffer 
   return _Buffer; 
	} 
	
}
