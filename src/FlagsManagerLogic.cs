/*
 * Polls the 3D buttons under this object every frame and turns presses on map flags into replay
 * prompts, purchase prompts or direct game launches. Start caches the child UIControl3D scripts,
 * the MegaGUI on the main camera and the SoundControl on the object named Music, so all of them
 * must exist before the first Update. A pressed button is dispatched by its purpose_in_menu
 * string, and TempResetPressedState is called on it whether or not the purpose matched. Launch
 * targets are handed over through static fields on MegaGUI and GameSettings. No press is acted on
 * while MegaGUI.mapmenu_mode_on is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagsManagerLogic : MonoBehaviour
{
	MegaGUI mega_gui;
	UIControl3D[] button3d_scripts;
	
	public GameObject star_completed_level_fx;
	public static GameObject star_completed_level_fx_static;
	
	/// <summary>
	/// Set in Awake to the most recently awakened instance, giving other code static access to it.
	/// </summary>
	public static FlagsManagerLogic I;
	
	public GameObject level_hint;

    SoundControl sound_control;

    /// <summary>
    /// These statics and star_completed_level_fx_static are copied from the inspector fields in
    /// Start, so code without a reference to this component can read them.
    /// </summary>
    public static float flag_current_scale_k;
    public static float flag_current_speed_scale;
    static Dictionary<string, int> hh;
    public float flag_current_scale_k_ = 0.2f;
    public float flag_current_speed_scale_ = 0.2f;

    void Awake()
    {
        I = this;
    }


	// Use this for initialization
	void Start ()
	{
		flag_current_scale_k = flag_current_scale_k_;
		flag_current_speed_scale = flag_current_speed_scale_;
		star_completed_level_fx_static = star_completed_level_fx;

		// Collected once in Start, so buttons added under this object later are not polled.
		button3d_scripts = transform.GetComponentsInChildren<UIControl3D>();

        mega_gui = Camera.main.transform.GetComponent<MegaGUI>();
		if (mega_gui == null)
		{
			Debug.Log("#ERROR# Can't find 'MegaGUI.cs' on camera!");
		}

        GameObject go = GameObject.Find("Music");
        // Requires a scene object named Music that carries a SoundControl.
        sound_control = (SoundControl)go.GetComponent(typeof(SoundControl));
	}
	
	// Update is called once per frame
	void Update ()
	{
		MyUpdate();
	}




    void MyUpdate()
    {
        for (int i = 0; i < button3d_scripts.Length; ++i)
        {
            if (button3d_scripts[i].ButtonDown())
            {
                // сначал проверяем более общие случаи:
                switch (button3d_scripts[i].purpose_in_menu)
                {
                    case "flag": ProcessPurposeMapFlag(button3d_scripts[i].transform); break;
                    // flag_hidden_level0 leads to a replay prompt with -2 stored as both pack and
                    // level.
                    case "flag_hidden_level0": ProcessPurposeHidden0(); break;
                }

                button3d_scripts[i].TempResetPressedState();
            }
        }
    }











    /// <summary>
    /// Stores -2 as the pack and level to replay, then asks MegaGUI to show its replay
    /// confirmation.
    /// </summary>
    void ProcessPurposeHidden0()
    {
        if (MegaGUI.mapmenu_mode_on)
            return;

        MegaGUI.pack_to_replay = -2;
        MegaGUI.level_to_replay = -2;




            mega_gui.gameObject.SendMessage("ReplayLevelAreYouSureShow");
    }


    /// <summary>
    /// Reads the MapFlagLogic next to the pressed flag and decides what the press does. For an
    /// unpurchased flag, only a parent name containing _s reacts: a flag that is not ready opens
    /// the buy prompt, and a ready one opens the replay prompt. A purchased flag plays a sound and
    /// then either launches or offers a replay.
    /// </summary>
    void ProcessPurposeMapFlag(Transform t)
    {
        if (MegaGUI.mapmenu_mode_on)
            return;

        MapFlagLogic mf = t.parent.GetComponentInChildren<MapFlagLogic>();
        // level_id is one-based and level_num is zero-based, so level_id 3 gives level_num 2.
        int level_num = mf.level_id - 1;
        int pack_num = mf.pack_id;

        if (mf.Purchased == false)
        {
            if (t.parent.name.Contains("_s"))
            {
                // The t_ fields pass the selected flag, its price and its ids to MegaGUI for the
                // buy dialog.
                mega_gui.t_flag = t.parent;
                mega_gui.t_price = mf.price;
                mega_gui.t_mf = mf;
                mega_gui.t_levid = level_num;
                mega_gui.t_packid = pack_num;
                Debug.Log("нажали на флаг побочного уровня! " + level_num);




                if (mf.ready == false)
                {
                    mega_gui.gameObject.SendMessage("BuyLevelAreYouSureShow");
                }
                else
                {
                    MegaGUI.pack_to_replay = pack_num;
                    MegaGUI.level_to_replay = level_num;
                    mega_gui.gameObject.SendMessage("ReplayLevelAreYouSureShow");
                }
            }
        }
        else
        {



            sound_control.PlaySound("map_green_press", Vector3.zero, null);

            mega_gui.t_flag = t.parent;
            mega_gui.t_levid = level_num;
            mega_gui.t_packid = pack_num;

            if (!t.parent.name.Contains("_s"))
            {
                int pack_tmp;
                int level_tmp;
                // Splits the linear index of the last easy level into a pack and a level within
                // that pack. The level is compared with level_num + 1, so it is one-based, while
                // the packs are compared directly.
                int lvl_num_linear = InsertHighScore.GetLastLevelEasy();
                pack_tmp = InsertHighScore.GetPackNum(lvl_num_linear);
                level_tmp = InsertHighScore.GetLevelInPackNum(lvl_num_linear);

                // Any flag other than the last reached easy level only offers a replay, and only
                // when it is ready; otherwise the press does nothing.
                if (level_tmp != level_num + 1 || pack_tmp != pack_num)
                {
                    // сперва проверяем - можно ли вообще запускать игру, пройден ли предыдущий уровень.
                    // если нет - то это будет означать, что какой то уровень открыли секретным путём
                    // если uр. открыт, пройден - то ок. если не открыт и не пройден - то арг!

                    if (mf.ready == true)
                    {
                        MegaGUI.pack_to_replay = pack_num;
                        MegaGUI.level_to_replay = level_num;
                        mega_gui.gameObject.SendMessage("ReplayLevelAreYouSureShow");
                    }
                }
                else
                {
                    
					// The flag is the last reached easy level, so it launches at once.
					GameSettings.pack_to_launch = pack_num;
                    GameSettings.level_to_launch = level_num;
					mega_gui.LaunchGame(true);
                }
            }
            else
            {
				// A purchased flag whose parent name contains _s always launches directly.
				GameSettings.pack_to_launch = pack_num;
                GameSettings.level_to_launch = level_num;

                Debug.Log("GameSettings.pack_to_launch " + GameSettings.pack_to_launch + "GameSettings.level_to_launch" + GameSettings.level_to_launch);
				mega_gui.LaunchGame(true);
            }

        }
    }





	void Broadcast()
	{
		// Asks every component on this object and its children to run CheckState.
		gameObject.BroadcastMessage("CheckState");
	}








}
