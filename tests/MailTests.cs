/*
 * Builds the mail minigame with the MinigameStage and GameScene helpers and plays it by dragging
 * pieces with simulated mouse input through PlayerLoop. Six letters stand in a row at x = 100 +
 * 160·i. Each has a stamp slot at x + 40, z 525 and a post-code slot at x − 20, z 475, and its
 * stamp and post code wait at z 250 and z 330. BuildScene fills MailManager's lists with these
 * objects and activates the manager last. Drag, At and Landed then let the tests check where a
 * piece ended and whether it fitted.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The mail minigame from MailManager.Start: six letters, each with a stamp (and in the
/// second game a post code) to drag onto its slot on the letter, seen from above.
/// </summary>
public class MailTests : GameTest
{
    /// <summary>
    /// These arrays are indexed by letter number and filled by BuildScene, so a test can reach any
    /// letter, piece or icon.
    /// </summary>
    private GameObject[] envelopes = new GameObject[6];
    private GameObject[] stamps = new GameObject[6];
    private GameObject[] codes = new GameObject[6];
    private LetterIconScript[] icons = new LetterIconScript[6];

    private static AnimationCurve Linear()
    {
        // Tangents of 1 at both keys make the curve the identity on 0 to 1, so every manager
        // animation runs at a steady rate.
        return new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
    }

    private static GameObject Flat(string name, Vector3 pos, params System.Type[] components)
    {
        GameObject go = MinigameStage.Obj(name, null, pos, components);
        go.transform.rotation = Quaternion.Euler(270, 0, 0); // lying flat, forward up
        return go;
    }

    /// <summary>A stamp or post code lying at pos: its own collider turns it, the handle on top moves it.</summary>
    private static GameObject Piece(string name, System.Type logic, int id, Vector3 pos, GameObject envelope, GameObject slot)
    {
        // The piece's own collider is 90 by 60, larger than the 50 by 30 handle added below, so
        // the two colliders can take clicks separately.
        GameObject piece = Flat(name, pos, typeof(MeshRenderer), typeof(BoxCollider), typeof(MiniShadowController), logic);
        piece.renderer.material.mainTexture = new Texture2D(8, 8);
        ((BoxCollider)piece.collider).size = new Vector3(90, 60, 1);
        // The shadow is a separate object at the same position, linked to the piece only through
        // shadow_transform.
        GameObject shadow = MinigameStage.Obj(name + "_shadow", null, pos, typeof(MeshRenderer));
        shadow.active = true;
        ((MiniShadowController)piece.GetComponent(typeof(MiniShadowController))).shadow_transform = shadow.transform;
        GameScene.Child(piece, "oreol", typeof(MeshRenderer));
        // The handle's name follows the piece kind: a name containing "marka" gets marka_rotator
        // and any other gets postcode_rotator, and is_marka below uses the same test.
        GameObject handle = GameScene.Child(piece, name.Contains("marka") ? "marka_rotator" : "postcode_rotator", typeof(BoxCollider), typeof(ColliderTransponder));
        // The handle moves one unit along the piece's forward axis, which points up after Flat's
        // rotation, so it sits just above the piece's own collider.
        handle.transform.localPosition = new Vector3(0, 0, 1);
        ((BoxCollider)handle.collider).size = new Vector3(50, 30, 1);
        MailMinigameGenericDragLogic drag = (MailMinigameGenericDragLogic)piece.GetComponent(logic);
        drag.id = id;
        drag.is_marka = name.Contains("marka");
        // The targets are the piece's own letter first, then the one slot it fits. A piece dropped
        // on another letter's slot stays unlanded.
        drag.targets = new[] { envelope, slot };
        drag.tx_custom_grayscale = new Texture2D(8, 8);
        piece.active = true;
        return piece;
    }

    private void BuildScene(int minigame_number)
    {
        // Game 1 takes one Route argument and every other game number takes the other.
        MinigameScene.Route("_Mail", minigame_number == 1 ? 2 : 5, 4);
        MinigameStage.Build("_Mail", MinigameType.Mail, 0f, 0f, 3000f); // above pieces lifted while dragged
        // The cursor object exists and is registered as MouseCursor.I, but its component is
        // disabled before activation.
        GameObject cursor = MinigameStage.Obj("_customCursor", null, Vector3.zero, typeof(MouseCursor));
        ((MonoBehaviour)cursor.GetComponent(typeof(MouseCursor))).enabled = false;
        cursor.active = true;
        MouseCursor.I = (MouseCursor)cursor.GetComponent(typeof(MouseCursor));

        GameObject go = MinigameStage.Obj("MailManager", null, Vector3.zero, typeof(MailManager));
        MailManager manager = (MailManager)go.GetComponent(typeof(MailManager));
        manager.konvert_markaslideoff_curve = manager.konvert_rotation_curve = manager.konvert_scale_curve = Linear();
        manager.konvert_shadow_offset_curve = manager.dragobject_scale_curve = manager.dragobject_shadow_offset_curve = Linear();
        manager.dragobject_oreol_alpha_curve = Linear();
        manager.land_fx = MinigameStage.Prefab("land_fx", null);
        manager.icon_find_effect = MinigameStage.Prefab("icon_fx", null);
        manager.marka_list = new Transform[6];
        manager.slot_list = new Transform[6];
        manager.konvert_list = new LetterLogic[6];
        manager.icons = new LetterIconScript[6];
        for (int i = 0; i < 6; i++)
        {
            // The letters are 160 apart, at x 100, 260, 420, 580, 740 and 900. Each letter's
            // 140-wide collider spans x − 70 to x + 70 and z 450 to 550, so neighbouring letters
            // never overlap.
            float x = 100 + 160 * i;
            GameObject shadow = MinigameStage.Obj("konvert_shadow" + i, null, new Vector3(x, -200, 500));
            GameScene.Child(shadow, "konvert_fx", typeof(ParticleEmitter));
            shadow.active = true;
            envelopes[i] = MinigameStage.Obj("Konvert" + i, null, new Vector3(x, 0, 500), typeof(BoxCollider), typeof(LetterLogic));
            ((BoxCollider)envelopes[i].collider).size = new Vector3(140, 1, 100);
            GameScene.Child(envelopes[i], "pf_KonvertTop", typeof(MeshRenderer));
            LetterLogic letter = (LetterLogic)envelopes[i].GetComponent(typeof(LetterLogic));
            letter.shadow_transform = shadow.transform;
            envelopes[i].active = true;
            manager.konvert_list[i] = letter;

            GameObject stamp_slot = Flat("marka_slot" + i, new Vector3(x + 40, 1, 525), typeof(CornerSlotLogic));
            // Both slots are parented to their letter, so they move with it.
            stamp_slot.transform.parent = envelopes[i].transform;
            GameObject code_slot = Flat("postcode_slot" + i, new Vector3(x - 20, 1, 475), typeof(PostCodeSlotLogic));
            code_slot.transform.parent = envelopes[i].transform;
            foreach (GameObject slot in new[] { stamp_slot, code_slot })
            {
                MailMinigameGenericSlotLogic logic = (MailMinigameGenericSlotLogic)slot.GetComponent(typeof(MailMinigameGenericSlotLogic));
                logic.envelope = letter;
                // The slot's id equals the id Piece gives the matching stamp and post code, all
                // set to i.
                logic.id = i;
                logic.slot_type = slot == stamp_slot ? SlotType.Marka : SlotType.PostCode;
                slot.active = true;
            }
            // slot_list holds the post-code slots, while marka_list holds the stamps themselves.
            manager.slot_list[i] = code_slot.transform;
            // Pieces wait at y 15, outside the letters' z range of 450 to 550.
            stamps[i] = Piece("marka" + i, typeof(CornerDragLogic), i, new Vector3(x, 15, 250), envelopes[i], stamp_slot);
            codes[i] = Piece("postcode" + i, typeof(PostCodeDragLogic), i, new Vector3(x, 15, 330), envelopes[i], code_slot);
            manager.marka_list[i] = stamps[i].transform;

            GameObject icon = MinigameStage.Obj("icon" + i, null, new Vector3(x, 0, 700), typeof(MeshRenderer), typeof(LetterIconScript));
            icon.renderer.material.mainTexture = new Texture2D(8, 8);
            icon.active = true;
            icons[i] = manager.icons[i] = (LetterIconScript)icon.GetComponent(typeof(LetterIconScript));
        }
        // The manager is switched on only after all six letters exist, and half a second is run so
        // its start-up finishes before any drag.
        go.active = true;
        PlayerLoop.Run(0.5f);
    }

    /// <summary>The player takes the piece by its handle, drags it to (x, z) in a few steps and lets go.</summary>
    private static void Drag(GameObject piece, float x, float z)
    {
        // Screen pixels come from x and z alone, because the scene is seen from above.
        Vector3 from = MinigameStage.Pixel(piece.transform.position.x, piece.transform.position.z);
        Vector3 to = MinigameStage.Pixel(x, z);
        PlayerLoop.MoveMouse(from.x, from.y);
        // Each mouse event gets its own frame, so the hover, the press, every move and the release
        // are seen separately.
        PlayerLoop.Frame();
        PlayerLoop.MouseDown(from.x, from.y, 0);
        PlayerLoop.Frame();
        // The mouse moves in ten equal steps: from x 100 to 300 it passes 120, 140 and so on up to
        // 300.
        for (int i = 1; i <= 10; i++)
        {
            PlayerLoop.MoveMouse(from.x + (to.x - from.x) * i / 10, from.y + (to.y - from.y) * i / 10);
            PlayerLoop.Frame();
        }
        PlayerLoop.MouseUp(to.x, to.y, 0);
        // One second after release lets the piece settle or land before the caller checks it.
        PlayerLoop.Run(1f);
    }

    private static bool At(GameObject piece, float x, float z)
    {
        Vector3 p = piece.transform.position;
        // Pieces lie at different heights, so y is ignored and only x and z are compared, within
        // 0.01.
        return Mathf.Abs(p.x - x) < 0.01f && Mathf.Abs(p.z - z) < 0.01f;
    }

    private static bool Landed(GameObject piece)
    {
        return ((MailMinigameGenericDragLogic)piece.GetComponent(typeof(MailMinigameGenericDragLogic))).landed;
    }

    [Fact]
    public void StampDraggedOntoItsSlotFitsWrongSlotDoesNotAndAllFittedWins()
    {
        BuildScene(1);
        Assert.False(codes[0].active); // the first mail game has no post codes

        Drag(stamps[0], 300, 525); // onto the second letter's stamp slot
        Assert.False(Landed(stamps[0]));
        Assert.True(At(stamps[0], 300, 525)); // left where it was dropped

        Drag(stamps[1], 300, 525); // the second letter's own stamp fits there
        Assert.True(Landed(stamps[1]));
        Assert.True(At(stamps[1], 300, 525));
        Assert.Equal(new Vector3(2, 2, 2), icons[1].transform.localScale); // its icon turns to colour

        // Stamp 0 now goes to its own slot at 140, 525. Each remaining stamp goes to 140 + 160·i,
        // for example 780 for letter 4.
        Drag(stamps[0], 140, 525);
        for (int i = 2; i < 6; i++)
        {
            // The map is checked before each remaining drag, so it may appear only after the sixth
            // stamp fits.
            Assert.False(PuzzlePicture.mapVisible);
            Drag(stamps[i], 140 + 160 * i, 525);
        }
        Assert.All(stamps, s => Assert.True(Landed(s)));
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(10));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>The second mail game: a letter's icon turns to colour and the game is won only with post codes too.</summary>
    [Fact]
    public void SecondGameNeedsStampAndPostCodeOnEveryLetter()
    {
        BuildScene(2);
        // Stamp 0 goes to its slot at 140, 525, then its post code goes to 80, 475, which is 100 −
        // 20.
        Drag(stamps[0], 140, 525);
        Assert.True(Landed(stamps[0]));
        Assert.Equal(Vector3.one, icons[0].transform.localScale); // still gray without its post code
        Drag(codes[0], 80, 475);
        Assert.True(Landed(codes[0]));
        Assert.Equal(new Vector3(2, 2, 2), icons[0].transform.localScale);
        for (int i = 1; i < 6; i++)
        {
            Drag(stamps[i], 140 + 160 * i, 525);
        }
        // Every stamp fits but five letters still lack post codes, so the game must not be won
        // yet.
        Assert.False(PuzzlePicture.mapVisible);
        for (int i = 1; i < 6; i++)
        {
            Drag(codes[i], 80 + 160 * i, 475);
        }
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(11));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(5));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>A clicked letter flips face down carrying a piece lying on it, and turns back on its own.</summary>
    [Fact]
    public void ClickedLetterFlipsWithThePieceOnItAndTurnsBack()
    {
        BuildScene(2);
        LetterLogic letter = (LetterLogic)envelopes[0].GetComponent(typeof(LetterLogic));
        Drag(stamps[0], 100, 500); // lying on the letter, away from its slot
        Assert.False(Landed(stamps[0]));
        // The click at 160, 460 falls on letter 0, which spans x 30 to 170 and z 450 to 550, but
        // 60 units away from the stamp lying at 100, 500.
        Vector3 on_letter = MinigameStage.Pixel(160, 460);
        PlayerLoop.Click(on_letter.x, on_letter.y);
        PlayerLoop.Run(1.5f);
        Assert.False(letter.face_up);
        // While the letter is flipped, the stamp is its child and turns with it.
        Assert.Same(envelopes[0].transform, stamps[0].transform.parent);
        Assert.True(RunUntil(() => letter.face_up && letter.finished_rotating, 5f));
        // Back face up, the stamp is detached again and the letter is back at height 0, to three
        // decimals.
        Assert.Null(stamps[0].transform.parent);
        Assert.Equal(0f, envelopes[0].transform.position.y, 3);
        // The stamp can still be fitted after the flip.
        Drag(stamps[0], 140, 525);
        Assert.True(Landed(stamps[0]));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}
