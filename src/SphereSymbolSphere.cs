/*
 * Rotates a puzzle sphere by a given angle over time and reports whether its orientation matches
 * any goal. Move steps the rotation each frame; the Moving flag makes calls during a move do
 * nothing. When the move ends, it asks the puzzle to check completion.
 */
using UnityEngine;
using System.Collections;

public class SphereSymbolSphere : MonoBehaviour
{
    /// <summary>
    /// Per-axis tolerance, in degrees, for Complete.
    /// </summary>
    private static readonly float EPSILON = 5.0f;

    public SphereSymbolPuzzle Puzzle;
    public float MoveTime;
    public AudioClip MoveSound;
    public Vector3[] GoalPositions;

    public bool Moving { get; private set; }

    private void Start()
    {
        Moving = false;
    }

    public IEnumerator Move(Vector3 a_vAxis, float a_fAmount)
    {
        if (!Moving)
        {
            Moving = true;

            if (MoveSound != null)
            {
                AudioManager.PlaySFX(MoveSound);
            }

            float l_fTotalRotation = 0;
            bool l_bBreak = false;

            while (!l_bBreak)
            {
                float l_fIncrement = a_fAmount * Time.deltaTime / MoveTime;
                // Clamps the last step so the total lands exactly on a_fAmount, e.g. amount 90,
                // total 85, increment 10 gives a final step of 5.
                if (Mathf.Abs(l_fIncrement + l_fTotalRotation) > Mathf.Abs(a_fAmount))
                {
                    l_fIncrement = a_fAmount - l_fTotalRotation;
                    l_bBreak = true;
                }
                l_fTotalRotation += l_fIncrement;

                gameObject.transform.Rotate(a_vAxis, l_fIncrement);

                yield return 1;
            }

            Moving = false;

            // Runs after Moving is cleared.
            this.Puzzle.CheckComplete();
        }
    }

    public bool Complete
    {
        get
        {
            foreach (Vector3 pos in GoalPositions)
            {
                // DeltaAngle wraps around, so 359 and 1 differ by 2. Any goal matching all three
                // axes returns true; empty GoalPositions returns false.
                if (Mathf.Abs(Mathf.DeltaAngle(pos.x, gameObject.transform.eulerAngles.x)) < SphereSymbolSphere.EPSILON)
                {
                    if (Mathf.Abs(Mathf.DeltaAngle(pos.y, gameObject.transform.eulerAngles.y)) < SphereSymbolSphere.EPSILON)
                    {
                        if (Mathf.Abs(Mathf.DeltaAngle(pos.z, gameObject.transform.eulerAngles.z)) < SphereSymbolSphere.EPSILON)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
