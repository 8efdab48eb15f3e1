/*
 * Watches the object's horizontal movement each frame and swaps its materials and animation to
 * match. Update compares the position with last_pos: a pure z move selects Direction 0, a pure x
 * move selects Direction 1, and a move on both axes picks animation 2 to 5 from last_dir and the
 * signs before selecting Direction 2. The Direction and Acceleration setters choose standard,
 * acceleration or rotate materials, apply them to the renderer's slots and restart
 * AnimatedTexture. Start must cache the standard materials before either setter runs.
 */
using UnityEngine;

public class ChangeMaterial : BaseObj
{
    public Material mat_rotate;
    public Material mat_acceleration_l2r;
    public Material mat_acceleration_r2l;
    public Material mat_rotate_liquid;
    public Material mat_acceleration_l2r_liquid;
    public Material mat_acceleration_r2l_liquid;
    public Material mat_rotate_liquid_2;

    /// <summary>
    /// Materials found on the renderer at Start, restored whenever acceleration is off.
    /// </summary>
    Material standart_mat;
    Material standart_mat_2;
    Material standart_mat_3;

    /// <summary>
    /// Update sets 0 for z moves, 1 for x moves and 2 for moves on both axes.
    /// </summary>
    int direction = 0;
    public bool automatic_change = true;

    Material curr_mat;
    Material curr_mat_2;
    Material curr_mat_3;

    bool acceleration = false;

    Vector3 last_pos;
    /// <summary>
    /// Remembers the last straight Direction, 0 or 1. Direction 2 leaves it unchanged, so diagonal
    /// moves and Acceleration still know the previous axis.
    /// </summary>
    int last_dir = 0;

    AnimationControl anim_control;
    AnimatedTexture anim_tex;

    public bool Acceleration 
    {
        get{ return acceleration; }
        set
        {
            // Repeated values are ignored so the animation is not restarted each time.
            if (acceleration == value)
                return;
            acceleration = value;

            // While rotating, the acceleration flag is only stored, and the next straight
            // Direction applies it.
            if (Direction != 2)
            {
                if (last_dir == 1)
                {
                    if (acceleration)
                    {
                        curr_mat = mat_acceleration_r2l;
                        // Liquid variants replace the second slot only when they are assigned.
                        // Otherwise the slot keeps its previous material.
                        if (mat_acceleration_r2l_liquid != null)
                            curr_mat_2 = mat_acceleration_r2l_liquid;
                    }
                    else
                    {
                        curr_mat = standart_mat;
                        if (standart_mat_2 != null)
                            curr_mat_2 = standart_mat_2;
                        if (standart_mat_3 != null)
                            curr_mat_3 = standart_mat_3;
                    }      
                }

                if (last_dir == 0)
                {
                    if (acceleration)
                    {
                        curr_mat = mat_acceleration_l2r;
                        if (mat_acceleration_l2r_liquid != null)
                            curr_mat_2 = mat_acceleration_l2r_liquid;
                    }
                    else
                    {
                        curr_mat = standart_mat;
                        if (standart_mat_2 != null)
                            curr_mat_2 = standart_mat_2;
                        if (standart_mat_3 != null)
                            curr_mat_3 = standart_mat_3;
                    } 
                }

                renderer.material = curr_mat;

                if (renderer.materials.Length > 1)
                {
                    // The second slot is overwritten in place by copying the shader and
                    // properties, rather than being replaced.
                    renderer.materials[1].shader = curr_mat_2.shader;
                    renderer.materials[1].CopyPropertiesFromMaterial(curr_mat_2);
                }
                if (anim_tex != null)
                    anim_tex.Play();
            }
        }
    }

    public int Direction
    {
        get{ return direction; }
        set{ 
            // Setting the same value does nothing, so materials are reapplied and the animation
            // restarted only on a change.
            if (direction == value)
                return;

                direction = value;
            if (value == 1) // право - лево
            {
                if (acceleration)
                {
                    curr_mat = mat_acceleration_r2l;
                    if (mat_acceleration_r2l_liquid != null)
                        curr_mat_2 = mat_acceleration_r2l_liquid;
                }
                else
                {
                    curr_mat = standart_mat;
                    if (standart_mat_2 != null)
                        curr_mat_2 = standart_mat_2;
                    if (standart_mat_3 != null)
                        curr_mat_3 = standart_mat_3;
                }
                last_dir = 1;
            }
            else if (value == 2 && mat_rotate != null) // вращение
            {
                curr_mat = mat_rotate;
                if (mat_rotate_liquid != null)
                    curr_mat_2 = mat_rotate_liquid;
                if (mat_rotate_liquid_2 != null)
                    curr_mat_3 = mat_rotate_liquid_2;
            }
            else // лево - право
            {
                // Reached for 0, for any other value, and for 2 when mat_rotate is unset. In every
                // one of these cases last_dir becomes 0.
                if (acceleration)
                {
                    curr_mat = mat_acceleration_l2r;
                    if (mat_acceleration_l2r_liquid != null)
                        curr_mat_2 = mat_acceleration_l2r_liquid;
                }
                else
                {
                    curr_mat = standart_mat;
                    if (standart_mat_2 != null)
                        curr_mat_2 = standart_mat_2;
                    if (standart_mat_3 != null)
                        curr_mat_3 = standart_mat_3;
                }
                last_dir = 0;
            }

            renderer.material = curr_mat;
            
            if (renderer.materials.Length > 1)
            {
                renderer.materials[1].shader = curr_mat_2.shader;
                renderer.materials[1].CopyPropertiesFromMaterial(curr_mat_2);
                // A third slot is refreshed only when the renderer has one.
                if (renderer.materials.Length > 2)
                {
                    renderer.materials[2].shader = curr_mat_3.shader;
                    renderer.materials[2].CopyPropertiesFromMaterial(curr_mat_3);
                }
            }
            if (anim_tex != null)
                anim_tex.Play();
        }
    }

    void Start()
    {
        
        // Update uses both components without checks, so automatic_change needs them on the same
        // object.
        anim_control = (AnimationControl) GetComponent(typeof(AnimationControl));
        anim_tex = (AnimatedTexture) GetComponent(typeof(AnimatedTexture));

        // renderer.material returns this renderer's own material instance, which is cached as the
        // standard to return to.
        standart_mat = renderer.material;

        if (renderer.materials.Length > 1)
        {
            standart_mat_2 = renderer.materials[1];
            curr_mat_2 = standart_mat_2;
            if (renderer.materials.Length > 2)
            {
                standart_mat_3 = renderer.materials[2];
                curr_mat_3 = standart_mat_3;
            }
        }

        curr_mat = standart_mat;

        last_pos = transform.position;
    }

    void Update()
    {
        if (automatic_change)
        {
            // Pure z move: reverse when z decreased, play straight animation 1, set Direction 0,
            // then skip to updating last_pos. For example, z going from 10 to 12 with x unchanged
            // gives reverse false.
            if (Mathf.Abs(transform.position.z - last_pos.z) > 0)
            {
                if (transform.position.x == last_pos.x)
                {
                    if (transform.position.z - last_pos.z > 0)
                    {
                        anim_tex.reverse = false;
                    }
                    else
                    {
                        anim_tex.reverse = true;
                    }

                    anim_control.SetAnimation(1);

                    Direction = 0;
                    goto Lname;
                }
            }

            // Pure x move: the same rule on the x axis, with Direction 1. When only one of x and z
            // changed, exactly one of these two branches runs.
            if (Mathf.Abs(transform.position.x - last_pos.x) > 0)
            {
                if (transform.position.z == last_pos.z)
                {
                    if (transform.position.x - last_pos.x > 0)
                    {
                        anim_tex.reverse = false;
                    }
                    else
                    {
                        anim_tex.reverse = true;
                    }

                    anim_control.SetAnimation(1);

                    Direction = 1;
                    goto Lname;
                }
            }

            // Both x and z changed, and the eight checks below map each sign pair and last_dir to
            // one animation. For last_dir 0, +x +z gives 3 reversed and -x +z gives 2. For
            // last_dir 1, +x -z gives 2 reversed and -x -z gives 3. A move in y alone reaches none
            // of these branches.
            if (transform.position.x != last_pos.x || transform.position.z != last_pos.z)
            {
                if (last_dir == 1)
                {
                    if (transform.position.x - last_pos.x > 0)
                    {
                        if (transform.position.z - last_pos.z < 0)
                        {
                            anim_tex.reverse = true;
                            anim_control.SetAnimation(2);
                        }
                    }       
                }

                if (last_dir == 0)
                {
                    if (transform.position.x - last_pos.x < 0)
                    {
                        if (transform.position.z - last_pos.z > 0)
                        {
                            anim_tex.reverse = false;
                            anim_control.SetAnimation(2);
                        }
                    }    
                }

                if (last_dir == 0)
                {
                    if (transform.position.x - last_pos.x > 0)
                    {
                        if (transform.position.z - last_pos.z > 0)
                        {
                            anim_tex.reverse = true;
                            anim_control.SetAnimation(3);
                        }
                    }  
                }

                if (last_dir == 1)
                {
                    if (transform.position.x - last_pos.x < 0)
                    {
                        if (transform.position.z - last_pos.z < 0)
                        {
                            anim_tex.reverse = false;
                            anim_control.SetAnimation(3);
                        }
                    }  
                }

                if (last_dir == 1)
                {
                    if (transform.position.x - last_pos.x > 0)
                    {
                        if (transform.position.z - last_pos.z > 0)
                        {
                            anim_tex.reverse = false;
                            anim_control.SetAnimation(4);
                        }
                    }  
                }

                if (last_dir == 0)
                {
                    if (transform.position.x - last_pos.x < 0)
                    {
                        if (transform.position.z - last_pos.z < 0)
                        {
                            anim_tex.reverse = true;
                            anim_control.SetAnimation(4);
                        }
                    }  
                }

                if (last_dir == 0)
                {
                    if (transform.position.x - last_pos.x > 0)
                    {
                        if (transform.position.z - last_pos.z < 0)
                        {
                            anim_tex.reverse = false;
                            anim_control.SetAnimation(5);
                        }
                    }  
                }

                if (last_dir == 1)
                {
                    if (transform.position.x - last_pos.x < 0)
                    {
                        if (transform.position.z - last_pos.z > 0)
                        {
                            anim_tex.reverse = true;
                            anim_control.SetAnimation(5);
                        }
                    }  
                }

                // Applied after the animation choice. If direction is already 2, the setter
                // returns early and the materials stay as they are.
                Direction = 2;
            }
        // last_pos advances every frame, so each comparison covers one frame's motion.
        Lname:
            last_pos = transform.position;
        }
    }
}
