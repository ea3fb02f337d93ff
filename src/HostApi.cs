/*
 * Host-side helpers that change players in a networked session: status amounts, stamina, petrify,
 * inventory and backpack contents, and world item spawns. They also look up characters and build
 * stable player IDs. A change to a character runs directly when this client owns its PhotonView;
 * otherwise it is sent as an RPC to the owning player only. Most status helpers build a
 * fixed-length float array indexed by status type and pass it to SendStatuses. Item grants,
 * removals and spawns return early unless this client is the master. Shared state is limited to
 * the ExtraStaminaAdjust hook, the last logged pool string and one random generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Zorro.Core;
using Zorro.Core.Serizalization;

namespace RollOfTheScout
{
    public static class HostApi
    {
        /// <summary>
        /// Length of every status array sent to afflictions. The index is the STATUSTYPE cast to
        /// int, so types whose int value falls outside 0..14 are dropped by the helpers below.
        /// </summary>
        public const int StatusArrayLength = 15;

        /// <summary>
        /// Optional hook that rewrites the amount in BoostExtraStamina before the zero check. It
        /// receives the target and the requested amount, and a result near zero cancels the boost.
        /// As a public static field, one assignment replaces any earlier hook.
        /// </summary>
        public static Func<Character, float, float> ExtraStaminaAdjust;

        /// <summary>
        /// Last DivineItemPool config string that got a pool log line. PickRandomMysticalPrefab
        /// compares against it so it logs once per distinct config value instead of on every pick.
        /// </summary>
        private static string _mysticalPoolLoggedRaw;

        /// <summary>
        /// SpawnItemAtFeet returns null for any character whose center is within 250 units of this
        /// point.
        /// </summary>
        private static readonly Vector3 DeathSentinelPosition = new Vector3(0f, 5000f, -5000f);

        /// <summary>
        /// Fixed spawn point used by SpawnTransientItem, 500 units below the origin.
        /// </summary>
        private static readonly Vector3 TransientSpawnPosition = new Vector3(0f, -500f, 0f);

        /// <summary>
        /// Sends one status change as a full-length array with only the slot for type set. For
        /// example, a type with index 2 and amount 0.3 yields [0, 0, 0.3, 0, ...]. Amounts close to
        /// zero, a null target and out-of-range types send nothing.
        /// </summary>
        public static void ApplyStatus(Character target, CharacterAfflictions.STATUSTYPE type, float amount)
        {
            if (target == null || Mathf.Approximately(amount, 0f))
                return;

            int index = (int)type;
            if (index < 0 || index >= StatusArrayLength)
                return;

            var data = new float[StatusArrayLength];
            data[index] = amount;
            SendStatuses(target, data);
        }

        /// <summary>
        /// Subtracts directly on the local afflictions with sendRPC and notify off, so it only acts
        /// on characters whose PhotonView this client owns. Returns false for any other character,
        /// for non-positive amounts or missing refs, and true once SubtractStatus has been called.
        /// </summary>
        public static bool TrySubtractStatusLocalOnly(
            Character target,
            CharacterAfflictions.STATUSTYPE type,
            float amount
        )
        {
            if (target == null || amount <= 0f)
                return false;

            var pv = target.photonView;
            if (pv == null || !pv.IsMine)
                return false;

            if (target.refs == null || target.refs.afflictions == null)
                return false;

            target.refs.afflictions.SubtractStatus(type, amount, sendRPC: false, notify: false);
            return true;
        }

        /// <summary>
        /// Merges two changes into one SendStatuses call when both are nonzero, use different types
        /// and are in range. Otherwise it falls back to separate ApplyStatus calls, and each of
        /// those skips zero or out-of-range entries on its own.
        /// </summary>
        public static void ApplyStatusPair(
            Character target,
            CharacterAfflictions.STATUSTYPE typeA,
            float amountA,
            CharacterAfflictions.STATUSTYPE typeB,
            float amountB
        )
        {
            bool a = !Mathf.Approximately(amountA, 0f);
            bool b = !Mathf.Approximately(amountB, 0f);
            if (!a && !b)
                return;
            // Only A is nonzero, so the single-status path handles it, including its own null and
            // range checks.
            if (!b)
            {
                ApplyStatus(target, typeA, amountA);
                return;
            }
            if (!a)
            {
                ApplyStatus(target, typeB, amountB);
                return;
            }
            if (target == null)
                return;

            int ia = (int)typeA;
            int ib = (int)typeB;
            // Equal indices would make the second write overwrite the first in a shared array, so
            // both are sent separately. An out-of-range A is also routed here, where ApplyStatus
            // drops A and sends B.
            if (ia == ib || ia < 0 || ia >= StatusArrayLength)
            {
                ApplyStatus(target, typeA, amountA);
                ApplyStatus(target, typeB, amountB);
                return;
            }
            // Only B is out of range here, so ApplyStatus drops it and sends A on its own.
            if (ib < 0 || ib >= StatusArrayLength)
            {
                ApplyStatus(target, typeB, amountB);
                ApplyStatus(target, typeA, amountA);
                return;
            }

            // Both indices are valid and different, so one array carries both amounts in a single
            // send.
            var data = new float[StatusArrayLength];
            data[ia] = amountA;
            data[ib] = amountB;
            SendStatuses(target, data);
        }

        /// <summary>
        /// Three-status version. An entry counts only when its amount is nonzero and its index is
        /// in range. When at least one entry is valid and all three indices differ, the valid ones
        /// share one array. If any two indices collide, even for an invalid entry, each valid entry
        /// is sent on its own instead.
        /// </summary>
        public static void ApplyStatuses(
            Character target,
            CharacterAfflictions.STATUSTYPE typeA,
            float amountA,
            CharacterAfflictions.STATUSTYPE typeB,
            float amountB,
            CharacterAfflictions.STATUSTYPE typeC,
            float amountC
        )
        {
            int ia = (int)typeA;
            int ib = (int)typeB;
            int ic = (int)typeC;

            bool validA = !Mathf.Approximately(amountA, 0f) && ia >= 0 && ia < StatusArrayLength;
            bool validB = !Mathf.Approximately(amountB, 0f) && ib >= 0 && ib < StatusArrayLength;
            bool validC = !Mathf.Approximately(amountC, 0f) && ic >= 0 && ic < StatusArrayLength;

            // Example: indices 1, 4 and 4 collide on 4, so even if only the first two amounts are
            // nonzero, the fallback below sends two separate arrays.
            if ((validA || validB || validC) && target != null && ia != ib && ia != ic && ib != ic)
            {
                var data = new float[StatusArrayLength];
                if (validA)
                    data[ia] = amountA;
                if (validB)
                    data[ib] = amountB;
                if (validC)
                    data[ic] = amountC;
                SendStatuses(target, data);
                return;
            }

            // The separate calls are also reached with a null target or no valid entry;
            // ApplyStatus then returns without sending.
            if (validA)
                ApplyStatus(target, typeA, amountA);
            if (validB)
                ApplyStatus(target, typeB, amountB);
            if (validC)
                ApplyStatus(target, typeC, amountC);
        }

        /// <summary>
        /// Routes a status array to whoever owns the character. It applies in place when this
        /// client owns the PhotonView, or else sends RPC_ApplyStatusesFromFloatArray to that owner
        /// alone. Nothing happens when the view or owner is missing. The array length is not
        /// checked here; callers build it with StatusArrayLength.
        /// </summary>
        public static void SendStatuses(Character target, float[] data)
        {
            if (target == null || data == null)
                return;

            var pv = target.photonView;
            if (pv == null)
                return;

            if (pv.IsMine)
            {
                target.refs.afflictions.ApplyStatusesFromFloatArray(data);
                return;
            }

            var owner = pv.Owner;
            if (owner == null)
                return;

            pv.RPC(nameof(CharacterAfflictions.RPC_ApplyStatusesFromFloatArray), owner, data);
        }

        /// <summary>
        /// Runs the ExtraStaminaAdjust hook first, then calls MoraleBoost with the adjusted amount
        /// and 1. The call is local for an owned character, or an RPC named MoraleBoost sent to the
        /// owner.
        /// </summary>
        public static void BoostExtraStamina(Character target, float amount)
        {
            if (target == null)
                return;

            if (ExtraStaminaAdjust != null)
                amount = ExtraStaminaAdjust(target, amount);

            // The zero check comes after the hook, so a hook that returns 0 cancels the boost
            // entirely.
            if (Mathf.Approximately(amount, 0f))
                return;

            var pv = target.photonView;
            if (pv == null)
                return;

            if (pv.IsMine)
            {
                target.MoraleBoost(amount, 1);
                return;
            }

            if (pv.Owner == null)
                return;

            pv.RPC("MoraleBoost", pv.Owner, amount, 1);
        }

        /// <summary>
        /// Master-only grant that adds the item by ID through Player.AddItem with no instance data,
        /// returning its result and slot. Unlike GiveItemToInventorySlots, it neither rejects
        /// backpacks nor requires an empty regular slot, so AddItem decides where the item goes.
        /// </summary>
        public static bool GiveItem(Character target, string prefabName, out ItemSlot slot)
        {
            slot = null;
            if (target == null || string.IsNullOrEmpty(prefabName))
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
            {
                Plugin.Log.LogWarning($"[HostApi] 未找到物品预制体：{prefabName}");
                return false;
            }

            var inventory = target.player;
            if (inventory == null)
                return false;

            // Push and Pop bracket AddItem in try/finally, so every Push is matched by a Pop even
            // if AddItem throws.
            Patches.AssassinPickupPatch.PushSuppress();
            try
            {
                return inventory.AddItem(itemPrefab.itemID, null, out slot);
            }
            finally
            {
                Patches.AssassinPickupPatch.PopSuppress();
            }
        }

        /// <summary>
        /// Resolves the prefab name through ItemDatabase, logs a warning when it is absent, then
        /// defers to the Item overload.
        /// </summary>
        public static bool GiveItemToInventorySlots(Character target, string prefabName, out ItemSlot slot)
        {
            slot = null;
            if (string.IsNullOrEmpty(prefabName))
                return false;
            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
            {
                Plugin.Log.LogWarning($"[HostApi] 未找到物品预制体：{prefabName}");
                return false;
            }
            return GiveItemToInventorySlots(target, itemPrefab, out slot);
        }

        /// <summary>
        /// Adds an item only when at least one regular itemSlots entry is empty, so a full
        /// inventory returns false before AddItem is called. The out slot is whatever AddItem
        /// reports.
        /// </summary>
        public static bool GiveItemToInventorySlots(Character target, Item itemPrefab, out ItemSlot slot)
        {
            slot = null;
            if (target == null || itemPrefab == null)
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            var inventory = target.player;
            if (inventory == null)
                return false;

            // Backpack is an Item subclass; reject it here so categories stay explicit.
            if (itemPrefab is Backpack)
            {
                Plugin.Log.LogWarning($"[HostApi] 物品 {itemPrefab.name} 属于背包类，无法放入物品栏，已跳过。");
                return false;
            }

            // No empty itemSlots slot → leave it alone.
            if (!HasEmptyItemSlot(inventory))
                return false;

            // Pickup side effects are suppressed while the item is added.
            Patches.AssassinPickupPatch.PushSuppress();
            try
            {
                return inventory.AddItem(itemPrefab.itemID, null, out slot);
            }
            finally
            {
                Patches.AssassinPickupPatch.PopSuppress();
            }
        }

        /// <summary>
        /// Replaces the first N regular slots with the named items, where N is the smaller of the
        /// list length and the slot count; names beyond the slot count are ignored. Returns true
        /// only if every one of those N grants succeeded.
        /// </summary>
        public static bool ForceGiveItemsToInventorySlots(Character target, IList<string> prefabNames)
        {
            if (target == null || !PhotonNetwork.IsMasterClient)
                return false;
            if (prefabNames == null || prefabNames.Count == 0)
                return false;

            var inventory = target.player;
            if (inventory == null)
                return false;

            var slots = inventory.itemSlots;
            if (slots == null || slots.Length == 0)
                return false;

            // Validate every name up front (before we wipe the slots) so a typo never leaves a
            // player empty-handed.
            int giveCount = Mathf.Min(prefabNames.Count, slots.Length);
            // Example: with 5 names and 3 slots, giveCount is 3, so only the first three names are
            // checked and given.
            for (int i = 0; i < giveCount; i++)
            {
                if (!ItemDatabase.TryGetItem(prefabNames[i], out var prefab) || prefab == null)
                {
                    Plugin.Log.LogWarning($"[HostApi] 强制发放：未找到物品预制体：{prefabNames[i]}");
                    return false;
                }
                if (prefab is Backpack)
                {
                    Plugin.Log.LogWarning(
                        $"[HostApi] 强制发放：物品 {prefab.name} 属于背包类，无法放入物品栏。"
                    );
                    return false;
                }
            }

            // Emptying first gives GiveItemToInventorySlots the empty slots its HasEmptyItemSlot
            // check needs. AddItem chooses which empty slot each item lands in.
            for (int i = 0; i < giveCount; i++)
                slots[i].EmptyOut();

            int given = 0;
            for (int i = 0; i < giveCount; i++)
            {
                if (GiveItemToInventorySlots(target, prefabNames[i], out _))
                    given++;
            }

            return given == giveCount;
        }

        /// <summary>
        /// Adds like GiveItemToInventorySlots but without requiring an empty regular slot. When
        /// AddItem places the item in slot ID 250 (the ID RemoveItemsFromInventorySlots uses for
        /// tempFullSlot), it sends OnPickupAccepted with that ID to the inventory owner.
        /// </summary>
        public static bool GiveItemForceHold(Character target, string prefabName, out ItemSlot slot)
        {
            slot = null;
            if (target == null || string.IsNullOrEmpty(prefabName))
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
            {
                Plugin.Log.LogWarning($"[HostApi] 未找到物品预制体：{prefabName}");
                return false;
            }

            var inventory = target.player;
            if (inventory == null)
                return false;

            if (itemPrefab is Backpack)
            {
                Plugin.Log.LogWarning($"[HostApi] 物品 {itemPrefab.name} 属于背包类，无法走此发放通道。");
                return false;
            }

            Patches.AssassinPickupPatch.PushSuppress();
            bool added;
            try
            {
                added = inventory.AddItem(itemPrefab.itemID, null, out slot);
            }
            finally
            {
                Patches.AssassinPickupPatch.PopSuppress();
            }

            if (!added || slot == null)
                return false;

            // Other slot IDs get no RPC here. GiveItemAsPickup does the reverse: it sends the RPC
            // for every slot except 3.
            if (slot.itemSlotID == 250)
            {
                // The RPC goes through the character's refs.view but targets the owner of the
                // inventory's own PhotonView. If either is missing, no RPC is sent and the grant
                // still returns true.
                var view = target.refs != null ? target.refs.view : null;
                var owner = inventory.photonView != null ? inventory.photonView.Owner : null;
                if (view != null && owner != null)
                    view.RPC("OnPickupAccepted", owner, slot.itemSlotID);
            }

            return true;
        }

        /// <summary>
        /// Public wrapper that returns false for a null character or player before the private slot
        /// scan.
        /// </summary>
        public static bool HasEmptyItemSlot(Character target)
        {
            if (target == null || target.player == null)
                return false;
            return HasEmptyItemSlot(target.player);
        }

        /// <summary>
        /// True when a regular slot is free. Otherwise it falls back to tempFullSlot, but only when
        /// the character is not climbing and that slot exists and is empty.
        /// </summary>
        public static bool CanAcceptPickup(Character target)
        {
            if (target == null || target.player == null || target.data == null)
                return false;

            if (HasEmptyItemSlot(target.player))
                return true;

            if (target.data.isClimbingAnything)
                return false;

            var tempSlot = target.player.tempFullSlot;
            return tempSlot != null && tempSlot.IsEmpty();
        }

        /// <summary>
        /// Name-based entry point that resolves the prefab and logs a warning when it is missing,
        /// then uses the Item overload.
        /// </summary>
        public static bool GiveItemAsPickup(Character target, string prefabName, out ItemSlot slot)
        {
            slot = null;
            if (target == null || string.IsNullOrEmpty(prefabName))
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
            {
                Plugin.Log.LogWarning($"[HostApi] 未找到物品预制体：{prefabName}");
                return false;
            }

            return GiveItemAsPickup(target, itemPrefab, out slot);
        }

        /// <summary>
        /// Removes an item the way its state requires. An item in a backpack has its backpack data
        /// cleared instead of being network-destroyed; any other state is destroyed with
        /// PhotonNetwork.Destroy.
        /// </summary>
        public static void ConsumePickedItem(Item item)
        {
            if (item == null)
                return;
            if (item.itemState == ItemState.InBackpack)
            {
                item.ClearDataFromBackpack();
                return;
            }
            PhotonNetwork.Destroy(item.gameObject);
        }

        /// <summary>
        /// Writes an item straight into the first empty slot of the equipped backpack's
        /// BackpackContents data, creating that entry if it is absent. It then pushes the inventory
        /// to other clients and refreshes the backpack visuals. Fails without an equipped backpack,
        /// with no empty backpack slot, or for a Backpack prefab.
        /// </summary>
        public static bool TryGiveItemToBackpack(Character target, string prefabName)
        {
            if (!PhotonNetwork.IsMasterClient)
                return false;

            if (target == null || target.player == null)
                return false;

            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
                return false;

            if (itemPrefab is Backpack)
                return false;

            var inventory = target.player;

            var backpackSlot = inventory.backpackSlot;
            if (backpackSlot == null || backpackSlot.IsEmpty() || backpackSlot.data == null)
                return false;

            if (!backpackSlot.data.TryGetDataEntry<BackpackData>(DataEntryKey.BackpackContents, out var backpackData) || backpackData == null)
                backpackData = backpackSlot.data.RegisterNewEntry<BackpackData>(DataEntryKey.BackpackContents);

            if (backpackData == null || backpackData.itemSlots == null)
                return false;

            // Finds the first non-null empty slot. Null entries are skipped, so an array holding
            // only nulls counts as full.
            int freeIndex = -1;
            for (int i = 0; i < backpackData.itemSlots.Length; i++)
            {
                if (backpackData.itemSlots[i] != null && backpackData.itemSlots[i].IsEmpty())
                {
                    freeIndex = i;
                    break;
                }
            }
            if (freeIndex < 0)
                return false;

            // The new item gets fresh instance data with a new GUID, registered with
            // ItemInstanceDataHandler before it is attached to the slot.
            var instanceData = new ItemInstanceData(Guid.NewGuid());
            ItemInstanceDataHandler.AddInstanceData(instanceData);
            backpackData.itemSlots[freeIndex].SetItem(itemPrefab, instanceData);

            // Without this the backpack still *shows* empty on the other clients even though the
            // data is there, so the inventory state is pushed to them.
            var payload = IBinarySerializable.ToManagedArray(
                new InventorySyncData(inventory.itemSlots, inventory.backpackSlot, inventory.tempFullSlot)
            );
            // RpcTarget.Others excludes this client, which already holds the change made above;
            // the trailing false is passed as the RPC's second argument.
            inventory.photonView.RPC(
                "SyncInventoryRPC",
                RpcTarget.Others,
                payload,
                false
            );

            // Refreshing the visuals is best-effort. Any exception is logged as a warning and the
            // method still returns true, because the item data is already in place.
            try
            {
                var backpack = BackpackReference.GetFromEquippedBackpack(target);
                var visuals = backpack.GetVisuals();
                if (visuals != null)
                    visuals.RefreshVisuals();
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning($"[HostApi] 背包外观刷新失败（不影响物品发放）：{ex.Message}");
            }

            return true;
        }

        /// <summary>
        /// Adds the item via AddItem and refuses Backpack prefabs. For any resulting slot ID other
        /// than 3 (the ID RemoveBackpack empties for backpackSlot), it sends OnPickupAccepted with
        /// that ID to the inventory owner.
        /// </summary>
        public static bool GiveItemAsPickup(Character target, Item itemPrefab, out ItemSlot slot)
        {
            slot = null;
            if (target == null || itemPrefab == null)
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            var inventory = target.player;
            if (inventory == null)
                return false;

            if (itemPrefab is Backpack)
                return false;

            Patches.AssassinPickupPatch.PushSuppress();
            bool added;
            try
            {
                added = inventory.AddItem(itemPrefab.itemID, null, out slot);
            }
            finally
            {
                Patches.AssassinPickupPatch.PopSuppress();
            }

            if (!added || slot == null)
                return false;

            if (slot.itemSlotID != 3)
            {
                var view = target.refs != null ? target.refs.view : null;
                var owner = inventory.photonView != null ? inventory.photonView.Owner : null;
                if (view != null && owner != null)
                    view.RPC("OnPickupAccepted", owner, slot.itemSlotID);
            }

            return true;
        }

        /// <summary>
        /// Ready here only means the player and its itemSlots array exist; slot contents are not
        /// inspected.
        /// </summary>
        public static bool IsInventoryReady(Character target)
        {
            if (target == null)
                return false;

            var inventory = target.player;
            return inventory != null && inventory.itemSlots != null;
        }

        /// <summary>
        /// Linear scan of the regular itemSlots that ignores null entries; tempFullSlot and
        /// backpackSlot are not considered.
        /// </summary>
        private static bool HasEmptyItemSlot(Player inventory)
        {
            var slots = inventory.itemSlots;
            if (slots == null)
                return false;

            for (int i = 0; i < slots.Length; i++)
            {
                var slot = slots[i];
                if (slot != null && slot.IsEmpty())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Empties every regular slot, plus the temp full slot, whose prefab itemID matches the
        /// named prefab, and returns how many were emptied. For example, two matching regular slots
        /// plus a matching temp slot return 3. Matching is by itemID, so every instance of that
        /// item type is removed.
        /// </summary>
        public static int RemoveItemsFromInventorySlots(Character target, string prefabName)
        {
            if (target == null || target.player == null)
                return 0;
            if (!PhotonNetwork.IsMasterClient)
                return 0;
            if (string.IsNullOrEmpty(prefabName))
                return 0;
            if (!ItemDatabase.TryGetItem(prefabName, out var removePrefab) || removePrefab == null)
                return 0;

            var inventory = target.player;
            int removed = 0;

            var slots = inventory.itemSlots;
            if (slots != null)
            {
                // The index is a byte because EmptySlot takes an Optionable<byte> slot ID; each
                // regular slot is emptied by its array index.
                for (byte i = 0; i < slots.Length; i++)
                {
                    var slot = slots[i];
                    if (slot == null || slot.IsEmpty())
                        continue;

                    var prefab = slot.prefab;
                    if (prefab == null)
                        continue;
                    if (prefab.itemID != removePrefab.itemID)
                        continue;

                    inventory.EmptySlot(Optionable<byte>.Some(i), true);
                    removed++;
                }
            }

            var tempSlot = inventory.tempFullSlot;
            if (tempSlot != null
                && !tempSlot.IsEmpty()
                && tempSlot.prefab != null
                && tempSlot.prefab.itemID == removePrefab.itemID)
            {
                // 250 is the slot ID passed here to empty tempFullSlot.
                inventory.EmptySlot(Optionable<byte>.Some((byte)250), true);
                removed++;
            }

            return removed;
        }

        /// <summary>
        /// Empties the backpack slot by slot ID 3 when it holds something. Returns false when the
        /// slot is missing or empty, and on non-master clients.
        /// </summary>
        public static bool RemoveBackpack(Character target)
        {
            if (target == null || target.player == null)
                return false;
            if (!PhotonNetwork.IsMasterClient)
                return false;

            var inventory = target.player;
            var backpack = inventory.backpackSlot;
            if (backpack == null || backpack.IsEmpty())
                return false;

            inventory.EmptySlot(Optionable<byte>.Some((byte)3), true);
            return true;
        }

        public static bool HasBackpack(Character target)
        {
            if (target == null || target.player == null)
                return false;

            var inventory = target.player;
            if (inventory.backpackSlot == null)
                return false;

            return !inventory.backpackSlot.IsEmpty();
        }

        /// <summary>
        /// Appends identity strings in preference order: the Photon UserId prefixed u:, the UserID
        /// custom property, the character data's userID, and finally a: plus the actor number. The
        /// list is appended to, not cleared, and duplicates are kept. With a null target nothing is
        /// added.
        /// </summary>
        public static void FillStableIdCandidates(Character target, List<string> into)
        {
            if (into == null)
                return;

            var owner = target != null && target.photonView != null ? target.photonView.Owner : null;

            if (owner != null && !string.IsNullOrEmpty(owner.UserId))
                into.Add("u:" + owner.UserId);

            string fromProp = UserPropertyId(owner);
            if (!string.IsNullOrEmpty(fromProp))
                into.Add(fromProp);

            if (target != null && target.data != null && !string.IsNullOrEmpty(target.data.userID))
                into.Add("u:" + target.data.userID);

            if (owner != null)
                into.Add("a:" + owner.ActorNumber);
        }

        /// <summary>
        /// Takes the first candidate, so the order above decides the ID. Returns null when no
        /// candidate applies, for example for a null character.
        /// </summary>
        public static string StableId(Character target)
        {
            var buffer = new List<string>(4);
            FillStableIdCandidates(target, buffer);
            return buffer.Count > 0 ? buffer[0] : null;
        }

        /// <summary>
        /// Uses the same preference as the candidate list but skips the character data userID. It
        /// ends with the actor number, so any non-null owner gets a non-null ID.
        /// </summary>
        public static string StableId(Photon.Realtime.Player owner)
        {
            if (owner == null)
                return null;

            if (!string.IsNullOrEmpty(owner.UserId))
                return "u:" + owner.UserId;

            string propId = UserPropertyId(owner);
            if (!string.IsNullOrEmpty(propId))
                return propId;

            return "a:" + owner.ActorNumber;
        }

        /// <summary>
        /// Reads the UserID custom property. String and non-string values (via ToString) are
        /// accepted unless empty or "0", and get the u: prefix, so a value of 42 becomes "u:42".
        /// Exceptions are logged as errors and yield null.
        /// </summary>
        private static string UserPropertyId(Photon.Realtime.Player owner)
        {
            if (owner == null)
                return null;

            try
            {
                var props = owner.CustomProperties;
                if (props == null)
                    return null;

                if (!props.TryGetValue("UserID", out object raw) || raw == null)
                    return null;

                if (raw is string s)
                    return s.Length > 0 && s != "0" ? "u:" + s : null;

                string asStr = raw.ToString();
                return !string.IsNullOrEmpty(asStr) && asStr != "0" ? "u:" + asStr : null;
            }
            catch (Exception ex)
            {
                Plugin.Log.LogError($"[HostApi] 读取玩家自定义属性 UserID 时异常：{ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Master-only network instantiation from the 0_Items resource path, with group 0 and no
        /// instantiation data. Returns null on other clients or for an empty name; the name is not
        /// checked against ItemDatabase here.
        /// </summary>
        public static GameObject SpawnWorldItem(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!PhotonNetwork.IsMasterClient || string.IsNullOrEmpty(prefabName))
                return null;

            return PhotonNetwork.Instantiate(
                "0_Items/" + prefabName,
                position,
                rotation,
                0,
                null
            );
        }

        /// <summary>
        /// Spawns 0.6 units below the character's Center. A center within 250 units of
        /// DeathSentinelPosition gets nothing: for example, (0, 5000, -4800) is 200 away and is
        /// skipped.
        /// </summary>
        public static GameObject SpawnItemAtFeet(Character target, string prefabName)
        {
            if (target == null)
                return null;

            if (Vector3.Distance(target.Center, DeathSentinelPosition) < 250f)
                return null;

            return SpawnWorldItem(
                prefabName,
                target.Center + Vector3.down * 0.6f,
                Quaternion.identity
            );
        }

        /// <summary>
        /// Same instantiation as SpawnWorldItem but fixed at TransientSpawnPosition with identity
        /// rotation.
        /// </summary>
        public static GameObject SpawnTransientItem(string prefabName)
        {
            if (!PhotonNetwork.IsMasterClient || string.IsNullOrEmpty(prefabName))
                return null;

            return PhotonNetwork.Instantiate(
                "0_Items/" + prefabName,
                TransientSpawnPosition,
                Quaternion.identity,
                0,
                null
            );
        }

        /// <summary>
        /// Builds registered instance data for a new backpack whose BackpackContents holds up to
        /// four items at consecutive indices in list order. Empty or unknown names are skipped
        /// without using an index, so names [A, unknown, B] fill indices 0 and 1.
        /// </summary>
        private static ItemInstanceData BuildBackpackInstanceData(IList<string> prefabNames)
        {
            var instanceData = new ItemInstanceData(Guid.NewGuid());
            ItemInstanceDataHandler.AddInstanceData(instanceData);

            var backpackData = instanceData.RegisterNewEntry<BackpackData>(DataEntryKey.BackpackContents);

            int nextIndex = 0;
            if (prefabNames != null)
            {
                foreach (var name in prefabNames)
                {
                    // Stops once four items are placed; later names are never looked up.
                    if (nextIndex >= 4)
                        break;

                    if (string.IsNullOrEmpty(name))
                        continue;

                    if (!ItemDatabase.TryGetItem(name, out var itemPrefab) || itemPrefab == null)
                    {
                        Plugin.Log.LogWarning($"[HostApi] 背包物品未找到：{name}");
                        continue;
                    }

                    var childData = new ItemInstanceData(Guid.NewGuid());
                    ItemInstanceDataHandler.AddInstanceData(childData);
                    backpackData.AddItem(itemPrefab, childData, (byte)nextIndex);
                    nextIndex++;
                }
            }

            return instanceData;
        }

        /// <summary>
        /// Uses the prefab named Backpack.
        /// </summary>
        public static bool EquipBackpack(Character target, IList<string> prefabNames)
        {
            return EquipBackpack(target, "Backpack", prefabNames);
        }

        /// <summary>
        /// Builds the contents first, then empties any current backpack slot and adds the chosen
        /// backpack prefab with that instance data. An empty backpackPrefab falls back to Backpack.
        /// Returns AddItem's result.
        /// </summary>
        public static bool EquipBackpack(Character target, string backpackPrefab, IList<string> prefabNames)
        {
            if (target == null || !PhotonNetwork.IsMasterClient)
                return false;

            var inventory = target.player;
            if (inventory == null || inventory.backpackSlot == null)
                return false;

            if (string.IsNullOrEmpty(backpackPrefab))
                backpackPrefab = "Backpack";
            if (!ItemDatabase.TryGetItem(backpackPrefab, out var backpackItemPrefab) || backpackItemPrefab == null)
            {
                Plugin.Log.LogWarning($"[HostApi] 未找到背包预制体：{backpackPrefab}");
                return false;
            }

            var instanceData = BuildBackpackInstanceData(prefabNames);

            if (!inventory.backpackSlot.IsEmpty())
                inventory.backpackSlot.EmptyOut();

            return inventory.AddItem(backpackItemPrefab.itemID, instanceData, out _);
        }

        /// <summary>
        /// Picks uniformly from the configured DivineItemPool names that resolve in ItemDatabase.
        /// If the config parses to no names or none resolve, it picks from all database items
        /// tagged Mystical that are neither Unobtainable nor Cursed. Returns null when neither
        /// source yields an item.
        /// </summary>
        public static Item PickRandomMysticalPrefab()
        {
            string raw = ModConfig.Leader.DivineItemPool.Value;
            var configured = WeightedPicker.ParseList(raw);
            if (configured.Count > 0)
            {
                var resolved = new List<Item>();
                var missing = new List<string>();
                foreach (var name in configured)
                {
                    if (ItemDatabase.TryGetItem(name, out var prefab) && prefab != null)
                        resolved.Add(prefab);
                    else
                        missing.Add(name);
                }

                if (resolved.Count > 0)
                {
                    // Logs only when the raw config text differs from the last logged one, so a
                    // given pool is reported once until its config changes.
                    if (!string.Equals(_mysticalPoolLoggedRaw, raw, StringComparison.Ordinal))
                    {
                        _mysticalPoolLoggedRaw = raw;
                        Plugin.Log.LogInfo(
                            $"[HostApi] 神启物品池：{resolved.Count} 项有效 = {string.Join(", ", NamesOf(resolved))}"
                            + (missing.Count > 0
                                ? $"（{missing.Count} 项未找到，已跳过：{string.Join(", ", missing)}）"
                                : "")
                        );
                    }
                    return resolved[MysticalRng.Next(resolved.Count)];
                }

                // The warning shares the same once-per-config guard, then falls through to the
                // tag-based pool.
                if (!string.Equals(_mysticalPoolLoggedRaw, raw, StringComparison.Ordinal))
                {
                    _mysticalPoolLoggedRaw = raw;
                    Plugin.Log.LogWarning(
                        $"[HostApi] 神启物品池中的 {configured.Count} 个名字全部无法解析（{string.Join(", ", missing)}），"
                        + "本次改用「原版 Mystical 标签」随机抽取。请检查配置「神启-物品池」。"
                    );
                }
            }

            var database = SingletonAsset<ItemDatabase>.Instance;
            if (database == null || database.Objects == null)
                return null;

            var tagged = new List<Item>();
            foreach (var item in database.Objects)
            {
                if (item == null)
                    continue;
                // HasFlag tests each bit separately, so an item must carry Mystical and lack both
                // excluded tags.
                if (!item.itemTags.HasFlag(Item.ItemTags.Mystical))
                    continue;
                if (item.itemTags.HasFlag(Item.ItemTags.Unobtainable))
                    continue;
                if (item.itemTags.HasFlag(Item.ItemTags.Cursed))
                    continue;
                tagged.Add(item);
            }

            if (tagged.Count == 0)
                return null;
            return tagged[MysticalRng.Next(tagged.Count)];
        }

        /// <summary>
        /// Collects item names for the pool log line, skipping null entries.
        /// </summary>
        private static List<string> NamesOf(List<Item> items)
        {
            var names = new List<string>(items.Count);
            for (int i = 0; i < items.Count; i++)
                if (items[i] != null)
                    names.Add(items[i].name);
            return names;
        }

        /// <summary>
        /// Picks a prefab and grants it under the empty-slot rule of GiveItemToInventorySlots;
        /// prefabName is set only on success.
        /// </summary>
        public static bool GiveRandomMysticalItemToInventory(Character target, out string prefabName)
        {
            prefabName = null;
            var prefab = PickRandomMysticalPrefab();
            if (prefab == null)
                return false;
            if (!GiveItemToInventorySlots(target, prefab, out _))
                return false;
            prefabName = prefab.name;
            return true;
        }

        /// <summary>
        /// Shared System.Random seeded from a new GUID's hash, so the sequence differs between
        /// runs. System.Random instances are not safe for concurrent use.
        /// </summary>
        private static readonly System.Random MysticalRng = new System.Random(System.Guid.NewGuid().GetHashCode());

        /// <summary>
        /// Requires the name to exist in ItemDatabase and spawns it on ground near the closest
        /// campfire. It then sets the item kinematic over the network at that position, so physics
        /// does not move it afterwards.
        /// </summary>
        public static GameObject SpawnItemFixedNearCampfire(string prefabName, Vector3 fallbackOrigin)
        {
            if (!PhotonNetwork.IsMasterClient || string.IsNullOrEmpty(prefabName))
                return null;
            if (!ItemDatabase.TryGetItem(prefabName, out var itemPrefab) || itemPrefab == null)
                return null;

            Vector3 spawnPos = FindGroundNearCampfire(fallbackOrigin);
            var go = PhotonNetwork.Instantiate("0_Items/" + prefabName, spawnPos, Quaternion.identity, 0, null);
            if (go == null)
                return null;

            var item = go.GetComponent<Item>();
            if (item != null)
                item.SetKinematicNetworked(kinematic: true, pos: spawnPos, rot: Quaternion.identity);
            return go;
        }

        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns objects not in a valid scene, so those are
        /// skipped. The closest remaining campfire wins, or null if there is none.
        /// </summary>
        private static Campfire FindNearestCampfire(Vector3 position)
        {
            Campfire best = null;
            float bestDistance = float.MaxValue;
            var campfires = Resources.FindObjectsOfTypeAll<Campfire>();
            if (campfires == null)
                return null;
            for (int i = 0; i < campfires.Length; i++)
            {
                var campfire = campfires[i];
                if (campfire == null)
                    continue;
                if (!campfire.gameObject.scene.IsValid())
                    continue;
                float distance = Vector3.Distance(campfire.transform.position, position);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = campfire;
                }
            }
            return best;
        }

        /// <summary>
        /// Picks a point 2 units from the nearest campfire, or from fallbackOrigin when there is
        /// none, in a random horizontal direction. It then raycasts down from 4 units above that
        /// point for up to 12 units, ignoring triggers. A hit snaps the point to the ground;
        /// otherwise the unsnapped point is used. Either way it is lifted by 0.05.
        /// </summary>
        private static Vector3 FindGroundNearCampfire(Vector3 fallbackOrigin)
        {
            Vector3 center = fallbackOrigin;
            var campfire = FindNearestCampfire(fallbackOrigin);
            if (campfire != null)
                center = campfire.transform.position;

            // insideUnitSphere can land nearly on the vertical axis, leaving a near-zero vector
            // once y is zeroed; forward is used then so Normalize has a direction.
            Vector3 dir = UnityEngine.Random.insideUnitSphere;
            dir.y = 0f;
            if (dir.sqrMagnitude < 1e-4f)
                dir = Vector3.forward;
            dir.Normalize();

            Vector3 target = center + dir * 2f;
            Vector3 spawnPos = target;
            if (Physics.Raycast(target + Vector3.up * 4f, Vector3.down,
                out RaycastHit hit, 12f, ~0, QueryTriggerInteraction.Ignore))
            {
                spawnPos = hit.point;
            }
            return spawnPos + Vector3.up * 0.05f;
        }

        /// <summary>
        /// Returns 0 when the afflictions component is unreachable, so 0 also covers a character
        /// that cannot be read.
        /// </summary>
        public static float GetStatus(Character target, CharacterAfflictions.STATUSTYPE type)
        {
            if (target == null || target.refs == null
                || target.refs.afflictions == null)
                return 0f;

            return target.refs.afflictions.GetCurrentStatus(type);
        }

        /// <summary>
        /// Clamped to 0..100 so callers can treat it as a percentage.
        /// </summary>
        public static int GetPetrify(Character target)
        {
            if (target == null || target.data == null)
                return 0;

            return Mathf.Clamp(target.data.petrifyAmount, 0, 100);
        }

        /// <summary>
        /// Clamps to 0..100 (150 becomes 100), then sets the value locally on the owner or sends
        /// RPC_SyncPetrify to the owning player.
        /// </summary>
        public static void SetPetrify(Character target, int percent)
        {
            if (target == null || target.data == null)
                return;

            var pv = target.photonView;
            if (pv == null)
                return;

            int value = Mathf.Clamp(percent, 0, 100);
            if (pv.IsMine)
            {
                target.data.SetPetrify(value);
                return;
            }

            if (pv.Owner == null)
                return;

            pv.RPC("RPC_SyncPetrify", pv.Owner, value);
        }

        /// <summary>
        /// Sets a status in two sends: first -1, using the clearing convention noted in
        /// ClearNegativeStatuses, then value when it is positive. A value of 0 or less therefore
        /// just leaves the status cleared. Both sends go through ApplyStatus, so they reach a
        /// remote owner as two separate RPCs.
        /// </summary>
        public static void SetStatusAbsolute(Character target, CharacterAfflictions.STATUSTYPE type, float value)
        {
            if (target == null)
                return;

            ApplyStatus(target, type, -1f);

            if (value > 0f)
                ApplyStatus(target, type, value);
        }

        /// <summary>
        /// On the owning client it calls ClearAllStatus with the two exclusion flags; for a remote
        /// character it sends a clearing array to the owner by RPC. Returns early without character
        /// data or a PhotonView.
        /// </summary>
        public static void ClearNegativeStatuses(
            Character target,
            bool excludeCurse,
            bool excludePetrify
        )
        {
            if (target == null || target.data == null)
                return;

            var pv = target.photonView;
            if (pv == null)
                return;

            if (pv.IsMine)
            {
                if (target.refs == null || target.refs.afflictions == null)
                    return;
                target.refs.afflictions.ClearAllStatus(excludeCurse, excludePetrify);
                return;
            }

            if (pv.Owner == null)
                return;

            // -1 clears a status on the owner; 0 leaves the excluded ones untouched.
            var data = new float[StatusArrayLength];
            // Example: with excludeCurse true, every index gets -1 except the Curse index, which
            // stays 0.
            for (int i = 0; i < StatusArrayLength; i++)
            {
                bool skipCurse = excludeCurse && i == (int)CharacterAfflictions.STATUSTYPE.Curse;
                bool skipPetrify = excludePetrify && i == (int)CharacterAfflictions.STATUSTYPE.Petrify;
                data[i] = (skipCurse || skipPetrify) ? 0f : -1f;
            }
            pv.RPC(
                nameof(CharacterAfflictions.RPC_ApplyStatusesFromFloatArray),
                pv.Owner,
                data
            );
        }

        public static void ClearAllNegativeStatuses(Character target)
        {
            ClearNegativeStatuses(target, excludeCurse: false, excludePetrify: false);
        }

        /// <summary>
        /// Returns a new list filled by FillActiveCharacters.
        /// </summary>
        public static List<Character> GetActiveCharacters()
        {
            var results = new List<Character>();
            FillActiveCharacters(results);
            return results;
        }

        // Allocation-free variant. `into` is cleared first.
        public static void FillActiveCharacters(List<Character> into)
        {
            if (into == null)
                return;
            into.Clear();
            var all = Character.AllCharacters;
            if (all == null)
                return;
            // Keeps characters that are not in the airport and have a PhotonView with an owner;
            // everything else in AllCharacters is skipped.
            for (int i = 0; i < all.Count; i++)
            {
                var character = all[i];
                if (character == null)
                    continue;
                if (character.inAirport)
                    continue;
                if (character.photonView == null)
                    continue;
                if (character.photonView.Owner == null)
                    continue;
                into.Add(character);
            }
        }

        /// <summary>
        /// Unlike FillActiveCharacters, this does no airport or ownership filtering. A negative
        /// radius disables the distance test and returns every non-null character; distances
        /// exactly equal to the radius are included.
        /// </summary>
        public static List<Character> GetCharactersInRadius(Vector3 origin, float radius)
        {
            var results = new List<Character>();
            var all = Character.AllCharacters;
            if (all == null)
                return results;

            for (int i = 0; i < all.Count; i++)
            {
                var candidate = all[i];
                if (candidate == null)
                    continue;

                if (radius >= 0f && Vector3.Distance(candidate.Center, origin) > radius)
                    continue;

                results.Add(candidate);
            }

            return results;
        }

        public static bool EveryoneAlive()
        {
            return !Character.PlayerIsDeadOrDown();
        }
    }
}
