/*
 * On Start, plays one named legacy Animation clip at a fixed speed. By default the speed is -1 and
 * playback starts from the clip's end, so the clip runs backwards.
 */
using UnityEngine;

public class AnimationPlayBack : MonoBehaviour
{
	[SerializeField] float speed = -1;
	[SerializeField] bool start_from_end = true;
	[SerializeField] string animation_name = "Take 001";

	void Start ()
	{
		if (start_from_end)
		{
			GetComponent<Animation>()[animation_name].time = GetComponent<Animation>()[animation_name].length;
		}
		GetComponent<Animation>()[animation_name].speed = speed;
		GetComponent<Animation>().Play(animation_name);
	}
}
