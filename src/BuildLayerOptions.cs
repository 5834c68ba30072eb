/*
 * Holds a serialized array of option sets and exposes it statically through the shared
 * BuildSettings Instance.
 */
using UnityEngine;

public class BuildLayerOptions : BuildSettings<BuildLayerOptions>
{
	[SerializeField] protected OptionSet[] m_sets = new OptionSet[0];
	
	public static OptionSet[] OptionSets
	{
		get { return Instance.m_sets; }
	}
}
