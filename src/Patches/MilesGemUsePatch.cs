/*
 * Reports Miles gems used by their own holder. Each hook is a prefix and postfix pair: the prefix
 * calls Snapshot to record the holder's petrification before the original runs, and the postfix
 * calls NotifyMilesGemUsed with SelfUse. The ToggleGem hooks use the amulet's item. The
 * healing-gem and super-jump RunAction hooks read ItemActionBase's item field by reflection.
 * MilesGemActivePatch also reports SelfUse when an amulet becomes active, after confirming it is a
 * Miles gem with a holder. All work happens only on the master client.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using Peak;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 迈尔斯宝石自用事件：AmuletBase.ToggleGem 与 Action_HealingGem / Action_SuperJumpAmulet 的 RunAction。
    /// Prefix 快照「使用前」的石化程度，Postfix 通知 HostClassManager 宝石已被自用。
    /// </summary>
    public static class MilesGemUsePatch
    {
        // ---- 自用宝石：AmuletBase.ToggleGem (Postfix) + 前缀·快照 ----

        public static void ToggleGemPostfix(AmuletBase __instance)
        {
            try
            {
                // Unlike MilesGemActivePatch, this postfix checks neither the template name nor
                // the holder before reporting.
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                Item item = __instance.item;
                if (item == null) { return; }

                HostClassManager.Instance.NotifyMilesGemUsed(item, item.holderCharacter,
                    HostClassManager.MilesGemUsage.SelfUse);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 宝石使用(ToggleGem)·异常：" + e.Message); }
        }

        // ---- 治疗/增益宝石自用：Action_HealingGem.RunAction / Action_SuperJumpAmulet.RunAction ----

        public static void HealingGemPostfix(Action_HealingGem __instance)
        {
            // Both RunAction postfixes share FromAction, and both RunAction prefixes share
            // FromActionPrefix.
            FromAction(__instance);
        }

        public static void SuperJumpAmuletPostfix(Action_SuperJumpAmulet __instance)
        {
            FromAction(__instance);
        }

        // ---- 快照「使用前」的石化程度 ----

        public static void ToggleGemPrefix(AmuletBase __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }

                // This runs before ToggleGem, so the recorded petrification is the value from
                // before the gem takes effect.
                Snapshot(__instance.item);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 宝石使用(ToggleGem)·前缀异常：" + e.Message); }
        }

        public static void HealingGemPrefix(Action_HealingGem __instance)
        {
            FromActionPrefix(__instance);
        }

        public static void SuperJumpAmuletPrefix(Action_SuperJumpAmulet __instance)
        {
            FromActionPrefix(__instance);
        }

        private static void FromActionPrefix(ItemActionBase action)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (action == null || HostClassManager.Instance == null) { return; }

                // If ItemField could not be resolved, the item is null and Snapshot does nothing.
                Item item = ItemField != null ? ItemField.GetValue(action) as Item : null;
                Snapshot(item);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 宝石使用(RunAction)·前缀异常：" + e.Message); }
        }

        /// <summary>
        /// Static initialisers run before any static method of the class is called, so the methods
        /// above see this field already resolved.
        /// </summary>
        private static readonly FieldInfo ItemField = AccessTools.Field(typeof(ItemActionBase), "item");

        /// <summary>
        /// 过滤出宝石并快照「使用前」的石化。自用与喂他人共用同一逻辑。
        /// </summary>
        internal static void Snapshot(Item item)
        {
            // Callers check for the master client and for HostClassManager.Instance; this method
            // relies on those checks and does not repeat them.
            if (item == null) { return; }
            Character character = item.holderCharacter;
            if (character == null) { return; }

            // 只处理迈尔斯的宝石：按模板物品名判定。
            Item templateItem;
            // The live item's itemID is mapped to its database template, because the template's
            // GameObject name is what identifies a Miles gem.
            if (!ItemDatabase.TryGetItem(item.itemID, out templateItem) || templateItem == null) { return; }
            if (!HostClassManager.IsMilesGemName(templateItem.gameObject.name)) { return; }

            HostClassManager.Instance.SnapshotMilesPreUsePetrify(character);
        }

        private static void FromAction(ItemActionBase action)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (action == null || HostClassManager.Instance == null) { return; }

                Item item = ItemField != null ? ItemField.GetValue(action) as Item : null;
                // A missing item stops here, but a null holderCharacter is still passed on.
                if (item == null) { return; }

                HostClassManager.Instance.NotifyMilesGemUsed(item, item.holderCharacter,
                    HostClassManager.MilesGemUsage.SelfUse);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 宝石使用(RunAction)·异常：" + e.Message); }
        }
    }

    /// <summary>
    /// 迈尔斯宝石被激活（active=true）时，主机广播一次自用事件。
    /// </summary>
    public static class MilesGemActivePatch
    {
        public static void Postfix(AmuletBase __instance, bool active)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                // Only the switch to active is reported; deactivation is ignored.
                if (!active) { return; }

                Item item = __instance.item;
                if (item == null) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(item.itemID, out templateItem) || templateItem == null) { return; }
                if (!HostClassManager.IsMilesGemName(templateItem.gameObject.name)) { return; }

                Character character = item.holderCharacter;
                // A gem with no holder is not reported.
                if (character == null) { return; }

                HostClassManager.Instance.NotifyMilesGemUsed(item, character,
                    HostClassManager.MilesGemUsage.SelfUse);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 宝石激活广播·异常：" + e.Message); }
        }
    }
}
