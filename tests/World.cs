using System;
using System.Collections.Generic;
using Assets.__Hole;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Tests share the engine's and the game's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a new run of the program starts: a fresh data folder whose settings point
/// the cross-promotion at this machine, the engine reset, and the project's lazy singletons gone.
/// </summary>
public static class World
{
    public static string Start(string scene = null, string data = null, float gameTime = 80)
    {
        Host.Reset();
        Log.Clear();
        if (data == null)
        {
            data = Directory.CreateTempSubdirectory("game").FullName;
            File.WriteAllText(Path.Combine(data, "eldavel.cfg"), "{\"crosspromo_url\": \"http://127.0.0.1:9/\"}");
        }
        Application.persistentDataPath = data;
        typeof(PlayerPrefs).GetField("_path", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        foreach (var field in typeof(Hole).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                     .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                     .Where(f => f.FieldType == f.DeclaringType && !f.IsInitOnly))
        {
            field.SetValue(null, null);
        }
        UnityEngine.Random.InitState(1);
        GameParams.GameTime = gameTime;
        Scenes.Register();
        if (scene != null)
        {
            SceneManager.LoadScene(scene);
        }
        return data;
    }

    public static readonly List<string> Log = new List<string>();

    static World()
    {
        Application.logMessageReceived += (condition, stackTrace, type) => Log.Add(condition);
    }

    /// <summary>
    /// A round in the Game scene after its first frame, the bots' holes put away unless asked for.
    /// </summary>
    public static void Play(float gameTime = 80, bool bots = false, string data = null)
    {
        Start("Game", data, gameTime);
        Host.Frame();
        foreach (var hole in UnityEngine.Object.FindObjectsOfType<Hole>().Where(h => h.IsBot && !bots))
        {
            hole.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The parts of each building built from the prefab of that name, bottom part first.
    /// </summary>
    public static List<List<HolableObject>> Buildings(string prefab)
    {
        return UnityEngine.Object.FindObjectsOfType<HolableObject>().Where(p => p.name == prefab + "Part")
            .GroupBy(p => p.transform.parent).Select(g => g.OrderBy(p => p.transform.position.y).ToList()).ToList();
    }

    /// <summary>
    /// Puts the hole over the part and runs until it has fallen in.
    /// </summary>
    public static void Feed(Hole hole, HolableObject part)
    {
        hole.transform.position = new Vector3(part.transform.position.x, 0, part.transform.position.z);
        RunUntil(() => part.IsDestroyed, 3);
    }

    /// <summary>
    /// Sets a hole's size as its growth does.
    /// </summary>
    public static void Grow(Hole hole, float size)
    {
        typeof(Hole).GetMethod("SetSizeInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(hole, new object[] { size });
    }

    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
        {
            Host.Frame();
        }
        return condition();
    }

    public static T Find<T>(string name = null) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>(true).First(c => name == null || c.name == name);
    }

    public static Hole Player
    {
        get { return Find<HoleJoystickMover>().GetComponent<Hole>(); }
    }

    public static object Get(object target, string field)
    {
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info.GetValue(target);
            }
        }
    }
}
