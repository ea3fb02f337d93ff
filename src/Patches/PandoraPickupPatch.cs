/*
 * Harmony prefix on item pickup. On the host, when the picking character's class is Pandora, it
 * takes the item away instead of letting it into the inventory. The item's database template name
 * is checked against an optional blacklist, and listed items are picked up normally. Any other
 * item is consumed, and one roll against the clamped box chance decides the outcome: either the
 * item is simply gone, or the character gets a Pandora's box. The box is spawned at their feet if
 * it cannot be slotted. Every early return and any exception return true, which lets the game's
 * pickup run unchanged.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 潘多拉·拾取：潘多拉拾取的物品按「拾取变魔盒概率」变成潘多拉魔盒，否则直接消失；
    /// 黑名单启用时，黑名单内的物品照常入包。
    /// </summary>
    public static class PandoraPickupPatch
    {
        private const string PandoraBoxItem = "PandorasBox";

        /// <summary>返回 false → 拦截原方法（物品不入包）。</summary>
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Pandora.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Pandora) { return true; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return true; }
                // The name comes from the database template, so every instance with the same
                // itemID matches the same blacklist entry.
                string itemName = templateItem.gameObject.name;
                // The list text is parsed again on each pickup, so a changed setting applies from
                // the next pickup.
                if (ModConfig.Pandora.PickupBlacklistEnabled.Value
                    && WeightedPicker.ParseList(ModConfig.Pandora.PickupBlacklist.Value).Contains(itemName)) { return true; }

                // 物品被移除：销毁不入包。
                HostApi.ConsumePickedItem(__instance);
                // The box chance and the vanish chance are complementary: 0 always vanishes, 1
                // always gives a box.
                if (UnityEngine.Random.value >= Mathf.Clamp01(ModConfig.Pandora.PickupToBoxChance.Value))
                {
                    // Reached when the roll is not below the clamped chance. With a chance of 0.3,
                    // a roll of 0.5 lands here and the item is gone, while a roll of 0.2 goes on
                    // to the box.
                    Plugin.Log.LogInfo("[RollOfTheScout] 潘多拉：" + character.characterName + " 拾取的 " + itemName + " 消失了。");
                    return false;
                }

                ItemSlot slot;
                // The picked item was already consumed above, so a box that cannot be slotted is
                // spawned at the character's feet rather than dropped.
                if (!HostApi.GiveItemAsPickup(character, PandoraBoxItem, out slot))
                {
                    HostApi.SpawnItemAtFeet(character, PandoraBoxItem);
                    Plugin.Log.LogWarning("[RollOfTheScout] 潘多拉：" + character.characterName
                        + " 的 " + PandoraBoxItem + " 未能入包，已改为生成在脚下。");
                }
                Plugin.Log.LogInfo("[RollOfTheScout] 潘多拉：" + character.characterName + " 拾取的 " + itemName + " 变成了潘多拉魔盒。");
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 潘多拉·处理拾取时异常：" + e.Message); return true; }
        }
    }
}
