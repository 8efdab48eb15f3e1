/*
 * Holds the mail minigame's shared tuning and state as the singleton I, which konvert and marka
 * components read. Awake picks noIndexMode from the static minigameNumber and hides the slots in
 * that mode. Start creates completion_state with a flag array for Marka and one for PostCode. Each
 * frame, Update caches whether any konvert is mid-cycle, raycasts from the mouse to set the cursor
 * flag and choose which marka keeps its oreol, and clears the drag flags once the left button is
 * up. OnGUI turns that flag into the lapka cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it persists across scene loads; Awake maps 1 to noIndexMode on and 2 to off, and
    /// any other value keeps the inspector setting.
    /// </summary>
    public static int minigameNumber = 2;

    public bool konvert_is_in_the_air;
    public GameObject land_fx;

    /// <summary>
    /// Assigned in Awake; a second MailManager would replace it.
    /// </summary>
    public static MailManager I;
    public Vector2 marka_size = new Vector2(95, 67);
    public Vector2 postcode_size = new Vector2(106, 28);
    public AnimationCurve konvert_markaslideoff_curve;

    public float grab_range = 20;
    public float grab_angle = 25;

    public AnimationCurve konvert_rotation_curve;
    public AnimationCurve konvert_scale_curve;
    public Vector3 konvert_shadow_offset = new Vector3(40, 30, 0);
    public AnimationCurve konvert_shadow_offset_curve;
    public float konvert_scale_factor = 1.2f;
    public AnimationCurve konvert_scale_curve_2;
    public AnimationCurve konvert_rotation_curve_2;
    public AnimationCurve konvert_shadow_offset_curve_2;
    public Color konvert_emission_hover_color = Color.green;
    public float konvert_afterflip_delay = 2;

    public Color dragobject_emission_hover_color = Color.green;
    public float piece_rotate_speed = 300;

    public AnimationCurve dragobject_scale_curve;
    public AnimationCurve dragobject_shadow_offset_curve;
    public AnimationCurve dragobject_oreol_alpha_curve;

    public GameObject icon_find_effect;
    public float iconfx_delay = 0.5f;

    public Dictionary<SlotType, bool[]> completion_state;

    public bool noIndexMode;
    public LetterIconScript[] icons;
    public float allow_sound_delay = 1.5f;

    public bool is_dragrotating;
    public bool is_dragging;

    public Transform[] marka_list;
    public Transform[] slot_list;
    public LetterLogic[] konvert_list;
    private bool is_any_kovert_rotating;
    public float drag_object_scale_k = 0.2f;
    public float dragclick_Yoffset = 10;
    public Texture cursor1;
    public Texture cursor2;
    public Vector2 cursor1_offset = new Vector2(6, 14);
    public Vector2 cursor2_offset = new Vector2(11, 14);
    public float land_to_slot_dokrutka_speed = 30;
    public float teleport_alpha_speed = 1f;

    /// <summary>
    /// Also sets the length of both completion_state arrays.
    /// </summary>
    private int n = 6; // размер игрового поля в слотах
    private Vector2 slot_size = new Vector2(20, 20); //размер одного слота в пикселях
    public float emission_hover_speed = 1;
    public float hover_delay = 1.5f;

    public float oreol_hover_speed = 1;
    public float drag_alpha_speed = 1;
    public float arrows_starthover_delay = 1;
    private bool puzzle_solved;
    private bool mode_corners, mode_stampcodes, mode_read_letters;

    public bool rotate_envelopes;


    public bool mouse_over_gui;
    public bool mouse_over_object;

    private float hover_counter;

    public void DisableAllOtherArrowsExceptMe(Transform me)
    {
        int count = marka_list.Length;
        // In noIndexMode only the first half of marka_list is used, by integer division: 8 entries
        // give 4, and 7 give 3. Plain SendMessage logs an error for any marka without
        // DisableArrows.
        if (I.noIndexMode)
        {
            count = count / 2;
        }
        for (int i = 0; i < count; i++)
        {
            if (marka_list[i] != me)
            {
                marka_list[i].SendMessage("DisableArrows");
            }
        }
    }

    public void CheckAllMarkaPositions(Transform rotating_konvert_t)
    {
        int count = marka_list.Length;
        for (int i = 0; i < count; i++)
        {
            // Every marka receives the flipping konvert's transform; LetterLogic calls this on
            // each click that starts a flip.
            marka_list[i].SendMessage("CheckMarkaPosition", rotating_konvert_t);
        }
    }

    Vector3 tmp_vec3;
    public void DoIconFindEffect(int icon_id)
    {
        // icon_id indexes icons; the effect is spawned at that icon's position with no rotation
        // and no parent.
        Instantiate(icon_find_effect, icons[icon_id].transform.position, Quaternion.identity);
    }

    public bool IsAnyKonvertRotating()
    {
        // Returns the value cached by the last Update, not a fresh scan.
        return is_any_kovert_rotating;
    }

    private bool CheckIsAnyKonvertRotating()
    {
        bool ret = false;
        for (int i = 0, c = konvert_list.Length; i < c; i++)
        {
            // A konvert counts from the start of its first flip until the end of its return flip,
            // wait included; an empty list gives false.
            if (!konvert_list[i].finished_rotating)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }
    private void Awake()
    {
        I = this;


        if (minigameNumber == 1)
        {
            noIndexMode = true;
        }
        if (minigameNumber == 2)
        {
            noIndexMode = false;
        }
        if (noIndexMode)
        {
            // Slots are deactivated with all their children; CheckWinner ignores PostCode flags in
            // this mode.
            foreach (Transform t in slot_list)
            {
                t.gameObject.SetActiveRecursively(false);
            }
        }
    }

    int GenerateUnigueRandomFromRange(int from, int to)
    {
        return 0;
    }

    private void Start()
    {
        // Both arrays start all false with n (6) entries, and CheckWinner needs every entry true.
        // Anything writing here must run after this Start.
        completion_state = new Dictionary<SlotType, bool[]>();

        bool[] a1 = new bool[n];
        bool[] a2 = new bool[n];

        completion_state.Add(SlotType.Marka, a1);
        completion_state.Add(SlotType.PostCode, a2);
    }

    private void Update()
    {


        is_any_kovert_rotating = CheckIsAnyKonvertRotating();

        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            mouse_over_object = true;
            // Any collider sets the cursor flag, except a konvert in noIndexMode.
            if (hit.collider.gameObject.name.Contains("Konvert") && MailManager.I.noIndexMode)
            {
                mouse_over_object = false;
            }
            if (!hit.collider.gameObject.name.Contains("Konvert"))
            {
                // A non-konvert hit stops here unless its collider has a
                // MailMinigameGenericDragLogic that has not landed. Returning also skips the
                // drag-flag reset at the end of Update for this frame.
                if (hit.collider.GetComponent<MailMinigameGenericDragLogic>() != null)
                {
                    if (hit.collider.GetComponent<MailMinigameGenericDragLogic>().landed == true)
                        return;
                }
                else
                {
                    return;
                }
                // OnMouseOver is sent by hand on each frame the ray hits, then every other marka's
                // oreol is hidden.
                hit.collider.gameObject.SendMessage("OnMouseOver");
                HideOreols(hit.collider.gameObject);
            }
            else
            {
                HideOreols(null);
            }
        }
        else
        {
            mouse_over_object = false;
            HideOreols(null);
        }

        if (is_dragrotating)
        {
            // While drag-rotating, the cursor flag is forced off whatever the ray hit.
            mouse_over_object = false;
        }


        if (!Input.GetMouseButton(0))
        {
            is_dragrotating = false;
            is_dragging = false;
        }
    }

    void HideOreols(GameObject except_for_this_one = null)
    {
        int c = marka_list.Length;
        for (int i = 0; i < c; i++)
        {
            // A null argument hides every oreol; DontRequireReceiver skips any marka without
            // HideOreol silently.
            if (except_for_this_one != null)
            {
                if (except_for_this_one == marka_list[i].gameObject)
                {
                    continue;
                }
            }
            marka_list[i].SendMessage("HideOreol", SendMessageOptions.DontRequireReceiver);
        }
    }


    void OnGUI()
    {
        bool lapka = false;
        if (mouse_over_object)
        {
            lapka = true;
        }
        if (lapka)
        {
            // OnGUI can run several times per frame; each call sets the lapka cursor from the
            // mouse_over_object value computed in Update.
            MouseCursor.I.ChangeToLapkaCursor(true);
        }
        else
        {
            MouseCursor.I.ChangeToLapkaCursor(false);
        }



    }

    private void CheckWinner()
    {
        bool solved = true;

        // Every Marka flag must be true, and PostCode flags count only outside noIndexMode; with n
        // = 6 that is 6 flags or 12.
        foreach (bool b in completion_state[SlotType.Marka])
        {
            if (!b) solved = false;
        }

        if (!noIndexMode)
        {
            foreach (bool b in completion_state[SlotType.PostCode])
            {
                if (!b) solved = false;
            }
        }

        puzzle_solved = solved;

        if (puzzle_solved)
        {
            // On success the map is shown and every active UIControl3D in the scene is disabled.
            PuzzlePicture.singleton.ShowMap();

            UIControl3D[] ar = FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
            for (int i = 0; i < ar.Length; i++)
            {
                ar[i].SetEnabled(false);
            }
        }
    }

    GameObject customCursorGO;
}
