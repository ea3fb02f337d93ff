/*
 * Holds the host-side state for the class manager: many collections keyed by string or int ids,
 * fixed status-type tables, and small nested records for pending or watched effects. Most members
 * here are storage, with few helpers of their own. The helper methods serve the Chaos Enderman
 * features. They map status types to English labels, read status values on one scale, check item
 * names against config-driven lists, and decide whether a character is in water. The water check
 * runs on a zone list that it rebuilds from the scene at most once every five seconds.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using Peak.Afflictions;
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Zorro.Core;

namespace RollOfTheScout;
using Player = Photon.Realtime.Player;

public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
{
    private readonly ClassLedger _ledger = new();
    private readonly Dictionary<string, bool> _wasDead = new();
    private readonly HashSet<string> _unbrokenUsed = new();
    private readonly HashSet<string> _unbrokenSkipLogged = new();
    private readonly Dictionary<string, int> _reclassUsed = new();
    private readonly Dictionary<string, float> _reclassGuardUntil = new();
    private readonly List<string> _danceNames = new();
    private readonly Dictionary<string, float> _memeGuardUntil = new();
    private readonly HashSet<string> _memeItems = new();
    private readonly Dictionary<string, float> _savageEatGuardUntil = new();
    private readonly HashSet<string> _moraleTargets = new();
    private readonly Dictionary<string, float> _moraleCurseBefore = new();
    private readonly Dictionary<string, int> _moralePetrifyBefore = new();
    private readonly Dictionary<string, MoraleRevert> _moraleReverts = new();
    private readonly Dictionary<string, SprintWatch> _sprintWatches = new();
    private readonly Dictionary<string, StaminaDrowsyWatch> _staminaDrowsyWatches = new();
    private readonly Dictionary<string, float> _deathCurse = new();
    private readonly Dictionary<string, int> _deathPetrify = new();
    private readonly Dictionary<string, float> _empathyCooldownUntil = new();
    private readonly Dictionary<string, float[]> _sufferSnapshot = new();
    private readonly Dictionary<string, float> _saintFallSnapshot = new();
    private readonly Dictionary<string, PetrifyRestore> _petrifyRestores = new();
    private readonly Dictionary<string, InitialCurseGrant> _initialCurse = new();
    private readonly List<FlagBearerPending> _flagPending = new();
    /// <summary>
    /// The capacity of 16 is only a starting allocation, and the list grows past it if more
    /// characters are added.
    /// </summary>
    private readonly List<Character> _activeCharacters = new(16);
    private readonly List<MagePending> _magePending = new();
    private readonly List<MageContinuous> _mageContinuous = new();
    private readonly Dictionary<string, int> _chefCookCount = new();
    private readonly Dictionary<string, float> _chefBreakerUntil = new();
    private readonly Dictionary<string, float> _pacifistKickCooldownUntil = new();
    private readonly Dictionary<string, float> _hamsterSprintGuardUntil = new();
    private readonly Dictionary<string, bool> _wasDowned = new();
    private readonly Dictionary<string, bool> _wasSkeleton = new();
    private readonly HashSet<string> _necromancerFirstHumanRevive = new();
    private readonly Dictionary<string, RescueTask> _rescuePending = new();
    private readonly Dictionary<string, string> _rescueAwaitCarry = new();
    private readonly Dictionary<string, float> _dutyCooldownUntil = new();
    private readonly Dictionary<string, float> _narcissistSunscreenGuardUntil = new();
    private readonly Dictionary<string, float> _narcissistStatusCooldownUntil = new();
    private readonly Dictionary<string, float> _gunnerInjurySnapshot = new();
    private readonly Dictionary<string, int> _bandBlowCount = new();
    private readonly Dictionary<string, float> _bandBlowCooldownUntil = new();
    private readonly Dictionary<string, float> _bandRadiusBonus = new();
    private readonly Dictionary<string, int> _bandTransferStreak = new();
    private readonly HashSet<string> _bandTransferItems = new();
    private readonly Dictionary<string, float> _milesCurseRecord = new();
    private readonly Dictionary<string, float> _milesCurseAllowUntil = new();
    private readonly HashSet<string> _milesCurseReducePending = new();
    private readonly Dictionary<string, float> _milesCurseReduceLastObserved = new();
    private readonly Dictionary<string, float> _milesCurseFixNext = new();
    private readonly Dictionary<string, int> _milesCurseFixTries = new();
    private readonly HashSet<string> _milesLevelBonusIncluded = new();
    private readonly HashSet<string> _milesGemPicked = new();
    private readonly Dictionary<string, HashSet<string>> _milesGemsByPlayer = new();
    private readonly Dictionary<string, int> _milesGemUseCount = new();
    private readonly Dictionary<string, float> _milesUseGuardUntil = new();
    private readonly Dictionary<string, float> _milesPetrifySnapshot = new();
    private readonly Dictionary<string, float> _milesPetrifyLastIncrease = new();
    private readonly Dictionary<string, float> _milesRemoteUseCooldownUntil = new();
    private readonly Dictionary<string, MilesPetrifyReduce> _milesPetrifyReduce = new();
    private readonly Dictionary<string, float> _milesRuleZeroCooldownUntil = new();
    private readonly Dictionary<string, bool> _milesWasDowned = new();
    private readonly Dictionary<string, int> _milesZeroPetrifyTarget = new();
    private readonly Dictionary<string, float> _milesZeroPetrifyUntil = new();
    private readonly Dictionary<string, float> _milesZeroPetrifyNextSend = new();
    private readonly Dictionary<string, float> _milesZeroPetrifyFireAt = new();
    private readonly Dictionary<string, float> _milesZeroExtraStamina = new();
    private readonly HashSet<string> _milesZeroExtraStaminaApplied = new();
    /// <summary>
    /// Each entry pairs an int with a float under one string key, so both values are stored and
    /// replaced together.
    /// </summary>
    private readonly Dictionary<string, KeyValuePair<int, float>> _milesPreUsePetrify = new();
    private readonly Dictionary<string, MilesFeedIntent> _milesFeedIntent = new();
    /// <summary>
    /// These two maps are keyed by int rather than by the string keys used by most other maps here.
    /// </summary>
    private readonly Dictionary<int, float> _milesLocalClients = new();
    private readonly Dictionary<int, float> _milesLocalReady = new();
    /// <summary>
    /// These two buffers of 12 floats are each allocated once with the manager and reused. Any code
    /// that fills them must stay within indices 0 to 11, or it throws IndexOutOfRangeException.
    /// </summary>
    private readonly float[] _milesCfgScratch = new float[12];
    private readonly float[] _milesCfgLast = new float[12];
    private readonly HashSet<string> _quDecomposerItems = new();
    private readonly Dictionary<string, int> _quDecomposedCount = new();
    private readonly Dictionary<string, float> _quClimbDrainTimer = new();
    private readonly HashSet<string> _astronautInitialBalloons = new();
    private readonly Dictionary<string, float[]> _nasaBonusSnapshot = new();
    private readonly Dictionary<string, float[]> _nasaBonusCooldownUntil = new();
    private readonly Dictionary<string, float> _astronautEatGuardUntil = new();
    private readonly HashSet<string> _flyBlacklist = new();
    private readonly HashSet<string> _fibrosisBlacklist = new();
    private readonly HashSet<string> _cookStressBlacklist = new();
    private readonly HashSet<string> _spaceFoodBlacklist = new();
    private readonly HashSet<string> _transcendentBlockchainLogged = new();
    private readonly List<string> _scoutLuggagePool = new();
    private readonly List<string> _cookFoodPool = new();
    private readonly Dictionary<string, float> _langwangLastBerryAt = new();
    private readonly Dictionary<string, int> _langwangBerryStreak = new();
    private readonly Dictionary<string, float> _langwangEatGuardUntil = new();
    private readonly HashSet<string> _langwangBerryItems = new();
    private readonly List<CharacterAfflictions.STATUSTYPE> _programmerStatusTypes = new();
    private readonly Dictionary<string, ProgrammerCopy> _programmerCopies = new();
    private readonly Dictionary<string, ChaosEndermanState> _chaosStates = new();
    private readonly Dictionary<string, float> _chaosEatGuardUntil = new();
    private readonly List<CharacterAfflictions.STATUSTYPE> _chaosStatusPool = new();
    private readonly HashSet<string> _chaosPickupBlacklist = new();
    private readonly HashSet<string> _chaosDrinks = new();
    private readonly List<WaterZone> _chaosWaterZones = new();
    private readonly List<PhotonView> _chaosPendingDropClears = new();
    private readonly Dictionary<string, GargoyleState> _gargoyleStates = new();
    private readonly HashSet<string> _gargoyleExempt = new();
    private readonly Dictionary<string, AlchemistState> _alchemistStates = new();
    private readonly HashSet<string> _alchemistTools = new();
    private readonly List<CharacterAfflictions.STATUSTYPE> _alchemistStatusPool = new();
    private readonly HashSet<string> _alchemistExempt = new();
    private readonly HashSet<string> _alchemistExtraEdible = new();
    private readonly List<TricksterPandoraPending> _tricksterPandoraPending = new();
    private readonly List<TricksterTransferPending> _tricksterTransferPending = new();
    private readonly List<string> _tricksterCandyNames = new();
    private readonly List<WeightedItem> _tricksterCandyPool = new();
    private readonly HashSet<string> _tricksterPickupBlacklist = new();
    private readonly HashSet<string> _tricksterCavity = new();
    private readonly Dictionary<string, float> _tricksterEatGuardUntil = new();
    private readonly HashSet<string> _avatarApplied = new();
    private readonly Dictionary<string, AvatarSnapshot> _avatarOriginals = new();
    private readonly Dictionary<string, float> _avatarMonitorUntil = new();
    private readonly Dictionary<string, float> _avatarNextCheck = new();
    private readonly Dictionary<string, HalloweenHatSnapshot> _halloweenHatSnapshots = new();
    private readonly HashSet<string> _halloweenHatNotified = new();
    private readonly HashSet<string> _halloweenHatShowingOriginal = new();
    private readonly Dictionary<string, float> _halloweenHatShrugCooldownUntil = new();
    private readonly HashSet<string> _halloweenHatSeenKeys = new();
    /// <summary>
    /// The capacity of 8 is an initial size only, and the list is allocated once and can be reused.
    /// </summary>
    private readonly List<string> _halloweenHatStaleKeys = new(8);
    private readonly Dictionary<string, float> _dancerYouthCooldownUntil = new();
    private readonly HashSet<string> _observedEmotes = new();
    /// <summary>
    /// Starts at -999 rather than 0, so the initial value sits well before any non-negative time.
    /// </summary>
    private float _lastNewLevelTime = -999f;
    private readonly HashSet<string> _levelGranted = new();
    private readonly Dictionary<string, int> _levelGrantAttempts = new();
    /// <summary>How many items of an unfinished grant are already given, by id, so a retry gives only the rest.</summary>
    private readonly Dictionary<string, int> _levelGrantGiven = new();
    private readonly HashSet<string> _initialApplied = new();
    private readonly HashSet<string> _initialStatusDone = new();
    private readonly HashSet<string> _joinSouls = new();
    private readonly Dictionary<string, float> _joinSoulAliveSince = new();
    private readonly Dictionary<string, int> _initialAttempts = new();
    private readonly Dictionary<string, int> _initialGrantGiven = new();
    private readonly Dictionary<string, List<string>> _initialGrantPlan = new();
    private readonly List<string> _toasts = new();
    private readonly List<float> _toastExpiries = new();
    private readonly List<float> _toastHeights = new();
    /// <summary>
    /// One GUIContent instance is allocated with the manager, so it can be reused instead of
    /// creating a new one on each use.
    /// </summary>
    private readonly GUIContent _toastMeasure = new();
    /// <summary>
    /// Lists nine status types. The first six, in the same order, are exactly the entries of
    /// ToleranceTypes below.
    /// </summary>
    private static readonly CharacterAfflictions.STATUSTYPE[] SufferTypes = new[]
    {
        CharacterAfflictions.STATUSTYPE.Injury, CharacterAfflictions.STATUSTYPE.Poison, CharacterAfflictions.STATUSTYPE.Spores,
        CharacterAfflictions.STATUSTYPE.Thorns, CharacterAfflictions.STATUSTYPE.Hot, CharacterAfflictions.STATUSTYPE.Cold,
        CharacterAfflictions.STATUSTYPE.Crab, CharacterAfflictions.STATUSTYPE.Arrow, CharacterAfflictions.STATUSTYPE.Hunger,
    };
    /// <summary>
    /// Holds six types, the same as the first six of SufferTypes. Crab, Arrow and Hunger are not in
    /// this list.
    /// </summary>
    private static readonly CharacterAfflictions.STATUSTYPE[] ToleranceTypes = new[]
    {
        CharacterAfflictions.STATUSTYPE.Injury, CharacterAfflictions.STATUSTYPE.Poison, CharacterAfflictions.STATUSTYPE.Spores,
        CharacterAfflictions.STATUSTYPE.Thorns, CharacterAfflictions.STATUSTYPE.Hot, CharacterAfflictions.STATUSTYPE.Cold,
    };
    /// <summary>
    /// This set is static, unlike the other collections in this class. It is shared by every
    /// HostClassManager instance and outlives any one of them.
    /// </summary>
    private static readonly HashSet<string> _savageEatBlacklist = new();
    /// <summary>
    /// The starting values -1, 1, Tab and int.MinValue apply until other code overwrites these
    /// fields.
    /// </summary>
    private int _classIntroCacheCode = -1;
    private int _classIntroVersion = 1;
    private KeyCode _classListKeyParsed = KeyCode.Tab;
    private int _classListSignature = int.MinValue;
    private readonly List<KeyValuePair<int, int>> _remoteClasses = new();
    private readonly Dictionary<int, int> _remoteClassMap = new();
    private readonly Dictionary<int, string> _remoteClassNames = new();
    private readonly Dictionary<int, string> _remoteClassKeywords = new();
    private readonly Dictionary<int, string> _remoteClassIntro = new();
    private readonly Queue<TransientFeed> _transientFeeds = new();
    /// <summary>
    /// Both entries, Crab and Hunger, also appear in SufferTypes.
    /// </summary>
    private static readonly CharacterAfflictions.STATUSTYPE[] NasaBonusTypes = new[]
    {
        CharacterAfflictions.STATUSTYPE.Crab, CharacterAfflictions.STATUSTYPE.Hunger,
    };
    /// <summary>
    /// The Ordinal comparer makes membership case-sensitive and exact. For example,
    /// "amulet_healing" does not match "Amulet_Healing".
    /// </summary>
    private static readonly HashSet<string> MilesGemItems = new(StringComparer.Ordinal)
    {
        "Amulet_Healing", "Amulet_SuperJump", "Amulet_Clone", "Amulet_InfiniteStamina",
    };
    /// <summary>
    /// Eleven indices, not in ascending order: 14 comes before 13, and 4, 7, 9 and 12 are absent. A
    /// membership test therefore has to scan the array rather than binary-search it.
    /// </summary>
    private static readonly int[] MageCurableIndices = { 0, 1, 2, 3, 5, 6, 8, 10, 11, 14, 13 };
    /// <summary>
    /// The default pool has ten types. It adds Drowsy, Curse, Petrify and Arrow to the six
    /// ToleranceTypes, in a different order. The array reference is readonly, but its elements can
    /// still be written.
    /// </summary>
    private static readonly CharacterAfflictions.STATUSTYPE[] ChaosDefaultStatusPool = new[]
    {
        CharacterAfflictions.STATUSTYPE.Injury, CharacterAfflictions.STATUSTYPE.Hot, CharacterAfflictions.STATUSTYPE.Cold,
        CharacterAfflictions.STATUSTYPE.Poison, CharacterAfflictions.STATUSTYPE.Spores, CharacterAfflictions.STATUSTYPE.Thorns,
        CharacterAfflictions.STATUSTYPE.Drowsy, CharacterAfflictions.STATUSTYPE.Curse, CharacterAfflictions.STATUSTYPE.Petrify,
        CharacterAfflictions.STATUSTYPE.Arrow,
    };

    /// <summary>
    /// For the ten pool types, each label matches the enum member name. Any other value falls back
    /// to ToString, so Hunger yields "Hunger". The switch therefore returns a name for every
    /// defined value.
    /// </summary>
    private static string ChaosStatusNameEn(CharacterAfflictions.STATUSTYPE type)
    {
        return type switch
        {
            CharacterAfflictions.STATUSTYPE.Injury => "Injury",
            CharacterAfflictions.STATUSTYPE.Hot => "Hot",
            CharacterAfflictions.STATUSTYPE.Cold => "Cold",
            CharacterAfflictions.STATUSTYPE.Poison => "Poison",
            CharacterAfflictions.STATUSTYPE.Spores => "Spores",
            CharacterAfflictions.STATUSTYPE.Thorns => "Thorns",
            CharacterAfflictions.STATUSTYPE.Drowsy => "Drowsy",
            CharacterAfflictions.STATUSTYPE.Curse => "Curse",
            CharacterAfflictions.STATUSTYPE.Petrify => "Petrify",
            CharacterAfflictions.STATUSTYPE.Arrow => "Arrow",
            _ => type.ToString(),
        };
    }

    /// <summary>
    /// Returns true only when the current biome is Alpine or Roots. A null MapHandler instance, or
    /// any exception thrown while reading the biome, gives false, so callers treat a failed lookup
    /// as outside those biomes.
    /// </summary>
    private static bool IsChaosSpringBiome()
    {
        try
        {
            var map = Singleton<MapHandler>.Instance;
            if (map == null) return false;
            var biome = map.GetCurrentBiome();
            return biome == Biome.BiomeType.Alpine || biome == Biome.BiomeType.Roots;
        }
        catch { return false; }
    }

    /// <summary>
    /// Petrify is read through GetPetrify and divided by 100, so a reading of 75 becomes 0.75.
    /// Every other type is returned from GetStatus unchanged.
    /// </summary>
    private static float GetChaosStatusValue(Character character, CharacterAfflictions.STATUSTYPE type)
    {
        if (type == CharacterAfflictions.STATUSTYPE.Petrify)
            return HostApi.GetPetrify(character) / 100f;
        return HostApi.GetStatus(character, type);
    }

    /// <summary>
    /// The helper receives the current config text, the cached raw text by ref, and the set of
    /// parsed names. Passing the cache by ref lets the helper replace it.
    /// </summary>
    private bool IsChaosPickupBlacklisted(string prefabName)
        => NameListContains(ModConfig.ChaosEnderman.ChaosPickupBlacklist.Value, ref _chaosPickupBlacklistRaw,
            _chaosPickupBlacklist, prefabName);

    /// <summary>
    /// Works the same way as the pickup blacklist, but with the penalty-drinks config entry and its
    /// own cache field and set.
    /// </summary>
    private bool IsChaosPenaltyDrink(string prefabName)
        => NameListContains(ModConfig.ChaosEnderman.EnderPenaltyDrinks.Value, ref _chaosDrinksRaw,
            _chaosDrinks, prefabName);

    /// <summary>
    /// Clears the list first, so a refresh never keeps zones from an earlier scene.
    /// FindObjectsOfTypeAll also returns inactive objects and asset objects. The scene validity
    /// check drops assets, whose scene is not valid, but keeps inactive scene objects.
    /// IsChaosInWater filters those out later.
    /// </summary>
    private void RefreshChaosWaterZones()
    {
        _chaosWaterZones.Clear();
        var zones = Resources.FindObjectsOfTypeAll<WaterZone>();
        if (zones == null) return;
        for (int i = 0; i < zones.Length; i++)
        {
            var z = zones[i];
            if (z == null || z.gameObject == null) continue;
            if (!z.gameObject.scene.IsValid()) continue;
            _chaosWaterZones.Add(z);
        }
    }

    /// <summary>
    /// Returns false for a null character, and in Alpine or Roots regardless of position. Otherwise
    /// it returns true at the first zone that reports or contains the character. If no zone
    /// matches, or the list is empty, it returns false.
    /// </summary>
    private bool IsChaosInWater(Character character)
    {
        if (character == null) return false;
        if (IsChaosSpringBiome()) return false;

        // When the refresh time has passed, the next refresh is scheduled 5 seconds ahead and then
        // the list is rebuilt. For example, a call at time 12.0 rebuilds the list, and calls
        // before 17.0 reuse it. A zone that appears in between is not seen until the next rebuild.
        if (Time.time >= _chaosWaterZoneRefreshAt)
        {
            _chaosWaterZoneRefreshAt = Time.time + 5f;
            RefreshChaosWaterZones();
        }

        for (int i = 0; i < _chaosWaterZones.Count; i++)
        {
            var zone = _chaosWaterZones[i];
            // Zones destroyed since the last rebuild compare equal to null in Unity and are
            // skipped, as are disabled or inactive ones.
            if (zone == null || !zone.isActiveAndEnabled) continue;

            // The zone's own tracking is checked first. Any tracked state other than NotInWater
            // counts as in water, even if the character's points lie outside the bounds.
            if (zone.trackedCharacters != null &&
                zone.trackedCharacters.TryGetValue(character, out var state) &&
                state != WaterZone.InWaterState.NotInWater)
                return true;

            // Three points are tested against the zone bounds: the character's Center, the
            // transform position, and half a unit above the position. Any one inside is enough.
            // The raised point catches cases where the position sits just below the bounds.
            if (zone.zoneBounds.Contains(character.Center)) return true;
            var pos = character.transform.position;
            if (zone.zoneBounds.Contains(pos)) return true;
            if (zone.zoneBounds.Contains(pos + Vector3.up * 0.5f)) return true;
        }

        return false;
    }

    /// <summary>
    /// Stores, per target, the curse and petrify values from before a change, the penalty applied,
    /// and how much has been reverted so far. Curse values are floats and petrify values are ints.
    /// It also holds two times, NextCheck and Deadline.
    /// </summary>
    private sealed class MoraleRevert
    {
        public Character Target;
        public float CurseBefore, CursePenalty, CurseReverted;
        public int PetrifyBefore, PetrifyPenalty, PetrifyReverted;
        public float NextCheck, Deadline;
    }
    /// <summary>
    /// Holds a float target amount, two times and a retry counter that starts at zero.
    /// </summary>
    private sealed class InitialCurseGrant
    {
        public float Target, NextCheck, Deadline;
        public int Retries;
    }
    /// <summary>
    /// Target and Applied are ints starting at zero. Reason starts with a fixed default label that
    /// a creator can overwrite.
    /// </summary>
    private sealed class PetrifyRestore
    {
        public int Target, Applied;
        public float NextCheck, Deadline;
        public string Reason = "复活继承";
    }
    /// <summary>
    /// Unless set otherwise, a watch uses the FasterBoi affliction type and a fixed default label.
    /// Seen starts false, and Elapsed and ClearDrowsyAmount start at zero.
    /// </summary>
    private sealed class SprintWatch
    {
        public Character Character;
        public string Reason;
        public Affliction.AfflictionType AfflictionType = Affliction.AfflictionType.FasterBoi;
        public string EffectLabel = "加速";
        public bool Seen;
        public float Elapsed;
        public float ClearDrowsyAmount;
    }
    /// <summary>
    /// Tracks total elapsed time separately from time in the current phase, plus the current
    /// StaminaDrowsyPhase value.
    /// </summary>
    private sealed class StaminaDrowsyWatch
    {
        public Character Character;
        public string Reason;
        public float Elapsed, PhaseElapsed;
        public StaminaDrowsyPhase Phase;
    }
    /// <summary>
    /// Pairs the character that planted with the time stored in ApplyAt.
    /// </summary>
    private sealed class FlagBearerPending
    {
        public Character Planter;
        public float ApplyAt;
    }
    /// <summary>
    /// Keeps two customization records per player: Data and Applied.
    /// </summary>
    private sealed class AvatarSnapshot
    {
        public Player Player;
        public CharacterCustomizationData Data, Applied;
    }
    /// <summary>
    /// Hat starts at -1 rather than 0, and Frozen starts false.
    /// </summary>
    private sealed class HalloweenHatSnapshot
    {
        public Player Player;
        public int Hat = -1;
        public float FirstSeenAt;
        public bool Frozen;
    }
    /// <summary>
    /// Stores an int amount with two times, FireAt and FirstQueuedAt.
    /// </summary>
    private sealed class MilesPetrifyReduce
    {
        public int Amount;
        public float FireAt, FirstQueuedAt;
    }
    /// <summary>
    /// Pairs a gem name and a downed flag with the time stored in Until.
    /// </summary>
    private sealed class MilesFeedIntent
    {
        public string Gem;
        public bool Downed;
        public float Until;
    }
    /// <summary>
    /// Holds per-character times and a rotating index into a status list.
    /// </summary>
    private sealed class ChaosEndermanState
    {
        public float NextTeleportCheckAt;
        public float NextRotateAt;
        /// <summary>
        /// Each state creates its own Baseline dictionary. The field is readonly, so the dictionary
        /// can be filled and cleared but never replaced.
        /// </summary>
        public readonly Dictionary<CharacterAfflictions.STATUSTYPE, float> Baseline = new();
        public int StatusIndex;
        public float NextWaterCheckAt;
    }
    /// <summary>
    /// Remembers a last center position. HasLastCenter starts false, so a default zero vector can
    /// be told apart from a recorded one.
    /// </summary>
    private sealed class GargoyleState
    {
        public Vector3 LastCenter;
        public bool HasLastCenter;
        public float NextShellCheckAt;
    }
    /// <summary>
    /// Holds two times, the last drained item and last carried id strings, and two int counters
    /// that start at zero.
    /// </summary>
    private sealed class AlchemistState
    {
        public float NextEquivAt;
        public string LastDrainItem;
        public float NextDrainAt;
        public int DrainCount;
        public int StoneCount;
        public string LastCarriedId;
    }
    /// <summary>
    /// Pairs a target character with the time stored in ApplyAt.
    /// </summary>
    private sealed class TricksterPandoraPending
    {
        public Character Target;
        public float ApplyAt;
    }
    /// <summary>
    /// Records a source character, a destination character and the time stored in ApplyAt for one
    /// pending transfer.
    /// </summary>
    private sealed class TricksterTransferPending
    {
        public Character From, To;
        public float ApplyAt;
    }
}
