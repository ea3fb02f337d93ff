/*
 * On the host, swaps an item a Savage-class character is about to receive for one configured
 * target item by rewriting the item ID before Player.AddItem stores it. Each guard returns early
 * and leaves the ID untouched: items given by HostApi, non-host clients, disabled config, a
 * non-Savage character, an unknown ID, a name outside the source list, or a missing target.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 野人·知识污染：Player.AddItem 的 Prefix 先于入包执行，主机把野人拾到的「来源物品」
    /// 直接换成「目标物品」。
    /// </summary>
    public static class SavagePickupPatch
    {
        /// <summary>
        /// Harmony binds itemID by name; writing it before the original runs makes AddItem put
        /// the target item in the slot instead.
        /// </summary>
        public static void Prefix(Player __instance, ref ushort itemID)
        {
            // Any exception is logged and swallowed, so AddItem still runs with whatever itemID
            // holds at that point.
            try
            {
                // Items HostApi gives are not pickups.
                if (AssassinPickupPatch.Suppressed) { return; }
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Savage.Enabled.Value) { return; }

                Character character = __instance.character;
                if (character == null) { return; }
                if (HostClassManager.Instance.GetClassOf(character) != ClassType.Savage) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(itemID, out templateItem) || templateItem == null) { return; }
                string itemName = templateItem.gameObject.name;
                // The source list is matched against the template's GameObject name, not against
                // the numeric item ID.
                if (!WeightedPicker.ParseList(ModConfig.Savage.PickupSourceItems.Value).Contains(itemName)) { return; }

                string targetName = ModConfig.Savage.PickupTargetItem.Value;
                Item targetItem;
                // An empty or unknown target name leaves the pickup as it was.
                if (string.IsNullOrEmpty(targetName) || !ItemDatabase.TryGetItem(targetName, out targetItem) || targetItem == null) { return; }
                itemID = targetItem.itemID;
                Plugin.Log.LogInfo("[RollOfTheScout] 知识污染：" + character.characterName + " 拾取的 " + itemName + " 变成了 " + targetName + "。");
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 知识污染·处理入包拾取时异常：" + e.Message); }
        }
    }
}
