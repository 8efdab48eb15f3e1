/*
 * Runs one card's opening show: it flies from its spawn point to destPosition while spinning,
 * flips face up, and waits. It then waits for every card before flipping back and handing control
 * to the player. The curves come from CardSelection, and the shared static ready counter makes all
 * cards close together.
 */
using UnityEngine;
using System.Collections;

public class CardReveal : MonoBehaviour {
	
	// rotates, flies away and back, AND self-destruction :)
	
	private Vector3 startPosition;
	
	public float timeToFly = 3;
	public float revealTime = 0.5f;
	public float stayOpenedTime = 3;
	
	private bool oscillate = false;
	
	[HideInInspector]
	public Vector3 destPosition;
	public Vector3 shadowOffset;
	
	private AnimationCurve revealCurve;
	private AnimationCurve scaleCurve;
	private AnimationCurve flyCurve;
	private AnimationCurve speedCurve;
	
	SoundControl sound;
	
	//---------------------------------------------------------------
	private void Start () {
		startPosition = transform.position;
		// Reveal runs only up to its first wait here, so the curves and sound assigned below are
		// set before it uses them.
		StartCoroutine("Reveal");
		revealCurve = CardSelection.singleton.revealCurve;
		scaleCurve = CardSelection.singleton.scaleCurve;
		flyCurve = CardSelection.singleton.flyCurve;
		speedCurve = CardSelection.singleton.speedCurve;
		
		// With the default of 3, this picks a flight time between 2 and 3 seconds, so cards land
		// at different moments.
		timeToFly = Random.Range(timeToFly - 1, timeToFly);
		
		sound = FindObjectOfType(typeof(SoundControl)) as SoundControl;
	}
	
	private IEnumerator Reveal() {
		CardSelection.canSelect = false;
		yield return new WaitForSeconds(0.5f);
		Vector3 startRotation = transform.localRotation.eulerAngles;
		Vector3 finisRotation = startRotation;
		finisRotation.y += 359;
		sound.PlaySound("block_select", Vector3.zero, null);
		// Time advances only while the game is unpaused, and flyCurve adds a forward bulge of up
		// to 300 units on top of the straight path.
		for (float t = 0; t < timeToFly;) {
			transform.position = Vector3.Lerp(startPosition, destPosition, speedCurve.Evaluate(t / timeToFly))
								 + Vector3.forward * flyCurve.Evaluate(t / timeToFly) * 300;
			Vector3 temprot = Vector3.Lerp(startRotation, finisRotation, speedCurve.Evaluate(t / timeToFly));
			transform.eulerAngles = temprot;
			if (!Game.paused)
				t += Time.deltaTime;
			yield return null;
		}
		transform.position = destPosition;
		transform.eulerAngles = startRotation;
		yield return new WaitForSeconds(1f);
		Vector3 angle1 = transform.eulerAngles;
		Vector3 scale1 = transform.localScale;
		// The loop runs for one second of unpaused time, while the curves are sampled at t /
		// revealTime.
		for (float t = 0; t < 1;) {
			transform.eulerAngles = Vector3.Lerp(angle1, angle1 + Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
			transform.localScale = Vector3.Lerp(scale1, scale1 * 1.1f, scaleCurve.Evaluate(t / revealTime));
			if (!Game.paused)
				t += Time.deltaTime;
			yield return null;
		}
		transform.eulerAngles = angle1 + Vector3.left * 180;
		transform.localScale = scale1 * 1.1f;
		
		yield return new WaitForSeconds(stayOpenedTime);
		
		CardSelection.ready ++;
		// Each card adds one to ready, so no card closes until all cardsLeft cards are open;
		// CardSelection resets ready to 0 in its Start.
		while (CardSelection.ready != CardSelection.singleton.cardsLeft)
			yield return null;
		
		sound.PlaySound("block_select", Vector3.zero, null);
		Vector3 angle2 = transform.eulerAngles;
		Vector3 scale2 = transform.localScale;
		for (float t = 0; t < 1;) {
			transform.eulerAngles = Vector3.Lerp(angle2, angle2 - Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
			transform.localScale = Vector3.Lerp(scale2, scale1, scaleCurve.Evaluate(t / revealTime));
			if (!Game.paused)
				t += Time.deltaTime;
			yield return null;
		}
		transform.eulerAngles = angle2 - Vector3.left * 180;
		transform.localScale = scale1;
		CardSelection.canSelect = true;
		
		Destroy(this);
	}
}
