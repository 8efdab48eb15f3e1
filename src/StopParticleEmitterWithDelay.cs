/*
 * Waits delay seconds after Start, then turns off the legacy particle emitter's emission.
 */
using UnityEngine;
using System.Collections;

public class StopParticleEmitterWithDelay : MonoBehaviour
{
	public float delay;
	IEnumerator Start()
	{
		yield return new WaitForSeconds (delay);
		particleEmitter.emit = false;
	}
}
