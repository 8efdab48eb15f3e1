/*
 * Controls a set of AISystem paths and keeps a stored position used as the start for recomputed
 * waypoints. Take halts a path's spheres and stores that path's parent position; Throw rebuilds
 * waypoints from the stored position and restarts LogicAI.
 */
using UnityEngine;

public class StartSimulation : MonoBehaviour {
	public AISystem[] path;
	private Vector3 lastPos;
	public void Init () {
		foreach (AISystem waypoints in path) {
			waypoints.gameObject.active = true;
			waypoints.Init ();
		}
		lastPos = path[0].transform.parent.transform.position;
	}
	
	public void SetLastPos(Vector3 _pos) {
		lastPos = _pos;
	}
	
	public Vector3 GetLastPos() {
		return lastPos;	
	}
	
	public void Take (int _index) {
		foreach (GameObject sphere in path[_index].GetListObjects) {
			sphere.GetComponent<FrogMiniGameAI>().StopCoroutine ("LogicAI");
		}
		lastPos = path[_index].transform.parent.transform.position;
	}
	
	public void Throw (int _index) {
		path[_index].RecalculateWaypoints (lastPos, path[_index].transform.parent.transform.position);
		foreach (GameObject sphere in path[_index].GetListObjects) {
			sphere.GetComponent<FrogMiniGameAI>().StartCoroutine ("LogicAI");
		}
	}
	
	public Vector3 RecalculateWaypoints (int _index) {
		path[_index].RecalculateWaypoints (lastPos, path[_index].transform.parent.transform.position);
		// Unlike Throw, this also moves the stored position to this path's parent, so consecutive
		// calls chain one path to the next.
		lastPos = path[_index].transform.parent.transform.position;
		return lastPos;
	}
}
