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

    /// <summary>Enables only Pacifist and these classes; any number roll Pacifist, which starts without a curse.</summary>
    public Host Quiet(params ClassType[] also)
    {
        OnlyClasses(also.Append(ClassType.Pacifist).ToArray());
        Group<int>(ClassType.Pacifist, "MaxPlayers").Value = 0;
        ModConfig.Pacifist.InitCurseAmount.Value = 0f;
        return this;
    }

    /// <summary>Enables only the class and Firefighter: at least min players roll the class, any number Firefighter.</summary>
    public Host AmongFirefighters(ClassType type, int min)
    {
        OnlyClasses(type, ClassType.Firefighter);
        Group<int>(type, "MinPlayers").Value = min;
        Group<int>(ClassType.Firefighter, "MaxPlayers").Value = 0;
        return this;
    }

    /// <summary>An item of that prefab, made by the host at the character's feet.</summary>
    public Item Spawn(string prefabName, Character near) =>
        PhotonNetwork.Instantiate("0_Items/" + prefabName, near.Center, Quaternion.identity).GetComponent<Item>();

    /// <summary>The character picks up an item of that prefab made at its feet; what it then holds.</summary>
    public Item Pick(Character c, string prefabName)
    {
        Spawn(prefabName, c).RequestPickup(c.photonView);
        return c.data.currentItem;
    }

    /// <summary>The character eats an item of that prefab made at its feet, then the 0.5 s guard runs out.</summary>
    public void Eat(Character c, string prefabName)
    {
        Spawn(prefabName, c).Consume(c.photonView.ViewID);
        Run(0.6f);
    }

    /// <summary>The character's current amount of that status.</summary>
    public static float Status(Character c, CharacterAfflictions.STATUSTYPE type) => c.refs.afflictions.GetCurrentStatus(type);

    /// <summary>The prefab name in each of the character's item slots, "(empty)" where there is none.</summary>
    public static string[] Slots(Character c) => c.player.itemSlots.Select(s => s.ToString()).ToArray();

    /// <summary>Whether the character has an affliction of that type.</summary>
    public static bool Has(Character c, Affliction.AfflictionType type) => c.refs.afflictions.HasAfflictionType(type, out _);

    /// <summary>The look the room keeps for the character's player.</summary>
    public static CharacterCustomizationData Look(Character c) =>
        GameHandler.GetService<PersistentPlayerDataService>().GetPlayerData(c.photonView.Owner).customizationData;

    /// <summary>The character plays the emote, as its own machine sends it to everyone.</summary>
    public static void Emote(Character c, string emote) => c.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, emote, false);

    public void Dispose()
    {
        ManualLogSource.LogEvent -= Log.Add;
        Plugin.HarmonyInstance?.UnpatchAll(Plugin.Guid);
        Engine.Reset();
        Directory.Delete(ConfigFolder, true);
    }
}
