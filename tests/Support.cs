using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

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
