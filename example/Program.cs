// The start: builds the scenes MainMenu, Credits and Level in code, as the engine would load them from files,
// and plays them from typed commands, one a line, printing a status line after each (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One frame lasts a sixtieth of a second, so "hold - 60" advances Time.time by one second.
    /// Against Host's fixed step of 0.02, the first frame (0.0167 s) runs no FixedUpdate and the
    /// second (0.0333 s) runs one, which gives 50 in 60 frames.
    /// </summary>
    private const float FrameTime = 1 / 60f;
    /// <summary>
    /// Commands and status lines use a dot for decimals whatever the machine's culture, so "mouse
    /// 1.5 2" parses and 1.5 prints as 1.50.
    /// </summary>
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main()
    {
        Load("MainMenu");
        string line;
        // Stops at the end of input, or once a command has set QuitAsked; the "quit" status for
        // that command is still printed first.
        while (!Host.QuitAsked && (line = Console.ReadLine()) != null)
        {
            string output = Run(line);
            if (output != null)
            {
                Console.WriteLine(output);
            }
        }
    }

    /// <summary>Empties the world and loads the scene, as the engine does when the game starts.</summary>
    public static void Load(string scene)
    {
        Host.Clear();
        Host.Register("MainMenu", () => Menu(true));
        Host.Register("Credits", () => Menu(false));
        Host.Register("Level", Level);
        Host.Load(scene);
    }

    /// <summary>Runs one command; returns its status line, or null for a blank or comment line.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one separator, so "hold  D  5" reads like "hold D 5".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return null;
        }
        switch (words[0])
        {
            // Each when clause checks the word count before indexing. A false guard (wrong count,
            // bad number, unknown method or letter) falls through to default, so a malformed
            // command gives the unknown-command line and runs no frame.
            case "click" when words.Length == 2 && Click(words[1]):
                break;
            case "hold" when words.Length == 3 && int.TryParse(words[2], out int frames) && Hold(words[1], frames):
                break;
            // Only stores the screen position. Nothing reads it until a later click or hold runs a
            // frame, so the status printed for this command is unchanged.
            case "mouse" when words.Length == 3 && float.TryParse(words[1], Invariant, out float x) && float.TryParse(words[2], Invariant, out float y):
                Host.Mouse = new Vector3(x, y, 0);
                break;
            default:
                return "unknown command: " + line;
        }
        return Host.QuitAsked ? "quit" : Status();
    }

    /// <summary>Calls the scene's ButtonCallbacks method as that button's click would, then runs one frame.</summary>
    private static bool Click(string method)
    {
        // Looks up only public instance methods declared on ButtonCallbacks itself, so inherited
        // members such as StartCoroutine cannot be called by name. Returns false when the scene
        // has no ButtonCallbacks or no such method.
        ButtonCallbacks buttons = UnityEngine.Object.FindObjectOfType<ButtonCallbacks>();
        MethodInfo callback = typeof(ButtonCallbacks).GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (buttons == null || callback == null)
        {
            return false;
        }
        callback.Invoke(buttons, null);
        // This frame is what finishes a scene change the callback asks for: LoadSceneAsync only
        // sets Host.pending, and Host.Frame loads it at the frame's end, so the status line
        // already names the new scene.
        Host.Frame(FrameTime);
        return true;
    }

    /// <summary>
    /// Holds the named keys for the given number of frames, then releases them; "-" means no key.
    /// Letters must match KeyCode names exactly, so "d" fails, and a bad letter returns false
    /// before any frame runs. A count of zero or less runs no frame but still succeeds.
    /// </summary>
    private static bool Hold(string keys, int frames)
    {
        Host.Keys.Clear();
        foreach (char letter in keys == "-" ? "" : keys)
        {
            if (!Enum.TryParse(letter.ToString(), out KeyCode key))
            {
                return false;
            }
            Host.Keys.Add(key);
        }
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(FrameTime);
        }
        // Released afterwards so that later click commands run their frame with no key down.
        Host.Keys.Clear();
        return true;
    }

    /// <summary>
    /// Builds space-separated key=value pairs. Each Show entry is left out when no live object has
    /// that name, so a menu status has no player, health or timer.
    /// </summary>
    private static string Status()
    {
        // Counts every live object carrying an AudioSource, including objects kept across scene
        // loads.
        var parts = new List<string> { "scene=" + Host.Scene, "t=" + Number(Time.time), "music=" + Host.Objects.Count(g => g.GetComponent<AudioSource>() != null) };
        void Show(string key, string name, Func<GameObject, string> value)
        {
            GameObject found = GameObject.Find(name);
            if (found != null)
            {
                parts.Add(key + "=" + value(found));
            }
        }
        Show("cursor", "Cursor", g => Vector(g.transform.position));
        Show("player", "Player", g => Vector(g.transform.position));
        Show("health", "Player", g => g.GetComponent<Player>().Health.ToString());
        Show("speed", "Player", g => Number(g.GetComponent<Player>().Speed));
        // The timer's width is its x scale.
        Show("timer", "Timer", g => Number(g.transform.localScale.x));
        // Both this entry and tiles count only direct children.
        Show("level", "Level", g => g.transform.childCount.ToString());
        Show("tiles", "Tiles", g => g.transform.childCount.ToString());
        Show("camera", "Main Camera", g => Vector(g.transform.position));
        Show("ground", "Ground", g => Vector(g.transform.position));
        Show("uv", "Ground", g =>
        {
            // A material without this property gives a zero vector, so the entry reads (0.00,0.00)
            // until something sets it.
            Vector4 uv = g.GetComponent<Renderer>().sharedMaterial.GetVector("Vector2_64637ACA");
            return $"({Number(uv.x)},{Number(uv.y)})";
        });
        Show("hue", "Gradient", g => g.GetComponent<GradientController>().hue.ToString("0.000", Invariant));
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Two decimals in the invariant culture: 0.25 prints as 0.25, 1.5 as 1.50 and 10 as 10.00.
    /// </summary>
    private static string Number(float value) => value.ToString("0.00", Invariant);

    private static string Vector(Vector3 v) => $"({Number(v.x)},{Number(v.y)},{Number(v.z)})";

    /// <summary>
    /// The GameObject constructor adds the object to Host.objects, so it is live at once; a
    /// position left out defaults to the origin.
    /// </summary>
    private static GameObject Make(string name, string tag = "Untagged", Vector3 position = new Vector3())
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.position = position;
        return made;
    }

    /// <summary>
    /// Takes the object out of the live list so it acts as a prefab. GameObject.Find and Status no
    /// longer see it, but components holding a reference to it can still copy it.
    /// </summary>
    private static GameObject Asset(GameObject made)
    {
        Host.Prefab(made);
        return made;
    }

    /// <summary>Adds a component and sets its fields by name, as a scene file sets serialized fields.</summary>
    private static T Add<T>(GameObject owner, params object[] fields) where T : Component, new()
    {
        T component = owner.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    private static void Menu(bool withCursor)
    {
        // Ten units up and pitched 90 degrees to look straight down, the layout
        // Camera.ScreenToWorldPoint assumes.
        GameObject camera = Make("Main Camera", "MainCamera", new Vector3(0, 10, 0));
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.AddComponent<Camera>();
        GameObject music = Make("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<DontDestroyOnLoad>();
        Make("Buttons").AddComponent<ButtonCallbacks>();
        if (withCursor)
        {
            // Credits is built without a Cursor.
            Make("Cursor").AddComponent<FollowMouse>();
        }
    }

    private static void Level()
    {
        // Prefabs are made first and pulled from the scene by Asset. Only the copies the scripts
        // instantiate appear live, for example as Rock(Clone) or Tail(Clone).
        GameObject rock = Asset(Make("Rock", "Obstacle"));
        rock.AddComponent<Collider>();
        rock.AddComponent<ObjectRemover>().maxDistance = 30;
        GameObject finishLine = Asset(Make("FinishLine", "FinishLine"));
        finishLine.AddComponent<Collider>();
        finishLine.transform.localScale = new Vector3(30, 1, 1);
        // Four separate Tail prefabs, one per part. TailController gets them in order, each with a
        // spawn distance of 1.
        List<Transform> tail = Enumerable.Range(0, 4).Select(_ => Asset(Make("Tail")).transform).ToList();
        GameObject tile = Asset(Make("Tile"));
        tile.AddComponent<SpriteRenderer>();

        Transform level = Make("Level").transform;
        Transform tiles = Make("Tiles").transform;
        GameObject player = Make("Player");
        // Behaviours get Awake and Start in the order their objects were made, then in the order
        // they were added. Player is therefore set up before Movement and TailController on the
        // same object.
        Player script = player.AddComponent<Player>();
        Add<Movement>(player, "speed", 0.25f, "turnRate", 2f, "maxRightLength", 1f);
        Add<TailController>(player, "parts", tail, "spawnDistances", new List<float> { 1, 1, 1, 1 }, "container", level);
        player.AddComponent<OnHit>();
        player.AddComponent<Collider>();

        GameObject timer = Make("Timer");
        // Replaces the Timer's Transform rather than adding a second one.
        timer.AddComponent<RectTransform>();
        Add<GateTimer>(timer, "player", script, "countdown", 10f);
        Add<LevelGenerator>(Make("LevelGenerator", "LevelGenerator"), "player", player, "obstaclePrefabs", new[] { rock.transform },
            "FinishLinePrefab", finishLine.transform, "container", level, "offsetFromPlayer", new Vector3(0, 0, 15),
            "spawnWideness", 20f, "spawnRate", 3f, "finishLineDistance", 50f);

        GameObject camera = Make("Main Camera", "MainCamera");
        camera.AddComponent<Camera>();
        Add<FollowObject>(camera, "target", player.transform, "offset", new Vector3(0, 10, -5));
        GameObject ground = Make("Ground");
        ground.transform.localScale = new Vector3(10, 1, 10);
        // Given a material up front so that the uv status entry and the Gradient's colouring have
        // one to read and write.
        ground.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        Add<PlaneController>(ground, "player", player.transform, "parallaxEffect", 0.5f);
        Add<BackgroundGenerator>(Make("Background"), "prefabs", new[] { tile.transform }, "player", player.transform, "container", tiles,
            "colorFrom", new Color(0.1f, 0.2f, 0.5f), "colorTo", new Color(0.6f, 0.3f, 0.9f));
        Add<GradientController>(Make("Gradient"), "objects", new List<Transform> { ground.transform },
            "hue", 0.5f, "saturation", 0.5f, "value", 0.9f);
    }
}
