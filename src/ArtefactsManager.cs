using UnityEngine;

public class ArtefactsManager : MonoBehaviour {
    public Transform[] slots;
    public GameObject[] bottles;
    /// <summary>
    /// Indexed by artefact id: ArtefactSlotHinter reads the bottle position of the hinted artefact
    /// from here.
    /// </summary>
    public GameObject[] artefact_gos = new GameObject[total_item_count];

    public float bonusHideSpeed = 0.5f;
    public float bonusShowSpeed = 0.5f;

    public float bottleHideSpeed = 0.5f;
    public float bottleShowSpeed = 0.5f;

    public static int total_item_count = 15;
    DialogueScript dialogue_script;

    public string[] artefact_hints = new string[total_item_count];
    int[] arts_m;

    /// <summary>
    /// Written by ArtefactSlotHinter; -1 means no artefact hint is showing.
    /// </summary>
    public static int hinted_id = -1;

    public static int[] player_artefacts = new int[3];

    bool started;

    public static float bonus_hide_speed = 0.5f;
    public static float bonus_show_speed = 0.5f;

    public static float bottle_hide_speed = 0.5f;
    public static float bottle_show_speed = 0.5f;

    public DialogueScript DialogueScript {
        get { return dialogue_script; }
    }

    public float pushDelay;
    public GameObject happy_effect;
    public static GameObject happy_effect_;
    public static float new_artefact_appear_speed_;

    public int[] GetArts() {
        return arts_m;
    }

    public static bool[] available_artefacts = new bool[total_item_count];

    public void GetArtsOnce() {
        // The one-element array is always replaced, because an out argument must be assigned by
        // the called method.
        int[] _t = new int[1];
        InsertHighScore.GetArtefacts(out _t);
        arts_m = _t;
    }
    float new_artefact_appear_speed = 0.75f;

    void FixBottlePositions() {
        foreach(GameObject ga in artefact_gos)
            ga.SendMessage("FixPosition");
    }

    void Start () {
        happy_effect_ = happy_effect;
        new_artefact_appear_speed_ = new_artefact_appear_speed;
        // Replaces the inspector array with one empty entry per slot.
        bottles = new GameObject[slots.Length];
        dialogue_script = Camera.main.GetComponent<DialogueScript>();

        started = true;
	}

    [ContextMenu("qwe")]
    void show() {
        for(int i =0;i<3;i++)
            print(player_artefacts[i]);
    }

    /// <summary>
    /// Does nothing until Start has copied the prefab into happy_effect_; parenting the effect to
    /// tr makes it follow that object.
    /// </summary>
    public static void _SalutNewArtefact(Transform tr) {
        if(happy_effect_ != null) {
            GameObject effect = Instantiate(happy_effect_, tr.position, Quaternion.identity) as GameObject;
            effect.transform.parent = tr;
        }
    }

    void OnEnable() {
        if(MegaGUI.cheat_mode)
            return;

        GetArtsOnce();
        // Both names now refer to the same array, so slot lookups use the loaded ids.
        player_artefacts = arts_m;

        bool[] _t = new bool[total_item_count];
        InsertHighScore.GetAvailableArtefacts(out _t);
        // Entry i of the availability array goes to artefact object i; empty entries are skipped.
        for(int i=0, ie = artefact_gos.Length; i < ie; i++){
            if(artefact_gos[i]!=null)
                artefact_gos[i].SendMessage("_OnEnable", _t[i]);
        }
    }

    public static ArtefactsManager I;
    void Awake() {
        I = this;
        BottleLogic.manager = I;

        bonus_hide_speed = bonusHideSpeed;
        bottle_hide_speed = bottleHideSpeed;
        bonus_show_speed = bonusShowSpeed;
    }
}
