/*
 * Fast-forwards a legacy particle emitter on Start by simulating timeToSimulate seconds in 0.1 s
 * steps; 30 s gives 300 Simulate calls.
 */
using UnityEngine;
using System.Collections;

public class SimulateParticles : MonoBehaviour
{
  public float timeToSimulate = 30;
  float steps = 40;
  float time_delta = .1f;
  void Awake()
  {
	  steps = timeToSimulate / time_delta;
  }
  
  IEnumerator Start()
  {
	  for ( int i = 0; i < steps; i++ )
	  {
	    particleEmitter.Simulate(time_delta);
	  }
		yield return 0;
  }
}
