/*
 * Harmony prefix on item consumption. On the host, with reclassing on, it compares the eaten
 * item's database template name with General.ReclassItem. On a match it resolves consumerID to a
 * PhotonView and then to a Character with a player, and asks
 * HostClassManager.OnReclassItemConsumed to reassign that character. The prefix returns nothing,
 * so the consumption itself always goes ahead whatever this code decides.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 转职·食用：吃下 General.ReclassItem 时由 HostClassManager 重新分配职业。
    /// 与 GlobalEvents.OnItemConsumed 通道并存，TryReclass 的 0.5 秒窗口把两者合并为一次。
    /// </summary>
    public static class ReclassConsumePatch
    {
        public static void Prefix(Item __instance, int consumerID)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }
                if (HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.ReclassEnabled.Value) { return; }

                // Matched like the consume event does: the database prefab's GameObject name,
                // exactly and case-sensitively.
                string reclassItem = ModConfig.General.ReclassItem.Value;
                // An empty setting switches the check off instead of being compared with item
                // names.
                if (string.IsNullOrEmpty(reclassItem)) { return; }
                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return; }
                if (templateItem.gameObject.name != reclassItem) { return; }

                PhotonView view = PhotonNetwork.GetPhotonView(consumerID);
                if (view == null) { return; }

                Character character = view.GetComponent<Character>();
                // A character without a player is skipped, so only characters tied to a player are
                // passed to the manager.
                if (character == null || character.player == null) { return; }

                HostClassManager.Instance.OnReclassItemConsumed(character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 转职·处理食用事件时异常：" + e.Message); }
        }
    }
}
