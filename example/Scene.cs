// Builds the game's scene in code, as Unity would load it: the objects, components and serialized
// fields that src/ reads, set by field name as Unity's serializer would. Placeholders only: no art.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public Camera camera;
    public PlayerControl control;
    public Transform[] dinos;
    public GameObject start;
    public GameObject gameover;
    public GameObject status;
    public TextMeshProUGUI score;
    public TextMeshProUGUI bonus;
    public RawImage warning;
    public RawImage[] hearts;
    public SpawnManager spawnManager;
    public Transform groundContainer;
    public Transform obstacleContainer;
    public GameObject[] obstacles;
    public GameObject[] items;

    public static Scene Build()
    {
        Host.Reset();
        Scene scene = new Scene();
        scene.camera = new GameObject("Main Camera").AddComponent<Camera>();
        scene.camera.fieldOfView = 37.74577f;

        GameObject player = new GameObject("PlayerControl");
        player.tag = "PlayerControl";
        scene.control = player.AddComponent<PlayerControl>();
        scene.dinos = new Transform[]
        {
            Dino(scene.control, "standing", 0.5f),
            Dino(scene.control, "sliding", 0.3f),
            Make("flying", player.transform, 1.5f).transform,
            Make("dead", player.transform).transform
        };
        object dinos = New(scene.control, "_dinos");
        string[] dinoFields = { "standingDino", "slidingDino", "flyingDino", "deadDino" };
        for (int i = 0; i < dinoFields.Length; i++)
        {
            Set(dinos, dinoFields[i], scene.dinos[i]);
        }

        Transform canvas = new GameObject("Canvas").transform;
        scene.start = Make("start", canvas);
        scene.gameover = Make("gameover", canvas);
        Make("Score", scene.gameover.transform).AddComponent<TextMeshProUGUI>();
        scene.status = Make("status", canvas);
        Status statusBar = scene.status.AddComponent<Status>();
        scene.score = Make("score", scene.status.transform).AddComponent<TextMeshProUGUI>();
        scene.bonus = Make("bonus", scene.status.transform).AddComponent<TextMeshProUGUI>();
        scene.bonus.text = "+100";
        scene.bonus.gameObject.SetActive(false);
        scene.warning = Make("warning", scene.status.transform).AddComponent<RawImage>();
        scene.warning.gameObject.SetActive(false);
        scene.hearts = new RawImage[3];
        for (int i = 0; i < scene.hearts.Length; i++)
        {
            scene.hearts[i] = Make("heart", scene.status.transform).AddComponent<RawImage>();
        }
        Set(statusBar, "_score", scene.score);
        Set(statusBar, "_bonus", scene.bonus);
        Set(statusBar, "_warning", scene.warning);
        Set(statusBar, "_redHearts", scene.hearts);
        object screens = New(scene.control, "_screens");
        Set(screens, "start", scene.start);
        Set(screens, "gameover", scene.gameover);
        Set(screens, "status", scene.status);

        GameObject spawner = new GameObject("SpawnManager");
        scene.spawnManager = spawner.AddComponent<SpawnManager>();
        scene.groundContainer = Make("ground", spawner.transform).transform;
        scene.obstacleContainer = Make("obstacles", spawner.transform).transform;
        Transform[] bgContainers = { Make("far", spawner.transform).transform, Make("near", spawner.transform).transform };
        Set(scene.control, "_spawnManager", scene.spawnManager);
        Set(scene.control, "_camera", scene.camera);

        // Prefabs stay under an inactive object, so they never run themselves.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameObject ground = Segment(prefabs, "ground", "Ground", 0f);
        ground.AddComponent<BoxCollider>().size = new Vector3(5.8f, 0.5f, 0f);
        GameObject[] backgrounds = { Segment(prefabs, "far", "Untagged", 2f, 0.6f, 0f, 2f), Segment(prefabs, "near", "Untagged", 1.2f, 1.4f, 0f, 1f) };
        foreach (GameObject background in backgrounds)
        {
            background.AddComponent<MeshRenderer>().bounds.size = new Vector3(12f, 3f, 0f);
        }
        scene.obstacles = new GameObject[]
        {
            Obstacle(prefabs, "empty", 0.5f, new Vector3()),
            Obstacle(prefabs, "cactus", 0.5f, new Vector3(0.4f, 0.5f, 0f)),
            Obstacle(prefabs, "bird", 0.8f, new Vector3(0.5f, 0.3f, 0f)),
            Obstacle(prefabs, "asteroid", 4f, new Vector3(0.5f, 0.5f, 0f), 0.5f)
        };
        string[] itemNames = { "Rocket", "FastForward", "Hourglass", "ControlSwitch", "Coin", "Heart", "Damage", "Camera" };
        scene.items = new GameObject[itemNames.Length];
        for (int i = 0; i < itemNames.Length; i++)
        {
            scene.items[i] = Segment(prefabs, itemNames[i], "ITEM::" + itemNames[i], 0.5f);
            scene.items[i].AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0f);
        }
        Set(scene.spawnManager, "_groundPrefab", ground);
        Set(scene.spawnManager, "_bgPrefab", backgrounds);
        Set(scene.spawnManager, "_obstacles", scene.obstacles);
        Set(scene.spawnManager, "_obsProbDist", new int[] { 40, 30, 20, 10 });
        Set(scene.spawnManager, "_items", scene.items);
        Set(scene.spawnManager, "_itemsProbDist", new int[] { 13, 13, 13, 13, 12, 12, 12, 12 });
        Set(scene.spawnManager, "_groundContainer", scene.groundContainer);
        Set(scene.spawnManager, "_obstacleContainer", scene.obstacleContainer);
        Set(scene.spawnManager, "_bgContainer", bgContainers);
        Set(scene.spawnManager, "_statusBar", statusBar);
        return scene;
    }

    // Sets a serialized field by name, private ones too.
    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    // One line of what a player sees.
    public string Describe()
    {
        StringBuilder line = new StringBuilder(string.Format("{0:0.00} s | {1}", Host.GameTime, start.activeSelf ? "start screen" : gameover.activeSelf ? "game over" : "status bar"));
        Transform dino = Array.Find(dinos, d => d.gameObject.activeSelf);
        line.Append(dino == null ? " | no dino" : string.Format(" | {0} dino, height {1:0.00}", dino.gameObject.name, dino.position.y));
        if (status.activeSelf)
        {
            line.AppendFormat(" | score {0} | hearts {1}", score.text, Array.FindAll(hearts, heart => heart.gameObject.activeSelf).Length);
            line.Append(bonus.gameObject.activeSelf ? " | bonus " + bonus.text : "");
            line.Append(warning.gameObject.activeSelf ? " | WARNING" : "");
        }
        line.AppendFormat(" | field of view {0:0.##}, tilt {1}", camera.fieldOfView, camera.transform.rotation.eulerAngles.x);
        float x = control.transform.position.x;
        List<Collider> ahead = Host.Active<Collider>().FindAll(c => c.enabled && c.transform.position.x > x - 0.5f && (c.gameObject.tag == "Obstacle" || c.gameObject.tag.StartsWith("ITEM::")));
        ahead.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        foreach (Collider collider in ahead.GetRange(0, Math.Min(3, ahead.Count)))
        {
            Vector3 position = collider.transform.position;
            line.AppendFormat(" | {0} {1:0.0} ahead at height {2:0.0}", collider.gameObject.tag, position.x - x, position.y);
        }
        if (gameover.activeSelf)
        {
            line.Append(" | " + gameover.transform.Find("Score").GetComponent<TextMeshProUGUI>().text);
        }
        return line.ToString();
    }

    private static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    // Fills a [System.Serializable] field with a new instance, as Unity's serializer does.
    private static object New(object target, string field)
    {
        object value = Activator.CreateInstance(Field(target, field).FieldType, true);
        Set(target, field, value);
        return value;
    }

    private static GameObject Make(string name, Transform parent, float height = 0f, string tag = "Untagged")
    {
        GameObject made = new GameObject(name);
        made.tag = tag;
        made.transform.parent = parent;
        made.transform.Translate(Vector3.up * height);
        return made;
    }

    private static Transform Dino(PlayerControl control, string name, float height)
    {
        GameObject dino = Make(name, control.transform);
        dino.AddComponent<Rigidbody>();
        dino.AddComponent<BoxCollider>().size = new Vector3(0.5f, height, 0f);
        Set(dino.AddComponent<Dino>(), "pc", control);
        return dino.transform;
    }

    private static GameObject Segment(Transform prefabs, string name, string tag, float height, float leftSpeed = 2.9f, float downSpeed = 0f, float depth = 0f)
    {
        GameObject segment = Make(name, prefabs, 0f, tag);
        SegmentControl control = segment.AddComponent<SegmentControl>();
        Set(control, "_height", height);
        Set(control, "_leftSpeed", leftSpeed);
        Set(control, "_downSpeed", downSpeed);
        Set(control, "_depth", depth);
        return segment;
    }

    // An obstacle root holds its SegmentControl; its first child the collider and renderer, off on "empty".
    private static GameObject Obstacle(Transform prefabs, string name, float height, Vector3 size, float downSpeed = 0f)
    {
        GameObject root = Segment(prefabs, name, name == "empty" ? "Empty" : "Untagged", height, 2.9f, downSpeed);
        GameObject mesh = Make(name + " mesh", root.transform, 0f, "Obstacle");
        MeshCollider collider = mesh.AddComponent<MeshCollider>();
        collider.size = size;
        collider.enabled = size.x > 0f;
        mesh.AddComponent<MeshRenderer>().enabled = collider.enabled;
        return root;
    }
}
