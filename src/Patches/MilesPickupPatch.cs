/*
 * On the host, cancels every pickup by a MilesSoul-class character while its seal option is on,
 * except items whose template name appears in the SpecialItems config list. Listed items return
 * true and are picked up normally, and all others are consumed and logged.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 迈尔斯残魂·封印之力：开启时，残魂拾取「特殊物品」以外的任何物品都会直接消失、不入包。
    /// 特殊物品照常入包，随后由 MilesAddItemPickupPatch 记录宝石首拾。
    /// </summary>
    public static class MilesPickupPatch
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
                if (!ModConfig.General.Enabled.Value || !ModConfig.MilesSoul.Enabled.Value) { return true; }
                if (!ModConfig.MilesSoul.SealEnabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.MilesSoul) { return true; }

                Item templateItem;
                // An item whose ID is not in ItemDatabase is let through, so the seal never
                // removes something it cannot name.
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return true; }
                string itemName = templateItem.gameObject.name;
                // SpecialItems is parsed from its config string on each pickup and is checked
                // against the database template's name, not this instance's.
                if (WeightedPicker.ParseList(ModConfig.MilesSoul.SpecialItems.Value).Contains(itemName)) { return true; }

                Plugin.Log.LogInfo("[RollOfTheScout] 封印之力：" + character.characterName + " 拾取的 " + itemName + " 消失了。");
                // 物品被移除：销毁不入包。
                HostApi.ConsumePickedItem(__instance);
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 封印之力·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
