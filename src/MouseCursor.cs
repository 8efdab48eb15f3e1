/*
 * Draws a software cursor and four on-screen scroll buttons with immediate-mode GUI, and selects
 * the cursor picture through CursorID. Ids 1 to 4 play a horizontal strip of 64-pixel frames once
 * and then fall back to id 0. Ids 5 and 6 are still pictures that fall back after several draw
 * passes, and a switch from one animated id to another waits until the running one has returned to
 * 0. Update refreshes the mouse position and scroll icons, and _OnGUI draws with them; _OnGUI also
 * writes the MouseMapScroll2 button flags that the next MoveMouse reads. The last instance to run
 * Start is published in the static I.
 */
using UnityEngine;

public class MouseCursor : MonoBehaviour
{
	/// <summary>
	/// Sets the drawn texture directly without touching cursor_id, so the next CursorID change or
	/// the end of a running animation replaces it.
	/// </summary>
	public void ChangeToLapkaCursor(bool change_to_lapka)
	{
		if (change_to_lapka)
		{
			current_tx = lapkaCursor;
		}
		else
		{
			current_tx = normalCursor;
		}
	}
	
	/// <summary>
	/// Works like ChangeToLapkaCursor with forbiddenCursor; passing false restores normalCursor
	/// even while another id is current.
	/// </summary>
	public void ChangeToForbidCursor(bool change_to_forbid)
	{
		if (change_to_forbid)
		{
			current_tx = forbiddenCursor;
		}
		else
		{
			current_tx = normalCursor;
		}
	}

    /// <summary>
    /// Eight per-direction flags; Start fills one from the public cursor_enabled_* fields in the
    /// constructor's top, bottom, left, right, top-left, bottom-right, top-right, bottom-left
    /// order.
    /// </summary>
    public struct BoolDirection8
    {
        public bool top;
        public bool bottom;
        public bool left;
        public bool right;
        public bool top_left;
        public bool bottom_right;
        public bool top_right;
        public bool bottom_left;
        public BoolDirection8(bool top_value, bool bottom_value, bool left_value, bool right_value, bool top_left_value, bool bottom_right_value, bool top_right_value, bool bottom_left_value)
        {
            top = top_value;
            bottom = bottom_value;
            left = left_value;
            right = right_value;
            top_left = top_left_value;
            bottom_right = bottom_right_value;
            top_right = top_right_value;
            bottom_left = bottom_left_value;
        }
    }

    public Texture2D normalCursor;
    public Texture2D lapkaCursor;
    public Texture2D forbiddenCursor;
    public Texture2D leftCursor;
    public Texture2D rightCursor;
    public Texture2D upCursor;
    public Texture2D downCursor;
    public Texture2D topleftCursor;
    public Texture2D toprightCursor;
    public Texture2D bottomrightCursor;
    public Texture2D bottomleftCursor;
    //-------------------------------------
    private Vector2 cursor_picture_offset = new Vector2(0, 0);
    /// <summary>
    /// Offset from the mouse to the cursor rectangle; with the default (-32, 32) and a 64 by 64
    /// cursor the picture is centred on the pointer, as traced in _OnGUI.
    /// </summary>
    public Vector2 cursor_picture_middle_offset = new Vector2(-32, 32);
    private Vector2 cursor_picture_top_offset, cursor_picture_bottom_offset, cursor_picture_left_offset, cursor_picture_right_offset,
    cursor_picture_top_left_offset, cursor_picture_top_right_offset, cursor_picture_bottom_left_offset, cursor_picture_bottom_right_offset;
    //-------------------------------------

    float rect_x, rect_y;
    Vector3 lastPosition;

    Vector3 mousePos;
    Vector3 cursorPos;

    public GUISkin my_skin;
    GUIStyle cursor_style;
    Camera target_camera;

    GameObject go;

    BoolDirection8 cursor_enabled;

    public bool cursor_enabled_top = true;
    public bool cursor_enabled_bottom = true;
    public bool cursor_enabled_left = true;
    public bool cursor_enabled_right = true;
    public bool cursor_enabled_top_left = true;
    public bool cursor_enabled_bottom_right = true;
    public bool cursor_enabled_top_right = true;
    public bool cursor_enabled_bottom_left = true;

    public float k = 1;

    public int cursor_width = 64;
    public int cursor_height = 64;
    /// <summary>
    /// Starts at -1, which no id from 0 to 6 matches, so the first assignment of such an id is
    /// applied at once rather than skipped or queued.
    /// </summary>
    int cursor_id = -1;
    int next_cursor_id = -1;
    float animate_cursor_time;
    public float cursor_delay = 0.2f;
    float frame_num;
    /// <summary>
    /// Horizontal offset of the strip inside the clipping group, either 0 or a negative multiple of
    /// 64, so only one frame is visible.
    /// </summary>
    float cur_anim_counter;

    GameObject che;
    MouseMapScroll2 ms2;
    public Transform cube_1;
    public Transform cube_2;
    public Transform cube_3;
    public Texture2D tx_cur_magic;
    public Texture2D tx_cur_push;
    public Texture2D tx_cur_static;
    public Texture2D tx_cur_up;
    public Texture2D tx_cur_no;
    public Texture2D tx_cur_speak;
    Texture2D current_tx;
    bool is_animating_cursor;
    /// <summary>
    /// Set when an animated id is requested while another animated id runs; Update applies
    /// next_cursor_id once cursor_id is back to 0.
    /// </summary>
    bool wait_id_0_and_set_next_cursor;
    CheckResolutions check_res;

    /// <summary>
    /// Frame index is elapsed time divided by cursor_delay, read before this frame's deltaTime is
    /// added, so the first call shows frame 0. With a 512-pixel-wide strip and a delay of 0.2 there
    /// are 8 frames; once frame_num passes 7, after more than 1.6 seconds, the counters reset and
    /// CursorID is set to 0.
    /// </summary>
    private void AnimateCursor()
    {
        frame_num = animate_cursor_time / cursor_delay;
        animate_cursor_time += Time.deltaTime;

        bool animate_flag = true;
        // Integer division: a 500-pixel strip gives 500 / 64 - 1 = 6, so frames 0 to 6 play and
        // the partial last 52 pixels are never shown.
        if (frame_num > current_tx.width / 64 - 1) 
        {
            animate_flag = false;
        }

        if (animate_flag == true)
        {
            // The cast truncates, so frame_num 2.7 shows the third frame at -128 pixels.
            cur_anim_counter = -64 * (int)(frame_num);
        }
        else //анимация закончилась
        {
            cur_anim_counter = 0;
            animate_cursor_time = 0; //обнуляем время анимации
            frame_num = 0;
            // Going through the property restores normalCursor and clears is_animating_cursor,
            // which stops further AnimateCursor calls.
            CursorID = 0; //ставим нормальный курсор
        }

        // -448 is the offset of frame index 7, so this logs for any strip drawn beyond its eighth
        // frame.
        if (cur_anim_counter > 0 || cur_anim_counter < -448) //проверка выхода за пределы текстуры.
        {
            Debug.Log("panic!"); 
        }
    }

    //a code for animate cursor changes the picture, id=1(push) for example
    int draw_count = 0;
    public int CursorID
    {
        get { return cursor_id; }
        set
        {
            // Reset on every assignment, even one that repeats the current id, so assigning 5 or 6
            // again each frame keeps them from timing out in _OnGUI.
            draw_count = 0;
            if (value == cursor_id) { return; }
            // A running animation (current id 1 to 4) is not cut short by another animated or
            // out-of-range id; the request is stored and applied later by Update. Example: while 1
            // plays, setting 3 stores it, and setting 2 before 1 ends overwrites it with 2.
            // Requests for 0, 5 or 6 take effect at once.
            if ( cursor_id > 0 
                && cursor_id != 5
                && cursor_id != 6
                && value != 0
                && value != 5
                && value != 6)
            {
                wait_id_0_and_set_next_cursor = true;
                next_cursor_id = value;
                return;
            }
            // Ids outside 0 to 6 fall back to the normal cursor.
            if (value < 0 || value > 6) { value = 0; }

            cursor_id = value;

            //обнуляем счетчик анимаци.
            cur_anim_counter = 0;
            animate_cursor_time = 0;
            frame_num = 0;

            if (cursor_id == 0)  current_tx = normalCursor;
            if (cursor_id == 1)  current_tx = tx_cur_push;
            if (cursor_id == 2)  current_tx = tx_cur_up;
            if (cursor_id == 3)  current_tx = tx_cur_magic;
            if (cursor_id == 4)  current_tx = tx_cur_static;
            if (cursor_id == 5)  current_tx = tx_cur_no;
            if (cursor_id == 6)  current_tx = tx_cur_speak;
            // Only ids 1 to 4 are strips; 0, 5 and 6 draw from offset 0 as still pictures.
            if (cursor_id >= 1 && cursor_id <= 4)
            {
                is_animating_cursor = true;
            }
            else
            {
                is_animating_cursor = false;
            }
        }
    }

    public static MouseCursor I;

    // Use this for initialization
    void Start()
    {
		// The stored custom-cursor option sets both the flag that Update checks and the initial
		// system cursor visibility below.
		GameSettings.flag_show_cursor = InsertHighScore.GetOptionsCustomCursor();
        I = this;
        current_tx = normalCursor;

        target_camera = Camera.main;
        // Looks for CheckResolutions on the SceneManager object first, then on a scene object
        // named gamepausedwindow; a failed lookup is only logged.
        check_res = ((SceneManager)SceneManager.I).gameObject.GetComponent(typeof(CheckResolutions)) as CheckResolutions;
        if (check_res == null)
        {
            GameObject targetgo = GameObject.Find("gamepausedwindow");
            if (targetgo != null)
            {
                check_res = targetgo.GetComponent<CheckResolutions>();
            }
            if (check_res == null)
            {
                Debug.Log("CheckResolutions Script not found");
            }
        }
        che = target_camera.gameObject;
        if (che != null)
        {
            ms2 = che.GetComponent(typeof(MouseMapScroll2)) as MouseMapScroll2;
            if (ms2 == null)
            {
            }
        }
        else
        {
            Debug.Log("Camera not found");
        }
        UpdateCursorScale();
        cursor_enabled = new BoolDirection8(cursor_enabled_top, cursor_enabled_bottom, cursor_enabled_left, cursor_enabled_right,
          cursor_enabled_top_left, cursor_enabled_bottom_right, cursor_enabled_top_right, cursor_enabled_bottom_left);

        if (InsertHighScore.GetOptionsCustomCursor())
        {
            Screen.showCursor = false;
        }
        else
        {
			Debug.Log("show cursor!!!");
            Screen.showCursor = true;
        }

        // Takes the skin's box style and clears its backgrounds, so the labels and buttons that
        // use it draw only their image.
        cursor_style = my_skin.GetStyle("box");
        cursor_style.contentOffset = new Vector2(0, 0);
        cursor_style.normal.background = null;
        cursor_style.hover.background = null;
        cursor_style.active.background = null;
        // Scroll buttons start with their idle icons until MoveMouse picks the active ones.
        current_icon_scroll_top = can_scroll_top;
        current_icon_scroll_bottom = can_scroll_bottom;
    }
    public float grey_cursor_precision = 5;
    /// <summary>
    /// Resets k to 1 and recomputes the hotspot offsets for each edge and corner of a cursor_width
    /// by cursor_height picture. With 64 by 64, top is (-32, 0), bottom (-32, 63), right (-63, 32)
    /// and bottom-right (-63, 63); the -1 keeps the far edge on the last pixel.
    /// </summary>
    void UpdateCursorScale()
    {
        k = 1;
        cursor_picture_top_offset = new Vector2(-cursor_width * k * 0.5f, 0);
        cursor_picture_bottom_offset = new Vector2(-cursor_width * k * 0.5f, cursor_height * k - 1);
        cursor_picture_left_offset = new Vector2(0, cursor_height * k * 0.5f);
        cursor_picture_right_offset = new Vector2(-(cursor_width * k - 1), cursor_height * k * 0.5f);
        cursor_picture_top_left_offset = new Vector2(0, 0);
        cursor_picture_top_right_offset = new Vector2(-(cursor_width * k - 1), 0);
        cursor_picture_bottom_left_offset = new Vector2(0, cursor_height * k - 1);
        cursor_picture_bottom_right_offset = new Vector2(-(cursor_width * k - 1), cursor_height * k - 1);
    }

    // Update is called once per frame
    void Update()
    {
        // An early return also leaves mousePos and the scroll icons unchanged, and any queued
        // cursor keeps waiting.
        if (target_camera == null) // Если камер нет.
        {
            return;
        }
        if (!this.is_enabled) // Если маус не активный, то...
        {
            return;
        }
        // With the custom cursor off, the system cursor shows and no animation or queued switch
        // advances.
        if (!GameSettings.flag_show_cursor)
        {
            Screen.showCursor = true;
        }
        else
        {
            Screen.showCursor = false;
            UpdateCursorScale();
            if (is_animating_cursor)
            {
                AnimateCursor();
            }
            // A queued id is applied only after the running animation has reset cursor_id to 0.
            if (wait_id_0_and_set_next_cursor)
            {
                if (cursor_id == 0) //если анимация закончилась
                {
                    CursorID = next_cursor_id; // меняем курсор
                    wait_id_0_and_set_next_cursor = false; //выключаем flag
                }
            }
        }
        mousePos = Input.mousePosition;
        MoveMouse();
    }
	
    /// <summary>
    /// Starts each frame from the idle scroll icons and switches to the active ones when the
    /// pointer is within 2 pixels of the bottom or 5 pixels of the top, or when a matching button
    /// flag is set. Input.mousePosition counts y from the bottom. The flags come from the previous
    /// _OnGUI pass, which clears and rewrites them.
    /// </summary>
    void MoveMouse()
    {
        current_icon_scroll_top = can_scroll_top;
        current_icon_scroll_bottom = can_scroll_bottom;
        rect_x = target_camera.pixelWidth;
        rect_y = target_camera.pixelHeight;
        camera_x = (int)target_camera.pixelRect.x;


        cursorPos = mousePos;
        cursor_picture_offset = cursor_picture_middle_offset;
        if (mousePos.y < 2 || (MouseMapScroll2.I != null && (MouseMapScroll2.I.button1bottom_pressed || MouseMapScroll2.I.button2bottom_pressed ))) 
            {
                current_icon_scroll_bottom = icon_scroll_bottom;
            }

        if (mousePos.y > rect_y - 5 || (MouseMapScroll2.I != null && (MouseMapScroll2.I.button1up_pressed || MouseMapScroll2.I.button2up_pressed) ) ) 
            {
                current_icon_scroll_top = icon_scroll_top;
            }
    }

    int camera_x;
    public Texture2D can_scroll_top;
    public Texture2D can_scroll_bottom;
    public Texture2D icon_scroll_top;
    public Texture2D icon_scroll_bottom;
    public bool can_scroll_top_show = true;
    public bool can_scroll_bottom_show = true;
    Texture2D current_icon_scroll_top, current_icon_scroll_bottom;

    private Rect bottom_center_rect_1, bottom_center_rect_2;

    private Rect up_center_rect_1, up_center_rect_2;

    private Rect top_center_rect, cur_rect;
    public void _OnGUI()
    {
        if (Camera.main == null)
        {
            return;
        }
        // The four scroll flags are cleared before the is_enabled check, so a disabled cursor also
        // reports no held buttons.
        if (MouseMapScroll2.I != null)
        {
            MouseMapScroll2.I.button1bottom_pressed = false;
            MouseMapScroll2.I.button2bottom_pressed = false;
            MouseMapScroll2.I.button1up_pressed = false;
            MouseMapScroll2.I.button2up_pressed = false;
        }
        
        if (!is_enabled)
        {
            return;
        }
        // A low GUI.depth draws this GUI above GUI drawn with higher depth values.
        GUI.depth = -1000;
        // Scale factors against a 1024 by 768 layout; at a 2048 by 1536 camera both are 2, and the
        // half-width subtracted below becomes 64 pixels.
        float nx = (float)Camera.main.pixelWidth / 1024.0f;
        float ny = (float)Camera.main.pixelHeight / 768.0f;
        if (MouseMapScroll2.I != null)
        {
            if (cube_1 != null)
            {
                // WorldToScreenPoint gives y from the bottom, so it is flipped into GUI
                // coordinates. The point is then shifted by half a scaled cursor_width on both
                // axes, so the cube sits at the centre of the scaled rectangle.
                Vector3 poz = Camera.main.WorldToScreenPoint(cube_1.position);
                poz.y = Screen.height - poz.y;
                poz.x -= cursor_width * 0.5f * nx;
                poz.y -= cursor_width * 0.5f * ny;
                top_center_rect = new Rect(poz.x, poz.y, cursor_width, cursor_height);
                //*********************************************
                Vector3 poz2 = Camera.main.WorldToScreenPoint(cube_2.position);
                Vector3 poz3 = Camera.main.WorldToScreenPoint(cube_3.position);
                poz2.y = Screen.height - poz2.y;
                poz3.y = Screen.height - poz3.y;
                poz2.x -= cursor_width * 0.5f * nx;
                poz3.x -= cursor_width * 0.5f * nx;
                poz2.y -= cursor_width * 0.5f * ny;
                poz3.y -= cursor_width * 0.5f * ny;
                // The bottom rectangles take the cube_2 and cube_3 positions; the up rectangles
                // below keep those x values but use cube_1's y.
                bottom_center_rect_1 = new Rect(top_center_rect);
                bottom_center_rect_1.x = poz2.x;
                bottom_center_rect_1.y = poz2.y;

                bottom_center_rect_2 = new Rect(top_center_rect);
                bottom_center_rect_2.x = poz3.x;
                bottom_center_rect_2.y = poz3.y;


                up_center_rect_1 = new Rect(bottom_center_rect_1);
                up_center_rect_1.y = top_center_rect.y;

                up_center_rect_2 = new Rect(bottom_center_rect_2);
                up_center_rect_2.y = top_center_rect.y;
            }

            // Each button is drawn with the GUI matrix scaled by (nx, ny) around the rectangle's
            // corner, and the inverse scale then undoes it. This block draws the two
            // bottom-rectangle buttons while the camera x is not above level_start_scroll_limit
            // minus grey_cursor_precision; with a limit of 100 and a precision of 5 they show up
            // to x 95.
            if (can_scroll_top != null && can_scroll_top_show && ms2!=null)
            {
                if (!(che.transform.position.x > ms2.level_start_scroll_limit - grey_cursor_precision))
                {
                    GUIUtility.ScaleAroundPivot(new Vector2(nx, ny), new Vector2(bottom_center_rect_1.x, bottom_center_rect_1.y));
                    // RepeatButton returns true on each GUI pass while it is held, so the flag
                    // stays set for as long as it is pressed.
                    MouseMapScroll2.I.button1bottom_pressed = GUI.RepeatButton(bottom_center_rect_1, current_icon_scroll_bottom, cursor_style);
                    GUIUtility.ScaleAroundPivot(new Vector2(1 / nx, 1 / ny), new Vector2(bottom_center_rect_1.x, bottom_center_rect_1.y));

                    GUIUtility.ScaleAroundPivot(new Vector2(nx, ny), new Vector2(bottom_center_rect_2.x, bottom_center_rect_2.y));
                    MouseMapScroll2.I.button2bottom_pressed = GUI.RepeatButton(bottom_center_rect_2, current_icon_scroll_bottom, cursor_style);
                    GUIUtility.ScaleAroundPivot(new Vector2(1 / nx, 1 / ny), new Vector2(bottom_center_rect_2.x, bottom_center_rect_2.y));
                }
            }
            if (can_scroll_bottom != null && can_scroll_bottom_show && ms2 != null)
            {
                // Mirror check: the up buttons show only while the camera x is not below
                // level_end_scroll_limit plus grey_cursor_precision.
                if (!(che.transform.position.x < ms2.level_end_scroll_limit + grey_cursor_precision))
                {
                    GUIUtility.ScaleAroundPivot(new Vector2(nx, ny), new Vector2(up_center_rect_1.x, up_center_rect_1.y));
                    MouseMapScroll2.I.button1up_pressed = GUI.RepeatButton(up_center_rect_1, current_icon_scroll_top, cursor_style);
                    GUIUtility.ScaleAroundPivot(new Vector2(1 / nx, 1 / ny), new Vector2(up_center_rect_1.x, up_center_rect_1.y));

                    GUIUtility.ScaleAroundPivot(new Vector2(nx, ny), new Vector2(up_center_rect_2.x, up_center_rect_2.y));
                    MouseMapScroll2.I.button2up_pressed = GUI.RepeatButton(up_center_rect_2, current_icon_scroll_top, cursor_style);
                    GUIUtility.ScaleAroundPivot(new Vector2(1 / nx, 1 / ny), new Vector2(up_center_rect_2.x, up_center_rect_2.y));
                }
            }
        }

		if (GameSettings.flag_show_cursor)
		{
			// Example: a mouse at (500, 300) on a 768-high screen with offset (-32, 32) gives a
			// rectangle at (468, 436), 32 pixels left of and above the pointer, which centres a 64
			// by 64 picture on it.
			cur_rect = new Rect(cursorPos.x + cursor_picture_offset.x, Screen.height - (cursorPos.y + cursor_picture_offset.y), cursor_width, cursor_height);
			// The group clips to cursor_width by cursor_height, and the label inside it is shifted
			// by cur_anim_counter so only the current strip frame shows.
			GUI.BeginGroup(cur_rect);
		
			// Id 5 shows the normal picture while the pointer is over the fairy dialogue, without
			// changing cursor_id.
			if (CursorID == 5 && DialogueScript.IsOverFairyDialogue == true)
			{
				GUI.Label(new Rect(cur_anim_counter, 0, current_tx.width, current_tx.height), normalCursor, cursor_style);
			}
			else
			{
				GUI.Label(new Rect(cur_anim_counter, 0, current_tx.width, current_tx.height), current_tx, cursor_style);

			}
			GUI.EndGroup();

	         // Still ids 5 and 6 revert to 0 on the sixth draw pass unless they are assigned
	         // again, because any CursorID assignment resets draw_count.
	         if (cursor_id>4) 
             {            
                 draw_count++;
                 if (draw_count>5) { CursorID = 0;}
             }
		}
    }

    /// <summary>
    /// When false, Update returns before moving the cursor, and _OnGUI only clears the scroll flags
    /// and draws nothing.
    /// </summary>
    public bool is_enabled = true;
}
