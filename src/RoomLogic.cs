/*
 * Runs an intro room sequence on the main camera. Start writes a skip prompt through GText,
 * records camera positions pos1 and pos2 and rotations q1 and q2, and sets the woman and girl
 * alphas for the current scene. It then starts TwirlCor, which overlaps ZoomScreen, FadeCor and
 * TwirlScreen, and later runs UnTwirlScreen together with UnZoomScreen. These coroutines share
 * those fields plus time_to_rotate. Under full white, FadeCor swaps the two figures and spawns the
 * fairy, whose dialogue runs in SequentialDialogueLogic. Once the prompt reappears, Escape closes
 * that dialogue and ChangeToSplashMode loads the next scene, at most once.
 */
using UnityEngine;
using System.Collections;
public class RoomLogic : MonoBehaviour
{
    public float woman_2_delay = 3.0f;
	public Texture room_end_woman_texture2;
	public Transform press_escape_text;
	Vector3 viewport_text_pos;

	/// <summary>
	/// In scenes other than "_Room", swaps the woman's texture woman_2_delay seconds after Start.
	/// Start launches it by name.
	/// </summary>
	IEnumerator ChangeWomanFrameDelayed()
	{
		yield return new WaitForSeconds(woman_2_delay);
		woman_renderer.material.mainTexture = room_end_woman_texture2;
	}

        void Start()
        {
            if (SceneManager.CurrentScenePrefabName != "_Room")
            {
                Debug.Log("bang!");
                StartCoroutine("ChangeWomanFrameDelayed");
            }
            GText g = GameObject.Find("gfont").GetComponent<GText>();
            string text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text.press_escape_to_skip;
            // The callback is set before RewriteText so the prompt hides as soon as the text
            // finishes writing.
            g.write_text_finished_callback = HideEscapeText;
            g.RewriteText(text);

            // pos1 and pos2 differ from the camera's start position only in x, which is set from
            // start_x and end_x, so the zoom also pans sideways.
            pos = Camera.main.transform.position;
            pos1 = pos;
            pos2 = pos;

            pos1.x = start_x;
            pos2.x = end_x;

            viewport_text_pos = Camera.main.WorldToViewportPoint(press_escape_text.position);

            // Both rotations turn by rotations_number full turns, so q1, q2 and q3 can point the
            // same way; the spins therefore turn by path_s from q1 and q2 instead of lerping.
            path_s = rotations_number * 360f;
            q1 = Camera.main.transform.rotation;
            Camera.main.transform.Rotate(new Vector3(0, 0, -path_s));
            q2 = Camera.main.transform.rotation;
            Camera.main.transform.Rotate(new Vector3(0, 0, -path_s));
            q3 = Camera.main.transform.rotation;
            // The camera is put back to q1, so the scene starts unrotated.
            Camera.main.transform.rotation = q1;

            InitGirl();

            TwirlEffect();
        }

    void HideEscapeText()
    {
        press_escape_text.gameObject.SetActiveRecursively(false);
    }

    void ShowEscapeText()
    {
        Debug.Log("show escape text!");
        can_press_escape = true;
        press_escape_text.gameObject.SetActiveRecursively(true);
    }

	
    void TwirlEffect()
    {
		StartCoroutine("TwirlCor");
    }

    /// <summary>
    /// Sequences the effect. After twirl_delay_initial, the zoom and the fade start together. With
    /// percent_to_start_rotation 25 and time_to_change_ortho 5, the spin starts 1.25 s later and
    /// lasts 3.75 s, so it ends with the zoom. The unspin and unzoom then start together.
    /// </summary>
    IEnumerator TwirlCor()
    {
        yield return new WaitForSeconds(twirl_delay_initial);
        StartCoroutine(ZoomScreen());
        StartCoroutine("FadeCor");
        float percent = percent_to_start_rotation / 100f;
        yield return new WaitForSeconds(time_to_change_ortho * percent);
        time_to_rotate = time_to_change_ortho * (1f - percent);
        StartCoroutine(TwirlScreen());
        yield return new WaitForSeconds(time_to_rotate);
        // Recomputed for the unspin, scaled from time_to_change_ortho_out instead: 5 * 0.75 = 3.75
        // s by default.
        time_to_rotate = time_to_change_ortho_out * (1f - percent);
        StartCoroutine(UnTwirlScreen());
        StartCoroutine(UnZoomScreen());
	}

    /// <summary>
    /// Fades a white overlay in at one alpha unit per second. While the screen is fully white it
    /// swaps the figures and spawns the fairy, holds for fade_inbetween_delay, then fades back out.
    /// </summary>
    public IEnumerator FadeCor()
    {
        yield return new WaitForSeconds(fade_start_delay);

        // This local fixes the rate and hides the public field of the same name within this
        // method.
        float speed_multiplier = 1f;
        draw_fade_texture = true;
        while (fade_alpha < 1f)
        {
            fade_alpha += speed_multiplier * Time.deltaTime;
            // Clamping lets the loop end exactly at 1 even when a long frame overshoots.
            if (fade_alpha > 1f)
            {
                fade_alpha = 1f;
            }
            yield return null;
        }

        ChangeGirl();

        MegaStartFairy();

        yield return new WaitForSeconds(fade_inbetween_delay);

        while (fade_alpha > 0f)
        {
            fade_alpha -= speed_multiplier * Time.deltaTime;
            if (fade_alpha < 0f)
            {
                fade_alpha = 0f;
            }
            yield return null;
        }

        draw_fade_texture = false;
    }

    public float percent_to_start_rotation = 25f;

    public float fade_start_delay = 2f;
    public float fade_inbetween_delay = 1f;
    public float speed_multiplier = 1f;

    public float conversion_fade_time = 1f;

    /// <summary>
    /// Drives both the pan and the orthographic size through ortho_change_curve. With the default
    /// values, a curve value of 0.5 gives x = 56 and size 288. Lerp clamps its factor, so curve
    /// values outside 0 to 1 stop at the ends.
    /// </summary>
    IEnumerator ZoomScreen()
    {
        float t = 0f;
        while (t < time_to_change_ortho)
        {
            float kt = t / time_to_change_ortho;
            float c = ortho_change_curve.Evaluate(kt);
            Camera.main.transform.position = Vector3.Lerp(pos1, pos2, c);
            Camera.main.orthographicSize = Mathf.Lerp(base_ortho_size, target_ortho_size, c);

            yield return null;

            // Time is added after the yield, so the first frame always applies the curve at 0.
            t += Time.deltaTime;
        }
    }

    IEnumerator ShowEscapeTextCor()
    {
        yield return new WaitForSeconds(2f);
        ShowEscapeText();
    }

    /// <summary>
    /// Plays ZoomScreen backwards, with kt going from 1 toward 0. A nonzero skip_time starts
    /// partway back: with time_to_change_ortho_out 5 and skip_time 2.5, the first frame uses kt
    /// 0.5. It also schedules the skip prompt to show 2 s later.
    /// </summary>
    IEnumerator UnZoomScreen()
    {
        StartCoroutine("ShowEscapeTextCor");

        float t = skip_time;
        while (t < time_to_change_ortho_out)
        {
            float kt = 1f - t / time_to_change_ortho_out;
            float c = ortho_change_curve.Evaluate(kt);
            Camera.main.transform.position = Vector3.Lerp(pos1, pos2, c);
            Camera.main.orthographicSize = Mathf.Lerp(base_ortho_size, target_ortho_size, c);

            yield return null;

            t += Time.deltaTime;
        }
    }

    /// <summary>
    /// Spins about the camera's local z axis starting from q1. With rotations_number 2, path_s is
    /// 720, so a curve value of 0.5 is one full turn.
    /// </summary>
    IEnumerator TwirlScreen()
    {
        float t = 0f;
        while (t < time_to_rotate)
        {
            float kt = t / time_to_rotate;
            float c = rotation_curve.Evaluate(kt);
            Camera.main.transform.rotation = q1 * Quaternion.Euler(0, 0, -path_s * c);

            yield return null;

            t += Time.deltaTime;

        }
    }

    /// <summary>
    /// Continues the spin from q2 over the time_to_rotate set for the unspin, starting at skip_time
    /// like UnZoomScreen.
    /// </summary>
    IEnumerator UnTwirlScreen()
    {
        float t = skip_time;
        while (t < time_to_rotate)
        {
            float kt = t / time_to_rotate;
            float c = rotation_curve.Evaluate(kt);
            Camera.main.transform.rotation = q2 * Quaternion.Euler(0, 0, -path_s * c);

            yield return null;

            t += Time.deltaTime;

        }
    }

    void MegaStartFairy()
    {
        StartCoroutine("CorCor");
    }

    /// <summary>
    /// After before_fairy_delay, spawns fairy_go as a sibling of this object at the parent's local
    /// origin, then schedules the dialogue start.
    /// </summary>
    IEnumerator CorCor()
    {
        yield return new WaitForSeconds(before_fairy_delay);
        GameObject fffairy = (GameObject)Instantiate(fairy_go);
        fffairy.transform.parent = transform.parent;
        fffairy.transform.localPosition = Vector3.zero;
        Debug.Log("start!");
        Invoke("StartGirlAndDialogue", delay_before_start_dialogue);

    }

    /// <summary>
    /// Setting the static flag first lets SequentialDialogueLogic's Update run its handler from now
    /// on.
    /// </summary>
    void StartGirlAndDialogue()
    {
        SequentialDialogueLogic.use_update = true;
        SequentialDialogueLogic.I.StartGirlAndDialogue();
    }

    /// <summary>
    /// In "_Room" the woman starts opaque and the girl transparent; in other scenes it is the
    /// reverse. ChangeGirl later crossfades them the other way.
    /// </summary>
    void InitGirl()
    {
        if (SceneManager.CurrentScenePrefabName == "_Room") {
             

            Hidden.minigameNumber = 1;
            SetWomanAlpha(1f);
            SetGirlAlpha(0f);
        }
        else
        {
            SetWomanAlpha(0f);
            SetGirlAlpha(1f);
        }
    }

    void ChangeGirl()
    {
        if (SceneManager.CurrentScenePrefabName == "_Room")
        {
            StartCoroutine("WomanToGirl");
        }
        else
        {
            StartCoroutine("GirlToWoman");
        }
    }

    bool show_level = true;

    /// <summary>
    /// Runs on each IMGUI pass. The overlay's alpha comes from GUI.color, which FadeCor drives
    /// through fade_alpha.
    /// </summary>
    private void OnGUI() {

        GamePausedWindow.AdditionalGUI1();
        GamePausedWindow.AdditionalGUI2();

        if (draw_fade_texture)
        {
            Color col = GUI.color;
            col.a = fade_alpha;
            GUI.color = col;
            GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), fade_white_texture);
        }
    }

    /// <summary>
    /// Crossfades over conversion_fade_time. With 1 s, at t = 0.25 the woman is at 0.75 alpha and
    /// the girl at 0.25.
    /// </summary>
    IEnumerator WomanToGirl()
    {
        Instantiate(conversion_fx, woman_renderer.transform.position, Quaternion.identity);
        float t = 0f;
        while (t < conversion_fade_time)
        {
            SetWomanAlpha(1f - t / conversion_fade_time);
            SetGirlAlpha(t / conversion_fade_time);

            yield return null;
            t += Time.deltaTime;
        }
    }

    /// <summary>
    /// Mirror of WomanToGirl, used outside "_Room".
    /// </summary>
    IEnumerator GirlToWoman()
    {
        Instantiate(conversion_fx, woman_renderer.transform.position, Quaternion.identity);
        float t = 0f;
        while (t < conversion_fade_time)
        {
            SetGirlAlpha(1f - t / conversion_fade_time);
            SetWomanAlpha(t / conversion_fade_time);

            yield return null;
            t += Time.deltaTime;
        }
    }

    void SetWomanAlpha(float a)
    {
        Color c = woman_renderer.material.color;
        c.a = a;
        woman_renderer.material.color = c;
    }

    void SetGirlAlpha(float a)
    {
        Color c = girl_renderer.material.color;
        c.a = a;
        girl_renderer.material.color = c;
    }

    void Update()
    {
        Level.game_delta_time = Time.deltaTime;
        // Escape counts only after ShowEscapeText has set can_press_escape, and only once because
        // of cor_started.
        if (can_press_escape && Input.GetKeyDown(KeyCode.Escape) && !cor_started)
        {
            cor_started = true;
            // Stops only the sequencer started under that name, so no further phases begin; phases
            // it already started keep running.
            StopCoroutine("TwirlCor");
            StartCoroutine("Cor");
        }
    }

    bool cor_started;

    /// <summary>
    /// Closes the dialogue, gives it 1 s, then changes scene.
    /// </summary>
    IEnumerator Cor()
    {
        SequentialDialogueLogic.I.DelayedCloseDialogue2();
        yield return new WaitForSeconds(1f);
        ChangeToSplashMode();
    }

    public GameObject fairy_go;

    public Renderer girl_renderer;

    public Renderer woman_renderer;

    public GameObject conversion_fx;

    public string next_scene_name = "_Splash";
    public float delay_before_start_dialogue;

    bool change_to_splash_mode = false;
    Vector3 pos;
    Vector3 pos1;
    Vector3 pos2;
    
    public AnimationCurve ortho_change_curve;
    public AnimationCurve rotation_curve;
    public Texture fade_white_texture;

    bool draw_fade_texture;
    float fade_alpha;

    float time_to_rotate = 5f;

    public float before_fairy_delay = 2f;

    float base_ortho_size = 384f;

    public float target_ortho_size = 192f;

    public float time_to_change_ortho = 5f;

    public float time_to_change_ortho_out = 5f;

    public float rotations_number = 2f;

    float path_s;

	public float skip_time = 0.0f;

    public float twirl_delay_initial = 1f;

    float start_x = 0.5f;
    float end_x = 111.5f;

    Quaternion q1;
    Quaternion q2;
    Quaternion q3;

    bool ctsLoaded = false;

    bool can_press_escape;

    /// <summary>
    /// Can be reached from Cor and from SequentialDialogueLogic's scheduled Invoke. ctsLoaded makes
    /// only the first call load a scene.
    /// </summary>
    void ChangeToSplashMode()
    {
        if (ctsLoaded) return;
        ctsLoaded = true;
        change_to_splash_mode = false;
        // A replayed intro leaving for any scene other than "_Intro_end" goes to "_Splash" with
        // the return flags set, ignoring next_scene_name.
        if (MegaGUI.watch_intro_again_mode && next_scene_name != "_Intro_end")
        {
            MegaGUI.watch_intro_again_mode = false;
            MegaGUI.entered_from_game = true;
            Debug.Log("go to map!");
            MegaGUI.from_intro_room = true;
            SceneManager.LoadLevel("_Splash");
        }
        else
        {
            // Only the "_Intro_end" path turns off the loading screen and raises NeedWhite before
            // loading.
            if (next_scene_name == "_Intro_end")
            {
                SceneManager.I.need_loading_screen = false;
                SceneManager.NeedWhite = true;
            }
            SceneManager.LoadLevel(next_scene_name);
        }
    }
}
