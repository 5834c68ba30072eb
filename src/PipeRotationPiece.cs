using UnityEngine;

/// <summary>
/// Parent class for any pieces of this puzzle
/// </summary>
public abstract class PipeRotationPiece : MonoBehaviour {
    /// <summary>
    /// Our puzzle - needed to check if puzzle's been solved
    /// </summary>
    public PipeRotationPuzzle Puzzle;

    /// <summary>
    /// Reacts appropriately when the pipe is activated/deactivated
    /// </summary>
    protected abstract void OnChanged();

    /// <summary>
    /// When a piece is turned on, it should turn on things it's connected to that have not yet been activated.
    /// </summary>
    public abstract void TryTurnOn(int a_nDirection);

    private void Awake() {
        On = false;
    }

    private bool m_bOn;

    /// <summary>
    /// Universal getter and setter for flowing data in the puzzle network.
    /// </summary>
    public bool On {
        get { return m_bOn; }
        set {
            m_bOn = value;
            OnChanged();
        }
    }
}
