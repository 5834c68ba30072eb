using UnityEngine;

public class Telescope : MonoBehaviour
{
	[SerializeField]
	private TelescopeAperture[]	m_apertures		= null;

	[SerializeField]
	private float				m_threshold		= 0;

	[SerializeField]
	private ActionQueue			m_actionQueue	= null;

	[SerializeField]
	protected StateBool			m_completeVar = null;

	// Internal flags.
	private bool				m_winning		= false;
		
	private void				Start()
	{
		// Open the apertures if the sequence is already complete.
		if ( m_completeVar != null && m_completeVar.Value )
		{
			for( int a = 0; a < m_apertures.Length; ++a )
				m_apertures[ a ].Position = 1;
		}
	}

	private void				Update()
	{
		// Don't check for completion if we've already completed.
		if ( m_completeVar != null && m_completeVar.Value )
			return;

		// Check for win condition, and run queue on success.
		for( int a = 0; a < m_apertures.Length; ++a )
		{
			if ( m_apertures[ a ].Position < m_threshold )
				return;
		}
		if( !m_winning )
		{
			m_winning = true;
			m_actionQueue.StartActionQueue();
		}
	}
}
