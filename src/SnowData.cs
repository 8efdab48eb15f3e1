using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Percent of plain blocks that start under snow, per pack and level. Read from the bundled
/// "snow_data" XML: &lt;snow_data&gt; with one &lt;level pack="" level="" percent=""/&gt; per snowy level.
/// </summary>
[XmlRoot("snow_data")]
public class SnowData
{
	[XmlElement("level")]
	public SnowLevel[] levels;

	public static SnowData Deserialize()
	{
		TextAsset asset = (TextAsset)Resources.Load("snow_data");
		XmlSerializer serializer = new XmlSerializer(typeof(SnowData));
		return (SnowData)serializer.Deserialize(new MemoryStream(asset.bytes));
	}

	/// <summary>
	/// A level that is not listed has no snow.
	/// </summary>
	public int GetSnowPercent(int pack, int level)
	{
		if (levels == null)
			return 0;
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i].pack == pack && levels[i].level == level)
				return levels[i].percent;
		}
		return 0;
	}

	public class SnowLevel
	{
		[XmlAttribute("pack")]
		public int pack;

		[XmlAttribute("level")]
		public int level;

		[XmlAttribute("percent")]
		public int percent;
	}
}
