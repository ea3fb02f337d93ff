/*
 * Harmony prefix on item pickup. On the host, when the picking character is a Saint, it may
 * destroy the picked item instead of letting it into the inventory. Items on the perfectionism
 * blacklist always pass. Other items vanish when the roll falls below the clamped vanish chance,
 * and the prefix then returns false so the game's pickup is skipped. Any failed check or exception
 * returns true.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 圣人·完美主义：圣人拾取的物品按「拾取消失概率」直接消失；黑名单内的物品照常入包。
    /// </summary>
    public static class SaintPickupPatch
    {
        /// <summary>返回 false → 拦截原方法（物品不入包）。</summary>
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Saint.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Saint) { return true; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return true; }
                string itemName = templateItem.gameObject.name;
                // This blacklist is always applied; there is no on/off switch as there is for
                // Pandora's list.
                if (WeightedPicker.ParseList(ModConfig.Saint.PerfectionismPickupBlacklist.Value).Contains(itemName)) { return true; }
                // Chances outside 0 to 1 are clamped first. With a chance of 0.25, a roll of 0.1
                // continues to the vanish, and a roll of 0.6 returns here and keeps the normal
                // pickup.
                if (UnityEngine.Random.value >= Mathf.Clamp01(ModConfig.Saint.PerfectionismPickupVanishChance.Value)) { return true; }

                Plugin.Log.LogInfo("[RollOfTheScout] 完美主义：" + character.characterName + " 拾取的 " + itemName + " 消失了。");
                // 物品被移除：销毁不入包。
                HostApi.ConsumePickedItem(__instance);
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 完美主义·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
