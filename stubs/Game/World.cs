// Stand-in for the host game's types: game services, global events, the level (map, day and night, props, creatures) and the name tags.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zorro.Core;

public static class GameHandler
{
    private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

    static GameHandler()
    {
        Engine.Resetting += Services.Clear;
    }

    /// <summary>The game's levels are the scenes named Level_0, Level_1, …</summary>
    public static bool IsInGameplayScene => SceneManager.GetActiveScene().name.StartsWith("Level_");

    public static T GetService<T>() where T : class, new()
    {
        if (!Services.TryGetValue(typeof(T), out object service)) Services[typeof(T)] = service = new T();
        return (T)service;
    }
}

public static class GlobalEvents
{
    public static Action<Item, Character> OnItemConsumed;
    public static Action<int> OnSoulFreed;

    static GlobalEvents()
    {
        Engine.Resetting += () =>
        {
            OnItemConsumed = null;
            OnSoulFreed = null;
        };
    }
}

public class PersistentPlayerData
{
    public CharacterCustomizationData customizationData = new CharacterCustomizationData();
}

/// <summary>What each player chose for their scout, kept for the session.</summary>
public class PersistentPlayerDataService
{
    private readonly Dictionary<int, PersistentPlayerData> _data = new Dictionary<int, PersistentPlayerData>();

    public PersistentPlayerData GetPlayerData(Photon.Realtime.Player player)
    {
        if (!_data.TryGetValue(player.ActorNumber, out PersistentPlayerData data)) _data[player.ActorNumber] = data = new PersistentPlayerData();
        return data;
    }

    public void SetPlayerData(Photon.Realtime.Player player, PersistentPlayerData playerData) => _data[player.ActorNumber] = playerData;
}

public class CharacterCustomizationData
{
    /// <summary>How many choices each part has.</summary>
    public const int Choices = 32;

    public int currentSkin;
    public int currentAccessory;
    public int currentEyes;
    public int currentMouth;
    public int currentOutfit;
    public int currentHat;
    public int currentSash;
    public int currentMedal;

    /// <summary>A part whose index is out of range goes back to the first choice.</summary>
    public void CorrectValues()
    {
        currentSkin = Correct(currentSkin);
        currentAccessory = Correct(currentAccessory);
        currentEyes = Correct(currentEyes);
        currentMouth = Correct(currentMouth);
        currentOutfit = Correct(currentOutfit);
        currentHat = Correct(currentHat);
        currentSash = Correct(currentSash);
        currentMedal = Correct(currentMedal);
    }

    private static int Correct(int index) => index >= 0 && index < Choices ? index : 0;
}

public class DayNightManager : MonoBehaviour
{
    public static DayNightManager instance;

    /// <summary>1 by day, 0 by night.</summary>
    public float isDay = 1f;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}

/// <summary>The climb's difficulty level, chosen before the run.</summary>
public static class Ascents
{
    public static int currentAscent { get; set; }
    public static bool isNightCold { get; set; }

    static Ascents()
    {
        Engine.Resetting += () =>
        {
            currentAscent = 0;
            isNightCold = false;
        };
    }
}

public class Biome
{
    public enum BiomeType
    {
        Shore,
        Roots,
        Alpine,
        Peak,
    }
}

public class MapHandler : Singleton<MapHandler>
{
    public Biome.BiomeType currentBiome = Biome.BiomeType.Shore;

    public Biome.BiomeType GetCurrentBiome() => currentBiome;
}

public class MountainProgressHandler : Singleton<MountainProgressHandler>
{
    public int maxProgressPointReached;
}

public class Campfire : MonoBehaviourPun
{
    public bool lit;

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Light_Rpc() => lit = true;
}

/// <summary>The ancient statue: used, it spawns a mystical item on each spot.</summary>
public class RespawnChest : MonoBehaviourPun
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<PhotonView> SpawnItems(List<Transform> spawnSpots)
    {
        var spawned = new List<PhotonView>();
        Item[] pool = SingletonAsset<ItemDatabase>.Instance.Objects
            .Where(i => i.itemTags.HasFlag(Item.ItemTags.Mystical) && !i.itemTags.HasFlag(Item.ItemTags.Cursed)).ToArray();
        foreach (Transform spot in spawnSpots)
        {
            Item prefab = pool[UnityEngine.Random.Range(0, pool.Length)];
            GameObject go = PhotonNetwork.InstantiateRoomObject("0_Items/" + prefab.name, spot.position, spot.rotation);
            if (go != null) spawned.Add(go.GetComponent<PhotonView>());
        }
        return spawned;
    }
}

/// <summary>A planted checkpoint flag, coloured like the scout who planted it.</summary>
public class CheckpointFlag : MonoBehaviourPun
{
    public Color color = Color.white;

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetColor(Vector3 rgb) => color = new Color(rgb.x, rgb.y, rgb.z);
}

/// <summary>A tornado drifts from one of the spawner's TornadoPoints to the next; one never initialised has no spawner to pick from.</summary>
public class Tornado : MonoBehaviourPun
{
    public PhotonView spawner;
    public Transform target;
    public float speed = 5f;

    [PunRPC]
    public void RPCA_InitTornado(int spawnerViewID)
    {
        spawner = PhotonView.Find(spawnerViewID);
        PickTarget();
    }

    private void Update()
    {
        Vector3 to = target != null ? target.position - transform.position : Vector3.zero;
        if (target == null || to.magnitude <= speed * Time.deltaTime) PickTarget();
        else transform.position += to / to.magnitude * speed * Time.deltaTime;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PickTarget()
    {
        Transform points = spawner.transform.Find("TornadoPoints");
        target = points.GetChild(UnityEngine.Random.Range(0, points.childCount));
    }
}

public class TornadoSpawner : MonoBehaviourPun { }

/// <summary>A creature that sleeps until a character comes within its aggro distance or it is given a target.</summary>
public class Mob : MonoBehaviourPun
{
    public float aggroDistance = 10f;
    public bool hasBrain = true;
    public bool sleeping = true;
    public int mobState;
    public Character forcedTarget;

    public void SetForcedTarget(Character target) => forcedTarget = target;

    public void UpdateSleeping()
    {
        sleeping = !hasBrain || (forcedTarget == null
            && !Character.AllCharacters.Any(c => c != null && !c.isBot && Vector3.Distance(c.Center, transform.position) <= aggroDistance));
    }

    [PunRPC]
    public void RPC_SyncMobState(int state) => mobState = state;

    [PunRPC]
    public void RPC_SyncTargetCharacter(int targetViewID) => forcedTarget = PhotonView.Find(targetViewID)?.GetComponent<Character>();
}

public class Beetle : Mob
{
    /// <summary>Players a beetle leaves alone until the given time.</summary>
    public static Dictionary<Photon.Realtime.Player, float> playersIgnoredUntil = new Dictionary<Photon.Realtime.Player, float>();
}

/// <summary>A mushroom zombie: a bot character that wakes up after its wake-up time and then chases.</summary>
public class MushroomZombie : MonoBehaviourPun
{
    public enum State
    {
        Sleeping,
        WakingUp,
        Chasing,
    }

    public State currentState;
    public float initialWakeUpTime = 3f;
    private float _wakingFor;

    private void Update()
    {
        if (currentState != State.WakingUp) return;
        _wakingFor += Time.deltaTime;
        if (_wakingFor >= initialWakeUpTime) currentState = State.Chasing;
    }
}

/// <summary>The Scoutmaster: a bot character that chases a target for a while.</summary>
public class Scoutmaster : MonoBehaviourPun
{
    public Character currentTarget;
    public float chaseUntil;

    [PunRPC]
    public void RPCA_SetCurrentTarget(int targetViewID, float forceForTime)
    {
        currentTarget = PhotonView.Find(targetViewID)?.GetComponent<Character>();
        chaseUntil = Time.time + forceForTime;
    }
}

/// <summary>A body of water; it tracks which characters are in it.</summary>
public class WaterZone : MonoBehaviour
{
    public enum InWaterState
    {
        NotInWater,
        InWater,
    }

    public Bounds zoneBounds;
    public Dictionary<Character, InWaterState> trackedCharacters = new Dictionary<Character, InWaterState>();

    private void Update()
    {
        foreach (Character c in Character.AllCharacters)
            if (c != null) trackedCharacters[c] = zoneBounds.Contains(c.Center) ? InWaterState.InWater : InWaterState.NotInWater;
    }
}

/// <summary>What the local scout can interact with; the best character is the nearest other one within reach.</summary>
public class Interaction : MonoBehaviour
{
    public static Interaction instance;
    public float reach = 3f;
    private CharacterInteractible bestCharacter;

    internal Character BestCharacter => bestCharacter != null ? bestCharacter.character : null;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void Update()
    {
        Character me = Character.localCharacter;
        bestCharacter = me == null ? null : Character.AllCharacters
            .Where(c => c != null && c != me && !c.data.dead && Vector3.Distance(c.Center, me.Center) <= reach)
            .OrderBy(c => Vector3.Distance(c.Center, me.Center))
            .Select(c => c.GetComponent<CharacterInteractible>())
            .FirstOrDefault();
    }
}

/// <summary>A name tag over a character.</summary>
public class PlayerName : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CharacterInteractible characterInteractable;
}

/// <summary>The local screen's name tags, one per other player's character, refreshed every frame.</summary>
public class UIPlayerNames : MonoBehaviour
{
    public PlayerName[] playerNameText = new PlayerName[0];

    private void Update()
    {
        Character me = Character.localCharacter;
        Character[] others = Character.AllCharacters.Where(c => c != null && !c.isBot && c != me).ToArray();
        while (playerNameText.Length < others.Length)
        {
            var go = new GameObject("PlayerName");
            go.transform.SetParent(transform);
            PlayerName tag = go.AddComponent<PlayerName>();
            tag.text = go.AddComponent<TextMeshProUGUI>();
            playerNameText = playerNameText.Append(tag).ToArray();
        }
        for (int i = 0; i < playerNameText.Length; i++)
        {
            playerNameText[i].characterInteractable = i < others.Length ? others[i].GetComponent<CharacterInteractible>() : null;
            playerNameText[i].gameObject.SetActive(i < others.Length);
            if (i < others.Length) UpdateName(i);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateName(int index)
    {
        PlayerName tag = playerNameText[index];
        tag.text.text = tag.characterInteractable.character.characterName;
    }
}
