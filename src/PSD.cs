/*
 * Maps an XML description of a layered image onto classes for XmlSerializer. PSD is the root, with
 * image-wide attributes, one LAYER element per layer and a COMPOSITE element. Each LAYER carries
 * its bounds as attributes, plus BLENDMODE and PNG child elements. Fields marked XmlAttribute
 * become attributes and the rest become child elements. Attributes missing from the XML keep the
 * field initialisers shown here.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class PSD                                     
{  
    
	[XmlAttributeAttribute]
    public int VERSION;
	
	[XmlAttributeAttribute]
    public string FILE = "market.psd";
    
	[XmlAttributeAttribute]
    public int CHANNELS;
    
	[XmlAttributeAttribute]
    public int ROWS;
    
	[XmlAttributeAttribute]
    public int COLUMNS;
    
	[XmlAttributeAttribute]
    public int DEPTH;
    
	[XmlAttributeAttribute]
    public int MODE;
    
	[XmlAttributeAttribute]
    public string MODENAME = "RGBColor";
    
	
	/// <summary>
	/// Each layer is written as a LAYER element directly under the root, with no wrapping list
	/// element.
	/// </summary>
	[XmlElementAttribute("LAYER")]
    public List<LAYER> LAYER;
    
	/// <summary>
	/// Unmarked, so it is read and written as a child element; it starts as an empty instance
	/// rather than null.
	/// </summary>
	public COMPOSITE COMPOSITE = new COMPOSITE();
}
		
[Serializable]
public class LAYER                                    
{  	
	[XmlAttributeAttribute]
    public string NAME = "Layer 0";
    
	[XmlAttributeAttribute]
    public int TOP;
    
	[XmlAttributeAttribute]
    public int LEFT;
    	
	/// <summary>
	/// Serialised as a child element. TOP, LEFT, BOTTOM, RIGHT, WIDTH and HEIGHT are independent
	/// attributes, and nothing here keeps them consistent.
	/// </summary>
	public BLENDMODE BLENDMODE = new BLENDMODE();	
	
	[XmlAttributeAttribute]
    public int BOTTOM;
    
	[XmlAttributeAttribute]
    public int RIGHT;
    
	[XmlAttributeAttribute]
    public int WIDTH;
    
	[XmlAttributeAttribute]
    public int HEIGHT;
		
	/// <summary>
	/// Child element naming the layer's image data; its string attributes default to empty strings
	/// rather than null.
	/// </summary>
	public PNG PNG = new PNG();
}

[Serializable]
public class BLENDMODE                              
{ 	
	[XmlAttributeAttribute]
    public int OPACITY;
    
	[XmlAttributeAttribute]
    public int CLIPPING;
}

[Serializable]
public class PNG                              
{ 
	
	[XmlAttributeAttribute]
    public string NAME = string.Empty;
    
	[XmlAttributeAttribute]
    public int WIDTH;
    
	[XmlAttributeAttribute]
    public int HEIGHT;
    
	[XmlAttributeAttribute]
    public int CHANNELS;
    
	[XmlAttributeAttribute]
    public int COLORTYPE;
    
	[XmlAttributeAttribute]   
    public string COLORTYPENAME = string.Empty;
    
	[XmlAttributeAttribute]   
    public int DEPTH;
    
	[XmlAttributeAttribute]
    public int CHINDEX;

	[XmlAttributeAttribute]
    public string DIR = string.Empty;
    
	[XmlAttributeAttribute]
    public string FILE = string.Empty;
}

public class COMPOSITE                              
{ 
	[XmlAttributeAttribute]
    public int CHANNELS;
    
	[XmlAttributeAttribute]
    public int HEIGHT;
    
	[XmlAttributeAttribute]
    public int WIDTH;
}
