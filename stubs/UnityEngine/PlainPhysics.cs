// Stand-in for Unity's physics: bodies and colliders keep their values; nothing moves, rays hit nothing.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126,
    }

    /// <summary>No physics runs: a ray never hits.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return new RaycastHit[0];
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>A body that keeps its settings; forces are not applied.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool freezeRotation;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;

        public void AddForce(Vector3 force)
        {
        }

        public void AddTorque(Vector3 torque)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }

    /// <summary>What OnCollisionEnter receives; the stand-in never sends one.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    /// <summary>Layer names of Unity's built-in layers and the game's own (8 and up).</summary>
    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "MapObject", "RandomBox", "GetCharacter", "Effect2D", "Effect3D",
        };

        /// <summary>-1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
