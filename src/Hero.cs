/*
 * Runs the hero as a frame-by-frame animation state machine on the level grid. Update sets the
 * scale and position, switches shadows, starts queued tips and runs the arcing jump begun by
 * Impuls, then calls ChangeState. ChangeState destroys the animation prefabs of states other than
 * current_state, creates the prefab for current_state when it is missing, and moves on once that
 * prefab's AnimatedTexture finishes. Mouse handlers, SeeAtLevelPoint and other callers only
 * request states through next_state. MoveHero moves girl_pos along path_final_vector and, at the
 * path's end, frees level.moving_object. The hero shares the Level's pathfinding maps,
 * selected_object and moving_object with other objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero : BaseObj {

	/// <summary>
	/// NONE has no case in ChangeState, so after EXIT the hero shows no animation prefab at all.
	/// </summary>
	private enum HeroAnimStates{ // Состояния анимации антошки;
		NONE,
		STAND,
		STAND_HOLD,
		MOUSE_OVER,
		SELECT,
		ROTATE_IN_AIR,
		MOVE,
		DESELECT,
		ROTATE_IN_LAND,
		ROTATE_ZERO_IN_LAND,
		SELECT_BLOCK,
		SELECT_BLOCK_STAND,
		MOVE_BLOCK,
		EXIT,
		ENTER,
		TELEPORT_IN,
		TELEPORT_OUT,
		FIND_EXIT,
		SEE_UNDER,
	};
	
	/// <summary>
	/// Chooses the switch case in ChangeState each frame. It starts at ENTER so the door entry
	/// plays first; Start overrides this on two levels.
	/// </summary>
	private HeroAnimStates current_state = HeroAnimStates.ENTER; // Текущее состояние анимации		
	/// <summary>
	/// The requested state. SetAnimState writes only this field. ChangeState copies it into
	/// current_state when the running animation allows, sometimes by way of ROTATE_IN_AIR or
	/// DESELECT.
	/// </summary>
	private HeroAnimStates next_state = HeroAnimStates.ENTER; // Следующее состояние анимации		
	
	private Level level;
	/// <summary>
	/// anim_controls and animated_texture are collected once in Start from the children present at
	/// that moment. Prefabs that ChangeState parents later are not in these arrays. anim_fps holds
	/// each texture's starting fps, in the same order.
	/// </summary>
	private Component[] anim_controls;
	private Component[] animated_texture;
	private int[] anim_fps;

	/// <summary>
	/// Percent chance, tested against Random.Range(0, 100), that the looping press animation 2
	/// switches to animation 3. A value of 20 gives about one loop in five.
	/// </summary>
	public int random_animation_3_press_percent = 20;
	/// <summary>
	/// Bounds of the idle timer. They are ints, so Random.Range(int, int) leaves out the maximum:
	/// with 2 and 7 the timer is a whole number from 2 to 6.
	/// </summary>
	public int random_animation_hold_time_min = 2;
	public int random_animation_hold_time_max = 7;
	/// <summary>
	/// Countdown to the idle STAND_HOLD animation. It restarts whenever the mouse moves while the
	/// hero stands with time left.
	/// </summary>
	private float cur_time_for_hold = 4;

	/// <summary>
	/// Facing code from 1 to 8, set by SeeAtLevelPoint. GetRotateFrameFromDirection turns it into a
	/// frame of the 40-frame turn strip, and the block states turn it into an animation number.
	/// </summary>
	private int rotate_direction = 0;
	/// <summary>
	/// Frame of the turn strip the hero currently faces, from 0 to 39, where 0 is direction 8. Each
	/// turn starts from this frame.
	/// </summary>
	private int last_rotate_direction_frame = 0;

	private bool next_state_move_block = false;		// возможно сразу же двигать блок
	private bool only_rotate_hero = false;				// Нужно толька повернуть героя(вернуть блок на место)
	/// <summary>
	/// Set by SeeAtLevelPoint and cleared once ROTATE_IN_LAND has set up the strip. A new request
	/// during a turn therefore restarts the turn from the frame now shown.
	/// </summary>
	private bool new_rotate = false;					// Был ли реально совершен поворот

	public bool hero_in_exit = false;

	public GameObject life_indicator; // Индикатор жизни
	private GameObject create_life_indicator;
	public GameObject deselect_effect;	// Эффект при снятии выделения героя
	public float max_life = 100;	  // Максимальная жизнь героя
	public float curr_life = 100; // Текущая жизнь героя
	
	public GameObject fairy; // Проводник
	private GameObject create_fairy; // Проводник
	
	public GameObject hero_main; // Стоит просто 
	private GameObject create_hero_main;
	public GameObject hero_enter; // Первый выход, телепортация
	private GameObject create_hero_enter;
	public GameObject hero_exit; // Последний выход, телепортация
	private GameObject create_hero_exit;
	public GameObject hero_stand_hold; // Стоит, анимация при простое
	private GameObject create_hero_stand_hold;
	public GameObject hero_over; // Курсор наведен на героя
	private GameObject create_hero_over;
	public GameObject hero_press; // Нажали на героя(выделили его)
	private GameObject create_hero_press;
	public GameObject hero_rotate_in_air; // Поворот в воздухе
	private GameObject create_hero_rotate_in_air;
	public GameObject hero_rotate_in_land; // Поворот на месте
	private GameObject create_hero_rotate_in_land;
	public GameObject hero_deselect; // Снятие выделения с героя
	private GameObject create_hero_deselect;
	public GameObject hero_move; // Движение
	private GameObject create_hero_move;
	public GameObject hero_select_block; // Стоит над блоком и двигает его
	private GameObject create_hero_select_block;
	public GameObject hero_select_block_stand; // Стоит над блоком и ждет
	private GameObject create_hero_select_block_stand;
	public GameObject hero_move_block; // Движется и тянет за собой блок
	private GameObject create_hero_move_block;
	public GameObject hero_teleport_in;
	private GameObject create_hero_teleport_in;
	public GameObject hero_teleport_out;
	private GameObject create_hero_teleport_out;
	public GameObject hero_find_exit;
	private GameObject create_hero_find_exit;
	public GameObject hero_see_under;
	private GameObject create_hero_see_under;
	
	public GameObject portal_teleport_in;
	private GameObject create_portal_teleport_in;
	public GameObject portal_teleport_out;
	private GameObject create_portal_teleport_out;
	public Vector3 teleport_portal_offset = new Vector3(12f, 0f, 12f);
	
	public GameObject door_in; // Анимация открывания двери для героя
	private GameObject create_door_in;
	public GameObject door; // Дверь, после входа героя закрывается для ложного солвера
	private GameObject create_door;
	public GameObject door_out; // Открывание двери для выхода героя
	public GameObject secret_door_out; // Открывание двери для выхода героя СЕКРЕТНОГО УРОВНЯ
	private GameObject create_door_out;
	
	public Vector3 girl_pos = Vector3.zero;

	/// <summary>
	/// Set through the properties below. UpdateScale only acts on them on pack 1 levels 2, 5 and 7.
	/// </summary>
	private bool big_girl = false;
	private bool small_girl = false;
	/// <summary>
	/// The setter plays a sound only on a real change: false to true plays the growing-up sound,
	/// true to false the growing-down sound. Setting the same value again is silent.
	/// </summary>
	public bool BigGirl {
		get { return big_girl; } 
		set { 
			if (value == true && big_girl == false)
				Level.sound_control.PlaySound("hero_growing_up", transform.position, transform);
			if (value == false && big_girl == true)
				Level.sound_control.PlaySound("hero_growing_down", transform.position, transform);
			big_girl = value; 
		}
	}
	/// <summary>
	/// Works like BigGirl in reverse: becoming small plays the growing-down sound, and returning
	/// plays the growing-up sound.
	/// </summary>
	public bool SmallGirl { 
		get { return small_girl; } 
		set { 
			if (value == true && small_girl == false)
				Level.sound_control.PlaySound("hero_growing_down", transform.position, transform);
			if (value == false && small_girl == true)
				Level.sound_control.PlaySound("hero_growing_up", transform.position, transform);
			small_girl = value; 
		}
	}
	public GameObject trace_effect; // Частица появления в точке
	
	/// <summary>
	/// Recomputed each Update. It is true when the hero's viewport y is above
	/// can_see_under_position (0.87 of the screen height). While it is true and the hero stands, a
	/// random wait counts down to SEE_UNDER.
	/// </summary>
	private bool can_see_under = false;
	[SerializeField]
	private float can_see_under_position = 0.87f;
	[SerializeField]
	private float wait_time_for_see_under_min = 1f;
	[SerializeField]
	private float wait_time_for_see_under_max = 3f;
	private float wait_time_for_see_under_curr = 0f;
	
	private bool fairy_tips_dialog_exist = false; //	существует ли диалог подсказки
	private bool start_tips_dialog = false; //	true, если нужно стартовать диалог подсказки при выделении аниме
	/// <summary>
	/// Delay used only on pack 1 level 10 before the fairy tips dialog starts. On other levels the
	/// dialog starts as soon as tips are allowed.
	/// </summary>
	private float start_tips_time = 6.5f;

	/// <summary>
	/// Moves toward 0.75, 1.5 or 1 by scale_speed per unit of Level.game_delta_time. With 0.1,
	/// going from 1 to 1.5 takes 5 units.
	/// </summary>
	private float current_scale = 1; // текущий масштаб
	public float scale_for_small_girl = 0.75f; // масштаб для маленькой
	public float scale_for_big_girl = 1.5f; // масштаб для большой
	public float scale_speed = 0.1f; // скорость увеличения или уменьшения
	public Vector3 big_girl_offset = new Vector3(0, 20, 0);	// смещение позиции героя, когда он большой
	private Vector3 curr_big_girl_offset = new Vector3(0, 0, 0);

	public float big_girl_pitch = 0.5f; // на сколько уменьшается звук, когда большая
	public float small_girl_pitch = 1.5f; // на сколько уменьшается звук, когда маленькая
	private SphereCollider additional_collider_for_big; // дополнительный коллайдер, т.к. при уве. героя коллайдер перестает работать



	/// <summary>
	/// Animation number for the DESELECT prefab. It is 1 after a click or a select, and
	/// move_direction + 1 when a walk ends.
	/// </summary>
	private int deselect_anim = 1; // номер анимации снятия выделения
	public int deselect_start_frame = 4; // с какого кадра запустить эффект
	private bool deselect_effect_start = false; // запущен ли эффект
	
	public float select_pause = 0f;

	private bool mouse_on_hero = false;
	private bool play_over = false; // было ли проиграно наведение. Нужно, чтобы доиграть до конца

	/// <summary>
	/// Target cell stored by TeleportHero. TeleportHeroFinish applies it when TELEPORT_OUT begins.
	/// </summary>
	private POINT teleport_pos;	
	public bool hero_in_teleport = false;

	public float impuls_speed = 1000;
	
	private bool pause_after_magic = false;  // задержка наведения мыши после применения магии нексуса
	/// <summary>
	/// Marks a turn that crosses frame 0 of the 40-frame strip and so runs in two legs.
	/// start_frame_2, frame_count_2 and reverse_2 describe the second leg, which plays when the
	/// first leg finishes.
	/// </summary>
	private bool anim_throught_zero = false;
	private int start_frame_2 = 0;
	private int frame_count_2 = 0;
	private bool reverse_2 = false;

	/// <summary>
	/// Random wait of 2 or 3 units (Random.Range(2, 4) on ints) between repeated hover animations
	/// while the cursor stays on the hero.
	/// </summary>
	private float over_pause_time = 0;

	/// <summary>
	/// Step of the idle animation. Steps 1 and 2 are the first two parts of the pose change. Step 3
	/// is the last part, after which STAND_HOLD ends.
	/// </summary>
	private int hold_anim_state = 0;
	/// <summary>
	/// Emission colour carried from the standing prefab into the hover prefab, so the highlight
	/// does not jump when one prefab replaces the other.
	/// </summary>
	private Color save_emission_color = new Color(150, 150, 150, 255);
	private bool need_play_select = true;

	/// <summary>
	/// Makes sure the six-fold fps boost is applied once per prefab, not multiplied again every
	/// frame.
	/// </summary>
	private bool fps_acceleration = false;

	/// <summary>
	/// When the distance left on the last segment drops below this, a walk hands over from MOVE to
	/// DESELECT.
	/// </summary>
	public float start_deselect_in_move = 20;
	/// <summary>
	/// Step of the entry sequence. 0 means the door-opening prefab is not made yet, 1 means waiting
	/// for it to finish, and 2 means the door is playing and the hero prefab is not yet spawned.
	/// </summary>
	private int enter_state = 0;

	/// <summary>
	/// After a block push the hero waits pause_after_block_move_time units in SELECT_BLOCK_STAND
	/// before turning back to frame 0. SetNeedPlaySelect in magic mode starts the same wait.
	/// </summary>
	private bool pause_after_move_block = false;
	[SerializeField]
	private float pause_after_block_move_time = 5;
	private float curr_pause_after_block_move_time = 5;

	/// <summary>
	/// The music voice is allowed once the hero has spent this long outside the hover, select, move
	/// and deselect states.
	/// </summary>
	public float wait_time_for_voice = 5;
	private float curr_wait_time_for_voice = 0;

	public bool hero_move_to_exit = false;

	public bool hero_for_tutorial = false;

	/// <summary>
	/// Cell last visited by MoveHero. -1000 never matches a real cell, so the first step of each
	/// walk always runs the per-cell checks.
	/// </summary>
	private int last_column = -1000;
	private int last_row = -1000;

	private HeroAnimStates last_st = HeroAnimStates.NONE;

	private Vector3 last_mouse_pos;

	/// <summary>
	/// impuls and the three fields after it drive the arc started by Impuls. While impuls is set,
	/// Update returns before the normal exit and see-under handling.
	/// </summary>
	private bool impuls = false;
	Vector3 finish_pos;
	Vector3 appear_start_pos;
	float appear_time;
	GameObject create_impuls_effect;
	
	bool hero_tr = false; // isTransparency
	
	// Новый код поиска пути
	private float move_speed = 400;
	/// <summary>
	/// Progress from 0 to 1 along the current segment. Lerp clamps it, so reaching 1 puts the hero
	/// exactly on the next waypoint.
	/// </summary>
	private float move_block_time = 0;
	public List<POINT> path_final = new List<POINT>(); 	// Список всех точек пути, которые прошел(или еще пройдет) герой
	/// <summary>
	/// Waypoints as world (x, z) pairs. MoveHero interpolates between entries path_count and
	/// path_count+1.
	/// </summary>
	public List<Vector2> path_final_vector = new List<Vector2>(); 	// Список всех точек пути, которые прошел(или еще пройдет) герой
	private int path_count = 0;							// Счетчик пути
	
	/// <summary>
	/// Speed multiplier used only mid-segment, where both ends are more than 40 away and the
	/// segment is longer than 120.
	/// </summary>
	private float rotate_acceleration = 1.6f;		// увеличение скорости при повороте
	private float distance_for_start_rotate = 40;		// Дистанция, начиная с которой можно начать поворот
	private float distance_for_finish_rotate = 40;		// Дистанция, до которой можно сделать поворот
	private float min_distance_for_rotate = 120;		// Минимальное расстояния всего пути, после которого можно начать поворот
	private bool acceleration = false;				// Можно ли сделать поворот
	/// <summary>
	/// Length left on the last segment. It is -1 on earlier segments and when no walk is running.
	/// </summary>
	private float distance_to_finish = -1;				// Расстояние до конца

	/// <summary>
	/// Direction code for the walk animations: 1 is +y, 2 is -x, 3 is -y, 4 is +x, and 5 to 8 are
	/// diagonals. SetMoveDirection sets it.
	/// </summary>
	public int move_direction = -1;					// Направление движения для анимации

	/// <summary>
	/// When set, SetNexusAppearPoint bends the current segment toward nexus_appear_pos, and
	/// MoveHero ends the walk at the next segment end.
	/// </summary>
	public bool nexus_appear_point = false;
	public Vector2 nexus_appear_pos;
	private int last_path_count = -1;

	/// <summary>
	/// next_point_column and next_point_row are outputs of FindNextPoint: the first cell ahead on
	/// the path that differs from the hero's own cell.
	/// </summary>
	public bool check_next_point = false;
	public int next_point_column;
	public int next_point_row;

	/// <summary>
	/// Set when a walk ends with the artefact found and its block opened.
	/// </summary>
	public bool stand_near_artefact = false;

	/// <summary>
	/// Stores the starting position, creates and discards the animation prefabs, and picks the
	/// first state. Pack 1 level 1 and pack 7 level 6 start in STAND with the tutorial running,
	/// skipping the door entry. It caches the starting fps of the hero's textures and creates the
	/// fairy at girl_pos.
	/// </summary>
	void Start () {
		// girl_pos is the logical position. UpdateScale copies it, plus the big-size offset, into
		// transform.position every frame.
		girl_pos = transform.position;
		
		CreateHeroPrefabs();
		
		path_count = 0;
		level = Level.instance;
		if ((level.level_num == 1 && level.pack_num == 1) || ((level.level_num == 6 && level.pack_num == 7))) {
			current_state = HeroAnimStates.STAND;
			next_state = HeroAnimStates.STAND;
			
			Tutorial t = (Tutorial)level.gameObject.GetComponent (typeof(Tutorial));
			t.start_tutorial = true;
		}

		wait_time_for_see_under_curr = Random.Range(wait_time_for_see_under_min, wait_time_for_see_under_max);

		anim_controls = gameObject.GetComponentsInChildren (typeof(AnimationControl));
		animated_texture = transform.gameObject.GetComponentsInChildren (typeof(AnimatedTexture));
		anim_fps = new int[animated_texture.Length];
		for( int i = 0; i < animated_texture.Length;i++){
			anim_fps[i] = ((AnimatedTexture)animated_texture[i]).fps;
		}
		SetStaticAnim(1);

		if (create_fairy == null) {
			create_fairy = (GameObject)Instantiate(fairy, girl_pos, Quaternion.identity);
		}

		last_mouse_pos = new Vector3(0f, 0f, 0f);

		// MoveHero checks this flag to queue the tips on the first visited cell that holds dialog
		// number 7.
		fairy_tips_dialog_exist = level.IsDialogExist(Level.DilaogLogic.FAIRY_TIPS);
		int num = 0;
		// If the hero starts on a cell with dialog number 7, the tips are queued here, and Update
		// starts them.
		if (level.IsDialogExist(column, row, out num))
		if (num == 7) {
			start_tips_dialog = true;
		}
	}
	
	/// <summary>
	/// Destroys the objects the hero created outside its own animation prefabs: fairy, life bar,
	/// doors and portals. The fairy gets Release first. Rewinding enter_state makes a later ENTER
	/// start again with the door.
	/// </summary>
	public void Reset() {
		if (create_fairy != null) {
			Fairy f = (Fairy)create_fairy.GetComponent (typeof(Fairy));
			f.Release();
			Destroy(create_fairy);
		}
		if (create_life_indicator != null)
			Destroy(create_life_indicator);
		if (create_door != null)
			Destroy (create_door);
		if (create_door_out != null)
			Destroy (create_door_out);
		if (create_door_in != null)
			Destroy (create_door_in);
		if (create_portal_teleport_in != null)
			Destroy(create_portal_teleport_in);
		if (create_portal_teleport_out != null)
			Destroy(create_portal_teleport_out);
		enter_state = 0;
	}

	/// <summary>
	/// After starting the dialog, the flag is set again if Level still reports the dialog. MoveHero
	/// can then queue it again on a cell with dialog number 7.
	/// </summary>
	private void StartTips() {
		level.StartDialog(Level.DilaogLogic.FAIRY_TIPS);
		if (level.IsDialogExist(Level.DilaogLogic.FAIRY_TIPS)) {
			fairy_tips_dialog_exist = true;
		}
	}

	// каждый фрейм
	void Update () {
		// Runs every frame. Scale and position come first, so transform.position matches girl_pos
		// before anything below reads the transform.
		UpdateScale();
		
		// The shadow is on only when a back tile exists one column to the left of the hero. While
		// the hero is still entering, the door shadow follows the same rule.
		if (level.FindBackTile(column-1, row) == null) {
			FadeShadow.ShadowEnable = false;
			
			if (current_state == HeroAnimStates.ENTER) {
				FadeShadowDoor.ShadowEnable = false;
			}
		}
		else {
			FadeShadow.ShadowEnable = true;
			
			if (current_state == HeroAnimStates.ENTER) {
				FadeShadowDoor.ShadowEnable = true;
			}
		}
		
		// Queued tips wait for Level.can_show_tips. On pack 1 level 10 they also wait out
		// start_tips_time.
		if (start_tips_dialog && Level.can_show_tips) {
			if (level.pack_num == 1 && level.level_num == 10)
			{
				start_tips_time -= Level.game_delta_time;
				if (start_tips_time < 0)
				{
					StartTips();
					start_tips_dialog = false;
				}
			}
			else
			{
				StartTips();
				start_tips_dialog = false;
			}
		}
		
		// During an Impuls jump, ChangeState still runs, but EXIT handling and the see-under check
		// are skipped until the jump lands.
		if (impuls) {
			ChangeState();
			
			// Travel follows a lerp from start to finish, raised by a sine bump. Example: distance
			// 300, impuls_speed 1000 and delta 0.02 add 1000/3*0.02/300 ≈ 0.022 per frame, about
			// 45 frames in all. Halfway the remaining fraction is 0.5, so the lift is
			// 300*0.75*sin(π/2) = 225.
			float magn = (finish_pos-appear_start_pos).magnitude;
			if (magn > 0) {
				appear_time += impuls_speed/3*Level.game_delta_time/magn;
				Vector3 pos = Vector3.Lerp (appear_start_pos, finish_pos, appear_time);
				
				float per = (finish_pos-pos).magnitude/magn;
				
				per = magn*0.75f*Mathf.Sin(per*Mathf.PI);
				
				girl_pos = new Vector3(pos.x, pos.y+per, pos.z);
			}
			else
			{
				// Zero distance means the jump ends on the spot.
				finish_pos = girl_pos;
			}
			
			// Lerp clamps at 1, so the last frame gives exactly finish_pos with zero lift. That is
			// why this equality can be reached.
			if (girl_pos == finish_pos) {
				impuls = false;
				Level.hole_up = false;
				Level.hole_down = false;
				
				if (create_impuls_effect != null) {
					ParticleEmitter emitter = (ParticleEmitter)create_impuls_effect.GetComponentInChildren (typeof(ParticleEmitter));
					if (emitter != null)
						emitter.emit = false;
				}
				// The jump ends in DESELECT. Both fields are set so it plays at once.
				current_state = HeroAnimStates.DESELECT;
				next_state = HeroAnimStates.DESELECT;
			}
			return;
		}
		// While hero_in_exit stays set, EXIT is requested again every frame.
		if (hero_in_exit) {
			SetAnimState(HeroAnimStates.EXIT);
		}
		
		ChangeState (); // Смена анимации
		
		// Uses the viewport y of girl_pos, where 0 is the bottom of the screen and 1 the top.
		if (Camera.mainCamera.WorldToViewportPoint(girl_pos).y > can_see_under_position)
			can_see_under = true;
		else
			can_see_under = false;
	}

	/// <summary>
	/// Coroutine started by the EXIT state. After _time seconds it replaces any remaining finish
	/// effect. Packs 1 and 2 use the first effect, pack 3 and pack 4 except level 9 use the second,
	/// and all other packs use the third. The effect and the level_end sound sit 300 units below
	/// the camera on x and z. A missing prefab spawns nothing.
	/// </summary>
	private System.Collections.IEnumerator WaitAndStartFinishEffect(float _time) {
	
		yield return new WaitForSeconds(_time);
		
		if (Level.created_finish_level_effect != null) { // уничтожаем эффект, если еще висит
			Destroy(Level.created_finish_level_effect);
		}

		Vector3 effect_pos = new Vector3(Camera.mainCamera.transform.position.x - 300f, 0f, Camera.mainCamera.transform.position.z - 300f);
		Level.sound_control.PlaySound("level_end", effect_pos);
		if (level.pack_num == 1 || level.pack_num == 2) {
			if (level.finish_level_effect_1 != null) {
				Level.created_finish_level_effect = (GameObject)Instantiate (level.finish_level_effect_1, effect_pos, Quaternion.identity);
			}
		}
		else if (level.pack_num == 3 || (level.pack_num == 4 && level.level_num != 9)) {
			if (level.finish_level_effect_2 != null) {
				Level.created_finish_level_effect = (GameObject)Instantiate (level.finish_level_effect_2, effect_pos, Quaternion.identity);
			}
		}
		else {
			if (level.finish_level_effect_3 != null) {
				Level.created_finish_level_effect = (GameObject)Instantiate (level.finish_level_effect_3, effect_pos, Quaternion.identity);
			}
		}
	}
	
	/// <summary>
	/// Places the transform at girl_pos plus the big-size offset. On the scaling levels it animates
	/// the hero's size, then sets the scale of each existing child animation prefab.
	/// </summary>
	private void UpdateScale() {
		transform.position = girl_pos + curr_big_girl_offset;
		// Only pack 1 levels 2, 5 and 7 have size magic, the same levels CheckForNexusMagic uses.
		if (level.pack_num == 1 && (level.level_num == 2 || level.level_num == 5 || level.level_num == 7)) {
			if (small_girl) {
				// Shrinking stops at scale_for_small_girl.
				current_scale -= scale_speed * Level.game_delta_time;
				if (current_scale < scale_for_small_girl)
					current_scale = scale_for_small_girl;
			}
			else if (big_girl) {
				current_scale += scale_speed * Level.game_delta_time;
				// At full size an extra sphere collider is added once. It is removed when neither
				// size flag is set.
				if (current_scale > scale_for_big_girl) {
					current_scale = scale_for_big_girl;
					if (additional_collider_for_big == null) {
						additional_collider_for_big = (SphereCollider)gameObject.AddComponent ("SphereCollider");
						additional_collider_for_big.radius = 10;
						additional_collider_for_big.center = new Vector3 (10f, -10f, 7f);
					}
				}
				
				// p maps the scale range from 1 to scale_for_big_girl onto 0 to 1 for the lift.
				// With 1.5 and a current 1.25: 1 - 0.25*(1/0.5) = 0.5, so the offset (0,20,0)
				// becomes (0,10,0). The shrinking branch leaves the offset as it was.
				float p = 1 - (scale_for_big_girl-current_scale)*(1/(scale_for_big_girl-1));
				curr_big_girl_offset = big_girl_offset*p;
			}
			else {
				if (additional_collider_for_big != null) {
					Destroy (additional_collider_for_big);
					additional_collider_for_big = null;
				}
				// Returning to normal size sets Level.was_magic once, on the frame the scale
				// reaches exactly 1 from either side.
				if (current_scale < 1) {
					current_scale += scale_speed * Level.game_delta_time;
					if (current_scale > 1) {
						current_scale = 1;
						Level.was_magic = true;
					}
				}
				if (current_scale > 1) {
					current_scale -= scale_speed * Level.game_delta_time;
					if (current_scale < 1) {
						current_scale = 1;
						Level.was_magic = true;
					}
					
					// Same formula while shrinking back from big. At 1.1 it gives 1 - 0.4*2 = 0.2,
					// an offset of (0,4,0), and at 1 the offset is zero.
					float p = 1 - (scale_for_big_girl-current_scale)*(1/(scale_for_big_girl-1));
					curr_big_girl_offset = big_girl_offset*p;
				}
			}
			// Here the hero root carries the scale. The children parented to it are set to 1 and
			// inherit the root's scale.
			transform.localScale = new Vector3(current_scale, current_scale, current_scale);
			
			if (create_hero_main != null) {
				create_hero_main.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_deselect != null) {
				create_hero_deselect.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_find_exit != null) {
				create_hero_find_exit.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_move != null) {
				create_hero_move.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_move_block != null) {
				create_hero_move_block.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_over != null) {
				create_hero_over.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_press != null) {
				create_hero_press.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_rotate_in_air != null) {
				create_hero_rotate_in_air.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_rotate_in_land != null) {
				create_hero_rotate_in_land.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_see_under != null) {
				create_hero_see_under.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_select_block != null) {
				create_hero_select_block.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_select_block_stand != null) {
				create_hero_select_block_stand.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_exit != null) {
				create_hero_exit.transform.localScale = new Vector3(1, 1, 1);
			}
			if (create_hero_stand_hold != null) {
				create_hero_stand_hold.transform.localScale = new Vector3(1, 1, 1);
			}
		}
		else { // Если масштабное заклинание не работает, то устанавливаем обычные маштабы
			// Outside those levels, each existing child gets the root's localScale.
			if (create_hero_main != null) {
				create_hero_main.transform.localScale = transform.localScale;
			}
			if (create_hero_deselect != null) {
				create_hero_deselect.transform.localScale = transform.localScale;
			}
			if (create_hero_see_under != null) {
				create_hero_see_under.transform.localScale = transform.localScale;
			}
			if (create_hero_move != null) {
				create_hero_move.transform.localScale = transform.localScale;
			}
			if (create_hero_find_exit != null) {
				create_hero_find_exit.transform.localScale = transform.localScale;
			}
			if (create_hero_move_block != null) {
				create_hero_move_block.transform.localScale = transform.localScale;
			}
			if (create_hero_over != null) {
				create_hero_over.transform.localScale = transform.localScale;
			}
			if (create_hero_press != null) {
				create_hero_press.transform.localScale = transform.localScale;
			}
			if (create_hero_rotate_in_air != null) {
				create_hero_rotate_in_air.transform.localScale = transform.localScale;
			}
			if (create_hero_rotate_in_land != null) {
				create_hero_rotate_in_land.transform.localScale = transform.localScale;
			}
			if (create_hero_select_block != null) {
				create_hero_select_block.transform.localScale = transform.localScale;
			}
			if (create_hero_select_block_stand != null) {
				create_hero_select_block_stand.transform.localScale = transform.localScale;
			}
			if (create_hero_stand_hold != null) {
				create_hero_stand_hold.transform.localScale = transform.localScale;
			}
		}
	}
	
	/// <summary>
	/// Sets both the logical position and the transform, so the next UpdateScale does not move the
	/// hero back.
	/// </summary>
	public override void SetPosition (Vector3 _pos) {
		girl_pos = _pos;
		transform.position = _pos;
	}

	/// <summary>
	/// Turns the hero toward a world point before a block action. It then continues at once or
	/// plays ROTATE_IN_LAND. is_move_block picks MOVE_BLOCK over SELECT_BLOCK after the turn.
	/// only_rotate means turning only, and SetStateAfterRotate picks what follows.
	/// </summary>
	public void SeeAtLevelPoint (Vector3 pos, bool is_move_block, bool only_rotate = false) {
		float angle = DirectionAngle(girl_pos, pos); // рассчитываем угол
		
		// Splits the angle into 45-degree sectors centred on multiples of 45. An angle of 100
		// gives 122.5/45 = 2, so direction 5 and frame 10. An angle of 350 gives 8, which shares
		// its code with variant 0. A variant outside 0 to 8 leaves rotate_direction unchanged.
		int variant = (int)((angle + 22.5f) / 45.0f);
		// A point inside the hero's own cell counts as direction 8.
		if (CalcColumn (girl_pos.x) == CalcColumn (pos.x) && CalcRow (girl_pos.z) == CalcRow (pos.z))
			variant = 0;
		int last_direction = rotate_direction;
		switch (variant) {
			case 0:
			case 8: rotate_direction = 8; break;
			case 1: rotate_direction = 1; break;
			case 2: rotate_direction = 5; break;
			case 3: rotate_direction = 2; break;
			case 4: rotate_direction = 6; break;
			case 5: rotate_direction = 3; break;
			case 6: rotate_direction = 7; break;
			case 7: rotate_direction = 4; break;
		}

		next_state_move_block = is_move_block;
		only_rotate_hero = only_rotate;
		new_rotate = true;
		
		// A pure rotation to the direction already held changes nothing else.
		if (only_rotate_hero && last_direction == rotate_direction) {
			return;
		}
		// If the strip already shows the target frame, the turn is skipped and the follow-up state
		// is chosen at once.
		if (last_rotate_direction_frame == GetRotateFrameFromDirection(rotate_direction) && !only_rotate) {
			SetStateAfterRotate();
		}
		else {
			SetAnimState(HeroAnimStates.ROTATE_IN_LAND);
		}
	}

	/// <summary>
	/// Entry point for clicking the hero from other code. While the hero is exiting or
	/// block_in_hole is set, it does nothing and returns false. Otherwise it returns true, even
	/// when OnMouseDown's own checks then ignore the click.
	/// </summary>
	public bool MouseDown() {
		if (hero_in_exit || block_in_hole)
			return false;
		OnMouseDown ();
		return true;
	}
	
	// Нажатие мыши
	private void OnMouseDown () {
		// Unity calls this on a click on the hero's collider. A click is ignored while waiting for
		// a right click, in the exit or hole state, while any object is moving, while mouse
		// reaction is off (except for the tutorial hero), and during ENTER or EXIT.
		if (Level.wait_right_click || hero_in_exit || block_in_hole) {
			return;
		}

		if (level.moving_object != null || (Level.disable_mouse_reaction && !hero_for_tutorial) || current_state == HeroAnimStates.ENTER || current_state == HeroAnimStates.EXIT)
			return;
		
		// In magic mode a click applies magic through Level or plays the refusal sound. It never
		// selects the hero.
		if (Level.magic_mode) {
			if (level.can_use_magic)
				level.ApplyMagic();
			else {
				Level.sound_control.PlaySound("magic_cant_apply", girl_pos);
			}
			return;
		}

		// Clicking the hero while it is selected and nothing moves deselects it.
		if (level.selected_object == gameObject && level.moving_object == null) {
			level.selected_object = null;
			SetAnimState(HeroAnimStates.DESELECT);
		}
		else {
			// Otherwise any selected block loses its selection and the hero is selected. A path
			// marker replaces the previous showing object at the hero's cell, with 255 stored as
			// its type.
			if (level.blocks_array.Count > 0)
				level.blocks_array[0].SetSelectedFalseForAll();

			SetAnimState(HeroAnimStates.SELECT);
			// With select_pause at 0, STAND switches to SELECT as soon as one frame's
			// game_delta_time makes the pause negative.
			select_pause = 0.0f;
			Level.mouse_cursor.CursorID = 2;
			level.selected_object = gameObject;
			if (level.showing_object != null) {
				Destroy (level.showing_object);
			}
			level.showing_object = (GameObject)Instantiate(ResLoader.girl_for_way, new Vector3((float)CalcPosX(column), 0, (float)CalcPosY(row)), Quaternion.identity);
			level.type_showing_object = 255;
		}
	}
	
	/// <summary>
	/// Makes the next turn toward a block play SELECT_BLOCK instead of going straight to
	/// SELECT_BLOCK_STAND. Called in magic mode, it also starts the wait in SELECT_BLOCK_STAND.
	/// </summary>
	public void SetNeedPlaySelect() {
		if (Level.magic_mode)
			pause_after_magic = true;
		
		need_play_select = true;
	}
	
	// наведение на антошку
	private void OnMouseOver () {
		// Called each frame the cursor is over the hero. It sets cursor 4 only when the hero is
		// idle and can be clicked.
		if (hero_in_exit || block_in_hole)
			return;
		
		if (Level.magic_mode || level.moving_object == gameObject || level.selected_object == gameObject || (Level.disable_mouse_reaction && !hero_for_tutorial) || current_state == HeroAnimStates.ENTER || current_state == HeroAnimStates.EXIT)
			return;
		Level.mouse_cursor.CursorID = 4;
	}
	
	// курсор зашел на антошку
	private void OnMouseEnter() {
		// Hover is requested only when nothing at all is selected. OnMouseOver, by contrast,
		// checks only this hero.
		if (Level.magic_mode || level.moving_object == gameObject || level.selected_object != null || (Level.disable_mouse_reaction && !hero_for_tutorial) || current_state == HeroAnimStates.ENTER || current_state == HeroAnimStates.EXIT)
			return;

		SetAnimState(HeroAnimStates.MOUSE_OVER);
		mouse_on_hero = true;
	}
	
	// курсор ушел с антошки
	private void OnMouseExit () {
		// Ignored while the hero is turning on the spot, waiting over a block, entering, exiting,
		// moving or selected. Otherwise it clears the hover flags and fades out the standing
		// prefab's highlight.
		if (level.moving_object == gameObject || level.selected_object == gameObject || current_state == HeroAnimStates.ENTER || current_state == HeroAnimStates.EXIT || current_state == HeroAnimStates.ROTATE_IN_LAND || current_state == HeroAnimStates.SELECT_BLOCK_STAND)
			return;
		play_over = false;
		mouse_on_hero = false;
		if (create_hero_main != null) {
			ChangeEmmisionColor emm = (ChangeEmmisionColor)create_hero_main.GetComponentInChildren(typeof(ChangeEmmisionColor));
			emm.OnMouseExitWithoutCollider();
		}
	}
	
	// снятие выделения с антошки
	public void SetSelectedFalse () {
		// Acts only when this hero is selected and not moving. The deselect animation plays only
		// from SELECT; any other state drops straight to STAND.
		if (level.selected_object == gameObject && level.moving_object != gameObject) {
			
			level.selected_object = null;
			if (current_state == HeroAnimStates.SELECT) {
				SetAnimState(HeroAnimStates.DESELECT);
			}
			else {
				SetAnimState(HeroAnimStates.STAND);
			}
		}
	}
	
	/// <summary>
	/// Starts a teleport. It stores the target cell, opens the entry portal at girl_pos plus
	/// teleport_portal_offset, and after 0.3 seconds switches to TELEPORT_IN. The hero itself moves
	/// when TELEPORT_OUT begins.
	/// </summary>
	public void TeleportHero (int _column, int _row) {
		hero_in_teleport = true;
		teleport_pos = new POINT(_column, _row);
		
		create_portal_teleport_in = (GameObject)Instantiate(portal_teleport_in, girl_pos+teleport_portal_offset, Quaternion.identity);
		
		StartCoroutine (WaitAndTeleport(0.3f));
	}
	
	/// <summary>
	/// Sets both fields, so TELEPORT_IN takes effect on the next ChangeState without waiting for
	/// the current animation to end.
	/// </summary>
	private System.Collections.IEnumerator WaitAndTeleport(float _time) {
		yield return new WaitForSeconds(_time);
		
		current_state = HeroAnimStates.TELEPORT_IN;
		SetAnimState(HeroAnimStates.TELEPORT_IN);
	}
	
	/// <summary>
	/// Moves girl_pos to the centre of the stored cell, keeping its height. It clears
	/// hero_in_teleport, lets Level check the new cell for an exit or block, and marks that magic
	/// happened.
	/// </summary>
	private void TeleportHeroFinish () {
		column = teleport_pos.column;
		row = teleport_pos.row;
		
		Vector3 pos = girl_pos;
		pos.x = CalcPosX(column);
		pos.z = CalcPosY(row);
		
		girl_pos = pos;
		hero_in_teleport = false;
				
		level.CheckHeroInExitOrOnBlock(true);
		
		Level.was_magic = true;
	}
	
	public void SetMoveBlockAnim () {
		SetAnimState(HeroAnimStates.MOVE_BLOCK);
	}
	
	/// <summary>
	/// Forces EXIT at once instead of waiting for the current animation to end.
	/// </summary>
	public void SetExitAfterWin () {
		SetAnimState(HeroAnimStates.EXIT);
		current_state = next_state;
	}

	/// <summary>
	/// Records a request only. ChangeState decides which state actually shows, and when.
	/// </summary>
	private void SetAnimState (HeroAnimStates state) {
		next_state = state;
	}
	
	/// <summary>
	/// Runs once per Update. It forces next_state for a moving or selected hero and destroys the
	/// prefabs of other states. It updates the voice and door prefabs, then runs the case for
	/// current_state: create its prefab on entry, wait for its texture to finish, move on. Cases
	/// set current_state themselves, and the new state's prefab appears on the next call.
	/// </summary>
	private void ChangeState () {
		// log is true on the first call after current_state changed. It triggers an extra
		// UpdateScale at the end, so a newly created prefab gets its scale in the same frame.
		bool log = false;
		if (last_st != current_state) {
			log = true;
			last_st = current_state;
		}
		
		// While the hero is the moving object, MOVE is requested until less than
		// start_deselect_in_move is left on the last segment.
		if (level.moving_object == gameObject) {
			if (distance_to_finish == -1 || distance_to_finish > start_deselect_in_move) {
				if (next_state != HeroAnimStates.MOVE) {
					next_state = HeroAnimStates.MOVE;
				}
			}
		}

		// A selected hero requests SELECT again every frame, overriding any other request.
		if (level.selected_object == gameObject && next_state != HeroAnimStates.SELECT) {
			next_state = HeroAnimStates.SELECT;
		}

		// Leaving a state removes its prefab here on the next call. ROTATE_IN_LAND and
		// ROTATE_ZERO_IN_LAND share one prefab.
		if (current_state != HeroAnimStates.STAND) {
			if (create_hero_main != null)
			Destroy (create_hero_main);
		}

		if (current_state != HeroAnimStates.FIND_EXIT) {
			if (create_hero_find_exit != null)
				Destroy (create_hero_find_exit);
		}
		
		if (current_state != HeroAnimStates.SEE_UNDER) {
			if (create_hero_see_under != null)
				Destroy (create_hero_see_under);
		}

		if (current_state != HeroAnimStates.EXIT) {
			if (create_hero_exit != null)
				Destroy (create_hero_exit);
		}
		
		if (current_state != HeroAnimStates.ENTER) {
			if (create_hero_enter != null)
				Destroy (create_hero_enter);
		}

		if (current_state != HeroAnimStates.STAND_HOLD) {
			if (create_hero_stand_hold != null)
				Destroy (create_hero_stand_hold);
		}
		
		// The voice is silenced, and its timer reset, while the hero hovers, is selected, moves or
		// deselects. After wait_time_for_voice spent in other states it is allowed again.
		Level.music_control.play_voice_ever = false;
		
		if (current_state == HeroAnimStates.MOUSE_OVER || current_state == HeroAnimStates.SELECT || current_state == HeroAnimStates.MOVE || current_state == HeroAnimStates.DESELECT) {
			Level.music_control.PlayVoice = false;
			curr_wait_time_for_voice = 0;
		}
		else if (curr_wait_time_for_voice > wait_time_for_voice) {
			Level.music_control.PlayVoice = true;
		}
		else {
			curr_wait_time_for_voice += Level.game_delta_time;
		}

		if (current_state != HeroAnimStates.MOUSE_OVER) {
			if (create_hero_over != null) {
				Destroy (create_hero_over);
			}
		}
		if (current_state != HeroAnimStates.SELECT) {
			if (create_hero_press != null) {
				Destroy (create_hero_press);
			}
		}
		if (current_state != HeroAnimStates.DESELECT) {
			if (create_hero_deselect != null) {
				Destroy (create_hero_deselect);
			}
		}
		if (current_state != HeroAnimStates.MOVE) {
			if (create_hero_move != null) {
				Destroy (create_hero_move);
			}
		}
		if (current_state != HeroAnimStates.TELEPORT_IN) {
			if (create_hero_teleport_in != null) {
				Destroy (create_hero_teleport_in);
			}
		}
		// Leaving TELEPORT_OUT also removes the exit portal, together with the hero's reappearing
		// prefab.
		if (current_state != HeroAnimStates.TELEPORT_OUT) {
			if (create_hero_teleport_out != null) {
                Destroy(create_hero_teleport_out);
				Destroy(create_portal_teleport_out);
			}
		}
		if (current_state != HeroAnimStates.ROTATE_IN_AIR) {
			if (create_hero_rotate_in_air != null) {
				Destroy (create_hero_rotate_in_air);
			}
		}
		if (current_state != HeroAnimStates.ROTATE_IN_LAND && current_state != HeroAnimStates.ROTATE_ZERO_IN_LAND) {
			if (create_hero_rotate_in_land != null) {
				Destroy (create_hero_rotate_in_land);
			}
		}
		if (current_state != HeroAnimStates.SELECT_BLOCK) {
			if (create_hero_select_block != null) {
				Destroy (create_hero_select_block);
			}
		}
		if (current_state != HeroAnimStates.SELECT_BLOCK_STAND) {
			if (create_hero_select_block_stand != null) {
				Destroy (create_hero_select_block_stand);
			}
		}
		if (current_state != HeroAnimStates.MOVE_BLOCK) {
			if (create_hero_move_block != null) {
				Destroy (create_hero_move_block);
			}
		}
		// Once the hero's door finishes its animation, it is replaced by the door-out prefab at
		// the hero's position. That prefab is removed in turn when it finishes.
		if (create_door != null) {
			AnimatedTexture at = (AnimatedTexture)create_door.GetComponentInChildren(typeof(AnimatedTexture));
			if (at != null && at.IsFinished()) {
				Destroy (create_door);
				
				create_door_out = (GameObject)Instantiate(door_out, transform.position, Quaternion.identity);
			}
		}
		if (create_door_out != null) {
			AnimatedTexture at = (AnimatedTexture)create_door_out.GetComponentInChildren(typeof(AnimatedTexture));
			if (at != null && at.IsFinished()) {
				Destroy (create_door_out);
			}	
		}
		
		switch (current_state) {
		// Plays the disappearing animation, then goes straight to TELEPORT_OUT.
		case HeroAnimStates.TELEPORT_IN:
			if (create_hero_teleport_in == null) {
				create_hero_teleport_in = (GameObject)Instantiate(hero_teleport_in, transform.position, Quaternion.identity);
				create_hero_teleport_in.transform.parent = transform;
				Level.sound_control.PlaySound("magic_apply_teleport", girl_pos);
			}
			if (create_hero_teleport_in != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_teleport_in.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.TELEPORT_OUT;
					current_state = next_state;
				}
			}
			break;
		case HeroAnimStates.TELEPORT_OUT:
			// On the first frame of TELEPORT_OUT the hero moves to the target cell. Then the exit
			// portal opens and the reappearing animation starts, its textures waiting 0.3 before
			// they begin. When it finishes, the hero stands.
			if (create_hero_teleport_out == null) {
				TeleportHeroFinish();
				
				create_portal_teleport_out = (GameObject)Instantiate(portal_teleport_out, transform.position+teleport_portal_offset, Quaternion.identity);
				
				create_hero_teleport_out = (GameObject)Instantiate(hero_teleport_out, transform.position, Quaternion.identity);
				create_hero_teleport_out.transform.parent = transform;
				Component[] tmp = create_hero_teleport_out.GetComponentsInChildren<AnimatedTexture>();
				for (int i=0; i<tmp.Length; i++) {
					if (tmp[i] != null)
						((AnimatedTexture)tmp[i]).paused_before_start = 0.3f;
				}
			}
			if (create_hero_teleport_out != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_teleport_out.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.STAND;
					current_state = next_state;
				}
			}
			break;
		// Creating the standing prefab also marks the hero's cell as 1 in both pathfinding maps.
		case HeroAnimStates.STAND:
			if (create_hero_main == null) {
				create_hero_main = (GameObject)Instantiate(hero_main, transform.position, Quaternion.identity);
				create_hero_main.transform.parent = transform;
				create_hero_main.transform.localScale = transform.localScale;
				level.pathfinding_map[column, row] = 1;
				level.pathfinding_map_for_hero[column, row] = 1;
			}
			fps_acceleration = false;
			if (create_hero_main != null) {
				ChangeEmmisionColor emm = (ChangeEmmisionColor)create_hero_main.GetComponentInChildren(typeof(ChangeEmmisionColor));
				emm.OnePath = false;
				
				// With the cursor on the hero, the first hover waits until the highlight is fully
				// on. Later hovers repeat after over_pause_time, once the highlight is back to
				// standard.
				if (mouse_on_hero) {
					if (play_over) {
						over_pause_time -= Level.game_delta_time;
						if (over_pause_time <= 0 && emm.IsStandartTrue()) {
							next_state = HeroAnimStates.MOUSE_OVER;
							current_state = next_state;
							save_emission_color = emm.GetCurrentEmissionColor();
						}
					}
					else if (next_state == HeroAnimStates.MOUSE_OVER) {
						emm.OnMouseOverWithoutCollider();
						if (emm.IsEmissionTrue()) {
							current_state = next_state;
							save_emission_color = emm.GetCurrentEmissionColor();
						}
					}
				}
				else {
					// Moving the mouse while time is left restarts the idle timer. Once the timer
					// runs out, the first AnimatedTexture found under the hero is told to finish
					// its cycle. STAND_HOLD is then requested and a new timer starts.
					if (cur_time_for_hold > 0 && last_mouse_pos != Input.mousePosition) {
						last_mouse_pos = Input.mousePosition;
						cur_time_for_hold = Random.Range(random_animation_hold_time_min, random_animation_hold_time_max);
					}
					else {
						cur_time_for_hold -= Level.game_delta_time;
						if (cur_time_for_hold <= 0) {
							AnimatedTexture at = (AnimatedTexture) GetComponentInChildren(typeof(AnimatedTexture));
							at.WaitEnd = true;
							if (at.IsFinished()) {
								at.WaitEnd = false;
								next_state = HeroAnimStates.STAND_HOLD;
								cur_time_for_hold = Random.Range(random_animation_hold_time_min, random_animation_hold_time_max);
							}
						}
					}
				}
			}

			// Level.find_exit is consumed here. On pack 1 level 1 it is cleared without playing
			// the animation.
			if (Level.find_exit) {
				Level.find_exit = false;
				if (!(level.level_num == 1 && level.pack_num == 1))
					next_state = HeroAnimStates.FIND_EXIT;
			}
			
			// The see-under wait counts down only while the hero stands and is high enough on
			// screen.
			if (can_see_under) {
				wait_time_for_see_under_curr -= Level.game_delta_time;
				if (wait_time_for_see_under_curr <= 0f)
					next_state = HeroAnimStates.SEE_UNDER;
			}
			
			// Any request other than hover takes effect now. SELECT waits until select_pause falls
			// below zero.
			if (current_state != next_state) {
				if (next_state != HeroAnimStates.MOUSE_OVER) {
					play_over = false;
					if (next_state == HeroAnimStates.SELECT) {
						select_pause -= Level.game_delta_time;
						if (select_pause < 0) {
							current_state = next_state;
						}
					}
					else {
						current_state = next_state;
					}
				}
			}
			break;
		// After the look-down animation the hero stands again, with a new random wait between
		// wait_time_for_see_under_min and wait_time_for_see_under_max.
		case HeroAnimStates.SEE_UNDER:
			if (create_hero_see_under == null) {
				create_hero_see_under = (GameObject)Instantiate(hero_see_under, transform.position, Quaternion.identity);
				create_hero_see_under.transform.parent = transform;
			}
			if (create_hero_see_under != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_see_under.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.STAND;
					current_state = next_state;
					wait_time_for_see_under_curr = Random.Range(wait_time_for_see_under_min, wait_time_for_see_under_max);
				}
			}
			break;
		// A move request cuts the find-exit animation short; otherwise the hero stands once it
		// finishes.
		case HeroAnimStates.FIND_EXIT:
			if (create_hero_find_exit == null) {
				create_hero_find_exit = (GameObject)Instantiate(hero_find_exit, transform.position, Quaternion.identity);
				create_hero_find_exit.transform.parent = transform;
				Level.sound_control.PlaySound("hero_find_exit", girl_pos);
			}
			if (create_hero_find_exit != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_find_exit.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.STAND;
					current_state = next_state;
				}
				if (next_state == HeroAnimStates.MOVE) {
					current_state = next_state;
				}
			}
			break;
		// Creating the exit prefab hides the life bar, plays the exit sound, schedules the finish
		// effect after 0.5 seconds and tells Level the hero is in the exit door.
		case HeroAnimStates.EXIT:
			if (create_hero_exit == null) {
				create_hero_exit = (GameObject)Instantiate(hero_exit, transform.position, Quaternion.identity);
				create_hero_exit.transform.parent = transform;
				
				if (create_life_indicator != null) { // Скрываем полоску жизни, когда она появится
					foreach (FadeController fc in create_life_indicator.GetComponentsInChildren<FadeController>()) {
						fc.Hide(0);
					}
				}
				
				Level.sound_control.PlaySound("hero_exit", girl_pos);
				StartCoroutine(WaitAndStartFinishEffect(0.5f));
				
				Level.hero_in_exit_door = true;
			}
			if (create_hero_exit != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_exit.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					// With no case for NONE, the hero has no animation prefab from here on.
					next_state = HeroAnimStates.NONE;
					current_state = next_state;
				}
			}
			break;
		// Entry runs in steps. First the door-opening prefab plays. Then it is swapped for the
		// door itself. While the door plays, its textures pass frame 4 and the hero prefab
		// appears. When the hero prefab finishes, the hero stands.
		case HeroAnimStates.ENTER:
			if (create_hero_enter == null) {
				if (enter_state == 0) {
					if (create_door_in == null) {
						create_door_in = (GameObject)Instantiate(door_in, transform.position, Quaternion.identity);
						enter_state = 1;
					}
				}
				else if (enter_state == 1) {
					if (create_door_in != null) {
						AnimatedTexture at = (AnimatedTexture)create_door_in.GetComponentInChildren(typeof(AnimatedTexture));
						if (at != null && at.IsFinished()) {
							Destroy (create_door_in);

							// The door's Block is marked as the hero's door and disabled, and its
							// AnimationControls are disabled, so only its textures are driven from
							// here.
							create_door = (GameObject)Instantiate(door, transform.position, Quaternion.identity);
							Block block = (Block)create_door.GetComponent(typeof(Block));
							if (block != null) {
								block.hero_door = true;
								block.enabled = false;
							}
                            Component[] anims = create_door.GetComponentsInChildren(typeof(AnimationControl));
                            for (int i = 0; i < anims.Length; i++)
                            {
                                AnimationControl anim = (AnimationControl)anims[i];
                                anim.enabled = false;
                            }
                            enter_state = 2;
						}
					}
				}
				else if (enter_state == 2) {
					if (create_door != null) {
						Component[] texs = create_door.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<texs.Length; i++) {
							AnimatedTexture at = (AnimatedTexture)texs[i];
							// Each door texture that is not playing is started. The door-open
							// sound plays once, for the first texture.
							if (!at.IsPlaying()) {
								at.Play();
								if (i==0)
									Level.sound_control.PlaySound("door_open", girl_pos);
							}
							if (!at.loop) {
								// A non-looping 16-cell texture past frame 4 spawns the hero
								// prefab. enter_state returns to 0, and because create_hero_enter
								// is now set, this block is not entered again.
								if (at.total_cells == 16 && at.Frame > 4) {
									create_hero_enter = (GameObject)Instantiate(hero_enter, transform.position, Quaternion.identity);
									create_hero_enter.transform.parent = transform;
									enter_state = 0;
									if (i == 0) {
										Level.sound_control.PlaySound("hero_appear", girl_pos);
										Level.sound_control.PlaySound("door_close", girl_pos);
									}
								}
							}
						}
					}
				}
			}
			if (create_hero_enter != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_enter.GetComponentInChildren(typeof(AnimatedTexture));
				// Entry ends in STAND and starts the tutorial on the Level.
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.STAND;
					current_state = next_state;

					Tutorial t = (Tutorial)level.gameObject.GetComponent (typeof(Tutorial));
					t.start_tutorial = true;
				}
			}
			break;
		// Idle animation. Random.Range(2, 6) gives 2 to 5. A 2 plays a three-part pose change:
		// animation 1, then 2, then 1 reversed. A 3, 4 or 5 plays that single animation. Sounds
		// play only while the hero's viewport y is between 0 and 1.
		case HeroAnimStates.STAND_HOLD:
			if (create_hero_stand_hold == null) {
				create_hero_stand_hold = (GameObject)Instantiate(hero_stand_hold, transform.position, Quaternion.identity);
				create_hero_stand_hold.transform.parent = transform;
				int rand = Random.Range(2, 6);
				hold_anim_state = 1;
				Component[] anim = create_hero_stand_hold.GetComponentsInChildren(typeof(AnimationControl));
				for (int i=0; i<anim.Length; i++) {
					AnimationControl animcont = (AnimationControl)anim[i];
					if (rand == 2) { // замахнулась
						hold_anim_state = 1;
						animcont.SetAnimation(1);
					}
					else {
						hold_anim_state = 3;
						animcont.SetAnimation(rand);
					}
				}
				Vector3 position = Camera.mainCamera.WorldToViewportPoint(girl_pos);
				if ((position.y >= 0) && (position.y <= 1)) {
					if (rand == 2) {
						Level.sound_control.PlaySound("hero_hold_change_pose", girl_pos);
					}
					else if (rand == 3) {
						Level.sound_control.PlaySound("hero_hold_look_round", girl_pos);
					}
					else if (rand == 4) {
						Level.sound_control.PlaySound("hero_hold_look_round", girl_pos);
					}
					else if (rand == 5) {
						Level.sound_control.PlaySound("hero_hold_wave_wand", girl_pos);
					}
				}
				fps_acceleration = false;
			}
			
			if (create_hero_stand_hold != null) {
				// A pending move sets level.pause_for_rotate. It is cleared at the end of
				// ROTATE_IN_AIR or when MOVE starts.
				if (next_state == HeroAnimStates.MOVE) {
					level.pause_for_rotate = true;
				}
				AnimationControl at = (AnimationControl)create_hero_stand_hold.GetComponentInChildren(typeof(AnimationControl));
				if (at.IsCurrentAnimationFinished()) {
					if (hold_anim_state == 1) {
						hold_anim_state++;
						Component[] anim = create_hero_stand_hold.GetComponentsInChildren(typeof(AnimationControl));
						for (int i=0; i<anim.Length; i++) {
							AnimationControl animcont = (AnimationControl)anim[i];
							animcont.SetAnimation(2);
						}
					}
					else if (hold_anim_state == 2) {
						hold_anim_state++;
						Component[] at3 = create_hero_stand_hold.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<at3.Length; i++) {
							((AnimatedTexture)at3[i]).reverse = true;
						}
						Component[] anim = create_hero_stand_hold.GetComponentsInChildren(typeof(AnimationControl));
						for (int i=0; i<anim.Length; i++) {
							AnimationControl animcont = (AnimationControl)anim[i];
							animcont.SetAnimation(1);
						}
						Level.sound_control.PlaySound("hero_hold_change_pose_back", girl_pos);
					}
					else if (hold_anim_state == 3) {
						// At the end of the idle animation, a plain STAND_HOLD request becomes
						// STAND. A move request goes through ROTATE_IN_AIR first.
						if (next_state == HeroAnimStates.STAND_HOLD)
							next_state = HeroAnimStates.STAND;
						
						if (next_state == HeroAnimStates.MOVE) {
							current_state = HeroAnimStates.ROTATE_IN_AIR;
						}
						else {
							current_state = next_state;
						}
					}
					
					// While a select or move is waiting, the rest of the idle animation plays six
					// times faster.
					if (next_state == HeroAnimStates.SELECT || next_state == HeroAnimStates.MOVE) {
						if (!fps_acceleration) {
							Component[] at3 = create_hero_stand_hold.GetComponentsInChildren(typeof(AnimatedTexture));
							for (int i=0; i<at3.Length; i++) {
								((AnimatedTexture)at3[i]).fps *= 6;
							}
							fps_acceleration = true;
						}
					}
				}
			}
			break;
		// Hover: Random.Range(1, 4) picks animation 1, 2 or 3, each with its own sound. play_over
		// is set only if the cursor is still on the hero, which lets STAND repeat the hover later.
		case HeroAnimStates.MOUSE_OVER:
			if (create_hero_over == null) {
				create_hero_over = (GameObject)Instantiate(hero_over, transform.position, Quaternion.identity);
				create_hero_over.transform.parent = transform;
				if (mouse_on_hero)
					play_over = true;
				over_pause_time = Random.Range(2, 4);
				Component[] anim = create_hero_over.GetComponentsInChildren(typeof(AnimationControl));
				int rand = Random.Range(1, 4);
				for (int i=0; i<anim.Length; i++) {
					AnimationControl animcont = (AnimationControl)anim[i];
					animcont.SetAnimation(rand);
				}
				if (rand == 1) {
					Level.sound_control.PlaySound("hero_over_confuse", girl_pos);
				}
				else if (rand == 2) {
					Level.sound_control.PlaySound("hero_over_laugh", girl_pos);
				}
				else if (rand == 3) {
					Level.sound_control.PlaySound("hero_hold_wave_wand", girl_pos);
				}
				fps_acceleration = false;
				
				ChangeEmmisionColor emm = (ChangeEmmisionColor)create_hero_over.GetComponentInChildren(typeof(ChangeEmmisionColor));
				if (emm != null) {
					emm.emission_color = save_emission_color;
					emm.SetCurrentColorToEmission();
				}
			}
			if (create_hero_over != null) {
				if (next_state == HeroAnimStates.MOVE) {
					level.pause_for_rotate = true;
				}
				AnimatedTexture at = (AnimatedTexture)create_hero_over.GetComponentInChildren(typeof(AnimatedTexture));
				if (at.IsFinished()) {
					// Hover ends in STAND unless another state was requested. A move goes through
					// ROTATE_IN_AIR.
					if (next_state == HeroAnimStates.MOUSE_OVER || next_state == HeroAnimStates.STAND) {
						next_state = HeroAnimStates.STAND;
					}
					
					if (next_state == HeroAnimStates.MOVE) {
						current_state = HeroAnimStates.ROTATE_IN_AIR;
					}
					else {
						current_state = next_state;
					}
				}
				
				if (next_state == HeroAnimStates.SELECT || next_state == HeroAnimStates.MOVE) {
					if (!fps_acceleration) {
						Component[] at1 = create_hero_over.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<at1.Length; i++) {
							((AnimatedTexture)at1[i]).fps *= 6;
						}
						fps_acceleration = true;
					}
				}
			}
			break;
		// Press animation: 1 or 3 leads to 2. Animation 2 replays itself or, with
		// random_animation_3_press_percent chance, switches to 3.
		case HeroAnimStates.SELECT:
			if (create_hero_press == null) {
				create_hero_press = (GameObject)Instantiate(hero_press, transform.position, Quaternion.identity);
				create_hero_press.transform.parent = transform;
				Level.sound_control.PlaySound("hero_select", girl_pos);
				Component[] anim = create_hero_press.GetComponentsInChildren(typeof(AnimationControl));
				for (int i=0; i<anim.Length; i++) {
					AnimationControl animcont = (AnimationControl)anim[i];
					animcont.SetAnimation(1);
				}
				
				fps_acceleration = false;
			}
			if (create_hero_press != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_press.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					AnimationControl ac = (AnimationControl)create_hero_press.GetComponentInChildren(typeof(AnimationControl));
					if (ac.GetAnimationNum() == 1 || ac.GetAnimationNum() == 3) {
						Component[] anim = create_hero_press.GetComponentsInChildren(typeof(AnimationControl));
						for (int i=0; i<anim.Length; i++) {
							AnimationControl animcont = (AnimationControl)anim[i];
							animcont.SetAnimation(2);
						}
					}
					else if (ac.GetAnimationNum() == 2) {
						if (Random.Range(0, 100) < random_animation_3_press_percent) {
							Component[] anim = create_hero_press.GetComponentsInChildren(typeof(AnimationControl));
							for (int i=0; i<anim.Length; i++) {
								AnimationControl animcont = (AnimationControl)anim[i];
								animcont.SetAnimation(3);
							}
						}
						else {
							at.Play();
						}
					}
				}
			}
			
			// && binds tighter than ||. A turn request, or any request other than SELECT and MOVE,
			// ends the selection through DESELECT with animation 1. MOVE goes through
			// ROTATE_IN_AIR and pauses the Level for the turn.
			if (next_state == HeroAnimStates.ROTATE_IN_LAND || next_state != HeroAnimStates.SELECT && next_state != HeroAnimStates.MOVE) {
				current_state = HeroAnimStates.DESELECT;
				deselect_anim = 1;
			}
			else if (next_state == HeroAnimStates.MOVE) {
				level.pause_for_rotate = true;
				current_state = HeroAnimStates.ROTATE_IN_AIR;
			}
			else {
				current_state = next_state;
			}
			break;
		// Turn before walking. Creating the prefab calls MoveHero once, so move_direction is
		// known, and then the turn's frames are set by direction. Directions 5 to 8 keep the
		// prefab's own settings. Direction 2 plays in two legs: 4 cells from 26, then 7 cells from
		// 0.
		case HeroAnimStates.ROTATE_IN_AIR:
			if (create_hero_rotate_in_air == null) {
				create_hero_rotate_in_air = (GameObject)Instantiate(hero_rotate_in_air, transform.position, Quaternion.identity);
				create_hero_rotate_in_air.transform.parent = transform;
				MoveHero();
				Component[] at = create_hero_rotate_in_air.GetComponentsInChildren(typeof(AnimatedTexture));
				for (int i=0; i<at.Length; i++) {
					AnimatedTexture animtext = (AnimatedTexture)at[i];
					switch (move_direction) {
						case 1:	// down
							animtext.start_frame = 26;
							animtext.total_cells = 4;
							anim_throught_zero = false;
							break;
						case 2:	// left
							animtext.start_frame = 26;
							animtext.total_cells = 4;
							anim_throught_zero = true;
							start_frame_2 = 0;
							frame_count_2 = 7;
							reverse_2 = false;
							break;
						case 3:	// up
							animtext.start_frame = 14;
							animtext.reverse = true;
							animtext.total_cells = 12;
							anim_throught_zero = false;
							break;
						case 4:	// rigth
							animtext.start_frame = 22;
							animtext.reverse = true;
							animtext.total_cells = 4;
							anim_throught_zero = false;
							break;
					}
					animtext.Play();
				}
			}
			if (create_hero_rotate_in_air != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_rotate_in_air.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					// When the first leg of a split turn finishes, the second leg is set up and
					// played. Otherwise the requested state starts and the Level's rotate pause is
					// cleared.
					if (anim_throught_zero) {
						anim_throught_zero = false;
						Component[] at1 = create_hero_rotate_in_air.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<at1.Length; i++) {
							at = (AnimatedTexture)at1[i];
							if (at != null) {
								at.start_frame = start_frame_2;
								at.total_cells = frame_count_2;
								at.reverse = reverse_2;
								at.Play();
							}
						}
					}
					else {
						current_state = next_state;
						level.pause_for_rotate = false;
					}
				}
			}
			break;
		case HeroAnimStates.ROTATE_IN_LAND:
			if (create_hero_rotate_in_land == null) {
				create_hero_rotate_in_land = (GameObject)Instantiate(hero_rotate_in_land, transform.position, Quaternion.identity);
				create_hero_rotate_in_land.transform.parent = transform;
			}
			if (new_rotate) { // только при установки нового поворота
				Component[] at = create_hero_rotate_in_land.GetComponentsInChildren(typeof(AnimatedTexture));
				for (int i = 0; i < at.Length; i++) {
					AnimatedTexture animtext = (AnimatedTexture)at[i];
					
					int firstdir_frame = last_rotate_direction_frame; // брезка для всех анимаций. берем конечный фрейм как стартовый. если с 0 до последнего ничего делать не нужно
					int lastdir_frame = GetRotateFrameFromDirection(rotate_direction);
					// The strip has 40 frames. A gap of at most 20 turns directly; a larger gap
					// goes the short way through frame 0 in two legs. From 10 to 25: one leg of 15
					// cells from 10, forward. From 5 to 35: 5 cells from 0 reversed, then 5 cells
					// from 35 reversed.
					if (firstdir_frame < lastdir_frame) { // стартовый меньше конечного
						if (lastdir_frame - firstdir_frame <= 20) { // если разность меньше чем половина круга
							animtext.start_frame = firstdir_frame;
							animtext.total_cells = lastdir_frame - firstdir_frame;
							animtext.reverse = false;
							anim_throught_zero = false;
						}
						else { // если разность больше чем половина круга
							animtext.start_frame = 0;
							animtext.total_cells = firstdir_frame;
							animtext.reverse = true;
							anim_throught_zero = true;
							start_frame_2 = lastdir_frame;
							frame_count_2 = 40 - lastdir_frame;
							reverse_2 = true;
						}
					}
					// From 35 to 5: 5 cells from 35 forward, then 5 cells from 0. From 25 to 10:
					// one leg of 15 cells from 10, reversed.
					if (firstdir_frame >= lastdir_frame) { // стартовый не меньше конечного
						if (firstdir_frame - lastdir_frame <= 20) { // если разность меньше чем половина круга
							animtext.start_frame = lastdir_frame;
							animtext.total_cells = firstdir_frame - lastdir_frame;
							animtext.reverse = true;
							anim_throught_zero = false;
						}
						else { // если разность больше чем половина круга
							animtext.start_frame = firstdir_frame;
							animtext.total_cells = 40 - firstdir_frame;
							animtext.reverse = false;
							anim_throught_zero = true;
							start_frame_2 = 0;
							frame_count_2 = lastdir_frame;
							reverse_2 = false;
						}
					}
					// A second leg with no cells is dropped. For example, from 30 to 0 plays 10
					// cells from 30, and the second leg would have 0 cells.
					if (frame_count_2 == 0) {
						anim_throught_zero = false;
					}
					animtext.Play();
					new_rotate = false;
				}
			}
			if (create_hero_rotate_in_land != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_rotate_in_land.GetComponentInChildren(typeof(AnimatedTexture));
				// The frame shown is saved every frame, so an interrupted turn continues from
				// where it stopped.
				last_rotate_direction_frame = at.TextureFrame();
				if (at != null && at.IsFinished()) {
					if (anim_throught_zero) { // если посреди вращения проходит через нулевой фрейм, то делаем второй фрейм
						anim_throught_zero = false;
						Component[] at1 = create_hero_rotate_in_land.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<at1.Length; i++) {
							at = (AnimatedTexture)at1[i];
							if (at != null) {
								at.start_frame = start_frame_2;
								at.total_cells = frame_count_2;
								at.reverse = reverse_2;
								at.Play();
							}
						}
					}
					else {
						SetStateAfterRotate();
					}
				}
			}
			break;
		// Turns back from rotate_direction to frame 0, then stands. Direction 7 (frame 30) plays
		// 10 cells from 30 forward. Direction 1 (frame 5) plays 5 cells from 0 reversed. Direction
		// 8 plays one cell.
		case HeroAnimStates.ROTATE_ZERO_IN_LAND:
			if (create_hero_rotate_in_land == null) {
				create_hero_rotate_in_land = (GameObject)Instantiate(hero_rotate_in_land, transform.position, Quaternion.identity);
				create_hero_rotate_in_land.transform.parent = transform;
				Component[] at = create_hero_rotate_in_land.GetComponentsInChildren(typeof(AnimatedTexture));
				for (int i = 0; i < at.Length; i++) {
					AnimatedTexture animtext = (AnimatedTexture)at[i];
					if (animtext != null) {
						switch (rotate_direction) {
							case 1:
								animtext.start_frame = 0;
								animtext.reverse = true;
								animtext.total_cells = 5;
								break;
							case 2:
								animtext.start_frame = 0;
								animtext.reverse = true;
								animtext.total_cells = 15;
								break;
							case 3:
								animtext.start_frame = 25;
								animtext.total_cells = 15;
								break;
							case 4:
								animtext.start_frame = 35;
								animtext.total_cells = 5;
								break;
							case 5:
								animtext.start_frame = 0;
								animtext.total_cells = 10;
								animtext.reverse = true;	
								break;
							case 6:
								animtext.start_frame = 20;
								animtext.reverse = false;
								animtext.total_cells = 20;	
								break;
							case 7:
								animtext.start_frame = 30;
								animtext.reverse = false;
								animtext.total_cells = 10;	
								break;
							case 8:
								animtext.start_frame = 0;
								animtext.reverse = false;
								animtext.total_cells = 1;	
								break;
						}
						animtext.Play();
					}
				}
				last_rotate_direction_frame = 0;
			}
			if (create_hero_rotate_in_land != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_rotate_in_land.GetComponentInChildren(typeof(AnimatedTexture));
				if (at != null && at.IsFinished()) {
					next_state = HeroAnimStates.STAND;
					current_state = HeroAnimStates.STAND;
					
					if (next_state == HeroAnimStates.ROTATE_IN_LAND)
						next_state = current_state;
				}
			}
			break;
		// Grabbing a block. Directions 1 to 4 use animations 1, 3, 5, 7 and directions 5 to 8 use
		// 2, 4, 6, 8. SELECT_BLOCK_STAND and MOVE_BLOCK use the same table.
		case HeroAnimStates.SELECT_BLOCK:
			if (create_hero_select_block == null) {
				need_play_select = false;
				pause_after_move_block = false;
				
				create_hero_select_block = (GameObject)Instantiate(hero_select_block, transform.position, Quaternion.identity);
				create_hero_select_block.transform.parent = transform;

				Component[] at = create_hero_select_block.GetComponentsInChildren(typeof(AnimationControl));
				for (int i = 0; i < at.Length; i++) {
					AnimationControl animcontrol = (AnimationControl)at[i];
					if (animcontrol) {
						switch (rotate_direction) {
							case 1: animcontrol.SetAnimation (1); break;
							case 2: animcontrol.SetAnimation (3); break;
							case 3: animcontrol.SetAnimation (5); break;
							case 4: animcontrol.SetAnimation (7); break;
							
							case 5: animcontrol.SetAnimation (2); break;
							case 6: animcontrol.SetAnimation (4); break;
							case 7: animcontrol.SetAnimation (6); break;
							case 8: animcontrol.SetAnimation (8); break;
						}
					}
				}
				last_rotate_direction_frame = GetRotateFrameFromDirection(rotate_direction);
			}
			// Any request other than the block states or a new turn sends the hero turning back to
			// frame 0.
			if (next_state != HeroAnimStates.SELECT_BLOCK_STAND && next_state != HeroAnimStates.SELECT_BLOCK && next_state != HeroAnimStates.ROTATE_IN_LAND && next_state != HeroAnimStates.MOVE_BLOCK) {
				current_state = HeroAnimStates.ROTATE_ZERO_IN_LAND;
				last_rotate_direction_frame = 0;
			}
			if (next_state == HeroAnimStates.ROTATE_IN_LAND || next_state == HeroAnimStates.MOVE_BLOCK) {
				current_state = next_state;
			}
			if (create_hero_select_block != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_select_block.GetComponentInChildren(typeof(AnimatedTexture));
				// After the grab animation, the hero waits over the block.
				if (at.IsFinished()) {
					if (next_state == HeroAnimStates.SELECT_BLOCK || next_state == HeroAnimStates.SELECT_BLOCK_STAND) {
						next_state = HeroAnimStates.SELECT_BLOCK_STAND;
						current_state = next_state;
					}
				}
			}
			break;
		case HeroAnimStates.SELECT_BLOCK_STAND:
			if (create_hero_select_block_stand == null) {
				create_hero_select_block_stand = (GameObject)Instantiate(hero_select_block_stand, transform.position, Quaternion.identity);
				create_hero_select_block_stand.transform.parent = transform;
				
				Component[] at = create_hero_select_block_stand.GetComponentsInChildren(typeof(AnimationControl));
				for (int i = 0; i < at.Length; i++) {
					AnimationControl animcontrol = (AnimationControl)at[i];
					if (animcontrol) {
						switch (rotate_direction) {
							case 1: animcontrol.SetAnimation (1); break;
							case 2: animcontrol.SetAnimation (3); break;
							case 3: animcontrol.SetAnimation (5); break;
							case 4: animcontrol.SetAnimation (7); break;
							
							case 5: animcontrol.SetAnimation (2); break;
							case 6: animcontrol.SetAnimation (4); break;
							case 7: animcontrol.SetAnimation (6); break;
							case 8: animcontrol.SetAnimation (8); break;
						}
					}
				}
				last_rotate_direction_frame = GetRotateFrameFromDirection(rotate_direction);
			}
			// During the wait after a push or magic, the countdown running out or Level.find_exit
			// sends the hero back to frame 0. A request outside the three listed states does so at
			// once.
			if (pause_after_move_block || pause_after_magic) {
				curr_pause_after_block_move_time -= Level.game_delta_time;
				if (curr_pause_after_block_move_time <= 0 || Level.find_exit) {
					next_state = HeroAnimStates.ROTATE_ZERO_IN_LAND;
					current_state = HeroAnimStates.ROTATE_ZERO_IN_LAND;
					last_rotate_direction_frame = 0;
					pause_after_move_block = false;
					pause_after_magic = false;
					curr_pause_after_block_move_time = pause_after_block_move_time;
				}
				
				if (next_state != HeroAnimStates.SELECT_BLOCK_STAND && next_state != HeroAnimStates.ROTATE_IN_LAND && next_state != HeroAnimStates.SELECT_BLOCK) {
					current_state = HeroAnimStates.ROTATE_ZERO_IN_LAND;
					last_rotate_direction_frame = 0;
				}
				else {
					current_state = next_state;
				}
			}
			else {
				if (next_state != HeroAnimStates.SELECT_BLOCK_STAND && next_state != HeroAnimStates.ROTATE_IN_LAND && next_state != HeroAnimStates.MOVE_BLOCK) {
					current_state = HeroAnimStates.ROTATE_ZERO_IN_LAND;
					last_rotate_direction_frame = 0;
				}
				if (next_state == HeroAnimStates.ROTATE_IN_LAND || next_state == HeroAnimStates.MOVE_BLOCK) {
					current_state = next_state;
				}
			}
			break;
		// Pushing the block. When the push finishes, a pending MOVE starts; otherwise the hero
		// waits over the block. Either way the after-push wait is started.
		case HeroAnimStates.MOVE_BLOCK:
			if (create_hero_move_block == null) {
				create_hero_move_block = (GameObject)Instantiate(hero_move_block, transform.position, Quaternion.identity);
				create_hero_move_block.transform.parent = transform;
				Component[] at = create_hero_move_block.GetComponentsInChildren(typeof(AnimationControl));
				for (int i = 0; i < at.Length; i++) {
					AnimationControl animcontrol = (AnimationControl)at[i];
					if (animcontrol) {
						switch (rotate_direction) {
							case 1: animcontrol.SetAnimation (1); break;
							case 2: animcontrol.SetAnimation (3); break;
							case 3: animcontrol.SetAnimation (5); break;
							case 4: animcontrol.SetAnimation (7); break;
							
							case 5: animcontrol.SetAnimation (2); break;
							case 6: animcontrol.SetAnimation (4); break;
							case 7: animcontrol.SetAnimation (6); break;
							case 8: animcontrol.SetAnimation (8); break;
						}
					}
				}
				
				fps_acceleration = false;
			}
			
			if (next_state == HeroAnimStates.MOVE) {
				level.pause_for_rotate = true;
			}
			
			if (create_hero_move_block != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_move_block.GetComponentInChildren(typeof(AnimatedTexture));
				
				if (next_state == HeroAnimStates.MOVE) {
					if (!fps_acceleration) {
						Component[] at2 = create_hero_move_block.GetComponentsInChildren(typeof(AnimatedTexture));
						for (int i=0; i<at2.Length; i++) {
							((AnimatedTexture)at2[i]).fps *= 6;
						}
						fps_acceleration = true;
					}
				}
				if (at != null && at.IsFinished()) {
					if (next_state == HeroAnimStates.MOVE) {
						current_state = next_state;
					}
					else {
						next_state = HeroAnimStates.SELECT_BLOCK_STAND;
						current_state = HeroAnimStates.SELECT_BLOCK_STAND;
					}
					
					pause_after_move_block = true;
					curr_pause_after_block_move_time = pause_after_block_move_time;
				}
			}
			break;
		// Walking: the prefab plays while MoveHero moves girl_pos. When heading for the exit, the
		// state changes only within 0.3 of the end or when the hero stops moving. Otherwise
		// DESELECT starts under start_deselect_in_move from the end, or when moving stops.
		case HeroAnimStates.MOVE:
			if (create_hero_move == null) {
				create_hero_move = (GameObject)Instantiate(hero_move, transform.position, Quaternion.identity);
				create_hero_move.transform.parent = transform;
				Level.sound_control.PlaySound("hero_move", girl_pos, transform);
				level.pause_for_rotate = false;
			}
						
			if (hero_move_to_exit || hero_in_exit) {
					if (distance_to_finish < 0.3f || level.moving_object == null) {
						current_state = next_state;
					}
			}
			else if ((distance_to_finish < start_deselect_in_move && distance_to_finish >= 0) || level.moving_object == null) {
				next_state = HeroAnimStates.DESELECT;
				// When the move prefab has a MoveHero component, the deselect animation follows
				// the last direction; direction 3, for example, gives animation 4. Without one,
				// animation 1 is used.
				MoveHero movhero = (MoveHero)create_hero_move.GetComponentInChildren(typeof(MoveHero));
				if (movhero != null) {
					deselect_anim = move_direction + 1;
				}
				else {
					deselect_anim = 1;
				}
				current_state = next_state;
			}
			
			break;
		// Once past deselect_start_frame, the deselect effect spawns once, with a small shake when
		// the hero is big. When the animation finishes, fps is reset and the hero stands, unless a
		// turn was requested.
		case HeroAnimStates.DESELECT:
			if (create_hero_deselect == null) {
				create_hero_deselect = (GameObject)Instantiate(hero_deselect, transform.position, Quaternion.identity);
				create_hero_deselect.transform.parent = transform;
				create_hero_deselect.transform.localScale = transform.localScale;
				Level.sound_control.PlaySound("hero_deselect", girl_pos);
				deselect_effect_start = false;
				
				Component[] at = create_hero_deselect.GetComponentsInChildren(typeof(AnimationControl));
				for (int i = 0; i < at.Length; i++) {
					AnimationControl animcontrol = (AnimationControl)at[i];
					if (animcontrol != null) {
						animcontrol.SetAnimation(deselect_anim);
					}
				}
			}

			if (create_hero_deselect != null) {
				AnimatedTexture at = (AnimatedTexture)create_hero_deselect.GetComponentInChildren(typeof(AnimatedTexture));
				if (!at.IsPlaying()) {
					at.Play();
				}
				if (at.IsFinished()) {
					SetStaticAnimSpeed(false);
					if (next_state != HeroAnimStates.ROTATE_IN_LAND) {
						next_state = HeroAnimStates.STAND;
					}
					current_state = next_state;
				}
				
				if (!deselect_effect_start && at.Frame > deselect_start_frame) {
					if (BigGirl) {
						level.SmallShake(1);
					}
					deselect_effect_start = true;
					GameObject tmp = (GameObject)Instantiate(deselect_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
					tmp.transform.Rotate(new Vector3(270, 0, 0));
				}
			}
			break;
		}

		if (log) {
			UpdateScale();
		}
	}
	
	/// <summary>
	/// Forces DESELECT at once, without waiting for the current animation.
	/// </summary>
	public override void SetDeselectState () {
		next_state = HeroAnimStates.DESELECT;
		current_state = HeroAnimStates.DESELECT;
	}
	
	/// <summary>
	/// Picks the state after a finished turn. For a pure rotation, a different pending request
	/// wins. Otherwise the hero grabs with SELECT_BLOCK when need_play_select is set, or waits with
	/// SELECT_BLOCK_STAND. For a block action, next_state_move_block chooses MOVE_BLOCK or
	/// SELECT_BLOCK.
	/// </summary>
	private void SetStateAfterRotate() {
		if (only_rotate_hero) {
			if (next_state != HeroAnimStates.ROTATE_IN_LAND) {
				current_state = next_state;
			}
			else {
				if (need_play_select) {
					next_state = HeroAnimStates.SELECT_BLOCK;
				}
				else {
					next_state = HeroAnimStates.SELECT_BLOCK_STAND;
				}
				current_state = next_state;
			}
		}
		else {
			if (next_state_move_block) {
				current_state = HeroAnimStates.MOVE_BLOCK;
			}
			else {
				current_state = HeroAnimStates.SELECT_BLOCK;
				if (next_state == HeroAnimStates.ROTATE_IN_LAND) {
					next_state = HeroAnimStates.SELECT_BLOCK;
				}
			}
		}
	}
	
	private void SetStaticAnim(int num_anim){
		for (int i = 0; i < anim_controls.Length;i++){
			AnimationControl animcontrol = (AnimationControl)anim_controls[i];
			animcontrol.SetAnimation(num_anim);
		}
	}
	
	/// <summary>
	/// With fast set, each cached texture runs at three times its starting fps; otherwise the
	/// starting fps is restored. Because it reads anim_fps from Start, repeated calls do not
	/// compound.
	/// </summary>
	private void SetStaticAnimSpeed(bool fast){
		for (int i = 0; i < animated_texture.Length;i++){
			if (fast)
				((AnimatedTexture)animated_texture[i]).fps = anim_fps[i]*3;
			else
				((AnimatedTexture)animated_texture[i]).fps = anim_fps[i];
		}
	}
	
	/// <summary>
	/// Each direction sits 5 frames apart on the 40-frame strip: 8→0, 1→5, 5→10, 2→15, 6→20, 3→25,
	/// 7→30, 4→35. Unknown codes give 0.
	/// </summary>
	private int GetRotateFrameFromDirection(int dir) {
		int st_frame = 0;
		switch (dir) {
		case 1:
			st_frame = 5;
			break;
		case 2:
			st_frame = 15;
			break;
		case 3:
			st_frame = 25;
			break;
		case 4:
			st_frame = 35;
			break;
		case 5:
			st_frame = 10;
			break;
		case 6:
			st_frame = 20;
			break;
		case 7:
			st_frame = 30;
			break;
		case 8:
			st_frame = 0;
			break;
		}
		return st_frame;
	}
	
	/// <summary>
	/// Creates the life bar as a child of the hero and refills life to max_life.
	/// </summary>
	public void CreateLifeIndicator() { // создаем индикатор жизни
		create_life_indicator = (GameObject)Instantiate(life_indicator, transform.position, Quaternion.identity);
		curr_life = max_life;
		create_life_indicator.transform.parent = transform;
	}
	
	// Проверка заклинания нексуса и увеличение, уменьшение героя
	public void CheckForNexusMagic () {
		// Pack 1 levels 2 and 5 shrink the hero, and level 7 enlarges it. UpdateScale then
		// animates the change.
		if (level.pack_num == 1) {
			if (level.level_num == 2 || level.level_num == 5) { // мелкий, когда хватает самоцвет
				SmallGirl = true;
			}
		}
		if (level.pack_num == 1) {
			if (level.level_num == 7) { // увеличение 7
				BigGirl = true;
			}
		}
	}
	
	/// <summary>
	/// Does nothing without a life bar. Example: with max 100 and life 100, a part of 30 leaves 70,
	/// shown as 70 percent. Life never goes below 0. At 0 the lose dialog starts and the Level
	/// restarts; if character 250 exists, a sound plays at it after 0.5.
	/// </summary>
	public void TakePartOfLife (float part) { // отнимаем часть жизни
		if (create_life_indicator != null) {
			curr_life -= part;
			if (curr_life <= 0)
				curr_life = 0;

			LifeIndicator li = (LifeIndicator)create_life_indicator.GetComponentInChildren(typeof(LifeIndicator));
			if (li != null) {
				li.LifePercent = curr_life*100/max_life;
			}
			
			if (curr_life <= 0) {
				Level.sound_control.PlaySound("hero_gameover", girl_pos);
				Character n = level.FindCharacter(250);
				if (n != null) {
					StartCoroutine(WaitAndPlaySound(0.5f, "nexus_win", n.transform.position));
				}
				level.StartDialog(Level.DilaogLogic.FIGHT_LOSE);
				level.restart = true;
			}
			else {
				Level.sound_control.PlaySound("hero_injury", girl_pos);
			}
		}
	}
	
	/// <summary>
	/// Plays the injury sound after 0.4 seconds. Invoke finds PiskInvoke by its name as a string.
	/// </summary>
	public void Pisk () {
		Invoke ("PiskInvoke", 0.4f);
	}
	
	private void PiskInvoke() {
		Level.sound_control.PlaySound("hero_injury", girl_pos);
	}
	

	
	public override void Impuls(int _column, int _row) { // перемещение с появлением-исчезновением
		impuls = true;
		
		finish_pos = new Vector3 (CalcPosX(_column), 0, CalcPosY(_row));
		appear_start_pos = girl_pos;
		appear_time = 0;

		// Frees the old cell and marks the target in both maps at once. column and row jump to the
		// target before the arc starts.
		level.pathfinding_map[column, row] = 0;
		level.pathfinding_map_for_hero[column, row] = 0;

		level.pathfinding_map[_column, _row] = 1;
		level.pathfinding_map_for_hero[_column, _row] = 1;
		column = _column;
		row = _row;
		
		// Outside pack 1, a target lower on screen than the start by more than a pixel sets
		// hole_up, and a higher one sets hole_down. Update clears both when the arc lands.
		Vector3 hole = Camera.mainCamera.WorldToScreenPoint(girl_pos);
		Vector3 hole2 = Camera.mainCamera.WorldToScreenPoint(new Vector3(CalcPosX(_column), 0, CalcPosY(_row)));
		if (level.pack_num != 1) {
			if (hole.y-1 > hole2.y) {
				Level.hole_up = true;
			}
			if (hole.y < hole2.y-1) {
				Level.hole_down = true;
			}
		}
		
		if (level.impuls_effect != null) {
			create_impuls_effect = (GameObject)Instantiate(level.impuls_effect, transform.position, Quaternion.identity);
			create_impuls_effect.transform.parent = transform;
		}
		
		if(level.magic_impuls_effect != null)
		{
			GameObject mif = (GameObject)Instantiate(level.magic_impuls_effect, transform.position, Quaternion.identity);
		}
	}
	
	// Появление-исчезновение героя
	
	public void SetTransparencyHero(bool is_transparency, float transparency, float speed_appear, float speed_disappear, float begin_speed) {
		// Fading out runs as a coroutine that first waits for a pending select to show; fading in
		// happens at once. hero_tr keeps the latest request, so a fade-in before the coroutine
		// resumes cancels the fade-out.
		if (is_transparency) {
			hero_tr = true;
			StartCoroutine (SetTransparencyHeroTrue(transparency, speed_disappear, begin_speed));
		}
		else {
			hero_tr = false;
			SetTransparencyHeroFalse(transparency, speed_appear, begin_speed);
		}
	}
	
	private System.Collections.IEnumerator SetTransparencyHeroTrue(float transparency, float speed_disappear, float begin_speed) {
		// Waits while the hero is selected but the press prefab is not yet showing in SELECT.
		while (level.selected_object == gameObject && (current_state != HeroAnimStates.SELECT || create_hero_press == null))
			yield return null;
		
		if (hero_tr) {
			foreach(FadeObject fo in GetComponentsInChildren(typeof(FadeObject))) {
				if (fo != null) {
					fo.maximum = 1;
					fo.minimum = transparency;
					fo.speed = speed_disappear;
					fo.Play();
				}
			}
			
			// A pressed hero on animation 1 switches to 2 or, by chance, to 3, and the press
			// animation loops while the hero is faded.
			if (current_state == HeroAnimStates.SELECT && create_hero_press != null) {
				AnimationControl tmp_ac = (AnimationControl)create_hero_press.GetComponentInChildren(typeof(AnimationControl)); // если нажатая, то стартуем анимацию движения слегка
				if (tmp_ac.GetAnimationNum() == 1) {
					if (Random.Range(0, 100) < random_animation_3_press_percent) {
						tmp_ac.SetAnimation(3);
					}
					else {
						tmp_ac.SetAnimation(2);
					}
				}
				AnimatedTexture at = (AnimatedTexture)create_hero_press.GetComponentInChildren(typeof(AnimatedTexture));
				at.loop = true;
			}
			
			// The collider is switched off, so the faded hero takes no mouse events until
			// SetTransparencyHeroFalse turns it back on.
			if (collider != null) {
				collider.active = false;
			}
		}
	}
	
	private void SetTransparencyHeroFalse(float transparency, float speed_appear, float begin_speed) {
		foreach(FadeObject fo in GetComponentsInChildren(typeof(FadeObject))) {
			if (fo != null) {
				fo.maximum = transparency;
				fo.minimum = 1;
				fo.speed = speed_appear;
				fo.CheckEndAndSetMinMaxSpeed(0f, 1f, begin_speed);
				fo.Play();
			}
		}
		
		if (collider != null) {
			collider.active = true;
		}
		
		// Stops the looping that was set on the press animation during the fade-out.
		if (create_hero_press != null && current_state == HeroAnimStates.SELECT) {
			AnimatedTexture at = (AnimatedTexture)create_hero_press.GetComponentInChildren(typeof(AnimatedTexture));
			at.loop = false;
		}
	}
	
	/// <summary>
	/// ShowFairy, HideFairy and CheckFairyInGame all go through the Fairy component of the fairy
	/// made in Start. Without that fairy they do nothing or return false.
	/// </summary>
	public void ShowFairy(Vector3 _pos) {
		if (create_fairy != null) {
			Fairy f = (Fairy)create_fairy.GetComponent (typeof(Fairy));
			if (f != null) {
				f.ComeIn(_pos);
			}
		}
	}
	
	public void HideFairy() {
		if (fairy != null && create_fairy != null) {
			Fairy f = (Fairy)create_fairy.GetComponent (typeof(Fairy));
			if (f != null) {
				f.ComeOut();
			}
		}
	}
	
	public bool CheckFairyInGame() {
		if (create_fairy != null) {
			Fairy f = (Fairy)create_fairy.GetComponent(typeof(Fairy));
			if (f != null) {
				return f.IsFairyInGame();
			}
		}
		return false;
	}
	
	public GameObject GetFairy() {
		return create_fairy;
	}
	
	/// <summary>
	/// With nexus_appear_point set and a path of two or more points, the current segment is
	/// rewritten to run from girl_pos to nexus_appear_pos, and its progress restarts. The cell of
	/// the path's last point is freed unless a block of kind 1 is there. The new cell is marked and
	/// becomes the hero's cell, and exit-walking stops for the hero and every block.
	/// </summary>
	public void SetNexusAppearPoint() {
		if (nexus_appear_point) {
			POINT last_point;
			if (path_final_vector.Count > 1) {
				last_point = new POINT(CalcColumn(path_final_vector[path_final_vector.Count-1].x), CalcRow(path_final_vector[path_final_vector.Count-1].y));
				Vector2 hero_point = new Vector2(girl_pos.x, girl_pos.z);
				path_final_vector[path_count] = hero_point;
				path_final_vector[path_count+1] = nexus_appear_pos;
				move_block_time = 0;
			}
			else {
				return;
			}
			POINT point = new POINT(CalcColumn(nexus_appear_pos.x), CalcRow(nexus_appear_pos.y));
			Block block = level.FindBlock(last_point, 1);
			
			if (point.column != last_point.column || point.row != last_point.row) {
				if (block == null) {
					level.pathfinding_map[last_point.column, last_point.row] = 0;
					level.pathfinding_map_for_hero[last_point.column, last_point.row] = 0;
				}
				level.pathfinding_map[point.column, point.row] = 1;
				level.pathfinding_map_for_hero[point.column, point.row] = 1;
				
				column = point.column;
				row = point.row;
			}
			
			hero_move_to_exit = false;
			for (int i=0; i<level.blocks_array.Count; i++) { // если герой с противником поравнялись, то герой больше не выходит
				level.blocks_array[i].hero_move_to_exit = false;
			}
		}
	}
	
	/// <summary>
	/// Samples the rest of the path in steps of 0.05 of each segment, starting from the current
	/// progress, and stops at the first sample in a cell other than column, row. For example, from
	/// progress 0.3 it tries 0.3, 0.35 and so on. If no such cell exists, the fields keep the last
	/// sample; with too few points they stay unchanged.
	/// </summary>
	public void FindNextPoint() {
		int pc = path_count; // Поиск следующей точки без бага(чтобы герой не кружил в одной точке)
		if (path_final_vector.Count > (pc+1)) {
			for (int j=path_count; j<path_final_vector.Count-1; j++) {
				pc = j;
				float x0 = path_final_vector[pc].x;
				float y0 = path_final_vector[pc].y;
				float x1 = path_final_vector[pc+1].x;
				float y1 = path_final_vector[pc+1].y;
				
				float j2 = 0;
				if (j == path_count) {
					j2 = move_block_time;
				}
				while (j2 < 1) { // Тот же кусок кода из движения героя.
					float xt = Mathf.Lerp (x0, x1, j2);
					float yt = Mathf.Lerp (y0, y1, j2);
					j2 += 0.05f; 
					next_point_column = CalcColumn (xt);
					next_point_row = CalcRow (yt);
				
					if (next_point_column != column || next_point_row != row)
						break;
				}
				if (next_point_column != column || next_point_row != row)
					break;
			}
		}
	}
	
	/// <summary>
	/// Moves the hero one step along path_final_vector. On entering a new cell it leaves a trace
	/// effect, flags takeable blocks, queues tips, clears broken tiles and checks cell dialogs. At
	/// a segment end it moves on to the next segment. When the walk ends, it clears the path and
	/// frees level.moving_object.
	/// </summary>
	public void MoveHero () {
		bool go_new_point = false;
		if (path_final_vector.Count > 1) {
			int line = CalcColumn(girl_pos.x);
			int cur_row = CalcRow(girl_pos.z);
			if (last_column != line || last_row != cur_row) {
				last_column = line;
				last_row = cur_row;
				
				GameObject enegry_circle = (GameObject)Instantiate(trace_effect, new Vector3(CalcPosX(line), transform.position.y, CalcPosY(cur_row)), Quaternion.identity);
				enegry_circle.transform.Rotate(new Vector3(270, 0, 0));
				
				// A block of kind 1 on this cell whose type BlockCanTake accepts is marked as
				// taken.
				Block tmp_block = level.FindBlock(line, cur_row, 1);
				if (tmp_block != null) {
					if (BaseObj.BlockCanTake(tmp_block.block_type)) {
						tmp_block.take_block = true;
					}
				}
				
				int d_num = 0;
				if (fairy_tips_dialog_exist && level.IsDialogExist(line, cur_row, out d_num) && d_num == 7) {
					start_tips_dialog = true;
					fairy_tips_dialog_exist = false;
				}
				
				BackTile bt = level.FindBackTile(line, cur_row); // Разрушение упавшит обвалов
				// A broken back tile is destroyed and its cell set to 1 in both maps, except at
				// level.move_pos_x, move_pos_y.
				if (bt != null && bt.broken) {
					if (level.move_pos_x != line || level.move_pos_y != cur_row) {
						bt.DestroyBroken();
						level.pathfinding_map[line, cur_row] = 1;
						level.pathfinding_map_for_hero[line, cur_row] = 1;
					}
				}
				
				level.CheckDialogInPoint(line, cur_row);
			}
			
			float x0 = path_final_vector[path_count].x;
			float y0 = path_final_vector[path_count].y;
			float x1 = path_final_vector[path_count+1].x;
			float y1 = path_final_vector[path_count+1].y;
			
			SetMoveDirection(path_final_vector[path_count+1]-path_final_vector[path_count], path_count);
			
			float xt = Mathf.Lerp (x0, x1, move_block_time);
			float yt = Mathf.Lerp (y0, y1, move_block_time);
			
			Vector2 next = path_final_vector[path_count+1]-new Vector2(xt, yt);
			Vector2 prev = new Vector2(xt, yt)-path_final_vector[path_count];
			Vector2 all = path_final_vector[path_count+1]-path_final_vector[path_count];
			
			// Acceleration applies only mid-segment: both ends more than 40 away and the segment
			// longer than 120.
			if (next.magnitude > distance_for_finish_rotate && prev.magnitude > distance_for_start_rotate && all.magnitude > min_distance_for_rotate) {
				acceleration = true;
			}
			else {
				acceleration = false;
			}
			
			if (path_count == path_final_vector.Count-2) {
				distance_to_finish = next.magnitude;
			}
			else {
				distance_to_finish = -1;
			}
			
			float k = 1;
			if (acceleration)
				k = rotate_acceleration;
			// Progress grows by speed divided by segment length. Example: a segment of 200,
			// move_speed 400 and delta 0.02 give 0.04 per frame, 25 frames in all. With
			// acceleration 1.6 it is 0.064, about 16 frames.
			move_block_time += k*move_speed * Level.game_delta_time / all.magnitude;
			
			girl_pos = new Vector3 (xt, girl_pos.y, yt);
			column = CalcColumn(girl_pos.x);
			row = CalcRow(girl_pos.z);
			// Exact equality works because Lerp clamps the progress at 1 and then returns the
			// endpoint itself.
			if (xt == x1 && yt == y1) {
				path_count++;
				move_block_time = 0;
				go_new_point = true;
			}
		}
		else {
			go_new_point = true;
		}
		if (go_new_point) {
			// The walk ends when a nexus point was set, when Level reports an exit or block at the
			// hero, or when the last segment is done.
			if (nexus_appear_point || level.CheckHeroInExitOrOnBlock() || path_count >= path_final_vector.Count-1) { // Если дошли до конца
				check_next_point = false;
				nexus_appear_point = false;
				
				path_final.Clear();
				path_final_vector.Clear();
				path_count = 0;
				distance_to_finish = -1;
				
				// With no simple blocks left, and outside the labyrinth mini game, the Level is
				// told to generate new ones.
				if (level.CheckSimpleBlockCount() == 0 && !Level.is_mini_game_labirint) {
					level.generate_new = true;
				}
				
				// Clearing moving_object lets the MOVE state hand over to DESELECT and lets clicks
				// through again.
				level.moving_object = null;
				
				last_column = -1000;
				last_row = -1000;
				
				// If the artefact was found and its block has type 144, the artefact opens and the
				// hero is flagged as standing near it.
				if (Level.artefact_found && Level.artefact_block != null && Level.artefact_block.block_type == 144) {
					ArtefactLogic artefact = ((Component)Level.artefact_block).gameObject.GetComponent<ArtefactLogic>();
					if (artefact != null) {
						artefact.ChangeState(ArtefactLogic.ARTEFACT_STATE.OPEN);
					}
					stand_near_artefact = true;
				}
				
				if (Level.speak_with_character) {
					Level.speak_with_character = false;
					level.Invoke("StartDialog", 0.3f);
				}
				
				level.DeleteNewborn(GetPoint());
			}
		}
	}
	
	/// <summary>
	/// Turns a segment vector into move_direction: +y gives 1, -x 2, -y 3, +x 4, -x with +y 5, both
	/// negative 6, +x with -y 7, both positive 8. A zero vector leaves it unchanged. Returns early
	/// when cur_path_count equals last_path_count.
	/// </summary>
	private void SetMoveDirection(Vector2 dir, int cur_path_count) {
		if (last_path_count == cur_path_count)
			return;
		
		if (dir.x > 0 && dir.y == 0)
			move_direction = 4;
		if (dir.x < 0 && dir.y == 0)
			move_direction = 2;
		if (dir.y > 0 && dir.x == 0)
			move_direction = 1;
		if (dir.y < 0 && dir.x == 0)
			move_direction = 3;
		if (dir.y > 0 && dir.x > 0)
			move_direction = 8;
		if (dir.y < 0 && dir.x < 0)
			move_direction = 6;
		if (dir.x > 0 && dir.y < 0)
			move_direction = 7;
		if (dir.x < 0 && dir.y > 0)
			move_direction = 5;
	}
	
	/// <summary>
	/// Called from Start. Instantiates the state prefabs at the origin, then destroys those in the
	/// second list. Unity destroys them at the end of the frame; after that the fields compare
	/// equal to null, so ChangeState creates each prefab again when its state is first entered.
	/// </summary>
	private void CreateHeroPrefabs() {
		create_hero_main = (GameObject)Instantiate(hero_main, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_enter = (GameObject)Instantiate(hero_enter, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_exit = (GameObject)Instantiate(hero_exit, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_stand_hold = (GameObject)Instantiate(hero_stand_hold, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_over = (GameObject)Instantiate(hero_over, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_press = (GameObject)Instantiate(hero_press, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_rotate_in_air = (GameObject)Instantiate(hero_rotate_in_air, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_rotate_in_land = (GameObject)Instantiate(hero_rotate_in_land, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_deselect = (GameObject)Instantiate(hero_deselect, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_move = (GameObject)Instantiate(hero_move, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_select_block = (GameObject)Instantiate(hero_select_block, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_select_block_stand = (GameObject)Instantiate(hero_select_block_stand, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_move_block = (GameObject)Instantiate(hero_move_block, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_find_exit = (GameObject)Instantiate(hero_find_exit, new Vector3(0f, 0f, 0f), Quaternion.identity);
		create_hero_see_under = (GameObject)Instantiate(hero_see_under, new Vector3(0f, 0f, 0f), Quaternion.identity);
		
		Destroy(create_hero_main);
		Destroy(create_hero_enter);
		Destroy(create_hero_exit);
		Destroy(create_hero_stand_hold);
		Destroy(create_hero_over);
		Destroy(create_hero_press);
		Destroy(create_hero_rotate_in_air);
		Destroy(create_hero_rotate_in_land);
		Destroy(create_hero_deselect);
		Destroy(create_hero_select_block);
		Destroy(create_hero_select_block_stand);
		Destroy(create_hero_move_block);
		Destroy(create_hero_find_exit);
		Destroy(create_hero_see_under);
	}
}
