/*
 * Returns the event name paired with the first waypoint state set to true, matching the two lists
 * by index, or "empty" if none is set.
 */
using UnityEngine;
using System.Collections.Generic;



[System.Serializable]
public class EventPoint : MonoBehaviour {

	public List<string> eventPoint = new List<string>();
	public List<bool> stateWayPoint = new List<bool>();
	public List<PropertyEvent> property = new List<PropertyEvent>();

	public string GetEvent(){
		int len = stateWayPoint.Count;
		for(int i=0; i<len; i++){
			if(stateWayPoint[i]) return eventPoint[i];
		}

		return "empty";
	}
}
