using UnityEngine;

public static class MathHelper
{
	/// <summary>
	/// Wraps value into min..max with max excluded, so one below min gives max - 1.
	/// </summary>
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min;
		return ((value - min) % range + range) % range + min;
	}
	
	/// <summary>
	/// The fractional part, in 0..1: -0.25 gives 0.75.
	/// </summary>
	public static float Wrap01(float value)
	{
		return value - Mathf.Floor(value);
	}
	
	public static float DistanceSquared(Vector3 a, Vector3 b)
	{
		return Vector3.Dot(a - b, a - b);
	}
	
	public static bool IsInClosedRange(float value, float min, float max)
	{
		return value >= min && value <= max;
	}
	
	public static T Choose<T>(T[] choices)
	{
		return choices[Random.Range(0, choices.Length)];
	}
}
