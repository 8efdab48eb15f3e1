/*
 * Holds one dialogue entry's numbers, position and flags. Both numbers start at -1.
 */
using UnityEngine;

public class DialogData  
{
	public int number = -1;
	public int logic_num = -1;
	
	public BaseObj.POINT position;
	
	public bool end_dialog_if;
	public bool end_game_dialog;
	
	private bool already_show;
	
	public bool AlreadyShow
	{
		get
		{
			return already_show;
		}
		set
		{
			already_show = value;
		}
	}
	
	void Start () 
	{
	}
}
