// Stand-in for the A* path-finding library's Seeker (a small working replacement).
using UnityEngine;

namespace Pathfinding
{
    // There is no navigation graph: a path is the straight segment from start to end. It is handed to
    // pathCallback in the Seeker's Update on a later frame than the request, as the library does; a path
    // marked with Error() before then is delivered with error = true.
    public class Seeker : MonoBehaviour
    {
        public OnPathDelegate pathCallback;
        ABPath current;
        bool pending;
        int requestFrame;

        public bool IsDone() { return !pending; }

        public Path GetCurrentPath() { return current; }

        public ABPath StartPath(Vector3 start, Vector3 end)
        {
            // A request still pending is replaced: it gets an error and is never delivered.
            if (pending) current.Error();
            current = new ABPath { originalStartPoint = start, startPoint = start, endPoint = end };
            current.vectorPath.Add(start);
            current.vectorPath.Add(end);
            pending = true;
            requestFrame = Time.frameCount;
            return current;
        }

        void Update()
        {
            if (!pending || Time.frameCount <= requestFrame) return;
            pending = false;
            if (pathCallback != null) pathCallback(current);
        }
    }
}
