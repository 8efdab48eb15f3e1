/*
 * Moves this object toward GladeLogic.follow_position each physics step and lends it the physics
 * of the object being dragged. Whenever the static glade_object changes, the Rigidbody and
 * CapsuleCollider taken from the previous object are rebuilt on it and removed here. Those of the
 * new object are then copied here and removed from it. The static raskolbas flag reports whether
 * the last step turned the follower sharply back.
 */
using UnityEngine;

public class MouseFollow : MonoBehaviour 
{
	public float speed_coeff = 10;
	private GladeObject last_glade_object;
	private bool have_rigid_body;
	private bool have_collider;
	
	public float raskolbas_dist = 15;
	
	/// <summary>
	/// Static copies shared across instances; s_raskolbas_dist is refreshed from raskolbas_dist in
	/// Start.
	/// </summary>
	public static bool raskolbas;
	public static float s_raskolbas_dist;
	
	public bool only_follow;


	public static GladeObject glade_object = null;
	
	// Use this for initialization
	void Start () 
	{
		s_raskolbas_dist = raskolbas_dist;
	}
	
	Vector3 last_transform_position_for_drag;
	
	void FixedUpdate () 
	{
		// only_follow snaps straight to the target and skips all physics hand-over.
		if (only_follow)
		{
			transform.position = GladeLogic.follow_position;
			return;
		}
		if (last_glade_object != glade_object)
		{
			Debug.Log(" " + glade_object);
			
			if (rigidbody != null)
			{
				if (have_rigid_body)
				{
					// Mass is divided by 5 on return and multiplied by 5 on pickup, so a round
					// trip restores it: 2 becomes 10 here and 2 again on the object.
					have_rigid_body = false;
					last_glade_object.gameObject.AddComponent("Rigidbody");
					last_glade_object.rigidbody.mass = rigidbody.mass / 5;
					last_glade_object.rigidbody.drag = rigidbody.drag;
					last_glade_object.rigidbody.angularDrag = rigidbody.angularDrag;
					last_glade_object.rigidbody.useGravity = rigidbody.useGravity;
					last_glade_object.rigidbody.isKinematic = rigidbody.isKinematic;
					last_glade_object.rigidbody.interpolation = rigidbody.interpolation;
					last_glade_object.rigidbody.freezeRotation = rigidbody.freezeRotation;
					last_glade_object.rigidbody.collisionDetectionMode = rigidbody.collisionDetectionMode;
				}
				// Removed immediately rather than at frame end, so a Rigidbody can be added here
				// again below in the same step.
				DestroyImmediate(rigidbody);
			}
			
			if (collider != null)
			{
				if (have_collider)
				{
					have_collider = false;
					// Only a CapsuleCollider is taken on pickup and handed back.
					CapsuleCollider c = last_glade_object.gameObject.AddComponent("CapsuleCollider") as CapsuleCollider;
					CapsuleCollider old = GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
					c.material = old.material;
					c.isTrigger = old.isTrigger;
					c.radius = old.radius;
					c.height = old.height;
					c.direction = old.direction;
					c.center = old.center;
				}
				Destroy(collider);
			}
			
			// Recorded before the new pickup, so the next change knows where to return the
			// components.
			last_glade_object = glade_object;
			
			if (glade_object != null)
			{
				if (glade_object.rigidbody != null)
				{
					gameObject.AddComponent("Rigidbody");
					rigidbody.mass = glade_object.rigidbody.mass * 5;
					rigidbody.drag = glade_object.rigidbody.drag;
					rigidbody.angularDrag = glade_object.rigidbody.angularDrag;
					rigidbody.useGravity = glade_object.rigidbody.useGravity;
					rigidbody.isKinematic = glade_object.rigidbody.isKinematic;
					rigidbody.interpolation = glade_object.rigidbody.interpolation;
					rigidbody.freezeRotation = glade_object.rigidbody.freezeRotation;
					rigidbody.collisionDetectionMode = glade_object.rigidbody.collisionDetectionMode;
				
					Destroy(glade_object.rigidbody);
					have_rigid_body = true;
				}
				else
				{
					have_rigid_body = false;
				}
			
				CapsuleCollider c = glade_object.GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
				if (c != null)
				{
					CapsuleCollider c2 = (CapsuleCollider)gameObject.AddComponent("CapsuleCollider");
					c2.material = c.material;
					c2.isTrigger = c.isTrigger;
					c2.radius = c.radius;
					c2.height = c.height;
					c2.direction = c.direction;
					c2.center = c.center;
					Destroy(c);
					have_collider = true;
				}
				else
				{
					have_collider = false;
				}
			}
		}
		if (glade_object != null)
		{
			Vector3 v3 = Vector3.Lerp(transform.position, GladeLogic.follow_position, Level.game_delta_time * speed_coeff);
			// The position equals the value stored at the end of the last step unless something
			// else, such as the borrowed Rigidbody, moved it in between; only then are the two
			// directions compared.
			if (transform.position != last_transform_position_for_drag)
			{
				float angle = Vector3.Angle(transform.position - last_transform_position_for_drag, v3 - transform.position);
				
				// Example: if the object was pushed left since the last step while the target lies
				// to the right, the angle is about 180 degrees and raskolbas is set.
				if (angle > 150)
				{
					raskolbas = true;
				}
				else
				{
					raskolbas = false;
				}
			}
		}
		// The Lerp factor is game_delta_time times speed_coeff; 0.02 times 10 closes 20 percent of
		// the gap per step, and a factor of 1 or more snaps to the target.
		transform.position = Vector3.Lerp(transform.position, GladeLogic.follow_position, Level.game_delta_time * speed_coeff);
		last_transform_position_for_drag = transform.position;
	}
}
