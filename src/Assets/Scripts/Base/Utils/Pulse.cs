using UnityEngine;

public enum PulseType
{
	SINE,
	QUADRATIC
}

public enum PulseMode
{
	PING_PONG
}

// Oscillates between two values, one cycle every period.
public static class Pulse
{
	public static Color Apply(Color from, Color to, float time, float period, PulseType type, PulseMode mode)
	{
		return from + (to - from) * Evaluate(time, period, type, mode);
	}

	public static Vector3 Apply(Vector3 from, Vector3 to, float time, float period, PulseType type, PulseMode mode)
	{
		return Vector3.LerpUnclamped(from, to, Evaluate(time, period, type, mode));
	}

	public static float Apply(float from, float to, float time, float period, PulseType type, PulseMode mode)
	{
		return from + (to - from) * Evaluate(time, period, type, mode);
	}

	// Position 0..1 in the cycle: a ping-pong goes smoothly from 0 to 1 and back in one period,
	// along a sine or a quadratic ease in and out.
	public static float Evaluate(float time, float period, PulseType type, PulseMode mode)
	{
		float t = (period > 0.0f) ? Mathf.PingPong(2.0f * time / period, 1.0f) : 1.0f;
		if (type == PulseType.QUADRATIC)
		{
			return Easing.Evaluate(t, 1.0f, EasingType.IN_OUT_QUADRATIC);
		}
		return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
	}
}
