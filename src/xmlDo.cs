/*
 * Saves a SomeInfo as XML to a file path and loads it back from a file or a TextAsset. Loading
 * scans twice to read the first levelsize_x and levelsize_y elements as integers and passes them
 * to SetLevelInfo on the caller's object. It then deserializes a new SomeInfo from the whole
 * document and returns that instead.
 */
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class xmlDo : MonoBehaviour 
{			
	public static void xmlMe(SomeInfo myList, string level_name)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(SomeInfo));
     	// StreamWriter creates the file at level_name, or overwrites it if it exists.
     	TextWriter writer = new StreamWriter(level_name);
     	serializer.Serialize(writer, myList);
     	writer.Close();				
	}
	public static SomeInfo unxmlMe(SomeInfo newList, string level_name)
	{
		XmlTextReader reader = new XmlTextReader(level_name);
		if (reader == null)
		{
			Debug.Log ("уровня с таким именем не существует");
			return null;
		} 
		// A null resolver stops the reader from fetching external entities or DTDs.
		reader.XmlResolver = null;
		reader.ReadToFollowing("levelsize_x");
		string some_string = reader.ReadElementContentAsString();
		// int.Parse throws a FormatException for text that is not an integer.
		int levelsize_x = int.Parse(some_string);
		reader.Close();
		
		reader = new XmlTextReader(level_name);
		reader.XmlResolver = null;
		reader.ReadToFollowing("levelsize_y");
		some_string = reader.ReadElementContentAsString();
		int levelsize_y = int.Parse(some_string);
		reader.Close();
		
		// This is the only call that touches the passed object; the returned value is a separately
		// deserialized instance.
		newList.SetLevelInfo(levelsize_x, levelsize_y);
		XmlSerializer serializer = new XmlSerializer(typeof(SomeInfo));			
     	TextReader writer1 = new StreamReader(level_name);
		XmlTextReader xml_reader = new XmlTextReader(writer1);
		// Keeps significant whitespace and turns on line-end and attribute-value normalization.
		xml_reader.WhitespaceHandling = WhitespaceHandling.Significant;
		xml_reader.Normalization = true;
		xml_reader.XmlResolver = null;
		newList = (SomeInfo)serializer.Deserialize(xml_reader);
     	writer1.Close();
		return newList;
	}
	
	public static SomeInfo unxmlMe(SomeInfo newList, TextAsset some_text)
	{
		// Each pass wraps the bytes in a new MemoryStream because a reader consumes its stream.
		XmlTextReader reader = new XmlTextReader(new MemoryStream(some_text.bytes));
		if (reader == null)
		{
			Debug.Log ("уровня с таким именем не существует");
			return null;
		} 
		reader.XmlResolver = null;
		reader.ReadToFollowing("levelsize_x");
		string some_string = reader.ReadElementContentAsString();
		int levelsize_x = int.Parse(some_string);
		reader.Close();
		
		reader = new XmlTextReader(new MemoryStream(some_text.bytes));
		reader.XmlResolver = null;
		reader.ReadToFollowing("levelsize_y");
		some_string = reader.ReadElementContentAsString();
		int levelsize_y = int.Parse(some_string);
		reader.Close();
		
		newList.SetLevelInfo(levelsize_x, levelsize_y);
		XmlSerializer serializer = new XmlSerializer(typeof(SomeInfo));			
     	TextReader writer1 = new StreamReader(new MemoryStream(some_text.bytes));
		XmlTextReader xml_reader = new XmlTextReader(writer1);
		xml_reader.WhitespaceHandling = WhitespaceHandling.Significant;
		xml_reader.Normalization = true;
		xml_reader.XmlResolver = null;
		newList = (SomeInfo)serializer.Deserialize(xml_reader);
     	writer1.Close();
		return newList;
	}
	
	
}
