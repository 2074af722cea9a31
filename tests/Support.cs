using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in holds one global scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads a scene as play/ does, with PlayerPrefs cleared, and reads what the scripts keep private.
/// </summary>
public static class Scene
{
    public static void Load(string name)
    {
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        SceneManager.LoadScene(name);
    }

    /// <summary>"ZombieGame", with Random seeded so that the human's one-in-four draw makes it a zombie or not.</summary>
    public static void LoadZombieGame(bool zombieHuman)
    {
        Load("ZombieGame");
        var seed = 0;
        do
        {
            UnityEngine.Random.seed = ++seed;
        }
        while ((UnityEngine.Random.Range(0, 4) == 3) != zombieHuman);
        UnityEngine.Random.seed = seed;
    }

    /// <summary>The text of the UI Text object of that name.</summary>
    public static string Text(string name)
    {
        return Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.gameObject.name == name).text;
    }

    /// <summary>"Game" through its countdown: the island made, 98 bots spawned, InGame.</summary>
    public static GameController Match()
    {
        Load("Game");
        Engine.Run(10.1f);
        return GameController.instance;
    }

    public static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(field);
    }

    /// <summary>What the scripts print (Debug.Log) while the action runs.</summary>
    public static string Output(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }
}
