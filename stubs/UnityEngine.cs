// Stands in for Unity (UnityEngine), which can't be had here: only the members that src/ calls,
// with the engine behaviour that src/ relies on. Host.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    public string name;

    internal virtual bool Destroyed => false;

    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.Destroyed;
        bool bNull = b is null || b.Destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
    {
        GameObject copy = original.Copy();
        copy.transform.parent = parent;
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Host.Wake(copy);
        return copy;
    }

    /// <summary>
    /// Only a GameObject can be destroyed here, since the cast fails for a component; Unity's
    /// Destroy removes just that component.
    /// </summary>
    public static void Destroy(Object obj) => Host.Destroy((GameObject)obj);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public readonly Transform transform;
    internal List<Component> _components = new List<Component>();
    internal bool _active = true;
    internal bool _destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform();
        transform.gameObject = this;
        _components.Add(transform);
        Host.Roots.Add(transform);
    }

    internal override bool Destroyed => _destroyed || (transform._parent is not null && transform._parent.gameObject.Destroyed);

    public bool activeSelf => _active;

    public bool activeInHierarchy => _active && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        _active = value;
        Host.Wake(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        _components.Add(component);
        Host.Wake(this);
        return component;
    }

    public T GetComponent<T>() => (T)(object)_components.Find(component => component is T);

    /// <summary>
    /// When no object is found, even for a tag never defined, this gives null; Unity throws for a
    /// tag missing from its tag list.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Host.Active<Transform>().Find(t => t.gameObject.tag == tag)?.gameObject;

    // Instantiate's copy: children, components with their field values, active state, tag and name.
    internal GameObject Copy()
    {
        GameObject copy = new GameObject(name);
        copy.tag = tag;
        copy._active = _active;
        copy.transform._local = transform._local;
        copy.transform.rotation = transform.rotation;
        foreach (Component component in _components)
        {
            if (component is not Transform)
            {
                copy._components.Add(component.Clone(copy));
            }
        }
        foreach (Transform child in transform._children)
        {
            child.gameObject.Copy().transform.parent = copy.transform;
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    internal override bool Destroyed => gameObject.Destroyed;

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; t is not null; t = t._parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return default;
    }

    internal Component Clone(GameObject owner)
    {
        // The copy is shallow, so fields pointing into the original's hierarchy still point there.
        // Unity's Instantiate remaps such references to the copy.
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        if (copy is MonoBehaviour behaviour)
        {
            behaviour._awoken = false;
            behaviour._started = false;
        }
        return copy;
    }
}

public class MonoBehaviour : Component
{
    internal bool _awoken;
    internal bool _started;

    public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(routine);

    public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(routine);
}

public class Transform : Component
{
    public Quaternion rotation = Quaternion.identity;
    internal Vector3 _local;
    internal Transform _parent;
    internal List<Transform> _children = new List<Transform>();

    public Vector3 position
    {
        // Only parent positions add up; parent rotation and scale are ignored, unlike in Unity.
        get { return _parent is null ? _local : _parent.position + _local; }
        set { _local = _parent is null ? value : value - _parent.position; }
    }

    // Setting the parent keeps the offset from it; Instantiate then sets the position.
    public Transform parent
    {
        get { return _parent; }
        set
        {
            // The world position therefore moves with the new parent, unlike Unity's parent
            // setter, which keeps it.
            Siblings().Remove(this);
            _parent = value;
            Siblings().Add(this);
        }
    }

    public int childCount => _children.Count;

    public Transform GetChild(int index) => _children[index];

    public Transform Find(string name) => _children.Find(child => child.gameObject.name == name);

    public void Translate(Vector3 translation) => _local = _local + translation;

    internal List<Transform> Siblings() => _parent is null ? Host.Roots : _parent._children;
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 up => new Vector3(0f, 1f, 0f);

    public static Vector3 down => new Vector3(0f, -1f, 0f);

    public static Vector3 left => new Vector3(-1f, 0f, 0f);

    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
}

// Holds the Euler angles it was made from.
public struct Quaternion
{
    public Vector3 eulerAngles;

    public static Quaternion identity => new Quaternion();

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
}

public struct Bounds
{
    public Vector3 size;
}

public class Camera : Component
{
    public float fieldOfView;
}

public class MeshRenderer : Component
{
    public bool enabled = true;
    public Bounds bounds;
}

public enum KeyCode
{
    UpArrow,
    DownArrow,
    Space,
    Escape
}

public static class Input
{
    public static bool GetKeyDown(KeyCode key) => Host.Keys.Contains(key);
}

public static class Application
{
    public static void Quit() => Host.Quit = true;
}

public static class Time
{
    public static float deltaTime => Host.FrameTime;
}

public static class Mathf
{
    public static float Floor(float f) => (float)Math.Floor(f);

    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public class WaitForSeconds
{
    internal float _seconds;

    public WaitForSeconds(float seconds) => _seconds = seconds;
}

public class SerializeFieldAttribute : Attribute
{
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}
