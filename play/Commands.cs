// The console commands: what the player's touches, keys and buttons do, typed one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    const string Usage = "usage: wait S | hold W|A|S|D S | press KEY | move X Y | aim X Y | click TYPE.METHOD [ARG] | load SCENE | show";

    static Dictionary<Text, string> shown = new Dictionary<Text, string>();

    public static void Execute(string line)
    {
        var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
        {
            return;
        }
        if (!Run(args))
        {
            Console.WriteLine(Usage);
        }
        PrintChanges();
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static bool Run(string[] args)
    {
        var n = args.Length;
        switch (args[0])
        {
            case "wait" when n == 2 && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _):
                Wait(Number(args[1]));
                return true;
            case "hold" when n == 3 && Enum.TryParse(args[1], true, out KeyCode held):
                Input.held.Add(held);
                Wait(Number(args[2]));
                Input.held.Remove(held);
                return true;
            case "press" when n == 2 && Enum.TryParse(args[1], true, out KeyCode pressed):
                Input.pressed.Add(pressed);
                Engine.Step();
                return true;
            case "move" when n == 3:
                Stick(false, args);
                return true;
            case "aim" when n == 3:
                Stick(true, args);
                return true;
            case "click" when n <= 3 && args[1].Contains('.'):
                return Click(args[1], n > 2 ? args[2] : null);
            case "load" when n == 2:
                SceneManager.LoadScene(args[1]);
                // The scene's first frame, the screen the player sees.
                Engine.Step();
                return true;
            case "show" when n == 1:
                Show();
                return true;
        }
        return false;
    }

    // Runs whole seconds one at a time, so that the texts' changes show as they come, then the rest.
    static void Wait(float seconds)
    {
        for (; seconds >= 1; seconds--)
        {
            Engine.Run(1);
            PrintChanges();
        }
        Engine.Run(seconds);
    }

    static void Stick(bool aiming, string[] args)
    {
        var game = GameController.instance;
        if (game == null)
        {
            Console.WriteLine("no joystick in this scene");
            return;
        }
        var stick = aiming ? game.aimingJoy : game.movementJoy;
        stick.delta = new Vector2(Number(args[1]), Number(args[2]));
        stick.used = stick.delta != Vector2.zero;
    }

    // What a UI button does: the public method of the game's type, static or on the scene's object.
    static bool Click(string target, string arg)
    {
        var dot = target.LastIndexOf('.');
        var type = typeof(GameController).Assembly.GetType(target.Substring(0, dot));
        var method = type?.GetMethods().FirstOrDefault(m => m.Name == target.Substring(dot + 1)
            && m.GetParameters().Length >= (arg == null ? 0 : 1));
        if (method == null)
        {
            return false;
        }
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (var i = 0; i < values.Length; i++)
        {
            values[i] = i == 0 && arg != null
                ? Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture)
                : parameters[i].DefaultValue;
        }
        var obj = method.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type);
        if (!method.IsStatic && obj == null)
        {
            Console.WriteLine("no " + type.Name + " in this scene");
            return true;
        }
        method.Invoke(obj, values);
        return true;
    }

    static void Show()
    {
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine(text.gameObject.name + ": " + text.text);
        }
        foreach (var label in GUI.labels)
        {
            Console.WriteLine("label: " + label);
        }
        if (File.Exists("PlayerPrefs.txt"))
        {
            foreach (var pref in File.ReadAllLines("PlayerPrefs.txt"))
            {
                Console.WriteLine("pref: " + pref);
            }
        }
        foreach (var group in UnityEngine.Object.FindObjectsOfType<Transform>().GroupBy(t => t.gameObject.name))
        {
            Console.WriteLine("objects: " + group.Key + " x" + group.Count());
        }
    }

    // Prints the texts on screen that changed since the last look, as name: text.
    static void PrintChanges()
    {
        var now = new Dictionary<Text, string>();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            now[text] = text.text ?? "";
            if (shown.TryGetValue(text, out var old) ? old != now[text] : now[text] != "")
            {
                Console.WriteLine(text.gameObject.name + ": " + now[text]);
            }
        }
        shown = now;
    }
}
