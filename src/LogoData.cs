using System.Xml.Serialization;

/// <summary>
/// Root of screenbranding/logo.xml: a &lt;LogoData&gt; element with the game language and the
/// fade speeds (per second) as attributes and one &lt;Logo&gt; element per publisher logo.
/// </summary>
public class LogoData
{
	private Logo[] logos = new Logo[0];

	[XmlElement("Logo")]
	public Logo[] Logos
	{
		get { return logos; }
		// With no <Logo> elements the serializer sets null, which keeps the empty array.
		set { if (value != null) logos = value; }
	}

	[XmlAttribute("language")]
	public string language = "English";
	[XmlAttribute("logo_speed_appear")]
	public float logo_speed_appear = 1f;
	[XmlAttribute("logo_speed_disappear")]
	public float logo_speed_disappear = 1f;
}
