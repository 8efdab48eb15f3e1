/*
 * Keeps the hero's animation and material in step with Level.hero_script.move_direction. Update
 * maps each direction 1–8 to an AnimationControl animation and, for 5–8, uses last_dir to choose
 * whether the AnimatedTexture plays reversed. The Direction setter then puts mat_rotate on for 5–8
 * when it is assigned, or the starting material otherwise, and restarts the texture animation.
 * Setting automatic_change to false stops Update from driving any of this.
 */
using UnityEngine;

public class MoveHero : MonoBehaviour {
	
	public Material mat_rotate;
	
	Material standart_mat;
	Material curr_mat;
	
	AnimationControl anim_control;
	AnimatedTexture anim_tex;
	
	int direction = 1;
	public bool automatic_change = true;
	
	int last_dir = 1;
	
	
	public int Direction {
		
		get { return (direction); }
		set { 
			
			if(direction == value) {
				return;
			}
			
			direction = value;
			
			// Going from 1 into 5 or 8 records last_dir as 2 or 4; other moves into 5–8 keep
			// last_dir, and Update reads it to pick the turn's play direction.
			if(direction >= 5 && direction <= 8 && mat_rotate != null) {
				curr_mat = mat_rotate;
			
				if(last_dir == 1 && direction == 5) {
					last_dir = 2;
				}
				
				if(last_dir == 1 && direction == 8) {
					last_dir = 4;
				}
				
			}else{
				curr_mat = standart_mat;
				last_dir = direction;	
			}
			
			renderer.material = curr_mat;
			
			
			if(anim_tex != null) {
				// Update sets anim_tex.reverse before assigning Direction, so Play uses that flag;
				// only directions 1–4 reset it to forward.
				if(direction >= 1 && direction <= 4) {
					anim_tex.reverse = false;
					last_dir = direction;
				}
				
			
				anim_tex.Play();
			}
			
			
		}
		
	}
	
	
	
	void Start () {
	
		anim_control = (AnimationControl)(GetComponent(typeof(AnimationControl)));
		anim_tex = (AnimatedTexture)(GetComponent(typeof(AnimatedTexture)));
		standart_mat = renderer.material;
		curr_mat = standart_mat;
		
		// With automatic_change true this reads Level.hero_script at once, so that reference must
		// already be set.
		Update();
		
	}
	
	void Update () {
		
		if(automatic_change == false) {
			return;
		}
		
		switch(Level.hero_script.move_direction) {
			
		case 1:
			// Acting only when the animation differs keeps the setter and Play from running on
			// every frame.
			if(anim_control.GetAnimationNum() != 1) {
				anim_control.SetAnimation(1);
				Direction = 1;
			}
			break;
		case 2:
			if(anim_control.GetAnimationNum() != 2) {
				anim_control.SetAnimation(2);
				Direction = 2;
			}
			break;
		case 3:
			if(anim_control.GetAnimationNum() != 3) {
				anim_control.SetAnimation(3);
				Direction = 3;
			}
			break;
		case 4:
			if(anim_control.GetAnimationNum() != 4) {
				anim_control.SetAnimation(4);
				Direction = 4;
			}
			break;
		case 5:
			if(anim_control.GetAnimationNum() != 5) {
				if(last_dir == 1) {
					anim_tex.reverse = false;
					anim_control.SetAnimation(5);
					Direction = 5;
				}else{
					anim_tex.reverse = true;
					anim_control.SetAnimation(5);
					Direction = 5;
				}
			}
			break;
		case 6:
			if(anim_control.GetAnimationNum() != 6) {
				if(last_dir == 3) {
					anim_tex.reverse = true;
					anim_control.SetAnimation(6);
					Direction = 6;
				}else{
					anim_tex.reverse = false;
					anim_control.SetAnimation(6);
					Direction = 6;
				}
			}
			break;
		case 7:
			if(anim_control.GetAnimationNum() != 7) {
				if(last_dir == 4) {
					anim_tex.reverse = true;
					anim_control.SetAnimation(7);
					Direction = 7;
				}else{
					anim_tex.reverse = false;
					anim_control.SetAnimation(7);
					Direction = 7;
				}
			}
			break;
		case 8:
			if(anim_control.GetAnimationNum() != 8) {
				if(last_dir == 4) {
					anim_tex.reverse = false;
					anim_control.SetAnimation(8);
					Direction = 8;
				}else{
					anim_tex.reverse = true;
					anim_control.SetAnimation(8);
					Direction = 8;
				}
			}
			break;
		}
		
	}
}
