/*
 * A clickable control that draws a GUI button in its rectangle and supplies the per-frame show and
 * hide steps that the base class runs.
 */
using UnityEngine;
using System.Collections;

public class UIButton:UIControl
{
	protected bool pressed;
	void Start () {	
		base.Start();
		if(ui_content == null)
			GenerateUIContent("shit");
	}
	
	void Update () {
		base.Update();
	}

	/// <summary>
	/// A null style logs a message and returns false without drawing. Otherwise the control's state
	/// is applied to GUI.enabled first.
	/// </summary>
	public bool ButtonOnGUI(GUIStyle ui_style)
	{
		if(ui_style == null)
		{
			Debug.Log("style not found");
			return false;
		}
		ControlOnGUI();
		pressed = GUI.Button(ui_rect,ui_content,ui_style);
		return pressed;
	}
	public bool ButtonOnGUI()
	{
		ControlOnGUI();
		pressed = GUI.Button(ui_rect,ui_content);
		if(pressed)
			return true;
		return false;
	}
	/// <summary>
	/// The base Update calls this once per frame while a show is pending. s grows by 10 per second,
	/// so the show ends after about 10 seconds. At that point it reactivates the control and clears
	/// func.
	/// </summary>
	public override IEnumerator Showing()
	{	
		if(s > 100)
		{
			Active = true;
			Debug.Log("Showing finished");
			func = null;
			s = 0;
			yield break;
		}

		Debug.Log("showing " + s);
		s = s + 10 * Time.deltaTime;
		yield return 0;
			
		
	}
	/// <summary>
	/// Mirrors Showing using h, and hides the control when it finishes.
	/// </summary>
	public override IEnumerator Hiding()
	{
		if(h > 100)
		{
			Visible = false;
			Debug.Log("Hiding finished");
			func = null;
			h = 0;
			yield break;
		}
		
		Debug.Log("hiding " + h);
		h = h + 10 * Time.deltaTime;
		yield return 0;
		
	}
}
