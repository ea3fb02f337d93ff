// Stand-in for the host game's types: the character, its data, its parts and its statuses.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Character : MonoBehaviourPun
{
    /// <summary>Every live character, bots included, kept by Awake and OnDestroy.</summary>
    public static List<Character> AllCharacters = new List<Character>();

    static Character()
    {
        Engine.Resetting += () => AllCharacters.Clear();
    }

    /// <summary>The local machine's own character.</summary>
    public static Character localCharacter => AllCharacters.FirstOrDefault(c => c != null && !c.isBot && c.photonView.IsMine);

    public CharacterData data;
    public CharacterRefs refs;
    public bool isBot;

    public string characterName => isBot || photonView.Owner == null ? name : photonView.Owner.NickName;

    /// <summary>The game Player (inventory) of the same owner; bots have none.</summary>
    public Player player => isBot ? null : Player.AllPlayers.FirstOrDefault(p => p != null && p.photonView.Owner == photonView.Owner);

    public Vector3 Center => transform.position;

    public bool inAirport => SceneManager.GetActiveScene().name.Contains("Airport");

    public class CharacterRefs
    {
        public CharacterAfflictions afflictions;
        public CharacterBalloons balloons;
        public CharacterAnimations animations;
        public Bodypart hip;
        public CharacterRagdoll ragdoll;
        public PhotonView view;
        public CharacterCustomization customization;
    }

    private void Awake()
    {
        data = new CharacterData { character = this, userID = photonView.Owner?.UserId };
        refs = new CharacterRefs
        {
            view = photonView,
            afflictions = Part<CharacterAfflictions>(),
            balloons = Part<CharacterBalloons>(),
            animations = Part<CharacterAnimations>(),
            hip = Part<Bodypart>(),
            ragdoll = Part<CharacterRagdoll>(),
            customization = Part<CharacterCustomization>(),
        };
        Part<CharacterCarrying>();
        Part<CharacterGrabbing>();
        Part<CharacterInteractible>();
        Part<AnimatedMouth>();
        AllCharacters.Add(this);
    }

    private T Part<T>() where T : CharacterPart
    {
        T part = GetComponent<T>() ?? gameObject.AddComponent<T>();
        part.character = this;
        return part;
    }

    private void OnDestroy() => AllCharacters.Remove(this);

    private void Update()
    {
        if (data.fallSeconds > 0f) data.fallSeconds = Mathf.Max(0f, data.fallSeconds - Time.deltaTime);
    }

    /// <summary>True while any player's character is dead or passed out.</summary>
    public static bool PlayerIsDeadOrDown() => AllCharacters.Any(c => c != null && !c.isBot && (c.data.dead || c.data.fullyPassedOut));

    [PunRPC]
    public void WarpPlayerRPC(Vector3 position, bool poof) => transform.position = position;

    /// <summary>Knocks the character over; it gets up when fallSeconds has run down.</summary>
    [PunRPC]
    public void RPCA_Fall(float seconds, float screenShake) => data.fallSeconds = Mathf.Max(data.fallSeconds, seconds);

    /// <summary>The sound and dust of a kick; nothing to show here.</summary>
    [PunRPC]
    public void RPCA_KickImpact(Vector3 position) { }

    /// <summary>Stand-in only: the character dies where it stands, keeping its statuses until it is revived.</summary>
    [PunRPC]
    public void RPCA_Die()
    {
        if (data.carriedPlayer != null) refs.view.RPC("RPCA_Drop", RpcTarget.All, data.carriedPlayer.photonView);
        data.dead = true;
        data.fullyPassedOut = false;
    }

    [PunRPC]
    public void RPCA_ReviveAtPosition(Vector3 position, bool keepStatuses, int segmentIndex)
    {
        WarpPlayerRPC(position, true);
        ReviveCharacter(keepStatuses);
    }

    /// <summary>Brings a dead or passed-out character back as a human, with its statuses cleared unless it keeps them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReviveCharacter(bool keepStatuses)
    {
        data.dead = false;
        data.fullyPassedOut = false;
        data.isSkeleton = false;
        if (!keepStatuses) refs.afflictions.ClearAllStatus(false, false);
    }

    [PunRPC]
    public void StopClimbingRpc(float setFall)
    {
        data.isClimbing = false;
        data.currentClimbHandle = null;
    }

    [PunRPC]
    public void StopRopeClimbingRpc(bool fromRope) => data.isRopeClimbing = false;

    [PunRPC]
    public void StopVineClimbingRpc(bool fromVine) => data.isVineClimbing = false;

    [PunRPC]
    public void MoraleBoost(float staminaAdd, int playerCount) => AddExtraStamina(staminaAdd);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddExtraStamina(float add) => data.extraStamina = Mathf.Max(0f, data.extraStamina + add);

    [PunRPC]
    public void RPC_SyncPetrify(int amount) => data.SetPetrify(amount);

    /// <summary>The character eats the item at once.</summary>
    public void FeedItem(Item item) => item.Consume(photonView.ViewID);

    /// <summary>The picked-up item goes into the character's hand.</summary>
    [PunRPC]
    public void OnPickupAccepted(byte itemSlotID) => HoldSlot(itemSlotID);

    /// <summary>Stand-in only: takes the item of that slot in hand, or empties the hand for a slot that is empty.</summary>
    public void HoldSlot(byte itemSlotID)
    {
        if (data.currentItem != null) PhotonNetwork.Destroy(data.currentItem.gameObject);
        data.currentItem = null;
        data.selectedSlot = itemSlotID;
        ItemSlot slot = player?.GetItemSlot(itemSlotID);
        if (slot == null || slot.IsEmpty()) return;
        GameObject go = PhotonNetwork.Instantiate("0_Items/" + slot.prefab.name, Center, Quaternion.identity);
        Item held = go.GetComponent<Item>();
        held.data = slot.data;
        held.holderCharacter = this;
        held.itemState = ItemState.Held;
        data.currentItem = held;
    }
}

public class CharacterData
{
    internal Character character;
    public bool dead;
    public bool fullyPassedOut;
    public bool isSkeleton;
    public bool isScoutmaster;
    public bool isClimbing;
    public bool isRopeClimbing;
    public bool isVineClimbing;
    public object currentClimbHandle;
    public bool isClimbingAnything => isClimbing || isRopeClimbing || isVineClimbing || currentClimbHandle != null;
    public Character carriedPlayer;
    public Character carrier;
    public bool isCarried;
    public Item currentItem;
    public byte selectedSlot = 255;
    public float extraStamina;
    public float fallSeconds;
    public float currentRagdollControll = 1f;
    public string userID;

    /// <summary>Petrify in points 0..100: the Petrify status on another scale, as the plug-in reads them both.</summary>
    public int petrifyAmount => Mathf.RoundToInt(character.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Petrify) * 100f);

    public void SetPetrify(int value) => character.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Petrify, Mathf.Clamp(value, 0, 100) / 100f);

    public void SetSkeleton(bool value) => isSkeleton = value;
}

/// <summary>Stand-in only: the base of the parts a character is made of, each knowing its character.</summary>
public abstract class CharacterPart : MonoBehaviourPun
{
    public Character character;
}

public class CharacterAfflictions : CharacterPart
{
    /// <summary>The order is the game's: the plug-in sends statuses as a 15-float array by these numbers.</summary>
    public enum STATUSTYPE
    {
        Injury = 0,
        Hunger = 1,
        Cold = 2,
        Poison = 3,
        Crab = 4,
        Curse = 5,
        Drowsy = 6,
        Weight = 7,
        Hot = 8,
        Thorns = 9,
        Spores = 10,
        Web = 11,
        Arrow = 12,
        Petrify = 13,
        Redfall = 14,
    }

    public const int StatusCount = 15;

    /// <summary>Each status is 0..1; a character whose statuses (petrify aside) add up to 1 or more passes out.</summary>
    public float[] currentStatuses = new float[StatusCount];
    public List<Affliction> afflictionList = new List<Affliction>();

    public float GetCurrentStatus(STATUSTYPE statusType) => currentStatuses[(int)statusType];

    public void SetStatus(STATUSTYPE statusType, float amount)
    {
        currentStatuses[(int)statusType] = Mathf.Clamp01(amount);
        UpdatePassedOut();
    }

    public void AddStatus(STATUSTYPE statusType, float amount) => SetStatus(statusType, GetCurrentStatus(statusType) + amount);

    public void SubtractStatus(STATUSTYPE statusType, float amount, bool sendRPC = true, bool notify = true)
        => SetStatus(statusType, GetCurrentStatus(statusType) - amount);

    /// <summary>Adds each delta to the status of its number.</summary>
    public void ApplyStatusesFromFloatArray(float[] deltas)
    {
        for (int i = 0; i < deltas.Length && i < StatusCount; i++)
            if (deltas[i] != 0f) AddStatus((STATUSTYPE)i, deltas[i]);
    }

    [PunRPC]
    public void RPC_ApplyStatusesFromFloatArray(float[] deltas) => ApplyStatusesFromFloatArray(deltas);

    public void ClearAllStatus(bool excludeCurse, bool excludePetrify)
    {
        for (int i = 0; i < StatusCount; i++)
        {
            if (excludeCurse && i == (int)STATUSTYPE.Curse) continue;
            if (excludePetrify && i == (int)STATUSTYPE.Petrify) continue;
            currentStatuses[i] = 0f;
        }
        UpdatePassedOut();
    }

    private void UpdatePassedOut()
    {
        if (character == null || character.data.dead) return;
        // Petrify fills a meter of its own and does not take up the status bar.
        character.data.fullyPassedOut = currentStatuses.Where((_, i) => i != (int)STATUSTYPE.Petrify).Sum() >= 1f;
    }

    public bool HasAfflictionType(Affliction.AfflictionType afflictionType, out Affliction affliction)
    {
        affliction = afflictionList.FirstOrDefault(a => a.afflictionType == afflictionType);
        return affliction != null;
    }

    /// <summary>A new affliction starts; one of a type already running stacks onto it.</summary>
    public void AddAffliction(Affliction affliction)
    {
        if (HasAfflictionType(affliction.afflictionType, out Affliction running))
        {
            running.Stack(affliction);
            return;
        }
        affliction.character = character;
        afflictionList.Add(affliction);
        affliction.OnApplied();
    }

    private void Update()
    {
        foreach (Affliction a in afflictionList.ToArray())
        {
            a.timeElapsed += Time.deltaTime;
            if (a.timeElapsed < a.totalTime) continue;
            afflictionList.Remove(a);
            if (a.then != null) AddAffliction(a.then);
        }
    }
}

/// <summary>A timed effect on a character.</summary>
public class Affliction
{
    public enum AfflictionType
    {
        FasterBoi,
        InfiniteStamina,
        Drowsy,
        Fortified,
        Sunscreen,
    }

    public AfflictionType afflictionType;
    public float totalTime;
    public float timeElapsed;
    public Character character;

    /// <summary>Stand-in only: a status the affliction adds once when it starts (e.g. drowsiness).</summary>
    public CharacterAfflictions.STATUSTYPE statusType;
    public float statusAmount;

    /// <summary>Stand-in only: the affliction that follows when this one runs out (e.g. drowsy after a sugar rush).</summary>
    public Affliction then;

    public virtual void OnApplied()
    {
        if (statusAmount != 0f) character.refs.afflictions.AddStatus(statusType, statusAmount);
    }

    /// <summary>The running affliction lasts as long as the longer of what is left and the new one.</summary>
    public virtual void Stack(Affliction incomingAffliction)
    {
        totalTime = Mathf.Max(totalTime - timeElapsed, incomingAffliction.totalTime);
        timeElapsed = 0f;
    }
}

namespace Peak.Afflictions
{
    public class Affliction_Sunscreen : Affliction
    {
        public Affliction_Sunscreen()
        {
            afflictionType = AfflictionType.Sunscreen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplied() => base.OnApplied();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stack(Affliction incomingAffliction) => base.Stack(incomingAffliction);
    }
}

public class CharacterAnimations : CharacterPart
{
    public string lastEmote;
    public bool forceSpeedReset;

    /// <summary>Plays an emote on the character.</summary>
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_PlayRemove(string emoteName, bool forced) => lastEmote = emoteName;

    public void ResetForceSpeed() => forceSpeedReset = true;
}

public class CharacterBalloons : CharacterPart
{
    public Material[] balloonColors = Enumerable.Range(0, 6).Select(i => new Material { name = "Balloon" + i }).ToArray();
    public List<int> tiedBalloons = new List<int>();

    public void TieNewBalloon(int colorIndex) => tiedBalloons.Add(colorIndex);
}

public class CharacterCarrying : CharacterPart
{
    /// <summary>Every machine runs Update on its own copy of each character; here the one object runs it as each machine of the room.</summary>
    internal override void Send(string message)
    {
        if (message != "Update" || PhotonNetwork.CurrentRoom == null) base.Send(message);
        else foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList) Engine.RunAs(p.ActorNumber, Update);
    }

    /// <summary>The carried character rides on the carrier.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Character carried = character.data.carriedPlayer;
        if (carried != null) carried.transform.position = character.Center + Vector3.up;
    }

    /// <summary>Stand-in only: the character picks up another one.</summary>
    [PunRPC]
    public void RPCA_StartCarry(PhotonView targetView)
    {
        Character target = targetView.GetComponent<Character>();
        character.data.carriedPlayer = target;
        target.data.carrier = character;
        target.data.isCarried = true;
    }

    /// <summary>Drops the carried character, or (with its own view) clears this character's carried state.</summary>
    [PunRPC]
    public void RPCA_Drop(PhotonView targetView)
    {
        Character target = targetView.GetComponent<Character>();
        if (target == character.data.carriedPlayer) character.data.carriedPlayer = null;
        if (target == null) return;
        if (target.data.carrier != null && target.data.carrier.data.carriedPlayer == target) target.data.carrier.data.carriedPlayer = null;
        target.data.carrier = null;
        target.data.isCarried = false;
    }
}

public class CharacterCustomization : CharacterPart
{
    private static readonly Color[] Palette =
    {
        new Color(0.9f, 0.3f, 0.2f), new Color(0.2f, 0.5f, 0.9f), new Color(0.3f, 0.8f, 0.3f),
        new Color(0.9f, 0.8f, 0.2f), new Color(0.7f, 0.3f, 0.8f), new Color(0.9f, 0.5f, 0.1f),
    };

    /// <summary>The colour of the owner's chosen skin.</summary>
    public Color PlayerColor
    {
        get
        {
            var owner = character.photonView.Owner;
            int skin = owner == null ? 0 : GameHandler.GetService<PersistentPlayerDataService>().GetPlayerData(owner).customizationData.currentSkin;
            return Palette[skin % Palette.Length];
        }
    }
}

public class CharacterGrabbing : CharacterPart
{
    public bool isReaching;

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_StartReaching() => isReaching = true;

    [PunRPC]
    public void RPCA_StopReaching() => isReaching = false;
}

public class CharacterInteractible : CharacterPart { }

public class CharacterRagdoll : CharacterPart
{
    public bool isKinematic;

    public void ToggleKinematic(bool setKinematic) => isKinematic = setKinematic;
}

/// <summary>A body part; the hip shares the character's transform here.</summary>
public class Bodypart : CharacterPart { }

public class AnimatedMouth : CharacterPart
{
    public bool isSpeaking;
}
