/*
 * Turns a time through a duration into eased progress with Evaluate, and the Apply overloads blend
 * floats, vectors, rotations and colors by that progress. Evaluate clamps time to the duration
 * first, so every curve starts at 0 and ends at 1. Only the back curves leave 0..1 in between, and
 * the Apply overloads keep that overshoot because they blend unclamped.
 */
using UnityEngine;

public enum EasingType
{
	LINEAR,
	IN_QUADRATIC,
	OUT_QUADRATIC,
	IN_OUT_QUADRATIC,
	IN_CUBIC,
	OUT_CUBIC,
	IN_OUT_CUBIC,
	IN_BACK,
	OUT_BACK
}

// Interpolates from one value to another over a duration, shaped by an easing curve.
public static class Easing
{
	/// <summary>
	/// Scales how far IN_BACK dips below 0 and OUT_BACK rises above 1; a larger value gives a
	/// deeper swing.
	/// </summary>
	private const float BACK_OVERSHOOT = 1.70158f;

	public static float Apply(float from, float to, float time, float duration, EasingType type)
	{
		return from + (to - from) * Evaluate(time, duration, type);
	}

	public static Vector3 Apply(Vector3 from, Vector3 to, float time, float duration, EasingType type)
	{
		// The unclamped lerp lets a back curve's overshoot carry the vector past the endpoints
		// instead of stopping at them.
		return Vector3.LerpUnclamped(from, to, Evaluate(time, duration, type));
	}

	public static Quaternion Apply(Quaternion from, Quaternion to, float time, float duration, EasingType type)
	{
		return Quaternion.SlerpUnclamped(from, to, Evaluate(time, duration, type));
	}

	// The same, with the eased progress scaled by amount (1 for the whole way).
	public static float Apply(float from, float to, float time, float duration, EasingType type, float amount)
	{
		// For example, amount 0.5 with eased progress 0.8 moves 0.4 of the way from from to to.
		return from + (to - from) * Evaluate(time, duration, type) * amount;
	}

	public static Vector3 Apply(Vector3 from, Vector3 to, float time, float duration, EasingType type, float amount)
	{
		return Vector3.LerpUnclamped(from, to, Evaluate(time, duration, type) * amount);
	}

	public static Quaternion Apply(Quaternion from, Quaternion to, float time, float duration, EasingType type, float amount)
	{
		return Quaternion.SlerpUnclamped(from, to, Evaluate(time, duration, type) * amount);
	}

	public static Color Apply(Color from, Color to, float time, float duration, EasingType type)
	{
		// Color arithmetic is unclamped too, so a back curve can push channels outside 0..1.
		return from + (to - from) * Evaluate(time, duration, type);
	}

	// Progress 0..1 of the time through the duration, eased.
	public static float Evaluate(float time, float duration, EasingType type)
	{
		// A zero or negative duration counts as finished, so the curve returns its end value. For
		// example, time 0.5 with duration 2 gives t = 0.25, and IN_QUADRATIC then gives 0.0625.
		float t = (duration > 0.0f) ? Mathf.Clamp01(time / duration) : 1.0f;

		switch (type)
		{
			case EasingType.IN_QUADRATIC:
				return t * t;

			case EasingType.OUT_QUADRATIC:
				return 1.0f - (1.0f - t) * (1.0f - t);

			case EasingType.IN_OUT_QUADRATIC:
				// The two halves meet at t = 0.5, where both give 0.5, so the curve has no jump
				// there.
				return (t < 0.5f) ? 2.0f * t * t : 1.0f - 2.0f * (1.0f - t) * (1.0f - t);

			case EasingType.IN_CUBIC:
				return t * t * t;

			case EasingType.OUT_CUBIC:
				return 1.0f - Mathf.Pow(1.0f - t, 3.0f);

			case EasingType.IN_OUT_CUBIC:
				return (t < 0.5f) ? 4.0f * t * t * t : 1.0f - 4.0f * (1.0f - t) * (1.0f - t) * (1.0f - t);

			// Back: pulls back a little before setting off, or overshoots a little before settling.
			case EasingType.IN_BACK:
				// This is negative for t below about 0.63, which is the pull back, and it reaches
				// exactly 1 at t = 1.
				return t * t * ((BACK_OVERSHOOT + 1.0f) * t - BACK_OVERSHOOT);

			case EasingType.OUT_BACK:
				return 1.0f + (t - 1.0f) * (t - 1.0f) * ((BACK_OVERSHOOT + 1.0f) * (t - 1.0f) + BACK_OVERSHOOT);

			// LINEAR and any other value give the clamped progress unchanged.
			default:
				return t;
		}
	}
}
