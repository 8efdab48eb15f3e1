/// <summary>
/// The game's strings in one language, read by GameTextUtility from a &lt;GameText&gt; XML whose
/// elements carry the field names; arrays hold one &lt;string&gt; per entry.
/// </summary>
public class GameText
{
	// dialogue window and fairy bubble
	public string dialogue_button_next_text;
	public string dialogue_button_ok_text;
	public string dialogue_button_restart_text;
	public string dialogue_button_skip_text;
	public string fairy_button_ok;
	public string show_dialogues2;
	public string show_tips_text2;

	/// <summary>
	/// Flat phrase table of every dialogue, read by DialogueScript: each pack owns 10 levels, each
	/// level 8 dialogues, each dialogue 16 rows, so pack P level L dialogue D starts at row
	/// ((P-1)*10 + (L-1))*128 + (D-1)*16. An empty start row means no dialogue; "#" rows are
	/// skipped; "##" ends the dialogue; the first shown row may open with two speaker tags such as
	/// "[E][L]"; "#name#" becomes the player's account name.
	/// </summary>
	public string[] dialogue_phrases_pack1_text;

	// main menu windows
	public string hello;
	public string player;
	public string enter_your_name;
	public string delete_player;
	public string profile_window_text;
	public string profile_window_button_new_text;
	public string profile_window_button_ok_text;
	public string type_in_your_name_window_button_ok_text;
	public string type_in_your_name_window_button_cancel_text;
	public string highscores_window_text;
	public string highscores_window_button_go_text;
	public string briefing_window_text;
	public string briefing_window_info_text;
	public string briefing_window_button_go_text;
	public string help_window_button_left_text;
	public string help_window_button_right_text;
	public string help_window_button_go_text;
	/// <summary>Titles of the 13 help pages, 0 to 12.</summary>
	public string[] help_window_title_text2;
	/// <summary>Help page texts, 0 to 33.</summary>
	public string[] help_window_info_text2;
	public string want_to_leave_the_game;
	public string glade_new_items_available;

	// map: flag captions (followed by the level number) and buying or replaying a level
	public string level_flag_text;
	public string purchasable_flag_text;
	public string secret_flag_text;
	public string want_to_buy_this_level;
	public string wtbl_coins;
	public string want_to_replay_this_level;
	public string not_enough_coins;
	public string you_cant_buy_this_level;
	public string ycbtl_coins;
	public string no_money_ok;

	// are-you-sure, pause and options windows
	public string are_you_sure_window_text;
	public string are_you_sure_window_button_yes_text;
	public string are_you_sure_window_button_no_text;
	public string game_paused_window_text;
	public string game_paused_window_button_continue_text;
	public string game_paused_window_button_restart_level_text;
	public string game_paused_window_button_options_text;
	public string game_paused_window_button_main_menu_text;
	public string exit_to_map;
	public string want_to_go_to_main_menu;
	public string want_to_go_to_map;
	public string want_to_restart_the_level;
	public string options_window_text;
	public string options_window_button_ok_text;
	public string options_window_button_cancel_text;
	public string options_window_fullscreen_toggle_text;
	public string options_window_custom_cursor_toggle_text;
	public string show_dialogues;
	public string show_tips_text;
	public string brightness;
	public string sound;
	public string music;

	// messages in a level
	public string level_number;
	public string secret_level;
	public string combo;
	public string long_line;
	public string all_items_found;
	public string nexus_turn;
	public string goblinmag_turn;
	public string bogey_turn;
	public string screenshot;
	/// <summary>Hover hints of the artefacts by artefact id, 0 to 14.</summary>
	public string[] artefact_hints;

	// minigames and story rooms; "%i" becomes the count left
	public string fcrow_text;
	public string ffrog_text;
	public string press_escape_to_skip;
}
