using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Loads the game's first scene, then carries out one command per line of standard input.
public static class Program
{
    public static void Main()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Run(1);
        while (!Engine.QuitRequested)
        {
            if (!Console.IsInputRedirected) Console.Write("> ");
            var line = Console.ReadLine();
            if (line == null)
            {
                // The player leaves the app: it goes to the background, as on a device.
                Engine.Pause(true);
                Engine.Step();
                break;
            }
            var output = Commands.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
