/*
 * When GameSettings.FlagHQ is false, Start either destroys this object or, if change_in_low is
 * set, halves the emission range of every ParticleEmitter on it and its children. for_detonator
 * skips both. When FlagHQ is true, nothing changes.
 */
using UnityEngine;

public class _Low_effect : MonoBehaviour {

	public bool kill_object=false;
	public bool i______________________i;
	public bool for_detonator;
	public bool change_in_low = true;
	public bool autoCreateHeatwave = false;
	public bool autoCreateFireball = true;
	public bool autoCreateSparks = true;
	public bool autoCreateShockwave = true;
	public bool autoCreateSmoke = true;
	public bool autoCreateGlow = true;
	public bool autoCreateLight = true;
	public bool autoCreateForce = true;
	
	// Use this for initialization
	void Start () 
	{
		if (GameSettings.FlagHQ == false)
		{
			if (for_detonator) return;

			if (kill_object)
			{
				Destroy(gameObject);
			}
			else
			{
				if (change_in_low)
				{
					Component[] ee = GetComponentsInChildren(typeof(ParticleEmitter));
					foreach (ParticleEmitter esj in ee)
					{
						// Example: an emission range of 10 to 20 becomes 5 to 10.
						esj.minEmission *= 0.5f;
						esj.maxEmission *= 0.5f;
					}
				}
			}
		}
	}
}
