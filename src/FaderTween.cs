/*
 * Fades the alpha of this object's renderers with iTween, then cleans up. Awake collects the
 * renderers, cancels their running fades and resets them to startalpha. Start fades to endalpha
 * over fadetime, then removes either this component alone or, with destroyInEnd, the whole object.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class FaderTween : MonoBehaviour {
	public bool fadeinchild = true;
	public float fadetime = 1f;
	public float endalpha;
	public float startalpha = 1f;
	public bool destroyInEnd;
	public float timeOutDestroy = 0.2f;
	Component[] rnds;
	Hashtable hash;
	
	void Awake() {
		FindRenderers();
		StopFading();
	}
	
	void FindRenderers () {
		if (fadeinchild) {
			rnds = gameObject.GetComponentsInChildren<Renderer>();
		}
		else {
			rnds = gameObject.GetComponents<Renderer>();
		}
	}
	
	void StopFading () {
		foreach (Renderer rend in rnds) {
			// A destroyed Unity object converts to false, so stale renderers are skipped.
			if ((bool)rend) {
				iTween.Stop(rend.gameObject, "fade");
				rend.material.color = rend.material.color.A(startalpha);
			}
		}
	}
	
	void Start () {
		InitParams();
		FadeWorker();
		StartCoroutine(DestroyMe());
	}
	
	void InitParams() {
		hash = new Hashtable();
		hash.Add ("time", fadetime);
	    hash.Add ("includeChildren", fadeinchild);
		hash.Add ("alpha", endalpha);
	}
	
	void FadeWorker () {
	  iTween.FadeTo (gameObject, hash);
	}
	
	IEnumerator DestroyMe () {
	  // The extra 0.1 s lets the fade finish before cleanup.
	  yield return new WaitForSeconds(fadetime + 0.1f);
	  if (!destroyInEnd) {
			Destroy (this);
	  }
	  else {	
			transform.Z (-1);
			// Random.value adds 0 to 1 s, so with 0.2 the wait falls between 0.2 and 1.2 s.
			yield return new WaitForSeconds (timeOutDestroy + Random.value);
			iTween.Stop (gameObject);
			Destroy (gameObject);
	  }
  }
}
