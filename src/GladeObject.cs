/*
 * Drives one placeable glade object through its life: hidden, previewed, shown, dragged, or
 * dropped on the trash. Start creates its environment props under a shared parent and an animated
 * child from anim_1. When anim_2 is also set, Update loops anim_1 for a random time and then plays
 * a random alternate before returning. Each frame Update keeps the object inside the glade bounds,
 * or moves it toward the drag target while the mouse holds it. It also fades opacity along the
 * static appear_object curve and scales the object while dragged. Show and Hide switch it on or
 * off at once, while Hidding and HideFutureObject let Update fade it out first. Coordination with
 * other objects goes through static GladeLogic fields such as drag_mode, and frog objects report
 * their moves to GladeLogic.start_simulation.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class GladeObject : MonoBehaviour
{    
    /// <summary>
    /// Static, so all instances share it. It maps cur_time to opacity and is not assigned in this
    /// class, so it must be set before any instance evaluates it.
    /// </summary>
    public static AnimationCurve appear_object;    

    /// <summary>
    /// anim_1 is the idle animation that loops for a random time, and anim_2 to anim_5 are the
    /// alternates SelectRandomAnim picks from. Setting anim_2 is what turns on switching.
    /// </summary>
    public GameObject anim_1 = null;
    public GameObject anim_2 = null;
    public GameObject anim_3 = null;
    public GameObject anim_4 = null;
    public GameObject anim_5 = null;
    /// <summary>
    /// Added to the local y of every animation child this object creates.
    /// </summary>
    public float anim_y_offset;
    /// <summary>
    /// Random.Range between this and play_first_anim_max_time sets how long anim_1 loops before a
    /// switch is requested.
    /// </summary>
    public float play_first_anim_min_time = 2f;
    public float play_first_anim_max_time = 5f;

    private float play_first_anim_time;
    /// <summary>
    /// The animation child now in use. Each switch destroys it and creates a new one.
    /// </summary>
    private GameObject current_object = null;

    /// <summary>
    /// True only when anim_1 and anim_2 are both set. It gates the whole switching block in Update.
    /// </summary>
    private bool change_anim = false;
    /// <summary>
    /// True while the current child was created from anim_1.
    /// </summary>
    private bool play_first_anim = false;

    private AnimatedTexture anim_texture;

    public GameObject[] environment_objects;
    /// <summary>
    /// These instances are parented under GladeLogic.objects_env_go, not under this object.
    /// SetAlpha, Show, Hide and ShowFutureObject therefore handle them separately, and the array
    /// stays null when there are no environment prefabs.
    /// </summary>
    private GameObject[] created_environment_objects;

    /// <summary>
    /// While true, Update pins the position to drop_pos and skips bounds and drag handling.
    /// </summary>
    private bool to_trash = false;

    public bool pressed_false = false;

    /// <summary>
    /// Taken from SetStartPosition with y set to 0. Update moves the object back here once a
    /// fade-out started by Hidding is complete.
    /// </summary>
    private Vector3 start_pos;

    /// <summary>
    /// A girl object is not hidden after its fade-out. It returns to the position where its drag
    /// began and is enabled again.
    /// </summary>
    public bool is_girl = false;

    // ==========  FROG  ==========
    public bool is_frog = false;
    /// <summary>
    /// Index passed to start_simulation: 1 for an object named "10", 0 otherwise.
    /// </summary>
    private int frog_index = 0;
    private GameObject frog;
    private bool init_frog = false;
    /// <summary>
    /// The last position reported to start_simulation. Update replaces it with the value
    /// RecalculateWaypoints returns.
    /// </summary>
    private Vector3 last_position = Vector3.zero;
    // ==========  FROG  ==========

    // ==========  PROJECTOR  ==========
    public int group = 0;
    /// <summary>
    /// Cached material of the first environment renderer. Group-2 objects restore it when they
    /// leave full opacity.
    /// </summary>
    private Material normal_material;
    /// <summary>
    /// This object's own capsule. Update moves its x/z center to follow frog_collider_input.
    /// </summary>
    private CapsuleCollider frog_collider_physics;
    private CapsuleCollider frog_collider_input;
    // ==========  PROJECTOR  ==========

    private bool show_future_object = false;
    
    /// <summary>
    /// Current opacity, kept in 0..1 because it is always stored from SetAlpha's clamped result.
    /// </summary>
    [HideInInspector] public float alpha = 0f;
    /// <summary>
    /// Upper limit for cur_time while a preview fades in.
    /// </summary>
    public static float time_for_future_object;
    /// <summary>
    /// Position along appear_object. It rises to fade in and falls to fade out, and 0 means fully
    /// faded out.
    /// </summary>
    private float cur_time = 0f;

    /// <summary>
    /// Offsets from the pivot that must also lie inside the glade bounds. OnDrawGizmos draws them.
    /// </summary>
    [HideInInspector] public Vector3[] bound_points;
    /// <summary>
    /// Set while an enabled object is temporarily hidden. If it becomes disabled with cur_time
    /// already at 0, Update nudges cur_time up so the fade-out branch runs again and reaches Hide.
    /// </summary>
    private bool need_hide_if;

    /// <summary>
    /// Gate for all mouse handlers. Start clears it for frogs and for objects that have a
    /// MouseTranslateToParent child.
    /// </summary>
    public bool mouse_reaction = true;

    /// <summary>
    /// Lowest scale multiplier reached while the dragged object is over the trash.
    /// current_trash_scale_coeff moves between this and 1.
    /// </summary>
    public float trash_scale_coeff = 0.75f;
    private float current_trash_scale_coeff = 1f;

    /// <summary>
    /// How long the averaged drag speed has stayed at or below s_speed_max with no trigger contact.
    /// Past 0.3 s the collider becomes solid again.
    /// </summary>
    private float kinematik_time = 0f;

    /// <summary>
    /// The last drag speeds, at most 10, averaged to smooth the trigger switch.
    /// </summary>
    private List<float> speed_list = new List<float>();

    private bool is_no_transparent_material_set = false;

    private Renderer env_renderer;

    /// <summary>
    /// Placed objects run the animation and drag-scale code in Update. Objects that are not placed
    /// run the preview fade code instead.
    /// </summary>
    public bool object_enabled = false;
    /// <summary>
    /// While true, an enabled object fades down along appear_object without being disabled.
    /// </summary>
    public bool temp_hide = false;
    
    private bool need_set_start_pos;

    private bool mouse_over = false;

    private bool drag = false;
    /// <summary>
    /// Offset from GladeLogic.new_position taken when the drag starts, with y replaced by
    /// start_pos.y. Over the trash it shrinks toward zero so the object centres on the drag point.
    /// </summary>
    private Vector3 start_drag_pos;

    /// <summary>
    /// World position when the drag started. A girl object returns here after fading out.
    /// </summary>
    private Vector3 start_drag_transform_pos;

    /// <summary>
    /// Time along GladeLogic.s_drag_scale. It is capped while dragging but keeps running after
    /// release until the scale is back to 1.
    /// </summary>
    private float drag_time = 0f;

    private float save_mass = 100f;

    private Vector3 drop_pos;

    /// <summary>
    /// True between OnTriggerEnter and OnTriggerExit. It keeps a slow dragged object as a trigger
    /// while it overlaps something.
    /// </summary>
    private bool collision = false;

    void Start()
    {
        // One instance is created for each environment prefab. They are not children of this
        // object, so they do not move with it.
        if (environment_objects.Length != 0)
        {
			created_environment_objects = new GameObject[environment_objects.Length];
            for (int i = 0; i < environment_objects.Length; i++)
            {
                created_environment_objects[i] = (GameObject)Instantiate(environment_objects[i]);
                created_environment_objects[i].transform.parent = GladeLogic.objects_env_go.transform;
            }
        }

        if (is_frog)
        {
            if (gameObject.name == "10")
            {
                frog_index = 1;
            }

            // When the object starts enabled, frog colliders are added after 0.5 s. Otherwise Show
            // does this on its first call.
            if (object_enabled) { Invoke("AddColliderForFrog", 0.5f); }

            mouse_reaction = false;
            
            last_position = transform.position;
        }

        // If a child forwards mouse input to this object, this object ignores mouse events itself.
        // AddColliderForFrog adds such a child to frogs.
        if ((MouseTranslateToParent)GetComponentInChildren(typeof(MouseTranslateToParent)) != null)
        {
            mouse_reaction = false;
        }
        
        if (anim_1 != null)
        {
            current_object = (GameObject)Instantiate(anim_1, transform.position, Quaternion.identity);
            current_object.transform.parent = transform;
            current_object.transform.localPosition = new Vector3(current_object.transform.localPosition.x, current_object.transform.localPosition.y + anim_y_offset, current_object.transform.localPosition.z);

            if (anim_2 != null)
            {
                change_anim = true;
            }

            // Setting loop to true marks the idle phase. Update counts play_first_anim_time down
            // only while anim_texture.loop is true.
            anim_texture = (AnimatedTexture)current_object.GetComponentInChildren(typeof(AnimatedTexture));
            anim_texture.loop = true;
            play_first_anim = true;
            play_first_anim_time = Random.Range(play_first_anim_min_time, play_first_anim_max_time);

            SetCurrentObjectParam();
        }

        // A disabled object starts clamped to its current alpha (0 unless set) and then
        // deactivated. It appears only through Show or ShowFutureObject.
        if (!object_enabled)
        {
            SetAlpha(alpha);
            Hide();
        }

        Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
        foreach (ChestEmissionRed cer in emissions)
        {
            cer.emission_red = GladeLogic.s_emission_color_object;
        }
    }

    public void SetStartPosition (Vector3 _pos)
    {
        // The transform keeps the given y, but start_pos stores y as 0. Update flattens the live
        // position to y = 0 as well.
        transform.position = _pos;
        start_pos = transform.position;
        start_pos.y = 0;
    }

    private void PauseFrogThrow ()
    {        
        // Reports the current position before Throw, so the simulation restarts the frog from
        // where it now stands.
        GladeLogic.start_simulation.SetLastPos(transform.position);
        GladeLogic.start_simulation.Throw(frog_index);
    }

    private void PauseFrogTake ()
    {
        GladeLogic.start_simulation.Take(frog_index);
    }

    /// <summary>
    /// Sets up the frog child once, marked by init_frog. The child on layer 11 gets a trigger
    /// sphere of radius 55 moved +16 in z, and an input capsule of the same radius and shift with
    /// height 100. The input capsule ignores collisions with this object's collider, so the two do
    /// not push each other. A MouseTranslateToParent component on the child forwards clicks to this
    /// object.
    /// </summary>
    private void AddColliderForFrog ()
    {
        init_frog = true;

        frog = ((Animation)GetComponentInChildren(typeof(Animation))).gameObject;
        frog.layer = 11;

        SphereCollider sphere_collider = (SphereCollider)frog.GetComponent(typeof(SphereCollider));

        if (sphere_collider == null)
        {
            sphere_collider = (SphereCollider)frog.AddComponent("SphereCollider");
        }

        if (sphere_collider != null)
        {
            sphere_collider.radius = 55f;
            sphere_collider.center = new Vector3(sphere_collider.center.x, sphere_collider.center.y, sphere_collider.center.z+16f);
            sphere_collider.isTrigger = true;
        }
        
        // **************************************  FOR INPUT

        frog_collider_input = (CapsuleCollider)frog.GetComponent(typeof(CapsuleCollider));

        if (frog_collider_input == null)
        {
            frog_collider_input = (CapsuleCollider)frog.AddComponent("CapsuleCollider");
        }

        frog_collider_input.radius = 55;
        frog_collider_input.center = new Vector3(frog_collider_input.center.x, frog_collider_input.center.y, frog_collider_input.center.z+16f);
        frog_collider_input.height = 100;


        Physics.IgnoreCollision(frog_collider_input, collider);        

        // **************************************  FOR PHYSICS

        frog_collider_physics = (CapsuleCollider)gameObject.GetComponent(typeof(CapsuleCollider));

        // ***********************************************************************

        frog.AddComponent("MouseTranslateToParent");
    }

    void OnDrawGizmos()
    {
        // Draws a 10-unit cube at each bound point, relative to the current position, in the
        // editor.
        for (int i = 0; i < bound_points.Length; i++)
        {
            Gizmos.DrawCube(transform.position + bound_points[i], new Vector3(10, 10, 10));
        }
    }

    void Update()
    {
        if (to_trash)
        {
            transform.position = drop_pos;
        }
        else
        {
            if (!drag)
            {
                if (!GladeLogic.drag_mode)
                {
                    // Only when no object is being dragged: a pivot outside the bounds is pulled
                    // to the nearest point inside.
                    if (!GladeLogic.CheckBounds(transform.position))
                    {
                        transform.position = GladeLogic.FindNerestPointInBound(transform.position);
                    }

                    if (bound_points.Length > 0)
                    {
                        // Each correction moves every point, so one fix can push another point
                        // out. The loop repeats until a full pass over bound_points changes
                        // nothing.
                        bool check = true;
                        while (check)
                        {
                            check = false;
                            for (int i = 0; i < bound_points.Length; i++)
                            {
                                if (!GladeLogic.CheckBounds(transform.position + bound_points[i]))
                                {
                                    transform.position = GladeLogic.FindNerestPointInBound(transform.position + bound_points[i]) - bound_points[i];
                                    check = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Vector3 target_pos;

                // The target is the shared drag anchor plus the grab offset. Over the trash the
                // anchor is GladeLogic.new_position, otherwise GladeLogic.follow_position.
                if (TrashLogic.change_size_distance)
                {
                    target_pos = GladeLogic.new_position + start_drag_pos;
                }
                else
                {
                    target_pos = GladeLogic.follow_position + start_drag_pos;
                }

                // Each frame the object covers the fraction game_delta_time * s_drag_speed_coeff
                // of the remaining gap.
                Vector3 new_position = Vector3.Lerp(transform.position, target_pos, Level.game_delta_time * GladeLogic.s_drag_speed_coeff);

                // Example: a step of 2 units in a 0.02 s frame with coefficient 5 gives (2/0.02)*5
                // = 500.
                float current_speed = ((new_position - transform.position).magnitude / Level.game_delta_time) * GladeLogic.s_drag_speed_coeff;

                speed_list.Add(current_speed);
                if (speed_list.Count > 10)
                {
                    // Keeps a moving window of the last 10 samples. The oldest sample is always at
                    // index 0.
                    speed_list.Remove(speed_list[0]);
                }

                current_speed = 0f;
                foreach (float speed in speed_list) {current_speed += speed;}
                current_speed = current_speed / speed_list.Count;
                
                // A fast drag turns the collider into a trigger, so the object passes through
                // others. It becomes solid again only after 0.3 s of slow movement with no trigger
                // contact.
                if (current_speed > GladeLogic.s_speed_max) 
                {
                    collider.isTrigger = true;
                    kinematik_time = 0f;
                }
                else
                {
                    if (!collision)
                    {
                        kinematik_time += Level.game_delta_time;
                        if (kinematik_time > 0.3f)
                        {
                            collider.isTrigger = false;
                        }
                    }
                }
                transform.position = new_position;
            }

            // Every position the object reaches outside the trash case is flattened to y = 0.
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }

        if (!object_enabled)
        {
            if (show_future_object)
            {
                // Once cur_time reaches the cap, the preview stops evaluating the curve and its
                // opacity stays fixed.
                if (cur_time != time_for_future_object)
                {
                    cur_time += Level.game_delta_time;
                    if (cur_time > time_for_future_object) {cur_time = time_for_future_object;}
                    alpha = appear_object.Evaluate(cur_time);
                    alpha = SetAlpha(alpha);
                }
            }
            else
            {
                // Handles an object that was temporarily hidden, had faded to 0 and then became
                // disabled. Moving cur_time to 0.01 makes the fade-out below run once more and end
                // in Hide or the girl's restore.
                if (need_hide_if && cur_time == 0f)
                {
                    need_hide_if = false;
                    cur_time = 0.01f;
                }
                if (cur_time != 0f)
                {
                    cur_time -= Level.game_delta_time;
                    if (cur_time < 0f) 
                    {
                        cur_time = 0f;

                        // A girl object is moved back to its drag-start position and enabled
                        // again. need_set_start_pos is cleared, so the start_pos move below is
                        // skipped.
                        if (is_girl)
                        {
                            transform.position = start_drag_transform_pos;

                            object_enabled = true;
                            need_set_start_pos = false;
                            to_trash = false;
                        }
                        else
                        {
                            Hide();
                        }

                        // Only objects faded out through Hidding, for example after a drop on the
                        // trash, go back to start_pos.
                        if (need_set_start_pos)
                        {
                            transform.position = start_pos;
                        }
                    }
                    // When the object was just hidden, cur_time is 0 here, so the curve is
                    // evaluated at 0.
                    alpha = appear_object.Evaluate(cur_time);
                    alpha = SetAlpha(alpha);
                }

            }
        }
        else
        {
            if (change_anim)
            {
                // Idle phase: once the random timer runs out, WaitEnd is set, and the switch waits
                // for IsFinished. The emission colour of the first ChestEmissionRed is saved
                // before the child is destroyed. SetCurrentObjectParam resets emission_red, and
                // the saved colour is then written back to every ChestEmissionRed.
                if (anim_texture != null && anim_texture.loop)
                {
                    play_first_anim_time -= Level.game_delta_time;

                    if (play_first_anim_time < 0)
                    { 
                        anim_texture.WaitEnd = true;

                        if (anim_texture.IsFinished())
                        {
                            Color saved_color = Color.red;
                            bool has_saved_color = false;
                            ChestEmissionRed emission = (ChestEmissionRed)GetComponentInChildren(typeof(ChestEmissionRed));
                            if (emission != null)
                            {
                                saved_color = emission.CurrentColor;
                                has_saved_color = true;
                            }

                            Destroy(current_object);

                            current_object = (GameObject)Instantiate(SelectRandomAnim(), transform.position, Quaternion.identity);
                            play_first_anim = false;

                            current_object.transform.parent = transform;
                            current_object.transform.localPosition = new Vector3(current_object.transform.localPosition.x, current_object.transform.localPosition.y + anim_y_offset, current_object.transform.localPosition.z);

                            anim_texture = (AnimatedTexture)current_object.GetComponentInChildren(typeof(AnimatedTexture));

                            SetCurrentObjectParam();

                            if (has_saved_color)
                            {
                                Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
                                foreach (ChestEmissionRed cer in emissions)
                                {
                                    cer.CurrentColor = saved_color;
                                }
                            }
                        }
                    }
                }
                else if (anim_texture == null || anim_texture.IsFinished())
                {
                    if (!play_first_anim)
                    {
                        Color saved_color = Color.red;
                        bool has_saved_color = false;
                        ChestEmissionRed emission = (ChestEmissionRed)GetComponentInChildren(typeof(ChestEmissionRed));
                        if (emission != null)
                        {
                            saved_color = emission.CurrentColor;
                            has_saved_color = true;
                        }

                        Destroy(current_object);

                        current_object = (GameObject)Instantiate(anim_1, transform.position, Quaternion.identity);

                        play_first_anim = true;
                        play_first_anim_time = Random.Range(play_first_anim_min_time, play_first_anim_max_time);

                        current_object.transform.parent = transform;
                        current_object.transform.localPosition = new Vector3(current_object.transform.localPosition.x, current_object.transform.localPosition.y + anim_y_offset, current_object.transform.localPosition.z);

                        anim_texture = (AnimatedTexture)current_object.GetComponentInChildren(typeof(AnimatedTexture));
                        anim_texture.loop = true;

                        SetCurrentObjectParam();

                        if (has_saved_color)
                        {
                            Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
                            foreach (ChestEmissionRed cer in emissions)
                            {
                                cer.CurrentColor = saved_color;
                            }
                        }
                    }
                    else
                    {
                        Color saved_color = Color.red;
                        bool has_saved_color = false;
                        ChestEmissionRed emission = (ChestEmissionRed)GetComponentInChildren(typeof(ChestEmissionRed));
                        if (emission != null)
                        {
                            saved_color = emission.CurrentColor;
                            has_saved_color = true;
                        }

                        Destroy(current_object);

                        current_object = (GameObject)Instantiate(SelectRandomAnim(), transform.position, Quaternion.identity);
                        play_first_anim = false;

                        current_object.transform.parent = transform;
                        current_object.transform.localPosition = new Vector3(current_object.transform.localPosition.x, current_object.transform.localPosition.y + anim_y_offset, current_object.transform.localPosition.z);

                        anim_texture = (AnimatedTexture)current_object.GetComponentInChildren(typeof(AnimatedTexture));

                        SetCurrentObjectParam();

                        if (has_saved_color)
                        {
                            Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
                            foreach (ChestEmissionRed cer in emissions)
                            {
                                cer.CurrentColor = saved_color;
                            }
                        }
                    }
                }
            }

            // Temporary hide fades down at full game speed and flags need_hide_if, so a later
            // disable can finish the fade.
            if (temp_hide)
            {
                cur_time -= Level.game_delta_time;
                if (cur_time < 0f) {cur_time = 0f;}
                alpha = appear_object.Evaluate(cur_time);
                alpha = SetAlpha(alpha);

                need_hide_if = true;
            }
            else
            {
                // Fade-in runs at half the game time step until SetAlpha returns exactly 1.
                if (alpha < 1.0f)
                {
                    cur_time += Level.game_delta_time/2f;
                    alpha = appear_object.Evaluate(cur_time);
                    alpha = SetAlpha(alpha);
                }
                need_hide_if = false;
            }

            if (drag)
            {
                drag_time += Level.game_delta_time;

                // Example: trash_scale_coeff is 0.75 and the curve gives 1.2. After 0.25 s over
                // the trash the multiplier is 0.75, so the scale is 0.9. It climbs back at 1 per
                // second once the object leaves the trash.
                if (drag_time > GladeLogic.s_drag_scale_time) {drag_time = GladeLogic.s_drag_scale_time;}

                float current_scale = GladeLogic.s_drag_scale.Evaluate(drag_time);

                if (TrashLogic.change_size_distance)
                {
                    current_trash_scale_coeff -= Level.game_delta_time;
                    if (current_trash_scale_coeff < trash_scale_coeff) {current_trash_scale_coeff = trash_scale_coeff;}
                    
                    current_scale = current_scale * current_trash_scale_coeff;

                    start_drag_pos = Vector3.Lerp(start_drag_pos, Vector3.zero, Level.game_delta_time * 5f);
                }
                else
                {
                    current_trash_scale_coeff += Level.game_delta_time;
                    if (current_trash_scale_coeff > 1f) {current_trash_scale_coeff = 1f;}
                    current_scale = current_scale * current_trash_scale_coeff;
                }

                transform.localScale = new Vector3(current_scale, current_scale, current_scale);
            }
            else
            {
                // After release, drag_time keeps advancing, uncapped, along s_drag_scale. This
                // stops only when the curve returns a scale of exactly 1.
                if (transform.localScale.x != 1f)
                {
                    current_trash_scale_coeff = 1f;
                    drag_time += Level.game_delta_time;

                    float current_scale = GladeLogic.s_drag_scale.Evaluate(drag_time);
                    transform.localScale = new Vector3(current_scale, current_scale, current_scale);
                }
            }
        }


        if (is_frog)
        {
            if (init_frog && frog != null)
            {
                // The physics capsule's x/z center is placed under the input capsule, measured
                // from this object's position.
                frog_collider_physics.center = new Vector3(frog_collider_input.bounds.center.x - transform.position.x, frog_collider_physics.center.y, frog_collider_input.bounds.center.z - transform.position.z);
            }

            // A move of more than 0.1 units sends the previous position to the simulation and
            // stores the position RecalculateWaypoints returns.
            if ((last_position - transform.position).magnitude > 0.1f)
            {
                GladeLogic.start_simulation.SetLastPos(last_position);
                last_position = GladeLogic.start_simulation.RecalculateWaypoints (frog_index);
            }
        } 


        // A group-2 object that is enabled and fully opaque swaps the first environment renderer
        // to the shared opaque material with the same _MainTex. It swaps back whenever either
        // condition stops holding.
        if (group == 2)
        {
            if (object_enabled && alpha == 1.0f)
            {
                if (!is_no_transparent_material_set && GetNormalMaterial())
                {  
                    is_no_transparent_material_set = true;

                    GladeLogic.s_no_transparent_material.SetTexture("_MainTex", normal_material.GetTexture("_MainTex"));

                    if (env_renderer != null)
                    {
                        env_renderer.material = GladeLogic.s_no_transparent_material;
                    }
                }
            }
            else
            {
                if (is_no_transparent_material_set)
                {
                    is_no_transparent_material_set = false;

                    if (env_renderer != null)
                    {
                        env_renderer.material = normal_material;
                    }
                }
            }            
        }

    }


    /// <summary>
    /// Caches the renderer and material of the first environment instance. This expects
    /// created_environment_objects[0] to exist and returns false when no renderer or material is
    /// found.
    /// </summary>
    private bool GetNormalMaterial ()
    {
        if (normal_material != null) {return true;}
        
        env_renderer = (Renderer)created_environment_objects[0].GetComponentInChildren(typeof(Renderer));

        if (env_renderer != null) {normal_material = env_renderer.material;}

        if (normal_material == null) {return false;}

        return true;
    }

    private GameObject SelectRandomAnim()
    {
        // last_anim is the highest set slot among anim_3 to anim_5, or 2. Because Random.Range
        // with ints excludes its upper end, +1 makes last_anim reachable. Example: anim_3 and
        // anim_4 set and anim_5 empty gives a pick from 2, 3 and 4. Slots are expected to be
        // filled in order from anim_2.
        int last_anim = 2;
        if (anim_5 != null) { last_anim = 5; }
        else if (anim_4 != null) { last_anim = 4; }
        else if (anim_3 != null) { last_anim = 3; }

        int current_anim = Random.Range(2, last_anim+1);

        if (current_anim == 2) { return anim_2; }
        else if (current_anim == 3) { return anim_3; }
        else if (current_anim == 4) { return anim_4; }
        else if (current_anim == 5) { return anim_5; }

        return anim_1;
    }

    private void SetCurrentObjectParam ()
    {
        // Resets the new child's scale and points every ChestEmissionRed back at the shared
        // emission colour.
        current_object.transform.localScale = new Vector3(1f, 1f, 1f);

        Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
        foreach (ChestEmissionRed cer in emissions)
        {
            cer.emission_red = GladeLogic.s_emission_color_object;
        }
    }

    /// <summary>
    /// Clamps to 0..1 and writes that alpha to every material with a _Color, on this object and on
    /// its environment instances. Renderers at 0.05 or below are disabled. It returns the clamped
    /// value, so a curve value of 1.2 is stored as 1.
    /// </summary>
    private float SetAlpha (float _alpha)
    {
        if (_alpha < 0f) {_alpha = 0f;}
        if (_alpha > 1f) {_alpha = 1f;}
        
        Component[] nut = GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer rend in nut)
        {
            if (rend.material.HasProperty("_Color"))
            {
                Color _color = rend.material.color;
                _color.a = _alpha;
                rend.material.color = _color;
            }
            
            if (_alpha <= 0.05f)
            {
                rend.enabled = false;
            }
            else
            {
                rend.enabled = true;
            }
        }
        
        if (created_environment_objects != null)
        {
            for (int k = 0; k < created_environment_objects.Length; k++)
            { 
                Component[] envs = created_environment_objects[k].GetComponentsInChildren(typeof(Renderer));
                foreach (Renderer env in envs)
                {
                    if (env.material.HasProperty("_Color"))
                    {
                        Color _color = env.material.color;
                        _color.a = _alpha;
                        env.material.color = _color;
                    }

                    if (_alpha <= 0.05f)
                    {
                        env.enabled = false;
                    }
                    else
                    {
                        env.enabled = true;
                    }
                }
            }
        }


        return _alpha;
    }

    public void Show () 
    {
        // Placing a grouped object first asks GladeLogic to move the other objects of the same
        // group to the trash.
        if (group != 0) {GladeLogic.RemoveGroupObjectToTrash(group);}

        Component[] colliders = GetComponents(typeof(Collider));
        foreach (Collider col in colliders)
        {
            col.isTrigger = false;
        }

        // Clearing to_trash, temp_hide and show_future_object ends any fade, so Update switches to
        // its enabled branch.
        object_enabled = true;
        show_future_object = false;
        temp_hide = false;
        to_trash = false;
        
        GladeLogic.AddObjectToEnabledList (gameObject.name);

        if (GladeLogic.s_buy_object_effect != null) {Instantiate(GladeLogic.s_buy_object_effect, transform.position, Quaternion.identity);}

        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z+0.001f);

        gameObject.SetActiveRecursively(true);
        
        if (created_environment_objects != null)
        {
            for (int  i = 0; i <  created_environment_objects.Length; i++)
            {
                created_environment_objects[i].SetActiveRecursively(true);
            }
        }

        Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
        foreach (ChestEmissionRed cer in emissions)
        {
            cer.emission_red = GladeLogic.s_emission_color_object;
        }

        // Frog colliders are set up only once. In every case the frog is thrown back into the
        // simulation after 0.5 s.
        if (is_frog) 
        { 
            if (!init_frog)
            {
                Invoke("AddColliderForFrog", 0.5f);
            }

            Invoke("PauseFrogThrow", 0.5f);
        }
    }

    /// <summary>
    /// Unlike Hide, this deactivates nothing. Update fades the object out, then hides it and moves
    /// it back to start_pos.
    /// </summary>
    public void Hidding ()
    {
        need_set_start_pos = true;
        object_enabled = false;
        show_future_object = false;
    }
    
    /// <summary>
    /// Switches off at once: colliders become triggers, the name leaves the enabled list, and the
    /// object and its environment instances are deactivated. The scale resets to 1.
    /// </summary>
    public void Hide ()
    {
        Component[] colliders = GetComponents(typeof(Collider));
        foreach (Collider col in colliders)
        {
            col.isTrigger = true;
        }

        to_trash = false;
        object_enabled = false;
        show_future_object = false;
        temp_hide = false;

        GladeLogic.RemoveObjectFromEnabledList (gameObject.name);

        gameObject.SetActiveRecursively(false);

        if (created_environment_objects != null)
        {
            for (int i =0; i < created_environment_objects.Length; i++)
            {
                created_environment_objects[i].SetActiveRecursively(false);
            }
        }

        if (is_frog) { Invoke("PauseFrogTake", 0.5f); }

        current_trash_scale_coeff = 1f;
        float start_scale = 1f;
        transform.localScale = new Vector3(start_scale, start_scale, start_scale);
    }

    public void OnMouseOver ()
    {
        if (!mouse_reaction) {return;}

        if (!mouse_over) {mouse_over = true;}

        // While another object is being dragged, hover highlighting is suppressed. The object
        // being dragged has its highlight removed instead.
        if (GladeLogic.drag_mode && !drag) {mouse_over = false;}

        Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));

        if (drag)
        {
            foreach (ChestEmissionRed cer in emissions)
            {
                cer.OnMouseExit();
            }
        }
        else
        {
            if (mouse_over)
            {
                foreach (ChestEmissionRed cer in emissions)
                {
                    cer.OnMouseOver();
                }
            }
        }    
    }

    public void OnMouseExit ()
    {
        if (!mouse_reaction) {return;}

	    mouse_over = false;    

        Component[] emissions = GetComponentsInChildren(typeof(ChestEmissionRed));
        foreach (ChestEmissionRed cer in emissions)
        {
            cer.OnMouseExit();
        }
    }

    public void OnMouseDown ()
    {
        // Only one object can be dragged at a time, guarded by the shared GladeLogic.drag_mode
        // flag.
        if (!mouse_reaction || GladeLogic.drag_mode) {return;}

        drag = true;
        drag_time = 0f;
        GladeLogic.drag_mode = true;
        MouseFollow.glade_object = this;

        // Stored relative to GladeLogic.new_position, so Update can rebuild the target from either
        // anchor.
        start_drag_pos = transform.position - GladeLogic.new_position;

        start_drag_transform_pos = transform.position;
        start_drag_pos.y = start_pos.y;

        save_mass = rigidbody.mass;
        // The mass is scaled for the drag and restored from save_mass in OnMouseUp.
        rigidbody.mass = rigidbody.mass * GladeLogic.s_drag_mass_coeff;

        if (is_frog) { GladeLogic.start_simulation.Take(frog_index); }
    }

    public void OnMouseUp ()
    {
        if (!mouse_reaction || !drag) {return;}

        // DropToTrash runs before the drag state is cleared. The frog throw below is skipped when
        // the drop set to_trash.
        if (TrashLogic.DropObjectOnTrash())
        {
            DropToTrash();
        }
         
        if (drag)
        {
            speed_list.Clear();

            collider.isTrigger = false;

            rigidbody.mass = save_mass;

            drag = false;
            GladeLogic.drag_mode = false;
            MouseFollow.glade_object = null;
        }
        
        if (!to_trash && is_frog)
        {
            GladeLogic.start_simulation.Throw(frog_index);
        }
    }

    private void OnTriggerEnter ()
    {
        collision = true;
    }

    private void OnTriggerExit ()
    {
        collision = false;
    }

    public void DropToTrash ()
    {
        // Only placed objects can be trashed. Hidding starts the fade-out, and to_trash pins the
        // object at drop_pos meanwhile.
        if (!object_enabled) {return;}

        Hidding();

        pressed_false = true;
        to_trash = true;

        // pressed_false stays true only when GladeLogic.AddButton returns false and the object is
        // not a girl.
        if (GladeLogic.AddButton (gameObject.name) || is_girl) { pressed_false = false; }

        drop_pos = transform.position;
        
        // A girl keeps solid colliders and its button price, since it comes back after the
        // fade-out.
        if (!is_girl)
        {
            Component[] colliders = GetComponents(typeof(Collider));
            foreach (Collider col in colliders)
            {
                col.isTrigger = true;
            }

            GladeLogic.SetButtonPriceToZero (gameObject.name);
        }

        temp_hide = false;
    }
    
    public void ShowFutureObject ()
    {
        // The group call runs even when the object is already placed. The preview fade-in happens
        // only for objects that are not enabled.
        GladeLogic.TemporaryRemoveGroupObject (group, true);

        if (object_enabled) {return;}

        show_future_object = true;

        gameObject.SetActiveRecursively(true);
        
        if (created_environment_objects != null)
        {
            for (int  i = 0; i <  created_environment_objects.Length; i++)
            {
                created_environment_objects[i].SetActiveRecursively(true);
            }
        }
    }

    public void HideFutureObject ()
    {
        // Clearing the flag lets Update's fade-out branch run, which ends in Hide when cur_time
        // reaches 0.
        GladeLogic.TemporaryRemoveGroupObject (group, false);

        if (object_enabled) {return;}

        show_future_object = false;
    }

}
