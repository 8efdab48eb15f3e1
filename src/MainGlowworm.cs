/*
 * Runs a glowworm-catching minigame around a refillable magic meter. Start saves the camera and
 * calls Init(1), which activates the first configured level, resets the counters, collects
 * glowworms already in the scene and starts MagicFilling, which refills magic while the mouse is
 * up. Each frame in the play state, Playing drives the cursor, trail and particles from mouse
 * input around posMouse, which FixedUpdate raycasts, and runs the camera shake. Glowworm scripts
 * report through UpScore, GetTypeGlow, SetMagic, SmallShake and the sound setters; when the score
 * reaches maxScore the state becomes victory and Victory shows the map once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization ;
using System.Xml.XPath;
using System;

[System.Serializable]
public class LevelGlowGame
{
	public AISystem level;
	public float timeFullFilling;
	public float countMagic;
	public int maxLenghtCircle;
	public int totalCountBlue;
	public int totalCountGreen;
	public int totalCountYellow;
	public int totalCountRed;
}
public class MainGlowworm : MonoBehaviour {
 
	/// <summary>
	/// Levels are picked by 1-based number in Init; an entry with a null level is skipped.
	/// </summary>
	public List<LevelGlowGame> levels = new List<LevelGlowGame>();

	private List<GlowwormAI> glow = new List<GlowwormAI>();
	public GText gtext_score;
	public GameObject clickEffect;
	public MagicLine magicLine;
	public GameObject magic_cut_effect;
	public GameObject magic_full_effect;
	public GameObject magic_line_root;
	public GameObject combo;
	
	private Camera cam;
	private Transform transf;
	private Vector3 posMouse;
	
	private SoundControl sounds;
	private StateGame stateGame;

	// Sounds
	public string clickMagicSound = "click_magic_sound";
	public string fullMagicSound = "full_magic_sound";
	public string badCircleSound = "bad_circle_sound";
	public string coolCircleSound = "cool_circle_sound";
	public string oneGlowwormSound = "one_glowworm_sound";
	public string matchGlowwormSound = "match_glowworm_sound";
	
	// Glow Info
	private LevelGlowGame mLevel;
	private IdCursor cursor;
	private int scoreGlow;
	private int maxScore;
	private int blueCaught;
	private int greenCaught;
	private int redCaught;
	private int yellowCaught;
	/// <summary>
	/// Magic cost per unit of drawn length, 100 / maxLenghtCircle; see SetMagic.
	/// </summary>
	private float priceUnitLenght;
	private float timeFilling;

	private TrailRenderer trail;
	
	public float earthquake_move_strength_low = 10.0f;
	public float earthquake_move_strength_high = 10.0f;
	public float earthquake_ortho_strength_low = 10.0f;
	public float earthquake_ortho_strength_high = 10.0f;
	public float earthquake_time = 5.0f;
	public float shake_effect_time = 5.0f;

	private bool earthquake = false;
	private Vector3 save_camera_pos;
	private float save_camera_ortho_size;
	private float curr_earthquake_time = 0.0f;
	/// <summary>
	/// Shake multiplier chosen by SmallShake, from 0.2 to 1.0.
	/// </summary>
	private float earthquake_strength = 0.0f;

	public static int minigameNumber = 1;

	#region GText
	private void Write3Dtext ()
	{
		gtext_score.RewriteText (scoreGlow + "/" + maxScore);
	}
	#endregion
	
	void Start ()
	{
		sounds = FindObjectOfType(typeof(SoundControl)) as SoundControl;
		stateGame = StateGame.load;
		
		cam = Camera.mainCamera;
		transf = cam.transform;
		
		trail = clickEffect.gameObject.GetComponent<TrailRenderer>();
		
		// Rest pose that Earthquake shakes around and restores when the shake ends.
		save_camera_pos = cam.transform.position;
		save_camera_ortho_size = cam.orthographicSize;
		
		Init(1);
	}

	private void Init (int level)
	{
		for(int i=0; i<levels.Count; i++){
			if(levels[i].level != null){
				// Any level still active and running is stopped and hidden, so only the chosen one
				// stays on.
				if(levels[i].level.gameObject.active && levels[i].level.IsActive){levels[i].level.Stop(); levels[i].level.gameObject.active = false;}
				if(level-1 == i){levels[i].level.gameObject.active = true; levels[i].level.Init(); mLevel = levels[i];}
			}
		}
				
		if(mLevel.level != null){
			// E.g. maxLenghtCircle 50 gives 2, so a 30-unit stroke costs 30 * 0.1 * 2 = 6 magic in
			// SetMagic.
			priceUnitLenght = 100.0f / mLevel.maxLenghtCircle;
	
			magicLine.AddMagic(mLevel.countMagic);
			timeFilling = mLevel.timeFullFilling;
			
			scoreGlow = 0;
			 
			blueCaught = mLevel.totalCountBlue;
			greenCaught = mLevel.totalCountGreen;			
			redCaught = mLevel.totalCountRed;			
			yellowCaught = mLevel.totalCountYellow;
			// Victory needs exactly this many UpScore calls, e.g. totals 3, 2, 4 and 1 give 10.
			maxScore = blueCaught + greenCaught + redCaught + yellowCaught;	

			//если сглоу находятся на сцене, вычетаем их из кол-ва того, что за ними нужно будет следить
			List<GameObject> glows = new List<GameObject>();
			GameObject[] glow_arr = GameObject.FindGameObjectsWithTag("red_glow"); blueCaught -= glow_arr.Length; glows.AddRange(glow_arr);
			glow_arr = GameObject.FindGameObjectsWithTag("green_glow"); greenCaught -= glow_arr.Length; glows.AddRange(glow_arr);
			glow_arr = GameObject.FindGameObjectsWithTag("blue_glow"); redCaught -= glow_arr.Length; glows.AddRange(glow_arr);
			glow_arr = GameObject.FindGameObjectsWithTag("yellow_glow"); yellowCaught -= glow_arr.Length; glows.AddRange(glow_arr);

			// glow is rebuilt from the tagged objects on each Init; SetGlow can append more later.
			glow.Clear();
			foreach(GameObject i in glows) glow.Add (i.GetComponent<GlowwormAI>());


			
			stateGame = StateGame.play;
			StartCoroutine("MagicFilling", 0.02f);
		} else Debug.LogError("Level not found!");
		
		Write3Dtext ();
		
	}
	
	void Update ()
	{
		if(stateGame == StateGame.play) Playing ();
		if(stateGame == StateGame.victory) Victory ();
	}
	
	void FixedUpdate ()
	{
		// posMouse is refreshed only in the play state; Vector3.zero means the ray hit nothing
		// usable.
		if(stateGame == StateGame.play) posMouse = ToRay (transf.position);	
	}
	
	private void Playing ()
	{
		if(magicLine.CountMagic > 0) cursor = IdCursor.magicOn;
		else {
		 	cursor = IdCursor.magicOff;
			// With no magic left, a trail that isn't cleared gets a 5 s lifetime so it fades out.
			if(trail.time != 0) trail.time = 5.0f;
		}
		
		//magic line falling
		if(Input.GetMouseButtonUp(0))
		{			
			if(cursor == IdCursor.magicOn && posMouse != Vector3.zero)
			{
				if(magic_line_root && magic_line_root.animation)
				{
					magic_line_root.animation["rotBottle"].wrapMode = WrapMode.Once;
					magic_line_root.animation.Play("rotBottle");
				}
				// Trail time 100 marks an active drag; release shortens it to 5 so the stroke
				// fades, while a press sets 0 to wipe the old trail.
				if(trail.time == 100.0f) trail.time = 5.0f;
				cursor = IdCursor.click;
			}
			
			if(clickEffect && clickEffect.particleEmitter) clickEffect.particleEmitter.emit = false;				
		}
		
		if(Input.GetMouseButton(0) && clickEffect)
		{
			if(cursor == IdCursor.magicOn) 
			{
				trail.time = 100.0f;
				clickEffect.transform.position = posMouse;							
			}
			else if(clickEffect.particleEmitter)clickEffect.particleEmitter.emit = false;
		}
		
		if(Input.GetMouseButtonDown(0) && clickEffect && cursor == IdCursor.magicOn) 
		{
			clickEffect.transform.position = posMouse;
			trail.time = 0f;
			if(clickEffect.particleEmitter)	clickEffect.particleEmitter.emit = true;
		}
		
		Earthquake();
	}
	
	private void Earthquake()
	{
		if(earthquake)
		{
			curr_earthquake_time -= Time.deltaTime;
			
			if(curr_earthquake_time <= 0.0f){earthquake = false; Camera.mainCamera.transform.position = save_camera_pos; Camera.mainCamera.orthographicSize = save_camera_ortho_size;}
						
			if(Time.deltaTime != 0 && earthquake) 
			{
				// k follows a sine over the remaining time; with earthquake_time 5, 2.5 s left
				// gives k = 1, while the start and end are clamped up to 0.05.
				float k = Mathf.Sin(Mathf.PI * curr_earthquake_time / earthquake_time);
				
				if(k <= 0.05f) k = 0.05f;
								
				float x_low = earthquake_move_strength_low * k * earthquake_strength;
				float x_high = earthquake_move_strength_high * k * earthquake_strength;
				
				float ortho = UnityEngine.Random.Range(earthquake_ortho_strength_low * k * earthquake_strength, earthquake_ortho_strength_high * k * earthquake_strength);
				
				// The size change is clamped to between -8 and -2, so the camera always zooms in
				// by 2 to 8 units while shaking.
				if(ortho > -2.0f) ortho = -2.0f;
				if(ortho < -8.0f) ortho = -8.0f;
				
				// Orders the two strengths before they bound the random offset.
				if(x_low > x_high){float tmp = x_high; x_high = x_low; x_low = tmp;}
				
				// Only x and z are jittered; y keeps the saved height.
				Camera.mainCamera.transform.position = save_camera_pos + new Vector3(UnityEngine.Random.Range(-x_low, x_high), 0.0f, UnityEngine.Random.Range(-x_low, x_high));
				Camera.mainCamera.orthographicSize = save_camera_ortho_size + ortho;
			}	
		}
	}
	
	private void Victory ()
	{
		// win makes ShowMap run only once, though Update keeps calling Victory.
		if(win) return;
		
			
		PuzzlePicture.singleton.ShowMap ();
		
		win = true;
		Debug.Log("Victory");
	}
	
	private void Reload ()
	{
		Init(1);
	}
	
	private IEnumerator MagicFilling (float time)
	{
		while(true)
		{	
			if(magic_cut_effect)
			{
				// The cut effect shows only for magic strictly between 20 and 90; the full effect
				// emits only at exactly 100.
				if(magicLine.CountMagic > 20 && magicLine.CountMagic < 90) magic_cut_effect.active = true;
				else magic_cut_effect.active = false;
			}
			
			if(magic_full_effect && magic_full_effect.particleEmitter)
			{
				if(magicLine.CountMagic == 100) magic_full_effect.particleEmitter.emit = true;
				else magic_full_effect.particleEmitter.emit = false;
			}
			
			// Refills timeFilling * 10 per second while the button is up, e.g. timeFilling 2 adds
			// 20 per second.
			if(!Input.GetMouseButton(0)) {magicLine.AddMagic((timeFilling / 0.1f) * Time.deltaTime);}
			
			yield return null;
		}
	}
	
	private Vector3 ToRay(Vector3 fromPos)
	{
		RaycastHit hit;
        hit = new RaycastHit();
		
        // Casts through the camera on this GameObject, not through cam.
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit))
        {
			// Hits on menu_window_collider count as no hit and fall through to Vector3.zero.
			if(hit.transform.name != "menu_window_collider") return hit.point;
        }
		
		return Vector3.zero;
	}
	
	public void UpScore(string typeGlow)
	{	
		scoreGlow++; 
		
		Write3Dtext ();
		// Each catch also refills magic by 100 and clears the trail.
		magicLine.AddMagic (100);
		trail.time = 0;
		
		ChangeScore();
		IsVictory ();
	}
	
	/// <summary>
	/// Decrements the remaining counter for a known tag and returns that tag; any other string
	/// changes nothing and returns empty.
	/// </summary>
	public string GetTypeGlow(string typeGlow)
	{	
		switch(typeGlow)
		{
		case "blue_glow": blueCaught--; return "blue_glow";
		case "red_glow": redCaught--; return "red_glow";
		case "green_glow": greenCaught--; return "green_glow";
		case "yellow_glow": yellowCaught--; return "yellow_glow";
		}
		
		return string.Empty;
	}
	
	private bool IsGameOver ()
	{
		return false;
	}
	bool win = false;
	private bool IsVictory ()
	{
		if(scoreGlow == maxScore)
		{
			stateGame = StateGame.victory;
			if(clickEffect && clickEffect.particleEmitter){ clickEffect.particleEmitter.emit = false; trail.time = 0f;}
			if(clickMagicSound != null) sounds.PlaySound(clickMagicSound, Input.mousePosition, null);
			return true;
		}
		
		return false;
	}
	
	public int Score { get { return scoreGlow; } }
	public int MaxScore { get { return maxScore; } }
	public IdCursor Cursor { get { return cursor; } }
	public void ChangeScore(){}
	public Vector3 GetPosMouse { get { return posMouse; } }
	public List<GlowwormAI> GetGlow { get { return glow; } }
	public GlowwormAI SetGlow { set { glow.Add(value); } }
	public void SetMagic(float lenght) { magicLine.MinusMagic(lenght * 0.1f * priceUnitLenght); }
	public StateGame GetState { get { return stateGame; } }
	
	public void SmallShake(int _strenght)
	{
		earthquake = true;
		curr_earthquake_time = shake_effect_time;
		
		// Maps -1 to 0.2, 2 to 0.8, 3 to 1.0 and every other value to 0.5; each call restarts the
		// shake timer at shake_effect_time.
		float strenght = 0.5f;
		
		if(_strenght == -1) strenght = 0.2f;
		if(_strenght == 2) strenght = 0.8f;
		if(_strenght == 3) strenght = 1.0f;

		
		earthquake_strength	= strenght;
	}
	
	public void SetCombo (Vector3 pos)
	{
		GameObject i = Instantiate(combo) as GameObject;
		i.transform.position = pos;
	}
	
	public void SetTrailColor (Color color)	{	trail.material.color = color;	}
	
	public void SetOneGlow ()
	{
		if(oneGlowwormSound != null) sounds.PlaySound(oneGlowwormSound, Input.mousePosition, null);
	}
	
	public void SetMatchGlow ()
	{
		if(matchGlowwormSound != null) 
		{
			// Plays the single-glowworm sound together with the match sound.
			sounds.PlaySound(oneGlowwormSound, Input.mousePosition, null);
			sounds.PlaySound(matchGlowwormSound, Input.mousePosition, null);
		}
	}
	
	public void SetCoolCircle ()
	{
		if(coolCircleSound != null) sounds.PlaySound(coolCircleSound, Input.mousePosition, null);
	}

	public void SetBadCircle ()
	{
		if(badCircleSound != null) sounds.PlaySound(badCircleSound, Input.mousePosition, null);
	}
	
}
