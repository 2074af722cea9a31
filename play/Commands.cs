// The console commands: what the player's touches, keys and buttons do, typed one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns each input line into one action on the running game, then reports what the screen's texts
/// now say. Execute splits the line and hands the words to Run, which matches the verb and its word
/// count and drives Engine for the frames the action needs. Run returns false for any shape it does
/// not know, and the usage line is printed. Actions reach the game through Input's key sets, the
/// scene's joysticks, button listeners or public methods found by reflection. After every non-blank
/// line, PrintChanges compares the scene's Text components with the snapshot kept in shown and
/// prints only what differs.
/// </summary>
public static class Commands
{
    const string Usage = "usage: wait S | hold W|A|S|D S | press KEY | move X Y | aim X Y | click NAME | click TYPE.METHOD [ARG] | load SCENE | show | look";

    /// <summary>
    /// The text of every Text component as last printed, keyed by the component; PrintChanges
    /// replaces the whole dictionary after each comparison.
    /// </summary>
    static Dictionary<Text, string> shown = new Dictionary<Text, string>();

    public static void Execute(string line)
    {
        // Runs of spaces collapse, so "wait   2" gives two words; a blank or all-space line
        // returns before PrintChanges and prints nothing at all.
        var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
        {
            return;
        }
        if (!Run(args))
        {
            Console.WriteLine(Usage);
        }
        // Texts changed by the command's frames are printed after the command's own output, and
        // after the usage line too.
        PrintChanges();
    }

    static float Number(string s)
    {
        // The invariant culture makes "0.5" a half whatever the machine's locale; a word that is
        // not a number throws FormatException, which ends the command.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static bool Run(string[] args)
    {
        var n = args.Length;
        switch (args[0])
        {
            // Only wait checks its number in the guard, so a bad number here falls through to the
            // usage line instead of throwing.
            case "wait" when n == 2 && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _):
                Wait(Number(args[1]));
                return true;
            // Key names match KeyCode members ignoring case, so "hold w 2" holds KeyCode.W; the
            // key is in Input.held for every frame of the wait and is taken out after it.
            case "hold" when n == 3 && Enum.TryParse(args[1], true, out KeyCode held):
                Input.held.Add(held);
                Wait(Number(args[2]));
                Input.held.Remove(held);
                return true;
            // The key goes into Input.pressed and one frame is stepped so that the game can read
            // it.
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
            // A word without a dot is a button's object name, and one with a dot is Type.Method
            // with an optional argument, so the two click forms never both match.
            case "click" when n == 2 && !args[1].Contains('.'):
                Press(args[1]);
                Engine.Step();
                return true;
            case "click" when n <= 3 && args[1].Contains('.'):
                // False means no such type or method, and the usage line follows; a method found
                // but with no object to call it on still counts as handled.
                if (!Click(args[1], n > 2 ? args[2] : null))
                {
                    return false;
                }
                // The frame after the touch, so that a button that loads a scene shows that scene.
                Engine.Step();
                return true;
            case "load" when n == 2:
                SceneManager.LoadScene(args[1]);
                // The scene's first frame, the screen the player sees.
                Engine.Step();
                return true;
            case "show" when n == 1:
                Show();
                return true;
            case "look" when n == 1:
                Look();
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
        // For example, 2.5 seconds runs 1, prints, runs 1, prints, then runs the remaining 0.5;
        // 0.4 seconds runs only this last step.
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
        // "move 0 0" lets the stick go: a zero delta marks it unused, and any other value marks it
        // held.
        stick.used = stick.delta != Vector2.zero;
    }

    // What a UI button does: the public method of the game's type, static or on the scene's object.
    static bool Click(string target, string arg)
    {
        var dot = target.LastIndexOf('.');
        var type = typeof(GameController).Assembly.GetType(target.Substring(0, dot));
        // Only public methods are searched, by name. With an argument, the method needs at least
        // one parameter and every parameter after the first must have a default; without one,
        // every parameter must.
        var method = type?.GetMethods().FirstOrDefault(m => m.Name == target.Substring(dot + 1)
            && m.GetParameters().Length >= (arg == null ? 0 : 1)
            && m.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.HasDefaultValue));
        if (method == null)
        {
            return false;
        }
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (var i = 0; i < values.Length; i++)
        {
            // For example, "T.M 3" against M(int count, bool fast = false) gives { 3, false }: the
            // word is converted to the first parameter's type with the invariant culture, and the
            // rest take their defaults.
            values[i] = i == 0 && arg != null
                ? Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture)
                : parameters[i].DefaultValue;
        }
        // Instance methods run on whichever object of that type FindObjectOfType returns; static
        // ones are invoked with null.
        var obj = method.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type);
        if (!method.IsStatic && obj == null)
        {
            Console.WriteLine("no " + type.Name + " in this scene");
            return true;
        }
        method.Invoke(obj, values);
        return true;
    }

    // A touch on the button of that name: it acts only while the object is active and the button interactable.
    static void Press(string name)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (button == null || !button.interactable)
        {
            Console.WriteLine(name + " can't be pressed");
            return;
        }
        button.onClick.Invoke();
    }

    static string Pos(Vector3 p)
    {
        // Prints x and y with one decimal each, so (2, -3.46) prints "(2.0, -3.5)".
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", p.x, p.y);
    }

    static string Num(float f)
    {
        return f.ToString("0.0", CultureInfo.InvariantCulture);
    }

    // What the camera sees: the human, the zones, then what is drawn or touched within 8 units, nearest first.
    static void Look()
    {
        var game = GameController.instance;
        var camera = Camera.main;
        if (game == null || camera == null)
        {
            Console.WriteLine("nothing to look at in this scene");
            return;
        }
        var eye = camera.transform.position;
        Console.WriteLine("camera: " + Pos(eye));
        var human = game.player;
        var weapon = human.GetComponent<PlayerWeapons>().selectedWeapon;
        Console.WriteLine("human: " + Pos(human.transform.position) + " facing " + Num(human.GetComponent<Rigidbody2D>().rotation)
            + " health " + human.GetComponent<PlayerParams>().health + " skin " + human.GetComponent<PlayerSkin>().id
            + " weapon " + weapon.objectType + " ammo " + weapon.ammo);
        var zones = ZoneController.instance;
        foreach (var (label, zone) in new[] { ("zone", zones.zoneMask), ("next zone", zones.zoneDebug) })
        {
            Console.WriteLine(label + ": " + Pos(zone.transform.position) + " radius "
                + Num(zone.GetComponent<CircleCollider2D>().radius * zone.transform.lossyScale.x));
        }
        // Objects with neither a sprite nor a collider are left out, as are the parts under a
        // character; the character object itself is kept.
        var seen = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => (t.GetComponent<SpriteRenderer>() != null || t.GetComponent<Collider2D>() != null)
                && !OnCharacter(t) && Away(t, eye) <= 8)
            .OrderBy(t => Away(t, eye));
        foreach (var t in seen)
        {
            var line = t.gameObject.name + " " + Pos(t.position) + " rot " + Num(t.eulerAngles.z);
            // Scale and alpha are printed only when they differ from the usual 1 by more than
            // 0.05.
            if (Math.Abs(t.lossyScale.x - 1) > 0.05f)
            {
                line += " scale " + Num(t.lossyScale.x);
            }
            var sprite = t.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.color.a < 0.95f)
            {
                line += " alpha " + Num(sprite.color.a);
            }
            Console.WriteLine(line);
        }
    }

    // The distance on the ground, the camera's height left out.
    static float Away(Transform t, Vector3 eye)
    {
        // With the camera at (0, 0, -10) and an object at (3, 4, 0), this gives 5, where the 3D
        // distance would be about 11.2.
        return ((Vector2)(t.position - eye)).magnitude;
    }

    // A part of a character (an object with PlayerParams): its hands, weapons and their points.
    static bool OnCharacter(Transform t)
    {
        // The search starts from the parent, so an object with PlayerParams is not counted as a
        // part of itself.
        for (var p = t.parent; p != null; p = p.parent)
        {
            if (p.GetComponent<PlayerParams>() != null)
            {
                return true;
            }
        }
        return false;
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
        // Objects are grouped by name, so each name prints once with the number of objects that
        // share it.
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
            // A null text counts as empty.
            now[text] = text.text ?? "";
            // A text already in the snapshot is printed when it differs, and a text not seen
            // before is printed only when it is non-empty.
            if (shown.TryGetValue(text, out var old) ? old != now[text] : now[text] != "")
            {
                Console.WriteLine(text.gameObject.name + ": " + now[text]);
            }
        }
        // Texts no longer found drop out of the snapshot, so one that comes back is treated as
        // new.
        shown = now;
    }
}
