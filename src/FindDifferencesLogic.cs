/*
 * Runs a spot-the-difference minigame. Start reads a layer description from an XML resource and
 * builds one textured quad per layer under the left and right photo objects. Update first flies
 * both photos into place along animation curves. After that, it turns mouse releases into raycasts
 * and checks the texture alpha under each hit to reveal or fade a matching pair of layer quads,
 * linked through two hashtables. The found count sets ten marker materials and, at ten, finishes
 * the game, while clicking faster than clicksPerSec blocks clicks for cantClickTime seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
public class FindDifferencesLogic : MonoBehaviour {
	/// <summary>
	/// Seconds of Level.game_delta_time that clicks stay blocked after a too-fast click, counted in
	/// noclickCounter.
	/// </summary>
	public float cantClickTime = 3f;
	/// <summary>
	/// The minimum gap between clicks is 1/clicksPerSec seconds: 1 gives 1 s, 2 gives 0.5 s.
	/// </summary>
	public float clicksPerSec = 1f;
	
	public GameObject overclickEffect;
	public GameObject find_effect;
	public GameObject marker_effect;
	public GameObject hint_effect;

	private float noclickCounter;
	
	
	private bool canClick = true;

	/// <summary>
	/// Updated only by clicks that pass the rate check, so a run of fast clicks is measured against
	/// the last slow one.
	/// </summary>
	public float lastClickTime;

	private PSD psd;
	public Material marker_find;
	public Material marker_dont_find;

	private string num_photo = "1";
	
	private int count_find;
	
	public static SoundControl sound_control;
	private UIControl3D button_exit;
	
	/// <summary>
	/// Holds marker_1 to marker_10 in order, so marker n sits at index n-1.
	/// </summary>
	private List<Transform> markers_list = new List<Transform>();

	/// <summary>
	/// Maps each left-photo difference layer to its right-photo copy, and the next table maps back;
	/// the base layer 0 is in neither.
	/// </summary>
	private Hashtable first_photo_hash = new Hashtable();
	private Hashtable second_photo_hash = new Hashtable();


	public float marker_effect_delay = 1f;
	
	
	/// <summary>
	/// Evaluated at fly_time from 0 to 1: the y_offset curves are added to z, and the x curves
	/// reshape the x interpolation factor.
	/// </summary>
	public AnimationCurve left_y_offset;
	public AnimationCurve left_x;
	public AnimationCurve right_y_offset;
	public AnimationCurve right_x;

	/// <summary>
	/// Stays false until fly_time reaches 1, and until then Update only animates the photos and
	/// ignores input.
	/// </summary>
	private bool prileteli = false;
	private float fly_time = 0f;
	public float fly_speed = 0.5f;
	
	public Vector3 left_finish_pos = new Vector3(-431, 0, -80);
	public Vector3 right_finish_pos = new Vector3(-107, 0, -89);
	
	
	public static int number_photo = 1;
	
	private GameObject left_photo;
	private GameObject right_photo;
	private Vector3 left_start_pos;
	private Vector3 right_start_pos;

	
	
	public Material photo_material;

	private bool finished;
	private HelpButton[] helpButtons;

	public MouseCursor cursor;
	
	/// <summary>
	/// The photos and their start positions, and the markers, must be found before CreateObject,
	/// which parents layers to the photos and calls SetMarkersMaterial.
	/// </summary>
	void Start () {
		num_photo = number_photo.ToString();
		
		left_photo = GameObject.Find("LeftPhoto");
		left_start_pos = left_photo.transform.position;
		right_photo = GameObject.Find("RightPhoto");
		right_start_pos = right_photo.transform.position;
		
		GameObject sound_control_go = GameObject.Find("Music");
		sound_control = (SoundControl)sound_control_go.GetComponent(typeof(SoundControl));

		sound_control_go = GameObject.Find("button_exit");
		button_exit = (UIControl3D)sound_control_go.GetComponentInChildren(typeof(UIControl3D));	
			
			
		GameObject marker = GameObject.Find("marker");
		for(int i = 1; i <=10; ++i)
		{
			Transform marker_current = marker.transform.FindChild("marker_" + i);
			markers_list.Add(marker_current);
		}
		
		psd = new PSD();
		
		TextAsset psd_asset = (TextAsset)Resources.Load("_minigames/FindDifferences/photo_"+num_photo+"/psd");
		System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PSD));
		TextReader reader = new StreamReader(new MemoryStream(psd_asset.bytes));
		psd = (PSD)serializer.Deserialize(reader);
		reader.Close();
		CreateObject();
		lastClickTime = Time.time;
		// Cached for FinishGame and SkipGame to shut down.
		helpButtons = GameObject.FindSceneObjectsOfType(typeof(HelpButton)) as HelpButton[];
	}
	
	// Update is called once per frame
	void Update () {
		
		Level.game_delta_time = Time.smoothDeltaTime;
		
		if(!prileteli)
		{
			// With fly_speed 0.5 the flight takes about 2 seconds, and the value is clamped at 1
			// so the final pose is exact.
			fly_time += Level.game_delta_time * fly_speed;
			if(fly_time > 1f)
			{
				fly_time = 1f;
				prileteli = true;
			}
			
			Vector3 current = Vector3.Lerp(left_start_pos, left_finish_pos, fly_time);
			current.z += left_y_offset.Evaluate(fly_time);
			// Replaces the straight-line x with a lerp whose factor comes from the curve, so x can
			// ease differently from the other axes.
			current.x = Mathf.Lerp(left_start_pos.x, left_finish_pos.x, left_x.Evaluate(fly_time));
			
			left_photo.transform.position = current;
			
			Vector3 current1 = Vector3.Lerp(right_start_pos, right_finish_pos, fly_time);
			current1.z += right_y_offset.Evaluate(fly_time);
			current1.x = Mathf.Lerp(right_start_pos.x, right_finish_pos.x, right_x.Evaluate(fly_time));
			
			right_photo.transform.position = current1;
			
		}else if (!Game.paused)
		{
			if(!canClick)
			{
				noclickCounter += Level.game_delta_time;
				// Once the counter passes cantClickTime, clicks are allowed again, the forbid
				// cursor is cleared and the counter restarts from 0.
				if(noclickCounter > cantClickTime)
				{
					canClick = true;
					cursor.ChangeToForbidCursor(false);
					noclickCounter = 0;
				}
			}
			
			if (button_exit.ButtonDown())
			{
				// Schedules SkipGame and skips click handling for this frame.
				Invoke("SkipGame", 0.5f);
				return;
			}
			
			
			
			if (Input.GetMouseButtonUp(0)) {
				
				// Releases in the bottom 110 screen pixels are ignored entirely, including the
				// rate check.
				if (Input.mousePosition.y < 110)
				{
					return;
				}
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits;
				Vector2 c;
				
				hits = Physics.RaycastAll(ray, 10000f);
				if(canClick)
				{
					
					for (int i = 0; i < hits.Length; ++i) {
						
						
						// Hitting the menu collider or an object without a renderer aborts the
						// whole click, so no miss feedback or rate check happens.
						if (hits[i].transform.name =="menu_window_collider" || !hits[i].transform.renderer) {
							return;
						}
						
						Texture2D mat = hits[i].transform.renderer.material.mainTexture as Texture2D;
						
						
						
						// Converts the hit UV to pixels: UV (0.5, 0.25) on a 256x128 texture reads
						// pixel (128, 32).
						c = new Vector2(hits[i].textureCoord.x*mat.width, hits[i].textureCoord.y*mat.height);
						
						Color a = mat.GetPixel((int)c.x,(int)c.y);
						
						// An alpha above 0.2 counts as a difference. A transparent hit instead
						// spawns miss feedback and tries the next hit, once per such hit.
						if (a.a > 0.2)
						{
							// An enabled renderer marks a left-photo layer, which fades out and
							// has its right copy destroyed. A hidden right copy is instead shown
							// and faded in from alpha 0, and both colliders of the pair are
							// removed.
							if(hits[i].transform.gameObject.renderer.enabled)
							{
								FadeController fade = (FadeController)hits[i].transform.gameObject.AddComponent("FadeController");
								fade.play_automatically = false;
								fade.start_alpha = 1f;
								fade.speed_disappear = 2f;
								fade.destroy_object_after_fade = true;
								fade.Hide();
								
								GameObject.Destroy ((GameObject)first_photo_hash[hits[i].transform.gameObject]);
								GameObject.Destroy (hits[i].collider);
								
								
								
							}else
							{
								hits[i].transform.gameObject.renderer.enabled = true;								
								
								FadeController fade = (FadeController)hits[i].transform.gameObject.AddComponent("FadeController");
								fade.start_alpha = 0f;
								fade.speed_disappear = 2f;
								
								GameObject.Destroy (((GameObject)second_photo_hash[hits[i].transform.gameObject]).collider);
								GameObject.Destroy (hits[i].collider);
								
							}
							// Markers update after marker_effect_delay. Returning here skips the
							// rate check, so a found difference never starts the cooldown.
							count_find++;
							Invoke("SetMarkersMaterial", marker_effect_delay);
							// Destroy is deferred to the end of the frame, so the collider's
							// bounds can still be read here.
							Instantiate(find_effect, hits[i].collider.bounds.center, Quaternion.identity);
							sound_control.PlaySound("mg_find_found_diff", hits[i].collider.bounds.center, null);
							return;
						}
						
						Instantiate(overclickEffect, Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward*5f, Quaternion.identity);
						sound_control.PlaySound("mg_find_miss", Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward*5f, null);
					}
				}else
				{
					Instantiate(overclickEffect, Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward*5f, Quaternion.identity);
					sound_control.PlaySound("mg_find_miss", Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward*5f, null);
				}
				// With clicksPerSec 1 and a last click at 10.0, a click at 10.4 gives 0.4 < 1 and
				// blocks clicking.
				if(Time.time - lastClickTime < 1f/clicksPerSec)
				{
					print("Too many clicks"+ Time.time + "-" + lastClickTime);
					cursor.ChangeToForbidCursor (true);
					canClick = false;
					
				}else
				{
					
					lastClickTime = Time.time;
				}
				
				
			}
		}
	}
	
	/// <summary>
	/// Layer 0 is the base image and uses a runtime copy of its texture, while layers whose name
	/// contains "Bright" get no object.
	/// </summary>
	void CreateObject()
	{
		string current_photo_path = "_minigames/FindDifferences/photo_" + num_photo + "/" + psd.LAYER[0].PNG.NAME + "_32b";
		
		Texture2D current_photo_texture = Resources.Load(current_photo_path, typeof(Texture2D)) as Texture2D;
		
		Texture2D other_texture = Instantiate(current_photo_texture) as Texture2D;
		
		for(int i = 0; i < psd.LAYER.Count; ++i)
		{
			if(psd.LAYER[i].NAME.Contains("Bright"))
			{
				
				continue;
			}
				
			GameObject tmp = new GameObject(psd.LAYER[i].NAME);
			Mesh mesh = new Mesh();
			
			int[] indeces = new int[6];
			Vector3[] vertices = new Vector3[4];
			Vector2[] uv = new Vector2[vertices.Length];
			
			// Two triangles, 2-3-0 and 3-1-0, cover the four corners.
			indeces[0] = 2;
			indeces[1] = 3;
			indeces[2] = 0;
			indeces[3] = 3;
			indeces[4] = 1;
			indeces[5] = 0;
			
			
			// Corners use pixel units, and ROWS minus TOP/BOTTOM flips the top-down rows to an
			// upward y. Depth is -i-2, so layer 0 sits at z = -2 and layer 3 at z = -5.
			vertices[0] = new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].BOTTOM, -i-2);
			vertices[1] = new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].BOTTOM, -i-2);
			vertices[2] = new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].TOP, -i-2);
			vertices[3] = new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].TOP, -i-2);
	
			
			uv[0] = new Vector2(0, 0);
			uv[1] = new Vector2(1, 0);
			uv[2] = new Vector2(0, 1);
			uv[3] = new Vector2(1, 1);
			
			mesh.name = psd.LAYER[i].NAME + "_mesh";
			mesh.vertices = vertices;
			mesh.triangles = indeces;
			mesh.uv = uv;
			mesh.RecalculateNormals();
			tmp.AddComponent<MeshFilter>().mesh = mesh;
			tmp.AddComponent<MeshRenderer>();
			tmp.renderer.material = photo_material;
			
			Texture2D texture;
			
			if(i != 0)
			{
				string path_photo = "_minigames/FindDifferences/photo_"+num_photo+"/" + psd.LAYER[i].NAME + "_32b";
				texture = Resources.Load(path_photo, typeof(Texture2D)) as Texture2D;
			}else
			{
				texture = other_texture;
			}
			
			tmp.renderer.material.mainTexture = texture;
			
			
			// Only difference layers get colliders, so the base image cannot be clicked.
			if(i> 0)
			{
				tmp.AddComponent(typeof(MeshCollider));
			}

			
			// The copy is made after the collider is added, so the right-photo copy has its own
			// collider.
			GameObject tmp2 = (GameObject)Instantiate(tmp);
			
			tmp2.transform.parent = right_photo.transform;
			tmp2.transform.localEulerAngles = Vector3.zero;
			tmp2.transform.localPosition = Vector3.zero;
			
			if(i>0){
				
				// Right copies of difference layers start hidden and at alpha 0 until found, and
				// the pair is registered in both tables.
				tmp2.renderer.enabled = false;//sets photo2 objects invisible;
				
				Color new_color = tmp2.renderer.material.color;
				new_color.a = 0f;
				tmp2.renderer.material.color = new_color;
				first_photo_hash.Add(tmp, tmp2);
				second_photo_hash.Add(tmp2, tmp);
			}
			
			tmp.transform.parent = left_photo.transform;
			
			tmp.transform.localEulerAngles = Vector3.zero;
			tmp.transform.localPosition = Vector3.zero;
			
		}
		
		
		
		
		
		count_find = 0;
		SetMarkersMaterial();
	}
	
	/// <summary>
	/// Markers 1 to count_find get marker_find, and the effect spawns only when the material name
	/// does not already contain marker_find's name. The remaining markers get marker_dont_find.
	/// </summary>
	void SetMarkersMaterial()
	{
		for(int i = 1; i <= 10; ++i)
		{
			if(i <= count_find)
			{
				if(!markers_list[i-1].renderer.material.name.Contains(marker_find.name))
				{
					Instantiate(marker_effect, markers_list[i-1].position,Quaternion.identity);
					markers_list[i-1].renderer.material = marker_find;
				}
			}else
			{
				markers_list[i-1].renderer.material = marker_dont_find;
			}
		}
		if(count_find == 10)
		{
			// Several delayed calls can see ten finds, which FinishGame's finished flag handles.
			Invoke("FinishGame", 2f);
			
		}
	}
	
	
	void Hint()
	{
		List<Vector3> positions = new List<Vector3>();
		List<Vector3> positions2 = new List<Vector3>();
		
		foreach(GameObject obj in first_photo_hash.Keys)
		{
			// Skips layers already found, whose object or collider has been destroyed, so hints
			// point only at remaining differences.
			if(obj != null && obj.collider != null)
			{
				positions.Add(obj.collider.bounds.center);
				positions2.Add(((first_photo_hash[obj] as GameObject).transform.collider.bounds.center));
			}
		}
		
		if(positions.Count == 0)
		{
			return;
		}
		
		// The integer Random.Range excludes its upper bound, so the index is always valid.
		int index = UnityEngine.Random.Range(0, positions.Count);
		Instantiate(hint_effect, positions[index], Quaternion.identity);
		Instantiate(hint_effect, positions2[index], Quaternion.identity);
		
	}

	void FinishGame()
	{
		// Guards against running twice.
		if(finished)
			return;
		finished = true;
		for(int i = 0; i< helpButtons.Length; ++i)
		{
			helpButtons[i].ShutDown();
		}
		PuzzlePicture.singleton.ShowMap();
		UIControl3D[] controls = GameObject.FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
		for(int i = 0; i< controls.Length; ++i)
		{
			controls[i].SetEnabled(false);
		}
	}
	
	void SkipGame()
	{
		// Skipping only shuts down the help buttons, with no map or control changes.
		for(int i = 0; i< helpButtons.Length; ++i)
		{
			helpButtons[i].ShutDown();
		}
	}
}
