// Stand-in for the Interpolate spline helper script (Catmull-Rom through Transforms).
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
    public static IEnumerable<Vector3> NewCatmullRom(Transform[] nodes, int slices, bool loop)
    {
        int n = nodes.Length;
        if (n == 0)
        {
            yield break;
        }
        int segments = loop ? n : n - 1;
        for (int s = 0; s < segments; s++)
        {
            Vector3 p0 = At(nodes, s - 1, loop), p1 = At(nodes, s, loop), p2 = At(nodes, s + 1, loop), p3 = At(nodes, s + 2, loop);
            for (int i = 0; i < slices; i++)
            {
                float t = (float)i / slices, t2 = t * t, t3 = t2 * t;
                yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }
        }
        // With loop set, this stub ends after one lap. The plug-in's sequence keeps circling the
        // nodes without end.
        yield return loop ? nodes[0].position : nodes[n - 1].position;
    }

    static Vector3 At(Transform[] nodes, int i, bool loop)
    {
        int n = nodes.Length;
        return nodes[loop ? (i % n + n) % n : Mathf.Clamp(i, 0, n - 1)].position;
    }
}
