using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class GameTextUtility
{
	/// <summary>
	/// Reads a game text XML. No resolver is set, so external entities and DTDs are not fetched.
	/// </summary>
	public static GameText DeserializeGameText(GameText game_text, byte[] bytes)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(GameText));
		TextReader text_reader = new StreamReader(new MemoryStream(bytes));
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.XmlResolver = null;
		XmlReader xml_reader = XmlReader.Create(text_reader, settings);
		game_text = (GameText)serializer.Deserialize(xml_reader);
		xml_reader.Close();
		text_reader.Close();
		return game_text;
	}
}
