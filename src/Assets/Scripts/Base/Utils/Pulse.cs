using UnityEngine;

public enum PulseType
{
	SINE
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

	// Position 0..1 in the cycle: a sine ping-pong goes smoothly from 0 to 1 and back in one period.
	public static float Evaluate(float time, float period, PulseType type, PulseMode mode)
	{
		float t = (period > 0.0f) ? Mathf.PingPong(2.0f * time / period, 1.0f) : 1.0f;
		return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
	}
}
