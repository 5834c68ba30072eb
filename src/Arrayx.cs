using System;

/// <summary>
/// Array helpers.
/// </summary>
public static class Arrayx
{
	/// <summary>Returns a new array of the same element type without the element at index.</summary>
	public static Array RemoveAt(this Array array, int index)
	{
		Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length - 1);
		Array.Copy(array, 0, result, 0, index);
		Array.Copy(array, index + 1, result, index, array.Length - index - 1);
		return result;
	}
}
