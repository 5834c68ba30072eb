using UnityEngine;
using System.Collections.Generic;

// Universal code producer for use in all sorts of puzzles.

public class CodeInputButton : MonoBehaviour
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	private AudioClip m_sfx = null;
	
	public CodeInputPuzzle Puzzle { get; set; }

	private void OnInputDown()
	{
		if ( Puzzle.Interactive )
		{
			if ( m_sfx )
				AudioManager.PlaySFX( m_sfx );

			if ( animation )
			{
				animation.Stop();
				animation.Play();
			}
			
			if ( Puzzle.CanBeActive )
				Puzzle.Pushed( m_id );
		}
	}
}

public class CodeInputPuzzle : Puzzle
{
	[SerializeField]
	private List<CodeInputButton>	m_buttons			= null;

	[SerializeField]
	private string					m_solutionString	= "abc";

	// Index of metastate with which the puzzle is the active puzzle.
	// If the code is started then deactivated, the current index is retained.
	[SerializeField]
	private int						m_activeMetastateIndex = 0;

	protected int					m_currentIndex = 0;
	protected bool					m_done = false;
	protected MetaState				m_CMetaState = null;

	public void					Complete()
	{
		m_done = true;
		StartCoroutine( OnCompleted() );
	}

	public bool					Interactive
	{
		get
		{
			// This holds while the metastate is at or before the active index, so buttons still
			// sound and animate early on. A push only counts when CanBeActive holds, at the exact
			// index.
			return base.CanBeActive && ( m_CMetaState == null || m_CMetaState.State <= m_activeMetastateIndex );
		}
	}

	public override bool		CanBeActive
	{
		get
		{
			return base.CanBeActive && ( m_CMetaState == null || m_CMetaState.State == m_activeMetastateIndex );
		}
	}

	public void					Pushed( string s )
	{
		// Pushes after completion are ignored.
		if ( m_done )
			return;

		string CorrectCharacter = m_solutionString.Substring( m_currentIndex, 1 );
		if ( s == CorrectCharacter )
		{
			m_currentIndex++;
			// Completion fires exactly when the index reaches the length, so Substring is never
			// called past the end.
			if ( m_currentIndex == m_solutionString.Length )
				Complete();
		}
		else
		{
			// Keep the longest start of the code that the last keys pushed still spell.
			string l_typed = m_solutionString.Substring( 0, m_currentIndex ) + s;
			// Example: solution "abc", typed "ab" then "a". l_typed is "aba"; index 2 tests "ab"
			// (no match), then index 1 tests "a" (match), so the index becomes 1. Reaching 0 means
			// nothing is kept.
			for ( m_currentIndex = l_typed.Length - 1; m_currentIndex > 0; m_currentIndex-- )
				if ( l_typed.EndsWith( m_solutionString.Substring( 0, m_currentIndex ), System.StringComparison.Ordinal ) )
					break;
		}
	}

	protected void				Awake()
	{
		foreach ( CodeInputButton CInputButton in m_buttons )
		{
			CInputButton.Puzzle = this;
		}
		m_CMetaState = MetaState.FindController( transform );
	}

	protected override void		Update()
	{
		// This is re-evaluated every frame because the metastate can change outside this puzzle.
		Active = CanBeActive;
		base.Update();
	}
}
