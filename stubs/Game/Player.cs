// Stand-in for the host game's types: the player's inventory (slots, backpack, item instance data) and its sync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;
using Zorro.Core.Serizalization;

/// <summary>A player's own game object: its inventory of three item slots, a backpack slot and a slot for a pickup in a full hand.</summary>
public class Player : MonoBehaviourPun
{
    public const byte BackpackSlotID = 3;
    public const byte TempFullSlotID = 250;

    public static readonly List<Player> AllPlayers = new List<Player>();

    static Player()
    {
        Engine.Resetting += () => AllPlayers.Clear();
    }

    public ItemSlot[] itemSlots = { new ItemSlot(0), new ItemSlot(1), new ItemSlot(2) };
    public BackpackSlot backpackSlot = new BackpackSlot(BackpackSlotID);
    public ItemSlot tempFullSlot = new ItemSlot(TempFullSlotID);

    /// <summary>The character of the same owner.</summary>
    public Character character => Character.AllCharacters.FirstOrDefault(c => c != null && !c.isBot && c.photonView.Owner == photonView.Owner);

    private void Awake() => AllPlayers.Add(this);

    private void OnDestroy() => AllPlayers.Remove(this);

    public ItemSlot GetItemSlot(byte slotID)
    {
        if (slotID == BackpackSlotID) return backpackSlot;
        if (slotID == TempFullSlotID) return tempFullSlot;
        return slotID < itemSlots.Length ? itemSlots[slotID] : null;
    }

    /// <summary>
    /// Puts an item of that id in the first free slot: a backpack in the backpack slot, anything else in an item
    /// slot or, with all three full, in the temp full slot. False when there is no room or no such item.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddItem(ushort itemID, ItemInstanceData instanceData, out ItemSlot slot)
    {
        slot = null;
        if (!ItemDatabase.TryGetItem(itemID, out Item prefab)) return false;
        if (prefab is Backpack) slot = backpackSlot.IsEmpty() ? backpackSlot : null;
        else slot = itemSlots.FirstOrDefault(s => s.IsEmpty()) ?? (tempFullSlot.IsEmpty() ? tempFullSlot : null);
        if (slot == null) return false;
        if (instanceData == null)
        {
            instanceData = new ItemInstanceData(Guid.NewGuid());
            ItemInstanceDataHandler.AddInstanceData(instanceData);
        }
        slot.SetItem(prefab, instanceData);
        return true;
    }

    /// <summary>Empties the slot of that id; an item in hand from that slot goes too.</summary>
    public void EmptySlot(Optionable<byte> slot, bool fromRPC)
    {
        if (!slot.IsSome) return;
        GetItemSlot(slot.Value)?.EmptyOut();
        Character owner = character;
        if (owner != null && owner.data.selectedSlot == slot.Value) owner.HoldSlot(slot.Value);
    }

    /// <summary>Another machine's copy of the inventory takes the sent contents.</summary>
    [PunRPC]
    public void SyncInventoryRPC(byte[] data, bool forceSync)
    {
        var sync = IBinarySerializable.FromManagedArray<InventorySyncData>(data);
        for (int i = 0; i < itemSlots.Length && i < sync.slotIDs.Length; i++) Take(itemSlots[i], sync.slotIDs[i]);
        Take(backpackSlot, sync.backpackID);
        Take(tempFullSlot, sync.tempFullID);
    }

    private static void Take(ItemSlot slot, ushort itemID)
    {
        if (!ItemDatabase.TryGetItem(itemID, out Item prefab)) slot.EmptyOut();
        else if (slot.prefab != prefab) slot.SetItem(prefab, slot.data ?? new ItemInstanceData(Guid.NewGuid()));
    }
}

public class ItemSlot
{
    public byte itemSlotID;
    public Item prefab;
    public ItemInstanceData data;

    public ItemSlot(byte slotID)
    {
        itemSlotID = slotID;
    }

    public bool IsEmpty() => prefab == null;

    public void SetItem(Item itemPrefab, ItemInstanceData data)
    {
        prefab = itemPrefab;
        this.data = data;
    }

    public void EmptyOut()
    {
        prefab = null;
        data = null;
    }

    public override string ToString() => IsEmpty() ? "(empty)" : prefab.name;
}

public class BackpackSlot : ItemSlot
{
    public BackpackSlot(byte slotID) : base(slotID) { }
}

public enum DataEntryKey
{
    None = 0,
    CookedAmount = 1,
    BackpackContents = 2,
    BackpackData = BackpackContents,
    ItemUses = 3,
}

public abstract class DataEntry { }

public class IntItemData : DataEntry
{
    public int Value;
}

/// <summary>The four slots inside a backpack.</summary>
public class BackpackData : DataEntry
{
    public ItemSlot[] itemSlots = { new ItemSlot(0), new ItemSlot(1), new ItemSlot(2), new ItemSlot(3) };

    public void AddItem(Item prefab, ItemInstanceData data, byte backpackSlotID) => itemSlots[backpackSlotID].SetItem(prefab, data);
}

/// <summary>The data an item carries with it from slot to world and back, in entries by key.</summary>
public class ItemInstanceData
{
    public Guid guid;
    public Dictionary<DataEntryKey, DataEntry> data = new Dictionary<DataEntryKey, DataEntry>();

    public ItemInstanceData(Guid guid)
    {
        this.guid = guid;
    }

    public T RegisterNewEntry<T>(DataEntryKey key) where T : DataEntry, new()
    {
        var entry = new T();
        data[key] = entry;
        return entry;
    }

    public bool TryGetDataEntry<T>(DataEntryKey key, out T dataEntry) where T : DataEntry
    {
        dataEntry = data.TryGetValue(key, out DataEntry found) ? found as T : null;
        return dataEntry != null;
    }
}

public static class ItemInstanceDataHandler
{
    private static readonly Dictionary<Guid, ItemInstanceData> Instances = new Dictionary<Guid, ItemInstanceData>();

    static ItemInstanceDataHandler()
    {
        Engine.Resetting += Instances.Clear;
    }

    public static void AddInstanceData(ItemInstanceData instanceData) => Instances[instanceData.guid] = instanceData;

    public static bool TryGetInstanceData(Guid guid, out ItemInstanceData instanceData) => Instances.TryGetValue(guid, out instanceData);
}

/// <summary>An inventory's contents as item ids (0 for an empty slot), as sent to the other machines.</summary>
public class InventorySyncData : IBinarySerializable
{
    public ushort[] slotIDs = new ushort[0];
    public ushort backpackID;
    public ushort tempFullID;

    public InventorySyncData() { }

    public InventorySyncData(ItemSlot[] slots, BackpackSlot backpackSlot, ItemSlot tempFullSlot)
    {
        slotIDs = slots.Select(IdOf).ToArray();
        backpackID = IdOf(backpackSlot);
        tempFullID = IdOf(tempFullSlot);
    }

    private static ushort IdOf(ItemSlot slot) => slot == null || slot.IsEmpty() ? (ushort)0 : slot.prefab.itemID;

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)slotIDs.Length);
        foreach (ushort id in slotIDs) writer.Write(id);
        writer.Write(backpackID);
        writer.Write(tempFullID);
    }

    public override void Deserialize(BinaryReader reader)
    {
        slotIDs = new ushort[reader.ReadByte()];
        for (int i = 0; i < slotIDs.Length; i++) slotIDs[i] = reader.ReadUInt16();
        backpackID = reader.ReadUInt16();
        tempFullID = reader.ReadUInt16();
    }
}

/// <summary>Points at the backpack a character wears.</summary>
public struct BackpackReference
{
    private Character _character;

    public static BackpackReference GetFromEquippedBackpack(Character character) => new BackpackReference { _character = character };

    public BackpackVisuals GetVisuals() => _character == null ? null : new BackpackVisuals();
}

/// <summary>The look of a worn backpack's contents; nothing is drawn here.</summary>
public class BackpackVisuals
{
    public void RefreshVisuals() { }
}
