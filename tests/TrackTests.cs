/*
 * Each test builds or loads a scene through the Play, Scene and Host helpers, drives it by
 * simulated keys, frames or seconds of play, and then checks active flags, texts, child names and
 * counts. The tests cover the start screen, the score, the scrolling ground, obstacle and item
 * spawning, segment destruction, speed changes and quitting.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrackTests
{
    [Fact]
    public void StartScreenShowsUntilSpaceStartsARun()
    {
        Scene scene = Play.Load();
        Host.Run(1f);
        Assert.True(scene.start.activeSelf);
        Assert.False(scene.status.activeSelf);
        Assert.All(scene.dinos, dino => Assert.False(dino.gameObject.activeSelf));

        Play.Key(KeyCode.Space);
        Host.Frame();
        Assert.False(scene.start.activeSelf);
        Assert.True(scene.status.activeSelf);
        Assert.Equal(new[] { true, false, false, false }, System.Array.ConvertAll(scene.dinos, dino => dino.gameObject.activeSelf));
        Assert.All(scene.hearts, heart => Assert.True(heart.gameObject.activeSelf));
        Assert.Equal("0", scene.score.text);
    }

    [Fact]
    public void ScoreRisesByAHundredthAFrame()
    {
        Scene scene = Play.Start();
        Host.Run(10.1f);
        Assert.Equal("5", scene.score.text);
        Assert.Equal(5, scene.status.GetComponent<Status>().GetScore());
    }

    [Fact]
    public void TrackStandsStillBeforeTheRunThenScrollsEndlessly()
    {
        Scene scene = Play.Load();
        Transform ground = scene.groundContainer.GetChild(0);
        float x = ground.position.x;
        Host.Run(1f);
        // Before Space is pressed, a second of play must leave the ground where it was.
        Assert.Equal(x, ground.position.x);

        Play.Key(KeyCode.Space);
        Host.Run(1f);
        // The last argument compares to one decimal place, so any position that rounds to x minus
        // 2.9 passes.
        Assert.Equal(x - 2.9f, ground.position.x, 1);
        Host.Run(30f);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(ground == null);
        Assert.Equal(5, scene.groundContainer.childCount);
    }

    [Fact]
    public void ObstaclesArePickedByTheirProbabilities()
    {
        // All the weight sits on the third entry, so every obstacle picked should be the one named
        // bird.
        Scene scene = Play.Start(new[] { 0, 0, 100, 0 });
        Host.Run(6f);
        Transform last = scene.obstacleContainer.GetChild(scene.obstacleContainer.childCount - 1);
        Assert.Equal("bird", last.gameObject.name);
    }

    [Fact]
    public void AnAsteroidClearsTheObstacleBeforeIt()
    {
        Scene scene = Scene.Build();
        Scene.Set(scene.spawnManager, "_obsProbDist", new[] { 0, 100, 0, 0 });
        Host.Frame();
        // The second frame moves all the weight to the fourth entry, so the asteroid spawns right
        // after the cactus from the first frame.
        Scene.Set(scene.spawnManager, "_obsProbDist", new[] { 0, 0, 0, 100 });
        Host.Frame();
        Assert.Null(scene.obstacleContainer.Find("cactus"));
        Assert.Equal("asteroid", scene.obstacleContainer.GetChild(3).gameObject.name);
        Assert.Equal("empty", scene.obstacleContainer.GetChild(4).gameObject.name);
    }

    [Fact]
    public void ItemsComeOneAtATimeOnEmptySegments()
    {
        Scene scene = Play.Start(null, new[] { 0, 0, 0, 0, 100, 0, 0, 0 });
        int most = 0;
        for (int second = 0; second < 30; second++)
        {
            Host.Run(1f);
            // Only the highest coin count seen at the thirty sampling points is kept, so 1 means a
            // coin was seen and never two at once.
            most = System.Math.Max(most, Host.Active<SegmentControl>().FindAll(s => s.gameObject.tag == "ITEM::Coin").Count);
        }
        Assert.Equal(1, most);
    }

    [Fact]
    public void SegmentsPastTheDestroyZoneAreDestroyed()
    {
        Scene scene = Play.Start();
        // The x positions -11.5 and -11.4 sit on either side of the destroy threshold.
        GameObject past = Play.Place(scene.obstacles[1], -11.5f, scene.obstacleContainer);
        GameObject before = Play.Place(scene.obstacles[1], -11.4f, scene.obstacleContainer);
        Host.Frame();
        Assert.True(past == null);
        Assert.False(before == null);
    }

    [Fact]
    public void ChangeSpeedReachesEverySegmentAndTheScore()
    {
        Scene scene = Play.Start();
        List<SegmentControl> segments = Host.Active<SegmentControl>();
        float[] before = Play.Moves(segments);
        scene.spawnManager.ChangeSpeed(2f);
        float[] after = Play.Moves(segments);
        for (int i = 0; i < segments.Count; i++)
        {
            // Doubling the speed must double each segment's move, checked to four decimal places.
            Assert.Equal(2f * before[i], after[i], 4);
        }
        Status status = scene.status.GetComponent<Status>();
        int score = status.GetScore();
        Host.Run(5f);
        // The range allows for rounding over the five seconds.
        Assert.InRange(status.GetScore() - score, 4, 5);
    }

    [Fact]
    public void EscapeQuits()
    {
        Scene.Build();
        Play.Key(KeyCode.Escape);
        Assert.True(Host.Quit);
    }
}
