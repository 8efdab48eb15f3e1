/*
 * Shows a puzzle map after a minigame is won. Progress is stored per player in PlayerPrefs as a
 * string of '0'/'1' characters: ReadMinigamePassed maps the current scene and minigame number to
 * one character, and ShowMap counts the set characters to decide how many layers of an XML layout
 * (deserialized into PSD) to draw. PlaceObjects builds one textured quad per earned layer, fades
 * the map in front of the camera, fades in the newest layer and opens the win dialogue. Closing
 * that dialogue calls HideMap, which fades every child renderer out. State is shared through
 * static fields, so one instance per scene is expected.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class PuzzlePicture : MonoBehaviour
{
    public bool debug = false;
    public Material backgroundMaterial;
    public Material puzzlePartMaterial;
    /// <summary>
    /// x moves the placed map against its right axis and y along its forward axis, applied after it
    /// is aligned to the camera.
    /// </summary>
    public Vector2 screenOffset;
    public float mapAppearTime = 1f;
    public float partAppearTime = 1f;
    public float waitBeforeDialog = 1f;
    /// <summary>
    /// Scales both the distance in front of the camera (100 units times this) and the map's local
    /// scale.
    /// </summary>
    public float sceneScale = 1f;
    /// <summary>
    /// True from ShowMap until just before the win dialogue opens; reset in Awake so a new scene
    /// starts hidden.
    /// </summary>
    public static bool mapVisible = false;
    public Transform meshEmitter;
    /// <summary>
    /// Count of set progress flags; PlaceObjects draws layers 1 to currStage-1 as already earned
    /// and layer currStage as the newly earned part. With debug on, the inspector value is used as
    /// is.
    /// </summary>
    public int currStage;
    Transform me;
    public static PuzzlePicture singleton = null;
    /// <summary>
    /// Result of the last ReadMinigamePassed call: true when the current minigame had already been
    /// passed before this win.
    /// </summary>
    public static bool win_again;

    void Awake()
    {
        // A second instance only logs an error; the first one stays the singleton.
        if (singleton != null)
        {
            Debug.LogError("Only one instance of PuzzlePicture is allowed!");
        }
        else
        {
            singleton = this;
        }

        mapVisible = false;
    }

    void Start()
    {
        me = transform;
        // The map's own background quad stays hidden until PlaceObjects has built and positioned
        // it.
        renderer.enabled = false;
        if (debug) ShowMap();
        win_again = false;
    }

    /// <summary>
    /// Returns whether the current minigame's flag was already '1'. With updateFlags true it also
    /// sets that flag and writes the string back. For example, in scene "_Mail" with
    /// MailManager.minigameNumber 2 the flag is index 11; if it was '0' the method returns false
    /// and saves it as '1'. A scene or number not listed touches no flag and returns false.
    /// </summary>
    public static bool ReadMinigamePassed(bool updateFlags)
    {
        // The default has 15 characters, one per index 0 to 14 used below.
        char[] flags = PlayerPrefs.GetString("MinigamesPassed@" + MegaGUI.current_player, "000000000000000").ToCharArray();
        bool passed = false;

        if (SceneManager.CurrentScenePrefabName == "_Hidden")
        {
            if (Hidden.minigameNumber == 1)
            {
                if (flags[0] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[0] = '1';
                    }

                    passed = false;
                }
            }

            if (Hidden.minigameNumber == 2)
            {
                if (flags[1] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[1] = '1';
                    }

                    passed = false;
                }
            }

            if (Hidden.minigameNumber == 3)
            {
                if (flags[2] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[2] = '1';
                    }

                    passed = false;
                }
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_FindDiff")
        {
            if (FindDifferencesLogic.number_photo == 1)
            {
                if (flags[3] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[3] = '1';
                    }

                    passed = false;
                }
            }

            if (FindDifferencesLogic.number_photo == 2)
            {
                if (flags[4] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[4] = '1';
                    }

                    passed = false;
                }
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_FindObject")
        {
            if (FindObject.minigameNumber == 1)
            {
                if (flags[5] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[5] = '1';
                    }

                    passed = false;
                }
            }

            if (FindObject.minigameNumber == 2)
            {
                if (flags[6] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[6] = '1';
                    }

                    passed = false;
                }
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_Frog")
        {
            if (flags[7] == '1')
            {
                passed = true;
            }
            else
            {
                if (updateFlags)
                {
                    flags[7] = '1';
                }

                passed = false;
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_Frog_2")
        {
            if (flags[8] == '1')
            {
                passed = true;
            }
            else
            {
                if (updateFlags)
                {
                    flags[8] = '1';
                }

                passed = false;
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_Glowworm")
        {
            if (flags[9] == '1')
            {
                passed = true;
            }
            else
            {
                if (updateFlags)
                {
                    flags[9] = '1';
                }

                passed = false;
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_Mail")
        {
            if (MailManager.minigameNumber == 1)
            {
                if (flags[10] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[10] = '1';
                    }

                    passed = false;
                }
            }

            if (MailManager.minigameNumber == 2)
            {
                if (flags[11] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[11] = '1';
                    }

                    passed = false;
                }
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_SokoBan")
        {
            if (flags[12] == '1')
            {
                passed = true;
            }
            else
            {
                if (updateFlags)
                {
                    flags[12] = '1';
                }

                passed = false;
            }
        }

        if (SceneManager.CurrentScenePrefabName == "_Match2")
        {
            if (CardSelection.minigameNumber == 1)
            {
                if (flags[13] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[13] = '1';
                    }

                    passed = false;
                }
            }

            if (CardSelection.minigameNumber == 2)
            {
                if (flags[14] == '1')
                {
                    passed = true;
                }
                else
                {
                    if (updateFlags)
                    {
                        flags[14] = '1';
                    }

                    passed = false;
                }
            }
        }

        // Rebuilds the string from the char array one character at a time.
        string flag_summary = string.Empty;

        for (int i = 0; i < flags.Length; i++)
        {
            flag_summary = flag_summary + flags[i];
        }

        // Saved even when no flag changed, so a listed scene with an already-set flag rewrites the
        // same string.
        if (updateFlags)
        {
            PlayerPrefs.SetString("MinigamesPassed@" + MegaGUI.current_player, flag_summary);
        }

        win_again = passed;
        print("PuzzlePicture.win_again = " + win_again);
        return (passed);
    }

    /// <summary>
    /// Called when a minigame is won. Outside debug it first marks the current minigame as passed,
    /// so the count below includes it.
    /// </summary>
    public void ShowMap()
    {
        mapVisible = true;

        if (debug == false)
        {
            // A minigame that was already passed skips the map and goes straight to the win
            // dialogue.
            if (ReadMinigamePassed(true) == false)
            {
                char[] flags = PlayerPrefs.GetString("MinigamesPassed@" + MegaGUI.current_player, "000000000000000").ToCharArray();
                currStage = 0;

                for (int i = 0; i < flags.Length; i++)
                {
                    if (flags[i] == '1')
                    {
                        ++currStage;
                    }
                }

                // With more than 13 set flags the map is skipped as well.
                if (currStage > 13)
                {
                    GenericMinigameLogic.I.WinDialogue();
                    return;
                }
            }
            else
            {
                GenericMinigameLogic.I.WinDialogue();
                return;
            }
        }

        // Placement is reset here; PlaceObjects later moves the map in front of the camera.
        me.position = Vector3.zero;
        me.eulerAngles = new Vector3(270f, 180f, 0f);
        // Closing the dialogue fades the map out through HideMap.
        DialogueScript.I.func_close = HideMap;
        StartCoroutine(PlaceObjects());
    }

    /// <summary>
    /// Loads the layer layout from a TextAsset in Resources and deserializes its bytes into a PSD
    /// object; LAYER holds one entry per image layer with its name, size and position.
    /// </summary>
    public PSD ReadPSD()
    {
        PSD psd = new PSD();
        TextAsset xml = (TextAsset)Resources.Load("_minigames/PuzzleMap/psd");
        XmlSerializer deserializer = new XmlSerializer(typeof(PSD));
        TextReader reader = new StreamReader(new MemoryStream(xml.bytes));
        psd = (PSD)deserializer.Deserialize(reader);
        reader.Close();
        return psd;
    }

    IEnumerator PlaceObjects()
    {
        // Waits one second before building anything.
        yield return new WaitForSeconds(1f);
        PSD psd = ReadPSD();

        // Clamps the stage so psd.LAYER[currStage] and rects[currStage] stay in range; with 5
        // layers and 9 flags currStage becomes 4.
        if (currStage > psd.LAYER.Count - 1)
        {
            currStage = psd.LAYER.Count - 1;
        }

        // Layer 0 is the background; it is loaded as its "_dxt5" texture onto this object's own
        // renderer, while all layers are also loaded as "_32b" textures for the atlas.
        renderer.material = backgroundMaterial;
        renderer.material.mainTexture = Resources.Load("_minigames/PuzzleMap/" + psd.LAYER[0].PNG.NAME + "_dxt5", typeof(Texture2D)) as Texture2D;
        Texture2D[] textures = new Texture2D[psd.LAYER.Count];

        for (int i = 0; i < textures.Length; i++)
        {
            textures[i] = Resources.Load("_minigames/PuzzleMap/" + psd.LAYER[i].PNG.NAME + "_32b", typeof(Texture2D)) as Texture2D;
        }

        // Packs every layer into one atlas of at most 1024 pixels with no padding; rects[i] holds
        // layer i's UV rectangle, so atlas indices match layer indices.
        Texture2D atlas = new Texture2D(1024, 1024);
        Rect[] rects = atlas.PackTextures(textures, 0, 1024, true);
        print(rects.Length);

        // Already earned layers start at 1 because layer 0 is drawn by the background renderer.
        for (int i = 1; i < currStage; i++)
        {
            GameObject piece = new GameObject(psd.LAYER[i].NAME);
            Mesh p_mesh = new Mesh();
            int[] p_triangles = new int[6];
            Vector3[] p_vertices = new Vector3[4];
            Vector2[] p_uvs = new Vector2[p_vertices.Length];
            // The two triangles 2-3-0 and 3-1-0 cover the quad whose corners are set below.
            p_triangles[0] = 2;
            p_triangles[1] = 3;
            p_triangles[2] = 0;
            p_triangles[3] = 3;
            p_triangles[4] = 1;
            p_triangles[5] = 0;
            // Corners lie in a horizontal plane at y = 10, centred on the piece's origin, with the
            // layer's width along x and height along z.
            p_vertices[0] = new Vector3(-psd.LAYER[i].WIDTH / 2, 10f, -psd.LAYER[i].HEIGHT / 2);
            p_vertices[1] = new Vector3(psd.LAYER[i].WIDTH / 2, 10f, -psd.LAYER[i].HEIGHT / 2);
            p_vertices[2] = new Vector3(-psd.LAYER[i].WIDTH / 2, 10f, psd.LAYER[i].HEIGHT / 2);
            p_vertices[3] = new Vector3(psd.LAYER[i].WIDTH / 2, 10f, psd.LAYER[i].HEIGHT / 2);
            // Each corner takes the matching corner of the layer's rectangle in the atlas.
            p_uvs[0] = new Vector2(rects[i].xMin, rects[i].yMin);
            p_uvs[1] = new Vector2(rects[i].xMax, rects[i].yMin);
            p_uvs[2] = new Vector2(rects[i].xMin, rects[i].yMax);
            p_uvs[3] = new Vector2(rects[i].xMax, rects[i].yMax);
            p_mesh.name = psd.LAYER[i].NAME + "_mesh";
            p_mesh.vertices = p_vertices;
            p_mesh.triangles = p_triangles;
            p_mesh.uv = p_uvs;
            p_mesh.RecalculateNormals();
            piece.AddComponent<MeshFilter>().mesh = p_mesh;
            piece.AddComponent<MeshRenderer>().material = backgroundMaterial;
            // The centre is the layer's left edge plus half its width, minus 512, and z is negated
            // with 384 subtracted so layer coordinates become offsets from the map's origin. For
            // LEFT 100 and WIDTH 200, x is 100 + 100 - 512 = -312.
            piece.transform.position = me.position + me.up + new Vector3(psd.LAYER[i].LEFT + psd.LAYER[i].WIDTH / 2 - 512, 0, -(psd.LAYER[i].BOTTOM - psd.LAYER[i].HEIGHT / 2 - 384));
            piece.renderer.material.mainTexture = atlas;
            // Parenting keeps the world position just set, so when the map is moved to the camera
            // below, every piece moves with it.
            piece.transform.parent = me;
        }

        // Same quad construction for the newly earned layer, but with puzzlePartMaterial, and it
        // starts fully transparent so it can be faded in separately.
        GameObject part = new GameObject(psd.LAYER[currStage].NAME);
        Mesh mesh = new Mesh();
        int[] triangles = new int[6];
        Vector3[] vertices = new Vector3[4];
        Vector2[] uvs = new Vector2[vertices.Length];
        triangles[0] = 2;
        triangles[1] = 3;
        triangles[2] = 0;
        triangles[3] = 3;
        triangles[4] = 1;
        triangles[5] = 0;
        vertices[0] = new Vector3(-psd.LAYER[currStage].WIDTH / 2, 10f, -psd.LAYER[currStage].HEIGHT / 2);
        vertices[1] = new Vector3(psd.LAYER[currStage].WIDTH / 2, 10f, -psd.LAYER[currStage].HEIGHT / 2);
        vertices[2] = new Vector3(-psd.LAYER[currStage].WIDTH / 2, 10f, psd.LAYER[currStage].HEIGHT / 2);
        vertices[3] = new Vector3(psd.LAYER[currStage].WIDTH / 2, 10f, psd.LAYER[currStage].HEIGHT / 2);
        uvs[0] = new Vector2(rects[currStage].xMin, rects[currStage].yMin);
        uvs[1] = new Vector2(rects[currStage].xMax, rects[currStage].yMin);
        uvs[2] = new Vector2(rects[currStage].xMin, rects[currStage].yMax);
        uvs[3] = new Vector2(rects[currStage].xMax, rects[currStage].yMax);
        mesh.name = psd.LAYER[currStage].NAME + "_mesh";
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        part.AddComponent<MeshFilter>().mesh = mesh;
        part.AddComponent<MeshRenderer>().material = puzzlePartMaterial;
        Material partMat = part.renderer.material;
        part.transform.position = me.position + me.up + new Vector3(psd.LAYER[currStage].LEFT + psd.LAYER[currStage].WIDTH / 2 - 512, 0, -(psd.LAYER[currStage].BOTTOM - psd.LAYER[currStage].HEIGHT / 2 - 384));
        partMat.mainTexture = atlas;
        partMat.color = partMat.color.A(0);
        part.transform.parent = me;
        // Aligns the map with the main camera, pushes it 100 units times sceneScale ahead, turns
        // it about its up axis and then applies scale and screen offset.
        me.position = Camera.main.transform.position;
        me.eulerAngles = Camera.main.transform.eulerAngles;
        me.position = me.position + Camera.main.transform.forward * 100f * sceneScale;
        me.RotateAroundLocal(me.up, -Mathf.PI);
        me.localScale = me.localScale * sceneScale;
        me.position = me.position - me.right * screenOffset.x;
        me.position = me.position + me.forward * screenOffset.y;
        renderer.enabled = true;
        Renderer[] rendrs = GetComponentsInChildren<Renderer>();
        Renderer r = part.renderer;

        // Fades all renderers, background and pieces, in together over mapAppearTime; the new
        // part's alpha is forced back to 0 every frame so it stays hidden.
        for (float t = 0f; t < mapAppearTime; t = t + Time.deltaTime)
        {
            foreach (Renderer rend in rendrs)
            {
                Color c = rend.material.color;
                c.a = t / mapAppearTime;
                rend.material.color = c;
            }

            r.material.color = r.material.color.A(0);
            yield return null;
        }

        // Sets every renderer except the new part to full opacity, one renderer per frame.
        for (int i = 0; i < rendrs.Length; i++)
        {
            if (rendrs[i] != r)
            {
                rendrs[i].material.color = rendrs[i].material.color.A(1f);
                r.material.color = r.material.color.A(0f);
                yield return null;
            }
        }

        // Without a meshEmitter the part's fade-in is skipped and it keeps alpha 0.
        if (meshEmitter)
        {
            Transform emitter = Instantiate(meshEmitter) as Transform;

            if (emitter)
            {
                // Parenting and zeroing the local transform copies the part's position and
                // rotation onto the emitter; unparenting then leaves it there in world space.
                emitter.parent = part.transform;
                emitter.localPosition = Vector3.zero;
                emitter.localEulerAngles = Vector3.zero;
                emitter.parent = null;
            }

            for (float t = 0f; t < partAppearTime; t = t + Time.deltaTime)
            {
                Color c = partMat.color;
                c.a = t / partAppearTime;
                partMat.color = c;
                yield return null;
            }

            // The loop may stop just short of 1, so full opacity is set explicitly.
            partMat.color = partMat.color.A(1);
        }

        yield return new WaitForSeconds(waitBeforeDialog);
        mapVisible = false;
        GenericMinigameLogic.I.WinDialogue();
    }

    public void HideMap()
    {
        StartCoroutine(Dissappear(me, mapAppearTime));
    }

    /// <summary>
    /// Fades every renderer under tr from alpha 1 to 0 over the given time, then sets each to 0,
    /// one per frame. A null transform ends at once.
    /// </summary>
    IEnumerator Dissappear(Transform tr, float time)
    {
        if (tr == null)
        {
            yield break;
        }

        Renderer[] mt = tr.GetComponentsInChildren<Renderer>();

        for (float t = time; t > 0f; t = t - Time.deltaTime)
        {
            foreach (Renderer r in mt)
            {
                Color c = r.material.color;
                c.a = t / time;
                r.material.color = c;
            }

            yield return null;
        }

        foreach (Renderer r in mt)
        {
            r.material.color = r.material.color.A(0);
            yield return null;
        }
    }
}
