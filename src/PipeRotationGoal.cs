using UnityEngine;

/// <summary>
/// Ending point.
/// </summary>
public class PipeRotationGoal : PipeRotationPiece {
    public ParticleSystem[] Bubbles;
    public Animation Spin;

    /// <summary>
    /// When activated or deactivated: turn animations and bubbles on/off
    /// </summary>
    protected override void OnChanged() {
        if (On) {
            foreach (ParticleSystem P in Bubbles) {
                P.Play();
            }
            Spin.Play();
            Puzzle.CheckComplete();
        } else {
            foreach (ParticleSystem P in Bubbles) {
                P.Stop();
            }
            Spin.Stop();
        }
    }

    /// <summary>
    /// The pipe feeds into the goal, so we turn it on.
    /// </summary>
    /// <param name="a_nDirection"></param>
    public override void TryTurnOn(int a_nDirection) {
        On = true;
    }
    
}
