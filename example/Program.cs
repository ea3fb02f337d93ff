// The start: does the host's part and no more. It lays a stand-in room in a gameplay scene (this machine hosts,
// three others join), loads the plug-in as BepInEx does, with its config in the folder given, and runs frames,
// printing what the host's screen shows whenever it changes.
// Usage: dotnet run --project example -- [config folder] [seconds of game time]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

string configFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "RollOfTheScout", "config");
float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;

GameSession.Start("Level_0", "Host", "Alice", "Bob", "Carol");
BepInEx.Paths.ConfigPath = configFolder;
Directory.CreateDirectory(configFolder);
new GameObject("BepInEx_Manager").AddComponent<RollOfTheScout.Plugin>();

string shown = "";
while (Time.time < seconds)
{
    Engine.RunFrame();
    string screen = string.Join("\n", UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Select(text => text.text));
    if (screen == shown) continue;
    shown = screen;
    Console.WriteLine("---- the host's screen at " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s ----");
    Console.WriteLine(screen);
}

Console.WriteLine("---- config file: " + Path.Combine(configFolder, RollOfTheScout.Plugin.Guid + ".cfg"));
