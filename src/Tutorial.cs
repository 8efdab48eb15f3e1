/*
 * Runs the scripted fairy tutorials and the fairy tip hints for particular pack and level pairs,
 * as a state machine advanced once per frame. Update first tidies up when the fairy leaves at
 * level end or restart, then serves tip requests, then fires deferred actions whose countdowns run
 * on Level.game_delta_time, and finally dispatches by pack and level to a per-level method that
 * moves tutorial_index forward one step at a time. Arrows are instantiated from prefabs into
 * created_arrow; ClearArrows starts their fade-out and Update destroys them once faded. Reset must
 * run before any of this, because it binds level and recreates the arrow list. Static flags such
 * as tips and dialog_number are shared with other code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One component holds the state of every tutorial, so the per-level methods share fields such as
/// tutorial_index, the arrow list and the blink timers, and Reset has to return all of them to
/// their start values.
/// </summary>
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Bound to Level.instance by Reset; every pack_num and level_num test reads it, so it is null
    /// until Reset has run.
    /// </summary>
    private Level level;
    /// <summary>
    /// Step of the current per-level state machine. Zero means not started; the per-level methods
    /// use values below 1 as the signal to run their one-time intro. Update parks it at 100 when
    /// the fairy leaves at level end or restart, which skips every numbered case, so only the
    /// default branches of Tutorial1 and Tutorial2 still run.
    /// </summary>
    private int tutorial_index;
    /// <summary>
    /// Default pointer prefab, used by ArrowSetPos when its horizontal flag is false and placed
    /// directly above tiles and blocks.
    /// </summary>
    public GameObject arrow;
    /// <summary>
    /// Prefab used when ArrowSetPos gets true, and for the arrows set beside magic buttons and the
    /// help position.
    /// </summary>
    public GameObject arrow_hor;
    /// <summary>
    /// Ring prefab placed around a block; Tutorial2 also reads the length of its animation clip to
    /// time the block highlight.
    /// </summary>
    public GameObject arrow_ring;
    /// <summary>
    /// Every arrow instance this component spawns. ClearArrows fades them through this list, Update
    /// removes and destroys the faded ones, and Reset destroys any that remain and replaces the
    /// list.
    /// </summary>
    private List<GameObject> created_arrow;

    /// <summary>
    /// Update returns before the per-level dispatch unless this is true; Reset sets it false, so it
    /// must be set again from outside after each Reset.
    /// </summary>
    public bool start_tutorial;
    /// <summary>
    /// Set when a block the tutorial needs is missing or a dialogue fails to start; while it is
    /// true Update skips the per-level dispatch. Reset does not touch it.
    /// </summary>
    private bool dont_have_dialog_error;

    /// <summary>
    /// Delay in seconds before Tutorial1, Tutorial2 and Tutorial8 begin. Reset copies it into the
    /// running counter; Tutorial2 overwrites it with 5 and then counts it down itself for its
    /// second dialogue.
    /// </summary>
    private float tutorial_1_pause = 3.0f; //3 секунды
    private float tutorial_1_pause_cur_time;
    /// <summary>
    /// Dialogue id passed to StartFairyDialogue for the tip dialogue; nothing in this class assigns
    /// it.
    /// </summary>
    public static int dialog_number;
    /// <summary>
    /// Copy of the fairy-tips option, refreshed each frame in Update; it gates Tutorial4, Tutorial5
    /// and Tutorial14.
    /// </summary>
    private bool last_options_tips = true;

    /// <summary>
    /// True while a tip dialogue started by TutorialTipsStartFairyDialog is open; when Update sees
    /// the dialogue closed it hides the fairy and clears this.
    /// </summary>
    public static bool fairy_tips_started;
    /// <summary>
    /// Request to show a tip. Update retries TutorialTips each frame while this stays true, and
    /// TutorialTips clears it only once it can start, so a request made while another dialogue is
    /// open waits for that dialogue to close.
    /// </summary>
    public static bool tips = false;
    /// <summary>
    /// Block a tip points at; together with the stored column and row it lets Update notice that
    /// the player moved the block.
    /// </summary>
    private Block block_for_tips;
    /// <summary>
    /// Column and row captured when the tip was set up; comparing them with the block's live column
    /// and row detects a move.
    /// </summary>
    private int block_for_tips_column;
    private int block_for_tips_row;
    /// <summary>
    /// When true the tip arrows are cleared only when the dialogue closes; when false they are also
    /// cleared once block_for_tips is gone or has moved.
    /// </summary>
    private bool not_block;
    /// <summary>
    /// While true, Update calls ShowSecondArrowTips every frame of the tip wait; each branch there
    /// clears it after placing its arrow, so the second arrow appears once.
    /// </summary>
    private bool second_arrow;
    /// <summary>
    /// Pending start of the tip dialogue, counted down by Update and set by WaitAndStartTipsDialog.
    /// </summary>
    private bool wait_and_start_tips_dialog;
    private float wait_time_for_start_fairy_dialog;

    /// <summary>
    /// Tutorial11 shows its gift-button hint while this is true and sets it false when it gives up
    /// for the level.
    /// </summary>
    private bool tutorial_11_need_show_arrow = true;
    /// <summary>
    /// Game time counted by Tutorial11 since it found the gift button.
    /// </summary>
    private float tutorial_11_pause = 0.0f;
    /// <summary>
    /// Seconds between switches of the blinking arrow in Tutorial20 and Tutorial8; the current
    /// counter and target flag below pair with it.
    /// </summary>
    public float t20_arrow_wait_time = 2.0f;
    private float t20_arrow_wait_curr_time = 0.0f;
    private bool t20_arrow_on_block = false;
    /// <summary>
    /// Set by StartFairyFor4 once its second dialogue has started; Tutorial4 step 3 branches on it.
    /// </summary>
    private bool start_fairy_for_4 = false;
    /// <summary>
    /// Blink period shared by Tutorial4, Tutorial5 and Tutorial14; Tutorial20 and Tutorial8 also
    /// reuse the running counter as a plain countdown after their blink ends.
    /// </summary>
    public float t4_arrow_wait_time = 2.0f;
    private float t4_arrow_wait_curr_time = 0.0f;
    private bool t4_arrow_on_block = false;
    /// <summary>
    /// General step timer: some steps count it down from a start value, others count it up from
    /// zero, so its meaning depends on tutorial_index.
    /// </summary>
    private float t5_arrow_wait_curr_time = 5.0f;
    /// <summary>
    /// Latch in Tutorial4 step 2: once set, the blink stops and the arrows and tile highlight are
    /// cleared every frame until the path check advances the step.
    /// </summary>
    private bool need_clear_arrows = false;
    /// <summary>
    /// Number of NextPhrase calls made for the current tutorial; Tutorial1 reads it to mark the
    /// first block and to decide on an extra phrase skip.
    /// </summary>
    private int frase_num;
    /// <summary>
    /// Block that the current step of Tutorial1 or Tutorial2 waits on; set to null between steps so
    /// the next case fetches a new one.
    /// </summary>
    private Block block;
    /// <summary>
    /// True once a default branch has hidden the fairy, so HideFairy runs once; every place that
    /// shows the fairy sets it back to false.
    /// </summary>
    private bool hide_fairy;
    /// <summary>
    /// Pending NextPhrase, counted down in Update and set by WaitAndNextFrame.
    /// </summary>
    private bool wait_and_next_frase;
    private float wait_fraze_time;
    /// <summary>
    /// Single slot for a delayed arrow: position, horizontal flag and countdown, set by
    /// WaitAndSetPosForArrow. A second request before it fires replaces the first.
    /// </summary>
    private bool wait_and_set_arrow_pos;
    private Vector3 new_arrow_pos;
    private bool hor_arrow;
    private float wait_time_for_set_arrow;
    /// <summary>
    /// Pending delayed ClearArrows, set by WaitAndClearArrows.
    /// </summary>
    private bool wait_and_clear_arrows;
    /// <summary>
    /// True while Update watches the tip arrows to decide when to clear them.
    /// </summary>
    private bool wait_and_clear_tips_arrows;
    /// <summary>
    /// First phase of that watch: stays true until the tip dialogue has opened, because it starts
    /// after a delay and would otherwise count as closed at once.
    /// </summary>
    private bool wait_start_dialog;
    private float wait_time_for_clear_arrows;
    /// <summary>
    /// Pending timed close of a dialogue, set by WaitAndCloseDialog; when it fires Update also
    /// moves tutorial_index forward.
    /// </summary>
    private bool wait_and_close_dialog;
    private float wait_time;
    /// <summary>
    /// Whether that timed close also hides the fairy.
    /// </summary>
    private bool need_hide_fairy;
    /// <summary>
    /// Pending fairy move, set by WaitAndMoveFairy.
    /// </summary>
    private bool wait_and_move_fairy;
    private float wait_time_for_move_fairy;
    private Vector3 pos_for_move_fairy;
    /// <summary>
    /// Countdown for each half of the Tutorial2 block highlight blink; it is reset to half of
    /// arrow_anim_lenght.
    /// </summary>
    private float red_block_time = 1f;
    /// <summary>
    /// Which half of the Tutorial2 blink is running: hover effect on or off.
    /// </summary>
    private bool show_red_block = true;
    /// <summary>
    /// Length of the ring arrow's animation clip, read in Tutorial2 step 1.
    /// </summary>
    private float arrow_anim_lenght;
    /// <summary>
    /// Magic button script fetched by name in Tutorial11 and Tutorial8; Reset sets it to null so
    /// each level fetches it again.
    /// </summary>
    private MagicButton magic_button = null;

    void Start()
    {
        // Start runs Reset so that level and created_arrow exist before the first Update.
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if(Level.hero_script == null)
            return;//это мы первый запуск загружаем класс, а Level 000 еще не иниализирован
        //требуется удалить fairy, как только пропадает герой с уровня
        if (Level.hero_script.CheckFairyInGame() == false)
        {
            // Only at level end or restart: any open tutorial dialogue is reset, arrows fade, the
            // fairy hides, and tutorial_index is parked past every step so nothing restarts while
            // the level unloads.
            if (Level.end_level || level.restart)
            {
                if (Level.dialogue_script.CheckStartedDialogue() != 0)//если обучение не закрыто, а фея еще скрылась
                    Level.dialogue_script.Restart();
                ClearArrows();
                Level.hero_script.HideFairy();
                Debug.Log("hero_script.HideFairy");
                tutorial_index = 100;
            }
        }

        // Tips run when the player's option is on, and regardless of the option on pack 1 level
        // 10, pack 2 level 6 and levels 1 and 6 of packs 3 to 5. Otherwise the request is dropped
        // at once.
        if (tips)
        {
            if (InsertHighScore.GetOptionsShowDialogueTips() || 
                (level.pack_num == 1 && level.level_num == 10) ||
                (level.pack_num == 2 && level.level_num == 6) ||
                (level.pack_num == 3 && (level.level_num == 1 || level.level_num == 6)) ||
                (level.pack_num == 4 && (level.level_num == 1 || level.level_num == 6)) ||
                (level.pack_num == 5 && (level.level_num == 1 || level.level_num == 6)))
                TutorialTips();
            else
                tips = false;
        }

        // Deferred phrase advance; it is counted only if the dialogue is still open when the timer
        // runs out, so a closed dialogue does not move frase_num.
        if (wait_and_next_frase)
        {
            wait_fraze_time -= Level.game_delta_time;
            if (wait_fraze_time < 0)
            {
                wait_fraze_time = 0;
                wait_and_next_frase = false;
                if (Level.dialogue_script.CheckStartedDialogue() != 0)
                {
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                }
            }
        }

        // Deferred arrow placement; ArrowSetPos fades any arrows already shown before adding the
        // new one.
        if (wait_and_set_arrow_pos)
        {
            wait_time_for_set_arrow -= Level.game_delta_time;
            if (wait_time_for_set_arrow < 0)
            {
                wait_time_for_set_arrow = 0f;
                wait_and_set_arrow_pos = false;
                ArrowSetPos(new_arrow_pos, hor_arrow);
            }
        }

        // Deferred fairy appearance at a stored position.
        if (wait_and_move_fairy)
        {
            wait_time_for_move_fairy -= Level.game_delta_time;
            if (wait_time_for_move_fairy < 0)
            {
                wait_and_move_fairy = false;
                Level.hero_script.ShowFairy(pos_for_move_fairy);
            }
        }

        // Deferred arrow fade, set by WaitAndClearArrows.
        if (wait_and_clear_arrows)
        {
            wait_time_for_clear_arrows -= Level.game_delta_time;
            if (wait_time_for_clear_arrows < 0)
            {
                wait_time_for_clear_arrows = 0f;
                wait_and_clear_arrows = false;
                ClearArrows();
            }
        }

        // Tip arrow lifecycle in two phases: first wait until the delayed tip dialogue is actually
        // open, then each frame show the second arrow if one is pending and test whether the tip
        // is finished.
        if (wait_and_clear_tips_arrows)
        {
            if (wait_start_dialog)
            {
                if (Level.dialogue_script.CheckStartedDialogue() != 0)
                    wait_start_dialog = false;
            }
            else
            {
                if (second_arrow)
                    ShowSecondArrowTips();
                // The tip ends when the dialogue closes, or, when a block is tracked, as soon as
                // it disappears or moves. For a block captured at column 27 row 23 that the player
                // pushes to row 24, the row test fails and the arrows are cleared on that frame.
                if ((not_block == true && Level.dialogue_script.CheckStartedDialogue() == 0) ||
                    (not_block == false && (Level.dialogue_script.CheckStartedDialogue() == 0 || block_for_tips == null ||
                    (block_for_tips != null && (block_for_tips.column != block_for_tips_column || block_for_tips.row != block_for_tips_row)))))
                {
                    wait_and_clear_tips_arrows = false;
                    // The delayed clear goes through Invoke by method name, so ClearArrows must
                    // keep its name for this call to find it.
                    if (level.pack_num == 1 && level.level_num == 10)
                        Invoke("ClearArrows", 4f);//дадим возможность посмотреть совет про высоту ворот
                    else
                        ClearArrows();
                    // The dialogue may still be open when the tip ended because its block moved;
                    // it is closed here so the tip ends cleanly.
                    if (Level.dialogue_script.CheckStartedDialogue() != 0) 
                        Level.dialogue_script.CloseDialogue();
                }
            }
        }

        // The player closed the tip dialogue; the fairy goes away and any pending timed close is
        // dropped.
        if (fairy_tips_started == true && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            fairy_tips_started = false;
            Level.hero_script.HideFairy();
            wait_and_close_dialog = false;
        }

        // Timed close: when the countdown passes zero the dialogue closes, the fairy hides if
        // asked, and tutorial_index advances so the step machine continues.
        if (wait_and_close_dialog)
        {
            wait_time -= Level.game_delta_time;
            if (wait_time < 0)
            {
                Level.dialogue_script.CloseDialogue();
                fairy_tips_started = false;
                if(need_hide_fairy)
                {
                    Level.hero_script.HideFairy();
                }
                need_hide_fairy = false;
                tutorial_index++;
                wait_time = 0f;
                wait_and_close_dialog = false;
            }
        }

        // Starts the tip dialogue after the delay set by TutorialTips, giving the arrows and fairy
        // a moment to appear first.
        if (wait_and_start_tips_dialog)
        {
            wait_time_for_start_fairy_dialog -= Level.game_delta_time;
            if (wait_time_for_start_fairy_dialog < 0)
            {
                wait_and_start_tips_dialog = false;
                TutorialTipsStartFairyDialog();
            }
        }

        // Everything below is the per-level scripted tutorial and runs only after start_tutorial
        // is set and while no error has occurred.
        if (!start_tutorial || dont_have_dialog_error)
            return;

        //проверяем не менался ли параметр показа
        if (InsertHighScore.GetOptionsShowDialogueTips() != last_options_tips)
        {
            last_options_tips = InsertHighScore.GetOptionsShowDialogueTips();
        }

        // Only packs 1 and 2 have scripted tutorials here; other packs get tips only.
        if (level.pack_num == 1)
        {
            UpdateTutorialForPack1();
        }

        if (level.pack_num == 2)
        {
            UpdateTutorialForPack2();
        }

        // Arrows whose fade ClearArrows has reversed are destroyed once they reach their minimum.
        // The loop runs backwards so removing an entry does not skip the next one. It sits after
        // the early return, so while start_tutorial is false faded arrows stay in the list until
        // Reset destroys them.
        if (created_arrow != null && created_arrow.Count > 0)
        {
            for (int i = created_arrow.Count-1; i >= 0; i--)
            {
                FadeObject fo = (FadeObject)created_arrow[i].GetComponentInChildren(typeof(FadeObject));
                if (fo.maximum > fo.minimum && fo.IsMinimum())
                {
                    Destroy(created_arrow[i]);
                    created_arrow.Remove(created_arrow[i]);
                }
            }
        }
    }

    /// <summary>
    /// Runs only when no dialogue is open: places the level's arrows, schedules the tip dialogue
    /// half a second later, shows the fairy at a fixed point and clears the request so it starts
    /// once.
    /// </summary>
    private void TutorialTips()
    {
        if (Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            ShowArrowForTips();
            WaitAndStartTipsDialog(0.5f);
            Level.hero_script.ShowFairy(new Vector3(-70f,0,-100f));
            hide_fairy = false;
            tips = false;
        }
    }

    /// <summary>
    /// Places the arrows for the current tip and arms the lifecycle that Update watches. Each
    /// branch sets wait_and_clear_tips_arrows and wait_start_dialog; not_block and second_arrow
    /// choose when the arrows end and whether a second arrow follows.
    /// </summary>
    private void ShowArrowForTips()
    {
        // Pack 1 level 7 gets this tip only with the hero at column 27 row 27 and a block at
        // column 27 row 23; the block's position is stored so the arrows go away once it is
        // pushed.
        if (level.pack_num == 1 && level.level_num == 7 && Level.hero_script.column == 27 && Level.hero_script.row == 27)
        {
            block_for_tips = level.FindBlock(27,23, 1);
            if (block_for_tips != null)
            {
                wait_and_clear_tips_arrows = true;
                wait_start_dialog = true;
                block_for_tips_column = block_for_tips.column;
                block_for_tips_row = block_for_tips.row;
                // The ring arrow is invoked by method name after 0.8 seconds, so renaming
                // ShowRingArrowFor6 would stop it without an error.
                Invoke("ShowRingArrowFor6", 0.8f);
                second_arrow = true;
                not_block = false;
            }
        }
        // Pack 1 level 10 points near the help position with a fixed rotation; not_block means
        // only closing the dialogue ends it, and Update delays that clear by four seconds for this
        // level.
        if (level.pack_num == 1 && level.level_num == 10)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            second_arrow = false;
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.help_transform.position+ new Vector3(-45f,0f,100f), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
        }
        // Pack 2 level 3 places its first arrow after 0.8 seconds beside the cell at column 22 row
        // 14, then swaps to the help arrow in ShowSecondArrowTips.
        if (level.pack_num == 2 && level.level_num == 3)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            second_arrow = true;
            WaitAndSetPosForArrow(0.8f, new Vector3(BaseObj.CalcPosX(22)+30, 80, BaseObj.CalcPosY(14)+30), false);
        }
        // Pack 8 level 1 points near the help position with the same rotation as the pack 1 level
        // 10 arrow.
        if (level.pack_num == 8 && level.level_num == 1)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.help_transform.position + new Vector3(-20f, 0f, 30f), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
        }
        // Arrows next to a magic button are parented to the main camera so they follow the
        // on-screen button as the camera moves. The lookup result is used directly, so the named
        // button must exist on these levels.
        if (level.pack_num == 3 && level.level_num == 1)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game bomb").transform.position + new Vector3(30,0,-30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = true;
        }
        // Same button arrow as above for the teleport button, with no second arrow.
        if (level.pack_num == 4 && level.level_num == 1)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game teleport").transform.position + new Vector3(30, 0, -30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        if (level.pack_num == 4 && level.level_num == 6)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game tile").transform.position + new Vector3(30, 0, -30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        // Packs 4 and 5 repeat the button arrow for their tile, impuls and earthquake buttons;
        // only the button name changes.
        if (level.pack_num == 5 && level.level_num == 1)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game impuls").transform.position + new Vector3(30, 0, -30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        if (level.pack_num == 5 && level.level_num == 6)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game earthquake").transform.position + new Vector3(30, 0, -30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        // Pack 3 level 6 points at the clone button the same way.
        if (level.pack_num == 3 && level.level_num == 6)
        {
            wait_and_clear_tips_arrows = true;
            wait_start_dialog = true;
            not_block = true;
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game clone").transform.position + new Vector3(30, 0, -30), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
    }

    /// <summary>
    /// Called every frame while second_arrow is set. Each branch waits until the dialogue is open
    /// and has moved past its first screen, then replaces the first arrow and clears second_arrow
    /// so it runs once.
    /// </summary>
    private void ShowSecondArrowTips()
    {
        if (level.pack_num == 1 && level.level_num == 7 && Level.dialogue_script.CheckStartedDialogue() != 0 && Level.dialogue_script.dialogue_screen_number > 0)
        {
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow, GameLoop.help_transform.position + new Vector3(-180f, 0f, 200f), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        if (level.pack_num == 2 && level.level_num == 3 && Level.dialogue_script.CheckStartedDialogue() != 0 && Level.dialogue_script.dialogue_screen_number > 0)
        {
            ClearArrows();
            GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.help_transform.position + new Vector3(-20f, 0, 30f), Quaternion.identity);
            created_arrow.Add(go);
            go.transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
            go.transform.parent = Camera.mainCamera.transform;
            second_arrow = false;
        }
        // Pack 3 level 1 moves the tip to the block at column 26 row 31 and turns not_block off,
        // so from now on pushing that block also ends the tip.
        if (level.pack_num == 3 && level.level_num == 1 && Level.dialogue_script.CheckStartedDialogue() != 0 && Level.dialogue_script.dialogue_screen_number > 0)
        {
            ClearArrows();
            block_for_tips = level.FindBlock(26, 31, 1);
            if (block_for_tips != null)
            {
                block_for_tips_column = block_for_tips.column;
                block_for_tips_row = block_for_tips.row;
                not_block = false;
            }
            GameObject go = (GameObject)Instantiate(arrow, block_for_tips.transform.position + new Vector3(15f, 80f, 15f), Quaternion.identity);
            created_arrow.Add(go);
            second_arrow = false;
        }
    }

    /// <summary>
    /// Invoked by name from ShowArrowForTips; it reads block_for_tips as set there and rings it
    /// with offsets of 25 in x and z and 50 up.
    /// </summary>
    private void ShowRingArrowFor6()
    {
        ClearArrows();
        GameObject go = (GameObject)Instantiate(arrow_ring, new Vector3(block_for_tips.transform.position.x + 25f, block_for_tips.transform.position.y + 50f, block_for_tips.transform.position.z + 25f), Quaternion.identity);
        created_arrow.Add(go);
    }

    /// <summary>
    /// Arms the delayed start read by Update; a second call before it fires restarts the delay.
    /// </summary>
    private void WaitAndStartTipsDialog(float _wait_time)
    {
        wait_and_start_tips_dialog = true;
        wait_time_for_start_fairy_dialog = _wait_time;
    }

    /// <summary>
    /// The three calls differ only in the fourth and eighth arguments: pack 1 level 3 passes 2 and
    /// true, the levels whose tips Update forces pass 4 and false, and every other level passes 4
    /// and true. Setting fairy_tips_started lets Update hide the fairy when the player closes the
    /// dialogue.
    /// </summary>
    private void TutorialTipsStartFairyDialog()
    {
        Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
        if (level.pack_num == 1 && level.level_num == 3)
            Level.dialogue_script.StartFairyDialogue(level.pack_num, level.level_num, Tutorial.dialog_number, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
        else if (
            (level.pack_num == 1 && level.level_num == 10) ||
            (level.pack_num == 2 && level.level_num == 6) ||
            (level.pack_num == 3 && (level.level_num == 1 || level.level_num == 6) ||
            (level.pack_num == 4 && level.level_num == 1) ||
            (level.pack_num == 4 && (level.level_num == 1 || level.level_num == 6)) ||
            (level.pack_num == 5 && (level.level_num == 1 || level.level_num == 6))
            ))
            Level.dialogue_script.StartFairyDialogue(level.pack_num, level.level_num, Tutorial.dialog_number, 4, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false, false);
        else
            Level.dialogue_script.StartFairyDialogue(level.pack_num, level.level_num, Tutorial.dialog_number, 4, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
        fairy_tips_started = true;
    }

    /// <summary>
    /// Levels without a case have no scripted tutorial. Levels 4 and 5 run only with the fairy-tips
    /// option on; levels 1, 2 and 8 run regardless of it.
    /// </summary>
    private void UpdateTutorialForPack1()
    {
        //отсекается 0 уровень
        switch(level.level_num)
        {
            case 1:
                Tutorial1();
                break;
            case 2:
                Tutorial2();
                break;
            case 4:
                if(last_options_tips)//только если включены подсказки феи в настройках
                Tutorial4();
                break;
            case 5:
                if(last_options_tips)//только если включены подсказки феи в настройках
                Tutorial5();
                break;
            case 8:
                Tutorial8();
                break;
        }
    }

    /// <summary>
    /// Pack 2 dispatch: level 4 depends on the tips option, the others run regardless of it.
    /// </summary>
    private void UpdateTutorialForPack2()
    {
        //отсекается 0 уровень
        switch (level.level_num)
        {
            case 1:
                Tutorial11();
                break;
            case 4:
                if (last_options_tips)//только если включены подсказки феи в настройках
                    Tutorial14();
                break;
            case 6:
                Tutorial16();
                break;
            case 7:
                Tutorial17();
                break;
            case 10:
                Tutorial20();
                break;
        }
    }

    /// <summary>
    /// Returns every flag, timer and list to its start state. It must run before tutorials begin
    /// each level because it binds level to Level.instance, and it is public so the level can reset
    /// the tutorial on restart.
    /// </summary>
    public void Reset()
    {
        need_clear_arrows = false;
        tutorial_11_pause = 0f;
        tutorial_11_need_show_arrow = true;
        magic_button = null;
        not_block = false;
        wait_and_clear_tips_arrows = false;
        second_arrow = false;
        wait_start_dialog = false;
        block_for_tips = null;

        fairy_tips_started = false;
        // The pending timed close is carried out here rather than just dropped, so a dialogue and
        // fairy left open by it do not survive into the new run.
        if(wait_and_close_dialog)
        {
            Level.dialogue_script.CloseDialogue();
            if(need_hide_fairy)
            {
                Level.hero_script.HideFairy();
            }
            wait_and_close_dialog = false;
        }
        tips = false;
        wait_and_next_frase = false;
        wait_and_set_arrow_pos = false;
        wait_and_start_tips_dialog = false;
        wait_and_move_fairy = false;
        StopCoroutine("WaitAndStartDialog");
        StopCoroutine("WaitAndStartDialog2");
        wait_and_clear_arrows = false;
        // Leftover arrows are destroyed at once instead of faded, then the list is recreated.
        if (created_arrow != null)
        {
            for (int i = 0; i < created_arrow.Count; i++)
            {
                Destroy(created_arrow[i]);
                created_arrow[i] = null;
            }
            created_arrow.Clear();
        }
        created_arrow = new List<GameObject>();

        level = Level.instance;
        // Start delay for Tutorial1, Tutorial2 and Tutorial8; pack 1 level 1 waits one second
        // longer, so with the default of 3 it waits 4 seconds.
        tutorial_1_pause_cur_time = tutorial_1_pause;
        if (level.pack_num == 1 && level.level_num == 1)
            tutorial_1_pause_cur_time += 1f;
        // Existing dialogues are closed so the first tutorial step sees no dialogue open and can
        // start its own.
        if (Level.dialogue_script.CheckStartedDialogue() != 0)//если обучение не закрыто,
            Level.dialogue_script.CloseDialogue();
        if (Level.hero_script != null && Level.hero_script.CheckFairyInGame() == false)
        {
            Level.hero_script.HideFairy();
        }
        // From here on the tutorial starts from its first step, with the mouse released and no
        // target block.
        tutorial_index = 0;
        Level.disable_mouse_reaction = false;
        block = null;
        start_tutorial = false;
        frase_num = 0;
    }

    /// <summary>
    /// Gift-button hint for pack 2 level 1. If the button is disabled once more than 10 seconds
    /// have passed, the hint is dropped for the level; otherwise after 45 seconds of game time one
    /// arrow appears beside the button. Example: a button still disabled at 12 seconds ends the
    /// hint, while an enabled one shows the arrow at 45 seconds.
    /// </summary>
    private void Tutorial11()
    {
        if (!tutorial_11_need_show_arrow)
            return;
        if (magic_button == null)
        {
            // tutorial_index is reset when the button is first found, so the arrow step below runs
            // once.
            tutorial_index = 0;
            magic_button = GameLoop.GetMagicButtonScript("game gift");
            if (magic_button == null)
                return;
        }
        if (magic_button.enable_magic == false)
        {
            if (tutorial_11_pause > 10f)
            {
                tutorial_11_need_show_arrow = false;
                ClearArrows();
                return;
            }
        }
        tutorial_11_pause += Level.game_delta_time;
        if (tutorial_11_pause < 45f)
            return;

        if (tutorial_index == 0)
        {
            ArrowSetPos(new Vector3(magic_button.transform.position.x + 30f, magic_button.transform.position.y, magic_button.transform.position.z - 30f), true);
            tutorial_index++;
        }
    }

    /// <summary>
    /// Pack 2 level 4: once no dialogue is open, starts the fairy dialogue, shows the fairy and,
    /// one second later, an arrow over the cell at column 28 row 27. Then the arrow blinks between
    /// that cell and the tile at column 25 row 27 until the player acts.
    /// </summary>
    private void Tutorial14()
    {
        if (!Level.can_show_tips)
            return;

        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_index = 1;
            start_fairy_for_4 = false;
            Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
            Level.dialogue_script.StartFairyDialogue(2, 4, 6, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
            Level.hero_script.ShowFairy(new Vector3(BaseObj.CalcPosX(22), 0f, BaseObj.CalcPosY(33)));
            hide_fairy = false;
            WaitAndSetPosForArrow(1.0f, new Vector3(BaseObj.CalcPosX(28), 50, BaseObj.CalcPosY(27)), false);
            // The first switch waits one period plus the one-second arrow delay; with the default
            // period of 2 that is 3 seconds, and every later switch comes every 2 seconds.
            t4_arrow_wait_curr_time = t4_arrow_wait_time + 1f;
            t4_arrow_on_block = true;
        }

        switch (tutorial_index)
        {
            // Step 1 ends when any block moves, the block at column 28 row 27 is gone or is no
            // longer type 11, or the player closes the dialogue. If the block already changed,
            // step 2 ends on its next frame; otherwise the blink continues for up to 5 more
            // seconds.
            case 1:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    ClearArrows();
                    if (t4_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(25) + 15f, 50f, BaseObj.CalcPosY(27) + 15f));
                        BackTile back = level.FindBackTile(25, 27);
                        if(back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(28), 50, BaseObj.CalcPosY(27)));
                        BackTile back = level.FindBackTile(25, 27);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t4_arrow_on_block = !t4_arrow_on_block;
                }
                Block bl = level.FindBlock(28, 27, 1);
                if (level.FindMovingBlock() || bl == null || (bl != null && bl.block_type != 11 || Level.dialogue_script.CheckStartedDialogue() == 0))
                {
                    if (Level.dialogue_script.CheckStartedDialogue() != 0) 
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                    if (bl == null || (bl != null && bl.block_type != 11))
                        t5_arrow_wait_curr_time = 0f;
                    else
                        t5_arrow_wait_curr_time = 5f;
                }
                break;
            // Step 2 keeps the blink going and ends on the same block tests or when its extra time
            // runs out, then clears the arrow and tile highlight and starts a 2-second tail.
            case 2:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    ClearArrows();
                    if (t4_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(25) + 15f, 50f, BaseObj.CalcPosY(27) + 15f));
                        BackTile back = level.FindBackTile(25, 27);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(28), 50, BaseObj.CalcPosY(27)));
                        BackTile back = level.FindBackTile(25, 27);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t4_arrow_on_block = !t4_arrow_on_block;
                }
                t5_arrow_wait_curr_time -= Level.game_delta_time;
                Block bl2 = level.FindBlock(28, 27, 1);
                if (level.FindMovingBlock() || bl2 == null || (bl2 != null && bl2.block_type != 11 || t5_arrow_wait_curr_time < 0))
                {
                    ClearArrows();
                    BackTile back = level.FindBackTile(25, 27);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    t5_arrow_wait_curr_time = 2f;
                }
                break;
            // Step 3 keeps clearing arrows and the highlight each frame for 2 seconds, then moves
            // to step 4, which has no case and so ends the tutorial.
            case 3:
                t5_arrow_wait_curr_time -= Level.game_delta_time;
                if (t5_arrow_wait_curr_time < 0)
                    tutorial_index++;
                ClearArrows();
                BackTile back1 = level.FindBackTile(25, 27);
                if (back1 != null)
                    back1.tile_for_tutorial = false;
                break;
        }
    }

    /// <summary>
    /// Pack 2 level 6: if the block at column 22 row 30 exists, an arrow points at the chain
    /// button; once magic mode is on the arrow moves to the block and the fairy leaves, and step 2
    /// clears it when magic mode ends. tutorial_index becomes 1 even without the block, so the
    /// intro runs once.
    /// </summary>
    private void Tutorial16()
    {
        if (!Level.can_show_tips)
            return;

        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            block_for_tips = level.FindBlock(22, 30, 1);
            if (block_for_tips != null)
            {
                wait_start_dialog = true;
                block_for_tips_column = block_for_tips.column;
                block_for_tips_row = block_for_tips.row;
                not_block = false;
                GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.GetMagicButtonScript("game chain").transform.position + new Vector3(20, 0, -20), Quaternion.identity);
                go.transform.parent = Camera.mainCamera.transform;
                created_arrow.Add(go);
            }
            tutorial_index = 1;
        }

        switch (tutorial_index)
        {
            case 1:
                if (Level.magic_mode == true)
                {
                    ClearArrows();
                    if (block_for_tips != null)
                    {
                        GameObject go = (GameObject)Instantiate(arrow, new Vector3(block_for_tips.transform.position.x + 15f, block_for_tips.transform.position.y + 80f, block_for_tips.transform.position.z + 15f), Quaternion.identity);
                        created_arrow.Add(go);
                    }
                    if (Level.dialogue_script.CheckStartedDialogue() != 0)
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                }
                break;
            case 2:
                if (Level.magic_mode == false)
                {
                    ClearArrows();
                    tutorial_index++;
                }
                break;
        }
    }

    /// <summary>
    /// Pack 2 level 7: once no dialogue is open, SuperHareFly is called on the level once, after
    /// which the step stays at 2 doing nothing.
    /// </summary>
    private void Tutorial17()
    {
        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_index = 1;
        }
        switch (tutorial_index)
        {
            case 1:
                level.SuperHareFly();
                tutorial_index++;
                break;
            case 2:
                break;
        }
    }

    /// <summary>
    /// Pack 2 level 10: starts the dialogue and fairy, then blinks the arrow between the cell at
    /// column 24 row 28 and the tile at column 27 row 23. It ends when any block moves or the
    /// dialogue closes, and step 2 reuses the Tutorial4 counter as a 5-second countdown before the
    /// last arrows fade.
    /// </summary>
    private void Tutorial20()
    {
        if (!Level.can_show_tips)
            return;

        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_index = 1;
            Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
            Level.dialogue_script.StartFairyDialogue(2, 10, 4, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
            Level.hero_script.ShowFairy(Level.hero_script.transform.position + new Vector3(-230, 0f,-230f));
            hide_fairy = false;
            WaitAndSetPosForArrow(1.0f, new Vector3(BaseObj.CalcPosX(24), 50, BaseObj.CalcPosY(28)), false);
            // As in the other blinks, the first switch is one period plus one second after the
            // start, which covers the one-second delayed first arrow.
            t20_arrow_wait_curr_time = t20_arrow_wait_time + 1f;
            t20_arrow_on_block = true;
            BackTile back = level.FindBackTile(27, 23);
            if (back != null)
                back.tile_for_tutorial = true;
        }

        switch (tutorial_index)
        {
            case 1:
                t20_arrow_wait_curr_time -= Level.game_delta_time;
                if (t20_arrow_wait_curr_time < 0)
                {
                    t20_arrow_wait_curr_time = t20_arrow_wait_time;
                    ClearArrows();
                    if (t20_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(27) + 15f, 50f, BaseObj.CalcPosY(23) + 15f));
                        BackTile back = level.FindBackTile(27, 23);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(24), 50, BaseObj.CalcPosY(28)));
                        BackTile back = level.FindBackTile(27, 23);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t20_arrow_on_block = !t20_arrow_on_block;
                }
                if (level.FindMovingBlock() || Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    ClearArrows();
                    if (Level.dialogue_script.CheckStartedDialogue() != 0)
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                    t4_arrow_wait_curr_time = 5f;
                    BackTile back = level.FindBackTile(27, 23);
                    if (back != null)
                        back.tile_for_tutorial = false;
                }
                break;
            case 2:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    ClearArrows();
                    tutorial_index++;
                }
                break;
        }
    }

    /// <summary>
    /// Invoked by name 1.8 seconds after Tutorial4 finds a path to column 13 row 13. The second
    /// dialogue starts only if the block there is type 63; otherwise start_fairy_for_4 stays false
    /// and step 3 moves on after its timeout.
    /// </summary>
    private void StartFairyFor4()
    {
        Block bl = level.FindBlock(13, 13, 1);
        if (bl!=null && bl.block_type == 63)
        {
            Level.dialogue_script.StartFairyDialogue(1, 4, 5, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
            Level.hero_script.ShowFairy(new Vector3(BaseObj.CalcPosX(22), 0f, BaseObj.CalcPosY(13))+new Vector3(-330f,0f,-100f));
            hide_fairy = false;
            ArrowSetPos(new Vector3(BaseObj.CalcPosX(13), 50, BaseObj.CalcPosY(13)));
            start_fairy_for_4 = true;
        }
    }

    /// <summary>
    /// Pack 1 level 4 has three parts: a blink that asks the player to move the block at column 19
    /// row 15, a check that the hero can reach column 13 row 13, and a second dialogue plus a
    /// delayed help-button arrow. Steps 5 and 6 end with a wait while arrows fade.
    /// </summary>
    private void Tutorial4()
    {
        if (!Level.can_show_tips)
            return;

        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_index = 1;
            start_fairy_for_4 = false;
            Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
            Level.dialogue_script.StartFairyDialogue(1, 4, 1, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
            Level.hero_script.ShowFairy(new Vector3(BaseObj.CalcPosX(22), 0f, BaseObj.CalcPosY(13)) + new Vector3(-330f, 0f, -100f));
            hide_fairy = false;
            WaitAndSetPosForArrow(1.0f, new Vector3(BaseObj.CalcPosX(19), 50, BaseObj.CalcPosY(15)),false);
            t4_arrow_wait_curr_time = t4_arrow_wait_time+1f;
            t4_arrow_on_block = true;
        }

        switch (tutorial_index)
        {
            // Step 1 ends on any block movement, a missing block or one no longer type 13, or a
            // closed dialogue. A changed block sets need_clear_arrows so step 2 skips its blink;
            // an unchanged one gets 5 more seconds of blinking.
            case 1:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    ClearArrows();
                    if (t4_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(17) + 15f, 50f, BaseObj.CalcPosY(18) + 15f));
                        BackTile back = level.FindBackTile(17, 18);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(19), 50, BaseObj.CalcPosY(15)));
                        BackTile back = level.FindBackTile(17, 18);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t4_arrow_on_block = !t4_arrow_on_block;
                }
                Block bl = level.FindBlock(19, 15, 1);
                if (level.FindMovingBlock() || bl == null || (bl != null && bl.block_type != 13 || Level.dialogue_script.CheckStartedDialogue() == 0))
                {
                    if (Level.dialogue_script.CheckStartedDialogue() != 0)
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                    if (bl == null || (bl != null && bl.block_type != 13))
                    {
                        need_clear_arrows = true;
                        t5_arrow_wait_curr_time = 0f;
                    }
                    else
                        t5_arrow_wait_curr_time = 5f;
                }
                break;
            // Step 2 blinks only while neither the latch nor the timer has ended it. The path test
            // below runs every frame regardless, so reaching the target can move on before the
            // blink is over.
            case 2:
                if (need_clear_arrows == false && t5_arrow_wait_curr_time >= 0)
                {
                    t4_arrow_wait_curr_time -= Level.game_delta_time;
                    if (t4_arrow_wait_curr_time < 0)
                    {
                        t4_arrow_wait_curr_time = t4_arrow_wait_time;
                        ClearArrows();
                        if (t4_arrow_on_block)
                        {
                            ArrowSetPos(new Vector3(BaseObj.CalcPosX(17) + 15f, 50f, BaseObj.CalcPosY(18) + 15f));
                            BackTile back = level.FindBackTile(17, 18);
                            if (back != null)
                                back.tile_for_tutorial = true;
                        }
                        else
                        {
                            ArrowSetPos(new Vector3(BaseObj.CalcPosX(19), 50, BaseObj.CalcPosY(15)));
                            BackTile back = level.FindBackTile(17, 18);
                            if (back != null)
                                back.tile_for_tutorial = false;
                        }
                        t4_arrow_on_block = !t4_arrow_on_block;
                    }
                    t5_arrow_wait_curr_time -= Level.game_delta_time;
                    Block bl2 = level.FindBlock(19, 15, 1);
                    if (level.FindMovingBlock() || bl2 == null || (bl2 != null && bl2.block_type != 13 || t5_arrow_wait_curr_time < 0))
                    {
                        need_clear_arrows = true;
                    }
                }
                if (need_clear_arrows)
                {
                    BackTile back = level.FindBackTile(17, 18);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    ClearArrows();
                }
                // A zero at column 13 row 13 on the pathfinding map sends the tutorial to step 6.
                if (level.pathfinding_map[13, 13] == 0)
                {
                    //ошибка - не сделано движения
                    ClearArrows();
                    t5_arrow_wait_curr_time = 0f;
                    tutorial_index = 6;
                    return;
                }
                // The target cell is zeroed only for the CalcPath call and written back as 1
                // afterwards. CalcPath writes its result into the level's path_final_vector and
                // path_final fields.
                level.pathfinding_map[13, 13] = 0;
                if (level.CalcPath(out level.path_final_vector, out level.path_final, Level.hero_script.column, Level.hero_script.row, 13, 13, false))
                {
                    tutorial_index++;
                    Invoke("StartFairyFor4", 1.8f);
                    BackTile back = level.FindBackTile(13, 13);
                    if (back != null)
                        back.tile_for_tutorial = true;
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    t5_arrow_wait_curr_time = 0f;
                }
                level.pathfinding_map[13, 13] = 1;
                break;
            // Without the second dialogue the step times out after 3 seconds of counting up.
            // StartFairyFor4 fires at 1.8 seconds, so if it starts the dialogue the blink branch
            // takes over before the timeout.
            case 3:
                if (start_fairy_for_4 == false)
                {
                    t5_arrow_wait_curr_time += Level.game_delta_time;
                    if (t5_arrow_wait_curr_time > 3f)
                    {
                        tutorial_index++;
                        ClearArrows();
                        BackTile back = level.FindBackTile(13, 13);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                }
                if (start_fairy_for_4 == true)
                {
                    t4_arrow_wait_curr_time -= Level.game_delta_time;
                    if (t4_arrow_wait_curr_time < 0)
                    {
                        t4_arrow_wait_curr_time = t4_arrow_wait_time;
                        ClearArrows();
                        if (t4_arrow_on_block)
                        {
                            // The arrow ArrowSetPos just added is the last entry in the list, so
                            // it is the one rotated to point at the help position.
                            ArrowSetPos(GameLoop.help_transform.position + new Vector3(-130f, 0f, 195f));
                            created_arrow[created_arrow.Count-1].transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
                        }
                        else
                        {
                            ArrowSetPos(new Vector3(BaseObj.CalcPosX(13), 50, BaseObj.CalcPosY(13)));
                            BackTile back = level.FindBackTile(13, 13);
                            if (back != null)
                                back.tile_for_tutorial = false;
                        }
                        t4_arrow_on_block = !t4_arrow_on_block;
                    }
                }
                // The second dialogue part ends when the player closes it or the hero stands on
                // column 13 row 13.
                if (start_fairy_for_4 == true)
                {
                    if (Level.dialogue_script.CheckStartedDialogue() == 0 || (Level.hero_script.column == 13 && Level.hero_script.row == 13))
                    {
                        if (Level.dialogue_script.CheckStartedDialogue() != 0)
                            Level.dialogue_script.CloseDialogue();
                        ClearArrows();
                        Level.hero_script.HideFairy();
                        tutorial_index++;
                        BackTile back = level.FindBackTile(13, 13);
                        if (back != null)
                            back.tile_for_tutorial = false;
                        t5_arrow_wait_curr_time = 0f;
                    }
                }
                break;
            // Step 4 counts only while help is enabled; after 30 such seconds an arrow points at
            // the help position, step 5 removes it 6 seconds later.
            case 4:
                BackTile back2 = level.FindBackTile(13, 13);
                if (back2 != null)
                    back2.tile_for_tutorial = false;
                if (!GameLoop.disable_help)
                    t5_arrow_wait_curr_time += Level.game_delta_time;
                if (t5_arrow_wait_curr_time > 30f)
                {
                    tutorial_index++;
                    t5_arrow_wait_curr_time = 0f;
                    ClearArrows();
                    GameObject go = (GameObject)Instantiate(arrow_hor, GameLoop.help_transform.position + new Vector3(-20f, 0, 30f), Quaternion.identity);
                    created_arrow.Add(go);
                    go.transform.Rotate(new Vector3(315.0949f, 131.7055f, 94.66178f));
                }
                break;
            case 5:
                t5_arrow_wait_curr_time += Level.game_delta_time;
                if (t5_arrow_wait_curr_time > 6f)
                {
                    ClearArrows();
                    tutorial_index++;
                }
                break;
            // Step 6 is the end point for the path error as well: arrows are cleared every frame
            // and after 3 seconds the index passes every case.
            case 6:
                t5_arrow_wait_curr_time += Level.game_delta_time;
                ClearArrows();
                if (t5_arrow_wait_curr_time > 3f)
                    tutorial_index++;
                break;
        }
    }

    /// <summary>
    /// Pack 1 level 5: the same blink-and-push pattern as Tutorial14, between the tile at column 24
    /// row 25 and the block at column 27 row 23 of type 10. After it, steps 4 to 7 loop: each time
    /// a hint dialog opens and closes, three arrows appear for 6 seconds.
    /// </summary>
    private void Tutorial5()
    {
        if (!Level.can_show_tips)
            return;

        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_index = 1;
            start_fairy_for_4 = false;
            Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
            Level.dialogue_script.StartFairyDialogue(1, 5, 1, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), true, false);
            Level.hero_script.ShowFairy(new Vector3(-100f, 0f, -100f));
            hide_fairy = false;
            WaitAndSetPosForArrow(1.0f, new Vector3(BaseObj.CalcPosX(27), 50, BaseObj.CalcPosY(23)), false);
            t4_arrow_wait_curr_time = t4_arrow_wait_time + 1f;
            t4_arrow_on_block = true;
        }

        switch (tutorial_index)
        {
            // Step 1 ends on any block movement, a missing or changed block, or a closed dialogue;
            // an unchanged block keeps blinking for 5 more seconds in step 2.
            case 1:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    ClearArrows();
                    if (t4_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(24) + 15f, 50f, BaseObj.CalcPosY(25) + 15f));
                        BackTile back = level.FindBackTile(24, 25);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(27), 50, BaseObj.CalcPosY(23)));
                        BackTile back = level.FindBackTile(24, 25);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t4_arrow_on_block = !t4_arrow_on_block;
                }
                Block bl = level.FindBlock(27, 23, 1);
                if (level.FindMovingBlock() || bl == null || (bl != null && bl.block_type != 10 || Level.dialogue_script.CheckStartedDialogue() == 0))
                {
                    if (Level.dialogue_script.CheckStartedDialogue() != 0)
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                    if (bl == null || (bl != null && bl.block_type != 10))
                        t5_arrow_wait_curr_time = 0f;
                    else
                        t5_arrow_wait_curr_time = 5f;
                }
                break;
            case 2:
                t4_arrow_wait_curr_time -= Level.game_delta_time;
                if (t4_arrow_wait_curr_time < 0)
                {
                    t4_arrow_wait_curr_time = t4_arrow_wait_time;
                    ClearArrows();
                    if (t4_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(24) + 15f, 50f, BaseObj.CalcPosY(25) + 15f));
                        BackTile back = level.FindBackTile(24, 25);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(27), 50, BaseObj.CalcPosY(23)));
                        BackTile back = level.FindBackTile(24, 25);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t4_arrow_on_block = !t4_arrow_on_block;
                }
                t5_arrow_wait_curr_time -= Level.game_delta_time;
                Block bl2 = level.FindBlock(27, 23, 1);
                if (level.FindMovingBlock() || bl2 == null || (bl2 != null && bl2.block_type != 10 || t5_arrow_wait_curr_time < 0))
                {
                    ClearArrows();
                    BackTile back = level.FindBackTile(24, 25);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    t5_arrow_wait_curr_time = 2f;
                }
                break;
            // Step 3 is a 2-second tail that keeps the arrows and highlight cleared.
            case 3:
                t5_arrow_wait_curr_time -= Level.game_delta_time;
                if (t5_arrow_wait_curr_time < 0)
                    tutorial_index++;
                ClearArrows();
                BackTile back1 = level.FindBackTile(24, 25);
                if (back1 != null)
                    back1.tile_for_tutorial = false;
                break;
            // Steps 4 and 5 wait for help to be enabled and then for GameLoop.wait_end_hint_dialog
            // to turn true.
            case 4:
                if (!GameLoop.disable_help)
                    tutorial_index++;
                break;
            case 5:
                if (GameLoop.wait_end_hint_dialog)
                    tutorial_index++;
                break;
            // When the hint dialog flag goes false again, arrows are placed over the cells at
            // column 23 row 21, column 23 row 27 and column 22 row 24, lifted 15 in x and z, for 6
            // seconds.
            case 6:
                if (!GameLoop.wait_end_hint_dialog)
                {
                    ClearArrows();
                    GameObject go = (GameObject)Instantiate(arrow, new Vector3(BaseObj.CalcPosX(23) + 15f, 60f, BaseObj.CalcPosY(21) + 15f), Quaternion.identity);
                    created_arrow.Add(go);
                    go = (GameObject)Instantiate(arrow, new Vector3(BaseObj.CalcPosX(23) + 15f, 60f, BaseObj.CalcPosY(27) + 15f), Quaternion.identity);
                    created_arrow.Add(go);
                    go = (GameObject)Instantiate(arrow, new Vector3(BaseObj.CalcPosX(22) + 15f, 60f, BaseObj.CalcPosY(24) + 15f), Quaternion.identity);
                    created_arrow.Add(go);
                    tutorial_index++;
                    t5_arrow_wait_curr_time = 6f;
                }
                break;
            // Returning to step 4 makes the cycle repeat for every later hint dialog.
            case 7:
                t5_arrow_wait_curr_time -= Level.game_delta_time;
                if (t5_arrow_wait_curr_time < 0)
                {
                    ClearArrows();
                    tutorial_index = 4;
                }
                break;
        }
    }

    /// <summary>
    /// Pack 1 level 1 guided tutorial. After the start delay, which counts only while no dialogue
    /// is open, the player is led to select and push three blocks, then to select the hero and walk
    /// it to column 22 row 14. Mouse reaction stays disabled from here until the default branch
    /// sees the dialogue closed, or a dialogue fails to start.
    /// </summary>
    private void Tutorial1()
    {
        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            tutorial_1_pause_cur_time -= Level.game_delta_time;
            if (tutorial_1_pause_cur_time > 0)
                return;
        }
        // The first block is looked up once; without it the error latch stops the tutorial for
        // this level.
        if (block == null && tutorial_index == 0)
        {
            block = level.FindBlock(18, 12, 1);
            tutorial_index = 1;
            if (block == null)
            {
                dont_have_dialog_error = true;
                return;
            }
        }
        // The block is flagged once the first phrase has been counted, which step 2 does when the
        // player passes the first dialogue screen.
        if (block != null && frase_num == 1)
            block.block_for_tutorial = true;

        Level.disable_mouse_reaction = true;

        switch (tutorial_index)
        {
            // Starts the dialogue that opens with an OK button; a failed start sets the error
            // latch and releases the block flag and mouse before returning.
            case 1: //start dialog
                if (Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    if (!Level.dialogue_script.StartFairyDialogueWithFirstOkButton(1, 1, 2, 2, false, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false))
                    {
                        dont_have_dialog_error = true;
                        block.block_for_tutorial = false;
                        Level.disable_mouse_reaction = false;
                        return;
                    }
                    Level.hero_script.ShowFairy(Level.hero_script.transform.position - new Vector3(-25, 0, 100));
                    hide_fairy = false;
                    tutorial_index++;
                }
                break;
            // The player has passed the first screen: the arrow goes over column 18 row 12 and the
            // phrase count becomes 1.
            case 2:
                if (Level.dialogue_script.dialogue_screen_number != 0)
                {
                    tutorial_index++;
                    ArrowSetPos(new Vector3(BaseObj.CalcPosX(18), 50, BaseObj.CalcPosY(12)));
                    frase_num++;
                }
                break;
            // Selecting the block advances the dialogue and moves the guidance to the tile at
            // column 13 row 18. The extra skip runs only when the count reads 1 after this
            // increment.
            case 3:
                if (block.gameObject == level.selected_object)
                {
                    block.block_for_tutorial = false;
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    if (frase_num == 1)
                    {
                        StopAllCoroutines();
                        Level.dialogue_script.NextPhrase();
                        frase_num++;
                    }
                    tutorial_index++;
                    BackTile back = level.FindBackTile(13, 18);
                    if (back != null)
                    {
                        back.tile_for_tutorial = true;
                        ArrowSetPos(new Vector3(back.position.x + 15f, back.position.y + 50, back.position.z + 15f));
                    }
                }
                break;
            // The step checks the block's live position; once it is on column 13 row 18 the phrase
            // advances and block is cleared so step 5 fetches the next one.
            case 4:
                if (block.column == 13 && block.row == 18)
                {
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    BackTile back = level.FindBackTile(13, 18);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    block = null;
                }
                break;
            // Step 5 fetches the block at column 15 row 13 and checks for its selection on the
            // same frame; once selected, the target becomes the tile at column 20 row 14.
            case 5:
                if (block == null)
                {
                    block = level.FindBlock(15, 13, 1);
                    if (block != null)
                    {
                        ClearArrows();
                        block.block_for_tutorial = true;
                        ArrowSetPos(new Vector3(block.transform.position.x, block.transform.position.y + 50f, block.transform.position.z));
                    }
                }
                if (block.gameObject == level.selected_object)
                {
                    block.block_for_tutorial = false;
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    if (frase_num == 1)
                    {
                        StopAllCoroutines();
                        Level.dialogue_script.NextPhrase();
                        frase_num++;
                    }
                    tutorial_index++;
                    BackTile back = level.FindBackTile(20, 14);
                    if (back != null)
                    {
                        back.tile_for_tutorial = true;
                        ArrowSetPos(new Vector3(back.position.x + 15f, back.position.y + 50f, back.position.z + 15f));
                    }
                }
                break;
            // Reaching column 20 row 14 ends the second push.
            case 6:
                if (block.column == 20 && block.row == 14)
                {
                    ClearArrows();
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    BackTile back = level.FindBackTile(20, 14);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    block = null;
                }
                break;
            // Here the selection test is in an else branch, so it starts the frame after the block
            // at column 15 row 15 is fetched. The extra skip runs only when the phrase count
            // reaches 5.
            case 7:
                if (block == null)
                {
                    block = level.FindBlock(15, 15, 1);
                    if (block != null)
                    {
                        ClearArrows();
                        block.block_for_tutorial = true;
                        ArrowSetPos(new Vector3(block.transform.position.x, block.transform.position.y + 50f, block.transform.position.z));
                    }
                }
                else if (block.gameObject == level.selected_object)
                {
                    block.block_for_tutorial = false;
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    if (frase_num == 5)
                    {
                        StopAllCoroutines();
                        Level.dialogue_script.NextPhrase();
                        frase_num++;
                    }
                    tutorial_index++;
                    BackTile back = level.FindBackTile(19, 15);
                    if (back != null)
                    {
                        back.tile_for_tutorial = true;
                        ArrowSetPos(new Vector3(back.position.x + 15f, back.position.y + 50f, back.position.z + 15f));
                    }
                }
                break;
            // Reaching column 19 row 15 ends the third push.
            case 8:
                if (block.column == 19 && block.row == 15)
                {
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    BackTile back = level.FindBackTile(19, 15);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    block = null;
                }
                break;
            // One-frame setup for the hero step: the destination tile is highlighted with
            // dont_set_green, the hero's tile is highlighted, the block at column 22 row 14 is
            // flagged and an arrow is placed above the hero after 2 seconds.
            case 9:
                ClearArrows();
                BackTile back2 = level.FindBackTile(22, 14);
                if (back2 != null)
                {
                    back2.tile_for_tutorial = true;
                    back2.dont_set_green = true;
                }
                BackTile back3 = level.FindBackTile(Level.hero_script.column, Level.hero_script.row);
                if (back3 != null)
                    back3.tile_for_tutorial = true;
                block =  level.FindBlock(22, 14, 1);
                block.block_for_tutorial = true;
                tutorial_index++;
                Vector3 arrow_pos = new Vector3(Level.hero_script.transform.position.x - 10f, Level.hero_script.transform.position.y + 60f, Level.hero_script.transform.position.z - 10f);
                WaitAndSetPosForArrow(2f, arrow_pos, false);
                break;
            // The hero flag is set every frame until selection. On selection the pending arrow is
            // cancelled so the delayed placement cannot overwrite the new arrow above the
            // destination block.
            case 10:
                Level.hero_script.hero_for_tutorial = true;
                if (Level.hero_script.gameObject == level.selected_object)
                {
                    StopAllCoroutines();
                    wait_and_set_arrow_pos = false;
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    tutorial_index++;
                    ArrowSetPos(new Vector3(block.transform.position.x, block.transform.position.y + 85f, block.transform.position.z));
                    BackTile back22 = level.FindBackTile(22, 14);
                    if (back22 != null)
                        back22.dont_set_green = false;
                    BackTile back = level.FindBackTile(Level.hero_script.column, Level.hero_script.row);
                    if (back != null)
                        back.tile_for_tutorial = false;
                }
                break;
            // Once the hero stands on column 22 row 14 the dialogue closes and the guidance is
            // removed.
            case 11:
                if (Level.hero_script.column == 22 && Level.hero_script.row == 14)
                {
                    Level.hero_script.hero_for_tutorial = false;
                    Level.dialogue_script.CloseDialogue();
                    ClearArrows();
                    tutorial_index++;
                    BackTile back = level.FindBackTile(22, 14);
                    if (back != null)
                        back.tile_for_tutorial = false;
                }
                break;
            // Entered after the last step and when Update parks the index; once no dialogue is
            // open the mouse is released and the fairy hides once.
            default:
                if (Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    Level.disable_mouse_reaction = false;
                    if (!hide_fairy)
                    {
                        Level.hero_script.HideFairy();
                        hide_fairy = true;
                    }
                    BackTile back = level.FindBackTile(22, 14);
                    if (back != null)
                        back.tile_for_tutorial = false;
                }

                break;
        }
    }


    /// <summary>
    /// Arms the deferred NextPhrase in Update; the phrase advances only if the dialogue is still
    /// open when the time runs out.
    /// </summary>
    private void WaitAndNextFrame(float _wait_time)
    {
        wait_fraze_time = _wait_time;
        wait_and_next_frase = true;
    }

    /// <summary>
    /// Single pending slot: a new call overwrites any earlier position, flag and time not yet
    /// fired.
    /// </summary>
    private void WaitAndSetPosForArrow(float _wait_time, Vector3 _pos, bool _hor)
    {
        wait_and_set_arrow_pos = true;
        new_arrow_pos = _pos;
        hor_arrow = _hor;
        wait_time_for_set_arrow = _wait_time;
    }

    private void WaitAndClearArrows(float _wait_time)
    {
        wait_and_clear_arrows = true;
        wait_time_for_clear_arrows = _wait_time;
    }

    /// <summary>
    /// Update closes the dialogue when this time runs out and then moves tutorial_index forward by
    /// one.
    /// </summary>
    private void WaitAndCloseDialog(float _wait_time, bool _hide_fairy)
    {
        wait_and_close_dialog = true;
        wait_time = _wait_time;
        need_hide_fairy = _hide_fairy;
    }

    private void WaitAndMoveFairy(float _wait_time, Vector3 _pos)
    {
        wait_and_move_fairy = true;
        wait_time_for_move_fairy = _wait_time;
        pos_for_move_fairy = _pos;
    }

    /// <summary>
    /// Coroutine used by Tutorial8; WaitForSeconds waits in Unity's scaled time, not in
    /// Level.game_delta_time like the other timers here.
    /// </summary>
    private IEnumerator WaitAndStartDialog(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Tutorial8StartFairyDialog();
    }

    /// <summary>
    /// Starts a fade-out instead of destroying. A fade whose maximum is below its minimum is turned
    /// round to run from that minimum down to 0, for example minimum 1 and maximum 0 become maximum
    /// 1 and minimum 0. Fades already turned round are left alone, so repeated calls do not restart
    /// them; Update destroys the arrows once they reach the minimum.
    /// </summary>
    private void ClearArrows()
    {
        if (created_arrow == null || created_arrow.Count <= 0)
            return;
        for (int i = 0; i < created_arrow.Count; i++)
        {
            Component[] fo = created_arrow[i].GetComponentsInChildren(typeof(FadeObject));
            for (int j = 0; j < fo.Length; j++)
            {
                FadeObject _fo = (FadeObject)fo[j];
                    if (_fo.maximum < _fo.minimum)
                    {
                        _fo.maximum = _fo.minimum;
                        _fo.minimum = 0;
                        _fo.play_automatically = false;
                        _fo.Play();
                    }
            }
        }
    }

    /// <summary>
    /// Coroutine that starts the pack 1 level 2 dialogue after a delay in scaled time.
    /// </summary>
    private IEnumerator WaitAndStartDialog2(float _time)
    {
        yield return new WaitForSeconds(_time);
        Tutorial2StartFairyDialog();
    }

    /// <summary>
    /// Shorthand for the default, non-horizontal arrow.
    /// </summary>
    private void ArrowSetPos(Vector3 pos)
    {
        ArrowSetPos(pos, false);
    }
  
    /// <summary>
    /// Existing arrows start fading before the new one is added, so only the newest arrow stays
    /// fully shown; faded ones remain in the list until Update removes them.
    /// </summary>
    private void ArrowSetPos(Vector3 _pos,bool _hor)
    {
        ClearArrows();
        GameObject go;
        if(_hor)
            go = (GameObject)Instantiate(arrow_hor, _pos, Quaternion.identity);
        else
            go = (GameObject)Instantiate(arrow, _pos, Quaternion.identity);
        created_arrow.Add(go);
    }

    /// <summary>
    /// On failure the error latch stops the per-level tutorial and the block flag and mouse are
    /// released; block must be set when this runs.
    /// </summary>
    private void Tutorial2StartFairyDialog()
    {
        if (!Level.dialogue_script.StartFairyDialogueWithFirstOkButton(1, 2, 3, 4, false, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false))
        {
            dont_have_dialog_error = true;
            block.block_for_tutorial = false;
            Level.disable_mouse_reaction = false;
            return;
        }
    }

    /// <summary>
    /// Pack 1 level 2. The mouse stays disabled until step 6. After the start delay a ring marks
    /// the block at column 15 row 15 while its hover effect blinks; then the player pushes the
    /// block at column 11 row 18 to column 16 row 16 and walks the hero to column 13 row 10. A
    /// second dialogue follows once the block at column 16 row 17 has object type 133.
    /// </summary>
    private void Tutorial2()
    {
        if(tutorial_index < 6)
            Level.disable_mouse_reaction = true;
        if (tutorial_index < 1 && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            show_red_block = true;
            tutorial_1_pause_cur_time -= Level.game_delta_time;
            if (tutorial_1_pause_cur_time > 0)
                return;
        }
        if (tutorial_index < 1)
            tutorial_index = 1;

        switch(tutorial_index)
        {
            // If the dialogue fails to start the error flags are set, and the rest of this step
            // still runs on this frame.
            case 1: //start dialog
                if (Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    if (!Level.dialogue_script.StartFairyDialogueWithFirstOkButton(1, 2, 3, 4, false, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false))
                    {
                        dont_have_dialog_error = true;
                        block.block_for_tutorial = false;
                        Level.disable_mouse_reaction = false;
                    }
                    Level.hero_script.ShowFairy(Level.hero_script.transform.position - new Vector3(210,0,70));
                    hide_fairy = false;
                    ClearArrows();
                    GameObject go = (GameObject)Instantiate(arrow_ring, new Vector3(BaseObj.CalcPosX(15) + 25f, 50f, BaseObj.CalcPosY(15) + 25f), Quaternion.identity);
                    created_arrow.Add(go);
                    // The ring's animation clip length sets the blink: with a 2-second clip the
                    // hover effect is on for 1 second and off for 1 second.
                    UnityEngine.Animation anim = (UnityEngine.Animation)created_arrow[created_arrow.Count-1].GetComponentInChildren(typeof(UnityEngine.Animation));
                    arrow_anim_lenght = anim.clip.length;
                    red_block_time = arrow_anim_lenght / 2f;
                    block = level.FindBlock(15, 15, 1);
                    tutorial_index++;
                }
                break;
            // The block's hover effect is toggled each half period with dont_change_cursor set;
            // when the dialogue reaches screen 1 the effect is removed, the cursor flag restored
            // and block cleared for step 3.
            case 2:
                if (block != null)
                {
                    block.dont_change_cursor = true;
                    red_block_time -= Level.game_delta_time;
                    if (show_red_block)
                    {
                        block.CerOnMouseOver();
                        if (red_block_time < 0)
                        {
                            show_red_block = false;
                            red_block_time = arrow_anim_lenght / 2f;
                        }
                    }
                    else
                    {
                        block.CerOnMouseExit();
                        if (red_block_time < 0)
                        {
                            show_red_block = true;
                            red_block_time = arrow_anim_lenght / 2f;
                        }
                    }
                }
                if (Level.dialogue_script.dialogue_screen_number == 1)
                {
                    tutorial_index++;
                    if (block != null)
                    {
                        block.CerOnMouseExit();
                        block.dont_change_cursor = false;
                        block = null;
                    }
                }
                break;
            // Step 3 fetches the block at column 11 row 18 and, once it is selected, highlights
            // the tile at column 16 row 16 with an arrow 35 above it.
            case 3:
                if (block == null)
                {
                    block = level.FindBlock(11, 18, 1);
                    block.block_for_tutorial = true;
                    ClearArrows();
                    ArrowSetPos(new Vector3(BaseObj.CalcPosX(11), 50, BaseObj.CalcPosY(18)));
                }
                if (block.gameObject == level.selected_object)
                {
                    block.block_for_tutorial = false;
                    tutorial_index++;
                    BackTile back = level.FindBackTile(16, 16);
                    if (back != null)
                    {
                        back.tile_for_tutorial = true;
                        ArrowSetPos(new Vector3(back.position.x, back.position.y + 35, back.position.z));
                    }
                }
                break;
            // When the block reaches column 16 row 16 the target becomes the tile at column 13 row
            // 10, which the hero must reach.
            case 4:
                if (block.column == 16 && block.row == 16)
                {
                    Level.dialogue_script.NextPhrase();
                    frase_num++;
                    BackTile back = level.FindBackTile(16, 16);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    tutorial_index++;
                    ClearArrows();
                    back = level.FindBackTile(13, 10);
                    if (back != null)
                        back.tile_for_tutorial = true;
                    ArrowSetPos(new Vector3(back.position.x, back.position.y + 35, back.position.z));
                }
                break;
            // The hero on column 13 row 10 ends the guided part: mouse released, dialogue closed,
            // fairy hidden.
            case 5:
                if (Level.hero_script.column == 13 && Level.hero_script.row == 10)
                {
                    tutorial_index++;
                    BackTile back = level.FindBackTile(13, 10);
                    if (back != null)
                        back.tile_for_tutorial = false;
                    ClearArrows();
                    Level.disable_mouse_reaction = false;
                    Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                }
                break;
            case 6:
                tutorial_index++;
                break;
            // Waits for the block at column 16 row 17 to show object type 133, setting the
            // 5-second delay every frame so step 8 starts counting from 5.
            case 7:
                Block bl = level.FindBlock(16, 17, 1);
                if (bl != null)
                {
                    if (bl.object_type == 133)
                    {
                        tutorial_index++;
                    }
                }
                tutorial_1_pause = 5f;
                break;
            // After that delay the fairy reappears and the second dialogue starts.
            case 8:
                tutorial_1_pause -= Level.game_delta_time;
                if(tutorial_1_pause<0)
                {
                    Level.hero_script.ShowFairy(new Vector3(60f, 0f, 20f));
                    Level.dialogue_script.StartFairyDialogue(1, 2, 2, 2, true, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false, false);
                    hide_fairy = false;
                    tutorial_index++;
                }
                break;
            // The second dialogue closes when the player closes it or the block leaves that type
            // or cell.
            case 9:
                Block bl2 = level.FindBlock(16, 17, 1);
                if (Level.dialogue_script.CheckStartedDialogue() == 0 || bl2 == null || (bl2!=null && bl2.object_type != 133))
                {
                    Level.dialogue_script.CloseDialogue();
                    tutorial_index++;
                }
                break;
            default:
                if (Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    if (!hide_fairy)
                    {
                        Level.hero_script.HideFairy();
                        hide_fairy = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Called by the WaitAndStartDialog coroutine; the gift button is enabled for the tutorial
    /// before the dialogue starts, and a failed start sets the error latch and releases the mouse.
    /// </summary>
    private void Tutorial8StartFairyDialog()
    {
        magic_button.enable_in_tutorial = true;
        if (!Level.dialogue_script.StartFairyDialogue(1, 8, 1, 2, false, (Level.hero_script.GetFairy()).transform, new Vector2(0, 0), false, false))
        {
            dont_have_dialog_error = true;
            Level.disable_mouse_reaction = false;
            return;
        }
    }

    /// <summary>
    /// Pack 1 level 8 gift tutorial. The button is fetched and disabled for the tutorial, and the
    /// gift flag and mouse lock are held while tutorial_index is below 2. After the start delay the
    /// dialogue and an arrow beside the button appear; using the button moves on to a blinking
    /// arrow, and later steps point at the button again whenever its magic becomes available.
    /// </summary>
    private void Tutorial8()
    {
        if (magic_button == null)
        {
            magic_button = GameLoop.GetMagicButtonScript("game gift");
            if (magic_button == null) 
                return;
            magic_button.enable_in_tutorial = false;
        }

        if (tutorial_index < 2)
        {
            Level.tutorial_gift = true;
            Level.disable_mouse_reaction = true;
        }
        if (!Level.can_show_tips)
            return;
        tutorial_1_pause_cur_time -= Level.game_delta_time;
        if (tutorial_1_pause_cur_time > 0)
            return;

        switch (tutorial_index)
        {
            // Dialogue and arrow both wait half a second; the fairy is shown at once, offset from
            // the hero.
            case 0: 
                if(Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    StartCoroutine(WaitAndStartDialog(0.5f));
                    Level.hero_script.ShowFairy(Level.hero_script.transform.position - new Vector3(350,0,-150));
                    WaitAndSetPosForArrow(0.5f, new Vector3(magic_button.transform.position.x + 30f, magic_button.transform.position.y, magic_button.transform.position.z - 30f), true);
                    tutorial_index++;
                }
                break;
            // Once the button's ManaCount drops below 4 the phrase advances and the gift flag and
            // mouse lock are released.
            case 1:
                if (magic_button.ManaCount < 4)
                {
                    Level.dialogue_script.NextPhrase();
                    tutorial_index++;
                    Level.disable_mouse_reaction = false;
                    Level.tutorial_gift = false;
                }
                break;
            // Blink between the tile at column 27 row 30 and the cell at column 28 row 27 using
            // the Tutorial20 timers; the counter is not reset before this step, so the first
            // switch comes when its current value runs out. It ends when any block moves or the
            // dialogue closes.
            case 2:
                t20_arrow_wait_curr_time -= Level.game_delta_time;
                if (t20_arrow_wait_curr_time < 0)
                {
                    t20_arrow_wait_curr_time = t20_arrow_wait_time;
                    ClearArrows();
                    if (t20_arrow_on_block)
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(27) + 15f, 50f, BaseObj.CalcPosY(30) + 15f));
                        BackTile back = level.FindBackTile(27, 30);
                        if (back != null)
                            back.tile_for_tutorial = true;
                    }
                    else
                    {
                        ArrowSetPos(new Vector3(BaseObj.CalcPosX(28), 50, BaseObj.CalcPosY(27)));
                        BackTile back = level.FindBackTile(27, 30);
                        if (back != null)
                            back.tile_for_tutorial = false;
                    }
                    t20_arrow_on_block = !t20_arrow_on_block;
                }
                if (level.FindMovingBlock() || Level.dialogue_script.CheckStartedDialogue() == 0)
                {
                    ClearArrows();
                    if (Level.dialogue_script.CheckStartedDialogue() != 0)
                        Level.dialogue_script.CloseDialogue();
                    Level.hero_script.HideFairy();
                    tutorial_index++;
                    t4_arrow_wait_curr_time = 5f;
                    BackTile back = level.FindBackTile(27, 30);
                    if (back != null)
                        back.tile_for_tutorial = false;
                }
                break;
            case 3:// пропускаем, т.к. сложно сделать два раза в одном месте
                tutorial_index++;
                GameLoop.disable_help = false;
                break;
            // Steps 4 and 5 point at the button while enable_magic is true and clear the arrow
            // once it turns false.
            case 4:
                if (magic_button.enable_magic)
                {
                    tutorial_index++;
                    ClearArrows();
                    ArrowSetPos(new Vector3(magic_button.transform.position.x + 30f, magic_button.transform.position.y, magic_button.transform.position.z - 30f), true);
                }
                break;
            case 5:
                if (magic_button.enable_magic == false)
                {
                    ClearArrows();
                    tutorial_index++;
                }
                break;
        }
    }
}
