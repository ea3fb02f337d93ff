/*
 * On the host, intercepts item pickups by Alchemist-class characters and lets HostClassManager
 * decide whether the item is kept, removed or replaced by another prefab. Every guard returns true
 * so the game's own pickup runs unchanged, and only a non-Keep result returns false to cancel it.
 * A replacement is first handed over through HostApi and is spawned at the character's feet if
 * that fails.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 炼金术士·等价交换 / 能量汲取 / 贤者之石：拾取由主机处理，HostClassManager 决定结果：
    /// 保留 / 消失 / 换成 givePrefab；入包失败则生成在脚下。
    /// </summary>
    public static class AlchemistPickupPatch
    {
        /// <summary>返回 false → 拦截原方法（物品不入包）。</summary>
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            // Any exception is logged and answered with true, so a failure falls back to the
            // normal pickup rather than losing the item.
            try
            {
                // Only the master client decides; other clients let the pickup run as usual.
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Alchemist.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Alchemist) { return true; }

                string givePrefab;
                HostClassManager.AlchemistPickupResult result = manager.OnAlchemistPickup(__instance, character, out givePrefab);
                if (result == HostClassManager.AlchemistPickupResult.Keep) { return true; }

                // 物品被移除：销毁不入包；Give 时改给转化结果。
                HostApi.ConsumePickedItem(__instance);
                // A Give result with a null or empty prefab name behaves like plain removal: the
                // item is consumed and nothing is handed out.
                if (result == HostClassManager.AlchemistPickupResult.Give && !string.IsNullOrEmpty(givePrefab))
                {
                    ItemSlot slot;
                    if (!HostApi.GiveItemAsPickup(character, givePrefab, out slot))
                    {
                        HostApi.SpawnItemAtFeet(character, givePrefab);
                        Plugin.Log.LogWarning("[RollOfTheScout] 等价交换：" + character.characterName
                            + " 的 " + givePrefab + " 未能入包，已改为生成在脚下。");
                    }
                }
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 炼金术士·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
