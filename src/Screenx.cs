using UnityEngine;

/// <summary>
/// The game is laid out on a normal screen of 1024x768 (world units match its pixels, centred on the origin).
/// The real screen shows it at its height, centred horizontally, as an orthographic camera does;
/// GUI code draws in normal-screen coordinates through AdjustedMatrix.
/// </summary>
public static class Screenx
{
	public static Rect NormalScreen { get { return new Rect(0.0f, 0.0f, 1024.0f, 768.0f); } }

	public static Rect NormalWorld { get { return new Rect(-512.0f, -384.0f, 1024.0f, 768.0f); } }

	/// <summary>True when the real screen's aspect differs from the normal screen's, so bars show beside the normal area.</summary>
	public static bool ScreenLetterboxed
	{
		get { return Screen.width * (int)NormalScreen.height != Screen.height * (int)NormalScreen.width; }
	}

	public static Matrix4x4 AdjustedMatrix
	{
		get
		{
			float scale = Screen.height / NormalScreen.height;
			Vector3 offset = new Vector3((Screen.width - NormalScreen.width * scale) / 2.0f, 0.0f, 0.0f);
			return Matrix4x4.TRS(offset, Quaternion.identity, new Vector3(scale, scale, 1.0f));
		}
	}

	/// <summary>GUI matrix whose origin is the transform's position on the normal screen.</summary>
	public static Matrix4x4 LocalAdjustedMatrix(Transform t)
	{
		return AdjustedMatrix * Matrix4x4.TRS(NormalScreenPoint(t), Quaternion.identity, Vector3.one);
	}

	/// <summary>The normal screen in the coordinates of LocalAdjustedMatrix(t).</summary>
	public static Rect GroupRect(Transform t)
	{
		Vector2 p = NormalScreenPoint(t);
		return new Rect(-p.x, -p.y, NormalScreen.width, NormalScreen.height);
	}

	/// <summary>A rect given relative to the transform, inside GroupRect(t).</summary>
	public static Rect AdjustedRect(Transform t, Rect r)
	{
		Vector2 p = NormalScreenPoint(t);
		return new Rect(r.x + p.x, r.y + p.y, r.width, r.height);
	}

	static Vector2 NormalScreenPoint(Transform t)
	{
		Vector3 position = t.position;
		return new Vector2(position.x - NormalWorld.x, NormalWorld.y + NormalWorld.height - position.y);
	}
}
