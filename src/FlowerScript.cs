/*
 * On start, sets the named animation clip's time to a random whole number from 0 to 99, on this
 * object while playing and on the first Animation found in children.
 */
using UnityEngine;

public class FlowerScript : MonoBehaviour
{
    public int flower_type;
    public string anim_name = "Take 001";
	
	void Start () 
	{
        if (animation != null && animation.isPlaying && animation[anim_name] != null)
        {
            animation[anim_name].time = Random.Range(0, 100);
        }
        	
		Animation anim_child = (Animation)GetComponentInChildren(typeof(Animation));
		if (anim_child != null && anim_child[anim_name] != null )
		{
			anim_child[anim_name].time = Random.Range(0, 100);		
		}
	}
}
