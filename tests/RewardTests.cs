/*
 * Sets a player's old and new gem counts per pole, opens the rewards screen as the menu does, and
 * counts the gem renderers shown on each pole over time. The screen starts from the old counts and
 * adds the new gems one by one. A pole's door opens on its twentieth gem, and the viewed-door flag
 * makes a second visit show that door already open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Gems fill the poles and a full pole opens its door once.</summary>
public class RewardTests : GameTest
{
    static void Gems(int[] old_gems, int[] gems)
    {
        MegaGUI.current_player = "Anna";
        InsertHighScore.SetDefaultGameProgress();
        InsertHighScore.SetOldGems(old_gems[0], old_gems[1], old_gems[2], old_gems[3]);
        InsertHighScore.SetGems(gems[0], gems[1], gems[2], gems[3]);
    }

    /// <summary>Opens the screen as the menu's rewards button does (MegaGUI.ProcessPurposeMapRewards).</summary>
    static RewardsLogic Open()
    {
        RewardsLogic rewards = Scenes.Rewards();
        rewards.gameObject.SetActiveRecursively(true);
        rewards.gameObject.SendMessage("CheckGems");
        PlayerLoop.Frame();
        return rewards;
    }

    static int Shown(RewardsLogic rewards, int pole)
    {
        // A gem's type is its pole number, counted from 1; only enabled renderers count as shown.
        return rewards.lotki.GetComponentsInChildren<RewardsGemLogic>().Count(g => g.type == pole && g.renderer.enabled);
    }

    static bool DoorOpen(RewardsLogic rewards, int pole)
    {
        // Poles are numbered from 1 and doors from 0, so pole 1 is doors[0].
        return !rewards.doors[pole - 1].GetComponent<RewardDoorLogic>().closed;
    }

    [Fact]
    public void NewGemsFillThePolesOneByOneAndTheTwentiethOpensTheDoorOnce()
    {
        Gems(new[] { 15, 7, 0, 0 }, new[] { 20, 7, 0, 0 });
        RewardsLogic rewards = Open();
        Assert.Equal(15, Shown(rewards, 1));
        Assert.Equal(7, Shown(rewards, 2));
        // After 2.9 s, two of pole 1's five new gems are in and its door is still shut. By 4.4 s
        // all five are in and the door is open.
        PlayerLoop.Run(2.9f);
        Assert.Equal(17, Shown(rewards, 1));
        Assert.False(DoorOpen(rewards, 1));
        PlayerLoop.Run(1.5f);
        Assert.Equal(20, Shown(rewards, 1));
        Assert.True(DoorOpen(rewards, 1));
        Assert.False(DoorOpen(rewards, 2));
        Assert.Equal(1, InsertHighScore.GetViewedGemDoor(0));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));

        // What the first visit saved is what the reopened screen shows: 20 gems and an open door
        // with no filling.
        PlayerLoop.Reset();
        rewards = Open();
        Assert.Equal(20, Shown(rewards, 1));
        Assert.True(DoorOpen(rewards, 1));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}
