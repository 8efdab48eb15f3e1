/// <summary>
/// Options and launch target of the running game, shared by the menu, the pause window and the
/// level. InsertHighScore keeps the options between runs; the callers copy them in and out.
/// </summary>
public static class GameSettings
{
	/// <summary>
	/// High-quality graphics (sky boxes, effects, no black bars); on by default, as in
	/// InsertHighScore.GetOptionsHQ.
	/// </summary>
	public static bool FlagHQ = true;

	public static void SetFlagHQ(bool flag)
	{
		FlagHQ = flag;
	}

	/// <summary>Draw the game's own mouse cursor instead of the system one.</summary>
	public static bool flag_show_cursor = false;
	public static bool flag_show_dialogues = true;
	public static bool flag_showtips = true;

	/// <summary>Pack to play, from 1.</summary>
	public static int pack_to_launch = 1;
	/// <summary>Level before the one to play, from 0: Level loads level_to_launch + 1.</summary>
	public static int level_to_launch = 0;
}
