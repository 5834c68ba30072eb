using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores cursor assets.
/// </summary>
public class CursorManager
{
	/// <summary>
	/// Delegate used to suppress cursor animations.
	/// </summary>
	public delegate bool SuppressorDelegate();

	/// <summary>
	/// Checks wether to use custom cursors or default ones.
	/// </summary>
	protected static bool m_useCustomCursors = true;
	
	/// <summary>
	/// Checks wether to use custom cursors or default ones.
	/// We take InputSettings into account here.
	/// </summary>
	public static bool UseCustomCursors
	{
		get
		{
			return m_useCustomCursors && InputSettings.AllowCustomCursors;
		}
		set
		{
			if (!value)
			{
				m_useCustomCursors = value;
				SetCursor(null);
			}
			else
			{
				m_useCustomCursors = value;
				SetCursor(m_currentCursor);
			}
		}
	}

	/// <summary>
	/// Holds currently set cursor.
	/// </summary>
	protected static CustomCursor m_currentCursor = null;
	
	/// <summary>
	/// Holds currently set cursor.
	/// </summary>
	public static CustomCursor CurrentCursor
	{
		get
		{
			return m_currentCursor;
		}
		set
		{
			if (m_currentCursor != value && UnityEngine.Time.time > 0.1f)
			{
				m_currentCursor = value;
				if (UseCustomCursors)
					SetCursor(m_currentCursor);
			}
		}
	}

	/// <summary>
	/// Set given custom cursor.
	/// Pass null to cancel custom cursor.
	/// </summary>
	/// <param name="cursor"></param> Custom cursor to set
	protected static void SetCursor(CustomCursor cursor)
	{
		if (cursor)
			UnityEngine.Cursor.SetCursor(cursor.Texture, cursor.Hotspot, CursorMode.Auto);
		else
			UnityEngine.Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}

	/// <summary>
	/// List of cursor animation suppressors.
	/// </summary>
	protected static List<SuppressorDelegate> m_suppressors = new List<SuppressorDelegate>();

	/// <summary>
	/// List of cursor animation suppressors.
	/// </summary>
	public static List<SuppressorDelegate> Suppressors
	{
		get
		{
			return m_suppressors;
		}
	}

	/// <summary>
	/// Checks if there's a suppressor returning true.
	/// </summary>
	/// <returns></returns>
	public static bool IsSuppressed()
	{
		return Suppressors.Exists(x => x());
	}
}
