/*
 * Variant of MoveToNode that goes straight to the target scene only when the full-version option
 * is set.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Move To Node Through Paywall")]
public class MoveToNodeThroughPaywall : MoveToNode
{
	[SerializeField] protected OptionBool m_fullVersionOption;
	
	public override void ExecuteMove()
	{
		TransitionSounds.Play( m_moveType );
		
		if ( m_fullVersionOption.Value )
		{
			if ( m_whiteOut )
				SceneLoader.LoadSceneThroughWhite( m_nodeName );
			else
				SceneLoader.LoadSceneThroughBlack( m_nodeName );
		}
		else
		{
			// Otherwise the upsell screen is given the target node, the current node's name and
			// the option, and its scene is loaded instead.
			UpsellScreen.Configure( m_nodeName, Node.CurrentNode.NodeName, new OptionBool[]{ m_fullVersionOption } );
			if ( m_whiteOut )
				SceneLoader.LoadSceneThroughWhite( UpsellScreen.SceneName );
			else
				SceneLoader.LoadSceneThroughBlack( UpsellScreen.SceneName );
		}
	}
}
