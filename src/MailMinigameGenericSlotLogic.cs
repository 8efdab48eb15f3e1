/*
 * Slot that accepts one matching piece. A piece's press calls StartListening; if the slot is still
 * empty and the ids match, the Listen coroutine checks every frame whether the piece is within
 * grab_range horizontally and aligned closely enough. When it is, the coroutine lands the piece,
 * records completion in MailManager and may trigger the icon effect before asking MailManager to
 * check for a winner.
 */
using System;
using System.Collections;
using UnityEngine;

public class MailMinigameGenericSlotLogic : MonoBehaviour
{
	public LetterLogic envelope;

	public GameObject[] targets;

	public int id;

	private bool listen;

	private bool empty = true;

	private Transform listen_target;

	public SlotType slot_type;

	private void Start()
	{
	}

	private void InitTargets(GameObject[] gos)
	{
		targets = gos;
	}

	public void StartListening(Transform t)
	{
		// Refuses every piece once MakeNonEmpty has run, and ignores objects without the drag
		// logic.
		if (!empty)
		{
			return;
		}
		MailMinigameGenericDragLogic component = t.gameObject.GetComponent<MailMinigameGenericDragLogic>();
		if (component == null)
		{
			return;
		}
		if (id == component.id)
		{
			listen = true;
			listen_target = t;
			StartCoroutine(Listen());
		}
	}

	private void PlayLandFx()
	{
		UnityEngine.Object.Instantiate(MailManager.I.land_fx, base.transform.position, Quaternion.identity);
	}

	private void MakeNonEmpty()
	{
		empty = false;
	}

	private IEnumerator Listen()
	{
		if (listen_target == null)
		{
			Debug.Log("listen target null!");
			yield break;
		}
		while (listen)
		{
			Vector3 vec = listen_target.TransformPoint(Vector3.zero);
			Vector3 vec2 = base.transform.TransformPoint(Vector3.zero);
			// Distance is measured on x and z only.
			float dist = Vector2.Distance(new Vector2(vec.x, vec.z), new Vector2(vec2.x, vec2.z));
			if (dist < MailManager.I.grab_range)
			{
				float dot = Vector3.Dot(base.transform.TransformDirection(base.transform.forward), listen_target.TransformDirection(listen_target.forward));
				// The tolerance on 1 - dot is grab_angle / 180 minus 0.1; for example, grab_angle
				// 36 gives 0.2 - 0.1 = 0.1, so dot must exceed 0.9, and the envelope must also be
				// face up and not rotating.
				float target_angle = Mathf.Abs(MailManager.I.grab_angle / 180f);
				if (Mathf.Abs(dot - 1f) < target_angle - 0.1f && !envelope.is_rotating && envelope.face_up)
				{
					listen_target.gameObject.SendMessage("LandToSlot", base.transform, SendMessageOptions.DontRequireReceiver);
					listen = false;
					MailManager.I.completion_state[slot_type][id] = true;
					yield return new WaitForSeconds(MailManager.I.iconfx_delay);
					// The icon turns to color once this id's marka is placed and its postcode too,
					// unless noIndexMode drops the postcode requirement.
					if (MailManager.I.completion_state[SlotType.Marka][id])
					{
						if (MailManager.I.completion_state[SlotType.PostCode][id] || MailManager.I.noIndexMode)
						{
							MailManager.I.icons[id].ChangeToColorMode();
							MailManager.I.DoIconFindEffect(id);
						}
					}
					MailManager.I.SendMessage("CheckWinner");
				}
			}
			yield return 0;
		}
		yield break;
	}
}
