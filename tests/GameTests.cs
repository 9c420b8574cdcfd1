/*
 * Plays the game on the stub engine and checks it frame by frame. Each test seeds Random,
 * registers and loads Game, then steers the player with messages as the input system would. It
 * advances time with Engine.Run and reads private fields by reflection. The engine's world, clock
 * and scene are static, so tests run one at a time, and each load kills what the last test left
 * except objects kept across loads. Times in seconds are rounded to whole frames, so checks placed
 * just before and after a deadline bracket it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// This is one stub frame, so Engine.Run(Frame) advances exactly one Step.
    /// </summary>
    private const float Frame = 1 / 60f;

    /// <summary>
    /// Only non-public instance fields are found. A public or missing field makes GetField return
    /// null and throws NullReferenceException.
    /// </summary>
    private static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static T Find<T>() { return Object.FindObjectOfType<T>(); }

    private static Player StartGame()
    {
        Random.InitState(1);
        Scenes.Register();
        Engine.Load("Game");
        return Find<Player>();
    }

    private static List<GameObject> All<T>() { return Engine.World.Where(g => g.GetComponent<T>() != null).ToList(); }

    private static void Fire(Player player) { player.gameObject.SendMessage("OnFire", new InputValue(true)); }

    /// <summary>
    /// The player is hit for all remaining health, then one frame is run. The requested scene load
    /// happens at the end of that frame.
    /// </summary>
    private static void Die(Player player, Vector3 position)
    {
        player.transform.position = position;
        var health = player.GetComponent<HealthManager>();
        health.Hit(health.GetHealth());
        Engine.Run(Frame);
    }

    [Fact]
    public void MoveGoesAtMoveSpeedAndStopsAtTheViewEdgeLessPadding()
    {
        var player = StartGame();
        float x = player.transform.position.x;
        player.gameObject.SendMessage("OnMove", new InputValue(new Vector2(-1, -1)));
        // In 0.1 s, which is 6 frames, x should drop by moveSpeed × 0.1.
        Engine.Run(0.1f);
        Assert.Equal(x - Get<float>(player, "moveSpeed") * 0.1f, player.transform.position.x, 3);
        // With the view starting at x -4.5 and y -8 and paddings of 0.5 and 1, the ship stops at
        // (-4, -7).
        Engine.Run(2);
        Assert.Equal(-4.5f + Get<float>(player, "leftPadding"), player.transform.position.x, 3);
        Assert.Equal(-8 + Get<float>(player, "bottomPadding"), player.transform.position.y, 3);
    }

    [Fact]
    public void FireMakesOneProjectileAboveTheShipThatGoesUpAndEndsAfterItsLifetime()
    {
        var player = StartGame();
        Scenes.Set(player, "projectileLifetime", 0.5f);
        Fire(player);
        Fire(player);
        // The second fire in the same frame adds no shot. Since no blocks exist yet, the single
        // Rigidbody2D object is that shot.
        var shot = Assert.Single(All<Rigidbody2D>());
        Assert.True(shot.transform.position == player.transform.position + new Vector3(0, 0.1f));
        Assert.Equal(Get<float>(player, "projectileSpeed"), shot.GetComponent<Rigidbody2D>().velocity.y);
        // With a 0.5 s lifetime, the shot is alive after 27 frames and gone after 33, having hurt
        // no one and scored nothing.
        Engine.Run(0.45f);
        Assert.True(shot);
        Assert.Equal(3, player.GetComponent<HealthManager>().GetHealth());
        Assert.Equal(0, Find<ScoreKeeper>().GetScore());
        Engine.Run(0.1f);
        Assert.False(shot);
    }

    [Fact]
    public void WaveMakesAHeadAndBodyAtTheFirstWaypointThatFollowTheWaypointsAndEndAtTheLast()
    {
        StartGame();
        var spawner = Find<EnemySpawner>();
        Engine.Run(1);
        // The seed is reset just before the spawn frame, so Random.value drawn in that frame
        // repeats the value read here.
        Random.InitState(2);
        float value = Random.value;
        Random.InitState(2);
        Engine.Run(Frame);
        var head = Assert.Single(All<Pathfinder>());
        var wave = spawner.GetCurrentWave();
        var waypoints = wave.GetWaypoints();
        Assert.True(head.transform.position == waypoints[0].position);
        Assert.Equal(Get<GameObject>(spawner, "head").GetComponent<Collider2D>().radius, head.GetComponent<Collider2D>().radius);
        Engine.Run(wave.GetSpawnTime());
        var body = All<Pathfinder>().Last();
        Assert.True(body.transform.position == waypoints[0].position);
        Assert.Equal(Get<GameObject>(spawner, "body").GetComponent<Collider2D>().radius, body.GetComponent<Collider2D>().radius);
        int reached = 1;
        var last = head.transform.position;
        var snake = new HashSet<GameObject>();
        bool spawning = true;
        // The loop is capped at 1200 frames, or 20 s. The head must meet every waypoint in turn
        // and end on the last one.
        for (int i = 0; head && i < 1200; i++)
        {
            last = head.transform.position;
            // Pathfinders are gathered only while this wave is current, so the count covers one
            // wave.
            spawning &= spawner.GetCurrentWave() == wave;
            if (spawning) { snake.UnionWith(All<Pathfinder>()); }
            if (reached < waypoints.Count && last == waypoints[reached].position) { reached++; }
            Engine.Run(Frame);
        }
        Assert.False(head);
        Assert.Equal(waypoints.Count, reached);
        Assert.True(last == waypoints[^1].position);
        // With value 0.37, a three-enemy wave expects 1 + (int)(3.7 + 1) + 3 = 8 objects.
        Assert.Equal(1 + (int)(value * 10 + 1) + wave.GetEnemyCount(), snake.Count);
    }

    [Fact]
    public void BlockRowAppearsAtTheTopWithAGapFallsAndEndsBelowTheView()
    {
        StartGame();
        Engine.Run(1 + Frame);
        var row = All<Box>();
        Assert.InRange(row.Count, 1, 17);
        Assert.All(row, block => Assert.Equal(8, block.transform.position.y));
        Engine.Run(1);
        float fallSpeed = Get<float>(row[0].GetComponent<Box>(), "fallSpeed");
        Assert.All(row, block => Assert.Equal(8 - fallSpeed, block.transform.position.y, 0.1));
        // The blocks should still exist 0.1 s before falling the view's 16 units and be gone 0.1 s
        // after. With fallSpeed 2, that is 7.9 and 8.1 s after the row appears.
        Engine.Run(16 / fallSpeed - 1.1f);
        Assert.All(row, block => Assert.True(block));
        Engine.Run(0.2f);
        Assert.All(row, block => Assert.False(block));
    }

    [Fact]
    public void ShotsScoreTheirTargetsModTenTimesForGoldenAndDestroyBoth()
    {
        var player = StartGame();
        Engine.Run(1.1f);
        var keeper = Find<ScoreKeeper>();
        var blocks = All<Box>().Where(g => g.transform.position.x < 4).OrderBy(g => g.transform.position.x).ToList();
        var plain = blocks[^1];
        var golden = blocks[^3];
        golden.GetComponent<HealthManager>().SetGolden();
        int mod = Get<int>(plain.GetComponent<HealthManager>(), "scoreMod");
        player.transform.position = new Vector3(plain.transform.position.x, -6);
        Fire(player);
        Engine.Run(0.15f);
        player.transform.position = new Vector3(golden.transform.position.x, -6);
        Fire(player);
        Engine.Run(1.2f);
        // A plain block adds scoreMod and a golden block adds ten times it. With scoreMod 5, the
        // total is 55.
        Assert.Equal(mod + 10 * mod, keeper.GetScore());
        Assert.False(plain);
        Assert.False(golden);
        Assert.DoesNotContain(All<Rigidbody2D>(), g => g.GetComponent<Box>() == null);
    }

    [Fact]
    public void ContactTakesDamageOnceThenWaitsOutTheIframe()
    {
        var player = StartGame();
        Engine.Run(1.1f);
        var health = player.GetComponent<HealthManager>();
        var (block, other) = (All<Box>()[0], All<Box>()[1]);
        // The player at (-0.3, -7) with radius 0.3 overlaps the first block, since 0.3 < 0.55. It
        // does not overlap the second, since 0.6 > 0.55.
        block.GetComponent<Rigidbody2D>().velocity = other.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        block.transform.position = new Vector3(0, -7);
        other.transform.position = new Vector3(0.3f, -7);
        Engine.Run(Frame);
        player.transform.position = new Vector3(-0.3f, -7);
        Engine.Run(0.1f);
        Assert.Equal(2, health.GetHealth());
        other.transform.position = new Vector3(3, -7);
        // While the player stays in contact, there is no second hit at iframe - 0.2 s in total,
        // but one arrives by iframe + 0.2 s.
        Engine.Run(Get<float>(health, "iframe") - 0.3f);
        Assert.Equal(2, health.GetHealth());
        Engine.Run(0.4f);
        Assert.Equal(1, health.GetHealth());
    }

    [Fact]
    public void DeathKeepsThePlayersPositionAndTheScoreAndLoadsDead()
    {
        var player = StartGame();
        Engine.Run(Frame);
        var keeper = Find<ScoreKeeper>();
        keeper.ModifyScore(42);
        Die(player, new Vector3(-1.5f, -4));
        Assert.Equal("Dead", Engine.Scene);
        Assert.Equal(42, keeper.GetScore());
        Assert.True(keeper.GetPlayerPos() == new Vector3(-1.5f, -4));
    }

    [Fact]
    public void HudShowsHealthAndNineDigitScoreAfterResettingIt()
    {
        var player = StartGame();
        var keeper = Find<ScoreKeeper>();
        // The 5 added before the first frame is gone after that frame.
        keeper.ModifyScore(5);
        Engine.Run(Frame);
        Assert.Equal(0, keeper.GetScore());
        keeper.ModifyScore(1234);
        player.GetComponent<HealthManager>().Hit(1);
        Engine.Run(Frame);
        var slider = Find<Slider>();
        Assert.Equal(3, slider.maxValue);
        Assert.Equal(2, slider.value);
        Assert.Equal("000001234", Find<TextMeshProUGUI>().text);
    }

    [Fact]
    public void DeathSequenceBeatsBreaksTheHeartTypesEachLineThenTheSecretAndLoadsGame()
    {
        Die(StartGame(), new Vector3(2, -5));
        var sequence = Find<DeathSequence>();
        var heart = Get<GameObject>(sequence, "heart");
        var canvas = Find<Canvas>();
        var box = Get<TextMeshProUGUI>(sequence, "textBox");
        var voices = Get<List<Dialogue>>(sequence, "voiceLines").Select(d => d.GetDialogue()).ToList();
        string secret = Get<List<Dialogue>>(sequence, "secretLines").Single().GetDialogue();
        Assert.True(heart.transform.position == new Vector3(2, -5));
        // After 1.6 s there are one or two beats. By 3.1 s the heart is hidden, the camera is back
        // where it started and the canvas is still hidden.
        Engine.Run(1.6f);
        Assert.InRange(Get<int>(sequence, "beats"), 1, 2);
        Assert.True(heart.GetComponent<SpriteRenderer>().enabled);
        Engine.Run(1.5f);
        Assert.False(heart.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Camera.main.transform.position == Get<Vector3>(sequence, "initialPosition"));
        Assert.False(canvas.enabled);
        var texts = new List<string> { "" };
        // For up to 3600 frames (60 s), each change of the text box is recorded and must come with
        // the canvas shown, until Game loads again.
        for (int i = 0; Engine.Scene == "Dead" && i < 3600; i++)
        {
            if (texts[^1] != box.text)
            {
                Assert.True(canvas.enabled);
                texts.Add(box.text);
            }
            Engine.Run(Frame);
        }
        Assert.Equal("Game", Engine.Scene);
        var full = texts.Where(t => voices.Contains(t) || t == secret).ToList();
        Assert.Equal(voices.OrderBy(t => t), full.Take(2).OrderBy(t => t));
        Assert.Equal(new[] { secret }, full.Skip(2));
        // Both voice lines come first in either order, then the secret line. Every prefix of each
        // line must have been shown.
        Assert.All(voices.Append(secret), line => Assert.All(Enumerable.Range(1, line.Length), n => Assert.Contains(line[..n], texts)));
    }

    [Fact]
    public void RulesWaveValuesFollowMoveSpeedAndASecondScoreKeeperStandsDown()
    {
        StartGame();
        var wave = Get<List<WaveConfigSO>>(Find<EnemySpawner>(), "waveConfigs")[0];
        wave.SetValues();
        // For example, with moveSpeed 4 the spawn time is 0.15 and the turn speed is 10.
        Assert.Equal(0.6f / wave.GetMoveSpeed(), wave.GetSpawnTime(), 5);
        Assert.Equal(wave.GetMoveSpeed() * 2.5f, wave.GetTurnSpeed(), 5);
        var keeper = Find<ScoreKeeper>();
        Engine.Load("Game");
        // Reloading Game builds a second ScoreKeeper, yet the first one is still the one found.
        Assert.Same(keeper, Find<ScoreKeeper>());
    }
}
