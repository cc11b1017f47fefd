// Builds the game's scene in code, as Unity would load it: the objects, components and serialized
// fields that src/ reads, set by field name as Unity's serializer would. Placeholders only: no art.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the handles to the scene's objects that Describe and the tests read; the private
/// constructor does all the wiring.
/// </summary>
public class Scene
{
    public Camera camera;
    public PlayerControl control;
    public SpawnManager spawnManager;
    public Transform groundContainer, obstacleContainer;
    public Transform[] dinos;
    public GameObject start, gameover, status;
    public GameObject[] obstacles, items;
    public TextMeshProUGUI score, bonus;
    public RawImage warning;
    public RawImage[] hearts = new RawImage[3];

    /// <summary>
    /// Host.Reset runs first, so roots, keys and routines left by an earlier scene in the same
    /// process are gone before the new objects register in Host.Roots.
    /// </summary>
    public static Scene Build()
    {
        Host.Reset();
        return new Scene();
    }

    /// <summary>
    /// Awake already runs inside each AddComponent, since that calls Host.Wake. Start runs only on
    /// the first Host.Frame after this, and by then every field below is set.
    /// </summary>
    private Scene()
    {
        camera = new GameObject("Main Camera").AddComponent<Camera>();
        // The tests expect the field of view to return to exactly this value once the Camera item
        // runs out.
        camera.fieldOfView = 37.74577f;
        GameObject player = new GameObject("PlayerControl");
        // The tag lets GameObject.FindGameObjectWithTag reach this object.
        player.tag = "PlayerControl";
        control = player.AddComponent<PlayerControl>();
        // The order is standing, sliding, flying, dead, the indexes Describe and the tests use.
        // Only the first two get a Rigidbody and collider from Dino, so Physics never moves the
        // flying or dead one. Dino parents to control, so this line needs the one above it.
        dinos = new Transform[] { Dino("standing", 0.5f), Dino("sliding", 0.3f), Make("flying", player.transform, 1.5f).transform, Make("dead", player.transform).transform };
        // New puts a fresh instance into the nested field first; Set then fills that instance, not
        // control itself.
        Set(New(control, "_dinos"), "standingDino", dinos[0], "slidingDino", dinos[1], "flyingDino", dinos[2], "deadDino", dinos[3]);

        Transform canvas = new GameObject("Canvas").transform;
        start = Make("start", canvas);
        gameover = Make("gameover", canvas);
        // Describe and the game-over test find this text by the name "Score" under gameover.
        Make("Score", gameover.transform).AddComponent<TextMeshProUGUI>();
        status = Make("status", canvas);
        score = Make("score", status.transform).AddComponent<TextMeshProUGUI>();
        bonus = Make("bonus", status.transform).AddComponent<TextMeshProUGUI>();
        // The bonus text is preset here and hidden; nothing here sets it again.
        bonus.text = "+100";
        bonus.gameObject.SetActive(false);
        warning = Make("warning", status.transform).AddComponent<RawImage>();
        warning.gameObject.SetActive(false);
        // hearts has three slots, so three images are made, in the order handed to Status as
        // _redHearts.
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i] = Make("heart", status.transform).AddComponent<RawImage>();
        }
        Status statusBar = status.AddComponent<Status>();
        Set(statusBar, "_score", score, "_bonus", bonus, "_warning", warning, "_redHearts", hearts);
        Set(New(control, "_screens"), "start", start, "gameover", gameover, "status", status);

        GameObject spawner = new GameObject("SpawnManager");
        spawnManager = spawner.AddComponent<SpawnManager>();
        groundContainer = Make("ground", spawner.transform).transform;
        obstacleContainer = Make("obstacles", spawner.transform).transform;
        // Far comes before near, matching the order of backgrounds below.
        Transform[] bgContainers = { Make("far", spawner.transform).transform, Make("near", spawner.transform).transform };
        Set(control, "_spawnManager", spawnManager, "_camera", camera);

        // Prefabs stay under an inactive object, so they never run themselves.
        Transform prefabs = new GameObject("Prefabs").transform;
        // The object is deactivated before any prefab gets a component, so Host.Wake skips them
        // and Host.Collect hides the whole subtree from Send, Physics and Describe. Copies made by
        // Instantiate are active under their containers and wake there.
        prefabs.gameObject.SetActive(false);
        GameObject ground = Segment(prefabs, "ground", "Ground", 0f);
        // A ground copy at height 0 has its top at 0.25, so Physics rests the 0.5-high standing
        // dino at 0.25 + 0.25 = 0.5, the height the jump test expects after landing.
        ground.AddComponent<BoxCollider>().size = new Vector3(5.8f, 0.5f, 0f);
        // Far moves left at 0.6 and near at 1.4, both slower than the 2.9 default of the other
        // segments.
        GameObject[] backgrounds = { Segment(prefabs, "far", "Untagged", 2f, 0.6f, 0f, 2f), Segment(prefabs, "near", "Untagged", 1.2f, 1.4f, 0f, 1f) };
        foreach (GameObject background in backgrounds)
        {
            background.AddComponent<MeshRenderer>().bounds.size = new Vector3(12f, 3f, 0f);
        }
        // The index order pairs with _obsProbDist below: 40 for empty, 30 cactus, 20 bird, 10
        // asteroid, summing to 100. Only the asteroid gets a downSpeed.
        obstacles = new GameObject[]
        {
            Obstacle(prefabs, "empty", 0.5f, new Vector3()),
            Obstacle(prefabs, "cactus", 0.5f, new Vector3(0.4f, 0.5f, 0f)),
            Obstacle(prefabs, "bird", 0.8f, new Vector3(0.5f, 0.3f, 0f)),
            Obstacle(prefabs, "asteroid", 4f, new Vector3(0.5f, 0.5f, 0f), 0.5f)
        };
        // The index order is what the tests use as items[0] to items[7]. Each tag is "ITEM::" plus
        // the name, the prefix Describe and the tests filter on.
        string[] itemNames = { "Rocket", "FastForward", "Hourglass", "ControlSwitch", "Coin", "Heart", "Damage", "Camera" };
        items = Array.ConvertAll(itemNames, name => Segment(prefabs, name, "ITEM::" + name, 0.5f));
        foreach (GameObject item in items)
        {
            // Unlike an obstacle's, an item's collider sits on its root.
            item.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0f);
        }
        // Both weight arrays sum to 100; Play.Load overwrites them for each test.
        Set(spawnManager, "_groundPrefab", ground, "_bgPrefab", backgrounds, "_obstacles", obstacles, "_obsProbDist", new int[] { 40, 30, 20, 10 },
            "_items", items, "_itemsProbDist", new int[] { 13, 13, 13, 13, 12, 12, 12, 12 }, "_groundContainer", groundContainer,
            "_obstacleContainer", obstacleContainer, "_bgContainer", bgContainers, "_statusBar", statusBar);
    }

    // Sets serialized fields by name, private ones too: a name, then its value, and so on.
    public static void Set(object target, params object[] fields)
    {
        // Names and values alternate, so fields must have an even length. Each name has to be a
        // field of the target's runtime type, or Field gives null and SetValue throws.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
        }
    }

    // One line of what a player sees.
    public string Describe()
    {
        // The screen named is the first of start and gameover that is active, else the status bar.
        StringBuilder line = new StringBuilder(string.Format("{0:0.00} s | {1}", Host.GameTime, start.activeSelf ? "start screen" : gameover.activeSelf ? "game over" : "status bar"));
        foreach (Transform dino in Array.FindAll(dinos, d => d.gameObject.activeSelf))
        {
            line.AppendFormat(" | {0} dino, height {1:0.00}", dino.gameObject.name, dino.position.y);
        }
        if (status.activeSelf)
        {
            line.AppendFormat(" | score {0} | hearts {1}", score.text, Array.FindAll(hearts, heart => heart.gameObject.activeSelf).Length);
            line.Append(bonus.gameObject.activeSelf ? " | bonus " + bonus.text : "");
            line.Append(warning.gameObject.activeSelf ? " | WARNING" : "");
        }
        line.AppendFormat(" | field of view {0:0.##}, tilt {1}", camera.fieldOfView, camera.transform.rotation.eulerAngles.x);
        float x = control.transform.position.x;
        // Keeps enabled obstacle meshes and items whose x is beyond the player's x minus 0.5, so
        // one being passed still shows. Active leaves out the inactive prefabs, and the tag test
        // leaves out the dinos' colliders.
        List<Collider> ahead = Host.Active<Collider>().FindAll(c => c.enabled && c.transform.position.x > x - 0.5f && (c.gameObject.tag == "Obstacle" || c.gameObject.tag.StartsWith("ITEM::")));
        ahead.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        // Sorted by x, only the nearest three are printed; with four ahead, the farthest is
        // dropped.
        foreach (Collider collider in ahead.GetRange(0, Math.Min(3, ahead.Count)))
        {
            line.AppendFormat(" | {0} {1:0.0} ahead at height {2:0.0}", collider.gameObject.tag, collider.transform.position.x - x, collider.transform.position.y);
        }
        line.Append(gameover.activeSelf ? " | " + gameover.transform.Find("Score").GetComponent<TextMeshProUGUI>().text : "");
        return line.ToString();
    }

    private static FieldInfo Field(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    // Fills a [System.Serializable] field with a new instance, as Unity's serializer does.
    private static object New(object target, string field)
    {
        // Passing true lets a non-public parameterless constructor be used too.
        object value = Activator.CreateInstance(Field(target, field).FieldType, true);
        Set(target, field, value);
        return value;
    }

    /// <summary>
    /// The parent is set before Translate, and Translate adds to the local position, so height is
    /// an offset above the parent.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float height = 0f, string tag = "Untagged")
    {
        GameObject made = new GameObject(name);
        made.tag = tag;
        made.transform.parent = parent;
        made.transform.Translate(Vector3.up * height);
        return made;
    }

    /// <summary>
    /// Parents the dino to control's object and sets the Dino script's pc field. The collider is
    /// 0.5 wide and as high as given.
    /// </summary>
    private Transform Dino(string name, float height)
    {
        GameObject dino = Make(name, control.transform);
        dino.AddComponent<Rigidbody>();
        dino.AddComponent<BoxCollider>().size = new Vector3(0.5f, height, 0f);
        Set(dino.AddComponent<Dino>(), "pc", control);
        return dino.transform;
    }

    /// <summary>
    /// The default leftSpeed of 2.9 is the unit that PlayerTests.Speed divides by.
    /// </summary>
    private static GameObject Segment(Transform prefabs, string name, string tag, float height, float leftSpeed = 2.9f, float downSpeed = 0f, float depth = 0f)
    {
        GameObject segment = Make(name, prefabs, 0f, tag);
        Set(segment.AddComponent<SegmentControl>(), "_height", height, "_leftSpeed", leftSpeed, "_downSpeed", downSpeed, "_depth", depth);
        return segment;
    }

    // An obstacle root holds its SegmentControl; its first child the collider and renderer, off on "empty".
    private static GameObject Obstacle(Transform prefabs, string name, float height, Vector3 size, float downSpeed = 0f)
    {
        GameObject root = Segment(prefabs, name, name == "empty" ? "Empty" : "Untagged", height, 2.9f, downSpeed);
        GameObject mesh = Make(name + " mesh", root.transform, 0f, "Obstacle");
        MeshCollider collider = mesh.AddComponent<MeshCollider>();
        collider.size = size;
        // Only the zero-size "empty" obstacle ends up with its collider and renderer off, so
        // nothing can meet it.
        collider.enabled = size.x > 0f;
        mesh.AddComponent<MeshRenderer>().enabled = collider.enabled;
        return root;
    }
}
