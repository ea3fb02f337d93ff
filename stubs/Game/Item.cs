// Stand-in for the host game's types: items, the item database and the item actions the plug-in reaches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

public enum ItemState
{
    Ground,
    Held,
    InBackpack,
}

public class Item : MonoBehaviourPun
{
    [Flags]
    public enum ItemTags
    {
        None = 0,
        Unobtainable = 1,
        PackagedFood = 2,
        Berry = 4,
        Mushroom = 8,
        Mystical = 16,
        GourmandRequirement = 32,
        Cursed = 64,
    }

    public class ItemUIData
    {
        public string itemName;
    }

    public ushort itemID;
    public ItemTags itemTags;
    public ItemUIData UIData = new ItemUIData();
    public bool canUseOnFriend;
    public ItemState itemState;
    public ItemInstanceData data;
    public Character holderCharacter;

    /// <summary>Stand-in only: what eating it does besides restoring hunger.</summary>
    public Func<Affliction> consumeAffliction;

    /// <summary>Who really holds it: the giver while it is fed to someone else.</summary>
    public Character trueHolderCharacter => holderCharacter;

    public int lastThrownCharacterID;
    public int feedGiverID;
    public int feedReceiverID;
    public bool kinematic;

    public string GetName() => UIData.itemName;

    /// <summary>The entry under that key of the item's data, made when it is missing.</summary>
    public T GetData<T>(DataEntryKey dataEntryKey) where T : DataEntry, new()
    {
        data ??= new ItemInstanceData(Guid.NewGuid());
        return data.TryGetDataEntry(dataEntryKey, out T entry) ? entry : data.RegisterNewEntry<T>(dataEntryKey);
    }

    public void SetKinematicNetworked(bool kinematic, Vector3 pos, Quaternion rot)
    {
        this.kinematic = kinematic;
        transform.position = pos;
        transform.rotation = rot;
    }

    /// <summary>The character of that view picks the item up: it goes into the picker's inventory and into the hand.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RequestPickup(PhotonView characterView)
    {
        Character picker = characterView.GetComponent<Character>();
        Player inventory = picker != null ? picker.player : null;
        if (inventory == null || !inventory.AddItem(itemID, data, out ItemSlot slot)) return;
        PhotonNetwork.Destroy(gameObject);
        if (slot.itemSlotID != Player.BackpackSlotID) characterView.RPC("OnPickupAccepted", characterView.Owner, slot.itemSlotID);
    }

    /// <summary>The character of that view eats the item: its effects apply, GlobalEvents.OnItemConsumed is raised and the item is gone.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Consume(int consumerID)
    {
        Character eater = PhotonNetwork.GetPhotonView(consumerID)?.GetComponent<Character>();
        if (eater != null)
        {
            Action_RestoreHunger hunger = GetComponent<Action_RestoreHunger>();
            if (hunger != null) eater.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Hunger, hunger.restorationAmount);
            if (consumeAffliction != null) eater.refs.afflictions.AddAffliction(consumeAffliction());
            GlobalEvents.OnItemConsumed?.Invoke(this, eater);
        }
        Character holder = holderCharacter;
        if (holder != null && holder.data.currentItem == this)
        {
            holder.player?.GetItemSlot(holder.data.selectedSlot)?.EmptyOut();
            holder.data.currentItem = null;
        }
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>The item leaves the hand of the character of that view and lies in the world.</summary>
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetThrownData(int characterID, float thrownAmount)
    {
        lastThrownCharacterID = characterID;
        itemState = ItemState.Ground;
        if (holderCharacter != null && holderCharacter.data.currentItem == this)
        {
            holderCharacter.player?.GetItemSlot(holderCharacter.data.selectedSlot)?.EmptyOut();
            holderCharacter.data.currentItem = null;
        }
        holderCharacter = null;
    }

    /// <summary>The holder starts feeding the item to another character.</summary>
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendFeedDataRPC(int giverID, int recieverID, float totalUsingTime)
    {
        feedGiverID = giverID;
        feedReceiverID = recieverID;
    }

    /// <summary>The secondary use (feeding) finishes: the character the holder interacts with eats the item; a gem costs its giver petrify as a use does.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishCastSecondary()
    {
        Character target = Interaction.instance != null ? Interaction.instance.BestCharacter : null;
        if (!canUseOnFriend || target == null) return;
        GetComponent<Peak.GemAction>()?.Pay();
        Consume(target.photonView.ViewID);
    }

    /// <summary>A backpack's stored item is taken out of the backpack it lies in.</summary>
    public void ClearDataFromBackpack()
    {
        foreach (Player p in Player.AllPlayers)
        {
            if (p.backpackSlot.data == null || !p.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackContents, out BackpackData contents)) continue;
            foreach (ItemSlot slot in contents.itemSlots)
                if (slot.data != null && slot.data == data) slot.EmptyOut();
        }
        PhotonNetwork.Destroy(gameObject);
    }
}

public class Backpack : Item { }

/// <summary>Every item prefab the game knows, by prefab name and by id. Prefabs are objects outside the scene.</summary>
public class ItemDatabase : SingletonAsset<ItemDatabase>
{
    public List<Item> Objects = new List<Item>();

    private static readonly string[] PackagedFood =
    {
        "Airplane Food", "Granola Bar", "TrailMix", "Energy Drink", "Sports Drink", "FortifiedMilk", "Lollipop", "Marshmallow",
        "Glizzy", "ScoutCookies", "ScoutCookies_Vanilla",
    };

    private static readonly string[] Berries =
    {
        "Apple Berry Green", "Apple Berry Yellow", "Apple Berry Red", "Pepper Berry", "Berrynana Pink", "Berrynana Yellow",
        "Berrynana Blue", "Berrynana Brown", "Clusterberry Black", "Clusterberry Yellow", "Clusterberry Red", "Kingberry Green",
        "Kingberry Purple", "Prickleberry_Gold", "Prickleberry_Red", "Winterberry Orange", "Winterberry Yellow", "Napberry",
        "Shroomberry_Blue", "Shroomberry_Green", "Shroomberry_Purple", "Shroomberry_Red", "Shroomberry_Yellow",
    };

    private static readonly string[] Mushrooms =
    {
        "Mushroom Chubby", "Mushroom Cluster", "Mushroom Cluster Poison", "Mushroom Lace", "Mushroom Lace Poison",
        "Mushroom Normie", "Mushroom Normie Poison", "Mushroom Glow",
    };

    private static readonly string[] Meat = { "Egg", "EggTurkey", "FrogLegs", "NestEgg", "NestEgg_Raven", "EarlyWorm", "Bugfix", "Scorpion" };

    private static readonly string[] OtherFood = { "Item_Coconut", "Item_Coconut_half", "Item_Honeycomb", "AloeVera", "MedicinalRoot", "HealingPuffShroom" };

    private static readonly string[] Mystical =
    {
        "Amulet_Healing", "Amulet_SuperJump", "Amulet_Clone", "Amulet_InfiniteStamina", "PandorasBox", "Strange Gem", "ScoutEffigy",
        "AncientIdol", "Cursed Skull", "ScoutsHonor", "Bugle_Magic", "BookOfBones",
    };

    private static readonly string[] Gear =
    {
        "Backpack", "Fannypack", "RopeSpool", "Anti-Rope Spool", "RopeShooter", "RopeShooterAnti", "ClimbingSpike", "ChainShooter",
        "RescueHook", "RescueHook_Infinite", "AntiZooka", "Bandages", "FirstAidKit", "Cure-All", "Antidote", "HealingDart Variant",
        "Heat Pack", "Sunscreen", "Balloon", "BalloonBunch", "Bugle", "Bugle_Scoutmaster Variant", "Compass", "Pirate Compass",
        "Binoculars", "Flare", "Lantern", "Lantern_Faerie", "Torch", "FireWood", "Candle", "Dynamite", "Frisbee", "Basketball",
        "Parasol", "Parachute", "Glider", "Jetpack", "Rocketpack", "ScoutCannonItem", "PortableStovetopItem", "Guidebook",
        "GuidebookPage", "GuidebookPageScroll Variant", "Flag_Plantable_Checkpoint", "RitualDagger", "Stone", "Beehive", "Mandrake",
        "MagicBean", "WarpFungus", "BounceShroom", "ShelfShroom", "CloudFungus", "CactusBall", "BingBong", "Passport",
        "Berrynana Peel Pink Variant", "Berrynana Peel Blue Variant", "Berrynana Peel Brown Variant", "Berrynana Peel Yellow",
    };

    private static readonly Dictionary<string, ushort> IdsByName = new Dictionary<string, ushort>();

    public ItemDatabase()
    {
        foreach (string name in PackagedFood.Concat(Berries).Concat(Mushrooms).Concat(Meat).Concat(OtherFood).Concat(Mystical).Concat(Gear))
        {
            if (IdsByName.ContainsKey(name)) continue;
            IdsByName[name] = (ushort)(IdsByName.Count + 1);
        }
        foreach (var pair in IdsByName)
        {
            // A prefab is an object outside the scene: no frame reaches it and no search finds it.
            var go = new GameObject(pair.Key);
            GameObject.All.Remove(go);
            Objects.Add(Build(go, pair.Key, pair.Value));
        }
    }

    /// <summary>Gives the object the item components its prefab name stands for.</summary>
    internal static Item Build(GameObject go, string name, ushort id)
    {
        bool edible = PackagedFood.Contains(name) || Berries.Contains(name) || Mushrooms.Contains(name) || Meat.Contains(name) || OtherFood.Contains(name);
        Item item = name == "Backpack" || name == "Fannypack" ? go.AddComponent<Backpack>() : go.AddComponent<Item>();
        item.itemID = id;
        item.UIData.itemName = name;
        if (PackagedFood.Contains(name)) item.itemTags |= Item.ItemTags.PackagedFood;
        if (Berries.Contains(name)) item.itemTags |= Item.ItemTags.Berry;
        if (Mushrooms.Contains(name)) item.itemTags |= Item.ItemTags.Mushroom;
        if (Meat.Contains(name)) item.itemTags |= Item.ItemTags.GourmandRequirement;
        if (Mystical.Contains(name)) item.itemTags |= Item.ItemTags.Mystical;
        if (name == "Cursed Skull") item.itemTags |= Item.ItemTags.Cursed;
        go.AddComponent<ItemCooking>().item = item;
        if (edible) go.AddComponent<Action_RestoreHunger>().item = item;
        item.canUseOnFriend = edible || name.StartsWith("Amulet_") || name == "Bandages" || name == "Cure-All";
        // Timed effects of the drinks and sweets the plug-in feeds; each leaves some drowsiness behind.
        if (name == "Energy Drink")
            item.consumeAffliction = () => new Affliction { afflictionType = Affliction.AfflictionType.FasterBoi, totalTime = 15f, then = Drowsy(10f, 0.15f) };
        if (name == "Lollipop")
            item.consumeAffliction = () => new Affliction { afflictionType = Affliction.AfflictionType.InfiniteStamina, totalTime = 10f, then = Drowsy(10f, 0.3f) };
        if (name == "FortifiedMilk")
            item.consumeAffliction = () => new Affliction { afflictionType = Affliction.AfflictionType.Fortified, totalTime = 30f };
        if (name.StartsWith("Amulet_")) go.AddComponent<Peak.AmuletBase>().item = item;
        if (name == "Amulet_Healing") go.AddComponent<Peak.Action_HealingGem>().item = item;
        if (name == "Amulet_SuperJump") go.AddComponent<Peak.Action_SuperJumpAmulet>().item = item;
        if (name == "Amulet_Clone") go.AddComponent<Peak.Action_CloneSelectedItem>().item = item;
        if (name.StartsWith("RescueHook")) go.AddComponent<RescueHook>().item = item;
        if (name.StartsWith("Bugle")) go.AddComponent<BugleSFX>().item = item;
        if (name == "Sunscreen") go.AddComponent<Action_ReduceUses>().item = item;
        return item;
    }

    private static Affliction Drowsy(float time, float amount) => new Affliction
    {
        afflictionType = Affliction.AfflictionType.Drowsy, totalTime = time, statusType = CharacterAfflictions.STATUSTYPE.Drowsy, statusAmount = amount,
    };

    public static bool TryGetItem(string prefabName, out Item item)
    {
        var objects = Instance.Objects;
        item = prefabName != null && IdsByName.TryGetValue(prefabName, out ushort id) ? objects[id - 1] : null;
        return item != null;
    }

    public static bool TryGetItem(ushort itemID, out Item item)
    {
        var objects = Instance.Objects;
        item = itemID >= 1 && itemID <= objects.Count ? objects[itemID - 1] : null;
        return item != null;
    }
}

public class ItemActionBase : MonoBehaviourPun
{
    public Item item;

    public virtual void RunAction() { }
}

public class Action_RestoreHunger : ItemActionBase
{
    public float restorationAmount = 0.2f;
}

/// <summary>An item with a number of uses; when the last is used up the holder has eaten it.</summary>
public class Action_ReduceUses : ItemActionBase
{
    public int totalUses = 3;

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReduceUsesRPC()
    {
        IntItemData used = item.GetData<IntItemData>(DataEntryKey.ItemUses);
        used.Value++;
        if (used.Value >= totalUses && item.holderCharacter != null) item.Consume(item.holderCharacter.photonView.ViewID);
    }
}

/// <summary>Cooking at a fire: each finished cooking raises the item's cooked amount.</summary>
public class ItemCooking : ItemActionBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishCookingImpl() => item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value++;

    [PunRPC]
    public void SetCookedAmountRPC(int amount) => item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value = amount;
}

/// <summary>The hook pulls the character of that view to the holder.</summary>
public class RescueHook : ItemActionBase
{
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_RescueCharacter(PhotonView characterView)
    {
        Character target = characterView.GetComponent<Character>();
        if (target != null && item.holderCharacter != null) target.WarpPlayerRPC(item.holderCharacter.Center, false);
    }
}

/// <summary>The sound of a bugle; tooting starts with a clip number.</summary>
public class BugleSFX : ItemActionBase
{
    public bool hold;
    public int clip;

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_StartToot(int clip)
    {
        this.clip = clip;
        hold = true;
    }

    [PunRPC]
    public void RPC_EndToot() => hold = false;
}

namespace Peak
{
    /// <summary>A gem amulet: toggling it sets the gem active on every machine.</summary>
    public class AmuletBase : ItemActionBase
    {
        public bool gemActive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToggleGem() => photonView.RPC("RPC_GemActiveChanged", RpcTarget.All, !gemActive);

        [PunRPC]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RPC_GemActiveChanged(bool active) => gemActive = active;
    }

    /// <summary>Stand-in only: the gem actions' common part; each use costs the user petrify.</summary>
    public abstract class GemAction : ItemActionBase
    {
        public int petrifyCost = 5;

        internal void Pay() => item.holderCharacter?.data.SetPetrify(item.holderCharacter.data.petrifyAmount + petrifyCost);
    }

    public class Action_HealingGem : GemAction
    {
        public float healAmount = 0.3f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RunAction()
        {
            if (item.holderCharacter == null) return;
            item.holderCharacter.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Injury, healAmount);
            Pay();
        }
    }

    /// <summary>A jump far higher than usual; no physics here, so only its cost shows.</summary>
    public class Action_SuperJumpAmulet : GemAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RunAction()
        {
            if (item.holderCharacter != null) Pay();
        }
    }

    /// <summary>Shoots a copy of the holder's item in the first item slot to where it aims.</summary>
    public class Action_CloneSelectedItem : GemAction
    {
        [PunRPC]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RPCA_Shoot(Vector3 target)
        {
            ItemSlot slot = item.holderCharacter?.player?.itemSlots[0];
            if (slot == null || slot.IsEmpty()) return;
            if (PhotonNetwork.IsMasterClient) PhotonNetwork.InstantiateRoomObject("0_Items/" + slot.prefab.name, target, Quaternion.identity);
            Pay();
        }
    }

    /// <summary>An item action that spawns a prefab where its ray hits.</summary>
    public class Action_RaycastSpawnSomething : ItemActionBase
    {
        public GameObject prefabToSpawn;
    }

    /// <summary>The field of an anti-gravity sphere.</summary>
    public class AntiSphere : MonoBehaviourPun { }

    public static class VoidBiome
    {
        public static bool VoidBiomeActive { get; set; }
    }
}
