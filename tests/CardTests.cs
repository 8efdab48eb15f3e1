/*
 * Builds a match-2 memory minigame and plays it by clicking cards at the screen pixel over their
 * world x and z. BuildScene routes and builds the stage, adds three mana bulbs and a magic line,
 * then wires one object carrying CardSelection and CardGenerator whose activation deals the cards.
 * Dealt cards are found by the "Cards" tag and grouped by name into pairs, and PlayAllPairs clicks
 * each pair with waits long enough for the flip and for the magic flight. The tests wait on
 * CardSelection.canSelect before any click, then check the deal counts, that a miss turns back,
 * the mana per match, the win, and the loss when the line drains.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The match-2 memory cards from CardGenerator.Start and CardSelection.Start.</summary>
public class CardTests : GameTest
{
    /// <summary>
    /// Keyframes (0,0) and (1,1) with slope 1 at both ends, so the curve maps each t in 0..1 to t
    /// and the animations follow their plain durations.
    /// </summary>
    private static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
    }

    private static GameObject WithRenderers(string name, int children)
    {
        // The prefab root gets `children` parts; with 0 it is just the bare prefab.
        GameObject go = MinigameStage.Prefab(name, null);
        for (int i = 0; i < children; i++)
        {
            GameObject part = GameScene.Child(go, "part" + i, typeof(MeshRenderer), typeof(ParticleEmitter));
            // Each part gets two new materials copied from its shared one, so material changes on
            // one part do not reach another.
            part.renderer.materials = new[] { new Material(part.renderer.sharedMaterial), new Material(part.renderer.sharedMaterial) };
        }
        return go;
    }

    /// <summary>The memory scene: three bulbs, the magic line, the card selection and the generator.</summary>
    private List<BulbWithMagic> BuildScene(Difficulty difficulty, int minigame_number)
    {
        // Any number other than 1 takes the second route, as the Hard test and the drain test do
        // with 2.
        if (minigame_number == 1)
        {
            MinigameScene.Route("_Match2", 3, 9);
        }
        else
        {
            MinigameScene.Route("_Match2", 6, 8);
        }
        MinigameStage.Build("_Match2", MinigameType.Match2, -300f, -300f, 1000f);
        List<BulbWithMagic> bulbs = new List<BulbWithMagic>();
        // Bulbs stand 100 apart along z at x -250 and are added in order, so bulbs[i] is "bulb" +
        // i.
        for (int i = 0; i < 3; i++)
        {
            GameObject bulb = MinigameStage.Obj("bulb" + i, null, new Vector3(-250, 0, 100 * i), typeof(BulbWithMagic));
            // Each bulb's "level" child needs a renderer with a texture to animate.
            GameScene.Child(bulb, "level", typeof(MeshRenderer), typeof(AnimatedTexture)).renderer.material.mainTexture = new Texture2D(512, 512);
            bulb.active = true;
            bulbs.Add((BulbWithMagic)bulb.GetComponent(typeof(BulbWithMagic)));
        }
        // The "line" child with MagicLineShaking is the magic line that drains in the second game.
        GameObject line_bulb = MinigameStage.Obj("magic_bulb", null, new Vector3(600, 0, 400));
        GameScene.Child(line_bulb, "in", typeof(MeshRenderer));
        GameScene.Child(line_bulb, "line", typeof(MagicLineShaking));
        line_bulb.active = true;

        // Selection and generator share one object, inactive until the activation below.
        GameObject go = MinigameStage.Obj("CardSelection", null, Vector3.zero, typeof(CardSelection), typeof(CardGenerator));
        CardSelection selection = (CardSelection)go.GetComponent(typeof(CardSelection));
        // Chained assignment gives all four curves the same linear instance.
        selection.revealCurve = selection.scaleCurve = selection.flyCurve = selection.speedCurve = Linear();
        selection.magicFlyCurve = selection.magicSpeedCurve = Linear();
        selection.particlePoof = MinigameStage.Prefab("poof", null);
        selection.flyinMagic = WithRenderers("magic", 3);
        selection.crumblePrefab = WithRenderers("crumble", 2).transform;
        CardGenerator generator = (CardGenerator)go.GetComponent(typeof(CardGenerator));
        generator.difficulty = difficulty;
        generator.parentPrefab = MinigameStage.Prefab("card_parent", null);
        // The card prefab starts with no parts; the renderer, two material slots and collider are
        // added on its root.
        GameObject card = WithRenderers("card", 0);
        // The tag is how Pairs and the emptiness checks find every dealt copy.
        card.tag = "Cards";
        card.AddComponent(typeof(MeshRenderer));
        // The Hard test reads the face offset from materials[1], so the card needs two slots.
        card.renderer.materials = new[] { new Material(card.renderer.sharedMaterial), new Material(card.renderer.sharedMaterial) };
        ((BoxCollider)card.AddComponent(typeof(BoxCollider))).size = new Vector3(100, 2, 100);
        card.AddComponent(typeof(CardReveal));
        generator.cardPrefab = card;
        // Activating runs the generator and selection startup, which deals the cards.
        go.active = true;
        PlayerLoop.Run(1f); // dealt; the cards are flying in
        return bulbs;
    }

    /// <summary>Clicks a card where the player sees it (screen pixel over its world x, z).</summary>
    private static void ClickCard(GameObject card)
    {
        // Pixel turns the card's world x and z into the screen point the player would click.
        Vector3 p = MinigameStage.Pixel(card.transform.position.x, card.transform.position.z);
        PlayerLoop.Click(p.x, p.y);
    }

    /// <summary>
    /// Matching cards share a name (the Hard test checks this against their faces), so grouping by
    /// name gives the pairs; destroyed cards are no longer found.
    /// </summary>
    private static Dictionary<string, List<GameObject>> Pairs()
    {
        Dictionary<string, List<GameObject>> pairs = new Dictionary<string, List<GameObject>>();
        foreach (GameObject card in GameObject.FindGameObjectsWithTag("Cards"))
        {
            if (!pairs.ContainsKey(card.name))
            {
                pairs[card.name] = new List<GameObject>();
            }
            pairs[card.name].Add(card);
        }
        return pairs;
    }

    /// <summary>Plays every pair, each after the last one's magic has reached its bulb.</summary>
    private static void PlayAllPairs()
    {
        foreach (List<GameObject> same in Pairs().Values)
        {
            // Steps through a name's cards two at a time, so a face on four cards is played as two
            // matches.
            for (int i = 0; i < same.Count; i += 2)
            {
                ClickCard(same[i]);
                // 0.6 s lets the first card turn; 4 s after the second lets the magic reach its
                // bulb before the next pair.
                PlayerLoop.Run(0.6f);
                ClickCard(same[i + 1]);
                PlayerLoop.Run(4f);
            }
        }
    }

    [Fact]
    public void DealsRevealsMatchesFillsBulbsTurnsMissesBackAndWins()
    {
        List<BulbWithMagic> bulbs = BuildScene(Difficulty.Easy, 1);
        Dictionary<string, List<GameObject>> pairs = Pairs();
        Assert.Equal(10, pairs.Count); // Easy: 4 x 5 cards, two of each face
        Assert.All(pairs.Values, p => Assert.Equal(2, p.Count));
        Assert.True(RunUntil(() => CardSelection.canSelect, 15f)); // all flown in, shown and turned back
        List<List<GameObject>> list = new List<List<GameObject>>(pairs.Values);

        // a and b come from different names, so clicking them is a miss.
        GameObject a = list[0][0];
        GameObject b = list[1][0];
        ClickCard(a);
        PlayerLoop.Run(0.6f);
        Assert.True(a.transform.up.y < -0.9f); // turned face up
        ClickCard(b);
        PlayerLoop.Run(1.5f);
        // Destroyed objects compare equal to null, so this shows the miss removed neither card.
        Assert.True(a != null && b != null);
        Assert.True(a.transform.up.y > 0.9f && b.transform.up.y > 0.9f); // a miss turns both back

        ClickCard(list[0][0]);
        PlayerLoop.Run(0.6f);
        ClickCard(list[0][1]);
        PlayerLoop.Run(4f);
        // Both cards of the first name are destroyed once matched.
        Assert.True(list[0][0] == null && list[0][1] == null);
        // One match adds 20 mana in total across the three bulbs.
        Assert.Equal(20f, bulbs[0].GetMana() + bulbs[1].GetMana() + bulbs[2].GetMana());

        PlayAllPairs();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Cards"));
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(13));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(5));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Hard deals 20 pairs on the atlas's 16 faces, so four faces are on four cards, any two of which
    /// match; three bulbs hold 15 matches of 20 mana: the game must still end.
    /// </summary>
    [Fact]
    public void HardFillsAllBulbsAndWins()
    {
        // Hard deals 20 pairs, but on 16 faces only.
        List<BulbWithMagic> bulbs = BuildScene(Difficulty.Hard, 2);
        Assert.Equal(16, Pairs().Count);
        Dictionary<string, string> face_names = new Dictionary<string, string>();
        foreach (GameObject card in GameObject.FindGameObjectsWithTag("Cards"))
        {
            // The atlas repeats across the card, so the face is the offset modulo 1.
            Vector2 offset = card.renderer.materials[1].mainTextureOffset;
            // Offsets such as 1.25 and 0.25 give the same key, since the texture repeats every 1.
            string face = (offset.x % 1f) + " " + (offset.y % 1f);
            if (!face_names.ContainsKey(face))
            {
                face_names[face] = card.name;
            }
            Assert.Equal(face_names[face], card.name); // cards that look alike match
        }
        // All 16 faces appear among the dealt cards.
        Assert.Equal(16, face_names.Count);
        Assert.True(RunUntil(() => CardSelection.canSelect, 15f));
        PlayAllPairs();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Cards"));
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(14));
        // 20 matches of 20 mana fill each of the three bulbs to at least 100.
        Assert.All(bulbs, b => Assert.True(b.GetMana() >= 100f));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>In the second memory game the magic line drains; empty, the game is lost.</summary>
    [Fact]
    public void EmptyMagicLineLosesTheSecondGame()
    {
        // No card is clicked here, so only the draining line can end the game.
        BuildScene(Difficulty.Easy, 2);
        Assert.True(RunUntil(() => CardSelection.canSelect, 15f));
        // Waits up to 200 simulated seconds for the line to empty and pause the game.
        Assert.True(RunUntil(() => Game.paused, 200f));
        Assert.False(CardSelection.canSelect);
        // The lose dialogue opens about 2 seconds after the pause.
        PlayerLoop.Run(2.1f);
        Assert.Equal(7, DialogueScript.I.CheckStartedDialogue()); // the lose dialogue
        // The map stays hidden, unlike in the wins.
        Assert.False(PuzzlePicture.mapVisible);
    }
}
