// Stand-in for Unity's Rigidbody and RigidbodyConstraints (engine stand-in for running the game's scripts under .NET).
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    // Moves its object by velocity on each fixed step; gravity is a flag only, no collision response.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 v = velocity;
            v.x = (constraints & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x;
            v.y = (constraints & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y;
            v.z = (constraints & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z;
            transform.position += v * dt;
        }
    }
}
