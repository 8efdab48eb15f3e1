/*
 * Drives a clickable hint button built from child parts found by name: mouse events switch between
 * normal, hover and pressed looks, and a release while enabled runs Work. Work notifies every
 * MessageSender, plays the use sound, disables the button, drains and then refills the cut
 * indicator over timeToWait seconds, and re-enables it. Update applies both Lerpers each frame
 * and, while enabled, starts a Shake every timeBetweenShaking seconds. ShutDown halts this by
 * disabling the button and stopping its coroutines.
 */
using UnityEngine;
using System.Collections;

public class HelpButton : MonoBehaviour {
	#region Internal
	enum ButtonState{
		Normal,
		Hover,
		Enabled,
		Disabled,
		Pressed
	}
	
	/// <summary>
	/// Child parts looked up by name in Start; SwitchState toggles their renderers and the fx
	/// emitter.
	/// </summary>
	private Transform normal;
	private Transform hover;
	private Transform pressed;
	private Transform effect;
	private Transform cut;
	/// <summary>
	/// hoverLerper's currentFloat blends the hover sprite between transparent and its original
	/// color; fillLerper's positions cut between empty and full.
	/// </summary>
	Lerper hoverLerper = new Lerper();
	Lerper fillLerper = new Lerper();
	#endregion
	
	public float timeToWait = 10.0f;
	public float hoverTime = 1.0f;
	
	/// <summary>
	/// Set while the button is held, so enter and exit events don't replace the pressed look.
	/// </summary>
	private bool lmb_pressed;
	private bool isEnabled = true;
	
	public MessageSender[] messages;
	
	Color hoverColor, unhoverColor;
	
	public Transform fullEffect;
	public Transform clickEffect;
	public float full, empty;
	
	public float shakeTime = 0.5f;
	public Vector2 shakeAmplitude = new Vector2(10, 10);
	/// <summary>
	/// Seconds counted toward the next Shake; it grows only while enabled and resets when a shake
	/// starts.
	/// </summary>
	private float shakeWait = 0;
	public float timeBetweenShaking = 10;
	
	public static SoundControl soundCtrl;
	public string shakeSound = "hint";
	public string useSound =  "magic_button_shake";
	
	void Start () {
		normal = transform.Find("N");
		hover = transform.Find("H");
		pressed = transform.Find("P");
		effect = transform.Find("fx");
		cut = transform.Find("cut");
		
		if(isEnabled)
			SwitchState(ButtonState.Enabled);
		else
			SwitchState(ButtonState.Disabled);
		
		// unhoverColor is the hover sprite's color with alpha 0, the fully faded end of the hover
		// blend.
		unhoverColor = hoverColor = hover.renderer.material.color;
		unhoverColor.a = 0;
		
		hoverLerper.lerpTime = hoverTime;
		
		soundCtrl = GameObject.Find("Music").GetComponent<SoundControl>();
	}
	
	void OnMouseEnter(){
		if(isEnabled){
			if(lmb_pressed == false)
				SwitchState(ButtonState.Hover);
		}
	}
	void OnMouseExit(){
		if(lmb_pressed == false){
		if(isEnabled)
			SwitchState(ButtonState.Enabled);
		else
			SwitchState(ButtonState.Disabled);
		}
	}
	void OnMouseDown(){
		lmb_pressed = true;
		if(isEnabled)
			SwitchState(ButtonState.Pressed);
	}
	void OnMouseUp(){
		lmb_pressed = false;
		if(isEnabled){
				// StartCoroutine runs Work up to its first yield at once, so Work has already
				// disabled the button and the check below picks Disabled.
				StartCoroutine("Work");
			if(isEnabled)
				SwitchState(ButtonState.Hover);
			else
				SwitchState(ButtonState.Disabled);
		}
	}
	
	void SwitchState(ButtonState state){
		switch(state){
		case ButtonState.Enabled:
		hoverLerper.direction = -1;
		hoverLerper.isLerping = true;
			
		isEnabled = true;
		normal.renderer.enabled = true;
		hover.renderer.enabled = true;
		pressed.renderer.enabled = false;
		effect.particleEmitter.emit = true;
			break;
		case ButtonState.Disabled:
		hoverLerper.direction = -1;
		hoverLerper.isLerping = true;
		isEnabled = false;
		normal.renderer.enabled = true;
		hover.renderer.enabled = false;
		pressed.renderer.enabled = false;
		effect.particleEmitter.emit = false;
			break;
			case ButtonState.Hover:
		hoverLerper.direction = 1;
		hoverLerper.isLerping = true;
		normal.renderer.enabled = true;
		hover.renderer.enabled = true;
		pressed.renderer.enabled = false;
			break;
			case ButtonState.Pressed:
		normal.renderer.enabled = false;
		hover.renderer.enabled = false;
		pressed.renderer.enabled = true;
			break;
		}
	}
	
	/// <summary>
	/// Example with timeToWait 10: cut drops from full to empty in 0.3 s, refills over 10 s, and
	/// the button is usable again 10.3 s after the click.
	/// </summary>
	IEnumerator Work(){
		for(int i = 0; i < messages.Length; ++i)
			messages[i].SendMessage();
		
		Instantiate(clickEffect, transform.position, Quaternion.identity);
		soundCtrl.PlaySound(useSound, transform.position, null);
		
		SwitchState(ButtonState.Disabled);
		fillLerper.lerpTime = 0.3f;
		fillLerper.currentFloat = 1;
		fillLerper.direction = -1;
		fillLerper.isLerping = true;
		yield return new WaitForSeconds(0.3f);
		fillLerper.lerpTime = timeToWait;
		fillLerper.currentFloat = 0;
		fillLerper.direction = 1;
		fillLerper.isLerping = true;
		yield return new WaitForSeconds(timeToWait);
		Instantiate(fullEffect, transform.position, Quaternion.identity);
		SwitchState(ButtonState.Enabled);
	}
	
	IEnumerator Shake(){
		soundCtrl.PlaySound("magic_button_full", transform.position, null);
		Vector3 saveCamPos = transform.position;
		float t = 0;
		while(t < shakeTime){
			// Offsets are random in [0, amplitude] on x and y only; frames with zero deltaTime,
			// such as a paused game, leave the position alone.
			if(Time.deltaTime != 0)transform.position = saveCamPos + new Vector3(Random.Range(0, shakeAmplitude.x), UnityEngine.Random.Range(0, shakeAmplitude.y), 0);
			yield return null;
			t += Time.deltaTime;
		}
		transform.position = saveCamPos;
	}
	
	void Update () {
		if(hoverLerper.isLerping)
			hover.renderer.material.color = Color.Lerp(unhoverColor, hoverColor, hoverLerper.currentFloat);
		if(fillLerper.isLerping)
			cut.localPosition = new Vector3(cut.localPosition.x, Mathf.Lerp(empty, full, fillLerper.currentFloat), cut.localPosition.z);
		
		if(isEnabled)
		{
			shakeWait += Time.deltaTime;
			if(shakeWait >= timeBetweenShaking)
			{
				shakeWait = 0;
				StartCoroutine("Shake");
			}
		}
	}
	
	public void ShutDown(){
		isEnabled = false;
		StopAllCoroutines();
	}
}
