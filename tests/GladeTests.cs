/*
 * Checks the glade. Player sets up a test player's progress, score and tutorial flag, and
 * Scenes.Glade builds the glade with the given item prices. The helpers click buttons and drag
 * items by screen position through the player loop. Items are found by id under the Buttons(Clone)
 * and Objects(Clone) roots: buttons sell, objects get placed. Money is held in
 * GladeLogic.money_count and is expected back as the player's score after leaving. Placed objects
 * are saved under the player's GladeObjects key and restored on the next visit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The glade (items unlocked by progress, bought, placed, dragged, trashed and kept).</summary>
public class GladeTests : GameTest
{
    /// <summary>A player who has opened level index last (0-based) with the score given and has seen the glade tutorial.</summary>
    static void Player(int last, int score)
    {
        MegaGUI.current_player = "Anna";
        InsertHighScore.SetDefaultGameProgress();
        // All zeros except a 1 at index last, so exactly one level is marked.
        int[] progress = new int[InsertHighScore.level_count];
        progress[last] = 1;
        InsertHighScore.SetLevelProgress(progress);
        InsertHighScore.SetCurrentPlayerScore(score);
        InsertHighScore.SetGladeTutorialShown(1);
    }

    static Transform Item(string root, int id)
    {
        // Ids are child names under the clone root. If the root is missing, GameObject.Find
        // returns null and .transform throws.
        return GameObject.Find(root + "(Clone)").transform.Find(id.ToString());
    }

    static void ClickAt(Vector3 world)
    {
        // The mouse is moved and a frame is run before the click, then half a second lets the
        // click's results play out.
        Vector2 p = Scenes.Screen(world);
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Frame();
        PlayerLoop.Click(p.x, p.y);
        PlayerLoop.Run(0.5f);
    }

    static void Buy(int id)
    {
        ClickAt(Item("Buttons", id).position);
    }

    /// <summary>
    /// The sequence is press, one frame, move, 1.5 seconds held, release, then 1.5 seconds more for
    /// the item to settle where it was dropped.
    /// </summary>
    static void Drag(Transform item, Vector3 to)
    {
        Vector2 a = Scenes.Screen(item.position);
        Vector2 b = Scenes.Screen(to);
        PlayerLoop.MoveMouse(a.x, a.y);
        PlayerLoop.Frame();
        PlayerLoop.MouseDown(a.x, a.y, 0);
        PlayerLoop.Frame();
        PlayerLoop.MoveMouse(b.x, b.y);
        PlayerLoop.Run(1.5f);
        PlayerLoop.MouseUp(b.x, b.y, 0);
        PlayerLoop.Run(1.5f);
    }

    /// <summary>
    /// World points: a drop at trash throws the item away, and spot is a free place on the ground.
    /// </summary>
    static readonly Vector3 trash = new Vector3(200f, 0f, 200f);
    static readonly Vector3 spot = new Vector3(-50f, 0f, 50f);

    [Fact]
    public void ItemsOpenedByProgressAreBoughtPlacedTrashedAndKeptForTheNextVisit()
    {
        Player(2, 6000);
        // Queues the items the progress has opened. Opening the glade is expected to show them and
        // clear the new-items flag.
        InsertHighScore.AddNewGladeItems(GladeData.Deserialize());
        Assert.True(InsertHighScore.CheckNewGladeItems());
        // Prices are 1000, 2500 and 5000 for items 1, 2 and 3. With level index 2 marked, only
        // items 1 and 2 are on sale, each with a new_fx effect.
        Scenes.Glade(1000, 2500, 5000);
        PlayerLoop.Run(4f);
        Assert.False(InsertHighScore.CheckNewGladeItems());
        Assert.True(Item("Buttons", 1).gameObject.active && Item("Buttons", 2).gameObject.active);
        Assert.False(Item("Buttons", 3).gameObject.active);
        Assert.Equal(2, GameObject.FindObjectsOfType(typeof(MeshParticleEmitter)).Count(e => e.name == "new_fx(Clone)"));

        // 6000 minus 1000 for item 1 leaves 5000; item 2 then costs 2500 and leaves 2500.
        Buy(1);
        Assert.Equal(5000, GladeLogic.money_count);
        Transform item = Item("Objects", 1);
        Assert.True(item.gameObject.active);
        Drag(item, spot);
        Assert.True(Vector3.Distance(spot, item.position) < 1f, item.position.ToString());

        Buy(2);
        Assert.Equal(2500, GladeLogic.money_count);
        // A bought item thrown in the trash gives no money back, so 2500 stays.
        Drag(Item("Objects", 2), trash);
        Assert.False(Item("Objects", 2).gameObject.active);
        Assert.Equal(2500, GladeLogic.money_count);

        // The splash prefab is provided so the click at (250, 0, -300), expected to leave the
        // glade, can load _Splash.
        PlayerLoop.AddResource("_common_pf/PF_SPLASH", new GameObject("PF_SPLASH"));
        ClickAt(new Vector3(250f, 0f, -300f));
        Assert.True(RunUntil(() => PlayerLoop.log.Exists(l => l.StartsWith("Load _Splash")), 5f));
        Assert.Equal(2500, InsertHighScore.GetCurrentPlayerScore());
        // The saved objects are expected to start with item 1 at an x near the spot's -50.
        Assert.StartsWith("1|-49.9", PlayerPrefs.GetString("GladeObjects@Anna"));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));

        // Reopens with the same prices. The placed item comes back at the spot, the trashed one
        // stays hidden, and item 2's button now sells for 0.
        PlayerLoop.Reset();
        Scenes.Glade(1000, 2500, 5000);
        PlayerLoop.Run(0.5f);
        Assert.True(Item("Objects", 1).gameObject.active);
        Assert.True(Vector3.Distance(spot, Item("Objects", 1).position) < 1f);
        Assert.False(Item("Objects", 2).gameObject.active);
        Assert.False(Item("Buttons", 1).gameObject.active);
        Assert.Equal(0, Item("Buttons", 2).GetComponent<GladeButton>().get_money_count);
        Assert.Equal(2500, GladeLogic.money_count);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(0, 1, false)]
    [InlineData(12, 10, true)]
    [InlineData(12, 12, true)]
    [InlineData(12, 13, false)]
    public void AnItemIsOnSaleOnceTheLevelGivingItIsBehindThePlayer(int last, int item, bool on_sale)
    {
        // The cases fit "item id not above last": with last 12, items 10 and 12 are on sale but 13
        // is not; with last 0, item 1 is not.
        Player(last, 0);
        Assert.Equal(on_sale, GladeData.Deserialize().IsGladeObjectEnabled(item.ToString()));
    }

    [Fact]
    public void AnItemTooDearCannotBeBoughtAndABoughtOneCanBeGivenBackForItsPrice()
    {
        // With 2000, item 2 at 2500 cannot be bought but item 1 at 1000 can. A second click on
        // item 1 gives it back, restoring 2000 and hiding the object.
        Player(2, 2000);
        Scenes.Glade(1000, 2500);
        PlayerLoop.Run(0.5f);
        Buy(2);
        Assert.False(Item("Objects", 2).gameObject.active);
        Buy(1);
        Assert.Equal(1000, GladeLogic.money_count);
        Buy(1);
        PlayerLoop.Run(1f);
        Assert.Equal(2000, GladeLogic.money_count);
        Assert.False(Item("Objects", 1).gameObject.active);
    }

    [Fact]
    public void TrashingAnItemKeptFromTheLastVisitPutsItBackOnSaleForFree()
    {
        Player(2, 0);
        // A saved entry in the pipe-separated form the first test reads back, naming item 1 as
        // kept, so its button starts hidden.
        PlayerPrefs.SetString("GladeObjects@Anna", "1|0|0|0|g|-150|0|150");
        Scenes.Glade(1000, 2500);
        PlayerLoop.Run(0.5f);
        Assert.False(Item("Buttons", 1).gameObject.active);
        Drag(Item("Objects", 1), trash);
        Assert.False(Item("Objects", 1).gameObject.active);
        // Trashing a kept item brings its button back, and buying it again costs nothing, so money
        // stays at 0.
        Assert.True(Item("Buttons", 1).gameObject.active);
        Buy(1);
        Assert.True(Item("Objects", 1).gameObject.active);
        Assert.Equal(0, GladeLogic.money_count);
    }

    [Fact]
    public void WithMoreThanFiveItemsTheRowScrollsOnePlaceAndShowsFive()
    {
        Player(9, 0);
        Scenes.Glade(1000, 1000, 1000, 1000, 1000, 1000, 1000);
        PlayerLoop.Run(0.5f);
        GladeButton[] row = Enumerable.Range(1, 7).Select(i => Item("Buttons", i).GetComponent<GladeButton>()).ToArray();
        Vector2 arrow = Scenes.Screen(GameObject.Find("scroll_right_button").transform.position);
        PlayerLoop.MoveMouse(arrow.x, arrow.y);
        PlayerLoop.Frame();
        PlayerLoop.MouseDown(arrow.x, arrow.y, 0);
        PlayerLoop.Run(0.2f);
        PlayerLoop.MouseUp(arrow.x, arrow.y, 0);
        PlayerLoop.Run(1f);
        // After one scroll right, buttons 1 to 6 sit at -120 to 80, 40 apart, and button 7 wraps
        // to -160. Only 2 to 6 stay enabled, five in view.
        Assert.Equal(new[] { -120f, -80f, -40f, 0f, 40f, 80f, -160f }, row.Select(b => Mathf.Round(b.current_position)));
        Assert.Equal(new[] { 2, 3, 4, 5, 6 }, Enumerable.Range(1, 7).Where(i => row[i - 1].button_enabled));
    }
}
