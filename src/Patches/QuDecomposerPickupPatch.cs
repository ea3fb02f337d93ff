/*
 * A pickup prefix for the decomposer ability, run on the master client. It acts only when the Qu
 * and decomposer switches are on, a Qu is in the room, the picker is a Qu, and HostClassManager
 * recognises the item as decomposable. In that case it logs the pickup, removes the item, calls
 * OnQuDecomposed, and skips the original pickup.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

namespace RollOfTheScout.Patches
{
    public static class QuDecomposerPickupPatch
    {
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Qu.Enabled.Value) { return true; }
                if (!ModConfig.Qu.DecomposerEnabled.Value) { return true; }
                // Rooms without a Qu stop here, before any character lookup.
                if (!manager.HasQuInRoom) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Qu) { return true; }

                string itemName;
                // IsDecomposerItem also supplies the item name used in the log line.
                if (!manager.IsDecomposerItem(__instance.itemID, out itemName)) { return true; }

                Plugin.Log.LogInfo("[RollOfTheScout] 分解者：" + character.characterName
                    + " 拾取的 " + itemName + " 被直接分解了。");
                // The item is removed before OnQuDecomposed is called for the picker.
                HostApi.ConsumePickedItem(__instance);
                manager.OnQuDecomposed(character);
                return false;  // 拒绝原方法：物品不入包，直接销毁
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 分解者·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
