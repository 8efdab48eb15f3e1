/*
 * Drives one level flag on the map. It reads saved progress to decide whether the flag's level is
 * open (ready) and starred (star_struck), then picks normal, hover and pressed textures and button
 * sounds and puts them on this renderer and the H and P children. CheckState is the main entry: it
 * chooses between the side-level progress array and the regular one, sets the two flags, and calls
 * UpdateTexture, which goes through ChState. Flags whose name contains "_s" also show or hide
 * depending on how far the player has got, and may spawn an explode effect. The flag for the last
 * easy level pulses through ScaleDisco, and the "current" overlay fades in or out through two
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapFlagLogic : MonoBehaviour
{
	
	public bool ready = false;
	
	public int pack_id;
	public int level_id;
	
	public int secret_level_id;
	public bool purchasable_level = false;
	
	public Texture2D tx_red;
	public Texture2D tx_green;
	public Texture2D tx_current;
	public Texture2D tx_star;
	
	public Texture2D tx_disabled;
	
	public Texture2D tx_disabled_hover;
	public Texture2D tx_disabled_pressed;
	
	public Texture2D tx_current_hover;
	public Texture2D tx_current_pressed;
	
	public Texture2D tx_red_hover;
	public Texture2D tx_green_hover;
	public Texture2D tx_red_pressed;
	public Texture2D tx_green_pressed;
	
	public Texture2D tx_star_hover;
	public Texture2D tx_star_pressed;
	
	public int wait_pack_to_appear_if_is_side_level = 0;
	public int wait_level_to_appear_if_is_side_level = 0;
	
	public int price = 0;
	private bool purchased = false;
	
	private bool star_struck = false;
	private UIControl3D flag_button_script;
	private GameObject star_fx_tmp;
	private float original_scale = 1;
	private bool flag = true;
	
	private GameObject side_explode_tmp;
	
	public GameObject P;
	public GameObject H;
	
	public GameObject current;
	public Transform current_fx;
	
	Color tmp_flag_color;
	static float flag_current_speed_hide = 0.5f;
	static float flag_current_speed_show = 0.5f;
	
	void Awake(){
		
		// Flags without "_s" in their name count as purchased at once; "_s" flags keep purchased
		// false until something such as Swap sets it.
		if( !name.Contains("_s") ) Purchased = true;
		
		// Only the x scale is saved; ScaleDisco and CheckState later set both x and y from this
		// one value.
		original_scale = transform.localScale.x;
		
		flag_button_script = transform.GetComponentInChildren<UIControl3D>();
	}
	
	/// <summary>
	/// The star effect spawns only when the saved last pack and level match this flag. The saved
	/// pair is then reset to 0 for the current player, so it no longer matches on later calls. The
	/// emitter starts off and StarFxEnable switches it on one second later.
	/// </summary>
	void CheckStarFx(){
		int pack_id_lp = 0;
		int level_id_lp = 0;
		if(InsertHighScore.LoadLastPackAndLevel(out pack_id_lp,out level_id_lp)){
			if(pack_id_lp == pack_id && level_id_lp == level_id){
				
				PlayerPrefs.SetInt("LastPack@"+MegaGUI.current_player,0);
				PlayerPrefs.SetInt("LastLevel@"+MegaGUI.current_player,0);
				
				if(FlagsManagerLogic.star_completed_level_fx_static != null){
					GameObject go_tmp = Instantiate(FlagsManagerLogic.star_completed_level_fx_static,transform.position,Quaternion.identity) as GameObject;
					star_fx_tmp = go_tmp;
					star_fx_tmp.particleEmitter.emit = false;
					Invoke("StarFxEnable",1);
					go_tmp.transform.parent = transform;
				}
			}
		}
	}
	void StarFxEnable(){
		star_fx_tmp.particleEmitter.emit = true;
	}
	
	/// <summary>
	/// After one fixed step, the scale factor ping-pongs between 1 and 1+flag_current_scale_k, with
	/// t advancing by flag_current_speed_scale per second; e.g. with k=0.2 the flag swings between
	/// original_scale and 1.2 times it. The loop runs until StopAllCoroutines ends it.
	/// </summary>
	IEnumerator ScaleDisco(){
		
	    yield return new WaitForFixedUpdate();
		float t = 0;
		while(true){
			float ff = Mathf.PingPong(t,FlagsManagerLogic.flag_current_scale_k);
			
			transform.localScale = new Vector3( original_scale * (1+ff), original_scale * (1+ff), 1);
			
			if(t > 100) t = 100;
			
			yield return 0;
			t+=FlagsManagerLogic.flag_current_speed_scale * Time.deltaTime;
		}
	}
	
	public bool Purchased {
		get {
			return purchased;
		}
		set {
			purchased = value;
		}
	}
	
	void CheckState(){
		// Stopping coroutines first keeps a pulse or fade from an earlier call from running
		// alongside the new state.
		StopAllCoroutines();
		
		int last_level_easy_id = InsertHighScore.GetLastLevelEasy();
		int packnum = InsertHighScore.GetPackNum(last_level_easy_id);
		int levelinpacknum = InsertHighScore.GetLevelInPackNum(last_level_easy_id);
		
		if(packnum == pack_id && levelinpacknum == level_id){
			StartCoroutine("ScaleDisco");
		}
		
		// The blue check is given level_id-1. When it passes, or for the minigame flag (-2,-2),
		// the green and star texture sets are swapped for MegaGUI's minigame textures and the
		// scale is multiplied by the minigame modifier.
		bool flag_blue = MegaGUI.I.CheckIfFlagMustBeBlue(pack_id,level_id-1);
		if( flag_blue || (pack_id==-2 && level_id==-2) ){
			transform.localScale = new Vector3(1,1,1) * original_scale * MegaGUI.I.minigame_flag_scale_modifier;
			tx_green = MegaGUI.I.minigame_flag_texture_n;
			tx_green_hover = MegaGUI.I.minigame_flag_texture_h;
			tx_green_pressed = MegaGUI.I.minigame_flag_texture_p;
			tx_star = MegaGUI.I.minigame_flag_star_texture_n;
			tx_star_hover = MegaGUI.I.minigame_flag_star_texture_h;
			tx_star_pressed = MegaGUI.I.minigame_flag_star_texture_p;
		}
		
		if(pack_id == 7 || pack_id == 8 || name.Contains("_s")){
			int[] side_levels;
			if(InsertHighScore.GetLevelProgressSide(out side_levels)){
				int cp = 0;
				int cl = 0;
				// Side array indices map to pack and level: 0 to 4 are pack 7 levels 1 to 5, and 5
				// onward are pack 8 from level 1; e.g. i=7 gives pack 8 level 3.
				for (int i=0; i < side_levels.Length; i++){
					if(i < 5){
						cp = 7;
						cl = i+1;
						
					}else{
						cp = 8;
						cl = (i-5)+1;
						
					}
					
					if(cp == pack_id && cl == level_id){
						



						// A progress value of 0 leaves the flag locked, any other value opens it,
						// and 2 also marks it starred. star_struck is never set back to false in
						// this method.
						if(side_levels[i] != 0){
							ready = true;
							
							if(side_levels[i] == 2){
								star_struck = true;
							}
						}else{
							ready = false;
						}
						
						UpdateTexture();
					}
				}
			}else{
				Debug.Log("Could not get side level progress");
			}
			
			
		}else{ ///"This is regular level"
			
			int[] levels;
			if(InsertHighScore.GetLevelProgress(out levels)){
				
				int last_level_easy = InsertHighScore.GetLastLevelEasy();
				int l_pack = InsertHighScore.GetPackNum(last_level_easy);
				int l_level = InsertHighScore.GetLevelInPackNum(last_level_easy);
				
		        int l_pack_next = 0;
		        int l_level_next = 0;
		 
		        if (last_level_easy > 0){
		            l_pack_next = InsertHighScore.GetPackNum(last_level_easy - 1);
					l_level_next = InsertHighScore.GetLevelInPackNum(last_level_easy - 1);
		        }
		 
			
				
				// Each regular array index is turned into a pack and level by InsertHighScore, and
				// only the entry matching this flag changes its state.
				for (int i=0; i < levels.Length; i++){

					Purchased = true;

					int cp = InsertHighScore.GetPackNum(i);
					int cl = InsertHighScore.GetLevelInPackNum(i);
					
					if(cp == pack_id && cl == level_id){
						
						

						if(levels[i] != 0){
							ready = true;
							
							if(levels[i] == 2){
								star_struck = true;
							}
						}else{
							ready = false;
						}
						
						UpdateTexture();
					}
				}
			}else {
				Debug.Log("could not get level progress");
			}
			
			
			
			// This reads as (pack 8 and level 10) or pack 7, and either case shows the flag locked
			// whatever the saved progress says.
			if(pack_id ==8 && level_id == 10 || pack_id == 7){
				ready = false;
				UpdateTexture();
			}
			
			
		}
		
		
		// This check comes after both branches, so the minigame flag always ends up ready; its
		// star depends on GetHidden0Result returning 2.
		if(pack_id==-2 && level_id==-2){ // -- "minigame level"
			ready = true;
			if(InsertHighScore.GetHidden0Result() == 2){
				star_struck = true;
			}
			UpdateTexture();
		}
		
	}
	
	
	
	/// <summary>
	/// Unlike ChangeCurrentFlagState, this switches the overlay renderer and particles at once and
	/// snaps alpha straight to 1 or 0.
	/// </summary>
	void ChangeCurrentFlagStateRude(bool value){
		StopAllCoroutines();
		current.renderer.enabled = value;
		current_fx.particleEmitter.emit = value;
		
		float target_a = 0;
		if(value){
			target_a = 1;
		}else{
			target_a = 0;
		}
		Color flag_color = current.renderer.material.GetColor("_Color");
		current.renderer.material.SetColor("_Color",new Color(flag_color.r,flag_color.g,flag_color.b,target_a));
	}
	void ChangeCurrentFlagState(bool make_current){
		
		if(make_current){
			StartCoroutine(ShowFlagAsCurrent());
		}else{
			StartCoroutine(HideFlagAsCurrent());
		}
		

		
		
		
		
		
		// The particles switch at once, while the alpha fade runs over the following frames.
		current_fx.particleEmitter.emit = make_current;
	}
	/// <summary>
	/// Alpha rises from 0 by flag_current_speed_show per second; at 0.5 the fade lasts about two
	/// seconds.
	/// </summary>
	IEnumerator ShowFlagAsCurrent(){
		current.renderer.enabled = true;
		tmp_flag_color = current.renderer.material.GetColor("_Color");
		float t = 0;
		float time = 1;
		while(t<time ){
			
			current.renderer.material.SetColor("_Color",new Color(tmp_flag_color.r,tmp_flag_color.g,tmp_flag_color.b,t));
			
			yield return 0;
			t+=flag_current_speed_show * Time.deltaTime;
		}
	}
	/// <summary>
	/// The renderer is switched off only after the alpha has fallen to about 0, so the overlay
	/// fades out before it disappears.
	/// </summary>
	IEnumerator HideFlagAsCurrent(){
		tmp_flag_color = current.renderer.material.GetColor("_Color");
		float t = 1;
		float time = 0;
		while(t>time ){
			
			current.renderer.material.SetColor("_Color",new Color(tmp_flag_color.r,tmp_flag_color.g,tmp_flag_color.b,t));
			
			yield return 0;
			
			t-=flag_current_speed_hide * Time.deltaTime;
		}
		current.renderer.enabled = false;
	}
	
	
	/// <summary>
	/// ready and Purchased are set to the same value.
	/// </summary>
	void Swap(bool value){//-- active/not active
		ready = value;
		Purchased = ready;
		
		UpdateTexture();
	}
	void UpdateTexture(){//  choose color for flag based on ready and star_struck variables
		
		ChState();
	}
	/// <summary>
	/// "_s" flags use green or star when open and disabled when locked. Regular flags use green or
	/// star when open and red with an error sound when locked.
	/// </summary>
	void ChState(){
		
		if(name.Contains("_s")){
			if(ready){
				if(star_struck){
					tx_current = tx_star;
					tx_current_hover = tx_star_hover;
					tx_current_pressed = tx_star_pressed;
					
					CheckStarFx();
				}else{
					tx_current = tx_green;
					tx_current_hover = tx_green_hover;
					tx_current_pressed = tx_green_pressed;
				}
				flag_button_script.sound_name_to_play = "button_map_active";
			}else{
				tx_current = tx_disabled;
				tx_current_hover = tx_disabled_hover;
				tx_current_pressed = tx_disabled_pressed;
				
				flag_button_script.mute = true;
				flag_button_script.sound_name_to_play = "map_green_press";
				flag_button_script.mute_hover = true;
				flag_button_script.hover_sound_name_to_play = "map_green_hover";
			}
			
			///////	 ПРОВЕРКА НА ВИДИМОСТЬ УРОВНЕЙ С БОКОВИН /////////
			
			int last_level_easy_id = InsertHighScore.GetLastLevelEasy();
			// A side flag becomes visible once the last easy level is at or past (wait_pack,
			// wait_level). For a threshold of 3/4 it shows at pack 3 level 4 or 5 and anywhere in
			// pack 4, but stays hidden at pack 3 level 3. While hidden, the flag has alpha 0 and
			// is moved to the ignore-raycast layer by the broadcast.
			int packnum = InsertHighScore.GetPackNum(last_level_easy_id);
			int levelinpacknum = InsertHighScore.GetLevelInPackNum(last_level_easy_id);
			if( packnum > wait_pack_to_appear_if_is_side_level || (packnum==wait_pack_to_appear_if_is_side_level && levelinpacknum>=wait_level_to_appear_if_is_side_level)){
				Color clr_a = renderer.material.color; clr_a.a = 1; renderer.material.color = clr_a;
				gameObject.BroadcastMessage("SetLayerDefault");
				
				// The explode effect plays only when the progress sits exactly on the threshold
				// and the map was entered from the game, artefacts or rewards.
				if( packnum == wait_pack_to_appear_if_is_side_level && levelinpacknum == wait_level_to_appear_if_is_side_level){
					
					if(MegaGUI.entered_from_game || MegaGUI.entered_from_game_into_artefacts || MegaGUI.entered_from_game_into_rewards){
						SpawnSideLevelExplodeEffect(transform);
					}
				}
			}else{
				Color clr_b = renderer.material.color; clr_b.a = 0; renderer.material.color = clr_b;
				gameObject.BroadcastMessage("SetLayerIgnoreRaycast");
			}
		}
		else{
			
			if(ready){
				if(star_struck){
					tx_current = tx_star;
					tx_current_hover = tx_star_hover;
					tx_current_pressed = tx_star_pressed;
					
					CheckStarFx();
				}else{
					tx_current = tx_green;
					tx_current_hover = tx_green_hover;
					tx_current_pressed = tx_green_pressed;
				}
				flag_button_script.mute = true;
				flag_button_script.sound_name_to_play = "map_green_press";
				flag_button_script.mute_hover = true;
				flag_button_script.hover_sound_name_to_play = "map_green_hover";
			}else{
				tx_current = tx_red;
				tx_current_hover = tx_red_hover;
				tx_current_pressed = tx_red_pressed;
				
				flag_button_script.sound_name_to_play = "map_red_press_error";
				flag_button_script.mute_hover = true;
			}
			
		}
		
		
		// The chosen set goes onto this renderer, and the hover and pressed variants go onto the H
		// and P children.
		renderer.material.mainTexture = tx_current;
		H.renderer.material.mainTexture = tx_current_hover;
		P.renderer.material.mainTexture = tx_current_pressed;
	}
	
	
	
	
	/// <summary>
	/// The flag field allows only one spawn per component. The effect is parented to tr and named
	/// with the current time.
	/// </summary>
	void SpawnSideLevelExplodeEffect(Transform tr){
		if(MegaGUI.side_level_explode_effect != null && flag){
			flag = false;
			side_explode_tmp = Instantiate(MegaGUI.side_level_explode_effect,tr.position,Quaternion.identity) as GameObject;
			side_explode_tmp.transform.parent = tr;
			side_explode_tmp.name = "side_exlp"+Time.time;
		}
	}
}
