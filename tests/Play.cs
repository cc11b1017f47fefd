using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stand-in's world is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scene that example/ builds as a player would: one frame at load, then keys and seconds.
static class Play
{
    // By default only empty segments and no items come, so that only what a test places meets the dino.
    public static Scene Load(int[] obstacles = null, int[] items = null)
    {
        Scene scene = Scene.Build();
        Scene.Set(scene.spawnManager, "_obsProbDist", obstacles ?? new[] { 100, 0, 0, 0 });
        Scene.Set(scene.spawnManager, "_itemsProbDist", items ?? new int[8]);
        // One load frame, as Program does, so Start has run before the test acts.
        Host.Frame();
        return scene;
    }

    public static Scene Start(int[] obstacles = null, int[] items = null)
    {
        Scene scene = Load(obstacles, items);
        Key(KeyCode.Space);
        Host.Run(0.5f);
        return scene;
    }

    public static void Key(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
    }

    public static GameObject Place(GameObject prefab, float x, Transform parent) => Object.Instantiate(prefab, new Vector3(x, 0f, 0f), Quaternion.identity, parent);

    // How far each segment moves left in one frame.
    public static float[] Moves(List<SegmentControl> segments)
    {
        // Read before the frame, so a move to the left comes out positive: 2.9 × 0.02 = 0.058 per
        // frame at speed factor 1.
        float[] x = segments.ConvertAll(s => s.transform.position.x).ToArray();
        Host.Frame();
        for (int i = 0; i < x.Length; i++)
        {
            x[i] -= segments[i].transform.position.x;
        }
        return x;
    }
}
