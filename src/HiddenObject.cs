using System.Collections;
using UnityEngine;

/// <summary>
/// Takes care of the hidden object. When we find an object, He fall and dissappears
/// </summary>

public class HiddenObject : MonoBehaviour {

	/// <summary>
	/// Reference to the main script
	/// </summary>
	public Hidden manager;
	
	/// <summary>
	/// Initial texture, used to create a particle explosion
	/// </summary>
	private Texture2D shapeTexture;
	
	/// <summary>
	/// The fly curve. and other curves too
	/// </summary>
	public AnimationCurve flyCurve;
	public AnimationCurve spreadCurve;
	public AnimationCurve positionCurve;

  	public Vector3 downLeftCorner = new Vector3();
	
	void Awake()
	{
		// better to get in Awake (even if it is "slower")
		shapeTexture = transform.renderer.material.mainTexture as Texture2D;
	}
	
	/// <summary>
	/// New particle system explosion
	/// </summary>
	
	public Transform examplePS;
	private Vector3[] posEnd;
	private Vector3[] posStart;
	private Vector3[] posSphere;
	private ParticleRenderer pr;
	private ParticleEmitter emitter;
		
	/// <summary>
	/// the part of the object is gone , so we don't need a collider anymore and can later dissappear.
	/// The preview on the right can get the right textures
	/// </summary>
	
	public void Poof(Vector3 effectPoint)
	{
		// Decrements first so the count in preAnalyze, called right after Poof, already includes
		// this find.
		manager.toFindList[gameObject.name]--;
		manager.soundCtrl.PlaySound("hidden_correct", Camera.main.ScreenToWorldPoint(Input.mousePosition), null, true);
		examplePS = Instantiate(manager.settings.particleSystem) as Transform;
		examplePS.parent = transform;
		emitter = examplePS.particleEmitter;
		// The quad is hidden and loses its collider at once, so it cannot be clicked again while
		// the particles fly.
		renderer.enabled = false;
		Destroy(collider);
		FallApart();
		Instantiate(manager.settings.clickEffect, effectPoint, Quaternion.identity);
	}
	
	private void DestroyMe()
	{
		Destroy(gameObject);
	}
	
	public void FallApart()
	{
		
		// Arrays are sized for every pixel although only every third pixel in each direction can
		// emit, so they always hold enough room.
		int numberOfParticlesInShape = shapeTexture.height * shapeTexture.width;
		
		posEnd		= new Vector3[numberOfParticlesInShape];
		posStart	= new Vector3[numberOfParticlesInShape];
		posSphere	= new Vector3[numberOfParticlesInShape];
		
		int particleIn		= 0;
		int particleStep	= 3;
	
		// Example: a 300 px tall texture and a 60 px preview give 0.2, so each pixel maps to its
		// place in the preview.
		float koeff = manager.previewsScale[name].previewRect.height / shapeTexture.height;
		
		for(int i = 0; i < shapeTexture.width; i+=particleStep)
		{
			for(int j = 0; j < shapeTexture.height; j+=particleStep)
			{
				Color pix = shapeTexture.GetPixel(i, j);
				
				if(pix.a > .2f)
				{
					
					posStart[particleIn] = new Vector3(downLeftCorner.x + i, downLeftCorner.y + j, downLeftCorner.z-300);
					// Particle index i has to match these arrays; Explode expects
					// emitter.particles in emit order.
					emitter.Emit(posStart[particleIn], Vector3.zero, manager.settings.particleSize, emitter.maxEnergy, pix);
					posEnd[particleIn] =  new Vector3(manager.previewsScale[name].previewRect.xMin + i * koeff + 1, manager.previewsScale[name].previewRect.yMin + j * koeff + 1, -300);
					
					posSphere[particleIn] = (Vector3) (Random.insideUnitCircle * manager.settings.sphereRadius);
					
				  	particleIn++;
				}
			}
		}
		StartCoroutine(Explode());
	}
	
	
	private IEnumerator Explode()
	{
		// Short wait so the emitted particles exist before their positions are overwritten.
		yield return new WaitForSeconds(0.1f);
		
		// The timer
		float timeElapsed			= 0;
		float timeLength			= emitter.maxEnergy;
		bool go			= true;

		// We update positions 
		while (go)
		{
			float pos			= positionCurve.Evaluate(timeElapsed / timeLength);
			
			// The loop ends only when positionCurve reaches 1, so the curve must reach 1 within
			// its range or the flight never ends.
			if (pos >= 1)
			{
				go = false;
				pos = 1;
			}
			Particle[] particles = emitter.particles;
			
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].position = new Vector3(Mathf.Lerp(posStart[i].x, posEnd[i].x, pos), Mathf.Lerp(posStart[i].y, posEnd[i].y, pos) + flyCurve.Evaluate(pos) * 100f, -300);
				particles[i].position += (Vector3) posSphere[i] * spreadCurve.Evaluate(pos);
				particles[i].velocity = Vector3.zero;
			}
			
			emitter.particles = particles;
			
			// Time stops while paused, so the flight freezes with the game.
			if (!Game.paused)
			{
				timeElapsed += Time.deltaTime;
			}
			
			yield return null;
		}
		
		// Much more easier, whatever you do with particles, the emitter just does what it does
		// any lags and all the copying problem are solved.
		
		Instantiate(manager.settings.finishEffect, new Vector3(manager.previewsScale[name].previewRect.xMin + manager.previewsScale[name].previewRect.width/2, manager.previewsScale[name].previewRect.yMin + manager.previewsScale[name].previewRect.height/2, -300), Quaternion.identity);
		
		// The found item's own colored texture replaces the grayscale preview.
		GameObject.Find(name + "_preview").renderer.material.mainTexture = shapeTexture;
		
		// wait till the sphere dissolves
		yield return new WaitForSeconds(0.9f);

		// notify and dissappear
		manager.Analyze(name); 
		DestroyMe();
	}

	private int CountOpaquePixels(Texture2D texture)
	{
		int n = 0;
		for(int i = 0; i < texture.width; i++)
		{
			for(int j = 0; j < texture.height; j++)
			{
				if(texture.GetPixel(i, j).a > 0) n++;
			}
		}
		return n;
	}
}
