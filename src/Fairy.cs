/*
 * Drives a fairy as a state machine that swaps short-lived animated prefab children as it changes
 * state. In game it follows the hero in world space (IN_GAME). ComeIn parents it to the main
 * camera and flies it along an arc to a target (COME_IN, FLY_ROTATE_START, FLY_MOVE,
 * FLY_ROTATE_FINISH), then loops two idle clips (STATIC, STATIC_2). ComeOut plays an exit clip and
 * returns it to IN_GAME, or to NONE for a menu fairy. ChangeState builds each visual and may chain
 * straight into another state, while Update runs clip-timed transitions, the flight and the
 * hero-following.
 */
using UnityEngine;

public class Fairy : BaseObj
{
    //Prefabs
    public GameObject fairy_in_game;
    public GameObject fairy_in;
    public GameObject fairy_out;
    public GameObject fairy_left;
    public GameObject fairy_right;
    public GameObject fairy_static_1;
    public GameObject fairy_static_2;

    //Create objects
    private GameObject create_fairy_in_game = null;
    /// <summary>
    /// Instances of the prefabs above. ReleasePrefabs destroys the out, move and static ones; the
    /// in-game one is only faded, and only Release destroys it.
    /// </summary>
    private GameObject create_fairy_out = null;
    private GameObject create_fairy_move = null;
    private GameObject create_fairy_static_1 = null;
    private GameObject create_fairy_static_2 = null;

    //Params
    private Vector3 fairy_euler_angles = new Vector3(270, 0, 0);
    /// <summary>
    /// fairy_euler_angles, fairy_scale and fairy_glow_offset are applied only to menu fairies
    /// outside "_Game_scene" and "_Splash"; SetFairyTransformParam overwrites them.
    /// </summary>
    private float fairy_scale = 1;
    /// <summary>
    /// Flight target, set by ComeIn and, in "_Game_scene" with bottom scrolling on, recomputed
    /// every frame by MoveFairy.
    /// </summary>
    private Vector3 move_pos;
    /// <summary>
    /// Centre of the box collider found under the fairy, refreshed every frame in IN_GAME; COME_IN
    /// starts the flight from here.
    /// </summary>
    private Vector3 fairy_in_start_pos;
    public bool fairy_for_menu = false;    
    /// <summary>
    /// Where a menu fairy is placed when it enters NONE.
    /// </summary>
    public Vector3 pos_after_come_out = new Vector3();
    /// <summary>
    /// True once HideFairyInGame has started hiding the in-game visual; blocks repeat hides until
    /// ShowFairyInGame or a new in-game instance clears it.
    /// </summary>
    private bool fade_fairy = false;
    /// <summary>
    /// Divisor of the flight distance giving the arc height: with the default 5, a 100-unit flight
    /// rises 20 units at its midpoint.
    /// </summary>
    [SerializeField]
    private float trajectory_y_max = 5;

    /// <summary>
    /// Last emitter found under a hidden fade controller; Update turns it off once the fade drops
    /// below 0.15 alpha.
    /// </summary>
    private ParticleEmitter particle_emitter;
    private Vector3 fairy_glow_offset;
    /// <summary>
    /// Sign applied to the glow offset during a menu flight: 1 or -1 after SetFairyTransformParam,
    /// 0 before it, which leaves the glow at the visual's own position.
    /// </summary>
    private float reverse_glow = 0;

    public Transform hero_transform;
    public SoundControl sound_control;

    //Current state
    private enum FairyStates
    {
        NONE = 0,
        IN_GAME = 1,
        COME_IN = 2,
        COME_OUT = 3,
        FLY_ROTATE_START = 4,
        FLY_MOVE = 5,
        FLY_ROTATE_FINISH = 6,
        STATIC = 7,
        STATIC_2 = 8       
    }
    /// <summary>
    /// current_state is the state entered last; next_state is where WaitEndAndChangeState goes once
    /// current_animation has played anim_cicles_count times.
    /// </summary>
    private FairyStates current_state;
    private FairyStates next_state;

    ///is fairy move now
    private bool move_fairy = false;

    /// <summary>
    /// Flight origin, recorded on entering FLY_MOVE.
    /// </summary>
    private Vector3 start_pos;
    private AnimatedTexture current_animation;
    /// <summary>
    /// While true, WaitEndAndChangeState counts the plays of current_animation down from
    /// anim_cicles_count.
    /// </summary>
    private bool wait_end_and_next_state = false;
    private float move_time = 0;
    private int anim_cicles_count = 1;
    /// <summary>
    /// Makes MoveFairy enter FLY_ROTATE_FINISH only once per flight.
    /// </summary>
    private bool set_rotate = false;

    /// <summary>
    /// Set when ComeOut is called mid-flight; Update then retries ComeOut every frame until the
    /// fairy is idle.
    /// </summary>
    private bool wait_static_and_come_out = false;

    void Start()
    {
        // A menu fairy stays in NONE, the default state, until ComeIn. An in-game fairy takes the
        // hero's transform and sound control from Level when a hero exists, then shows itself in
        // world space.
        if (fairy_for_menu)
        {
            if (current_state == FairyStates.NONE) 
            { 
                ChangeState(FairyStates.NONE); 
            }
        }
        else
        {
            if (Level.hero_script != null)
            {
                hero_transform = Level.hero_script.transform;
                sound_control = Level.sound_control;
            }
            ChangeState(FairyStates.IN_GAME);
        }
    }

    void Update()
    {
        // Retries an exit requested during flight; it succeeds once the state is STATIC or
        // STATIC_2.
        if(wait_static_and_come_out)
        {
            ComeOut();
        }

        // Clip-timed state changes run before the flight step, so a state entered here is already
        // in effect when MoveFairy runs this frame.
        WaitEndAndChangeState();

        if (move_fairy) { MoveFairy(); }

        //If fairy in game state
        if (!fairy_for_menu && current_state == FairyStates.IN_GAME
            && create_fairy_in_game != null)
        {
            // The collider centre is stored every frame so that COME_IN can start from where the
            // fairy is drawn.
            Collider fairy_collider = GetComponentInChildren<BoxCollider>();
            fairy_in_start_pos = fairy_collider.bounds.center;
               
            if (Level.hero_script != null && Level.hero_script.hero_in_exit)
            {
                // Lerp by a frame-time fraction eases toward the hero; while the hero is in the
                // exit the factor is five times larger and the in-game visual starts fading out.
                transform.position = Vector3.Lerp(transform.position, hero_transform.position, Level.game_delta_time * 5);
                HideFairyInGame();
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, hero_transform.position, Level.game_delta_time);
            }    
        }

        //If fairy is fading
        if (fade_fairy && create_fairy_in_game != null)
        {
            // Once the first fade controller's alpha falls below 0.15, the remembered emitter
            // stops spawning, so its particles die out with the fade.
            FadeController fade_controller = create_fairy_in_game.GetComponentInChildren<FadeController>();
            if (particle_emitter != null)
            {
                if (fade_controller.CurrentAlpha < 0.15f)
                {
                    particle_emitter.emit = false;
                }
            }
        }
    }

    /// <summary>
    /// Stores the menu-only visual settings, which take effect on the next visual created.
    /// reverse_glow_fly true flips the flight glow offset (-1); false keeps it (1).
    /// </summary>
    public void SetFairyTransformParam(float _scale, Vector3 _angles, Vector3 _glow_offset, bool reverse_glow_fly)
    {
        fairy_scale = _scale;
        fairy_euler_angles = _angles;
        fairy_glow_offset = _glow_offset;
        if (reverse_glow_fly) { reverse_glow = -1; }
        else { reverse_glow = 1; }
    }

    //Emit fairy
    private void Emit(bool _emit)
    {
        // Sets emit on every ParticleEmitter under this object, including those of the in-game
        // visual.
        Component[] particles = GetComponentsInChildren(typeof(ParticleEmitter));
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleEmitter particle = (ParticleEmitter)particles[i];
            particle.emit = _emit;
        }
    }

    ///Hide fairy on game scene
    private void HideFairyInGame()
    {
        // Runs at most once until ShowFairyInGame clears fade_fairy, so the many states that call
        // it on entry don't restart the fade.
        if (create_fairy_in_game != null && !fade_fairy)
        {
     
            fade_fairy = true;
            Component[] fade_controller = create_fairy_in_game.GetComponentsInChildren<FadeController>();
            foreach (FadeController fade_control in fade_controller)
            {
                // Only controllers still showing are hidden; the last of them carrying an emitter
                // becomes particle_emitter for Update.
                if(fade_control.IsShowing())
                {
                    fade_control.Hide();              
                    if (fade_control.gameObject.particleEmitter != null)
                    {
                        particle_emitter = fade_control.gameObject.particleEmitter;
                    }  
                }
            }         
        }
    }

    //Show fairy on game scene
    private void ShowFairyInGame()
    {
        // Undoes HideFairyInGame: every fade controller is shown and its emitter re-enabled,
        // whatever its current state.
        if (create_fairy_in_game != null)
        {
            fade_fairy = false;
            Component[] fade_controller = create_fairy_in_game.GetComponentsInChildren<FadeController>();
            foreach (FadeController fade_control in fade_controller)
            {
                fade_control.Show();
                if (fade_control.gameObject.particleEmitter != null)
                {
                    fade_control.gameObject.particleEmitter.emit = true;
                }
            }            
        }
    }

    //Change to new state
    private void ChangeState(FairyStates _state)
    {
        //If this state alredy selected
        if (current_state == _state) { return; }

        // Both fields are set before the switch, so a nested ChangeState inside a case overwrites
        // them, and the states that wait on a clip set next_state later in their case.
        current_state = _state;
        next_state = _state; 
       
        // In IN_GAME the fairy moves in world space after the hero; every other state hangs it
        // under the main camera so it keeps its place on screen as the camera moves. Assigning
        // parent this way keeps the world position.
        if (_state == FairyStates.IN_GAME) { transform.parent = null; }
        else { transform.parent = Camera.main.transform; }

        //Depends from state call action
        switch (_state)
        {
            case FairyStates.NONE:
                {
                    // NONE only removes the transient visuals; the in-game visual is left as it
                    // is.
                    ReleasePrefabs();
                    if (fairy_for_menu) { transform.position = pos_after_come_out; }                   
                    break;
                }

            case FairyStates.IN_GAME:
                {
                    if (fairy_for_menu) 
                    { 
                        // A menu fairy never uses IN_GAME and is sent to NONE instead.
                        ChangeState(FairyStates.NONE); 
                    }
                    else
                    {
                        ReleasePrefabs();
                        // Emitters under the fairy are switched off first; a reused in-game visual
                        // turns its own back on in ShowFairyInGame.
                        Emit(false);
                        if (create_fairy_in_game != null)
                        {
                            ShowFairyInGame();
                        }
                        else
                        {
                            fade_fairy = false;
                            create_fairy_in_game =
                                (GameObject)Instantiate(fairy_in_game, transform.position, Quaternion.identity);
                            create_fairy_in_game.transform.parent = transform;
                        }
                        // Shifts the root so the collider centre lands on the root's old position:
                        // a root at (0,0,0) with its collider centre at (1,0,0) moves to (-1,0,0),
                        // which puts the centre at the origin.
                        Collider fairy_collider = GetComponentInChildren<BoxCollider>();
                        transform.position += (transform.position - fairy_collider.bounds.center);
                    }
                    break;
                }

            case FairyStates.COME_IN:
                {
                    HideFairyInGame();
                    ReleasePrefabs();
                    if (fairy_for_menu == false) 
                    {
                        // The in-game visual is shifted by the opposite of the root's coming move,
                        // so it stays where it was in the world while the root jumps to the
                        // collider centre.
                        if (create_fairy_in_game != null)
                        {
                            create_fairy_in_game.transform.position += (transform.position - fairy_in_start_pos);
                        }
                        transform.position = fairy_in_start_pos;
                    }
                    Emit(true);
                    move_fairy = false;
                    // If the target equals the current position, there is no flight and the fairy
                    // goes straight to idle.
                    if (transform.position == move_pos)
                    {
                        ChangeState(FairyStates.STATIC);
                    }
                    else
                    {
                        ChangeState(FairyStates.FLY_ROTATE_START);
                    }
                    break;
                }

            case FairyStates.FLY_ROTATE_START:
                {
                    HideFairyInGame();
                    ReleasePrefabs();
                    Emit(true);
                    // The sideways clip is chosen from the angle to the target, with mirrored
                    // rules: a menu fairy uses fairy_right above 180, an in-game fairy below 180.
                    float move_pos_angle = DirectionAngle(transform.position, move_pos);
                    if (fairy_for_menu)
                    {
                        if (move_pos_angle > 180)
                        {
                            create_fairy_move = (GameObject)Instantiate(fairy_right, transform.position, Quaternion.identity);
                        }
                        else
                        {
                            create_fairy_move = (GameObject)Instantiate(fairy_left, transform.position, Quaternion.identity);
                        }
                    }
                    else
                    {
                        if (move_pos_angle < 180)
                        {
                            create_fairy_move =
                                (GameObject)Instantiate(fairy_right, transform.position, Quaternion.identity);
                        }
                        else
                        {
                            create_fairy_move =
                                (GameObject)Instantiate(fairy_left, transform.position, Quaternion.identity);
                        }
                    }
                    create_fairy_move.transform.parent = transform;

                    // The flight visual starts at zero scale; MoveFairy grows it to full size as
                    // the fairy nears the target.
                    create_fairy_move.transform.localScale = new Vector3(0, 0, 0);
                    //if need rotate and modificate fairy glow
                    if (fairy_for_menu && SceneManager.CurrentScenePrefabName != "_Game_scene" && SceneManager.CurrentScenePrefabName != "_Splash")
                    {
                        Transform fairy_obj = create_fairy_move.transform.FindChild("fairy");
                        Transform fairy_glow_obj = create_fairy_move.transform.FindChild("glow");
                        fairy_obj.transform.localEulerAngles = fairy_euler_angles;
                        fairy_glow_obj.transform.localEulerAngles = fairy_euler_angles;
                        fairy_glow_obj.transform.Translate(fairy_glow_offset);

                      
                    }                 

                    //Start rotating
                    AnimationControl animation_control = (AnimationControl)create_fairy_move.GetComponentInChildren(typeof(AnimationControl));
                    // Clip 2 is set here and again on entering FLY_MOVE, which follows at once.
                    // The fly sound plays after that nested change and follows the fairy's
                    // transform only in game.
                    animation_control.SetAnimation(2);
                    ChangeState(FairyStates.FLY_MOVE);
                    if (fairy_for_menu) { MegaGUI.sound_control.PlaySound("fairy_fly", transform.position, null); }
                    else{ sound_control.PlaySound("fairy_fly", transform.position, transform); }
                    break;
                }

            case FairyStates.FLY_MOVE:
                {
                    HideFairyInGame();
                    if (create_fairy_move != null)
                    {                      
                        AnimationControl animation_control = (AnimationControl)create_fairy_move.GetComponentInChildren(typeof(AnimationControl));
                        animation_control.SetAnimation(2);
                        // Restarts the Lerp parameter and takes the current position as the flight
                        // origin; MoveFairy runs each frame while move_fairy stays true.
                        move_time = 0;
                        move_fairy = true;
                        set_rotate = false;
                        start_pos = transform.position;
                    }
                    break;
                }

            case FairyStates.FLY_ROTATE_FINISH:
                {
                    HideFairyInGame();                  
                    if (create_fairy_move != null)
                    {
                        AnimationControl animation_control = (AnimationControl)create_fairy_move.GetComponentInChildren(typeof(AnimationControl));
                        // Clip 3 plays once while MoveFairy keeps moving the fairy; when it ends
                        // the state goes to STATIC, whether or not the flight has arrived.
                        animation_control.SetAnimation(3);
                        current_animation = (AnimatedTexture)create_fairy_move.GetComponentInChildren(typeof(AnimatedTexture));
                        next_state = FairyStates.STATIC; 
                        anim_cicles_count = 1;
                        wait_end_and_next_state = true;
                    }
                    break;
                }

            case FairyStates.STATIC:
                {
                    HideFairyInGame();
                    ReleasePrefabs();
                    Emit(true);
                    // Idle clip 1 plays 2 to 5 times (the int Random.Range excludes 6); then
                    // STATIC_2 plays once and hands back to STATIC, an idle loop that only ComeOut
                    // or a new ComeIn breaks.
                    create_fairy_static_1 = (GameObject)Instantiate(fairy_static_1, transform.position, Quaternion.identity);
                    create_fairy_static_1.transform.parent = transform;

                    //if need rotate and modificate fairy glow
                    if (fairy_for_menu && SceneManager.CurrentScenePrefabName != "_Game_scene" && SceneManager.CurrentScenePrefabName != "_Splash")
                    {
                        Transform fairy_obj = create_fairy_static_1.transform.FindChild("fairy");
                        Transform fairy_glow_obj = create_fairy_static_1.transform.FindChild("glow");
                        fairy_obj.transform.localEulerAngles = fairy_euler_angles;
                        fairy_glow_obj.transform.localEulerAngles = fairy_euler_angles;

                        // The prefab's own scale is multiplied by fairy_scale, so a value of 1
                        // leaves it unchanged.
                        fairy_obj.transform.localScale = new Vector3(fairy_obj.transform.localScale.x * fairy_scale, 
                            fairy_obj.transform.localScale.y * fairy_scale, fairy_obj.transform.localScale.z * fairy_scale);

                        fairy_glow_obj.transform.localScale = new Vector3(fairy_glow_obj.transform.localScale.x * fairy_scale,
                           fairy_glow_obj.transform.localScale.y * fairy_scale, fairy_glow_obj.transform.localScale.z * fairy_scale);

                        fairy_glow_obj.transform.Translate(fairy_glow_offset);
                    }

                    next_state = FairyStates.STATIC_2;
                    current_animation = (AnimatedTexture)create_fairy_static_1.GetComponentInChildren(typeof(AnimatedTexture));
                    wait_end_and_next_state = true;
                    anim_cicles_count = Random.Range(2, 6);
                    break;
                }

            case FairyStates.STATIC_2:
                {
                    HideFairyInGame();
                    ReleasePrefabs();
                    Emit(true);
                    create_fairy_static_2 = (GameObject)Instantiate(fairy_static_2, transform.position, Quaternion.identity);
                    create_fairy_static_2.transform.parent = transform;

                    //if need rotate and modificate fairy glow
                    if (fairy_for_menu && SceneManager.CurrentScenePrefabName != "_Game_scene" && SceneManager.CurrentScenePrefabName != "_Splash")
                    {
                        Transform fairy_obj = create_fairy_static_2.transform.FindChild("fairy");
                        Transform fairy_glow_obj = create_fairy_static_2.transform.FindChild("glow");
                        fairy_obj.transform.localEulerAngles = fairy_euler_angles;
                        fairy_glow_obj.transform.localEulerAngles = fairy_euler_angles;

                        fairy_obj.transform.localScale = new Vector3(fairy_obj.transform.localScale.x * fairy_scale,
                            fairy_obj.transform.localScale.y * fairy_scale, fairy_obj.transform.localScale.z * fairy_scale);
                        fairy_glow_obj.transform.localScale = new Vector3(fairy_glow_obj.transform.localScale.x * fairy_scale,
                            fairy_glow_obj.transform.localScale.y * fairy_scale, fairy_glow_obj.transform.localScale.z * fairy_scale);

                        fairy_glow_obj.transform.Translate(fairy_glow_offset);
                    }

                    next_state = FairyStates.STATIC;
                    current_animation = (AnimatedTexture)create_fairy_static_2.GetComponentInChildren(typeof(AnimatedTexture));
                    anim_cicles_count = 1;
                    wait_end_and_next_state = true;
                    break;
                }

            case FairyStates.COME_OUT:
                {
                    HideFairyInGame(); 
                    ReleasePrefabs();
                    create_fairy_out = (GameObject)Instantiate(fairy_out, transform.position, Quaternion.identity);
                    create_fairy_out.transform.parent = transform;

                    //if need rotate and modificate fairy glow
                    if (fairy_for_menu && SceneManager.CurrentScenePrefabName != "_Game_scene" && SceneManager.CurrentScenePrefabName != "_Splash")
                    {
                        Transform fairy_obj = create_fairy_out.transform.FindChild("fairy");
                        Transform fairy_glow_obj = create_fairy_out.transform.FindChild("glow");
                        fairy_obj.transform.localEulerAngles = fairy_euler_angles;
                        fairy_glow_obj.transform.localEulerAngles = fairy_euler_angles;

                        fairy_obj.transform.localScale = new Vector3(fairy_obj.transform.localScale.x * fairy_scale,
                            fairy_obj.transform.localScale.y * fairy_scale, fairy_obj.transform.localScale.z * fairy_scale);

                        fairy_glow_obj.transform.localScale = new Vector3(fairy_glow_obj.transform.localScale.x * fairy_scale,
                          fairy_glow_obj.transform.localScale.y * fairy_scale, fairy_glow_obj.transform.localScale.z * fairy_scale);

                        fairy_glow_obj.transform.Translate(fairy_glow_offset);
                    }
                    
                    // Emission stops for the exit. After one play of the exit clip the fairy
                    // returns to IN_GAME, or to NONE for a menu fairy, which moves it to
                    // pos_after_come_out.
                    Emit(false);
                    if (fairy_for_menu) { next_state = FairyStates.NONE; }
                    else { next_state = FairyStates.IN_GAME; }
               
                    current_animation = (AnimatedTexture)create_fairy_out.GetComponentInChildren(typeof(AnimatedTexture));
                    wait_end_and_next_state = true;
                    anim_cicles_count = 1;
                    // A flight still running is stopped so it cannot move the fairy during the
                    // exit.
                    move_fairy = false;

                    if (fairy_for_menu) { MegaGUI.sound_control.PlaySound("fairy_out", transform.position, null); }
                    else
                    {
                        // In game sound_control can be null, for example when Start found no hero
                        // and nothing was assigned; this is logged instead of dereferenced.
                        if(sound_control == null) { Debug.LogError("sound control null"); }
                        else { sound_control.PlaySound("fairy_out", transform.position, null); }
                    }                  
                    break;
                }                             
        }
    }

    private void WaitEndAndChangeState()
    {
        // Counts finished plays: each finish lowers anim_cicles_count and either replays the clip
        // or, at zero, resets the count to 1 and enters next_state. With a count of 3 the clip
        // plays three times before the change.
        if (current_animation == null || !wait_end_and_next_state) { return; }
        if (current_animation.IsFinished())
        {
            anim_cicles_count--;
            if (anim_cicles_count <= 0)
            {
                anim_cicles_count = 1;
                wait_end_and_next_state = false;
                ChangeState(next_state);
            }
            else
            {
                current_animation.Play();
            }
            
        }
    }

    //Move fairy along the trajectory
    private void MoveFairy()
    {
        // While the game scene scrolls from the bottom, the target follows a fixed screen point
        // (40% across, 60% up, depth 700), recomputed every frame.
        if (SceneManager.CurrentScenePrefabName == "_Game_scene" && Level.mms.bottom_scrolling_enabled)
        {
            move_pos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.4f, Screen.height * 0.6f, 700));
        }      
        // Vector3.Lerp clamps move_time to 0..1, so pos stops at move_pos once move_time reaches
        // 1.
        var pos = Vector3.Lerp(start_pos, move_pos, move_time);
        float distance = (move_pos - start_pos).magnitude;
        // Arc height is computed before the zero guard, so a zero-length flight has no arc; the
        // guard then only keeps the next division from dividing by zero.
        float trajectory_y_start =  distance/ trajectory_y_max;
        if (distance == 0) { distance = 0.1f; }

        // Fraction of the straight path still left: 1 at the start, 0 on arrival.
        float pos_percent = (move_pos - pos).magnitude / distance;

        //Scale transforms
        if (create_fairy_move != null) 
        { 
            if(fairy_for_menu)
            {
                Transform fairy_glow_obj = create_fairy_move.transform.FindChild("glow");
                // For a menu fairy the glow sits at the offset times reverse_glow, and the visual
                // scales from 0 up to fairy_scale.
                fairy_glow_obj.transform.position = create_fairy_move.transform.position + reverse_glow *fairy_glow_offset;                
                create_fairy_move.transform.localScale = new Vector3((1 - pos_percent) * fairy_scale,(1 - pos_percent) * fairy_scale,(1 - pos_percent) *fairy_scale); 
            }
            else
            { 
                create_fairy_move.transform.localScale = new Vector3(1 - pos_percent,1 - pos_percent,1 - pos_percent); 
            }

        }

        //Matemagic for trajectory
        float pos_X = trajectory_y_start * Mathf.Sin(pos_percent * Mathf.PI);
        // sin(pos_percent * PI) is 0 at both ends and 1 halfway, lifting the fairy by the arc
        // height above the straight line; a 100-unit flight with trajectory_y_max 5 peaks 20 units
        // up.
        transform.position = new Vector3(pos.x, pos.y + pos_X, pos.z);

        //Speed playing rotating animation and set new animation
        float animation_speed = 1;
        // Once the fairy has passed halfway, the rotate-finish clip starts; set_rotate keeps this
        // to once per flight.
        if (!set_rotate && pos_percent < 0.5f)
        {
            ChangeState(FairyStates.FLY_ROTATE_FINISH);
            set_rotate = true;
        }
        // Speed eases in and out: 0.3 at either end, rising linearly to 3 at 30% and 70% of the
        // path, and 3 between. At pos_percent 0.8 it is 0.3 + 0.2 * 9 = 2.1.
        if (pos_percent < 0.3f) { animation_speed = 0.3f + (pos_percent *9); }
        else if (pos_percent > 0.7f) { animation_speed = 0.3f + ((1 - pos_percent) * 9); }
        else {animation_speed = 3;}
        move_time += Level.game_delta_time * animation_speed;

        ///if fairy reached the destination
        if (pos == move_pos) 
        {
            // Vector3 == in Unity allows tiny differences. Arrival only stops the flight; the
            // current state stays as it is.
            move_fairy = false;
            move_time = 0;           
        }
    }

    ///return true if fairy in game state
    public bool IsFairyInGame()
    {
        // True only while the fairy follows the hero in world space.
        return current_state == FairyStates.IN_GAME;
    }

    //Start come in action
    ///come in to position
    public void ComeIn(Vector3 _pos)
    {
       // From IN_GAME, or for a menu fairy, the flight goes through COME_IN, which repositions the
       // fairy first; a fairy already on camera flies on from where it is.
       move_pos = _pos;
       if (current_state == FairyStates.IN_GAME || fairy_for_menu)
       {
           ChangeState(FairyStates.COME_IN); 
       }
       else
       {
           ChangeState(FairyStates.FLY_ROTATE_START);
       }      
    }

    //start move out action
    ///call this for start moving fairy out
    public void ComeOut()
    {
        // Already outside or already leaving: any pending request is dropped.
        if (current_state == FairyStates.IN_GAME || current_state == FairyStates.COME_OUT || current_state == FairyStates.NONE) 
        {
            wait_static_and_come_out = false;
            return;
        }
        // Mid-flight: the request is kept and Update calls this again each frame.
        if (current_state != FairyStates.STATIC && current_state != FairyStates.STATIC_2)
        {
            wait_static_and_come_out = true;
            return;
        }
        // Only the idle states STATIC and STATIC_2 reach COME_OUT.
        ChangeState(FairyStates.COME_OUT);
        wait_static_and_come_out = false;
    }

    ///Hide and destroy all prefabs
    public void Release()
    {
        // Sets NONE directly rather than through ChangeState, so nothing is reparented or moved;
        // unlike ReleasePrefabs it also destroys the in-game visual.
        current_state = FairyStates.NONE;
        if (create_fairy_in_game != null) { Destroy(create_fairy_in_game); }       
        ReleasePrefabs();
    }

    //Destroy all create content
    private void ReleasePrefabs()
    {
        // Destroys only the transient state visuals. The fields keep their references, which
        // Unity's null checks report as null once the objects are destroyed.
        if (create_fairy_out != null) { Destroy(create_fairy_out); }
        if (create_fairy_move != null) { Destroy(create_fairy_move); }
        if (create_fairy_static_1 != null) { Destroy(create_fairy_static_1); }
        if (create_fairy_static_2 != null) { Destroy(create_fairy_static_2); }
    }
}
