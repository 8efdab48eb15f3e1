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
