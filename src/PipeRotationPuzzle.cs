using UnityEngine;

public class PipeRotationPuzzle : Puzzle {
    /// <summary>
    /// All ending points
    /// </summary>
    public PipeRotationGoal[] Goals;
    /// <summary>
    /// All rotatable tiles
    /// </summary>
    public PipeRotationTile[] Tiles;
    /// <summary>
    /// First rotatable tile (where data will flow in)
    /// </summary>
    public PipeRotationTile First;
    /// <summary>
    /// Direction first tile is facing when data flows in
    /// </summary>
    public int FirstDirection;
    /// <summary>
    /// If this is set, the puzzle will override the tiles' positions from this state on load
    /// and save their state here on every update.
    /// </summary>
    public StateString StateVar;
    private MetaState m_CMetaState;

    /// <summary>
    /// Set up initial conditions
    /// </summary>
    protected override void Start() {
        base.Start();
        TurnOff();
        if (StateVar != null && StateVar.Value != null && StateVar.Value.Length == Tiles.Length) {
            for (int i = 0; i < Tiles.Length; ++i) {
                Tiles[i].Position = int.Parse(StateVar.Value[i].ToString());
            }
        }
        m_CMetaState = MetaState.FindController(transform);
        TurnOn();
    }

    /// <summary>
    /// Triggers the first pipe to turn on and fill the puzzle with data.
    /// </summary>
    public void TurnOn() {
        SaveState();
        First.TryTurnOn(FirstDirection);
    }

    /// <summary>
    /// Turns off all pieces in this puzzle
    /// </summary>
    public void TurnOff() {
        foreach (PipeRotationTile P in Tiles) {
            P.On = false;
        }
        foreach (PipeRotationGoal P in Goals) {
            P.On = false;
        }
    }

    /// <summary>
    /// Save puzzle state into string
    /// </summary>
    private void SaveState() {
        if (StateVar != null && StateVar.Value != null) {
            StateVar.Value = string.Empty;
            for (int i = 0; i < Tiles.Length; ++i) {
                StateVar.Value += Tiles[i].Position.ToString();
            }
        }
    }

    /// <summary>
    /// Check to see if this is solved
    /// </summary>
    public void CheckComplete() {
        if (!Active) return;
        foreach (PipeRotationGoal P in Goals) {
            if (!P.On) return;
        }
        StartCoroutine(OnCompleted());
    }

    /// <summary>
    /// Skip - turns on all goals
    /// </summary>
    public override void Skip() {
        base.Skip();
        foreach (PipeRotationGoal P in Goals) {
            P.On = true;
        }
    }

    public override bool CanBeActive {
        get {
            return base.CanBeActive && (!m_CMetaState || m_CMetaState.State == (int)MetaState.PostState.Unsolved);
        }
    }

    protected bool prevActive = false;

    protected override void Update() {
        base.Update();
        Active = CanBeActive;
        if (!SkippableLockout.Active) {
            if (Active && !prevActive) {
                CheckComplete();
            }
            prevActive = Active;
        }
    }
}
