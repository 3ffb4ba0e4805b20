using System;
using System.Collections;
using UnityEngine;

using Pathfinding;
using System.Collections.Generic;


/// <summary>
/// Follows target along A* paths. The path is computed again at most every repathRate seconds, and
/// only after the previous request has finished.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class PathFindAbility : PassiveAbility
{
    /** The point to move to */
    public Transform target;
    public bool needToLookAtTarget;

    protected Seeker seeker;
    protected Transform tr;

    /** How often to recalculate the path.
     * Recalculation is simple quite performance intensive and it is usually not a good idea to often recalculate paths.
     * Try instead to tweak other variables so that less recalculations are needed.
     */
    public float repathRate = 0.5f;

    /** Determines if the character is allowed to recalculate its path */
    public bool canSearch = true;


    /** Determines if the character is allowed to move. If disabled the character will stop moving. */
    public bool canMove = true;

    /** Maximum movement speed along the path. */
    public float speed = 3;

    /** How quickly the agent can rotate */
    public float turningSpeed = 5;

    /** Distance from the target point where the agent will start to slow down.
     * This value should always be larger than #endReachedDistance to enable it to stop in time.
     */
    public float slowdownDistance = 0.6f;

    /** Distance to a waypoint at which the next waypoint is picked. */
    public float pickNextWaypointDist = 2;

    /** How far in the lead to target the movement should be. */
    public float forwardLook = 1;

    /** Distance to the end point to consider the end of path to be reached.
     * When this has been reached, the agent will stop moving.
     */
    public float endReachedDistance = 0.2f;

    public bool closestOnPathCheck = true;

    protected float minMoveScale = 0.05f;


    protected float lastRepath = -9999;

    protected Path path;

    protected int currentWaypointIndex = 0;

    protected bool canSearchAgain = true;

    protected bool targetReached = false;

    protected float lastFoundWaypointTime = -9999;
    protected Vector3 lastFoundWaypointPosition;

    public Vector3 moveDirection;


    /** Has Start been called. Used by OnActivate to know if it should start searching paths.
	 */
    bool startHasRun = false;

    public bool TargetReached
    {
        get
        {
            return targetReached;
        }
    }

    /** Target point is Where the agent is heading.
     * See in the inspector for more documentation
     */
    protected Vector3 targetPoint;
    protected Vector3 targetDirection;

    public void Awake()
    {
        seeker = GetComponent<Seeker>();
        tr = animal.transform;
    }

    /** Marks Start as run and starts searching paths. */
    public void Start()
    {
        startHasRun = true;
        OnActivate();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        lastRepath = -9999;
        canSearchAgain = true;
        // Starting the last-found position at the feet keeps the closest-on-path check from
        // sweeping in from a stale point.
        lastFoundWaypointPosition = GetFeetPosition();
        // Before Start, OnActivate only resets state. Start then runs it again with startHasRun
        // set, so the callback and the coroutine are registered once.
        if (startHasRun)
        {
            seeker.pathCallback += OnPathComplete;
            StartCoroutine(RepeatTrySearchPath());
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        // A request still in flight is cancelled so its result is not delivered after
        // deactivation.
        if (seeker != null && !seeker.IsDone()) seeker.GetCurrentPath().Error();

        if (path != null) path.Release(this);
        path = null;

        if (seeker != null)
        {
            seeker.pathCallback -= OnPathComplete;
        }
    }

    protected IEnumerator RepeatTrySearchPath()
    {
        while (true)
        {
            yield return new WaitForSeconds(TrySearchPath());
        }
    }

    public float TrySearchPath()
    {
        if (Time.time - lastRepath >= repathRate && canSearchAgain && canSearch && target != null)
        {
            SearchPath();
            return repathRate;
        }
        else
        {
            // Returns how long to wait before the next try. For example, with repathRate 0.5 and
            // the last search 0.2 s ago, it waits 0.3 s; the wait is never negative.
            float v = repathRate - (Time.time - lastRepath);
            return v < 0 ? 0 : v;
        }
    }

    public virtual void SearchPath()
    {
        if (target == null) throw new InvalidOperationException("Target is null");

        lastRepath = Time.time;
        var targetPosition = target.position;
        // Cleared until OnPathComplete runs, so only one request is pending at a time.
        canSearchAgain = false;
        seeker.StartPath(GetFeetPosition(), targetPosition);
    }

    public virtual void OnTargetReached()
    {
    }

    public virtual void OnPathComplete(Path _p)
    {
        ABPath p = _p as ABPath;
        // The path is claimed before checking for an error, so every path is released exactly once
        // on each branch.
        if (p == null) throw new System.Exception("This function only handles ABPaths, do not use special path types");

        canSearchAgain = true;

        // Claim the new path
        p.Claim(this);

        // Path couldn't be calculated of some reason.
        // More info in p.errorLog (debug string)
        if (p.error)
        {
            p.Release(this);
            return;
        }


        // Release the previous path
        if (path != null) path.Release(this);

        // Replace the old path
        path = p;

        // Reset some variables
        currentWaypointIndex = 0;
        targetReached = false;

        if (closestOnPathCheck)
        {
            // Walk from the last known waypoint position (or the path start) to the current
            // position in steps of pickNextWaypointDist. This advances currentWaypointIndex past
            // waypoints already passed. If the two points are the same, magn is 0 and dir becomes
            // NaN.
            Vector3 oPos = (Time.time - lastFoundWaypointTime < 0.3f) ? lastFoundWaypointPosition : p.originalStartPoint;
            Vector3 cPos = GetFeetPosition();

            Vector3 dir = cPos - oPos;
            float magn = dir.magnitude;
            dir /= magn;
            int steps = (int)(magn / pickNextWaypointDist);

            for (int i = 0; i <= steps; i++)
            {
                CalculateVelocity(oPos);
                oPos += dir * pickNextWaypointDist;
            }
        }
    }

    /** Position of the character's base.
     * This is where the agent is assumed to be grounded.
     */
    public virtual Vector3 GetFeetPosition()
    {
        return animal.transform.position;
    }

    public virtual void Update()
    {
        if (!canMove) return;

        Vector3 velocity = CalculateVelocity(GetFeetPosition());

        // Rotate towards targetDirection (filled in by CalculateVelocity)
        RotateTowards(targetDirection);

        Debug.DrawRay(animal.transform.position + Vector3.up * 2, velocity, Color.red);
        Debug.DrawRay(animal.transform.position + Vector3.up * 2, targetDirection, Color.blue);

        moveDirection = velocity.XZ();

        if (target != null)
        {
            // Adds a fifth of the height difference to the target, as the vertical part of the
            // movement.
            moveDirection += Vector3.up * (target.position.y - animal.transform.position.y) * 0.2f;
        }
    }

    protected float XZSqrMagnitude(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x;
        float dz = b.z - a.z;
        return dx * dx + dz * dz;
    }

    /** Calculates desired velocity.
     * Finds the target path segment and returns the forward direction, scaled with speed.
     * A whole bunch of restrictions on the velocity is applied as well.
     *
     * \see speed
     * \see slowdownDistance
     * \see CalculateTargetPoint
     * \see endReachedDistance
     */
    protected Vector3 CalculateVelocity(Vector3 currentPosition)
    {
        if (path == null || path.vectorPath == null || path.vectorPath.Count == 0) return Vector3.zero;

        List<Vector3> vPath = path.vectorPath;
        if (vPath.Count == 1)
        {
            // A one-point path gets the current position in front of it, so a segment (index-1,
            // index) always exists. This changes the path list itself.
            vPath.Insert(0, currentPosition);
        }

        if (currentWaypointIndex >= vPath.Count) { currentWaypointIndex = vPath.Count - 1; }
        // The index is at least 1, because the segment start is read from index-1.
        if (currentWaypointIndex <= 1) currentWaypointIndex = 1;

        while (true)
        {
            if (currentWaypointIndex < vPath.Count - 1)
            {
                //There is a "next path segment"
                float dist = XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition);
                // Distances are compared squared and on the XZ plane only, so height does not
                // delay picking the next waypoint.
                if (dist < pickNextWaypointDist * pickNextWaypointDist)
                {
                    lastFoundWaypointPosition = currentPosition;
                    lastFoundWaypointTime = Time.time;
                    currentWaypointIndex++;
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }

        float targetDist;
        Vector3 targetDir;
        targetPoint = CalculateTargetPoint(currentPosition, vPath[currentWaypointIndex - 1], vPath[currentWaypointIndex]);

        targetDir = targetPoint - currentPosition;
        targetDir.y = 0;
        targetDist = targetDir.magnitude;

        float slowdown = Mathf.Clamp01(targetDist / slowdownDistance);

        targetDirection = targetDir;
        // Check if we have reached the target
        if (currentWaypointIndex == vPath.Count - 1 && targetDist <= endReachedDistance)
        {
            if (!targetReached)
            {
                targetReached = true;
                OnTargetReached();
            }

            if (target != null && needToLookAtTarget)
            {
                // When the target should be looked at, the returned vector carries an angle in its
                // y part instead of a velocity.
                return new Vector3(0, Vector3.Angle(tr.forward, target.position - tr.position));
            }
            else
            {
                return Vector3.zero;
            }
        }

        Vector3 forward = tr.forward;

        float dot = Vector3.Dot(targetDir.normalized, forward);
        // Speed drops when facing away from the target but never goes below minMoveScale. For
        // example, with speed 3, dot 0.5 and slowdown 1, sp is 1.5.
        float sp = speed * Mathf.Max(dot, minMoveScale) * slowdown;
        if (Time.deltaTime > 0)
        {
            // Capped so that one frame covers at most half the remaining distance, which avoids
            // overshooting.
            sp = Mathf.Clamp(sp, 0, targetDist / (Time.deltaTime * 2));
        }

        return forward * sp;
    }

    protected virtual void RotateTowards(Vector3 dir)
    {
        if (dir.sqrMagnitude < 0.1f)
        {
            // Resulting direction is zero
            return;
        }

        Quaternion rot = tr.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);

        rot = Quaternion.Slerp(rot, toTarget, turningSpeed * Time.deltaTime);
        Vector3 euler = rot.eulerAngles;
        euler.z = 0;
        // Only yaw is kept, so the animal never tilts.
        euler.x = 0;
        rot = Quaternion.Euler(euler);

        tr.rotation = rot;
    }

    /** Calculates target point from the current line segment.
     * \param p Current position
     * \param a Line segment start
     * \param b Line segment end
     */
    protected Vector3 CalculateTargetPoint(Vector3 p, Vector3 a, Vector3 b)
    {
        a.y = p.y;
        b.y = p.y;

        float magn = (a - b).magnitude;
        if (magn == 0) return a;

        float closest = Mathf.Clamp01(VectorMath.ClosestPointOnLineFactor(a, b, p));
        Vector3 point = (b - a) * closest + a;
        float distance = (point - p).magnitude;

        // Aim forwardLook ahead of the closest point, less the distance off the line. When the
        // agent is further off the line than forwardLook, it aims straight at the closest point.
        float lookAhead = Mathf.Clamp(forwardLook - distance, 0.0f, forwardLook);

        float offset = lookAhead / magn;
        offset = Mathf.Clamp(offset + closest, 0.0f, 1f);
        return (b - a) * offset + a;
    }
}
