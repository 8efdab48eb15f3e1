/*
 * Tracks a 0-to-1 progress value over lerpTime seconds. The value advances by frame time each time
 * it is read, so it should be read once per frame.
 */
using UnityEngine;

internal class Lerper
{
	private int _direction;
	private float _lerp_time;
	private bool _is_lerping;
	private float _current_float;
	float t;
	
	public int direction
	{
		get{return _direction;}
		set{_direction = value;}
	}

	public float lerpTime
	{
		get{return _lerp_time;}
		set{_lerp_time = value;}
	}
	
	public bool isLerping
	{
		get{return _is_lerping;}
		set{_is_lerping = value;}
	}
	
	public float currentFloat
	{
		get
		{
			if(_is_lerping)
			{
				// With lerpTime 2 and direction 1, one second of reads gives t 1 and a result of
				// 0.5. Direction -1 runs it back toward 0.
				t += Time.deltaTime * _direction;
				if(t>_lerp_time)
				{
					t = _lerp_time;
					_is_lerping = false;
				}
				if(t<0)
				{
					t = 0;
					_is_lerping = false;
				}
			}
			if(_lerp_time == 0)
				return 0;
			return t / _lerp_time;
		}
		
		set{t = value * lerpTime;
			
		}
	}
	
}
