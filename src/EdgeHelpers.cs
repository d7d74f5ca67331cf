/*
 * Turns a triangle index list into directed edges, removes each edge whose reverse also appears so
 * only outline edges remain, then chains those so each edge starts where the previous one ends.
 */
using System.Collections.Generic;

public static class EdgeHelpers
{
    public struct Edge
    {
        public int v1;
        public int v2;
        /// <summary>
        /// Offset of the triangle's first index (0, 3, 6...), not the triangle number.
        /// </summary>
        public int triangleIndex;

        public Edge(int aV1, int aV2, int aIndex)
        {
            v1 = aV1;
            v2 = aV2;
            triangleIndex = aIndex;
        }
    }

    public static List<Edge> GetEdges(int[] aIndices)
    {
        List<Edge> result = new List<Edge>();
        for (int i = 0; i < aIndices.Length; i += 3)
        {
            int v1 = aIndices[i];
            int v2 = aIndices[i + 1];
            int v3 = aIndices[i + 2];
            result.Add(new Edge(v1, v2, i));
            result.Add(new Edge(v2, v3, i));
            result.Add(new Edge(v3, v1, i));
        }
        return result;
    }

    public static List<Edge> FindBoundary(this List<Edge> aEdges)
    {
        List<Edge> result = new List<Edge>(aEdges);
        for (int outer = result.Count - 1; outer > 0; outer--)
        {
            for (int inner = outer - 1; inner >= 0; inner--)
            {
                // A reversed twin marks an edge shared by two triangles; e.g. triangles 0,1,2 and
                // 2,1,3 yield 1-2 and 2-1, and both are dropped.
                if (result[outer].v1 == result[inner].v2)
                {
                    if (result[outer].v2 == result[inner].v1)
                    {
                        // Removing the higher index first keeps inner valid; the extra decrement
                        // accounts for the shift.
                        result.RemoveAt(outer);
                        result.RemoveAt(inner);
                        outer--;
                        break;
                    }
                }
            }
        }
        return result;
    }

    public static List<Edge> SortEdges(this List<Edge> aEdges)
    {
        List<Edge> result = new List<Edge>(aEdges);
        for (int i = 0; i < result.Count - 2; i++)
        {
            Edge E = result[i];
            for (int j = i + 1; j < result.Count; j++)
            {
                Edge Enext = result[j];
                // The first later edge starting where E ends is swapped into slot i+1; with none,
                // the chain breaks there.
                if (E.v2 == Enext.v1)
                {
                    if (j == i + 1)
                        break;
                    else
                    {
                        result[j] = result[i + 1];
                        result[i + 1] = Enext;
                        break;
                    }
                }
            }
        }
        return result;
    }
}
