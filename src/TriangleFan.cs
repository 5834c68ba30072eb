/*
 * Stores a fan with points[0] as the centre and the rest as rim points, in a serializable array
 * that AddPoint and RemovePoint resize. Rim points can be ordered by angle around the centre,
 * either as a sorted copy or in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TriangleFan
{
    public Vector2[] points = new Vector2[0];

    public Vector2[] SortedPoints
    {
        get
        {
            // Needs at least one point, because the centre is skipped: four points give a
            // three-element copy.
            Vector2[] sortedPoints = new Vector2[points.Length-1];
            Array.Copy(points, 1, sortedPoints, 0, sortedPoints.Length);
            Array.Sort<Vector2>(
                sortedPoints,
                (Vector2 a, Vector2 b)=>
                {
                    a -= points[0];
                    b -= points[0];
                    // Atan2(x, y) measures from +y, so relative (0,1) gives 0 and (1,0) gives π/2
                    // and sorts after it.
                    return Mathf.Atan2(a.x, a.y).CompareTo(Mathf.Atan2(b.x, b.y));
                }
            );
            return sortedPoints;
        }
    }

    public void SortPoints()
    {
        // Sorts only indices 1 onward in place with the same angle rule, so the centre stays
        // first.
        Array.Sort<Vector2>(points, 1, points.Length-1, new RadialSorter(points[0]));
    }

    public int AddPoint(Vector2 position)
    {
        System.Array.Resize<Vector2>(ref points, points.Length + 1);
        // Returns the new last index, for example 3 after adding to a three-point array.
        int index = points.Length - 1;
        points[index] = position;
        return index;
    }

    public void RemovePoint(int index)
    {
        points = points.RemoveAt(index) as Vector2[];
    }

    public Mesh ToMesh()
    {
        return null;
    }

    public class RadialSorter : Comparer<Vector2>
    {
        private Vector2 centre;

        public RadialSorter(Vector2 centre)
        {
            this.centre = centre;
        }

        public override int Compare(Vector2 a, Vector2 b)
        {
            a -= centre;
            b -= centre;
            return Mathf.Atan2(a.x, a.y).CompareTo(Mathf.Atan2(b.x, b.y));
        }
    }
}
