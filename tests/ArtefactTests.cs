/*
 * Drives the artefact screen with real mouse moves and clicks and checks both the bottles and the
 * saved equipment string. Found writes the saves a level leaves behind for player Anna. Open then
 * activates the artefacts layer with the last found id and runs half a second. Equip hovers a
 * bottle, clicks it and moves over a slot, while InSlot and Saved read the result. Each later step
 * depends on the state of the earlier ones, so the order of steps inside a test matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The artefact screen shows the found artefacts with hints and equips up to three.</summary>
public class ArtefactTests : GameTest
{
    /// <summary>
    /// World centres of the three slots: x is -100, 0 and 100, all at z -200.
    /// </summary>
    static readonly Vector3[] slots = { new Vector3(-100f, 0f, -200f), new Vector3(0f, 0f, -200f), new Vector3(100f, 0f, -200f) };

    /// <summary>The saves a level leaves when these artefacts were found (Level.SaveFindingArtefacts, the last one last).</summary>
    static void Found(params int[] ids)
    {
        MegaGUI.current_player = "Anna";
        // Resets the progress before marking the artefacts, so flags left by an earlier test do
        // not carry over.
        InsertHighScore.SetDefaultGameProgress();
        bool[] found = new bool[ArtefactsManager.total_item_count];
        foreach (int id in ids)
        {
            found[id] = true;
        }
        InsertHighScore.SetAvailableArtefacts(found);
        // ids.Last() throws on an empty list, so every caller passes at least one id.
        InsertHighScore.SetLastFoundArtefact(ids.Last());
    }

    /// <summary>Opens the screen as the menu's artefacts button does (MegaGUI.ProcessPurposeMapArtefacts).</summary>
    static void Open()
    {
        // Reuses the layer if it is already in the scene, and builds it otherwise.
        GameObject layer = GameObject.Find("Artefacts_Layer") ?? Scenes.Artefacts();
        int last;
        InsertHighScore.GetLastFoundArtefact(out last);
        layer.SetActiveRecursively(true);
        // The last found id goes along with the broadcast, which is how the screen can single out
        // the newest bottle.
        layer.BroadcastMessage("StartScaleDisco", last);
        PlayerLoop.Run(0.5f);
    }

    static BottleLogic Bottle(int id)
    {
        return ArtefactsManager.I.artefact_gos[id].GetComponent<BottleLogic>();
    }

    static Vector3 At(int id)
    {
        return Bottle(id).transform.Find("dummy").position;
    }

    static void MoveTo(Vector3 world, float seconds)
    {
        Vector2 a = Scenes.Screen(world);
        PlayerLoop.MoveMouse(a.x, a.y);
        PlayerLoop.Run(seconds);
    }

    static void Equip(int id, int slot)
    {
        // The screen point is taken before the mouse moves, at the bottle's dummy child.
        Vector2 a = Scenes.Screen(At(id));
        MoveTo(At(id), 0.1f);
        PlayerLoop.Click(a.x, a.y);
        PlayerLoop.Run(0.1f);
        // No second click is sent: the bottle is placed only by moving the mouse over the slot and
        // waiting half a second.
        MoveTo(slots[slot], 0.5f);
    }

    static string Saved()
    {
        // Three slot ids joined by '|', with -1 for an empty slot; for example, equipping 2 into
        // slot 1 alone gives "-1|2|-1".
        return PlayerPrefs.GetString("PlayerArtefacts@Anna");
    }

    static bool InSlot(int id, int slot)
    {
        Vector3 p = At(id);
        // Only x and z are compared, within 1 unit, so the bottle's height does not matter.
        return Mathf.Abs(p.x - slots[slot].x) < 1f && Mathf.Abs(p.z - slots[slot].z) < 1f;
    }

    [Fact]
    public void FoundArtefactsShowWithHintsAndEquipIntoTheSlotsKeptForTheNextVisit()
    {
        Found(2, 5, 7);
        Open();
        Assert.True(Bottle(2).is_enabled);
        Assert.False(Bottle(3).is_enabled);
        Assert.Same(Bottle(3).tx_empty_slot_bottle, Bottle(3).bottle_on_tip.renderer.material.mainTexture);
        Assert.NotSame(Bottle(2).tx_empty_slot_bottle, Bottle(2).bottle_on_tip.renderer.material.mainTexture);

        MoveTo(At(2), 0.5f);
        Assert.Equal(2, ArtefactsManager.hinted_id);
        Assert.True(ArtefactsManager.I.DialogueScript.Show_hint_);

        Equip(2, 1);
        Assert.Equal("-1|2|-1", Saved());
        Equip(5, 0);
        Equip(7, 2);
        Assert.Equal("5|2|7", Saved());
        Assert.True(InSlot(5, 0) && InSlot(2, 1) && InSlot(7, 2));
        // Moving away and back over slot 0 must hint the equipped artefact 5, not the one that was
        // picked last.
        MoveTo(Vector3.zero, 0.1f);
        MoveTo(slots[0], 0.5f);
        Assert.Equal(5, ArtefactsManager.hinted_id);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception") || l.Contains("no receiver"));

        // After the reset, opening the screen again must restore the slots from the saved string.
        PlayerLoop.Reset();
        Open();
        Assert.True(InSlot(5, 0) && InSlot(2, 1) && InSlot(7, 2));
        Assert.Equal(new[] { 5, 2, 7 }, ArtefactsManager.player_artefacts);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception") || l.Contains("no receiver"));
    }

    [Fact]
    public void AnArtefactNotFoundCannotBePickedAndOneDroppedOnAFullSlotSendsTheOtherBack()
    {
        Found(2, 5);
        Open();
        Equip(3, 0);
        // Id 3 was never found, so the click cannot pick it and it does not reach the slot.
        Assert.False(InSlot(3, 0));
        Equip(2, 0);
        Equip(5, 0);
        // Dropping 5 onto slot 0, which holds 2, sends 2 back to its own place at (-200, 0, 200);
        // 1.5 s gives it time to fly there.
        PlayerLoop.Run(1.5f);
        Assert.Equal("5|-1|-1", Saved());
        Assert.True(InSlot(5, 0));
        Assert.Equal(new Vector3(-200f, 0f, 200f), At(2));
    }

    [Fact]
    public void AnArtefactJustFoundInTheGameFadesInOnTheScreen()
    {
        Found(4);
        MegaGUI.entered_from_game_into_artefacts = true;
        // Both flags are set as when the screen is entered from a level that has just found
        // artefact 4.
        BottleLogic.art_flag = true;
        Open();
        Color tip = Bottle(4).bottle_on_tip.renderer.material.GetColor("_Color");
        // The tip starts fully transparent and must reach alpha 1 within 3 s, after which art_flag
        // is cleared.
        Assert.Equal(0f, tip.a);
        PlayerLoop.Run(3f);
        tip = Bottle(4).bottle_on_tip.renderer.material.GetColor("_Color");
        Assert.True(tip.a >= 1f);
        Assert.False(BottleLogic.art_flag);
    }
}
