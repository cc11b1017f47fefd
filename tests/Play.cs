using UnityEngine;
using Xunit;

// The stand-in's world is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scene that example/ builds as a player would: one frame at load, then keys and seconds.
static class Play
{
    public static Scene Start(int[] obstacles = null, int[] items = null)
    {
        Scene scene = Scene.Build();
        if (obstacles != null)
        {
            Scene.Set(scene.spawnManager, "_obsProbDist", obstacles);
        }
        if (items != null)
        {
            Scene.Set(scene.spawnManager, "_itemsProbDist", items);
        }
        Host.Frame();
        Key(KeyCode.Space);
        Host.Run(0.5f);
        return scene;
    }

    public static void Key(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
    }

    public static GameObject Place(GameObject prefab, float x, Transform parent)
    {
        return Object.Instantiate(prefab, new Vector3(x, 0f, 0f), Quaternion.identity, parent);
    }
}
