/*
 * Drives a bulb's fill gauge: callers change a target mana value, Update moves the shown value
 * toward it at 20 units per second, and the shown value is mapped onto the child AnimatedTexture's
 * y_offset. GetMana reports the target, so a gain that is still animating already counts.
 */
using UnityEngine;

public class BulbWithMagic : MonoBehaviour {
	
	private float currValue;
	private float targetValue;
	private bool updating;
	private AnimatedTexture at;
	public Vector3 position = new Vector3();
	
	private void Start () {
		at = (AnimatedTexture)transform.GetComponentInChildren(typeof(AnimatedTexture));
		position = transform.position;
		float percent = currValue * 100 / 100;
		// Maps 0..100 linearly onto -22..32: 0 gives -22, 50 gives 5 (0.5 * 54 - 22), and 100
		// gives 32.
		at.y_offset = (int)((percent / 100) * (76-22) - 22);
	}
	
	public void AddMana(float value) {
		targetValue += value;
		updating = true;
		if (currValue > 100)
			currValue = 100;
		float percent = currValue * 100 / 100;
		at.y_offset = (int)((percent / 100) * (76-22) - 22);
	}
	
	public void DecMana(float value) {
		targetValue -= value;
		updating = true;
		if (currValue < 0)
			currValue = 0;
		float percent = currValue * 100 / 100;
		at.y_offset = (int)((percent / 100) * (76-22) - 22);
	}
	
	public void SetMana(float value) {
		targetValue = value;
		updating = true;
		if (currValue < 0)
			currValue = 0;
		if (currValue > 100)
			currValue = 100;
		float percent = currValue * 100 / 100;
		at.y_offset = (int)((percent / 100) * (76-22) - 22);
	}
	
	public float GetMana() {
		return targetValue;
	}
	
	private void Update () {
		if (!updating)
			return;
		
		if (currValue < targetValue) {
			currValue += Time.deltaTime * 20;
		} else if (currValue > targetValue) {
			currValue -= Time.deltaTime * 20;
		} else {
			updating = false;
			currValue = targetValue;
		}
		
		// The animation ends once both values share an integer part; moving from 0 toward a target
		// of 20 takes about one second.
		if ((int)currValue == (int)targetValue) { // floats are weird =)
			updating = false;
		}
		
		float percent = currValue * 100 / 100;
		at.y_offset = (int)((percent / 100) * (76-22) - 22);
	}
}
