/// <summary>
/// Easing curves in the usual form: t is the time so far, b the start value, c the change and d
/// the duration, so t = 0 gives b and t = d gives b + c.
/// </summary>
public static class Easing
{
	public static float Calculate(EaseType type, float t, float b, float c, float d)
	{
		switch (type)
		{
			case EaseType.EaseOutCubic:
				t = t / d - 1f;
				return c * (t * t * t + 1f) + b;
			default:
				return c * t / d + b;
		}
	}
}
