/*
 * On the host, intercepts pickups by Gargoyle-class characters and lets HostClassManager choose to
 * keep the item, remove it, or replace it with the configured stone or statue item. Guards and a
 * Keep result return true so the original pickup runs; any other result consumes the item and
 * returns false. A replacement that cannot enter the inventory is spawned at the character's feet
 * instead.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 石像鬼·石化：拾取由主机处理，HostClassManager 决定结果：
    /// 保留 / 消失 / 变成石头（FoodToStoneItem）/ 化为雕像（StatueItem）；入包失败则生成在脚下。
    /// </summary>
    public static class GargoylePickupPatch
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
                if (!ModConfig.General.Enabled.Value || !ModConfig.Gargoyle.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Gargoyle) { return true; }

                HostClassManager.GargoylePickupResult result = manager.OnGargoylePickup(__instance, character);
                if (result == HostClassManager.GargoylePickupResult.Keep) { return true; }

                // 物品被移除：销毁不入包，按结果给出石头或雕像。
                HostApi.ConsumePickedItem(__instance);
                // The item name comes from config, not from the manager; any result other than the
                // two Give values yields null, so the item simply vanishes.
                string giveName = result == HostClassManager.GargoylePickupResult.GiveStone ? ModConfig.Gargoyle.FoodToStoneItem.Value
                                : result == HostClassManager.GargoylePickupResult.GiveStatue ? ModConfig.Gargoyle.StatueItem.Value
                                : null;
                // An empty config value also means nothing is given, even for a Give result.
                if (!string.IsNullOrEmpty(giveName))
                {
                    ItemSlot slot;
                    if (!HostApi.GiveItemAsPickup(character, giveName, out slot))
                    {
                        HostApi.SpawnItemAtFeet(character, giveName);
                        Plugin.Log.LogWarning("[RollOfTheScout] 石化：" + character.characterName
                            + " 的 " + giveName + " 未能入包，已改为生成在脚下。");
                    }
                }
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 石像鬼·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
