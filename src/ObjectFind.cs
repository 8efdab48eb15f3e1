/*
 * Represents one findable layer that FindObject builds. Poof hides the quad, removes its collider
 * and calls FallApart. FallApart turns opaque texture pixels into particles, each with a random
 * spread target. Explode then moves the particles along the curves each frame and destroys the
 * object one second after the motion ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ObjectFind : MonoBehaviour {
	public FindObject manager;
	private Texture2D shapeTexture;
	
	public Vector3 downLeftCorner=new Vector3();
	public AnimationCurve flyCurve;
	public AnimationCurve spreadCurve;
	public AnimationCurve positionCurve;
	public Transform examplePS;
	
	private Vector3[] posStart;
	private Vector3[] posSphere;
	
	private ParticleRenderer pr;
	private ParticleEmitter emitter;
	
	
	void Awake ()
	{
        shapeTexture = transform.renderer.material.mainTexture as Texture2D;
        
	}
	
	public void Poof(Vector3 effectPoint)
	{
        
        // Replaces the examplePS value set by PlaceObjects with a new instance, parented to this
        // object.
        examplePS = Instantiate(manager.settings.particleSystem) as Transform;
		examplePS.parent=transform;
		emitter = examplePS.particleEmitter;
        
        
        renderer.enabled=false;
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
		// The arrays are sized for every pixel, but only every third pixel in each direction is
		// sampled. A 90x60 texture, for example, yields at most 30x20 = 600 particles.
		int area=shapeTexture.height*shapeTexture.width;
		posStart=new Vector3[ area];
		posSphere=new Vector3[area];
		
		int i=0;
        

        for (int k = 0; k < shapeTexture.width; k += 3)
        {
            for (int j = 0; j < shapeTexture.height; j += 3)
            {
                Color color = shapeTexture.GetPixel(k, j);
                if (color.a > .2f)
                {
                    // A pixel (k, j) maps to the corner plus (k, j), 300 units further along -z.
                    posStart[i] = new Vector3(downLeftCorner.x + k, downLeftCorner.y + j, downLeftCorner.z - 300f);
                    emitter.Emit(posStart[i], Vector3.zero, manager.settings.particleSize, emitter.maxEnergy, color);
                    posSphere[i] = posStart[i] + (Vector3)UnityEngine.Random.insideUnitCircle * manager.settings.sphereRadius;

                    i++;
                }
            }
        }
		
        
		StartCoroutine(Explode());
        
        
	}
	
	IEnumerator Explode()
	{

		yield return new WaitForSeconds(.1f);
		
		float timeElapsed=0;
		float timeLength = emitter.maxEnergy;
		
		
		
		bool go=true;//*this variable which will be used to make it stop smoothly
        

        while (go)
        {
            float pos = 0;

            // Progress runs from the start of the positionCurve until the curve reaches 1. Each
            // particle i moves from posStart[i] toward posSphere[i] and is lifted by flyCurve
            // times 100.
            pos = positionCurve.Evaluate(timeElapsed / timeLength);

            if (pos >= 1)
            {
                 go = false;
                pos=1;

            }
           


            Particle[] parts = emitter.particles;
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].position = Vector3.Lerp(posStart[i], posSphere[i], spreadCurve.Evaluate(pos)) +
                       Vector3.up * flyCurve.Evaluate(pos) * 100;

                
                parts[i].velocity = Vector3.zero;


            }

            emitter.particles = parts;
            timeElapsed += Time.deltaTime;
            yield return null;
        }


        yield return new WaitForSeconds(1);
		DestroyMe();
	}
	
	/// <summary>
	/// Counts the pixels whose alpha is above zero by reading every pixel.
	/// </summary>
	private int CountOpaquePixels(Texture2D texture)
	{
		int counter=0;
		for (int i=0; i<texture.width; i++)
		{
			for (int j=0; j<texture.height; j++)
			{
				if (texture.GetPixel(i,j).a>0)
				{
					counter++;
				}
			}
		}
		return counter;
	}
}
