using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game in Unity's place: loads "Startup", runs 1/60 s frames and reads the devices'
/// input from standard input, one line each:
///   &lt;control path&gt; &lt;value...&gt;   sets a control, e.g. "&lt;Keyboard&gt;/w 1" or "&lt;Mouse&gt;/delta 40 0"
///   wait &lt;seconds&gt;               runs frames, then prints the scene and the visible texts
///   click &lt;button name&gt;          clicks an active UI button
/// It stops at Application.Quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.SoundStarted += (source, clip) => Console.WriteLine($"[Sound] {clip.name}");
        GameScenes.RegisterAll();
        EngineHost.LoadScene("Startup");

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;

            if (words[0] == "wait" && words.Length == 2)
            {
                EngineHost.RunSeconds(Number(words[1]));
                Console.WriteLine($"[Screen] scene {SceneManager.GetActiveScene().name}: {string.Join(" | ", UIHost.VisibleTexts())}");
            }
            else if (words[0] == "click" && words.Length >= 2)
            {
                string name = line.Substring(line.IndexOf(' ') + 1).Trim();
                if (!UIHost.Click(name))
                    Console.WriteLine($"[Input] no clickable button '{name}'");
            }
            else if (words.Length == 2)
            {
                InputHost.SetControl(words[0], Number(words[1]));
            }
            else if (words.Length == 3)
            {
                InputHost.SetControl(words[0], new Vector2(Number(words[1]), Number(words[2])));
            }
            else
            {
                Console.WriteLine($"[Input] not understood: {line}");
            }
        }

        if (EngineHost.QuitRequested)
            Console.WriteLine("[Game] Quit.");
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
