/*
 * Maps a sound configuration document for XmlSerializer. The "Sounds" root holds repeated "Group"
 * and "Sound" elements, each read and written through an array property backed by an ArrayList.
 * Getters return a fresh array on every call, and setters replace the stored contents.
 */
using System;
using System.Collections;


[System.Xml.Serialization.XmlRootAttribute ( "Sounds" ) ]
public class SoundData
{
	
	public SoundData()
	{
		list = new ArrayList();
		group_list = new ArrayList();
	}
	
	private ArrayList list;
	
	private ArrayList group_list;

	
	[System.Xml.Serialization.XmlElementAttribute ( "Group" ) ]
	public GroupItem[] Groups
	{
		get
		{
			// Copies into a new array, so changes to the returned array do not alter the stored
			// groups.
			GroupItem[] list_inner = new GroupItem[ group_list.Count ];
			group_list.CopyTo ( list_inner );
			return list_inner;
		}
		set
		{
			// A null value leaves the current groups in place instead of clearing them.
			if ( value == null ) return;
			GroupItem[] list_inner = (GroupItem[]) value;
			group_list.Clear ();
			foreach (GroupItem list_element in list_inner)
				group_list.Add( list_element );
		}
		
	}
	
	[System.Xml.Serialization.XmlElementAttribute ( "Sound" ) ]
	public SoundItem[] Sounds
	{
		get
		{
			SoundItem[] list_inner = new SoundItem[ list.Count ];
			
			list.CopyTo ( list_inner );
			
			return list_inner;
		}
		set
		{
			// Same rule as Groups: null keeps the stored sounds, and any other array replaces them
			// all.
			if ( value == null ) return;
			
			SoundItem[] list_inner = (SoundItem[]) value;
			
			list.Clear ();
			
			foreach (SoundItem list_element in list_inner)
				list.Add ( list_element );
			
		}
	}

}

/// <summary>
/// One "Sound" element. Each field comes from the XML attribute named beside it, so volume is read
/// from "max_volume".
/// </summary>
public class SoundItem
{
	public SoundItem(){}
	
	[System.Xml.Serialization.XmlAttributeAttribute("name")]
	public string name;

	[System.Xml.Serialization.XmlAttributeAttribute("group_name")]
	public string group_name;
	
	[System.Xml.Serialization.XmlAttributeAttribute("max_volume") ]
	public float volume;

	[System.Xml.Serialization.XmlAttributeAttribute("max_channels") ]
	public float max_channels;
	
	[System.Xml.Serialization.XmlAttributeAttribute("delete_last_and_start_new") ]
	public bool delete_last_and_start_new;

	[System.Xml.Serialization.XmlAttributeAttribute("pitch") ]
	public float pitch;

	[System.Xml.Serialization.XmlAttributeAttribute("loop") ]
	public bool loop;

	[System.Xml.Serialization.XmlAttributeAttribute("fade_in") ]
	public float fade_in;

	[System.Xml.Serialization.XmlAttributeAttribute("fade_out") ]
	public float fade_out;

}
