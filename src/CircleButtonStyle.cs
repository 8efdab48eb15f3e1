/*
 * Draws a GUI button whose hit test uses the alpha of its texture under the mouse, so only pixels
 * with alpha above 0.2 count as the button. Start sizes ui_rect from the normal texture and builds
 * per-state GUIStyles whose borders split the texture at its centre. Update picks the style each
 * frame from the mouse position and the left button. CircleButtonOnGUI draws the chosen style and
 * reports whether it is the active one. Start must run before the other two, since both use the
 * styles and texture it sets.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/CircleButtonStyle")]
public class CircleButtonStyle : UIButton
{
	public Color color_onnormal = Color.white;
	public Color color_onhover = Color.grey;
	public Color color_onactive = Color.black;
	public Color color_disable = Color.blue;
	

	//
	//	Internal variables & references
	//
	private float fAspectX;
	private float fAspectY;
	private Vector2 v2LocalClick;
	private GUIStyle gs_button;
	private GUIStyle gs_button_onnormal;
	private GUIStyle gs_button_onhover;
	private GUIStyle gs_button_onactive;
	
	private GUIStyle gs_button_disable;
	
	private GUIStyle basic_button_style;
	private GUIStyle temp_style;
	
	private int style_border_left;
	private int style_border_right;
	private int style_border_top;
	private int style_border_bottom;

	public Texture2D tx_button_onnormal = null;
	public Texture2D tx_button_onhover = null;
	public Texture2D tx_button_onactive = null;
	public Texture2D tx_button_disable = null;
	
	private GUIStyle gs_button_style;
	
	public GUISkin ui_skin;

	private float mouse_x;
	private float mouse_y;
	private Color cTemp;
	private Texture2D tx_button;
	
	private int left_button_part_width;
	private int right_button_part_width;
	private int middle_pixel_position;
	private int pick_x;
	private int pick_y;
	
	public bool fixed_size;
	
	//
	//	Do calculations that stretch button texture to fit texture dimensions
	//
	private void CalculateStyleBorders()
	{
		// The left and right borders together cover width-1 columns, leaving one stretchable
		// column. A width of 64 gives 32 and 31; a width of 65 gives 32 and 32. Rows are split the
		// same way.
		if (tx_button_onnormal.width%2 == 0)
		{
			style_border_left = (tx_button_onnormal.width/2);
			
			style_border_right = (tx_button_onnormal.width/2) - 1;
		}
		else
		{
			style_border_left = (tx_button_onnormal.width/2);
			
			style_border_right = (tx_button_onnormal.width/2);
		}
		
		if (tx_button_onnormal.height%2 == 0)
		{
			style_border_top = (tx_button_onnormal.height/2);
			
			style_border_bottom = (tx_button_onnormal.height/2) - 1;
		}
		else
		{
			style_border_top = (tx_button_onnormal.height/2);
			
			style_border_bottom = (tx_button_onnormal.height/2);
		}
	}

	private GUIStyle CreateTempStyle(Texture2D state_texture, Color state_color)
	{
		// Each call returns a new copy of the skin's button style in which every normal and on
		// state shows the same texture and text colour.
		temp_style = new GUIStyle(basic_button_style);
		
		temp_style.border.left = style_border_left;
		temp_style.border.right = style_border_right;
		temp_style.border.top = style_border_top;
		temp_style.border.bottom = style_border_bottom;
		
		temp_style.margin.left = 0;
		temp_style.margin.right = 0;
		temp_style.margin.top = 0;
		temp_style.margin.bottom = 0;
		
		temp_style.overflow.left = 0;
		temp_style.overflow.right = 0;
		temp_style.overflow.top = 0;
		temp_style.overflow.bottom = 0;
		
		temp_style.padding.left = 6;
		temp_style.padding.right = 6;
		temp_style.padding.top = 3;
		temp_style.padding.bottom = 3;
		
		temp_style.onNormal.background = state_texture;
		temp_style.onHover.background = state_texture;
		temp_style.onActive.background = state_texture;

		temp_style.normal.background = state_texture;
		temp_style.hover.background = state_texture;
		temp_style.active.background = state_texture;
		
		
		temp_style.onNormal.textColor = state_color;
		temp_style.onHover.textColor = state_color;
		temp_style.onActive.textColor = state_color;

		temp_style.normal.textColor = state_color;
		temp_style.hover.textColor = state_color;
		temp_style.active.textColor = state_color;

		
		return temp_style;
	}
	
	new void Start() 
	{
		base.Start();
		
		if (ui_skin != null)
		{
			basic_button_style = ui_skin.GetStyle("button");
		}
		else
		{
			Debug.Log("FairyWarning: no ui_skin present on instance of CircleButtonStyle");
		}
			
		
		if (fixed_size)
		{
			// если указанный размер меньше текстурки, устанавливаем размер текстурки
			
			if (ui_rect.width < tx_button_onnormal.width)
			{
				ui_rect.width = tx_button_onnormal.width;
			}
			if (ui_rect.height < tx_button_onnormal.height)
			{
				ui_rect.height = tx_button_onnormal.height;
			}
		}
		else
		{
			// Without fixed_size, the rect takes the normal texture's exact size.
			ui_rect.width = tx_button_onnormal.width;
			ui_rect.height = tx_button_onnormal.height;
		}
		
		CalculateStyleBorders();
		
		gs_button_onnormal = CreateTempStyle(tx_button_onnormal, color_onnormal);
		if (gs_button_onnormal == null)
			Debug.Log("onnormal style null");
		
		gs_button_onhover = CreateTempStyle(tx_button_onhover, color_onhover);
		if (gs_button_onhover == null)
			Debug.Log("onhover style null");
		
		gs_button_onactive = CreateTempStyle(tx_button_onactive, color_onactive);
		if (gs_button_onactive == null)
			Debug.Log("onactive style null");
		
		// The disabled style is built from the normal texture and the normal colour.
		gs_button_disable = CreateTempStyle(tx_button_onnormal, color_onnormal);
		if (gs_button_disable == null)
			Debug.Log("ondisable style null");
		
		gs_button = gs_button_onnormal;
		tx_button = tx_button_onnormal;
		
		left_button_part_width = gs_button_onnormal.border.left;
		right_button_part_width = gs_button_onnormal.border.right;
		// Hit testing maps every stretched middle column to this column, the first one after the
		// left border.
		middle_pixel_position = left_button_part_width;
	}
	
	public bool CircleButtonOnGUI()
	{
		ButtonOnGUI(gs_button);

		// pressed is true only while Update has chosen the active style, that is, while the left
		// button is held over an opaque pixel.
		if (gs_button == gs_button_onactive)
		{
			pressed = true;
		}
		else
		{
			pressed = false;
		}
		
		return pressed;
	}
	
	new void Update()
	{
		base.Update();
		
		if (!Enable)
		{
			gs_button = gs_button_disable;
			return;
		}
		
		mouse_x = Input.mousePosition.x;
		mouse_y = Input.mousePosition.y;
		
		v2LocalClick.x = mouse_x - ui_rect.x;
		// Texture rows run bottom up: the rect's height minus the mouse's GUI distance below the
		// rect's top.
		v2LocalClick.y = mouse_y - Screen.height + ui_rect.height + ui_rect.y;
		// Input.mousePosition counts y from the bottom and GUI rects count from the top, so the
		// point is flipped before Contains.
		Vector3 test = new Vector3(mouse_x, Screen.height - mouse_y);

		if (ui_rect.Contains(test))
		{
			pick_x = (int)v2LocalClick.x;
			pick_y = (int)v2LocalClick.y;
			
			// The right border is mirrored onto the left. In a 200-wide rect with a 64-wide
			// texture (borders 32 and 31), x = 180 reads column 199 - 180 = 19.
			if (pick_x >= ui_rect.width - right_button_part_width)
			{
				pick_x = (int)(ui_rect.width - 1 - pick_x);
			}
			
			// Columns between the borders read the single middle column, so a rect wider than the
			// texture still tests its stretched pixels.
			if (pick_x > left_button_part_width-1 && pick_x < ui_rect.width - right_button_part_width)
			{
				pick_x = middle_pixel_position;
			}
			
			// GetPixel needs a readable texture. tx_button is set only to the normal texture.
			cTemp = tx_button.GetPixel(pick_x, pick_y);
			
			if (cTemp.a > 0.2f)
			{
				if (Input.GetMouseButton(0))
				{
					gs_button = gs_button_onactive;
				}
				else
				{
					gs_button = gs_button_onhover;
				}
			}
			else
			{
				gs_button = gs_button_onnormal;
			}			
		}
		else
		{
			gs_button = gs_button_onnormal;
		}
	}
}
