/*
 * Feeds Flier hover points picked at random from serialized transforms, never the same index twice
 * in a row.
 */
using UnityEngine;

public class PersistentFlier : Flier 
{
    [SerializeField]
    protected Transform[] HoverPoints;

    int m_nLastHoverPointIndex = -1;

    protected override Vector3 GetNextHoverPoint ()
    {
        // Fewer than two points returns the origin, since the reroll loop below needs a second
        // index to exit.
        if (HoverPoints.Length < 2)
        {
            return Vector3.zero;
        }
        
        int l_index;
        do
        {
            l_index = Random.Range(0, HoverPoints.Length);
        }
        while (l_index == m_nLastHoverPointIndex);

        m_nLastHoverPointIndex = l_index;
        return HoverPoints[l_index].position;

    }
}
