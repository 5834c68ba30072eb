/*
 * Shows the photo and caption of the hovered map area. Each time the map is enabled, it puts a
 * location indicator on the current area and a hint effect on the area that holds the current
 * challenge's location. Awake stores the instance that the static AreaHovered writes to, and
 * OnEnable caches the child MapLocation components once.
 */
using UnityEngine;

/// <summary>
/// Static controller for the world map.
/// </summary>
public class Map : MonoBehaviour
{
	[Localizable]
	public const string kUnexploredKey = "(Unvisited)";
    /// <summary>
    /// Each Awake overwrites it, so the most recently awoken map wins.
    /// </summary>
    protected static Map m_instance = null;
	public GameObject LocationIndicator;
	public GameObject MapHintEffect;
	public Sprite PhotoSprite;
	public SpriteUV UnexploredUV;
	public SpriteText PhotoCaption;
	public Color ExploredColor;
	public Color UnexploredColor;
	
	protected MapLocation[] m_locations;
	
	public static void AreaHovered(MapLocation loc)
	{
		if(!m_instance)
		{
			Debug.LogError("No instance of map!");
			return;
		}
	
		// Null clears the caption and photo. Only an explicit false visited flag shows the
		// unexplored text; an area with no flag shows as explored.
		if(loc == null)
		{
			m_instance.PhotoCaption.Text = string.Empty;
			m_instance.PhotoSprite.SetSpriteUV(null);
		}
		else if((loc.VisitedVar!=null) && !loc.VisitedVar.Value)
		{
			m_instance.PhotoCaption.renderer.material.color = m_instance.UnexploredColor;
			m_instance.PhotoCaption.Text = LocalText.Get(kUnexploredKey);
			m_instance.PhotoSprite.SetSpriteUV(m_instance.UnexploredUV);
		}
		else
		{
			m_instance.PhotoCaption.renderer.material.color = m_instance.ExploredColor;
			m_instance.PhotoCaption.Text = LocalText.Get(loc.PrettyName.InterpretEscapeStrings());
			m_instance.PhotoSprite.SetSpriteUV(loc.Photo);
		}
	}
	
	protected void Awake()
	{
		m_instance = this;
	}

	protected void OnEnable()
	{
		if(m_locations==null)
			m_locations = GetComponentsInChildren<MapLocation>();
		
		// With no current node, the cached locations are kept but the indicator and hint effect
		// are not moved.
		if(!Node.CurrentNode)
			return;
		
		string place = ChallengeGraph.GetChallenge(StateManager.CurrentLocationVar().Value).Location;
		MapLocation curLoc = null;
		
		Vector3 hintEffectLoc = MapHintEffect.transform.position;
		
		// If several areas match, the last one in child order sets the indicator or hint position.
		foreach(MapLocation l in m_locations)
		{
			if(l.IsCurrent)
			{
				curLoc = l;
				AreaHovered(l);
			}
			
			// If no area contains the place, the hint effect keeps its current x and y.
			if(l.ContainsNode(place))
			{
				hintEffectLoc = l.transform.position - Vector3.forward;
			}
		}
		
		if(curLoc!=null)
			LocationIndicator.transform.position = curLoc.transform.position - 100 * Vector3.forward;
		
		if(LocationIndicator.animation)
			LocationIndicator.animation.Play();
	
		MapHintEffect.transform.position = hintEffectLoc - 100 * Vector3.forward;
	}
}
