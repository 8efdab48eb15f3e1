/*
 * Draws the CircleButtonStyle on this object on each GUI pass, with GUI.enabled turned off.
 */
using UnityEngine;

public class CircleGUITest : MonoBehaviour 
{
	private CircleButtonStyle buttons;
	
	void Start()
	{
		buttons = base.gameObject.GetComponent(typeof(CircleButtonStyle)) as CircleButtonStyle;
	}
	
	void OnGUI()
	{
		GUI.enabled = false;
		buttons.CircleButtonOnGUI();
	}
}
