// The start: loads a scene (MainMenu unless another is named) and runs the commands read from standard input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Commands.Execute("load " + (args.Length > 0 ? args[0] : "MainMenu"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Commands.Execute(line);
            }
            catch (Exception e)
            {
                // A script's error ends the command, as an exception ends a Unity callback; the loop goes on.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
