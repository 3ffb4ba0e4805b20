/*
 * Makes a rotation about the vertical axis by a random angle.
 */
using UnityEngine;

public static class QuaternionExtensions
{
    public static Quaternion RandomYRotation()
    {
        return Quaternion.Euler(0, Random.Range(0f, 360f), 0);
    }
}
