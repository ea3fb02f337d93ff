using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;

/// <summary>
/// Starts the plug-in as the example does, the way BepInEx loads it in the game: a stand-in room in a gameplay scene
/// whose host (master client) is this machine, then a game object with the plug-in added, in a config folder of its own.
/// </summary>
internal sealed class Host : IDisposable
{
    public readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "rots-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Log = new List<string>();

    public Host(params string[] nickNames) : this(null, nickNames) { }

    /// <param name="beforePlugin">What the room does between its start and the plug-in's, e.g. other machines' parts.</param>
    public Host(Action beforePlugin, params string[] nickNames)
    {
        ManualLogSource.LogEvent += Log.Add;
        GameSession.Start("Level_0", nickNames.Length > 0 ? nickNames : new[] { "Host", "Alice", "Bob", "Carol" });
        beforePlugin?.Invoke();
        BepInEx.Paths.ConfigPath = ConfigFolder;
        Directory.CreateDirectory(ConfigFolder);
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    public string ConfigPath => Path.Combine(ConfigFolder, Plugin.Guid + ".cfg");
    public HostClassManager Manager => HostClassManager.Instance;
    public Character this[string nickName] => Character.AllCharacters.First(c => c.characterName == nickName);

    /// <summary>The ledger the manager rolls into; a test sets a class through it as a reclass would.</summary>
    public ClassLedger Ledger => (ClassLedger)typeof(HostClassManager).GetField("_ledger", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Manager);

    /// <summary>What the host's screen shows: every text that is up.</summary>
    public string Screen => string.Join("\n", UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Select(t => t.text));

    public void Run(float seconds) => Engine.RunSeconds(seconds);

    /// <summary>Enables only these classes (the config group of each class is the ModConfig property of its name).</summary>
    public void OnlyClasses(params ClassType[] classes)
    {
        foreach (ClassType type in Enum.GetValues(typeof(ClassType)))
            if (type != ClassType.None) Group<bool>(type, "Enabled").Value = classes.Contains(type);
    }

    public static BepInEx.Configuration.ConfigEntry<T> Group<T>(ClassType type, string entry)
    {
        object group = typeof(ModConfig).GetProperty(type.ToString()).GetValue(null);
        return (BepInEx.Configuration.ConfigEntry<T>)group.GetType().GetProperty(entry).GetValue(group);
    }

    /// <summary>An item of that prefab, made by the host at the character's feet.</summary>
    public Item Spawn(string prefabName, Character near) =>
        PhotonNetwork.Instantiate("0_Items/" + prefabName, near.Center, Quaternion.identity).GetComponent<Item>();

    public void Dispose()
    {
        ManualLogSource.LogEvent -= Log.Add;
        Plugin.HarmonyInstance?.UnpatchAll(Plugin.Guid);
        Engine.Reset();
        Directory.Delete(ConfigFolder, true);
    }
}
