using UnityEngine;

/// <summary>
/// Easing functions chosen by EaseType: each maps value 0..1 onto start..end, reaching start at 0
/// and end at 1.
/// </summary>
public static class EasingCurves
{
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInSine, easeOutSine, easeInOutSine
	}

	public delegate float EasingCurveFunction(float start, float end, float value);

	public static EasingCurveFunction GetEasingFunction(EaseType type)
	{
		switch (type)
		{
			case EaseType.easeInQuad: return easeInQuad;
			case EaseType.easeOutQuad: return easeOutQuad;
			case EaseType.easeInOutQuad: return easeInOutQuad;
			case EaseType.easeInCubic: return easeInCubic;
			case EaseType.easeOutCubic: return easeOutCubic;
			case EaseType.easeInOutCubic: return easeInOutCubic;
			case EaseType.easeInSine: return easeInSine;
			case EaseType.easeOutSine: return easeOutSine;
			case EaseType.easeInOutSine: return easeInOutSine;
			default: return linear;
		}
	}

	static float linear(float start, float end, float value)
	{
		return start + (end - start) * value;
	}

	static float easeInQuad(float start, float end, float value)
	{
		return start + (end - start) * value * value;
	}

	static float easeOutQuad(float start, float end, float value)
	{
		return start + (end - start) * value * (2f - value);
	}

	static float easeInOutQuad(float start, float end, float value)
	{
		float k = value < 0.5f ? 2f * value * value : 1f - 2f * (1f - value) * (1f - value);
		return start + (end - start) * k;
	}

	static float easeInCubic(float start, float end, float value)
	{
		return start + (end - start) * value * value * value;
	}

	static float easeOutCubic(float start, float end, float value)
	{
		float v = value - 1f;
		return start + (end - start) * (v * v * v + 1f);
	}

	static float easeInOutCubic(float start, float end, float value)
	{
		float v = 1f - value;
		float k = value < 0.5f ? 4f * value * value * value : 1f - 4f * v * v * v;
		return start + (end - start) * k;
	}

	static float easeInSine(float start, float end, float value)
	{
		return start + (end - start) * (1f - Mathf.Cos(value * Mathf.PI * 0.5f));
	}

	static float easeOutSine(float start, float end, float value)
	{
		return start + (end - start) * Mathf.Sin(value * Mathf.PI * 0.5f);
	}

	static float easeInOutSine(float start, float end, float value)
	{
		return start + (end - start) * 0.5f * (1f - Mathf.Cos(value * Mathf.PI));
	}
}
