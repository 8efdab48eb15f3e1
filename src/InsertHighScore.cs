/*
 * Stores and reads the game's saved state through Unity's PlayerPrefs, using static methods only,
 * so no instance is needed. Per-player values use keys ending in "@" plus MegaGUI.current_player,
 * so each such call reads or writes whichever player is current at that moment. Options, the fog
 * flag, the players list and the high-score table are shared by all players. Lists are kept as
 * strings joined with '|' and parsed back with int.Parse, while glade and minigame tutorial flags
 * are stored as one digit per character. SetDefaultGameProgress seeds a new player's keys, several
 * getters assume the lengths it seeds, and CleanPlayerProfile deletes them again.
 */
using System;
using UnityEngine;

public class InsertHighScore : MonoBehaviour
{
    /// <summary>
    /// Mirrors the "AlreadyLaunched" key but is updated only by SetFirstLaunchFlag;
    /// GetAlreadyLaunchedFlag reads the key itself, not this field.
    /// </summary>
    public static bool already_launched;
    static float sound_volume;
    static float music_volume;
    static float brightness;

	/// <summary>
	/// In-memory high-score table that CheckHighScoreValidity treats as sorted with the highest
	/// score at index 0. It is filled by SetDefaultHighScores or GetHighScoresFromDisc, and its
	/// entries stay null and 0 until one of those runs.
	/// </summary>
	public static string[] high_scores_names = new string[8];
	public static int[] high_scores_values = new int[8];
	
	/// <summary>
	/// Default table written on first launch: eight placeholder names with scores falling from
	/// 10000 to 100, so a new score must beat at least 100 to enter.
	/// </summary>
	static string[] hs_names = new string[] { "---", "---", "---", "---", "---", "---", "---", "---" };
	static int[] hs_scores = new int[] { 10000, 5000, 3000, 1800, 1200, 700, 300, 100 };
    /// <summary>
    /// Number of main levels. 60 matches the six packs of ten used by GetLevelNumberLine and
    /// GetPackNum, and it sets the entry count of the progress strings built by CheatOpenAllLevels
    /// and SetDefaultGameProgress.
    /// </summary>
    public static int level_count = 60;//3*10*2;
    /// <summary>
    /// Entry count for the side-level progress string built by CheatOpenAllLevels and
    /// SetDefaultGameProgress.
    /// </summary>
    public static int side_level_count = 30;

    /// <summary>
    /// Per-player key stems that CleanPlayerProfile deletes, each suffixed with "@" and the player
    /// name. Per-level coin records are removed separately there because their keys also carry pack
    /// and level numbers.
    /// </summary>
    private static string[] prefs_keys = {
         "PlayerArtefacts", "LevelProgress", "LevelProgressSide", "HasArtefacts", "OpenRewards", "PlayerGems", "PlayerCoins", "PlayerScore", "PlayerTotalScore", 
         "ShowDialogues", "AlreadyViewedArts", "AlreadyViewedRews", "AlreadyViewedMap", "LastArt", "ViewedIntro", "LevelProgressFairyRallyShown",
         "ViewedGemDoor_0", "ViewedGemDoor_1", "ViewedGemDoor_2", "ViewedGemDoor_3", "GameComplete", "CurrentMana", "MinigameTutorialShown",
         "GladeItemsShown", "Hidden0Result", "GladeObjects", "GladeObjectPrices", "LastLevel", "LastPack", "AlreadyViewedMap2", "AlreadyViewedMap3",
         "LevelCoinsCollected", "PlayerGemsOld", "GladeTutorialShown", "ShowDialoguesTips", "MinigamesPassed", "AlreadyViewedMap4",
         "AlreadyViewedMap5", "ShowDialogueTips", "GladeItemsShownForText", "ExtraContent"
    };
    /// <summary>
    /// Records whether the game has been launched. Whatever the value, it then resets the
    /// high-score table to the defaults and writes default options: sound 100, music 50, fullscreen
    /// on, custom cursor on, brightness 0.8.
    /// </summary>
    public static void SetFirstLaunchFlag(bool value)
    {
        int int_value;
        
        if(value) int_value = 1;
        else int_value = 0;
        
		PlayerPrefs.SetInt("AlreadyLaunched", int_value);
        already_launched = value;

        SetDefaultHighScores();
        SetOptionsFromDisc(100, 50, true, true, 0.8f);
    }
    public static void SetGameComplete()
    {
        // Stores 1 for the current player. Within this class, the only way the flag goes away is
        // CleanPlayerProfile deleting the "GameComplete" key.
        PlayerPrefs.SetInt("GameComplete@"+MegaGUI.current_player, 1);
        Debug.Log("Setgamecomplete");
    }
    /// <summary>
    /// A missing key and a stored 0 both give false, and any other stored value gives true. The
    /// other bool getters below follow the same pattern unless they note a different default.
    /// </summary>
    public static bool GetGameComplete()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("GameComplete@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("GameComplete@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }
        return r;
    }
	/// <summary>
	/// Global, not per player: returns false until the "AlreadyLaunched" key exists and holds a
	/// nonzero value. GetHighScoresFromDisc can also create this key.
	/// </summary>
	public static bool GetAlreadyLaunchedFlag()
	{
        bool r = false;
		if(PlayerPrefs.HasKey("AlreadyLaunched"))
		{
			int i = PlayerPrefs.GetInt("AlreadyLaunched");
			if(i == 0) r = false;
			else
				r = true;
			return r;
		}
		
		return r;
	}

    public static void SetViewedIntroFlag(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("ViewedIntro@" + MegaGUI.current_player, int_value);
        
    }
    public static bool GetViewedIntroFlag()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("ViewedIntro@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("ViewedIntro@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }

    /// <summary>
    /// The five map-view flags use separate keys, AlreadyViewedMap and AlreadyViewedMap2 through
    /// AlreadyViewedMap5, each stored as 1 or 0 for the current player.
    /// </summary>
    public static void SetAlreadyViewedMap(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedMap@" + MegaGUI.current_player, int_value);
    }
    public static void SetAlreadyViewedMap2(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedMap2@" + MegaGUI.current_player, int_value);
    }
    /// <summary>
    /// Stores bool_01 unchanged under a key that includes gem_type, so any int written here comes
    /// back from GetViewedGemDoor as it was.
    /// </summary>
    public static void SetViewedGemDoor(int gem_type, int bool_01)
    {
        
        PlayerPrefs.SetInt("ViewedGemDoor_"+gem_type+"@" + MegaGUI.current_player, bool_01);
    }
    /// <summary>
    /// Returns 0 when nothing has been stored for this gem type.
    /// </summary>
    public static int GetViewedGemDoor(int gem_type)
    {
        int i = 0;
        if (PlayerPrefs.HasKey("ViewedGemDoor_"+gem_type+"@" + MegaGUI.current_player))
        {
            i = PlayerPrefs.GetInt("ViewedGemDoor_"+gem_type+"@" + MegaGUI.current_player);
            
        }
        return i;
    }

    public static void SetAlreadyViewedMap3(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedMap3@" + MegaGUI.current_player, int_value);
    }
    public static void SetAlreadyViewedMap4(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedMap4@" + MegaGUI.current_player, int_value);
    }
    public static void SetAlreadyViewedMap5(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedMap5@" + MegaGUI.current_player, int_value);
    }
    public static bool GetAlreadyViewedMap()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedMap@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedMap@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }
    public static bool GetAlreadyViewedMap2()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedMap2@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedMap2@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }
    public static bool GetAlreadyViewedMap3()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedMap3@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedMap3@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }
    public static bool GetAlreadyViewedMap4()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedMap4@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedMap4@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }
    public static bool GetAlreadyViewedMap5()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedMap5@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedMap5@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }
    
    public static void SetAlreadyViewedArts(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedArts@" + MegaGUI.current_player, int_value);
    }
    public static bool GetAlreadyViewedArts()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedArts@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedArts@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }

    /// <summary>
    /// Writes both keys together, because LoadLastPackAndLevel reports success only when both
    /// exist.
    /// </summary>
    public static void SaveLastPackAndLevel(int pack_num, int level_num)
    {
        PlayerPrefs.SetInt("LastPack@" + MegaGUI.current_player, pack_num);
        PlayerPrefs.SetInt("LastLevel@" + MegaGUI.current_player, level_num);
    }
    //Used to reopen last level after the player quits to the meny
    public static bool LoadLastPackAndLevel(out int pack_num, out int level_num)
    {
        // Both outs are set to 0 before the check, so callers get defined values even when false
        // is returned.
        pack_num = 0;
        level_num = 0;

        if (PlayerPrefs.HasKey("LastPack@" + MegaGUI.current_player) && PlayerPrefs.HasKey("LastLevel@" + MegaGUI.current_player))
        {
            pack_num = PlayerPrefs.GetInt("LastPack@" + MegaGUI.current_player);
            level_num =PlayerPrefs.GetInt("LastLevel@" + MegaGUI.current_player);
            return true;
        }
        else{
            return false;
        }
    }

    public static void SetAlreadyViewedRews(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        PlayerPrefs.SetInt("AlreadyViewedRews@" + MegaGUI.current_player, int_value);
    }
    public static bool GetAlreadyViewedRews()
    {
        bool r = false;
        if (PlayerPrefs.HasKey("AlreadyViewedRews@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("AlreadyViewedRews@" + MegaGUI.current_player);
            if (i == 0) r = false;
            else
                r = true;
            return r;
        }

        return r;
    }


    /// <summary>
    /// True once the current player's four gem counters from GetGems sum above zero. With no saved
    /// gems all four are 0, which gives false.
    /// </summary>
    public static bool GetIfFoundGems()
    {
        int[] gems;
        GetGems(out gems);
        int gem_num = gems[0]+gems[1]+gems[2]+gems[3];
        if (gem_num > 0) return true;
        return false;
    }

    /// <summary>
    /// Global flag, not per player; returns the stored int, or 0 when it is unset.
    /// </summary>
    public static int GetBugFlag_TurnOffFog()
    {
        if (PlayerPrefs.HasKey("BugFlag_TurnOffFog"))
        {
            return PlayerPrefs.GetInt("BugFlag_TurnOffFog");
        }
        return 0;
    }
    public static void SetBugFlag_TurnOffFog(int flag)
    {
        PlayerPrefs.SetInt("BugFlag_TurnOffFog", flag);
    }

	/// <summary>
	/// Returns false with id 0 when no artefact has been recorded for the current player.
	/// </summary>
	public static bool GetLastFoundArtefact(out int id)
	{
		id = 0;
		if(PlayerPrefs.HasKey("LastArt@" + MegaGUI.current_player))
		{
			id = PlayerPrefs.GetInt("LastArt@" + MegaGUI.current_player);
			return true;
		}
		
		return false;
	}
	public static void SetLastFoundArtefact(int i)
	{
		PlayerPrefs.SetInt("LastArt@" + MegaGUI.current_player, i);
	}
    /// <summary>
    /// Returns null, not an empty string, when no active player was saved, so callers have to check
    /// for null.
    /// </summary>
    public static  string GetLastActivePlayer()
    {
        if (PlayerPrefs.HasKey("Active"))
        {
            return PlayerPrefs.GetString("Active");
        }
        return null;
    }
    public static void SetLastActivePlayer(string str)
    {
        PlayerPrefs.SetString("Active", str);
    }
	/// <summary>
	/// Names are stored joined by '|', so a name that contains '|' comes back split into two
	/// entries. An empty stored string splits into a single empty name.
	/// </summary>
	public static bool GetPlayersList(out string[] players)
	{
		if(PlayerPrefs.HasKey("PlayersList"))
		{
			string plr = PlayerPrefs.GetString("PlayersList");
			players = plr.Split('|');
			return true;
		}
		players = null;

		return false;
	}
	/// <summary>
	/// Joins the names with '|' and no trailing separator, so {"a","b"} is stored as "a|b". An
	/// empty array stores an empty string, and null writes nothing and returns false.
	/// </summary>
	public static bool SetPlayersList(string[] players)
	{
		if(players == null) 
		{
			return false;
		}
		
		string plr = String.Empty;
		int n = players.Length, i;
		for(i = 0; i < n; i++)
		{
			plr += players[i];
			if (i < n - 1) plr += "|";
		}
        PlayerPrefs.SetString("PlayersList", plr);
		
		return true;
	}


	/// <summary>
	/// Writes the eight default entries both to PlayerPrefs, under keys such as "|0|Name|" and
	/// "|0|Score|", and to the in-memory arrays, so the two start out the same.
	/// </summary>
	private static void SetDefaultHighScores()
	{
		for(int i = 0; i < 8; i++)
		{
			PlayerPrefs.SetString("|" + i + "|Name|", hs_names[i]);
			PlayerPrefs.SetInt("|" + i + "|Score|", hs_scores[i]);
			high_scores_names[i] = hs_names[i];
			high_scores_values[i] = hs_scores[i];
		}
	}



    /// <summary>
    /// Converts a 1-based pack and level into a running number; for example, pack 2 and level 3
    /// give 13. Packs outside 1 to 6 give 0.
    /// </summary>
    public static int GetLevelNumberLine(int _pack, int _level)
    {
        int ret = 0;

        switch (_pack)
        {
            case 1: ret = _level; break;
            case 2: ret = _level + 10; break;
            case 3: ret = _level + 20; break;
            case 4: ret = _level + 30; break;
            case 5: ret = _level + 40; break;
            case 6: ret = _level + 50; break;
        }

        return ret;
    }
    /// <summary>
    /// Maps a 0-based running index to its pack; for example, index 25 gives pack 3. Any negative
    /// index maps to pack 1, and every index from 50 up maps to pack 6.
    /// </summary>
    public static int GetPackNum(int _index)
    {
        int ret = 0;

        if (_index < 10)
        {
            ret = 1;
        }
        else if (_index < 20)
        {
            ret = 2;
        }
        else if (_index < 30)
        {
            ret = 3;
        }
        else if (_index < 40)
        {
            ret = 4;
        }
        else if (_index < 50)
        {
            ret = 5;
        }
        else
        {
            ret = 6;
        }




        return ret;
    }

    /// <summary>
    /// Returns the 1-based level within its pack for a 0-based index: 25 becomes 5, then 6. Any
    /// index from 60 up returns 9, and an index below 10 is simply returned plus one.
    /// </summary>
    public static int GetLevelInPackNum(int _index)
    {
        if (_index < 10)
        {
        }
        else if (_index < 20)
        {
            _index -= 10;
        }
        else if (_index < 30)
        {
            _index -= 20;
        }
        else if (_index < 40)
        {
            _index -= 30;
        }
        else if (_index < 50)
        {
            _index -= 40;
        }
        else if (_index < 60)
        {
            _index -= 50;
        }
        else if (_index > 59)//labyrint
        {
            _index = 8;
        }

        return _index + 1;
    }

//Debug function to quickly finish the game
    public static void CheatOpenAllLevels()
    {
        // Fills the main, fairy-rally and side progress with "1" for every level, so the main
        // string becomes 60 ones joined by '|'. Artefacts, coins and gems are left as they are.
        string progress = string.Empty;
        string side_progress = string.Empty;

        int n = level_count; 
        for (int i = 0; i < n; i++)
        { 
                progress += "1";
            
            if (i < n - 1)//last element has no '|' delimetr
                progress += "|";

        }

        PlayerPrefs.SetString("LevelProgress@" + MegaGUI.current_player, progress);
        PlayerPrefs.SetString("LevelProgressFairyRallyShown@" + MegaGUI.current_player, progress);
        n = side_level_count;
        for (int i = 0; i < n; i++)
        { 
                side_progress += "1";
             
            if (i < n - 1)
                side_progress += "|";

        }

       

        PlayerPrefs.SetString("LevelProgressSide@" + MegaGUI.current_player, side_progress);
    }
    /// <summary>
    /// Resets the current player to a fresh save. All progress entries become 0, there are no
    /// artefacts or rewards, coins, scores and gems are zero, dialogues and tips are on, glade
    /// flags are cleared and the hidden-game result is 0. It has to run before calls that need
    /// seeded keys, such as SetMinigameTutorialShown and SetFairyRallyForThisLevel.
    /// </summary>
    public static void SetDefaultGameProgress()
    {
        string progress = string.Empty;
        string side_progress = string.Empty;

        int n = level_count; 
        for (int i = 0; i < n; i++)
        { 
                progress += "0";
            
            if (i < n - 1)//last element has no '|' delimetr
                progress += "|";

        }

        PlayerPrefs.SetString("LevelProgress@" + MegaGUI.current_player, progress);
        PlayerPrefs.SetString("LevelProgressFairyRallyShown@" + MegaGUI.current_player, progress);
        n = side_level_count;
        for (int i = 0; i < n; i++)
        { 
                side_progress += "0";
             
            if (i < n - 1)
                side_progress += "|";

        }

        PlayerPrefs.SetString("LevelProgressSide@" + MegaGUI.current_player, side_progress);
        // -1 in all three slots is the same value GetArtefacts returns when the key is missing.
        SetArtefacts(-1, -1, -1);
        // Fifteen entries, the count that GetAvailableArtefacts parses back.
        bool[] arts = {false, false, false, false, false, 
                         false, false, false, false, false, 
                         false, false, false, false,false};
        SetAvailableArtefacts(arts);
        SetCoins(0);
        SetCurrentPlayerScore(0);
        SetCurrentPlayerTotalScore(0);
        SetGems(0, 0, 0, 0);
        SetOldGems(0, 0, 0, 0);
        // Four entries, the size that GetOpenRewards allocates.
        bool[] open_rews = { false, false, false, false };
        SetOpenRewards(open_rews);
        SetOptionsShowDialogues(true);
        SetOptionsShowDialogueTips(true);
        // Seeds one character per minigame id for GetMinigameTutorialShown and
        // SetMinigameTutorialShown; only ids 0 to 15 fall inside this 16-character string.
        PlayerPrefs.SetString("MinigameTutorialShown@" + MegaGUI.current_player, "0101010100010101");
        PlayerPrefs.SetInt("ExtraContent@" + MegaGUI.current_player, 0);
        string items_shown = string.Empty;
        // Only the append is inside the loop. The two SetString calls below run once, after the
        // loop, and store 1000 '0' characters as both glade item flag strings.
        for (int i = 0; i < 1000; i++)
            items_shown += "0";
            PlayerPrefs.SetString("GladeItemsShown@" + MegaGUI.current_player, items_shown);
            PlayerPrefs.SetString("GladeItemsShownForText@" + MegaGUI.current_player, items_shown);
        PlayerPrefs.SetInt("Hidden0Result@" + MegaGUI.current_player, 0);

		MegaGUI.ClearEnteredFlags();
    }
   /// <summary>
   /// Returns the index of the last nonzero entry, scanning from the end; for example, {1,2,0,0}
   /// gives 1. Null or all-zero input gives -1.
   /// </summary>
   public static int GetLastLevel(int[] levels)
   {
       if (levels == null) return -1;
       for (int i = levels.Length - 1; i >= 0; i--)
       {
           if (levels[i] != 0) return i;
       }
       return -1;
   }
   /// <summary>
   /// Reads the fairy-rally flags, sets one entry and writes them all back. The key must already
   /// exist, because a missing key leaves prog null before its Length is read. An index past the
   /// end is ignored, but the array is still rewritten, which also applies the backfill in
   /// SetLevelProgressFairyRallyShown.
   /// </summary>
   public static void SetFairyRallyForThisLevel(int level_id_in_range_zero_sixty, bool value)
   {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;

        int[] prog;
        GetLevelProgressFairyRallyShown(out prog);
        if(level_id_in_range_zero_sixty  < prog.Length)
            prog[level_id_in_range_zero_sixty] = int_value;
        SetLevelProgressFairyRallyShown(prog);
   }
   /// <summary>
   /// An index past the stored length gives false. Like SetFairyRallyForThisLevel, it expects the
   /// key to exist.
   /// </summary>
   public static bool GetFairyRallyForThisLevel(int level_id_in_range_zero_sixty)
   {
        int int_value = 0;
        int[] fp;
        GetLevelProgressFairyRallyShown(out fp);
        if (level_id_in_range_zero_sixty < fp.Length)
            int_value = fp[level_id_in_range_zero_sixty];
        bool ret = false;
       if (int_value == 0) ret = false;
       else
           ret = true;
       return ret;
   }

    
    /// <summary>
    /// After parsing, the entries are backfilled: every 0 before the last nonzero entry becomes 1.
    /// For "0|2|0|1|0" the result is {1,2,1,1,0}. A missing key gives null and false.
    /// </summary>
    public static bool GetLevelProgressFairyRallyShown(out int[] progress)
    {
        if (PlayerPrefs.HasKey("LevelProgressFairyRallyShown@" + MegaGUI.current_player))
        {
            string plr = PlayerPrefs.GetString("LevelProgressFairyRallyShown@" + MegaGUI.current_player);
            string[] splitted_plr = plr.Split('|');
            int n = splitted_plr.Length;
            progress = new int[n];
            for (int i = 0; i < n; i++)
            {
                progress[i] = int.Parse(splitted_plr[i]);
            }




            // once becomes true at the last nonzero entry, found by scanning from the end, and
            // from then on every 0 is replaced by 1.
            bool once = false;
            for (int i = n - 1; i >= 0; i--)
            {
                if (progress[i] > 0) once = true;

                if (once)
                    if (progress[i] == 0)
                        progress[i] = 1;
            }

            return true;
        }
        progress = null;

        return false;
    }
    /// <summary>
    /// Before saving, every 0 below the last reached main level becomes 1. That level comes from
    /// GetLastLevelEasy, which reads LevelProgress, not these fairy flags. The caller's array is
    /// modified in place.
    /// </summary>
    public static bool SetLevelProgressFairyRallyShown(int[] progress)
    {
        if (progress == null)
        {
            return false;
        }

        string plr = string.Empty;
        int n = progress.Length;
        
        int last_lev = GetLastLevelEasy();
        for (int i = 0; i < n; i++)
        {
            if(i < last_lev)
                if (progress[i] == 0) progress[i] = 1;
            
            plr += progress[i];
            if (i < n - 1) plr += "|";


        }
        PlayerPrefs.SetString("LevelProgressFairyRallyShown@" + MegaGUI.current_player, plr);

        return true;

    }


    /// <summary>
    /// Per-level record of nine ints, under a key that holds the pack and level. Slots 0-2 are coin
    /// values and slot 3 the coin total; slots 4-7 are gem values and slot 8 the gem total, as the
    /// Get/SetFounded methods use them. A missing key yields nine zeros and false, so those methods
    /// can index the record without a check.
    /// </summary>
    public static bool GetLevelCoinsCollected(int pack, int lev, out int[] progress)
    {
        if (PlayerPrefs.HasKey("LevelCoinsCollected|"+pack+"|"+lev+"@" + MegaGUI.current_player))
        {
            string plr = PlayerPrefs.GetString("LevelCoinsCollected|" + pack + "|" + lev + "@" + MegaGUI.current_player);
            string[] splitted_plr = plr.Split('|');
            int n = splitted_plr.Length;
            progress = new int[n];
            for (int i = 0; i < n; i++)
            {
                progress[i] = int.Parse(splitted_plr[i]);
            }




            
            return true;
        }
        progress = new int[9];
        for (int i = 0; i < progress.Length; i++) progress[i] = 0;

        return false;
    }
    /// <summary>
    /// Writes the array joined by '|', whatever its length; null writes nothing and returns false.
    /// </summary>
    public static bool SetLevelCoinsCollected(int pack, int lev, int[] progress)
    {
        if (progress == null)
        {
            return false;
        }

        string plr = string.Empty;
        int n = progress.Length;

        for (int i = 0; i < n; i++)
        {

            plr += progress[i];
            if (i < n - 1) plr += "|";


        }
        PlayerPrefs.SetString("LevelCoinsCollected|" + pack + "|" + lev + "@" + MegaGUI.current_player, plr);

        return true;

    }
	

	/// <summary>
	/// Applies the same parse and backfill as GetLevelProgressFairyRallyShown to the main progress
	/// key, so any 0 before the last nonzero entry is read back as 1.
	/// </summary>
	public static bool GetLevelProgress(out int[] progress)
	{
		if(PlayerPrefs.HasKey("LevelProgress@" + MegaGUI.current_player ))
		{
			string plr = PlayerPrefs.GetString("LevelProgress@" + MegaGUI.current_player);
			string[] splitted_plr = plr.Split('|');
			int n = splitted_plr.Length;
			progress = new int[n];
			for(int i = 0; i < n; i++)
			{
				progress[i] = int.Parse(splitted_plr[i]);
			}




            bool once = false;
            for (int i = n - 1; i >= 0; i--)
            {
                if (progress[i] > 0) once = true;
                    
                if(once)
                    if (progress[i] == 0)
                        progress[i] = 1;
            }
			
			return true;
		}
		progress = null;

		return false;
	}
    /// <summary>
    /// Saves main progress, first turning every 0 below the previously stored last level into 1, so
    /// levels already reached stay marked even when the caller passes zeros. For example, a stored
    /// last level of 3 and input {0,0,0,0,2} save "1|1|1|0|2". The input array is changed in place.
    /// </summary>
    public static bool SetLevelProgress(int[] progress)
    {
        if (progress == null)
        {
            return false;
        }

        string plr = string.Empty;
        int n = progress.Length;
        
        int last_lev = GetLastLevelEasy();
        for (int i = 0; i < n; i++)
        {
            if(i < last_lev)
                if (progress[i] == 0) progress[i] = 1;
            
            plr += progress[i];
            if (i < n - 1) plr += "|";


        }
        PlayerPrefs.SetString("LevelProgress@" + MegaGUI.current_player, plr);
        return true;

    }
	/// <summary>
	/// Updates the high-score table with the current player's new score, then saves all eight
	/// entries. If an entry matches both last_score and the player name, its value is replaced and
	/// then moved up past every lower entry above it. Otherwise, if the score beats any entry, the
	/// lower entries shift down one place, the last one drops off, and the player is inserted at
	/// the first beaten position.
	/// </summary>
	public static  void CheckHighScoreValidity(int last_score, int score)
	{
		string pl_name = MegaGUI.current_player;
		int count = high_scores_values.Length;
		
		bool flag = false;//flag that current score better, then smth in the high scores table
		bool replace_old = false;
		int replace_id = -1;
		int new_sort_id = -1;
		
		// The loop records the first index that the score beats, but it stops at the player's own
		// old entry, so a beaten position after that entry is never recorded.
		for(int i = 0; i < count; i++)
		{
			
			if(score > high_scores_values[i])
			{
				flag = true;
				
				if(new_sort_id == -1) new_sort_id = i;
				
			}
			
			
			if(last_score == high_scores_values[i] && pl_name == high_scores_names[i])
			{
				replace_old = true;
				replace_id = i;
				
				high_scores_values[i] = score;

				break;
			}
		}
		
		
		// Example with the default values: a player holding 300 at index 6 scores 2000. The entry
		// becomes 2000, swaps past 700, 1200 and 1800, and stops below 3000 at index 3. Entries
		// only ever move up, so a lower new score keeps its old slot.
		if(replace_old)
		{
			int sort_id = replace_id;
			int temp;
			string tempn;
			while(sort_id > 0)
			{
				if(high_scores_values[sort_id - 1] < high_scores_values[sort_id])
				{
				temp = high_scores_values[sort_id - 1];
					tempn = high_scores_names[sort_id - 1];
				
				high_scores_values[sort_id - 1] = high_scores_values[sort_id];
					high_scores_names[sort_id - 1] = high_scores_names[sort_id];
				
				high_scores_values[sort_id] = temp;
					high_scores_names[sort_id] = tempn;
				
				sort_id--;
				}
				else 
				{
				break;
				}
			}
		}
		
		else
		{
			// Example: a new score of 2000 first beats 1800 at index 3. Entries 3 to 6 move to 4
			// to 7, the old 100 is dropped, and 2000 goes to index 3. If flag is false, the table
			// is unchanged.
			if(flag)
			{
				for(int i = count - 1; i > new_sort_id; i--)
				{
					high_scores_values[i] = high_scores_values[i - 1];
					high_scores_names[i] = high_scores_names[i - 1];
				}
				
				high_scores_values[new_sort_id] = score;
				high_scores_names[new_sort_id] = pl_name;
			}
		}
		
		// The whole table is written back on every call, even when nothing changed.
		for(int i = 0; i < high_scores_values.Length; i++)
		{
			PlayerPrefs.SetString("|" + i + "|Name|", high_scores_names[i]);
			PlayerPrefs.SetInt("|" + i + "|Score|", high_scores_values[i]);
		}
	}

	private static void CreatePlayerProfile()
	{
	}
	
    //Delete all keys to make profile useless
	public static void CleanPlayerProfile(string player_name)
	{
		// Uses player_name rather than MegaGUI.current_player, so any profile can be cleared. Keys
		// that are not in prefs_keys, such as "Active" or the shared options, are kept.
		string full_key;
        foreach (string key in prefs_keys)
        {
            full_key = key + "@" + player_name;
            if (PlayerPrefs.HasKey(full_key))
            {
                PlayerPrefs.DeleteKey(full_key);
            }
            else
            {
            }
        }
        // Deletes coin records for packs 0–14 and levels 0–10. Keys outside that range are not
        // removed.
        for (int i = 0; i < 15; i++)
        {
            for (int j = 0; j <= 10; j++)
            {
                full_key = "LevelCoinsCollected|"+i+"|"+j+"@" + player_name;
                if (PlayerPrefs.HasKey(full_key))
                {
                    PlayerPrefs.DeleteKey(full_key);
                }
                
            }
        }
	}
    /// <summary>
    /// Side progress is saved exactly as given, without the backfill applied to main progress.
    /// </summary>
    public static bool SetLevelProgressSide(int[] side_progress)
    {
		if(side_progress == null)
		{
			return false;
		}
		
		string plr = String.Empty;
		int n = side_progress.Length;
		for(int i = 0; i < n; i++)
		{
			plr += side_progress[i];
			if (i < n - 1) plr += "|";
		}
		PlayerPrefs.SetString("LevelProgressSide@" + MegaGUI.current_player, plr);
		
		return true;
	}
	/// <summary>
	/// Parses side progress; unlike GetLevelProgress, no zeros are filled in. A missing key gives
	/// null and false.
	/// </summary>
	public static bool GetLevelProgressSide(out int[] side_progress)
	{
		if(PlayerPrefs.HasKey("LevelProgressSide@" + MegaGUI.current_player))
		{
			string plr = PlayerPrefs.GetString("LevelProgressSide@" + MegaGUI.current_player);
			string[] splitted_plr = plr.Split('|');
			
			int n = splitted_plr.Length;
			side_progress = new int[n];
			for(int i = 0; i < n; i++)
			{
				side_progress[i] = int.Parse(splitted_plr[i]);
			}
			
			return true;
		}
		side_progress = null;
		return false;
	}

    /// <summary>
    /// Stores one '1' or '0' per artefact, separated by '|'.
    /// </summary>
    public static bool SetAvailableArtefacts(bool[] a)
    {
        if (a == null)
        {
            return false;
        }

        string plr = String.Empty;
        int n = a.Length;
        for (int i = 0; i < n; i++)
        {
            if (a[i]) plr += "1";
            else plr += "0";
            if (i < n - 1) plr += "|";
        }
        PlayerPrefs.SetString("HasArtefacts@" + MegaGUI.current_player, plr);

        return true;
    }
    /// <summary>
    /// Returns the last reached main level from the stored progress: 0 when no progress is saved,
    /// -1 when every entry is 0. The one-element array is replaced by the out call.
    /// </summary>
    public static int GetLastLevelEasy()
    {
        int[] prog = new int[1];
        if (GetLevelProgress(out prog))
        {
            int lev = GetLastLevel(prog);
            return lev;
            
        }
        return 0;
    }

	/// <summary>
	/// Always returns 15 flags, all false when nothing is saved. The stored string must have at
	/// least 15 entries; any extra ones are ignored, and only a value of 1 counts as true.
	/// </summary>
	public static void GetAvailableArtefacts(out bool[] a)
	{
		a = new bool [15];
		if(PlayerPrefs.HasKey("HasArtefacts@" + MegaGUI.current_player))
		{
			string plr = PlayerPrefs.GetString("HasArtefacts@" + MegaGUI.current_player);
			string[] splitted_plr = plr.Split('|');
			
			for(int i = 0; i < 15; i++)
			{
				int tmp = int.Parse(splitted_plr[i]);
				if(tmp == 1) a[i] = true;
				else a[i] = false;
			}
		}
		else
        {
        }
	}
	
	
	public static bool SetOpenRewards(bool[] a)
	{
		if(a == null)
		{
			return false;
		}
		
		string plr = String.Empty;
		int n = a.Length;
		for(int i = 0; i < n; i++)
		{
			if(a[i]) plr += "1";
			else plr += "0";
			if (i < n - 1) plr += "|";
		}
        PlayerPrefs.SetString("OpenRewards@" + MegaGUI.current_player, plr);
		
		return true;
	}
	/// <summary>
	/// Always returns four flags, false by default. Stored entries are copied one by one into that
	/// array, so the string must hold no more than four.
	/// </summary>
	public static void GetOpenRewards(out bool[] a)
	{
		a = new bool [4];
		if(PlayerPrefs.HasKey("OpenRewards@" + MegaGUI.current_player))
		{
			string plr = PlayerPrefs.GetString("OpenRewards@" + MegaGUI.current_player);
			string[] splitted_plr = plr.Split('|');
			
			int n = splitted_plr.Length;
			for(int i = 0; i < n; i++)
			{
				int tmp = int.Parse(splitted_plr[i]);
				if(tmp == 1) a[i] = true;
				else a[i] = false;
			}
		}
	}
	

    /// <summary>
    /// For each colour, returns the current gems minus the snapshot saved by SetOldGems. A negative
    /// difference is logged and still returned.
    /// </summary>
    public static void GetGemDelta(out int[] gems_per_pole)//For saving progress
    {
        int[] g1;
        int[] g2;

        GetGems(out g1);
        GetOldGems(out g2);

        gems_per_pole = new int[4];
        for (int i = 0; i < 4; i++)
        {
            gems_per_pole[i] = g1[i] - g2[i];

            if(gems_per_pole[i]  < 0)
            {
                Debug.Log("#ERROR# GEM DELTA is NEGATIVE");
            }
        }

        
    }
    /// <summary>
    /// A missing key gives four zeros. The stored string must have at most four entries, as
    /// SetOldGems writes it.
    /// </summary>
    public static void GetOldGems(out int[] gems_per_pole)//For saving progress
    {
        gems_per_pole = new int[4];
        gems_per_pole[0] = 0;//g red
        gems_per_pole[1] = 0;//g green
        gems_per_pole[2] = 0;//g blue
        gems_per_pole[3] = 0;//g cyan
        
        if (PlayerPrefs.HasKey("PlayerGemsOld@" + MegaGUI.current_player))
        {
            string plr = PlayerPrefs.GetString("PlayerGemsOld@" + MegaGUI.current_player);
            string[] splitted_plr = plr.Split('|');

            int n = splitted_plr.Length;
            for (int i = 0; i < n; i++)
            {
                gems_per_pole[i] = int.Parse(splitted_plr[i]);
            }
        }
    }
    public static void SetOldGems(int a, int b, int c, int d)
    {
        PlayerPrefs.SetString("PlayerGemsOld@" + MegaGUI.current_player, a + "|" + b + "|" + c + "|" + d);
    }
	/// <summary>
	/// Parses the "a|b|c|d" string written by SetGems into four counters, in the colour order of
	/// the comments below; a missing key gives four zeros.
	/// </summary>
	public static void GetGems(out int[] gems_per_pole)
	{
		gems_per_pole = new int[4];
		gems_per_pole[0] = 0;//g red
		gems_per_pole[1] = 0;//g green
		gems_per_pole[2] = 0;//g blue
		gems_per_pole[3] = 0;//g cyan
        if (PlayerPrefs.HasKey("PlayerGems@" + MegaGUI.current_player))
		{
			string plr = PlayerPrefs.GetString("PlayerGems@" + MegaGUI.current_player);
			string[] splitted_plr = plr.Split('|');
            
			int n = splitted_plr.Length;
			for(int i = 0; i < n; i++)
			{
				gems_per_pole[i] = int.Parse(splitted_plr[i]);
			}
		}

        
       

    }
    public static void SetGems(int a, int b, int c, int d)
    {
        PlayerPrefs.SetString("PlayerGems@" + MegaGUI.current_player, a + "|" + b + "|" + c + "|" + d);
    }
    
    /// <summary>
    /// Reads, increments and writes the current player's coin count; with no saved count it starts
    /// from 0 and stores 1.
    /// </summary>
    public static void AddCoin()
    {
        int cn;
        cn = GetCoins();
        cn++;
        SetCoins(cn);
    }
    /// <summary>
    /// Ignores gem types outside 0 to 3 and caps each counter at 80, so a counter already at 80 is
    /// saved unchanged.
    /// </summary>
    public static void AddGem(int gem_type)// 0 - 3
    {
        if (gem_type < 0 || gem_type > 3)
            return;

        int[] gems;
        GetGems(out gems);
        if(gems[gem_type] < 80)
            gems[gem_type]++;
        SetGems(gems[0],gems[1],gems[2],gems[3]);
    }

    public static int GetCoins()
    {
        if (PlayerPrefs.HasKey("PlayerCoins@" + MegaGUI.current_player))
        {
            int c = PlayerPrefs.GetInt("PlayerCoins@" + MegaGUI.current_player);
            return c;
        }
        return 0;
    }
    public static void SetCoins(int c)
    {
        PlayerPrefs.SetInt("PlayerCoins@" + MegaGUI.current_player, c);
    }
    /// <summary>
    /// Reads slots 0-2 of the level record into the outs and returns slot 3, the level's coin
    /// total. With no record, all four values are 0.
    /// </summary>
    public static int GetFoundedCoinsOnLevel(int _pac_num, int _level_num, out int _coin_1, out int _coin_2, out int _coin_3)
    {

        int[] r;
        GetLevelCoinsCollected(_pac_num, _level_num, out r);
        _coin_1 = r[0];
        _coin_2 = r[1];
        _coin_3 = r[2];

        return r[3];
    }
    /// <summary>
    /// True when the three stored values sum to the stored total; values 1, 0 and 1 with a total of
    /// 3 give false. A level with no record compares 0 with 0, so it gives true.
    /// </summary>
    public static bool IsAllCoinsFoundOnLevel(int _pac_num, int _level_num)
    {


        int[] c = new int[3];

        int num = GetFoundedCoinsOnLevel(_pac_num, _level_num, out c[0], out c[1], out c[2]);
        if ((c[0] + c[1] + c[2]) == num) return true;

        return false;
    }
    /// <summary>
    /// Reads gem slots 4-7 into the outs and returns the gem total from slot 8.
    /// </summary>
    public static int GetFoundedGemsOnLevel(int _pac_num, int _level_num, out int _gem_1, out int _gem_2, out int _gem_3,out int _gem_4)
    {

        int[] r;
        GetLevelCoinsCollected(_pac_num, _level_num, out r);
        _gem_1 = r[4];
        _gem_2 = r[5];
        _gem_3 = r[6];
        _gem_4 = r[7];

        return r[8];
    }
    /// <summary>
    /// Makes the same comparison as IsAllCoinsFoundOnLevel over the four gem slots; a level with no
    /// record also gives true.
    /// </summary>
    public static bool IsAllGemsFoundOnLevel(int _pac_num, int _level_num)
    {


        int[] c = new int[4];

        int num = GetFoundedGemsOnLevel(_pac_num, _level_num, out c[0], out c[1], out c[2],out c[3]);
        if ((c[0] + c[1] + c[2] + c[3]) == num) return true;

        return false;
    }
    /// <summary>
    /// Loads the whole record first, so gem slots 4-8 are kept when the coin slots are overwritten.
    /// </summary>
    public static void SetFoundedCoinsOnLevel(int _pac_num, int _level_num, int _coin_1, int _coin_2, int _coin_3, int _all_level_coins)
    {
        int[] r;

        GetLevelCoinsCollected(_pac_num, _level_num, out r);
        r[0] = _coin_1;
        r[1] = _coin_2;
        r[2] = _coin_3;
        r[3] = _all_level_coins;

        SetLevelCoinsCollected(_pac_num, _level_num, r);
    }
    /// <summary>
    /// Loads the whole record first, so coin slots 0-3 are kept when the gem slots are overwritten.
    /// </summary>
    public static void SetFoundedGemsOnLevel(int _pac_num, int _level_num, int _gem_1, int _gem_2, int _gem_3, int _gem_4, int _all_level_gems)
    {
        int[] r;

        GetLevelCoinsCollected(_pac_num, _level_num, out r);
        r[4] = _gem_1;
        r[5] = _gem_2;
        r[6] = _gem_3;
        r[7] = _gem_4;
        r[8] = _all_level_gems;

        SetLevelCoinsCollected(_pac_num, _level_num, r);
    }

    public static void SetCurrentPlayerScore(int score)
    {
        PlayerPrefs.SetInt("PlayerScore@" + MegaGUI.current_player, score);
    }
    /// <summary>
    /// Returns -1, not 0, when no score has been saved; SetDefaultGameProgress stores 0.
    /// </summary>
    public static int GetCurrentPlayerScore()
    {
        if (PlayerPrefs.HasKey("PlayerScore@" + MegaGUI.current_player))
        {
            int c = PlayerPrefs.GetInt("PlayerScore@" + MegaGUI.current_player);
            return c;
        }
        return -1;
    }
    public static void SetCurrentPlayerTotalScore(int score)
    {
        PlayerPrefs.SetInt("PlayerTotalScore@" + MegaGUI.current_player, score);
    }
    /// <summary>
    /// Returns -1 when no total has been saved, like GetCurrentPlayerScore.
    /// </summary>
    public static int GetCurrentPlayerTotalScore()
    {
        if (PlayerPrefs.HasKey("PlayerTotalScore@" + MegaGUI.current_player))
        {
            int c = PlayerPrefs.GetInt("PlayerTotalScore@" + MegaGUI.current_player);
            return c;
        }
        return -1;
    }

    public static void SetArtefacts(int a, int b, int c)
    {
        PlayerPrefs.SetString("PlayerArtefacts@" + MegaGUI.current_player, a + "|" + b + "|" + c);
    }

    /// <summary>
    /// Three slots that default to -1; the stored string must have at most three entries.
    /// </summary>
    public static void GetArtefacts(out int[] prefs_artefacts)
    {
        prefs_artefacts = new int[3];
        prefs_artefacts[0] = -1;
        prefs_artefacts[1] = -1;
        prefs_artefacts[2] = -1;
        if (PlayerPrefs.HasKey("PlayerArtefacts@" + MegaGUI.current_player))
        {
            string plr = PlayerPrefs.GetString("PlayerArtefacts@" + MegaGUI.current_player);
            string[] splitted_plr = plr.Split('|');

            int n = splitted_plr.Length;
            for (int i = 0; i < n; i++)
            {
                prefs_artefacts[i] = int.Parse(splitted_plr[i]);
            }
        }
        else
        {
        }
    }
	
	/// <summary>
	/// Loads the eight saved entries only when "AlreadyLaunched" exists. Otherwise it creates that
	/// key with 1 and returns false, leaving the in-memory table as it was. On later calls, score
	/// keys that were never written read as empty names and 0.
	/// </summary>
	public static bool GetHighScoresFromDisc()
	{
		if(PlayerPrefs.HasKey("AlreadyLaunched"))
		{
			for(int i = 0; i < 8; i++)
			{
				high_scores_names[i] = PlayerPrefs.GetString("|" + i + "|Name|");
				high_scores_values[i] = PlayerPrefs.GetInt("|" + i + "|Score|");
			}
			
			return true;
		}
		PlayerPrefs.SetInt("AlreadyLaunched", 1);
		return false;
	}
	

	public static void SetOptionsBrightnessValue(float brightness_value)
	{
		PlayerPrefs.SetFloat("BrightnessValue", brightness_value);
	}
	
	/// <summary>
	/// Returns the same value as GetCoins.
	/// </summary>
	public static int GetTotalCoinsQuantity()
	{
	   return GetCoins();

	}

	/// <summary>
	/// Writes every option value to shared keys: both volumes, brightness through
	/// SetOptionsBrightnessValue, and fullscreen and custom cursor as 1 or 0.
	/// </summary>
	public static void SetOptionsFromDisc(float sound_vol, float music_vol, bool fullscreen, bool custom_cursor, float brightness_value)
	{
		
		// set options values
		
		PlayerPrefs.SetFloat("SoundVolume", sound_vol);
		PlayerPrefs.SetFloat("MusicVolume", music_vol);
		SetOptionsBrightnessValue(brightness_value);
		int fsc;
         int ccu;
        if (fullscreen) fsc = 1;
        else fsc = 0;
        if (custom_cursor) ccu = 1;
        else ccu = 0;
		PlayerPrefs.SetInt("FullScreen", fsc);
		PlayerPrefs.SetInt("CustomCursor", ccu);
	}

    /// <summary>
    /// Takes the music volume first and the sound volume second, the reverse of SetOptionsFromDisc;
    /// both write the same keys.
    /// </summary>
    public static void SetSoundAndMusicVolume(float music_vol, float sound_vol)
    {

        // set options values

        PlayerPrefs.SetFloat("SoundVolume", sound_vol);
        PlayerPrefs.SetFloat("MusicVolume", music_vol);
        
    }
	/// <summary>
	/// A missing key gives false here, while GetOptionsShowDialogueTips defaults to true.
	/// </summary>
	public static bool GetOptionsShowDialogues()
	{
        if (PlayerPrefs.HasKey("ShowDialogues@" + MegaGUI.current_player))
		{
			int i = PlayerPrefs.GetInt("ShowDialogues@" + MegaGUI.current_player);
			if (i == 0) return false;

			return true;
		}
		return false;

	}
    public static void SetOptionsShowDialogues(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;
        PlayerPrefs.SetInt("ShowDialogues@" + MegaGUI.current_player, int_value);

    }
    public static bool GetOptionsShowDialogueTips()
    {
        if (PlayerPrefs.HasKey("ShowDialogueTips@" + MegaGUI.current_player))
        {
            int i = PlayerPrefs.GetInt("ShowDialogueTips@" + MegaGUI.current_player);
            if (i == 0) return false;

            return true;
        }
        return true;

    }
    public static void SetOptionsShowDialogueTips(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;
        PlayerPrefs.SetInt("ShowDialogueTips@" + MegaGUI.current_player, int_value);

    }
    /// <summary>
    /// Global quality flag that is true when unset, like fullscreen below, whereas the custom
    /// cursor defaults to false.
    /// </summary>
    public static bool GetOptionsHQ()
    {
        if (PlayerPrefs.HasKey("HQ"))
        {
            int i = PlayerPrefs.GetInt("HQ");
            if (i == 0) return false;

            return true;
        }
        return true;
    }
    public static void SetOptionsHQ(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;
         
        PlayerPrefs.SetInt("HQ", int_value);
    }
	
    public static bool GetOptionsFullscreen()
	{
		if(PlayerPrefs.HasKey("FullScreen"))
		{
			int i = PlayerPrefs.GetInt("FullScreen");
			if (i == 0) return false;
			
			return true;
		}
		return true;
		
	}
    public static void SetOptionsFullscreen(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;
         PlayerPrefs.SetInt("FullScreen", int_value);
    }
    

    public static void SetOptionsCustomCursor(bool value)
    {
        int int_value;

        if (value) int_value = 1;
        else int_value = 0;
         PlayerPrefs.SetInt("CustomCursor", int_value);
    }
    public static bool GetOptionsCustomCursor()
    {
        if (PlayerPrefs.HasKey("CustomCursor"))
		{
			int i = PlayerPrefs.GetInt("CustomCursor");
			if (i == 0) return false;
			
			return true;
		}
		return false;
    }
	
	/// <summary>
	/// The defaults of 100 here and 50 for music match the values SetFirstLaunchFlag writes.
	/// </summary>
	public static float GetOptionsSoundVolume()
	{
		if(PlayerPrefs.HasKey("SoundVolume"))
		{
		   return PlayerPrefs.GetFloat("SoundVolume");
		}
		return 100f;
	}
	public static float GetOptionsMusicVolume()
	{
		if(PlayerPrefs.HasKey("MusicVolume"))
		{
		   return PlayerPrefs.GetFloat("MusicVolume");
		}
		return 50f;

	}

    public static void SetHidden0Result(int result)
    {
        PlayerPrefs.SetInt("Hidden0Result@" + MegaGUI.current_player, result);
    }
    public static int GetHidden0Result()//-1 = not launched, 0 - tut, 1 - in progress, 2 - won, 3 - lose
    {
        // A missing key gives 0, the same value SetDefaultGameProgress stores.
        if (PlayerPrefs.HasKey("Hidden0Result@" + MegaGUI.current_player))
        {
            return PlayerPrefs.GetInt("Hidden0Result@" + MegaGUI.current_player);
        }
        return 0;
    }
    public static void SetGladeTutorialShown(int result)
    {
        PlayerPrefs.SetInt("GladeTutorialShown@" + MegaGUI.current_player, result);
    }
    public static int GetGladeTutorialShown()//0 - not launched, 1 launched
    {
        if (PlayerPrefs.HasKey("GladeTutorialShown@" + MegaGUI.current_player))
        {
            return PlayerPrefs.GetInt("GladeTutorialShown@" + MegaGUI.current_player);
        }
        return 0;
    }
    /// <summary>
    /// Reads the character at position id of the per-player string. Only '1' gives true, and a
    /// non-digit is logged and treated as 0. id must be below the string length, or the indexer
    /// throws. The id is printed on every call that finds the key.
    /// </summary>
    public static bool GetMinigameTutorialShown(int id)
    {
        if (PlayerPrefs.HasKey("MinigameTutorialShown@" + MegaGUI.current_player))
        {
            MonoBehaviour.print(id);
            string tut = PlayerPrefs.GetString("MinigameTutorialShown@" + MegaGUI.current_player);
            int r = 0;
            // Appending string.Empty turns the char into a one-character string that int.TryParse
            // can read.
            if (int.TryParse(tut[id] + string.Empty, out r))
            {
            }
            else
            {
                r = 0;
                Debug.Log("GetMinigameTutorialShown: parse error");
            }

            if (r == 1) return true;
            return false;
        }
        Debug.Log("no minigame tutorial key");
        return false;

    }
    /// <summary>
    /// Replaces one character and rebuilds the string. It expects the key seeded by
    /// SetDefaultGameProgress: a missing key reads as an empty string, and any id at or past the
    /// string's length throws.
    /// </summary>
    public static void SetMinigameTutorialShown(int id, bool value)
    {
        char tut;
        if (value) tut = '1';
        else tut = '0';
        string str = PlayerPrefs.GetString("MinigameTutorialShown@" + MegaGUI.current_player);
        char[] arr = str.ToCharArray();
        arr[id] = tut;
        str = string.Empty;
        foreach (char c in arr)
            str += c;
        PlayerPrefs.SetString("MinigameTutorialShown@" + MegaGUI.current_player, str);

    }


	/// <summary>
	/// Defaults to 0.8, the brightness that SetFirstLaunchFlag writes.
	/// </summary>
	public static float GetOptionsBrightnessValue()
	{
		if(PlayerPrefs.HasKey("BrightnessValue"))
		{
			return PlayerPrefs.GetFloat("BrightnessValue");
		}
		return 0.8f;
	}

    /// <summary>
    /// A missing key is logged and returns an empty string, which the glade methods below process
    /// as zero items.
    /// </summary>
    public static string GetGladeItemsShown()
    {
        if (PlayerPrefs.HasKey("GladeItemsShown@" + MegaGUI.current_player))
        {
            string str = PlayerPrefs.GetString("GladeItemsShown@" + MegaGUI.current_player);
            
            return str;
        }
        Debug.Log("get glade items: EMPTY");
        return string.Empty;
    }
    public static string GetGladeItemsShownForText()
    {
        if (PlayerPrefs.HasKey("GladeItemsShownForText@" + MegaGUI.current_player))
        {
            string str = PlayerPrefs.GetString("GladeItemsShownForText@" + MegaGUI.current_player);

            return str;
        }
        return string.Empty;
    }

    public static void SetGladeItemsShown(string str)
    {
        PlayerPrefs.SetString("GladeItemsShown@" + MegaGUI.current_player, str);

    }
    public static void SetGladeItemsShownForText(string str)
    {
        PlayerPrefs.SetString("GladeItemsShownForText@" + MegaGUI.current_player, str);

    }
    /// <summary>
    /// Marks each newly flagged glade item as handled by turning every '1' into '2'. Other digits
    /// stay the same, and any non-digit character is saved back as '0'; for example, "01a2" becomes
    /// "0202". for_text selects the second, separate string.
    /// </summary>
    public static void ProcessShownGladeItems(bool for_text = false)
    {
        string str = string.Empty;
        if (!for_text)
        {
            str = GetGladeItemsShown();
        }
        else
        {
            str = GetGladeItemsShownForText();
        }

        int n = str.Length;
        
        int[] arr = new int[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = 0;
            if (int.TryParse(str[i] + string.Empty, out arr[i]))
            {
            }
            else
            {
                arr[i] = 0;
                Debug.Log("GetGladeItemsShown: parse error");
            }
            if (arr[i] == 1) arr[i] = 2;
            
        }

        string str2 = string.Empty;

        for (int i = 0; i < n; i++)
        {
            str2 += arr[i];
        }
        if (!for_text)
        {
            SetGladeItemsShown(str2);
        }
        else
        {
            SetGladeItemsShownForText(str2);
        }
        

    }
    /// <summary>
    /// Flags items that have become available: each '0' whose index, passed as a decimal string,
    /// makes glade_data.IsGladeObjectEnabled return true becomes '1'. Items already at 1 or 2 are
    /// left alone, so an item is flagged only once before ProcessShownGladeItems moves it to 2.
    /// </summary>
    public static void AddNewGladeItems(GladeData glade_data, bool for_text = false)
    {
        string str = string.Empty;
        if (!for_text)
        {
            str = GetGladeItemsShown();
        }
        else
        {
            str = GetGladeItemsShownForText();
        }

        int n = str.Length;

        int[] arr = new int[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = 0;
            if (int.TryParse(str[i] + string.Empty, out arr[i]))
            {
            }
            else
            {
                arr[i] = 0;
                Debug.Log("GetGladeItemsShown: parse error");
            }
            if ((arr[i] == 0) && glade_data.IsGladeObjectEnabled(i + ""))
                arr[i] = 1;
        }

        string str2 = string.Empty;

        for (int i = 0; i < n; i++)
        {
            str2 += arr[i];
        }


        if (!for_text)
        {
            SetGladeItemsShown(str2);
        }
        else
        {
            SetGladeItemsShownForText(str2);
        }
    }
    /// <summary>
    /// Returns true as soon as it finds a '1', an item flagged by AddNewGladeItems and not yet
    /// moved to 2 by ProcessShownGladeItems. An empty or missing string gives false.
    /// </summary>
    public static bool CheckNewGladeItems(bool for_text = false)
    {
        string str = string.Empty;
        if (!for_text)
        {
            str = GetGladeItemsShown();
        }
        else
        {
            str = GetGladeItemsShownForText();
        }


        int n = str.Length;

        int[] arr = new int[n];
        bool flag = false;
        for (int i = 0; i < n; i++)
        {
            arr[i] = 0;
            if (int.TryParse(str[i] + string.Empty, out arr[i]))
            {
            }
            else
            {
                arr[i] = 0;
                Debug.Log("GetGladeItemsShown: parse error");
            }
            if (arr[i] == 1)
            {
                //value of 1 - means item shoul be set to state 2 in such way:  1 -2 , and this procedure after
                //3 item buing, for example, to 3 (not one more 1 - 2;  value of 2 - will be found
                flag = true;
                break;
            }
        }
        return flag;
    }
}
