using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One glyph from the font XML; rect and offset come in as strings and are filled by Destringulate.
/// </summary>
public class GChar
{
  [XmlAttribute("code")]
  public string code;

  [XmlAttribute("width")]
  public int width;

  [XmlAttribute("rect")]
  public string s_rect;
	
	public Rect rect;
	
  [XmlAttribute("offset")]
  public string s_offset;
	
	public Vector2 offset;
	
	public static string RectToString (Rect _rect)
	{
		// Casts truncate, so 12.9 becomes "12".
		string s_r = ((int)_rect.x).ToString() + " " + ((int)_rect.y).ToString() + " " + ((int)_rect.width).ToString() + " " + ((int)_rect.height).ToString();
		
		return s_r;
	}
	
	public static Rect StringToRect (string s)
	{
		// Expects exactly "x y w h"; fewer parts throw, extra parts are ignored, and parsing
		// follows the current culture.
		string[] _s_r = s.Split(' ');
		Rect _r = new Rect (Single.Parse(_s_r[0]), Single.Parse(_s_r[1]), Single.Parse(_s_r[2]), Single.Parse(_s_r[3]));
		return _r;
	}
	
	public static string Vector2ToString (Vector2 vec2)
	{
		string s_r = ((int)vec2.x).ToString() + " " + ((int)vec2.y).ToString();
		return s_r;
	}
	
	public static Vector2 StringToVector2 (string s)
	{
		// Expects "x y"; fewer parts throw.
		string[] _s_r = s.Split(' ');
		Vector2 _r = new Vector2 (Single.Parse(_s_r[0]), Single.Parse(_s_r[1]));
		return _r;
	}
  }
  
/// <summary>
/// Remaps a character mesh's UVs onto one glyph region of the font texture.
/// </summary>
public class GCharUV : MonoBehaviour {

  public char current_char = '#';
  	
  public int sequential_id_in_word;
  public float local_x_to_pivot;

  Vector2 offset;
  GameObject user;
	
	MeshFilter mf;
	Mesh mesh;
	Vector3[] verts;
	Vector2[] uvs_backup;
	
	void Start () {
    InitChar();
	}

  void OnDisable ()
  {		
  }
  //initialize char with texture utilities
	public void InitChar ()
	{
		user = gameObject;		
		
		mf = user.GetComponent(typeof (MeshFilter)) as MeshFilter;
		// mf.mesh gives this object its own mesh copy, so UV edits don't touch shared meshes.
		mesh = mf.mesh;
		verts = mesh.vertices;
		int num = verts.Length;
		uvs_backup = new Vector2[num];
		
		for (int ctr = 0; ctr < num; ctr++) {
			uvs_backup[ctr] = mesh.uv[ctr]; 
		}
	}
	//sets precise uv for static char
	public void SetPreciseUV (float uv_base_x, float uv_base_y, float uv_offset_x, float uv_offset_y)
	{
		Vector2 uv_offset = new Vector2 (uv_offset_x, uv_offset_y);
		
		// Flips y for bottom-left UV origin: base (0.25, 0.1), size (0.125, 0.2) gives offset
		// (0.25, 0.7).
		offset = new Vector2 (uv_base_x, 1-uv_offset.y-uv_base_y);
		
		int num = verts.Length;
		Vector2[] new_uvs = new Vector2[num];
		
		for (int ctr = 0; ctr < num; ctr++) {
			// Starts from the backup so repeated calls don't compound scaling.
			new_uvs[ctr] = uvs_backup[ctr];

			new_uvs[ctr] = new Vector2 (new_uvs[ctr].x * uv_offset_x, new_uvs[ctr].y * uv_offset_y);
			new_uvs[ctr] += offset;
		}
		mesh.uv = new_uvs;
	}
}

/// <summary>
/// Root &lt;Font&gt; element holding repeated &lt;Char&gt; elements.
/// </summary>
[XmlRoot("Font")]
public class GFont
{
    ArrayList list;
    public GFont()
    {
        list = new ArrayList();
    }

    [XmlElement("Char")]
    public GChar[] GChars
    {
        get
        {
            // Returns a new array each call, but the GChar objects are shared, so edits through it
            // persist.
            GChar[] fir = new GChar[list.Count];
            list.CopyTo(fir);
            return fir;
        }
        set
        {
            // A null assignment keeps the current glyphs.
            if (value == null) return;
            GChar[] fir = (GChar[])value;
            list.Clear();
            foreach (GChar _fir in fir)
                list.Add(_fir);
        }
    }

    public int AddItem(GChar gchar)
    {
        return list.Add(gchar);
    }
		
	public void Destringulate ()
	{
		for (int i = 0; i < GChars.Length; i++) {
			GChars[i].offset = GChar.StringToVector2 (GChars[i].s_offset);
			GChars[i].rect = GChar.StringToRect (GChars[i].s_rect);
		}
	}
}

/// <summary>
/// Parses up to three fonts and assigns their textures to this renderer's materials.
/// </summary>
public class GFontXmlConfigHandler : MonoBehaviour {
    
    public GameObject gfont_letter;
    //1
    public TextAsset font_xml_asset;
    public Texture2D font_texture;
    //2
    public TextAsset font_xml_asset2;
    public Texture2D font_texture2;
	//3
    public TextAsset font_xml_asset3;
    public Texture2D font_texture3;

    public GFont g_font;
    public GFont g_font2;
    public GFont g_font3;
	
	public static float fsize_1;
	public static float fsize_2;
	public static float fsize_1_splash;
	public static float fsize_2_splash;

    public float texture_width;
    public float texture_height;
    
    public static GFontXmlConfigHandler I;
    
    [HideInInspector]
    public bool is_ready = false;
	
    public float font_size_1 = 2.5f;
    public float font_size_2 = 0.5f;
	
 	public float font_size_1_splash = 2.5f;
    public float font_size_2_splash = 0.5f;

    public static GFont ParseGFont (GFont newList, TextAsset some_text)
    {
    	    XmlSerializer serializer = new XmlSerializer(typeof(GFont));
        	TextReader textReader = new StreamReader(new MemoryStream(some_text.bytes));
        	XmlReaderSettings settings = new XmlReaderSettings();
        	// No resolver, so external entities and DTDs in the XML are not fetched.
        	settings.XmlResolver = null;
        	XmlReader xmlReader = XmlReader.Create(textReader, settings);
        	 
        	newList = (GFont)serializer.Deserialize(xmlReader);
        	xmlReader.Close();
        	textReader.Close();
			
			newList.Destringulate (); //translating string to Vector2/Rect
			
			return newList;
    }

    public void Awake()
    {
        // Exposed as a static instance; the last one to wake wins.
        I = this;
		
		// Statics copy the inspector sizes for code without an instance.
		fsize_1 = font_size_1;
		fsize_2 = font_size_2;
		
		fsize_1_splash = font_size_1_splash;
		fsize_2_splash = font_size_2_splash;
		
        if (font_xml_asset != null)
            g_font = ParseGFont(g_font, font_xml_asset);

        if (font_xml_asset2 != null)
            g_font2 = ParseGFont(g_font2, font_xml_asset2);
            
        if (font_xml_asset3 != null)
            g_font3 = ParseGFont(g_font3, font_xml_asset3);
			
        if (font_texture != null)
            renderer.material.mainTexture = font_texture;

        // Needs a renderer with at least two materials, and three for font_texture3.
        if (font_texture2 != null)
            renderer.materials[1].mainTexture = font_texture2;
            
        if (font_texture3 != null)
            renderer.materials[2].mainTexture = font_texture3;
        // Deferred, so is_ready turns true only after Awake has returned.
        Invoke("IsReadyTrue", 0);
    }
    
    void IsReadyTrue ()
    {
        is_ready = true;
    }
}

/// <summary>
/// Bitmap-font text: lays out one letter object (a clone of gfont_letter) per character, using the
/// glyphs of font font_id (0, 1, 2 for g_font, g_font2, g_font3) in GFontXmlConfigHandler.I.
/// </summary>
public class GText : MonoBehaviour
{
	/// <summary>How DialogueScript shows and closes a message written with this text.</summary>
	public enum MessageType { Normal, Psh, PshToScore, NextEnemyTurn }

	public delegate void WriteTextFinished();

	public int font_id;
	/// <summary>The text to show: Start writes it, and with update_flag each change is rewritten.</summary>
	public string gword;
	public bool center_text;
	public bool update_flag;
	/// <summary>Letters take this object's layer, so the HUD camera that draws it draws them too.</summary>
	public bool in_hud;
	/// <summary>Merges the letters into one mesh on this object after each rewrite.</summary>
	public bool combine_flag;
	/// <summary>Leaves the combined text transparent, for a fader to bring it in.</summary>
	public bool hide_after_combine;
	public MessageType message_type;
	/// <summary>Depth step of a message: DialogueScript places it 10 units further per step.</summary>
	public int zid;
	public GameObject gfont_letter;
	/// <summary>Called each time RewriteText has laid out (and combined) the letters.</summary>
	public WriteTextFinished write_text_finished_callback;

	string written;
	float text_scale = 1f;

	void Start()
	{
		if (written == null && !string.IsNullOrEmpty(gword))
			RewriteText(gword);
	}

	void Update()
	{
		if (update_flag && gword != null && gword != written)
			RewriteText(gword);
	}

	public void InitGText(bool in_hud, int font_id, string text, bool center, bool update_flag, GameObject gfont_letter)
	{
		this.in_hud = in_hud;
		this.font_id = font_id;
		gword = text;
		center_text = center;
		this.update_flag = update_flag;
		this.gfont_letter = gfont_letter;
	}

	/// <summary>Lays the current text out again at scale_factor times the font size.</summary>
	public void ScaleText(float scale_factor)
	{
		text_scale = scale_factor;
		if (written != null)
			RewriteText(written);
	}

	/// <summary>
	/// Replaces the letters with those of text. A glyph's rect (x y w h, from the texture's top
	/// left) gives the letter's UVs and size, offset its place from the pen, width the pen's
	/// advance; all in texture pixels times the font size. Characters missing from the font are
	/// left out, and a glyph with an empty rect (a space) only advances the pen.
	/// </summary>
	public void RewriteText(string text)
	{
		if (text == null)
			text = "";
		written = text;

		// Old letters are unparented before their deferred Destroy, so a combine below sees only
		// the new ones; an earlier combined mesh is hidden until the new combine.
		List<Transform> old_letters = new List<Transform>();
		foreach (Transform child in transform)
			if (child.GetComponent(typeof(GCharUV)) != null)
				old_letters.Add(child);
		foreach (Transform child in old_letters)
		{
			child.parent = null;
			Destroy(child.gameObject);
		}
		if (combine_flag && renderer != null)
			renderer.enabled = false;

		GFontXmlConfigHandler fh = GFontXmlConfigHandler.I;
		GFont font = fh == null ? null : (font_id == 1 ? fh.g_font2 : (font_id == 2 ? fh.g_font3 : fh.g_font));
		if (font == null)
		{
			Debug.Log("GText: no GFontXmlConfigHandler or no font " + font_id);
			return;
		}
		GChar[] glyphs = font.GChars;
		bool splash = SceneManager.CurrentScenePrefabName == "_Splash";
		float size = text_scale * (font_id == 1
			? (splash ? GFontXmlConfigHandler.fsize_2_splash : GFontXmlConfigHandler.fsize_2)
			: (splash ? GFontXmlConfigHandler.fsize_1_splash : GFontXmlConfigHandler.fsize_1));
		GameObject template = gfont_letter != null ? gfont_letter : fh.gfont_letter;
		// The handler's renderer holds one material per font texture (see its Awake).
		Material font_material = null;
		if (fh.renderer != null && font_id < fh.renderer.sharedMaterials.Length)
			font_material = fh.renderer.sharedMaterials[font_id];

		List<Transform> letters = new List<Transform>();
		float pen_x = 0f;
		float line_height = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			GChar g = null;
			for (int j = 0; j < glyphs.Length && g == null; j++)
				if (glyphs[j].code == text[i].ToString())
					g = glyphs[j];
			if (g == null)
				continue;

			if (g.rect.width > 0f && g.rect.height > 0f)
			{
				GameObject letter = Instantiate(template) as GameObject;
				letter.transform.parent = transform;
				letter.transform.localRotation = Quaternion.identity;
				letter.transform.localScale = new Vector3(g.rect.width * size, g.rect.height * size, 1f);
				letter.transform.localPosition = new Vector3(pen_x + (g.offset.x + g.rect.width * 0.5f) * size, -(g.offset.y + g.rect.height * 0.5f) * size, 0f);
				if (in_hud)
					letter.layer = gameObject.layer;
				if (font_material != null)
					letter.renderer.sharedMaterial = font_material;

				GCharUV uv = letter.GetComponent(typeof(GCharUV)) as GCharUV;
				uv.current_char = text[i];
				uv.sequential_id_in_word = letters.Count;
				uv.InitChar();
				uv.SetPreciseUV(g.rect.x / fh.texture_width, g.rect.y / fh.texture_height, g.rect.width / fh.texture_width, g.rect.height / fh.texture_height);

				letters.Add(letter.transform);
				line_height = Mathf.Max(line_height, (g.offset.y + g.rect.height) * size);
			}
			pen_x += g.width * size;
		}

		Vector3 shift = center_text ? new Vector3(-pen_x * 0.5f, line_height * 0.5f, 0f) : Vector3.zero;
		foreach (Transform t in letters)
		{
			t.localPosition += shift;
			(t.GetComponent(typeof(GCharUV)) as GCharUV).local_x_to_pivot = t.localPosition.x;
		}

		if (combine_flag && letters.Count > 0)
		{
			CombineChildrenEx combiner = GetComponent(typeof(CombineChildrenEx)) as CombineChildrenEx;
			if (combiner == null)
				combiner = gameObject.AddComponent(typeof(CombineChildrenEx)) as CombineChildrenEx;
			combiner.Combine(false);
			if (hide_after_combine && renderer != null)
			{
				Color c = renderer.material.color;
				c.a = 0f;
				renderer.material.color = c;
			}
		}

		if (write_text_finished_callback != null)
			write_text_finished_callback();
	}
}
