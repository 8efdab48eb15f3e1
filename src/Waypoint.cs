using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс нужен для создания путевых точек, на основе которых формируется вся логика AI
/// </summary>
[System.Serializable]
public class Waypoint
{
	public TypeLink typePoint;
	public Vector3 position;
	public int radius;
	public int id;
	
	public bool free = true;
	public string eventPoint = "empty";
	
	public List<int> linkPoint = new List<int>();
    public List<PropertyEvent> property = new List<PropertyEvent>();

	public Waypoint()
	{}
	
	/// <summary>
	/// The link list and the property list are copied, so editing one list does not change the
	/// other.
	/// </summary>
	public Waypoint(Waypoint arg)
	{
		this.position = arg.position;
		this.radius = arg.radius;
		this.typePoint = arg.typePoint;
		this.id = arg.id;
		this.free = arg.free;
		this.eventPoint = arg.eventPoint;
        this.property = new List<PropertyEvent>(arg.property);
		this.linkPoint.AddRange(arg.linkPoint);
	}
	
	/// <summary>
	/// Adds a link id only if absent, keeping linkPoint free of duplicates.
	/// </summary>
	public void LinkPoint(int  idWeypoint)
	{
		foreach(var memeber in linkPoint)
		{
			if(memeber == idWeypoint)
			{
				return;
			}
		}
		
		linkPoint.Add(idWeypoint);
	}
}
