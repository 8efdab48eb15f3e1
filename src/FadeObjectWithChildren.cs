/*
 * Fades the alpha of a shader color on every renderer under this object, including its own,
 * keeping one working color per renderer. Start caches the renderers and their colors. Each Fade
 * step computes a single alpha and copies it into the entries before writing all the materials.
 * Looping mode ping-pongs, while one-shot mode rises, waits delay_in_between seconds, falls, and
 * pauses itself once alpha is approximately minimum. During the fall, renderers named H or P are
 * handled apart, according to mega_flag.
 */
using UnityEngine;

public class FadeObjectWithChildren : MonoBehaviour
{
    private Component[] component_renderers_in_children;
    private Renderer[] renderers_in_children;
    private int renderers_count;
    /// <summary>
    /// One color per renderer, in the order of renderers_in_children; only alpha changes, so each
    /// keeps its own tint.
    /// </summary>
    public Color[] fade_c;
	/// <summary>
	/// During the fall, when set, renderers named H and P keep their current alpha; when clear,
	/// they are forced to 0.
	/// </summary>
	public bool mega_flag ;
    public float minimum;
    public float maximum = 1f;
    public float speed = 100f;
    private float x1;
    public float delay_before_start;
    public float delay_in_between;
    private float old_time;
    private float old_time2;

    private bool paused;

    public bool one_shot = true;
    private bool flipflop_state;
    public bool flipflop = true;
    public bool play_automatically = true;
    private bool first_iteration_after_delay = true;

    private Time tim;
    // Use this for initialization
    public string color_name_in_shader = "_Color";
    private float alpha_value;

    void Start()
    {


        // GetComponentsInChildren returns Component[], so the results are cast into a Renderer
        // array once here.
        component_renderers_in_children = gameObject.GetComponentsInChildren(typeof(Renderer));

        renderers_count = component_renderers_in_children.Length;
        renderers_in_children = new Renderer[renderers_count];
        for (int i = 0; i < renderers_count; i++)
        {
            renderers_in_children[i] = (Renderer)component_renderers_in_children[i];
        }

        fade_c = new Color[renderers_count];
        for (int i = 0; i < renderers_count; i++)
        {
            fade_c[i] = renderers_in_children[i].material.GetColor(color_name_in_shader);
        }
        old_time = 0;
        // Every cached color starts at minimum alpha; the materials get it on the first write.
        if (play_automatically == false) { Pause(); } else { for (int i = 0; i < renderers_count; i++) { fade_c[i].a = minimum; } flipflop_state = flipflop; } 
    }

    public void Play()
    {
        x1 = 0;
        flipflop_state = flipflop;
        old_time = 0;
        first_iteration_after_delay = true;
        paused = false;
    }

    public void Pause()
    {
        paused = true;
    }

    public bool IsMinimum()
    {
        // Checks only entry 0, which holds the shared alpha unless that renderer is named H or P.
        return fade_c[0].a == minimum;
    }

    public bool IsMaximum()
    {
        return fade_c[0].a == maximum;
    }

    void Fade()
    {
        if (old_time > delay_before_start)
        {
            if (one_shot == false)
            {
                // Ping-pong starts at maximum: x1 = 0 gives maximum, x1 = 1 minimum.
                alpha_value = Mathf.Lerp(maximum, minimum, Mathf.PingPong(x1, 1));
                for (int i = 0; i < renderers_count; i++) { fade_c[i].a = alpha_value; }
            }

            else if (flipflop_state == true)
            {
                alpha_value = Mathf.Lerp(minimum, maximum, x1);
                for (int i = 0; i < renderers_count; i++) { fade_c[i].a = alpha_value; }
                if (alpha_value == maximum)
                {
                    flipflop_state = false;
                    x1 = 0;
                    old_time2 = 0;
                }
            }
            else
            {
                if (old_time2 > delay_in_between)
                {
                    if (first_iteration_after_delay) { x1 = 0; first_iteration_after_delay = false; }
                    alpha_value = Mathf.Lerp(maximum, minimum, x1);
                    for (int i = 0; i < renderers_count; i++)
                    {
						if (mega_flag){
							if ((renderers_in_children[i].gameObject.name != "H") && (renderers_in_children[i].gameObject.name != "P")){
                            fade_c[i].a = alpha_value;
							}
						}
						else{
							if ((renderers_in_children[i].gameObject.name == "H") || (renderers_in_children[i].gameObject.name == "P")){
                            fade_c[i].a = 0;
							}
							else{
							fade_c[i].a = alpha_value;   
							}
						}
                    }
                    // Approximately lets the fall stop even when the value is not exactly minimum;
                    // Play restarts it.
                    if (Mathf.Approximately(alpha_value, minimum)) { Pause(); }
                }
                else
                {
                    old_time2 += Time.deltaTime;
                }
            }

            // All materials are written every step, including during the wait.
            for (int i = 0; i < renderers_count; i++) { renderers_in_children[i].material.SetColor(color_name_in_shader, fade_c[i]); }
            // At the default speed 100, x1 passes 1 in about one frame at 60 fps, so each blend is
            // nearly instant.
            x1 = x1 + speed * Time.deltaTime;
        }
        else
        {
            old_time += Time.deltaTime;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {
            Fade();
        }
    }
}
