// The start: it does the host's part that Unity does for the game. It builds the scenes "Game" and "Dead" in code out
// of the classes of src/, with blank placeholders for art and sound, loads "Game", then runs typed commands:
// "move X Y", "fire" and "wait S" (S seconds of frames, then one status line).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Engine.Load looks the scene's builder up by name in Engine.Scenes, so both scenes must be
// registered before the first load.
Scenes.Register();
Engine.Load("Game");
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The player is looked up again for each command because a scene load replaces every object.
    // If no active Player is found, as in the Dead scene, which builds none, the ?. skips move and
    // fire.
    var player = Object.FindObjectOfType<Player>()?.gameObject;
    try
    {
        // A blank line splits into no words, so words[0] throws IndexOutOfRangeException and the
        // help text is printed. A missing number after move or wait does the same.
        switch (words[0])
        {
            // The vector is wrapped in an InputValue and sent by name, the way the input system
            // reaches Player's handler. float.Parse throws FormatException on text that is not a
            // number.
            case "move": player?.SendMessage("OnMove", new InputValue(new Vector2(float.Parse(words[1]), float.Parse(words[2])))); break;
            case "fire": player?.SendMessage("OnFire", new InputValue(true)); break;
            // For example, "wait 0.5" runs MathF.Round(0.5 × 60) = 30 frames and then prints one
            // status line.
            case "wait": Engine.Run(float.Parse(words[1])); Console.WriteLine(Scenes.Status()); break;
            default: throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("commands: move X Y, fire, wait S");
    }
}

public static class Scenes
{
    /// <summary>
    /// Every HealthManager built through Health() copies these two. They are therefore created
    /// before the projectile, enemies and blocks that need them.
    /// </summary>
    private static ParticleSystem whiteSplode;
    private static ParticleSystem yellowSplode;

    public static void Register()
    {
        Engine.Scenes["Game"] = Game;
        Engine.Scenes["Dead"] = Dead;
    }

    private static void Game()
    {
        View();
        new GameObject().AddComponent<ScoreKeeper>();
        new GameObject().AddComponent<LevelManager>();
        whiteSplode = Prefab().AddComponent<ParticleSystem>();
        yellowSplode = Prefab().AddComponent<ParticleSystem>();

        var projectile = Prefab();
        projectile.AddComponent<Rigidbody2D>();
        Add<Collider2D>(projectile, "radius", 0.1f);
        Health(projectile, "projectile", true);
        var head = Sprite(0.4f);
        head.AddComponent<Pathfinder>();
        var body = Sprite(0.3f);
        body.AddComponent<Pathfinder>();
        var block = Sprite(0.25f);
        block.AddComponent<Box>();
        block.AddComponent<Rigidbody2D>();

        var player = new GameObject();
        player.transform.position = new Vector3(0, -6);
        // Fields are set by name through reflection. The tests show the ship stopping at the view
        // edge less these paddings.
        Add<Player>(player, "projectile", projectile, "leftPadding", 0.5f, "rightPadding", 0.5f, "topPadding", 1f, "bottomPadding", 1f);
        var health = Health(player, "player", true, "health", 3);
        player.AddComponent<AudioSource>();
        player.AddComponent<SpriteRenderer>();
        Add<Collider2D>(player, "radius", 0.3f);

        // The path is a prefab whose children are the four waypoints in order, from (-5, 9) down
        // to (5, -6). Both waves share it and differ only in enemy count and speed.
        var path = Prefab().transform;
        foreach (var (x, y) in new[] { (-5f, 9f), (4f, 3f), (-5f, -6f), (5f, -6f) })
        {
            var waypoint = Prefab().transform;
            waypoint.position = new Vector3(x, y);
            waypoint.SetParent(path);
        }
        var waves = new List<WaveConfigSO>
        {
            Set(new WaveConfigSO(), "pathPrefab", path, "numEnemies", 3, "moveSpeed", 4f),
            Set(new WaveConfigSO(), "pathPrefab", path, "numEnemies", 5, "moveSpeed", 6f),
        };
        Add<EnemySpawner>(new GameObject(), "looping", true, "head", head, "body", body, "block", block, "waveConfigs", waves);

        var ui = new GameObject();
        Add<UIControls>(ui, "healthSlider", ui.AddComponent<Slider>(), "playerHealth", health, "scoreText", ui.AddComponent<TextMeshProUGUI>());
    }

    private static void Dead()
    {
        View();
        Add<Canvas>(new GameObject(), "enabled", false);
        new GameObject().AddComponent<LevelManager>();
        var heart = new GameObject();
        heart.AddComponent<SpriteRenderer>();
        var sound = new AudioClip();
        var sequence = new GameObject();
        sequence.AddComponent<AudioSource>();
        Add<DeathSequence>(sequence, "heart", heart, "heartSound", sound, "breakSound", sound, "deathMusic", sound,
            "beatParticle", Prefab().AddComponent<ParticleSystem>(), "breakParticle", Prefab().AddComponent<ParticleSystem>(),
            "textBox", new GameObject().AddComponent<TextMeshProUGUI>(),
            "voiceLines", new List<Dialogue> { Line("You fell."), Line("Get up.") }, "secretLines", new List<Dialogue> { Line("Again.") });
    }

    public static string Status()
    {
        string status = $"{Engine.Now:0.00}s {Engine.Scene}";
        // This is the first active TextMeshProUGUI: the score text in Game and the dialogue box in
        // Dead.
        string text = Object.FindObjectOfType<TextMeshProUGUI>().text;
        if (Engine.Scene == "Dead")
        {
            return status + $" heart {Object.FindObjectOfType<SpriteRenderer>().enabled} canvas {Object.FindObjectOfType<Canvas>().enabled} text \"{text}\"";
        }
        var position = Object.FindObjectOfType<Player>().transform.position;
        var slider = Object.FindObjectOfType<Slider>();
        // Only live World objects are counted, so the enemy and block prefabs, which Prefab()
        // keeps out of World, are never included.
        return status + $" player ({position.x:0.00}, {position.y:0.00}) health {slider.value}/{slider.maxValue} score {text}"
            + $" enemies {Engine.World.Count(g => g.GetComponent<Pathfinder>())} blocks {Engine.World.Count(g => g.GetComponent<Box>())}";
    }

    /// <summary>
    /// fields alternates names and values. Set(wave, "numEnemies", 3, "moveSpeed", 4f) sets two
    /// fields. An unknown name makes GetField return null and throws NullReferenceException. An odd
    /// count throws IndexOutOfRangeException, and a value of the wrong type makes SetValue throw
    /// ArgumentException.
    /// </summary>
    public static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
        return target;
    }

    private static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        return Set(go.AddComponent<T>(), fields);
    }

    private static void View()
    {
        // The height is 2 × 8 = 16 and the width is 16 × 9/16 = 9, around the origin. The view
        // therefore spans x from -4.5 to 4.5 and y from -8 to 8.
        Add<Camera>(new GameObject(), "orthographicSize", 8f, "aspect", 9 / 16f);
    }

    /// <summary>
    /// Removing the object from World keeps it out of Awake, Start, Update, triggers,
    /// FindObjectOfType and Status. Instantiate copies it into a new GameObject, which does join
    /// World.
    /// </summary>
    private static GameObject Prefab()
    {
        var go = new GameObject();
        Engine.World.Remove(go);
        return go;
    }

    private static HealthManager Health(GameObject go, params object[] fields)
    {
        // The splodes are set first and the caller's pairs after, so the caller can override them.
        return Set(Add<HealthManager>(go, "whiteSplode", whiteSplode, "yellowSplode", yellowSplode), fields);
    }

    private static GameObject Sprite(float radius)
    {
        var go = Prefab();
        go.AddComponent<SpriteRenderer>();
        Add<Collider2D>(go, "radius", radius);
        Health(go);
        return go;
    }

    private static Dialogue Line(string text)
    {
        return Set(new Dialogue(), "dialogue", text);
    }
}
