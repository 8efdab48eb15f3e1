/*
 * A text control that adds nothing beyond the base control's behaviour.
 */
using UnityEngine;

public class UIText : UIControl {
	
	
	public UIText()
	{
	}
}
