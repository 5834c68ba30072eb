using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class Randomx
{
	public static T Element<T>(IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>Fisher-Yates shuffle in place.</summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>Uniformly distributed point inside the triangle abc.</summary>
	public static Vector3 PointInTriangle(Vector3 a, Vector3 b, Vector3 c)
	{
		float u = Random.value, v = Random.value;
		if (u + v > 1.0f)
		{
			u = 1.0f - u;
			v = 1.0f - v;
		}
		return a + (b - a) * u + (c - a) * v;
	}
}
