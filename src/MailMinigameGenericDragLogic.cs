/*
 * Controls one draggable piece (a marka or a postcode) in the mail minigame. On a press it tells
 * the slot in targets[1] to listen for it. While dragged it follows the mouse, and while selected
 * it rotates with horizontal mouse motion. Update advances several Lerper values: they fade the
 * oreol child, scale the piece and push its shadow out, blend the emission color, and slide the
 * piece off a turning Konvert. When the slot accepts the piece, LandToSlot starts a coroutine that
 * turns and moves it onto the slot and then finalizes it. Pieces coordinate through the shared
 * MailManager.I flags is_dragging and is_dragrotating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailMinigameGenericDragLogic : MonoBehaviour
{
	/// <summary>
	/// World position captured in Awake; ActualTeleport sends an unparented piece back here, raised
	/// by konvert_height_half.
	/// </summary>
	public Vector3 original_marka_position;

	/// <summary>
	/// Texture captured in Awake and restored only when the piece lands; until then a grayscale
	/// texture is shown.
	/// </summary>
	private Texture2D tx_original;

	private Texture2D tx_grayscale;

	/// <summary>
	/// Becomes the main texture in Awake for objects whose name contains "marka"
	/// (case-insensitive); other objects get a computed grayscale copy.
	/// </summary>
	public Texture2D tx_custom_grayscale;

	protected MiniShadowController shadow_controller;

	private Transform oreol;

	/// <summary>
	/// Start sets each lerper's lerpTime from a MailManager speed, and Update reads currentFloat
	/// only while isLerping is true.
	/// </summary>
	private Lerper oreol_alpha_lerper;

	private Lerper drag_alpha_lerper;

	/// <summary>
	/// Starts at currentFloat 1 in Start; Teleport runs it downward.
	/// </summary>
	private Lerper teleport_alpha_lerper;

	private Lerper emission_hover_lerper;

	private Vector3 original_marka_eulerAngles;

	public bool is_marka;

	private Transform last_rotating_konvert;

	/// <summary>
	/// Endpoints of the slide-off path: world coordinates if the piece is unparented, local to the
	/// Konvert if CheckMarkaPosition parented it.
	/// </summary>
	private Vector3 start_marka_position;

	private Vector3 end_marka_position;

	/// <summary>
	/// While true, Update moves the piece along the slide-off path, driven by the rotate factor of
	/// konvert_logic_to_fly_away_from.
	/// </summary>
	private bool fly_away_from_konvert;

	private LetterLogic konvert_logic_to_fly_away_from;

	/// <summary>
	/// Set in Awake when the piece starts under a parent; ActualTeleport then restores that parent
	/// and the local transform instead of a world pose.
	/// </summary>
	private bool originally_is_parented;

	private Vector3 org_local_euler_angles;

	public Vector3 org_local_position;

	private Vector3 org_local_scale;

	private Transform org_parent;

	/// <summary>
	/// Local scale recorded in Start; it is the base that the drag enlargement in Update scales
	/// from.
	/// </summary>
	private Vector3 original_marka_scale;

	/// <summary>
	/// The oreol lerper's lerpTime from Start, kept so SlowHideOreol can scale it by time_modifier
	/// and SlowShowOreol can restore it.
	/// </summary>
	private float original_oreol_alpha_lerper_time;

	[HideInInspector]
	public float oreol_hover_counter;

	/// <summary>
	/// Eight sample points on the piece's outline (corners and edge midpoints); GetRays refills
	/// them every frame and MultiRaycast uses them as ray origins.
	/// </summary>
	private Vector3[] raypos = new Vector3[8];

	/// <summary>
	/// Must equal the slot's id for MailMinigameGenericSlotLogic.StartListening to accept this
	/// piece.
	/// </summary>
	public int id;

	/// <summary>
	/// Set on a press and cleared on mouse release or landing; dragging, rotation and LandToSlot
	/// all require it.
	/// </summary>
	public bool selected;

	private Vector3 puzzle_pos_on_screen;

	private Vector3 target_pos;

	/// <summary>
	/// Once true, most input and movement handlers return early.
	/// </summary>
	public bool landed;

	/// <summary>
	/// Filled by InitTargets; OnMouseDownFromTransponder treats index 1 as the slot, so the array
	/// needs at least two entries.
	/// </summary>
	public GameObject[] targets;

	/// <summary>
	/// Offset from the piece's position to the pressed world point; it is subtracted while dragging
	/// so the grip point stays under the cursor.
	/// </summary>
	private Vector3 click_position;

	private Transform last_konvert;

	/// <summary>
	/// Height of the Konvert surface under the dragged piece plus konvert_height_half, taken from
	/// the downward raycast in Update.
	/// </summary>
	private float last_kovert_y;

	/// <summary>
	/// Drag depth: screen points are projected at camera height minus this value.
	/// </summary>
	private float puzzle_piece_y = 5f;

	/// <summary>
	/// Added above a hit Konvert surface in Update and above the original position in
	/// ActualTeleport.
	/// </summary>
	private float konvert_height_half = 20f;

	private bool passed_middle_rotation;

	/// <summary>
	/// Last accepted rotate factor; Update reuses it when the factor jumps by 0.5 or more.
	/// </summary>
	private float old_factor;

	private bool parent_after_slide;

	private bool is_dragging;

	/// <summary>
	/// Cleared by SlowShowOreol and by dragging, which cancels a pending HideOreolCor.
	/// </summary>
	private bool is_going_to_hide;

	/// <summary>
	/// Set by CheckArrows on a press; together with orientation_mode_normal it decides the sign of
	/// the mouse rotation in OnMouseDrag.
	/// </summary>
	private bool arrows_mode_above = true;

	private bool orientation_mode_normal = true;

	/// <summary>
	/// Viewport bounds in the 0..1 range; they clamp the drag cursor and test whether a slide-off
	/// end point stays on screen.
	/// </summary>
	private float left_limit = 0.05f;

	private float right_limit = 0.95f;

	private float lower_limit = 0.2f;

	private float upper_limit = 0.95f;

	private Color original_emission_color;

	/// <summary>
	/// Hover time accumulated by Arrows; HideOreol resets it to 0.
	/// </summary>
	private float arrows_hover_counter;

	private void ShowShadow()
	{
		shadow_controller.ShowShadow2();
	}

	/// <summary>
	/// Casts a 1000-unit ray from each of the eight outline points along -forward and returns the
	/// hit arrays in raypos order.
	/// </summary>
	private List<RaycastHit[]> MultiRaycast()
	{
		int num = 8;
		List<RaycastHit[]> list = new List<RaycastHit[]>();
		int i = 0;
		while (i < num)
		{
			// Pre-fills the list with nulls so the fixed indices below can be assigned.
			list.Add(null);
			i++;
		}
		GetRays();
		list[0] = Physics.RaycastAll(new Ray(raypos[0], -base.transform.forward), 1000f);
		list[1] = Physics.RaycastAll(new Ray(raypos[1], -base.transform.forward), 1000f);
		list[2] = Physics.RaycastAll(new Ray(raypos[2], -base.transform.forward), 1000f);
		list[3] = Physics.RaycastAll(new Ray(raypos[3], -base.transform.forward), 1000f);
		list[4] = Physics.RaycastAll(new Ray(raypos[4], -base.transform.forward), 1000f);
		list[5] = Physics.RaycastAll(new Ray(raypos[5], -base.transform.forward), 1000f);
		list[6] = Physics.RaycastAll(new Ray(raypos[6], -base.transform.forward), 1000f);
		list[7] = Physics.RaycastAll(new Ray(raypos[7], -base.transform.forward), 1000f);
		return list;
	}

	/// <summary>
	/// Half-extents come from MailManager's marka_size or postcode_size, depending on is_marka.
	/// Points 0-2 run left to right along the top edge, 3 and 4 are the left and right midpoints,
	/// and 5-7 form the bottom edge. For example, with a size of (40, 20), point 0 lies 20 units
	/// along -right and 10 along up from the center.
	/// </summary>
	private void GetRays()
	{
		float num = 0f;
		float num2 = 0f;
		if (is_marka)
		{
			num = MailManager.I.marka_size.x * 0.5f;
			num2 = MailManager.I.marka_size.y * 0.5f;
		}
		else
		{
			num = MailManager.I.postcode_size.x * 0.5f;
			num2 = MailManager.I.postcode_size.y * 0.5f;
		}
		raypos[0] = base.transform.position - base.transform.right * num + base.transform.up * num2;
		raypos[1] = base.transform.position + base.transform.up * num2;
		raypos[2] = base.transform.position + base.transform.right * num + base.transform.up * num2;
		raypos[3] = base.transform.position - base.transform.right * num;
		raypos[4] = base.transform.position + base.transform.right * num;
		raypos[5] = base.transform.position - base.transform.right * num - base.transform.up * num2;
		raypos[6] = base.transform.position - base.transform.up * num2;
		raypos[7] = base.transform.position + base.transform.right * num - base.transform.up * num2;
	}

	/// <summary>
	/// Decides how an unlanded piece reacts to the Konvert passed in. If the center ray's first
	/// Konvert hit is that Konvert, the piece is parented to it and its shadow is hidden.
	/// Otherwise, if any outline ray touches it, the piece is set to slide away from the Konvert
	/// center. If neither holds, nothing changes.
	/// </summary>
	private void CheckMarkaPosition(Transform rotating_konvert_t)
	{
		if (landed)
		{
			return;
		}
		Vector3 start = base.transform.TransformPoint(Vector3.zero);
		// Layer 2 is Unity's Ignore Raycast layer, so the casts below pass through the piece and
		// its rotator children; all of them are set back to layer 0 at the end.
		base.gameObject.layer = 2;
		Transform transform = base.transform.Find("marka_rotator");
		Transform transform2 = base.transform.Find("postcode_rotator");
		if (transform != null)
		{
			transform.gameObject.layer = 2;
		}
		if (transform2 != null)
		{
			transform2.gameObject.layer = 2;
		}
		RaycastHit[] array = Physics.RaycastAll(new Ray(start, -base.transform.forward), 1000f);
		List<RaycastHit[]> list = MultiRaycast();
		int count = list.Count;
		bool flag = false;
		// flag ends up true when any outline ray hits rotating_konvert_t.
		for (int i = 0; i < count; i++)
		{
			RaycastHit[] array2 = list[i];
			int j = 0;
			int num = array2.Length;
			while (j < num)
			{
				if (array2[j].collider.gameObject.transform == rotating_konvert_t)
				{
					flag = true;
					break;
				}
				j++;
			}
		}
		bool flag2 = false;
		// Only the first hit, in array order, whose name contains "Konvert" is checked; flag2 is
		// true when that hit is rotating_konvert_t.
		for (int k = 0; k < array.Length; k++)
		{
			if (array[k].collider.gameObject.name.Contains("Konvert"))
			{
				if (array[k].collider.transform == rotating_konvert_t)
				{
					flag2 = true;
				}
				break;
			}
		}
		if (flag2)
		{
			base.transform.parent = rotating_konvert_t;
			shadow_controller.HideShadow2();
		}
		else if (flag)
		{
			LetterLogic component = rotating_konvert_t.GetComponent<LetterLogic>();
			Vector3 vector = base.transform.position;
			// Horizontal direction from the Konvert center to the piece; the end point is 100
			// units along it. For example, a piece at (50,0,0) and a Konvert at (0,0,0) give
			// direction (1,0,0) and end point (150,0,0).
			Vector3 normalized = -(rotating_konvert_t.position - base.transform.position).normalized;
			normalized.y = 0f;
			Vector3 vector2 = vector + (normalized * 100f);
			Vector3 vector3 = Camera.main.WorldToViewportPoint(vector2);
			last_rotating_konvert = rotating_konvert_t;
			// If the end point would leave the viewport limits, the piece is parented to the
			// Konvert and the path is redone in local coordinates, so it turns with the Konvert
			// while sliding.
			if (vector3.x < left_limit || vector3.x > right_limit || vector3.y < lower_limit || vector3.y > upper_limit)
			{
				base.transform.parent = last_rotating_konvert;
				shadow_controller.HideShadow2();
				vector = base.transform.localPosition;
				vector2 = vector + (normalized * 100f);
				last_rotating_konvert = null;
			}
			InitMarkaFlight(vector, vector2);
			konvert_logic_to_fly_away_from = component;
		}
		base.gameObject.layer = 0;
		if (transform != null)
		{
			transform.gameObject.layer = 0;
		}
		if (transform2 != null)
		{
			transform2.gameObject.layer = 0;
		}
	}

	/// <summary>
	/// Arms the slide-off that Update plays; the positions must be in the space that matches the
	/// piece's parenting at this moment.
	/// </summary>
	private void InitMarkaFlight(Vector3 start_pos, Vector3 end_pos)
	{
		start_marka_position = start_pos;
		end_marka_position = end_pos;
		fly_away_from_konvert = true;
	}

	/// <summary>
	/// Only hides the shadow and starts the fade; ActualTeleport resets the pose.
	/// </summary>
	private void Teleport()
	{
		shadow_controller.HideShadow2();
		teleport_alpha_lerper.direction = -1;
		teleport_alpha_lerper.isLerping = true;
	}

	/// <summary>
	/// Restores the starting pose. Parented pieces get back the parent and local transform from
	/// Awake. Unparented pieces get the raised world position and rotation from Awake, the scale
	/// from Start, and a visible shadow.
	/// </summary>
	private void ActualTeleport()
	{
		if (originally_is_parented)
		{
			base.transform.parent = org_parent;
			base.transform.localEulerAngles = org_local_euler_angles;
			base.transform.localPosition = org_local_position;
			base.transform.localScale = org_local_scale;
		}
		else
		{
			base.transform.parent = null;
			Vector3 position = original_marka_position;
			position.y += konvert_height_half;
			base.transform.position = position;
			base.transform.eulerAngles = original_marka_eulerAngles;
			base.transform.localScale = original_marka_scale;
			shadow_controller.ShowShadow2();
		}
		UpdateShadow();
	}

	private void Awake()
	{
		// Parenting is recorded here, before any later reparenting.
		if (base.transform.parent != null)
		{
			originally_is_parented = true;
			org_local_euler_angles = base.transform.localEulerAngles;
			org_local_position = base.transform.localPosition;
			org_local_scale = base.transform.localScale;
			org_parent = base.transform.parent;
		}
		oreol_alpha_lerper = new Lerper();
		drag_alpha_lerper = new Lerper();
		teleport_alpha_lerper = new Lerper();
		emission_hover_lerper = new Lerper();
		oreol = base.transform.Find("oreol");
		shadow_controller = base.gameObject.GetComponent<MiniShadowController>();
		original_marka_position = base.transform.position;
		original_marka_eulerAngles = base.transform.eulerAngles;
		// The cast requires the main texture to be a Texture2D.
		tx_original = (Texture2D)base.renderer.material.mainTexture;
		if (!base.gameObject.name.ToLower().Contains("marka"))
		{
			tx_grayscale = TextureUtilsTaldeVia.MakeGrayscale(base.renderer.material.mainTexture);
			base.renderer.material.mainTexture = tx_grayscale;
		}
		else
		{
			base.renderer.material.mainTexture = tx_custom_grayscale;
		}
	}

	protected void Start()
	{
		// Protected so PostCodeDragLogic.Start can call it through base.Start. Lerp times are
		// reciprocals of the speeds, so a speed of 4 gives a lerpTime of 0.25.
		oreol_alpha_lerper.lerpTime = 1f / MailManager.I.oreol_hover_speed;
		drag_alpha_lerper.lerpTime = 1f / MailManager.I.drag_alpha_speed;
		teleport_alpha_lerper.lerpTime = 1f / MailManager.I.teleport_alpha_speed;
		teleport_alpha_lerper.currentFloat = 1f;
		emission_hover_lerper.lerpTime = 1f / MailManager.I.emission_hover_speed;
		original_oreol_alpha_lerper_time = oreol_alpha_lerper.lerpTime;
		original_marka_scale = base.transform.localScale;
		// The material must have an "_Emission" color; that color is the resting end of the hover
		// blend.
		original_emission_color = base.renderer.material.GetColor("_Emission");
	}

	/// <summary>
	/// Coroutine that turns the piece's yaw toward the slot's and moves it horizontally onto the
	/// slot, then finalizes the landing. Duration is the yaw gap divided by
	/// land_to_slot_dokrutka_speed; with no yaw gap it is the distance over that speed, divided by
	/// 10. For example, a 90 degree gap at speed 180 takes 0.5 s.
	/// </summary>
	private IEnumerator EulerAngleDokrutka(Vector3 start_euler, Vector3 target_euler, Transform slot_transform, Vector3 start_pos, Vector3 end_pos)
	{
		// Keeps the piece's own height, so only x and z move toward the slot.
		end_pos.y = start_pos.y;
		bool travel = true;
		float delta = Mathf.Abs(Mathf.DeltaAngle(target_euler.y, start_euler.y));
		if (delta == 0f)
		{
			travel = false;
		}
		float time = delta / MailManager.I.land_to_slot_dokrutka_speed;
		if (!travel)
		{
			delta = Vector3.Distance(start_pos, end_pos);
			time = delta / MailManager.I.land_to_slot_dokrutka_speed / 10f;
		}
		Vector3 euler = base.transform.eulerAngles;
		float t = 0f;
		while (t <= time)
		{
			float factor = t / time;
			if (travel)
			{
				float y = Mathf.LerpAngle(start_euler.y, target_euler.y, factor);
				euler = new Vector3(base.transform.eulerAngles.x, y, base.transform.eulerAngles.z);
				base.transform.eulerAngles = euler;
			}
			base.transform.position = Vector3.Lerp(start_pos, end_pos, factor);
			yield return null;
			t += Time.deltaTime;
		}
		// The loop's last frame can stop short of factor 1, so the end values are applied
		// explicitly.
		euler.y = Mathf.LerpAngle(start_euler.y, target_euler.y, 1f);
		base.transform.eulerAngles = euler;
		base.transform.position = Vector3.Lerp(start_pos, end_pos, 1f);
		// The landing is finalized here: slot effect, sound, original colored texture, shadow
		// object destroyed, and the piece reparented to the slot's parent.
		slot_transform.SendMessage("PlayLandFx");
		SoundControl.I.PlaySound("hidden_correct", Vector3.zero, null);
		base.renderer.material.mainTexture = tx_original;
		UnityEngine.Object.Destroy(shadow_controller.shadow_transform.gameObject);
		base.transform.parent = slot_transform.parent;
		yield break;
	}

	/// <summary>
	/// Called by the slot through SendMessage with the slot transform, and ignored unless selected.
	/// Sets landed at once so other handlers stop, starts the landing animation, and removes the
	/// collider and rotator children so the piece can no longer be picked up.
	/// </summary>
	public void LandToSlot(Transform t)
	{
		if (!selected)
		{
			return;
		}
		landed = true;
		selected = false;
		float y = t.eulerAngles.y;
		// Only the y angle of this target is interpolated by EulerAngleDokrutka.
		Vector3 target_euler = new Vector3(270f, y, 0f);
		// Shrinks the piece back if a drag is still active.
		if (MailManager.I.is_dragging)
		{
			PushDown();
		}
		StartCoroutine(EulerAngleDokrutka(base.transform.eulerAngles, target_euler, t, base.transform.position, t.position));
		base.transform.parent = t.parent;
		// Marks the slot as filled so its StartListening refuses further pieces.
		t.gameObject.SendMessage("MakeNonEmpty", SendMessageOptions.DontRequireReceiver);
		Color color = oreol.renderer.material.color;
		color.a = 0f;
		oreol.renderer.material.color = color;
		UnityEngine.Object.Destroy(base.collider);
		Transform transform = base.transform.Find("marka_rotator");
		if (transform != null)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		Transform transform2 = base.transform.Find("postcode_rotator");
		if (transform2 != null)
		{
			UnityEngine.Object.Destroy(transform2.gameObject);
		}
	}

	/// <summary>
	/// Runs drag_alpha_lerper upward; Update maps it to a larger scale and a longer shadow offset.
	/// </summary>
	private void PushUp()
	{
		drag_alpha_lerper.direction = 1;
		drag_alpha_lerper.isLerping = true;
		SoundControl.I.PlaySound("button_press", Vector3.zero, null);
	}

	private void PushDown()
	{
		drag_alpha_lerper.direction = -1;
		drag_alpha_lerper.isLerping = true;
		SoundControl.I.PlaySound("button_press", Vector3.zero, null);
	}

	private void DeselectPuzzlePiece()
	{
		if (selected)
		{
			selected = false;
		}
	}

	/// <summary>
	/// A press on the piece's own collider selects it, and CheckArrows decides which way horizontal
	/// mouse motion turns it.
	/// </summary>
	private void OnMouseDown()
	{
		if (!landed)
		{
			if (!MailManager.I.mouse_over_gui)
			{
				selected = true;
				CheckArrows();
			}
		}
	}

	private void Deparent()
	{
		if (landed)
		{
			return;
		}
		base.transform.parent = null;
		shadow_controller.ShowShadow2();
	}

	/// <summary>
	/// Each frame it refreshes the outline points, plays any slide-off, holds a dragged piece at a
	/// fixed height, applies the active lerpers and handles the mouse-button release.
	/// </summary>
	private void Update()
	{
		GetRays();
		if (fly_away_from_konvert && !landed)
		{
			float num = konvert_logic_to_fly_away_from.GetRotateFactor();
			if (konvert_logic_to_fly_away_from.face_up)
			{
				// A change of 0.5 or more between frames is treated as a jump and the previous
				// factor is kept; for example, 0.3 followed by 0.9 stays at 0.3.
				if (Mathf.Abs(num - old_factor) < 0.5f)
				{
					old_factor = num;
				}
				else
				{
					num = old_factor;
				}
				// Above 0.95 the position is left as is; below it, the curve maps the factor onto
				// the path.
				if (num <= 0.95f)
				{
					// Parented pieces move in local coordinates, matching how CheckMarkaPosition
					// chose the endpoints.
					if (base.transform.parent == null)
					{
						base.transform.position = Vector3.Lerp(start_marka_position, end_marka_position, MailManager.I.konvert_markaslideoff_curve.Evaluate(num));
					}
					else
					{
						base.transform.localPosition = Vector3.Lerp(start_marka_position, end_marka_position, MailManager.I.konvert_markaslideoff_curve.Evaluate(num));
					}
				}
				if (konvert_logic_to_fly_away_from.finished_rotating)
				{
					fly_away_from_konvert = false;
					passed_middle_rotation = false;
					old_factor = 0f;
				}
			}
		}
		if (is_dragging)
		{
			// A dragged piece is held at height 2250; a ray from height 2500 straight down finds
			// the first Konvert in the hit array and records its height.
			Vector3 position = base.transform.position;
			position.y = 2500f;
			Vector3 position2 = base.transform.position;
			position2.y = 2250f;
			base.transform.position = position2;
			RaycastHit[] array = Physics.RaycastAll(new Ray(position, -Vector3.up), 6000f);
			if (array != null && array.Length > 0)
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].transform.gameObject.name.Contains("Konvert"))
					{
						last_kovert_y = array[i].point.y + konvert_height_half;
						break;
					}
				}
			}
		}
		if (oreol_alpha_lerper.isLerping)
		{
			SetOreolAlpha(MailManager.I.dragobject_oreol_alpha_curve.Evaluate(oreol_alpha_lerper.currentFloat));
		}
		if (drag_alpha_lerper.isLerping)
		{
			float f = MailManager.I.dragobject_scale_curve.Evaluate(drag_alpha_lerper.currentFloat);
			// Scale grows from original_marka_scale by drag_object_scale_k times the curve value;
			// for example, k = 0.2 with a curve value of 1 gives 1.2 times the original.
			base.transform.localScale = original_marka_scale + original_marka_scale * MailManager.I.drag_object_scale_k * f;
			float t = MailManager.I.dragobject_shadow_offset_curve.Evaluate(drag_alpha_lerper.currentFloat);
			shadow_controller.current_offset = shadow_controller.shadow_offset * t;
			UpdateShadow();
		}
		if (emission_hover_lerper.isLerping)
		{
			Color color = Color.Lerp(original_emission_color, MailManager.I.dragobject_emission_hover_color, emission_hover_lerper.currentFloat);
			base.renderer.material.SetColor("_Emission", color);
		}
		// Releasing the button ends the drag and drops the piece to height 15.
		if (!Input.GetMouseButton(0) && is_dragging)
		{
			is_dragging = false;
			Vector3 position3 = base.transform.position;
			position3.y = 15f;
			base.transform.position = position3;
		}
		if (selected)
		{
			if (!Input.GetMouseButton(0))
			{
				selected = false;
				is_dragging = false;
				if (!landed)
				{
					// A release after rotating returns here, skipping the push-down, the hover
					// blend and this frame's UpdateShadow.
					if (MailManager.I.is_dragrotating)
					{
						return;
					}
					if (base.transform.parent != null && !base.transform.parent.name.Contains("Konvert"))
					{
						PushDown();
					}
					PushDown();
					emission_hover_lerper.direction = 1;
					emission_hover_lerper.isLerping = true;
				}
				else
				{
					HideOreol();
				}
			}
			// Keeps the shadow under the piece every frame while it is selected.
			UpdateShadow();
		}
	}

	/// <summary>
	/// Places the shadow at the piece position plus current_offset, flattened to y = -200, with the
	/// piece's rotation; does nothing if the controller or its shadow is missing.
	/// </summary>
	private void UpdateShadow()
	{
		if (!(shadow_controller == null) && !(shadow_controller.shadow_transform == null))
		{
			Vector3 position = base.transform.position + shadow_controller.current_offset;
			position.y = -200f;
			shadow_controller.shadow_transform.position = position;
			shadow_controller.shadow_transform.eulerAngles = base.transform.eulerAngles;
		}
	}

	/// <summary>
	/// Changes only the alpha of the oreol color; skipped once landed, after LandToSlot has set it
	/// to 0.
	/// </summary>
	private void SetOreolAlpha(float alpha)
	{
		if (landed)
		{
			return;
		}
		Color color = oreol.renderer.material.color;
		color.a = alpha;
		oreol.renderer.material.color = color;
	}

	/// <summary>
	/// Skipped while any drag is active; otherwise asks MailManager to disable other pieces'
	/// arrows, cancels a pending hide and fades the oreol in at the normal speed.
	/// </summary>
	private void SlowShowOreol()
	{
		if (!MailManager.I.is_dragging)
		{
			MailManager.I.DisableAllOtherArrowsExceptMe(base.transform);
			is_going_to_hide = false;
			oreol_alpha_lerper.lerpTime = original_oreol_alpha_lerper_time;
			oreol_alpha_lerper.direction = 1;
			oreol_alpha_lerper.isLerping = true;
		}
	}

	/// <summary>
	/// Resets the oreol lerper to 0 and keeps it running downward, so Update evaluates the oreol
	/// curve from 0.
	/// </summary>
	private void DisableArrows()
	{
		oreol_alpha_lerper.isLerping = true;
		oreol_alpha_lerper.direction = -1;
		oreol_alpha_lerper.currentFloat = 0f;
	}

	/// <summary>
	/// Ignored once landed or while this piece is dragged. time_modifier scales the normal fade
	/// time; for example, 0.5 halves it.
	/// </summary>
	private void SlowHideOreol(float time_modifier = 1f)
	{
		if (landed)
		{
			return;
		}
		if (is_dragging)
		{
			return;
		}
		oreol_alpha_lerper.lerpTime = original_oreol_alpha_lerper_time * time_modifier;
		oreol_alpha_lerper.isLerping = true;
		oreol_alpha_lerper.direction = -1;
	}

	private void HideOreol()
	{
		arrows_hover_counter = 0f;
		StartCoroutine("HideOreolCor");
	}

	private void Parent(Transform p)
	{
		base.transform.parent = p;
	}

	/// <summary>
	/// Waits one frame, then hover_delay seconds; if SlowShowOreol or a drag clears
	/// is_going_to_hide in the meantime, the hide is cancelled.
	/// </summary>
	private IEnumerator HideOreolCor()
	{
		yield return null;
		is_going_to_hide = true;
		float t = 0f;
		while (t < MailManager.I.hover_delay)
		{
			if (!is_going_to_hide)
			{
				yield break;
			}
			yield return null;
			t += Time.deltaTime;
		}
		SlowHideOreol();
		yield break;
	}

	/// <summary>
	/// Starts the emission hover blend unless a drag-rotate, a drag or a Konvert rotation is in
	/// progress.
	/// </summary>
	private void OnMouseEnterFromTransponderTemp()
	{
		if (MailManager.I.is_dragrotating)
		{
			return;
		}
		if (MailManager.I.is_dragging)
		{
			return;
		}
		if (MailManager.I.IsAnyKonvertRotating())
		{
			return;
		}
		emission_hover_lerper.direction = 1;
		emission_hover_lerper.isLerping = true;
	}

	private void OnMouseOver()
	{
		if (MailManager.I.IsAnyKonvertRotating())
		{
			return;
		}
		Arrows();
	}

	/// <summary>
	/// Adds frame time to the hover counter; with arrows_starthover_delay at 0.5 and 60 fps, the
	/// oreol starts fading in on about the 31st hovered frame.
	/// </summary>
	private void Arrows()
	{
		if (MailManager.I.is_dragrotating)
		{
			return;
		}
		arrows_hover_counter += Time.deltaTime;
		if (arrows_hover_counter > MailManager.I.arrows_starthover_delay)
		{
			SlowShowOreol();
		}
	}

	private void OnMouseOverFromTransponder()
	{
		if (MailManager.I.IsAnyKonvertRotating())
		{
			return;
		}
		Arrows();
		if (!is_dragging)
		{
			OnMouseEnterFromTransponderTemp();
		}
	}

	private void OnMouseExitFromTransponder()
	{
		emission_hover_lerper.direction = -1;
		emission_hover_lerper.isLerping = true;
	}

	/// <summary>
	/// Compares the cursor's world point, 5 units from the camera, with the piece's up axis:
	/// arrows_mode_above is true when the cursor lies on the up side. orientation_mode_normal is
	/// false when the yaw is below 90 or above 270 degrees. OnMouseDrag flips the rotation sign
	/// once for each false flag.
	/// </summary>
	private void CheckArrows()
	{
		Vector3 up = base.transform.up;
		Vector3 vector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5f)) - base.transform.position;
		vector.y = up.y;
		float num = Vector3.Dot(up.normalized, vector.normalized);
		arrows_mode_above = (num >= 0f);
		orientation_mode_normal = true;
		if (base.transform.eulerAngles.y < 90f || base.transform.eulerAngles.y > 270f)
		{
			orientation_mode_normal = false;
		}
	}

	/// <summary>
	/// Rotates a selected piece about its local z axis by piece_rotate_speed times the horizontal
	/// mouse axis, scaled by 10 and frame time, and turns its shadow by the same amount.
	/// </summary>
	private void OnMouseDrag()
	{
		if (landed)
		{
			return;
		}
		if (selected)
		{
			float num = Input.GetAxis("Mouse X") * 10f * Time.deltaTime;
			if (!arrows_mode_above)
			{
				num *= -1f;
			}
			if (!orientation_mode_normal)
			{
				num *= -1f;
			}
			float num2 = MailManager.I.piece_rotate_speed * num;
			base.transform.Rotate(0f, 0f, num2);
			shadow_controller.shadow_transform.Rotate(0f, 0f, num2);
			SlowShowOreol();
		}
		// Set even when the piece is not selected; OnMouseDragFromTransponder clears it.
		MailManager.I.is_dragrotating = true;
	}

	private void InitTargets(GameObject[] gos)
	{
		targets = gos;
	}

	private void OnMouseDragFromTransponder()
	{
		if (landed)
		{
			return;
		}
		if (MailManager.I.IsAnyKonvertRotating())
		{
			return;
		}
		// The cursor is converted to viewport fractions and clamped, so the piece stops, for
		// example, 5% from the left edge or 20% up from the bottom.
		Vector2 vector = new Vector2(Input.mousePosition.x / (float)Screen.width, Input.mousePosition.y / (float)Screen.height);
		vector.y = Mathf.Clamp(vector.y, lower_limit, upper_limit);
		vector.x = Mathf.Clamp(vector.x, left_limit, right_limit);
		if (selected)
		{
			Vector3 vector2 = Camera.main.ScreenToWorldPoint(new Vector3(vector.x * (float)Screen.width, vector.y * (float)Screen.height, Camera.main.transform.position.y - puzzle_piece_y));
			// Subtracting click_position keeps the offset from the original press.
			base.transform.position = vector2 - click_position;
		}
		// Switches the shared mode from rotating to dragging.
		MailManager.I.is_dragrotating = false;
		MailManager.I.is_dragging = true;
		is_dragging = true;
		is_going_to_hide = false;
		SlowHideOreol(0.5f);
	}

	/// <summary>
	/// A transponder press is skipped once landed, while over the GUI, or while a Konvert rotates.
	/// Otherwise the slot at targets[1] is told to deselect and to start listening for this piece,
	/// PushUp enlarges the piece, and the grip offset is recorded.
	/// </summary>
	private void OnMouseDownFromTransponder()
	{
		if (landed)
		{
			return;
		}
		if (MailManager.I.mouse_over_gui)
		{
			return;
		}
		if (MailManager.I.IsAnyKonvertRotating())
		{
			return;
		}
		targets[1].SendMessage("DeselectPuzzlePiece", SendMessageOptions.DontRequireReceiver);
		targets[1].GetComponent<MailMinigameGenericSlotLogic>().StartListening(base.transform);
		PushUp();
		selected = true;
		click_position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.y - puzzle_piece_y));
		click_position -= base.transform.position;
	}
}
