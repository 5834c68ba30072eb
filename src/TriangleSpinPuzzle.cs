/*
 * Runs a puzzle of triangle pieces that each must be spun back to direction 0. When the puzzle
 * becomes able to run, each piece is activated with a direction taken from the saved StateVar
 * digits or chosen at random, the state is saved, and input is opened. Pieces call SaveState and
 * CheckComplete after each spin, and Skip spins the unfinished pieces in staggered waves.
 */
using UnityEngine;
using System.Collections;
public class TriangleSpinPuzzle : Puzzle
{
    public AudioClip TurnSound;
    public float TurnTime;
    public float Scale;
    public int Columns;
    public int Rows;
    public StateBool ActiveVar;
    public StateBool CompleteVar;
    public StateString StateVar;

    public TriangleSpinPiece[] Pieces;

	public bool AcceptingInput{ get; set; }

	protected override void Start()
    {
        base.Start();
        for (int i = 0; i < Pieces.Length; i++)
        {
            Pieces[i].Puzzle = this;
        }
        if (Active)
        {
            Activate();
        }
    }

    private void Activate()
    {
        for (int i = 0; i < Pieces.Length; i++)
        {
            // A saved string is used only if it has one digit per piece, e.g. "012" for three
            // pieces; otherwise Random.Range(0, 3) picks 0, 1 or 2, because its upper bound is
            // exclusive.
            Pieces[i].Activate(StateVar != null && StateVar.Value.Length == Pieces.Length ? int.Parse(StateVar.Value.Substring(i, 1)) : Random.Range(0, 3));
        }
        SaveState();
        AcceptingInput = true;
    }

    public bool CheckComplete()
    {
        foreach (TriangleSpinPiece piece in Pieces)
        {
            if (!piece.Complete)
            {
                return false;
            }
        }

        // Closing input here stops pieces from being spun after completion.
        AcceptingInput = false;
        StartCoroutine(OnCompleted());
        return true;
    }

    public override bool CanBeActive
    {
        get
        {
            return (ActiveVar == null || ActiveVar.Value) && (CompleteVar == null || !CompleteVar.Value);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Activate runs on the frame the puzzle goes from inactive to allowed; after that, Active
        // simply follows CanBeActive.
        if (!Active && CanBeActive)
        {
            Activate();
        }

        Active = CanBeActive;
    }

    public void SaveState()
    {
        if (StateVar != null)
        {
            StateVar.Value = string.Empty;
            for (int i = 0; i < Pieces.Length; i++)
            {
                StateVar.Value += Pieces[i].Direction.ToString();
            }
        }
    }


	public override void Skip()
	{
		if ( AcceptingInput )
		{
			AcceptingInput = false;
			StartCoroutine( PlaySkip() );
		}
	}

	private IEnumerator PlaySkip()
	{
		// Two waves are used because a piece at direction 1 needs two spins to reach 0, while a
		// piece at 2 needs one.
		for ( int i = 0; i < 2; ++i )
		{
			StartCoroutine( RotateAll() );
			// The next wave starts TurnTime + 0.1 seconds after the previous wave started.
			yield return new WaitForSeconds( TurnTime + 0.1f );
		}
	}

	private IEnumerator RotateAll()
	{
		for ( int i = 0; i < Pieces.Length; ++i )
		{
			if ( !Pieces[ i ].Complete )
			{
				StartCoroutine( Pieces[ i ].Spin() );
			}
			// Pieces are started one after another over about TurnTime in total; e.g. 6 pieces
			// with TurnTime 0.6 start 0.1 seconds apart.
			yield return new WaitForSeconds( TurnTime / Pieces.Length );
		}
	}
}
