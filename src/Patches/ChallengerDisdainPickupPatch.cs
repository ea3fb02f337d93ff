/*
 * On the host, cancels the pickup of PandorasBox by a Challenger-class character when both the
 * class and its DisdainBoxVanish option are enabled, consuming the box instead of adding it. Every
 * other case returns true and lets the original pickup run.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 挑战者·不屑：挑战者拾取潘多拉魔盒（PandorasBox）时，魔盒直接消失、不入包。
    /// </summary>
    public static class ChallengerDisdainPickupPatch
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
                if (!ModConfig.General.Enabled.Value || !ModConfig.Challenger.Enabled.Value) { return true; }
                if (!ModConfig.Challenger.DisdainBoxVanish.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Challenger) { return true; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return true; }
                // The match is an exact comparison with the database template's object name, so
                // any differently named item is picked up as usual.
                if (templateItem.gameObject.name != "PandorasBox") { return true; }

                Plugin.Log.LogInfo("[RollOfTheScout] 不屑：" + character.characterName + " 拾取的潘多拉魔盒消失了。");
                // 物品被移除：销毁不入包。
                HostApi.ConsumePickedItem(__instance);
                // Returning false skips the original pickup, so the consumed box never reaches the
                // inventory.
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 不屑·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
