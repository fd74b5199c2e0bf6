// A plain stand-in for the Unity engine: its frame loop, and what only the program that hosts the scripts
// needs (run a frame, hold keys, place the mouse, register scenes, mark prefabs, tell that Quit was asked).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private const double FixedStep = 0.02;

    private record Routine(MonoBehaviour owner, IEnumerator steps, int frame, double until);

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<GameObject> doomed = new List<GameObject>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    private static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();
    internal static bool building;
    internal static string pending;
    internal static double now;
    private static double fixedNow;
    private static int frame;

    /// <summary>The live objects of the scene, oldest first; prefabs are not among them.</summary>
    public static IReadOnlyList<GameObject> Objects => objects;
    public static string Scene { get; private set; }
    public static bool QuitAsked { get; internal set; }
    public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
    public static Vector3 Mouse;

    public static void Register(string scene, Action build) => scenes[scene] = build;

    /// <summary>Makes the object an asset: out of the scene until Instantiate copies it in.</summary>
    public static void Prefab(GameObject asset) => objects.Remove(asset);

    /// <summary>Empties the world and restarts the clock.</summary>
    public static void Clear()
    {
        objects.Clear();
        doomed.Clear();
        routines.Clear();
        touching.Clear();
        Keys.Clear();
        Mouse = new Vector3();
        now = fixedNow = frame = 0;
        pending = Scene = null;
        QuitAsked = false;
    }

    /// <summary>Removes every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
    public static void Load(string scene)
    {
        objects.Where(g => !g.kept).ToList().ForEach(Kill);
        Sweep();
        Scene = scene;
        building = true;
        scenes[scene]();
        building = false;
    }

    public static void Frame(float seconds)
    {
        frame++;
        now += seconds;
        // New behaviours get Awake and Start only at the start of the next frame, unlike Unity,
        // which calls Awake as soon as the object is loaded or instantiated.
        List<MonoBehaviour> fresh = Behaviours().Where(b => !b.started).ToList();
        foreach (MonoBehaviour b in fresh)
        {
            if (b.gameObject.fromScene)
            {
                // Each scene-built behaviour gets OnValidate once, before Awake. Unity calls it
                // only in the editor, when a script loads or a value changes.
                Send(b, "OnValidate");
            }
            Send(b, "Awake");
        }
        foreach (MonoBehaviour b in fresh)
        {
            b.started = true;
            Send(b, "Start");
        }

        Time.deltaTime = (float)FixedStep;
        while (fixedNow + FixedStep <= now + 1e-9)
        {
            fixedNow += FixedStep;
            Broadcast("FixedUpdate");
            Touch();
        }

        Time.deltaTime = seconds;
        Broadcast("Update");
        foreach (Routine r in routines.ToList())
        {
            if (frame > r.frame && now >= r.until - 1e-6)
            {
                routines.Remove(r);
                Resume(r.owner, r.steps);
            }
        }
        Broadcast("LateUpdate");

        doomed.ForEach(Kill);
        doomed.Clear();
        Sweep();
        if (pending != null)
        {
            string scene = pending;
            pending = null;
            Load(scene);
        }
    }

    /// <summary>Runs the routine up to its next yield, and keeps it until the yield is over.</summary>
    internal static void Resume(MonoBehaviour owner, IEnumerator steps)
    {
        if (steps.MoveNext())
        {
            routines.Add(new Routine(owner, steps, frame, steps.Current is WaitForSeconds wait ? now + wait.seconds : 0));
        }
    }

    private static IEnumerable<MonoBehaviour> Behaviours() =>
        objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>());

    private static void Broadcast(string message)
    {
        foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
        {
            Send(b, message);
        }
    }

    private static void Send(MonoBehaviour b, string message, params object[] args) =>
        b.GetType().GetMethod(message, Members)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

    /// <summary>Trigger check: boxes centred on position and sized by localScale, rotation ignored.</summary>
    private static void Touch()
    {
        // Any two objects with a Collider trigger here, and both sides' behaviours get
        // OnTriggerEnter, with no Rigidbody or trigger flag needed, unlike Unity. OnTriggerStay
        // and OnTriggerExit are not sent.
        List<GameObject> bodies = objects.Where(g => !g.dead && g.GetComponent<Collider>() != null).ToList();
        var overlaps = new HashSet<(GameObject, GameObject)>();
        foreach (GameObject a in bodies)
        {
            foreach (GameObject b in bodies.Where(b => b != a && Overlap(a.transform, b.transform)))
            {
                overlaps.Add((a, b));
                if (!touching.Contains((a, b)))
                {
                    a.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", b.GetComponent<Collider>()));
                }
            }
        }
        touching = overlaps;
    }

    private static bool Overlap(Transform a, Transform b) =>
        Near(a.position.x - b.position.x, a.localScale.x + b.localScale.x) &&
        Near(a.position.y - b.position.y, a.localScale.y + b.localScale.y) &&
        Near(a.position.z - b.position.z, a.localScale.z + b.localScale.z);

    private static bool Near(float distance, float sizes) => Math.Abs(distance) * 2 < Math.Abs(sizes);

    private static void Kill(GameObject g)
    {
        g.dead = true;
        g.transform.SetParent(null, true);
        g.transform.children.ToList().ForEach(child => Kill(child.gameObject));
    }

    private static void Sweep()
    {
        objects.RemoveAll(g => g.dead);
        routines.RemoveAll(r => r.owner.gameObject.dead);
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time => (float)Host.now;
}

public enum KeyCode
{
    /// <summary>
    /// Only three keys, numbered from zero, unlike Unity's KeyCode, which has many keys with their
    /// own values.
    /// </summary>
    A,
    D,
    S,
}

public static class Input
{
    public static bool GetKey(KeyCode key) => Host.Keys.Contains(key);
    public static Vector3 mousePosition => Host.Mouse;
}

public static class Application
{
    /// <summary>
    /// Only sets QuitAsked for Program to check, where Unity closes the running player.
    /// </summary>
    public static void Quit() => Host.QuitAsked = true;
}
