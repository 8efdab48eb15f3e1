using UnityEngine;

/// <summary>
/// Holds the tutorial pictures; it has no behaviour of its own.
/// </summary>
public class TutorialPicturesLogic : MonoBehaviour {


	public Texture2D[] pictures;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
