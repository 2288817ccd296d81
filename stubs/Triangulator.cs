// Small replacement for the community Triangulator script (not part of Unity): ear clipping.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Triangulator
{
    readonly Vector2[] points;

    public Triangulator(Vector2[] points)
    {
        this.points = points;
    }

    // Three indices a triangle, wound as the polygon is.
    public int[] Triangulate()
    {
        float area = 0;
        for (int p = points.Length - 1, q = 0; q < points.Length; p = q++)
        {
            area += points[p].x * points[q].y - points[q].x * points[p].y;
        }
        List<int> v = Enumerable.Range(0, points.Length).ToList();
        if (area < 0)
        {
            v.Reverse();
        }
        var result = new List<int>();
        for (int i = 0, misses = 0; v.Count > 2 && misses < v.Count; i = (i + 1) % v.Count, misses++)
        {
            int a = v[i], b = v[(i + 1) % v.Count], c = v[(i + 2) % v.Count];
            if (Cross(a, b, c) > 1e-7f && !v.Any(p => p != a && p != b && p != c && Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0))
            {
                result.AddRange(area < 0 ? new[] { c, b, a } : new[] { a, b, c });
                v.RemoveAt((i + 1) % v.Count);
                misses = -1;
                i = (i + v.Count - 1) % v.Count;
            }
        }
        return result.ToArray();
    }

    float Cross(int a, int b, int c)
    {
        return (points[b].x - points[a].x) * (points[c].y - points[a].y) - (points[b].y - points[a].y) * (points[c].x - points[a].x);
    }
}
