using UnityEngine;

/// <summary>
/// Holds an inspector-assigned array of button objects for other code to reach.
/// </summary>
public class SeasonButtonHolder : MonoBehaviour {
    public GameObject[] buttons;
}
