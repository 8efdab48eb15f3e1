/*
 * A record for XmlSerializer that stores each field as an XML attribute of the same name. The
 * parameterless constructor is the one the serializer uses.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Dialogue 
{
	[XmlAttribute("dialogue_number")]
	public int dialogue_number;
	
	[XmlAttribute("dialogue_x")]
	public float dialogue_x;	
	[XmlAttribute("dialogue_y")]
	public float dialogue_y;

	[XmlAttribute("description")]
	public string description;
	
	[XmlAttribute("logic_num")]
	public int logic_num;
	
	public Dialogue()
	{							
	}
	
	/// <summary>
	/// The shorter constructors leave description null and logic_num at 0.
	/// </summary>
	public Dialogue(float some_x, float some_y, int some_num)
	{		
		dialogue_number = some_num;
		
		dialogue_x = some_x;
		dialogue_y = some_y;
	}
	
	public Dialogue(float some_x, float some_y, int some_num, string some_description)
	{
		dialogue_number = some_num;
		
		dialogue_x = some_x;
		dialogue_y = some_y;
		
		description = some_description;
	}
	
	public Dialogue(float some_x, float some_y, int some_num, string some_description, int logic)
	{		
		dialogue_number = some_num;
		
		dialogue_x = some_x;
		dialogue_y = some_y;
		
		description = some_description;
		
		logic_num = logic;
	}
}
