/*
 * Reads a TextAsset from Resources at the given path and deserializes its bytes as XML into a
 * SoundData, closing the reader before returning.
 */
using System.Xml.Serialization;
using System.IO;

public class XmlSoundLoader
{
	public XmlSoundLoader ()
	{
	}
	public static SoundData LoadSounds (string path)
	{
		SoundData sounds;
		var textAsset = (UnityEngine.TextAsset)UnityEngine.Resources.Load(path);
		XmlSerializer serializer = new XmlSerializer(typeof(SoundData));
		var memream = new MemoryStream(textAsset.bytes);
		TextReader textReader = new StreamReader(memream);
		sounds = (SoundData)serializer.Deserialize(textReader);
		textReader.Close();
		return sounds;
	}
}
