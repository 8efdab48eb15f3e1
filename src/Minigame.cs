/*
 * Starts the Hidden minigame, found by the object name HiddenMinigame, and hands it the
 * HiddenSettings edited in the inspector. This happens in Start when autoStartHidden is set, or
 * through StartMinigame on request. HiddenSettings and Materials are plain serializable containers
 * for inspector data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HiddenSettings
{
    public int itemsToFind1 = 10;

    public int itemsToFind2 = 20;

    public int itemsToFind3 = 30;

    public GameObject hintPrefab;

    public GameObject stickPrefab;

    public Materials[] mats;

    public AnimationCurve flyCurve;

    public AnimationCurve spreadCurve;

    public AnimationCurve positionCurve;

    public Transform particleSystem;

    public Transform clickEffect;

    public Transform finishEffect;

    public Transform overclickEffect;

    public List<Rect> previewsWindowRects = new List<Rect>();

    public MouseCursor cursor;

    public GameObject[] minigameSpecifics;

    public float noHintTime = 5;

    public float cantClickTime = 3;

    public int sphereRadius = 100;

    public float particleSize = 5;

    public float brightDivider = 0.5f;
}

[System.Serializable]
public class Materials
{
    public Material transparent;

    public Material opaque;
}

public class Minigame : MonoBehaviour
{
    public bool autoStartHidden;

    private Hidden hiddenGame;

    public HiddenSettings hiddenSettings = new HiddenSettings();

    private void Start()
    {
        if (autoStartHidden)
        {
            StartHidden();
        }
    }

    /// <summary>
    /// Only MiniGameType.Hidden is handled; any other value does nothing.
    /// </summary>
    public void StartMinigame(MiniGameType type)
    {
        switch (type)
        {
            case MiniGameType.Hidden:
                StartHidden();
                break;
        }
    }

    private void StartHidden()
    {
        // GameObject.Find returns null if no active object has this name, and GetComponent then
        // throws.
        hiddenGame = GameObject.Find("HiddenMinigame").GetComponent<Hidden>();
        hiddenGame.StartGame(hiddenSettings);
    }

    private void StopHidden()
    {
        // The object is destroyed 3 seconds after WinGame is called.
        hiddenGame.WinGame();
        Destroy(hiddenGame.gameObject, 3);
    }

    private void OnDrawGizmos()
    {
        // Draws each preview rect as a wire box in the XY plane: Rect(10, 20, 100, 50) becomes a
        // box centred at (60, 45, 0) and sized 100 by 50.
        for (int i = 0; i < hiddenSettings.previewsWindowRects.Count; i++)
        {
            Gizmos.DrawWireCube(new Vector3(hiddenSettings.previewsWindowRects[i].x + hiddenSettings.previewsWindowRects[i].width / 2, hiddenSettings.previewsWindowRects[i].y + hiddenSettings.previewsWindowRects[i].height / 2), new Vector3(hiddenSettings.previewsWindowRects[i].width, hiddenSettings.previewsWindowRects[i].height));
        }
    }
}
