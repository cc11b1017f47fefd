// Stands in for Unity's player, the host that loads the scene and runs it: one frame is 0.02 s of
// game time, one FixedUpdate with its physics step, then Update, then the coroutines, then the destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    /// <summary>
    /// Every frame here runs exactly one FixedUpdate, unlike Unity, where frame length varies and a
    /// frame may run none or several.
    /// </summary>
    public const float FrameTime = 0.02f;
    public static int Frames;
    public static bool Quit;

    internal static List<Transform> Roots = new List<Transform>();
    internal static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
    private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
    private static List<Routine> _routines = new List<Routine>();
    private static List<GameObject> _destroyed = new List<GameObject>();

    private class Routine
    {
        public IEnumerator body;
        public double resumeAt;
    }

    public static double GameTime => Frames * (double)FrameTime;

    // Clears the world, for a new scene.
    public static void Reset()
    {
        Roots.Clear();
        Keys.Clear();
        _pressed.Clear();
        _routines.Clear();
        _destroyed.Clear();
        Frames = 0;
        Quit = false;
    }

    // The key reads as pressed through the next frame.
    public static void Press(KeyCode key) => _pressed.Add(key);

    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !Quit; i--)
        {
            Frame();
        }
    }

    public static void Frame()
    {
        Frames++;
        (Keys, _pressed) = (_pressed, Keys);
        Send("FixedUpdate");
        Physics.Step();
        Send("Update");
        foreach (Routine routine in _routines.ToArray())
        {
            if (_routines.Contains(routine) && GameTime >= routine.resumeAt - 1e-6)
            {
                Advance(routine);
            }
        }
        foreach (GameObject gameObject in _destroyed)
        {
            gameObject.transform.Siblings().Remove(gameObject.transform);
            gameObject._destroyed = true;
        }
        _destroyed.Clear();
        Keys.Clear();
    }

    // The components of type T on the objects that are active in the hierarchy.
    public static List<T> Active<T>()
    {
        List<T> found = new List<T>();
        foreach (Transform root in Roots)
        {
            Collect(root, found);
        }
        return found;
    }

    // Awake runs once, when the object is first active in the hierarchy.
    internal static void Wake(GameObject gameObject)
    {
        List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        if (gameObject.activeInHierarchy)
        {
            Collect(gameObject.transform, behaviours);
        }
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
            }
        }
    }

    internal static void Destroy(GameObject gameObject) => _destroyed.Add(gameObject);

    /// <summary>
    /// Routines are not tied to the behaviour that started them, so deactivating or destroying its
    /// object does not stop them. In Unity, either one stops that object's coroutines.
    /// </summary>
    internal static void StartCoroutine(IEnumerator body)
    {
        Routine routine = new Routine { body = body };
        _routines.Add(routine);
        Advance(routine);
    }

    internal static void StopCoroutine(IEnumerator body) => _routines.RemoveAll(routine => routine.body == body);

    // Sends a message by name, private ones too.
    internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
    {
        MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    private static void Send(string message)
    {
        foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
        {
            if (!behaviour.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (!behaviour._started)
            {
                behaviour._started = true;
                Call(behaviour, "Start");
            }
            Call(behaviour, message);
        }
    }

    private static void Collect<T>(Transform transform, List<T> found)
    {
        if (!transform.gameObject._active)
        {
            return;
        }
        foreach (Component component in transform.gameObject._components)
        {
            if (component is T match)
            {
                found.Add(match);
            }
        }
        foreach (Transform child in transform._children)
        {
            Collect(child, found);
        }
    }

    private static void Advance(Routine routine)
    {
        if (!routine.body.MoveNext())
        {
            _routines.Remove(routine);
            return;
        }
        WaitForSeconds wait = routine.body.Current as WaitForSeconds;
        routine.resumeAt = GameTime + (wait == null ? FrameTime : wait._seconds);
    }
}
