/*
 * Fits the game's 1024x768 camera view to the player's display and centres it there. _Awake
 * records the desktop size and whether 1280x800 and 1280x720 modes exist. SetFullScreenResolution
 * then picks a target size from those facts and the stored options. ToggleFullscreen derives the
 * scale k, requests the screen mode and stores the camera size. A resolution request takes effect
 * later, so OnGUI waits until Screen reports the requested size before it sets Camera.main's
 * centred pixelRect and stretches black_camera over the target size. All state is static and
 * shared between these steps.
 */
using UnityEngine;

public class CheckResolutions : MonoBehaviour
{
	public static int full_screen_width;
	public static int full_screen_height;
	
	/// <summary>
	/// Target width over height. Below 4/3 the view is fitted to the width; otherwise it is fitted
	/// to the height.
	/// </summary>
	public static float ratio;

	/// <summary>
	/// Scale from the 1024x768 design size to the pixels actually used. Windowed modes cap it at 1.
	/// </summary>
	public static float k = 1.0f;
	public static int needed_camera_pixel_rect_width = 1024;
	public static int needed_camera_pixel_rect_height = 768;
	
	public static bool toggle;

	/// <summary>
	/// Set by ToggleFullscreen and cleared by OnGUI once the new screen size has arrived.
	/// </summary>
	private static bool need_set_camera_rect;
	private static float camera_width_new;
	private static float camera_height_new;
	/// <summary>
	/// Size passed to Screen.SetResolution, with column as width and row as height. OnGUI compares
	/// Screen against it.
	/// </summary>
	private static BaseObj.POINT current_resolution = new BaseObj.POINT(0, 0);
	public static int count_toggle = 0;
	public static Rect pixel_rect;
	
	private static Camera black_camera;

	private static bool fullscreen_flag = true;

	private static int max_resolution_width;
	private static int max_resolution_height;

	private static float available_desktop_space;

	private static bool res_16_10_available;
	private static bool res_16_9_available;
	
	//---------------------------------------------------
	//---------------------------------------------------
	private static void ToggleFullscreen(bool value)
	{
		if (Application.isEditor)
		{
			return;
		}
		
		need_set_camera_rect = true;
		fullscreen_flag = value;
		
		// Narrow targets fit the width. For a 1280x1024 target, k = 1280/1024 = 1.25, so
		// fullscreen gets a 1280x960 camera with bars above and below.
		if (ratio < 4.0f/3.0f)
		{
			k = ((float)full_screen_width/(float)needed_camera_pixel_rect_width);
			if (fullscreen_flag)
			{
				current_resolution.column = full_screen_width;
				current_resolution.row = full_screen_height;
				Screen.SetResolution(full_screen_width, full_screen_height, true);
				camera_height_new = (int)(needed_camera_pixel_rect_height * k);
			}
			else
			{
				
				// A window never exceeds the 1024x768 design size.
				if (k > 1.0f)
				{
					k = 1.0f;
				}
				
				if (SceneManager.s_mac_version && (max_resolution_height - full_screen_height) <= 156)  // mac 25 height in menu in fullscreen, 131 height in window
				{
					k = ((float)(full_screen_height - 156)/(float)needed_camera_pixel_rect_height);
				}				
				
				current_resolution.column = (int)(needed_camera_pixel_rect_width * k);
				current_resolution.row = (int)(needed_camera_pixel_rect_height * k);
				camera_height_new = (int)(needed_camera_pixel_rect_height * k);
				
				// A new mode is requested only when the window size differs or the game is still
				// fullscreen, so repeated calls leave an unchanged window alone.
				if (Screen.width != current_resolution.column || Screen.height != current_resolution.row || Screen.fullScreen)
				{
					Screen.SetResolution(current_resolution.column, current_resolution.row, false);
				}
			}
			camera_width_new = current_resolution.column;
		}
		
		if (ratio >= 4.0f/3.0f)
		{
			// Wide targets fit the height. For 1280x800, k = 800/768, which gives a camera
			// (int)(1024*800/768) = 1066 wide and 800 high, with bars left and right.
			k = ((float)full_screen_height/(float)needed_camera_pixel_rect_height);
			if (fullscreen_flag)
			{
				current_resolution.column = full_screen_width;
				current_resolution.row = full_screen_height;
				
				if (Screen.width != full_screen_width || Screen.height != full_screen_height || !Screen.fullScreen)
				{
					Screen.SetResolution(full_screen_width, full_screen_height, true);
				}
				camera_width_new = (int)(needed_camera_pixel_rect_width * k);
			}
			else
			{
				if (SceneManager.s_mac_version && (max_resolution_height - full_screen_height) <= 156) // mac 25 height in menu in fullscreen, 131 height in window
				{
					k = ((float)(full_screen_height - 156)/(float)needed_camera_pixel_rect_height);
				}
				else if (GameSettings.FlagHQ || available_desktop_space < 600) // убираем черные полосы вверху и внизу, если включена высокая графика или свободного места на экране меньше 600 пикселей
				{
					// With 300 or fewer free pixels, k keeps the height-based value.
					if (available_desktop_space > 300)
					{
						k = available_desktop_space/needed_camera_pixel_rect_height;
					}
				}
			
				if (k > 1.0f)
				{
					k = 1.0f;
				}
				
				// Example: in HQ mode on a 696-pixel-high desktop the free space is 576, so k =
				// 576/768 = 0.75 and the window becomes 768x576.
				current_resolution.column = (int)(needed_camera_pixel_rect_width * k);
				current_resolution.row = (int)(needed_camera_pixel_rect_height * k);				
				
				if (Screen.width != current_resolution.column || Screen.height != current_resolution.row || Screen.fullScreen)
				{
					Screen.SetResolution(current_resolution.column, current_resolution.row, false);
				}
				camera_width_new = (int)(needed_camera_pixel_rect_width * k);
			}
			camera_height_new = current_resolution.row;
		}
	}	
	
	//---------------------------------------------------
	//---------------------------------------------------
	void Awake()
	{
		// The HQ flag is set first because SetFullScreenResolution, reached through _Awake, reads
		// it.
		GameSettings.SetFlagHQ(InsertHighScore.GetOptionsHQ());

		_Awake();
	}
	
	//---------------------------------------------------
	//---------------------------------------------------
	public static void CheckAvailableDesktopSpace()
	{
		GetAvailableDesktopSpace();
	}

	//---------------------------------------------------
	//---------------------------------------------------
	void OnGUI()
	{
		if (Application.isEditor)
		{
			return;
		}		
		
		if (need_set_camera_rect)
		{
			// Until the new size is applied, Screen still reports the old one, so this check is
			// retried on each GUI pass.
			if (Screen.width == current_resolution.column && Screen.height == current_resolution.row)
			{
				need_set_camera_rect = false;
				
				// With a 1280x800 screen and a 1066x800 camera, the rect starts at x = 640 - 533 =
				// 107, y = 0.
				pixel_rect = new Rect(Screen.width*0.5f - camera_width_new*0.5f, Screen.height*0.5f - camera_height_new*0.5f, camera_width_new, camera_height_new);
				Camera.main.pixelRect = pixel_rect;
				black_camera.pixelRect = new Rect(0, 0, full_screen_width, full_screen_height);
			}
			
		}
	}
	
	//---------------------------------------------------
	//---------------------------------------------------
	void _Awake()
	{
		// Device names containing "SLI" keep the default number of queued frames; all others get
		// 0.
		if (!SystemInfo.graphicsDeviceName.Contains("SLI"))
		{
			QualitySettings.maxQueuedFrames = 0;
		}	

		if (Application.isEditor)
		{
			return;
		}

		black_camera = GameObject.Find("Camera").camera;


		foreach (Resolution r in Screen.resolutions)
		{
			if (r.width == 1280 && r.height == 800)
				res_16_10_available = true;
			if (r.width == 1280 && r.height == 720)
				res_16_9_available = true;
		}


		// The desktop size is read before the two calls below, because both the size choice and
		// the free-space estimate derive from it.
		max_resolution_width = Screen.currentResolution.width;
		max_resolution_height = Screen.currentResolution.height;

		CheckAvailableDesktopSpace();
		SetFullScreenResolution();
	}
	
	//---------------------------------------------------
	//---------------------------------------------------
	public static void SetBlackCamera()
	{
		if (Application.isEditor)
		{
			return;
		}
	
		// Reapplies the last computed pixel_rect at once, without waiting for a size change, and
		// looks up the object named "Camera" again.
		Camera.main.pixelRect = CheckResolutions.pixel_rect;
		black_camera = GameObject.Find("Camera").camera;
		black_camera.pixelRect = new Rect(0, 0, full_screen_width, full_screen_height);
	}
	
	//---------------------------------------------------
	//---------------------------------------------------
	public static void SetFullScreenResolution()
	{
		int temp_full_screen_width = full_screen_width;
		int temp_full_screen_height = full_screen_height;	
		// HQ mode, or a 600-pixel-high desktop, uses the desktop size itself.
		if (GameSettings.FlagHQ || max_resolution_height == 600)
		{
			full_screen_width = max_resolution_width;
			full_screen_height = max_resolution_height;
		}
		else if (InsertHighScore.GetOptionsFullscreen() && max_resolution_width > 1300)
		{ 
			// On desktops wider than 1300, fullscreen picks by aspect when those modes exist.
			// 1920x1200 gives 1.6 and maps to 1280x800; 1920x1080 gives about 1.778 and maps to
			// 1280x720. Any other aspect gets 1024x768.
			if (res_16_10_available && (float)max_resolution_width / max_resolution_height > 1.590f && (float)max_resolution_width/max_resolution_height < 1.610f)
			{
				full_screen_width = 1280;
				full_screen_height = 800;
			}	
			else if (res_16_9_available && (float)max_resolution_width / max_resolution_height > 1.760f && (float)max_resolution_width / max_resolution_height < 1.790f)
			{
				full_screen_width = 1280;
				full_screen_height = 720;
			}
			else
			{	
				full_screen_width =  1024;
				full_screen_height = 768;
			}
		}
		else if (GameSettings.FlagHQ || max_resolution_height > 930)
		{
			full_screen_width =  1024;
			full_screen_height = 768;
		}
		else
		{
			full_screen_width =  800;
			full_screen_height = 600;
		}
		
		ratio = ((float)full_screen_width/(float)full_screen_height);
		
		// ToggleFullscreen runs only if the fullscreen option or the target size changed. The size
		// fields start at 0, so a first call that produces a nonzero size always goes through.
		if (fullscreen_flag != InsertHighScore.GetOptionsFullscreen() || temp_full_screen_width != full_screen_width || temp_full_screen_height != full_screen_height)
		{
			ToggleFullscreen(InsertHighScore.GetOptionsFullscreen());
		}
	}

	
	//---------------------------------------------------
	//---------------------------------------------------
	static void GetAvailableDesktopSpace()
	{
		// Writes the operating system name to the log. The free-space value depends only on the
		// desktop height read in _Awake.
		MonoBehaviour.print(SystemInfo.operatingSystem);
		available_desktop_space = max_resolution_height - 120; // панелька внизу, сверху и тп 
	}
}
