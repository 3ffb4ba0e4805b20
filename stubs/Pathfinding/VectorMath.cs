// Stand-in for the A* path-finding library's VectorMath (a small working replacement).
using UnityEngine;

namespace Pathfinding
{
    public static class VectorMath
    {
        // Where the point p projects on the line through a and b, as a fraction of a->b (unclamped; 0 when a == b).
        public static float ClosestPointOnLineFactor(Vector3 a, Vector3 b, Vector3 p)
        {
            var dir = b - a;
            float sqr = dir.sqrMagnitude;
            if (sqr <= 1e-12f) return 0f;
            return Vector3.Dot(p - a, dir) / sqr;
        }
    }
}
