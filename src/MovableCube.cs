/*
 * Moves a pushed cube one cell over timeToPush with a sine ease-out. If it lands on a placement,
 * it runs Teleport: it frees the cell, untags the cube, placement and lowest teleport, and runs
 * the particles down. It then moves cube and placement to the teleport and fades the teleport's
 * mesh in. Once untagged, the cube drops out of Game's cube search and skips its own Update.
 */
using UnityEngine;
using System.Collections;

public class MovableCube : MonoBehaviour
{
	public Transform pushedEffect; // effect before pushing
	public Transform placedEffect; // effect after placing
	public AudioClip moveSound, placedSound, teleportedSound;
	
	/// <summary>
	/// Counts down from timeToPush to 0; above 0 means a push is under way.
	/// </summary>
	float currentPushTime = 0.0f; // time to finish pushing
	Vector3 targetPos; // target position of the push

	Vector3 startPos;
	public float timeToPush = 0.4f; // time to do the pushing
	public float teleportTime = 0.5f;
	public float appearTime = 1.0f;

	public bool IsMoving()
	{
		return (currentPushTime > 0);
	}

	void Update()
	{
		if (tag == "Untagged")
			return;

		if (currentPushTime > 0.0f)
		{
			currentPushTime -= Time.deltaTime;

			// An overshooting countdown snaps the cube exactly onto its target before the
			// placement check.
			if (currentPushTime < 0.0f)
			{
				currentPushTime = 0.0f;
				transform.position = targetPos;

				GameObject placement = Game.GetGame().GetPlacement(transform.position);

				if (placement)
				{
					StartCoroutine(Teleport());
				}
				
			}
			else
			{
				// Example: with timeToPush 0.4 and 0.2 s left, progress is 0.5 and sin(π/4) ≈ 0.71
				// of the way is covered.
				transform.position = startPos + (targetPos - startPos) * Mathf.Sin(((timeToPush - currentPushTime) / timeToPush) * Mathf.PI / 2.0f);
			}
		}
	}

	IEnumerator Teleport()
	{
		Game.GetGame().audio.PlayOneShot(placedSound);
		
		int cell_x, cell_z;
		Game.GetGameLogic().PositionToCell(transform.position, out cell_x, out cell_z);
		
		// The cell becomes free, so deadlock checks no longer treat it as a cube.
		NodeManager.SetNodePassAbility(new Vector2(cell_x, cell_z), 0);

		GameObject placement = Game.GetGame().GetPlacement(transform.position);
		GameObject teleport  = Game.GetGame().GetLowestTeleport();

		// Untagged before the animation, so these three objects are skipped by GetPlacement,
		// GetLowestTeleport and CheckLevelStatus right away.
		tag = "Untagged";
		placement.tag = "Untagged";
		teleport.tag = "Untagged";

		Component[] pe = gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		ParticleEmitter tp = (ParticleEmitter)placement.GetComponent("ParticleEmitter");
		tp.emit = false;

		float beginTime = Time.timeSinceLevelLoad;
		float delta = 0;
		float particleLife = ((ParticleEmitter)pe[0]).maxEnergy;
		float particleLifePlacement = tp.maxEnergy;
		float scaleTime = teleportTime;

		// Each frame advances the particles by deltaTime times particleLife/scaleTime, so they age
		// one full lifetime within scaleTime and die out.
		while (delta < scaleTime)
		{
			delta = Time.timeSinceLevelLoad - beginTime;

			pe = gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
			foreach (Component p in pe)
			{
				((ParticleEmitter)p).emit = false;
				((ParticleEmitter)p).Simulate(Time.deltaTime * particleLife / scaleTime);
			}

			((ParticleEmitter)placement.GetComponent("ParticleEmitter")).emit = false;
			((ParticleEmitter)placement.GetComponent("ParticleEmitter")).Simulate(Time.deltaTime * particleLifePlacement / scaleTime);

			yield return new WaitForEndOfFrame();
		}

		transform.position = teleport.transform.position;
		placement.transform.position = teleport.transform.position;
		transform.position += new Vector3(0, 10, 0);

		pe = gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		foreach (Component p in pe)
		{
			((ParticleEmitter)p).emit = true;
		}

		Instantiate(placedEffect, transform.position + new Vector3(0, 150, 0), transform.rotation);
		Game.GetGame().audio.PlayOneShot(teleportedSound);

		MeshRenderer mr = (MeshRenderer)teleport.GetComponent(typeof(MeshRenderer));

		beginTime = Time.timeSinceLevelLoad;
		delta = 0;

		// The teleport's mesh alpha rises from 0 to 1 over appearTime, then is set to 1.
		while(delta < appearTime)
		{
			delta = Time.timeSinceLevelLoad - beginTime;
			mr.material.color = new Color(1, 1, 1, delta / appearTime);
			yield return new WaitForEndOfFrame();
		}

		mr.material.color = new Color(1, 1, 1, 1);

		yield return null;
	}

	public void Move(Vector3 _targetPos, float _speed) // push movable cube in specified direction
	{
		startPos = transform.position;
		targetPos = _targetPos;
		currentPushTime = timeToPush;

		// Parented to the cube so the effect travels with it.
		Transform tr = (Transform)Instantiate(pushedEffect, transform.position + new Vector3(0, 150, 0), transform.rotation);
		tr.parent = transform;

		Game.GetGame().audio.PlayOneShot(moveSound);
	}
}
