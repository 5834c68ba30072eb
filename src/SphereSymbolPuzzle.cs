/*
 * Saves and restores the orientation of a set of spheres as a space-separated string of Euler
 * angles, three numbers per sphere, and starts the completion sequence when every sphere reports
 * it is complete. CheckComplete both rewrites the saved state and tests completion, so it is meant
 * to be called after each sphere change.
 */
using UnityEngine;

public class SphereSymbolPuzzle : Puzzle
{
    public SphereSymbolSphere[] Spheres;
    public StateString StateVar;

    protected override void Start()
    {
        base.Start();
        if (StateVar != null && StateVar.Value != null && StateVar.Value.Length > 0)
        {
            string[] coords = StateVar.Value.Split(new char[] { ' ' });
            // A saved string is applied only when it has exactly three values per sphere, e.g. two
            // spheres need six numbers; otherwise the rotations set in the scene are kept.
            if (coords.Length == Spheres.Length * 3)
            {
                for (int i = 0; i < Spheres.Length; i++)
                {
                    Spheres[i].gameObject.transform.eulerAngles = new Vector3(
                        float.Parse(coords[i * 3]),
                        float.Parse(coords[i * 3 + 1]),
                        float.Parse(coords[i * 3 + 2])
                        );
                }
            }
        }
    }

    public void CheckComplete()
    {
        if (StateVar != null)
        {
            // The string is rebuilt from scratch each time, with a space after every angle that
            // Trim then removes, e.g. "0 90 0 180 0 0" for two spheres.
            StateVar.Value = string.Empty;
            for (int i = 0; i < Spheres.Length; i++)
            {
                StateVar.Value += Spheres[i].gameObject.transform.eulerAngles.x.ToString() + " ";
                StateVar.Value += Spheres[i].gameObject.transform.eulerAngles.y.ToString() + " ";
                StateVar.Value += Spheres[i].gameObject.transform.eulerAngles.z.ToString() + " ";
            }
            StateVar.Value = StateVar.Value.Trim();
        }

        foreach (SphereSymbolSphere sphere in Spheres)
        {
            // Saving happens before this check, so the state is stored even while the puzzle is
            // unsolved.
            if (!sphere.Complete) return;
        }

        StartCoroutine(OnCompleted());
    }
}
