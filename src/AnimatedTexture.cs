/*
 * Animates a sprite sheet by moving the renderer's texture offset and scale to one cell of a frame
 * grid. Update drives SetSpriteAnimation, which advances a fractional frame counter from fps and
 * Level.game_delta_time, then wraps, clamps or bounces it according to loop, reverse and
 * ping_pong, and finally turns the whole-cell index into a UV offset. The Play overloads and Pause
 * reset or freeze the shared timing fields. Pause stores elapsed time in begin_time so that a
 * later Play can resume from it. Optional pauses before the first frame and between loops, and a
 * wait-for-cycle-end mode, run on the same counters.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviourEx
{
    public int frame_size_x = 128;
    public int frame_size_y = 128;
    public int total_cells = 16;
    public int fps = 10;
    public int start_frame = 0;
    public bool ping_pong = false;
    public float paused_before_start = 0.0f;
    public float paused_between_loop = 0.0f;
    public float random_time_between_loop = 0.0f;
    /// <summary>
    /// Extra pause length drawn between minus and plus random_time_between_loop each time a loop
    /// pause starts, so it can also shorten the pause.
    /// </summary>
    float  curr_random_time_between_loop;
    bool wait_end = false;

    public bool reverse = false;
    public bool loop = true;
    public bool random_flag = false;
    public bool play_automatically = true;
    private bool flipflop_state = true;
    bool paused = false;
    bool end = false;
    /// <summary>
    /// Fractional frame position; index holds its whole-cell part after wrapping or clamping, and
    /// only index picks the cell that is shown.
    /// </summary>
    float num_frame = 0;
    int index = 0;

    /// <summary>
    /// start_time counts seconds waited toward paused_before_start. begin_time is the start time
    /// used by looped ping-pong, or the elapsed seconds while paused.
    /// </summary>
    float start_time = 0.0f;
    float between_loop_time = 0.0f;
    bool loop_pause = false;
    /// <summary>
    /// Set when a between-loop pause starts and cleared once index is back at 0, so the pause fires
    /// once per cycle rather than on every frame spent on the last cell.
    /// </summary>
    bool will_loop_pause = false;
    float begin_time = 0.0f;
    public bool destroy_parent_after_end = false;
    public int y_offset = 0;
    public bool random_pause = false;
    public float random_pause_max_time = 1.0f;

    public bool dont_render_in_pause = false;
    bool render_disabled = false;

    public bool disable_after_start = false;

    Vector2 offset;

    /// <summary>
    /// An impossible offset, so that the next SetSpriteAnimation always writes offset and scale to
    /// the material.
    /// </summary>
    Vector2 last_offset = new Vector2(-100.0f, -100.0f);

    int tex_width = 0, tex_height = 0;

    Vector2 tex_size;

    int tex_col;

    int u_index;

    int v_index;

    /// <summary>
    /// Position within the current cycle, used only while WaitEnd is set; it keeps counting past
    /// the last cell so the end can be detected even though index wraps.
    /// </summary>
    float curr_index;

    int last_tex_width = 0, last_tex_height = 0;

    public string mat_name = "_MainTex";

    // Function to play the animation
    public void Play()
    {
        paused = false;
        end = false;
        // Reverse play starts just below total_cells so that index truncates to the last cell;
        // with 16 cells this gives 15.9 and index 15.
        if (reverse)
            Frame = total_cells - 0.1f;
        else
            Frame = 0;
        start_time = 0.0f;
        begin_time = Time.time;
        wait_end = false;
        flipflop_state = true;
        last_offset = new Vector2(-100.0f, -100.0f);
        // Renders the first frame at once instead of waiting for the next Update.
        SetSpriteAnimation();
    }

    public void Play(bool start_from_begin, bool looped)
    {
        paused = false;
        end = false;

        if (start_from_begin)
        {
            if (reverse)
                Frame = total_cells - 0.1f;
            else
                Frame = 0;
        }

        loop = looped;
        start_time = 0.0f;
        begin_time = Time.time;
        wait_end = false;
        flipflop_state = true;
    }

    public void Play(bool start_from_begin, bool looped, bool pingpong)
    {
        paused = false;
        end = false;
        if (start_from_begin)
        {
            if (reverse)
                Frame = total_cells - 0.1f;
            else
                Frame = 0;
            begin_time = Time.time;
        }
        else
        {
            // Pause left the elapsed seconds in begin_time; subtracting them from now rebuilds a
            // start time, so looped ping-pong continues from the phase where it stopped.
            begin_time = Time.time - begin_time;
        }
        loop = looped;
        ping_pong = pingpong;

        start_time = 0.0f;
        flipflop_state = true;
        wait_end = false;
    }

    public void ResetLastOffset()
    {
        last_offset = new Vector2(-100.0f, -100.0f);
    }
    // Function to know if the animation is being played
    public bool IsPlaying()
    {
        // Reflects only the paused flag; a finished animation still reports true unless it was
        // paused.
        return !paused;
    }

    // Property to set or get the current frame of the animation
    public float Frame
    {
        set
        {
            if (total_cells != 0)
            {
                // Both values wrap into one cycle: 17.5 with 16 cells gives index 1 and num_frame
                // 1.5. With zero cells both reset to 0, which avoids a modulo by zero.
                index = (int)value % total_cells;
                num_frame = value % total_cells;
            }
            else
            {
                index = 0;
                num_frame = 0;
            }
        }
        get { return num_frame; }
    }

    // Function to pause the animation
    public void Pause()
    {
        // Draws the current frame before freezing, then turns begin_time into elapsed seconds for
        // a later resume.
        SetSpriteAnimation();
        paused = true;
        begin_time = Time.time - begin_time;
    }

    // Function to know if the animation ended
    public bool IsFinished()
    {
        return end;
    }

    public int GetIndex()
    {
        return index;
    }

    public int TextureFrame()
    {
        // Cell number in the whole sheet, since the animation begins start_frame cells in.
        return index + start_frame;
    }
    void SetSpriteAnimation()
    {
        // Without the texture the cell size can't be computed, so the call only logs and returns.
        if (renderer.material.GetTexture(mat_name) == null)
        {
            Debug.Log("object " + gameObject.name + " not have texture");
            return;
        }

        // During a between-loop pause the frame stays still. The renderer is hidden if requested
        // and is shown again once the pause length has passed.
        if (loop_pause)
        {
            if (!render_disabled && dont_render_in_pause)
            {
                render_disabled = true;
                renderer.enabled = false;
            }

            between_loop_time += Level.game_delta_time;
            if (between_loop_time > paused_between_loop + curr_random_time_between_loop)
            {
                render_disabled = false;
                renderer.enabled = true;
                loop_pause = false;
            }
            return;
        }

        if (paused || end)
        {
            return;
        }

        // Starts a loop pause when a looping animation reaches its last cell. For example,
        // paused_between_loop 1 with random_time_between_loop 0.5 waits between 0.5 and 1.5
        // seconds.
        if (!will_loop_pause && loop && paused_between_loop > 0.0f && !loop_pause && index == total_cells - 1)
        {
            between_loop_time = 0.0f;
            curr_random_time_between_loop = Random.Range(-random_time_between_loop, random_time_between_loop);
            loop_pause = true;
            will_loop_pause = true;
        }
        else if (index == 0)
        {
            will_loop_pause = false;
        }
        end = false;
        // Until paused_before_start seconds have passed, only start_time advances, so the first
        // cell stays on screen.
        if (start_time > paused_before_start)
        {
            if (ping_pong)
            {
                if (loop)
                {
                    // Looped ping-pong derives the frame from absolute time instead of
                    // accumulating it: with fps 10, 16 cells and 0.15 seconds elapsed,
                    // PingPong(1.5, 1) is 0.5 and num_frame is 8.
                    num_frame = Mathf.Lerp(0, total_cells, Mathf.PingPong((Time.time-begin_time) * (float)fps, 1.0f));
                }
                else if (flipflop_state)
                {
                    // One-shot ping-pong runs forward, turns at the last cell, and sets end when
                    // it comes back to 0.
                    num_frame += Level.game_delta_time * (float)fps;
                    if (num_frame > total_cells)
                    {
                        num_frame = total_cells-1;
                        flipflop_state = false;
                    }
                }
                else
                {
                    num_frame -= Level.game_delta_time * (float)fps;
                    if (num_frame <= 0)
                    {
                        num_frame = 0;
                        end = true;                       
                    }
                }
            }            
            else if (reverse)
                num_frame -= Level.game_delta_time * (float)fps;
            else
                num_frame += Level.game_delta_time * (float)fps;

            index = (int)num_frame;

                    
        }
        else
        {
            start_time += Level.game_delta_time;
        }
        if (loop && !wait_end)
        {
            // The double modulo keeps negative indexes from reverse play in range: -1 with 16
            // cells gives (-1 + 16) % 16 = 15.
            index = (index % total_cells + total_cells) % total_cells;
        }
        else if (wait_end)
        {
            if (loop)
            {
                index = (index % total_cells + total_cells) % total_cells;
            }

            // WaitEnd lets a looping animation finish its current cycle. curr_index advances
            // unwrapped, and once it passes the end the animation stops on the last cell, or on
            // the first cell in reverse; ping-pong is excluded from this stop.
            if (reverse)
                curr_index -= Level.game_delta_time * (float)fps;
            else
                curr_index += Level.game_delta_time * (float)fps;


            if (!ping_pong)
            {
                if (!reverse && curr_index > total_cells - 1)
                {
                    index = total_cells - 1;
                    num_frame = index;
                    end = true;
                }
                
                if (reverse && curr_index < 0)
                {
                    index = 0;
                    num_frame = index;
                
                    end = true;
                }
            }
        }
        else if (!ping_pong)
        {
            // Without loop, play stops on the last cell, or on the first cell in reverse, and sets
            // end.
            if (!reverse && index > total_cells - 1)
            {
                index = total_cells - 1;
                num_frame = index;
                end = true;
            }

            if (reverse && num_frame < 0)
            {
                index = 0;
                num_frame = index;

                end = true;
            }
        }

        tex_width = renderer.material.GetTexture(mat_name).width;
        tex_height = renderer.material.GetTexture(mat_name).height;
        // Whole frames per texture row; integer division drops any partial column.
        tex_col = tex_width/ frame_size_x;

        // Size of one cell in UV units; a 512-pixel texture with 128-pixel frames gives 0.25 on
        // each axis.
        tex_size = new Vector2(1.0f / ((float)tex_width /(float)frame_size_x), 1.0f / ((float)tex_height / (float)frame_size_y));

        u_index = (index + start_frame) % tex_col;

        v_index = (index + start_frame) / tex_col;

        offset.x = (u_index) * tex_size.x;
        // UV origin is bottom-left, so rows are counted down from the top. In the 512 example with
        // 4 columns, cell 5 is u 1 and v 1, which gives offset (0.25, 0.5), less y_offset pixels
        // as a fraction of the height.
        offset.y = 1.0f-tex_size.y - v_index * tex_size.y - (float)y_offset / (float)tex_height;
        // The material is written only when the cell or the texture size has changed.
        if (last_offset != offset || last_tex_width != tex_width || last_tex_height != tex_height)
        {
            renderer.material.SetTextureOffset(mat_name, offset);
            renderer.material.SetTextureScale(mat_name, tex_size);

            // Any further materials on the same renderer get the same offset and scale.
            if (renderer.materials.Length > 1)
            {
                for (int i=1; i<renderer.materials.Length; i++)
                {
                    renderer.materials[i].SetTextureOffset(mat_name, offset);
                    renderer.materials[i].SetTextureScale(mat_name, tex_size);
                }
            }

            last_offset = offset;
            last_tex_width  = tex_width;
            last_tex_height = tex_height;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (random_flag)
        {
            // Random.Range with integers excludes the upper bound, so the start frame falls
            // between 0 and total_cells minus 2.
            Frame = Random.Range(0, total_cells - 1);
        }

        if (random_pause)
        {
            paused_before_start = Random.Range(0.0f, random_pause_max_time);
        }
        if (!play_automatically)
        {
            Pause();
        }

        flipflop_state = true;
        SetSpriteAnimation();
        start_time = 0.0f;
        begin_time = Time.time;
        wait_end = false;

        // Shows the first frame and then stops Update, leaving a static cell.
        if (disable_after_start)
        {
            enabled = false;
        }
    }

    public bool WaitEnd
    {
        set { 
            wait_end = value;
            if (wait_end)
            {
                // Reduces num_frame to its position in the current cycle; 37.5 with 16 cells gives
                // 37.5 - 32 = 5.5.
                curr_index = num_frame - Mathf.Floor(num_frame / total_cells) * total_cells;
            }           
        }
        get { return wait_end; }
    }

    
    void Update()
    {
        // A hidden renderer freezes the animation, except during the pause between loops, which turns
        // the renderer back on.
        if (renderer.enabled || render_disabled)
        {
            SetSpriteAnimation();
        }

        if (this.end)
        {
            // A finished animation can remove its parent object, and Unity destroys this child
            // along with it.
            if (destroy_parent_after_end && transform.parent!=null)
                Destroy(transform.parent.gameObject);
        }
    }
}
