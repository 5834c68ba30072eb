/*
 * A world-map hover target that reports itself to Map while hovered and decides which scene nodes
 * belong to its area.
 */
using UnityEngine;

/// <summary>
/// One of the hover targets on the world map.
/// </summary>
public class MapLocation : MonoBehaviour
{
	public string PrettyName;

	public string[] IncludePrefix;
	public string[] IncludeSpecific;
	public string[] ExcludeSpecific;
	
	public SpriteUV Photo;
	public StateBool VisitedVar;
	
	public bool IsCurrent
	{
		get
		{
			return ContainsNode(Node.CurrentNode.NodeName);
		}
	}
	
	public bool ContainsNode(string nodeName)
	{
		// Matching ignores case and exclusions win: prefix "cave" with exclusion "cave2" matches
		// "Cave1" but not "Cave2".
		string lowerNodeName = nodeName.ToLower();
		if(System.Array.Exists(ExcludeSpecific,
			x=>x.ToLower()==lowerNodeName))
		   return false;
		
		if(System.Array.Exists(IncludePrefix,
			x=>lowerNodeName.StartsWith(x.ToLower())))
		  return true;
		
		if(System.Array.Exists(IncludeSpecific,
			x=>x.ToLower()==lowerNodeName))
			return true;
		
		return false;
	}
	
	protected void Update()
	{
		if(HybridInput.LastHovered == gameObject)
		{
			Map.AreaHovered(this);
		}
	}
}
