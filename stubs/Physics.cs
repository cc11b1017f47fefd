// Stands in for Unity's physics (Rigidbody, colliders, Collision): only the members that src/ calls.
using System.Collections.Generic;

namespace UnityEngine;

public enum ForceMode
{
    Impulse
}

public class Rigidbody : Component
{
    public float drag;
    public Vector3 velocity;
    internal List<Collider> _touching = new List<Collider>();

    // Mass 1: an impulse adds the force to the velocity.
    public void AddForce(Vector3 force, ForceMode mode)
    {
        velocity = velocity + force;
    }
}

// A box in x and y around its object's position.
public class Collider : Component
{
    public bool enabled = true;
    public Vector3 size;
}

public class BoxCollider : Collider
{
}

public class MeshCollider : Collider
{
}

public class Collision
{
    public GameObject gameObject;
}
