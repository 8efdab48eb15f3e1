/*
 * Shows a push hint that fades in, stays while Game keeps calling SetBlendDirection(1), then fades
 * out after timeBeforeFadeout and destroys itself at zero alpha. Rotate eases the yaw with a sine
 * curve, the short way round, in a time proportional to the angle at rotateSpeed.
 */
using UnityEngine;

public class PushArrow : MonoBehaviour
{
	float rotation;
	float currentAlpha;
	int blendDirection;
	float rotationStartTime, rotationFinalTime;
	float currentAngle;
	float timeBlendWasSet;

	public float blendSpeed = 0.2f;
	public float timeBeforeFadeout = 1.0f;
	public float rotateSpeed = 400; // rotation speed in degrees per second

	float finalAngle = -1;
	float startAngle = -1;

	void Start()
	{
		currentAlpha = 0.0f;
		blendDirection = 1;
	}

	void Update()
	{
	}

	void LateUpdate()
	{
		if (currentAngle != finalAngle)
		{
			if (rotationFinalTime > Time.timeSinceLevelLoad)
			{
				currentAngle = startAngle + (finalAngle - startAngle) * Mathf.Sin((Time.timeSinceLevelLoad - rotationStartTime) / (rotationFinalTime - rotationStartTime) * Mathf.PI / 2.0f);
			}
			else
				currentAngle = finalAngle;

			transform.rotation = Quaternion.Euler(270, currentAngle, 0);
		}

		if (blendDirection == 1)
			timeBlendWasSet = Time.timeSinceLevelLoad;

		if (blendDirection != 0)
		{
			// The full fade takes blendSpeed seconds: 0.2 s for alpha 0 to 1 by default.
			currentAlpha += Time.deltaTime / blendSpeed * blendDirection;

			if (currentAlpha > 1.0f)
			{
				currentAlpha = 1.0f;
				blendDirection = 0;
			}
			else if (currentAlpha < 0.0f)
			{
				currentAlpha = 0.0f;
				blendDirection = 0;
			}
		}

		renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, currentAlpha);

		// Start sets alpha 0 but with blend direction 1, and the first LateUpdate raises alpha
		// before this check, so new arrows survive.
		if (currentAlpha == 0.0f)
			Destroy(gameObject);

		if (Time.timeSinceLevelLoad - timeBlendWasSet > timeBeforeFadeout)
			blendDirection = -1;
	}

	public void SetColor(Color color)
	{
		renderer.material.color = new Color(color.r, color.g, color.b, currentAlpha);
	}

	public void SetBlendDirection(int blendDir)
	{
		blendDirection = blendDir;
	}

	public void SetLocation(int cell_x, int cell_z, float rotation_)
	{
		transform.position = Game.GetGameLogic().CellToPosition(cell_x, cell_z);
		rotation = rotation_;
		transform.rotation = Quaternion.Euler(270, rotation, 0);
		
		currentAngle = rotation_;
		startAngle = currentAngle;
		finalAngle = currentAngle;
	}

	public void GetLocation(out int cell_x, out int cell_z, out float rotation_)
	{
		Game.GetGameLogic().PositionToCell(transform.position, out cell_x, out cell_z);

		rotation_ = rotation;
	}

	public void ResetBlendWaitTime()
	{
		timeBlendWasSet = 0.0f;
	}

	public void Rotate(float angle)
	{
		if (angle != finalAngle)
		{
			finalAngle = angle;
			startAngle = currentAngle;
			// Takes the short way: current 0 and final 270 give 270 > 180, so start becomes 360
			// and the turn is 90 degrees, lasting 90/400 = 0.225 s.
			float virtualCurrentAngle = finalAngle - startAngle;

			if (virtualCurrentAngle > 180.0f)
				startAngle += 360.0f;
			if (virtualCurrentAngle < -180.0f)
				startAngle -= 360.0f;

			virtualCurrentAngle = finalAngle - startAngle;

			rotationStartTime = Time.timeSinceLevelLoad;
			rotationFinalTime = rotationStartTime + Mathf.Abs(virtualCurrentAngle / rotateSpeed);
		}
	}

	/// <summary>
	/// Returns the angle the latest rotation started from, not the interpolated currentAngle.
	/// </summary>
	public float GetCurrentAngle()
	{
		return startAngle;
	}

	public void SetCurrentAngle(float ang)
	{
		currentAngle = ang;
	}
}
