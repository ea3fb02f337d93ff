/*
 * On the master client, this pickup prefix lets HostClassManager turn a trickster's pickup into
 * candy. Any result other than Keep removes the picked item and skips the original pickup. A
 * non-empty candy name is then given as a pickup, or spawned at the character's feet if that
 * fails. Every guard, and any exception, lets the original pickup run.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 捣蛋鬼·拾取变糖
    /// ─────────────────────────────────────────
    ///   Item.RequestPickup 由主机处理。HostClassManager 判定需要转换时：拒绝原拾取
    ///   （物品不入包），改为给捣蛋鬼一颗糖果；入包失败则生成在脚下。
    /// </summary>
    public static class TricksterPickupPatch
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
                if (!ModConfig.General.Enabled.Value || !ModConfig.Trickster.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Trickster) { return true; }

                string candyName;
                // Keep means no conversion, so the original pickup runs.
                if (manager.OnTricksterPickup(__instance, character, out candyName) ==
                    HostClassManager.TricksterPickupResult.Keep) { return true; }

                // 物品被移除：销毁不入包，改给糖果。
                HostApi.ConsumePickedItem(__instance);
                // An empty candyName still removes the item but gives nothing in its place.
                if (!string.IsNullOrEmpty(candyName))
                {
                    ItemSlot slot;
                    // The slot returned by GiveItemAsPickup is not used further.
                    if (!HostApi.GiveItemAsPickup(character, candyName, out slot))
                    {
                        // 入包失败：改为生成在脚下。
                        HostApi.SpawnItemAtFeet(character, candyName);
                        Plugin.Log.LogWarning("[RollOfTheScout] 拾取变糖：" + character.characterName
                            + " 的 " + candyName + " 未能入包，已改为生成在脚下。");
                    }
                }
                // Returning false skips the original method whether or not candy was given.
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 捣蛋鬼·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
