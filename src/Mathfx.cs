using UnityEngine;

/// <summary>
/// Interpolation and geometry helpers that Mathf lacks.
/// </summary>
public static class Mathfx
{
	/// <summary>Smooth ease-in/ease-out from 0 to 1.</summary>
	public static float SmoothStep01(float t)
	{
		t = Mathf.Clamp01(t);
		return t * t * (3.0f - 2.0f * t);
	}

	/// <summary>Cubic curve from 0 to 1 that leaves 0 with slope startSlope and reaches 1 with slope endSlope.</summary>
	public static float Cerp01(float startSlope, float endSlope, float t)
	{
		t = Mathf.Clamp01(t);
		float t2 = t * t, t3 = t2 * t;
		return (t3 - 2.0f * t2 + t) * startSlope + (3.0f * t2 - 2.0f * t3) + (t3 - t2) * endSlope;
	}

	/// <summary>Springy interpolation that overshoots the end and settles on it.</summary>
	public static float MyBerp(float start, float end, float t)
	{
		t = Mathf.Clamp01(t);
		t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1.0f - t, 2.2f) + t) * (1.0f + 1.2f * (1.0f - t));
		return start + (end - start) * t;
	}

	/// <summary>Eases out: fast at the start, slow at the end.</summary>
	public static float Sinerp(float start, float end, float t)
	{
		return Mathf.Lerp(start, end, Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
	}

	public static float TriangleArea(Vector3 a, Vector3 b, Vector3 c)
	{
		return Vector3.Cross(b - a, c - a).magnitude * 0.5f;
	}

	/// <summary>Wraps value into [0, length), also for negative values.</summary>
	public static int Repeat(int value, int length)
	{
		return (value % length + length) % length;
	}

	/// <summary>Wraps an angle in degrees into [-180, 180).</summary>
	public static float NormalizeAngle(float degrees)
	{
		return Mathf.Repeat(degrees + 180.0f, 360.0f) - 180.0f;
	}
}
