/// <summary>
/// A playable sound group of the sound table: SoundControl.PlaySound takes a group name and plays
/// one of the Sound elements whose group_name is that name, with the group's settings. An
/// attribute left out keeps its default: full volume, normal pitch, one voice at a time.
/// </summary>
public class GroupItem
{
	public GroupItem(){}

	[System.Xml.Serialization.XmlAttributeAttribute("name")]
	public string name;

	[System.Xml.Serialization.XmlAttributeAttribute("max_volume") ]
	public float volume = 1.0f;

	/// <summary>
	/// Each play adds a random amount within plus or minus this to the volume.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("volume_randomization") ]
	public float volume_randomization;

	[System.Xml.Serialization.XmlAttributeAttribute("pitch") ]
	public float pitch = 1.0f;

	[System.Xml.Serialization.XmlAttributeAttribute("pitch_randomization") ]
	public float pitch_randomization;

	[System.Xml.Serialization.XmlAttributeAttribute("loop") ]
	public bool loop;

	/// <summary>
	/// Picks the group's sounds at random instead of in turn.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("shuffle") ]
	public bool shuffle;

	/// <summary>
	/// With shuffle, lets the same sound come twice in a row.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("repeat_same_for_shuffle") ]
	public bool repeat_same_for_shuffle;

	/// <summary>
	/// Voices of the group that may sound at once.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("max_channels") ]
	public int max_channels = 1;

	/// <summary>
	/// At max_channels the oldest voice is stopped for the new one; otherwise the new one is dropped.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("delete_last_and_start_new") ]
	public bool delete_last_and_start_new;
}
