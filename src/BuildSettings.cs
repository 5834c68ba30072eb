using UnityEngine;

/// <summary>
/// Base of the build settings assets. Instance is the asset kept in Resources under the type's name,
/// or, when the build has none, one holding the declared defaults.
/// </summary>
public abstract class BuildSettings<T> : ScriptableObject where T : BuildSettings<T>
{
	static T s_defaults;

	protected static T Instance
	{
		get
		{
			T asset = Resources.Load(typeof(T).Name) as T;
			if (asset != null)
				return asset;
			if (s_defaults == null)
				s_defaults = ScriptableObject.CreateInstance<T>();
			return s_defaults;
		}
	}
}
