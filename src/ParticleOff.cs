/*
 * Turns the particle emitter off at start, back on after on_delay seconds, then off again after
 * delay seconds if delay exceeds 0.05.
 */
using UnityEngine;
using System.Collections;

public class ParticleOff : MonoBehaviour {
	public float on_delay;
	public float delay=4.0f;
	// Use this for initialization
	void Start () {

		StartCoroutine ("TurnParticlesOff");
	
	}

	IEnumerator TurnParticlesOff()
	{
		particleEmitter.emit =false;
		yield return new WaitForSeconds(on_delay);
		particleEmitter.emit = true;
		if (delay > 0.05f) {
			yield return new WaitForSeconds (delay);
			particleEmitter.emit = false;
		}
	}
}
