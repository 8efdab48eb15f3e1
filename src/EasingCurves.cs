/// <summary>
/// Easing function chosen by EaseType: maps value 0..1 onto start..end, reaching start at 0 and
/// end at 1.
/// </summary>
public static class EasingCurves
{
	public enum EaseType
	{
		linear
	}

	public delegate float EasingCurveFunction(float start, float end, float value);

	public static EasingCurveFunction GetEasingFunction(EaseType type)
	{
		return linear;
	}

	static float linear(float start, float end, float value)
	{
		return start + (end - start) * value;
	}
}
