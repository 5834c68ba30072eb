using UnityEngine;

/// <summary>
/// Changes the appearance of this piece in a jigsaw puzzle when
/// the state changes. Used for determining whether a target can
/// be clicked on or not.
/// </summary>
public class JigsawAppearance : MonoBehaviour, IStateListener
{
	[SerializeField]
	private StateString m_stateString;
	[SerializeField]
	private int m_index;
	
	private Sprite m_sprite;
	private SpriteUV m_spriteUV;
	
	private void Awake()
	{
		m_sprite = GetComponent<Sprite>();
		m_spriteUV = m_sprite.GetSpriteUV();
	}

	private void Start()
	{
		StateManager.Subscribe( m_stateString, this );
		OnStateChange();
	}

	protected void OnDestroy()
	{
		StateManager.Unsubscribe( m_stateString, this );
	}
	
	public void OnStateChange()
	{
		string[] l_arrSegments = m_stateString.Value.Split( new char[] { ' ' } );
		
		if( m_index >= l_arrSegments.Length )
		{
			m_sprite.SetSpriteUV( null );
		}
		else
		{
			string l_sCurrentSegment = l_arrSegments[ m_index ];
			
			if( l_sCurrentSegment == "x" ||
			    l_sCurrentSegment == "p" ||
			    l_sCurrentSegment == string.Empty )
			{
				m_sprite.SetSpriteUV( null );
			}
			else
			{
				m_sprite.SetSpriteUV( m_spriteUV );
			}
		}
	}
}
