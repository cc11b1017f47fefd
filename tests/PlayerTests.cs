/*
 * Plays whole runs through Play and checks what a player would see: jumps, slides, losing and
 * regaining hearts, each timed or instant item, and game over with restart. Each test builds a
 * fresh scene with Play.Start, which by default spawns only empty segments and no items, then
 * places prefabs itself at chosen x positions. Pick drops one item under the spawner and runs one
 * frame; Speed reads the track's speed factor from one frame of the newest ground. All assertions
 * read the handles Scene keeps, so they depend on its index orders of dinos, obstacles and items.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    // Runs the dino into an item, as SpawnManager places it.
    private static void Pick(Scene scene, int item)
    {
        Play.Place(scene.items[item], -2.6f, scene.spawnManager.transform);
        Host.Frame();
    }

    // The track's speed factor, from how far the newest ground moves in one frame.
    private static float Speed(Scene scene)
    {
        Transform ground = scene.groundContainer.GetChild(scene.groundContainer.childCount - 1);
        // A segment at factor 1 moves 2.9 × 0.02 = 0.058 a frame, so a move of 0.116 reads as 2
        // and one of 1.45 as 25.
        return Play.Moves(new List<SegmentControl> { ground.GetComponent<SegmentControl>() })[0] / (2.9f * Host.FrameTime);
    }

    private static bool Shows(Component component) => component.gameObject.activeSelf;

    [Fact]
    public void UpArrowJumpsTwiceInTheAirAndLandingGivesBothBack()
    {
        // Expects a second jump in the air to add speed and a third to leave only gravity's pull.
        // After landing the dino should rest at 0.5 and be able to jump again.
        Scene scene = Play.Start();
        Rigidbody body = scene.dinos[0].GetComponent<Rigidbody>();
        Play.Key(KeyCode.UpArrow);
        Assert.True(body.velocity.y > 5f);
        Host.Run(0.3f);
        float velocity = body.velocity.y;
        Play.Key(KeyCode.UpArrow);
        Assert.True(body.velocity.y > velocity + 2f);
        velocity = body.velocity.y;
        Play.Key(KeyCode.UpArrow);
        Assert.True(body.velocity.y < velocity);
        Host.Run(3f);
        Assert.Equal(0.5f, scene.dinos[0].position.y, 2);
        Play.Key(KeyCode.UpArrow);
        Assert.True(body.velocity.y > 5f);
    }

    [Fact]
    public void DownArrowSlidesForTwoSecondsUnderALowObstacle()
    {
        // The bird at x −1 must not cost a heart during the slide, which ends by itself after 2.1
        // s. UpArrow ends a slide early. A Rocket taken after a slide began in the air hides the
        // standing dino until the Rocket runs out.
        Scene scene = Play.Start();
        Play.Place(scene.obstacles[2], -1f, scene.obstacleContainer);
        Play.Key(KeyCode.DownArrow);
        Host.Run(1.9f);
        Assert.True(Shows(scene.dinos[1]));
        Assert.Equal(3, scene.control.GetLives());
        Host.Run(0.2f);
        Assert.False(Shows(scene.dinos[1]));

        Play.Key(KeyCode.DownArrow);
        Host.Run(0.5f);
        Play.Key(KeyCode.UpArrow);
        Host.Run(0.1f);
        Assert.True(Shows(scene.dinos[0]));

        Host.Run(1f);
        Play.Key(KeyCode.UpArrow);
        Host.Run(0.6f);
        Play.Key(KeyCode.DownArrow);
        Play.Place(scene.items[0], -2.4f, scene.spawnManager.transform);
        Host.Run(2.2f);
        Assert.False(Shows(scene.dinos[0]));
        Host.Run(9f);
        Assert.True(Shows(scene.dinos[0]));
    }

    [Fact]
    public void RunningIntoAnObstacleTakesAHeartAndHidesIt()
    {
        // Expects the hit to take the third heart and switch off the bird's collider and renderer,
        // so it can't hit twice.
        Scene scene = Play.Start();
        GameObject bird = Play.Place(scene.obstacles[2], -1f, scene.obstacleContainer);
        Host.Run(1f);
        Assert.Equal(2, scene.control.GetLives());
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(scene.hearts, Shows));
        Assert.False(bird.transform.GetChild(0).GetComponent<MeshCollider>().enabled);
        Assert.False(bird.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void TimedItemsLastTenSecondsWithAWarningThenAllIsReset()
    {
        // Checks each timed item over its 10 s. Rocket flies at factor 25 and ignores UpArrow.
        // FastForward doubles the speed and Hourglass halves it. ControlSwitch swaps the arrow
        // keys. Camera sets field of view 28 and tilt 5, showing the warning between 7.6 s and
        // 10.1 s.
        Scene scene = Play.Start();
        Rigidbody body = scene.dinos[0].GetComponent<Rigidbody>();
        Pick(scene, 0);
        Assert.True(Shows(scene.dinos[2]));
        Assert.Equal(25f, Speed(scene), 1);
        Play.Key(KeyCode.UpArrow);
        Assert.Equal(0f, body.velocity.y);
        Host.Run(10f);
        Assert.True(Shows(scene.dinos[0]));
        Assert.False(Shows(scene.dinos[2]));
        Assert.Equal(1f, Speed(scene), 1);

        Pick(scene, 1);
        Assert.Equal(2f, Speed(scene), 1);
        Host.Run(9f);
        // A slide started just before FastForward ends still hides the standing dino after the
        // speed resets.
        Play.Key(KeyCode.DownArrow);
        Host.Run(1f);
        Assert.False(Shows(scene.dinos[0]));
        Pick(scene, 2);
        Assert.Equal(0.5f, Speed(scene), 1);
        Host.Run(10f);
        Assert.Equal(1f, Speed(scene), 1);

        Pick(scene, 3);
        Play.Key(KeyCode.DownArrow);
        Assert.True(body.velocity.y > 5f);
        Host.Run(2f);
        Play.Key(KeyCode.UpArrow);
        Assert.True(Shows(scene.dinos[1]));
        Host.Run(10f);
        Play.Key(KeyCode.DownArrow);
        Assert.True(Shows(scene.dinos[1]));
        Host.Run(2.1f);
        Play.Key(KeyCode.UpArrow);
        Assert.True(body.velocity.y > 5f);
        Host.Run(2f);

        Pick(scene, 7);
        Assert.Equal(28f, scene.camera.fieldOfView);
        Assert.Equal(5f, scene.camera.transform.rotation.eulerAngles.x);
        Host.Run(7.6f);
        Assert.True(Shows(scene.warning));
        Host.Run(2.5f);
        Assert.False(Shows(scene.warning));
        Assert.Equal(37.74577f, scene.camera.fieldOfView);
        Assert.Equal(0f, scene.camera.transform.rotation.eulerAngles.x);
    }

    [Fact]
    public void CoinHeartAndDamageActAtOnce()
    {
        // InRange allows one point more than the coin's 100 within that frame. A Heart at three
        // hearts leaves three, Damage takes one, and the next Heart gives it back.
        Scene scene = Play.Start();
        Status status = scene.status.GetComponent<Status>();
        int score = status.GetScore();
        Pick(scene, 4);
        Assert.InRange(status.GetScore() - score, 100, 101);
        Assert.True(Shows(scene.bonus));
        Host.Run(2.1f);
        Assert.False(Shows(scene.bonus));
        Pick(scene, 5);
        Assert.Equal(3, scene.control.GetLives());
        Pick(scene, 6);
        Assert.Equal(2, scene.control.GetLives());
        Pick(scene, 5);
        Assert.Equal(3, scene.control.GetLives());
    }

    [Fact]
    public void NoHeartsLeftEndsTheRunUntilSpaceStartsANewOne()
    {
        // The item weights put every spawn on index 4, the Coin. Three Damage pickups while
        // sliding after FastForward end the run on the next frame with score 0.
        Scene scene = Play.Start(null, new[] { 0, 0, 0, 0, 100, 0, 0, 0 });
        GameObject cactus = Play.Place(scene.obstacles[1], 3f, scene.obstacleContainer);
        Pick(scene, 1);
        Play.Key(KeyCode.DownArrow);
        for (int i = 0; i < 3; i++)
        {
            Pick(scene, 6);
        }
        Host.Frame();
        Assert.True(scene.gameover.activeSelf);
        // Also checks that the dead dino shows, the cactus is disarmed and stops moving, no item
        // segment stays active, and the standing dino stays hidden.
        Assert.Equal("Score: 0", scene.gameover.transform.Find("Score").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Shows(scene.dinos[3]));
        Assert.False(cactus.transform.GetChild(0).GetComponent<MeshCollider>().enabled);
        Assert.Empty(Host.Active<SegmentControl>().FindAll(s => s.gameObject.tag.StartsWith("ITEM::")));
        float x = cactus.transform.position.x;
        Host.Run(1f);
        Assert.Equal(x, cactus.transform.position.x);
        Assert.False(Shows(scene.dinos[0]));
        Host.Run(1f);
        Assert.False(Shows(scene.dinos[0]));

        // Space and one frame start a new run with all three hearts and the score text back to
        // "0".
        Play.Key(KeyCode.Space);
        Host.Frame();
        Assert.True(scene.status.activeSelf);
        Assert.True(Shows(scene.dinos[0]));
        Assert.All(scene.hearts, heart => Assert.True(Shows(heart)));
        Assert.Equal("0", scene.score.text);
    }
}
