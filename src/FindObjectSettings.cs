/*
 * Serializable group of tuning numbers, animation curves, prefabs and effect transforms, shown in
 * Unity's Inspector wherever a component holds one as a field; it has no behavior of its own.
 */
using UnityEngine;

[System.Serializable]
public class FindObjectSettings{
	public float noHintTime = 5.0f;
	public float clicksPerSec = 1.0f;
	public float cantClickTime = 3.0f;
	
	public AnimationCurve flyCurve;
	public AnimationCurve spreadCurve;
	public AnimationCurve positionCurve;
	public int sphereRadius = 100;
	public float particleSize = 5.0f;
	public Transform particleSystem;
	public GameObject HintPrefab;
	public Transform clickEffect;
	public Transform finishEffect;
	public Transform overclickEffect;
	
	public MouseCursor cursor;
	
	public Materials[] materials;
}
