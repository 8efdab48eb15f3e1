/*
 * Moves its parent along a queue of grid points added through AddPoint and draws a ribbon mesh
 * behind it. After pause_before_start, Update places the parent on the next point. Once trail_time
 * reaches 1 it explodes the block there, spawns the optional effect and dequeues the point. With
 * the queue empty it fades, then destroys the parent. LateUpdate records timed path sections and
 * rebuilds the mesh from them each frame.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;


public class TronTrail : MonoBehaviour {
	
	[SerializeField]
	float height = 2.0f;
	
	[SerializeField]
	float time = 2.0f;
	
	[SerializeField]
	bool alwaysUp =  false;
	
	[SerializeField]
	float minDistance = 0.1f;
	
	[SerializeField]
	Color startColor = Color.white;
	
	[SerializeField]
	Color endColor = new Color(1.0f,1.0f,1.0f,0.0f);
	
	[SerializeField]
	float trail_speed = 5f;
	
	[SerializeField]
	bool destroy_after_end = true;
	
	[SerializeField]
	float pause_before_destroy = 2.0f;
	
	[SerializeField]
	float pause_before_start = 0.3f;
	
	class TronTrailSection {
		public Vector3 point;
		public Vector3 upDir;
		public float time;
	}
	
	ArrayList sections = new ArrayList();
	
	ArrayList points = new ArrayList();
	
	Level level;
	
	[SerializeField]
	GameObject effect;
	
	float trail_time = 0f;
	BaseObj.POINT current_point;
	BaseObj.POINT next_point;
	
	public void AddPoint(BaseObj.POINT _point) {
		points.Add(_point);
	}
	
	bool fade_started = false;
	
	void Start()
	{
		level = Level.instance;
		if (points.Count > 0) {
			// next_point is taken from the list only here, so points are expected to be added
			// before Start runs.
			current_point.column = BaseObj.CalcColumn(transform.parent.position.x);
			current_point.row = BaseObj.CalcColumn(transform.parent.position.z);
			next_point = (BaseObj.POINT)points[0];
		}
	}
	
	void Update()
	{
		pause_before_start -= Level.game_delta_time;
		// Pinning the countdown at -1 lets LateUpdate, which returns while the value is positive,
		// keep drawing from then on.
		if (pause_before_start <= 0f) pause_before_start = -1f; else return;
				
		if (points.Count < 1) {
			if (destroy_after_end) {
				if (!fade_started) {
					fade_started = true;
					FadeObject fo = (FadeObject)GetComponent(typeof(FadeObject));
					if (fo != null) {
						fo.play_automatically = true;
						fo.Play();
					}
				}
				pause_before_destroy -= Level.game_delta_time;
				if (pause_before_destroy <= 0f) 
					Destroy(transform.parent.gameObject);
			}
			return;
		}
		
		// Each step takes 1 / trail_speed of game time. With trail_speed 5, trail_time reaches 1
		// after 0.2.
		trail_time += Level.game_delta_time * trail_speed;
		Vector3 p = new Vector3(BaseObj.CalcPosX(next_point.column),transform.parent.transform.position.y,BaseObj.CalcPosX(next_point.row));
		
		// The parent jumps straight to the target point without interpolation, but only once at
		// least one section exists.
		if (sections.Count > 0) transform.parent.transform.position = p;
		
		if (trail_time >= 1) {
			level.ExplodeBlock(next_point.column,next_point.row,false);
			
			if (effect != null) 
				Instantiate(effect,transform.parent.transform.position,Quaternion.identity);
			
			current_point = next_point;
			points.Remove(points[0]);
			if (points.Count > 0) {
				next_point = (BaseObj.POINT)points[0];
			}
			trail_time = 0f;
		}
	}

	void LateUpdate()
	{		
		if (pause_before_start > 0f) return;
		
		Vector3 position = transform.position;
		float time = Time.time;
		
		// Sections are kept in creation order, so ones older than time seconds of Time.time are
		// dropped from the front.
		while (sections.Count > 0 && time > ((TronTrailSection)sections[0]).time + this.time)
			sections.Remove(sections[0]);
		
		// A new section is added when the position is farther than minDistance from the oldest
		// kept section, compared as squared lengths.
		if (sections.Count == 0 || (((TronTrailSection)sections[0]).point - position).sqrMagnitude > minDistance * minDistance) {
			TronTrailSection section = new TronTrailSection();
			section.point = position;
			
			// if you're going to look into rotation, look here
			if (alwaysUp) section.upDir = Vector3.up;
			else section.upDir = transform.TransformDirection(Vector3.up);
			
			section.time = time;
			
			sections.Add(section);
		}
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// Because the mesh is cleared before the count check, it stays empty while fewer than two
		// sections exist.
		mesh.Clear();
		
		if (sections.Count < 2)
			return;

		Vector3[] vertices = new Vector3[sections.Count*2];
		Color[] colors = new Color[sections.Count*2];
		Vector2[] uv = new Vector2[sections.Count*2];
		
		TronTrailSection s;
		Matrix4x4 transformMatrix = transform.worldToLocalMatrix;
		for (int i=0;i<sections.Count;i++) {
			s = (TronTrailSection)sections[i];
			
			float time2 = 0;
			// time2 is the section's age as a fraction of time and is forced to 0 for the oldest
			// section. An age of 1 s with time 2 gives 0.5, a color halfway to endColor.
			if (i != 0) time2 = Mathf.Clamp01((Time.time - s.time) / this.time);
			
			Vector3 upDir = s.upDir;
			
			vertices[i*2] = transformMatrix.MultiplyPoint(s.point);
			vertices[i*2 + 1] = transformMatrix.MultiplyPoint(s.point + upDir * height);
			
			uv[i*2] = new Vector2(time2,0);
			uv[i*2+1] = new Vector2(time2,1);
			
			Color color = Color.Lerp(startColor,endColor,time2);
			
			colors[i*2] = color;
			colors[i*2+1] = color;
		}
		
		// Each pair of neighbouring sections forms a quad of two triangles. For example, 3
		// sections give 6 vertices and 12 indices.
		int[] triangles = new int[(sections.Count - 1) * 2 * 3];
		for (int i=0;i<triangles.Length / 6;i++) {
			triangles[i*6] = i*2;
			triangles[i*6+1] = i*2 + 1;
			triangles[i*6+2] = i*2 + 2;

			triangles[i*6+3] = i*2 + 2;
			triangles[i*6+4] = i*2 + 1;
			triangles[i*6+5] = i*2 + 3;			
		}
	
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}
}
