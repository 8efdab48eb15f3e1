/*
 * Draws a short-lived lightning bolt as a line of legacy particles from this object to target,
 * jittered each frame by Perlin noise. When its time runs out, it explodes the target's Block and
 * removes itself.
 */
using UnityEngine;

public class LightningBolt : MonoBehaviour {

	public int zigs = 100;
	public float speed = 1f;
	public float scale = 1f;
	public GameObject target;
	public Light startLight;
	public Light endLight;

	private float life_time = 0.5f; //сколько длится молния
	private float cur_life_time;
	private Perlin noise;
	private float oneOverZigs;

	private Level level;
	private Particle[] particles;
	
	void Start () {
        // All zigs particles are emitted once, with automatic emission switched off; after that,
        // Update only moves them.
        oneOverZigs = 1f / (float)zigs;
        particleEmitter.emit = false;
        particleEmitter.Emit(zigs);
        particles = particleEmitter.particles;
		level = Level.instance;
	}
	
	void Update () {

		if (noise == null) {
		    noise = new Perlin();
		}	

	    float timex = Time.time * speed * 0.1365143f;
	    float timey = Time.time * speed * 1.21688f;
	    float timez = Time.time * speed * 2.5564f;

	    for (int i = 0; i < particles.Length; i++) {
	        // Particle i sits i/zigs of the way to the target, and its noise offset is scaled by
	        // the same fraction. The bolt is therefore fixed at this end and shakes most near the
	        // target.
	        Vector3 position = Vector3.Lerp(transform.position, target.transform.position, oneOverZigs * (float)i);
	        Vector3 offset = new Vector3(noise.Noise(timex + position.x, timex + position.y, timex + position.z),
	        								noise.Noise(timey + position.x, timey + position.y, timey + position.z),
	        								noise.Noise(timez + position.x, timez + position.y, timez + position.z));
	        position += (offset * scale * ((float)i * oneOverZigs));

	        particles[i].position = position;
	        particles[i].color = Color.white;
	        particles[i].energy = 1.0f;
	    }

		// Assigning the edited array back to the emitter applies the new positions.
		particleEmitter.particles = particles;
		if (particleEmitter.particleCount >= 2) {
			if (startLight) {
				startLight.transform.position = particles[0].position;
			}
			if (endLight) {
				endLight.transform.position = particles[particles.Length-1].position;
			}
		}
	
	    cur_life_time += Time.deltaTime;
	    // Once life_time has passed, the target is exploded. The bolt destroys itself unless
	    // target is its own object.
	    if (cur_life_time > life_time) {
			Block block = target.GetComponent(typeof(Block)) as Block;
			level.ExplodeBlock(block, false);
			if (target != gameObject) {
	        	Destroy(gameObject);
			}
	    }
	}
}
