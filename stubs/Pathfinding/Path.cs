// Stand-in for the A* path-finding library's Path, ABPath and OnPathDelegate (a small working replacement).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        readonly List<object> claims = new List<object>();

        public bool error { get; private set; }
        public List<Vector3> vectorPath = new List<Vector3>();

        // Host: the objects holding a claim on this path.
        public IReadOnlyList<object> claimedBy { get { return claims; } }

        public void Error() { error = true; }

        public void Claim(object o)
        {
            if (o == null) throw new ArgumentNullException(nameof(o));
            if (claims.Contains(o)) throw new InvalidOperationException("The path is already claimed by this object");
            claims.Add(o);
        }

        public void Release(object o)
        {
            if (!claims.Remove(o)) throw new InvalidOperationException("The path is not claimed by this object");
        }
    }

    public class ABPath : Path
    {
        public Vector3 originalStartPoint;
        public Vector3 startPoint;
        public Vector3 endPoint;
    }
}
