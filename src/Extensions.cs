/*
 * Small helpers for transforms and vectors: listing children, picking a random item or nearby
 * point, and building vectors that keep some components and replace or zero the others.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static Transform[] Childs(this Transform transform)
    {
        // Children come in index order; a transform with none gives an empty array.
        Transform[] childs = new Transform[transform.childCount];
        for (int i = 0; i < childs.Length; i++)
            childs[i] = transform.GetChild(i);
        return childs;
    }

    /// <summary>
    /// A random item, or the default value when there is none.
    /// </summary>
    public static T RandomItem<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
            return default(T);
        // The int overload of Range excludes its upper bound, so a list of 3 yields index 0, 1 or
        // 2.
        return list[Random.Range(0, list.Count)];
    }

    public static Vector3 RandomizeXZ(this Vector3 vector, float radius = 1)
    {
        // x and z each move by up to radius either way, inside a square of side 2·radius around
        // the point; y stays.
        return vector + new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));
    }

    public static Vector3 XZ(this Vector3 vector)
    {
        return new Vector3(vector.x, 0, vector.z);
    }

    public static Vector3 XZ(this Vector3 vector, Vector3 other)
    {
        // Keeps x and z of this vector and takes y from other.
        return new Vector3(vector.x, other.y, vector.z);
    }

    public static Vector3 XY(this Vector3 vector)
    {
        return new Vector3(vector.x, vector.y, 0);
    }

    public static Vector3 XY(this Vector3 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }

    public static Vector3 YZ(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 Y(this Vector3 vector)
    {
        return new Vector3(0, vector.y, 0);
    }

    /// <summary>
    /// Keeps yaw and roll of euler angles and puts x in place of the pitch.
    /// </summary>
    public static Vector3 Y(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static void Set(this Transform transform, Transform source)
    {
        transform.position = source.position;
        transform.rotation = source.rotation;
        // Position and rotation are world values but scale is local, so under a differently scaled
        // parent the copy can appear another size.
        transform.localScale = source.localScale;
    }
}
