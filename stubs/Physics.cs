// Stands in for Unity's physics (Rigidbody, colliders, Collision): only the members that src/ calls.
using System;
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
    public void AddForce(Vector3 force, ForceMode mode) => velocity = velocity + force;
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

internal static class Physics
{
    // One fixed step: gravity and drag change each active Rigidbody's velocity, which moves its object.
    // A collider that starts to overlap the body's sends OnCollisionEnter to its scripts, once until they
    // part; one that it falls onto, whose top is below its centre, holds it on top.
    internal static void Step()
    {
        List<Collider> colliders = Host.Active<Collider>();
        foreach (Rigidbody body in Host.Active<Rigidbody>())
        {
            body.velocity = (body.velocity + Vector3.down * (9.81f * Time.deltaTime)) * (1f - body.drag * Time.deltaTime);
            body.transform.Translate(body.velocity * Time.deltaTime);
            Collider own = body.GetComponent<Collider>();
            List<Collider> touching = new List<Collider>();
            foreach (Collider other in colliders)
            {
                if (own == null || !own.enabled || !other.enabled || other == own || !body.gameObject.activeInHierarchy || !Overlap(own, other))
                {
                    continue;
                }
                Vector3 position = body.transform.position;
                float top = other.transform.position.y + other.size.y / 2f;
                if (body.velocity.y <= 0f && top < position.y)
                {
                    body.transform.position = new Vector3(position.x, top + own.size.y / 2f, position.z);
                    body.velocity.y = 0f;
                }
                touching.Add(other);
                if (!body._touching.Contains(other))
                {
                    // Only the body's own scripts get OnCollisionEnter here; Unity sends it to the
                    // scripts on both objects.
                    foreach (Component script in body.gameObject._components.ToArray())
                    {
                        if (script is MonoBehaviour behaviour)
                        {
                            Host.Call(behaviour, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
                        }
                    }
                }
            }
            body._touching = touching;
        }
    }

    private static bool Overlap(Collider a, Collider b)
    {
        Vector3 d = a.transform.position - b.transform.position;
        return Math.Abs(d.x) < (a.size.x + b.size.x) / 2f && Math.Abs(d.y) < (a.size.y + b.size.y) / 2f;
    }
}
