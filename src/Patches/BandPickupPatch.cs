/*
 * Rewrites the item ID in a Player.AddItem prefix so that a Band-class character on the host may
 * receive an instrument instead of what was picked up. The replacement is drawn by weight from
 * four config entries, one of which keeps the item as it is, and blacklisted names are never
 * replaced. Any failure to resolve a name or ID leaves itemID untouched, so the original item is
 * added.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 乐队成员·乐器：Player.AddItem 的 Prefix 先于入包执行，主机按四项权重决定乐队成员拾到的物品
    /// 保持不变，或换成小号 / 号角 / 友谊喇叭；黑名单内的物品不变。
    /// </summary>
    public static class BandPickupPatch
    {
        /// <summary>
        /// Harmony binds itemID by name; writing it before the original runs makes AddItem put
        /// the instrument in the slot instead.
        /// </summary>
        public static void Prefix(Player __instance, ref ushort itemID)
        {
            try
            {
                // Items HostApi gives are not pickups.
                if (AssassinPickupPatch.Suppressed) { return; }
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Band.Enabled.Value) { return; }

                Character character = __instance.character;
                if (character == null) { return; }
                if (HostClassManager.Instance.GetClassOf(character) != ClassType.Band) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(itemID, out templateItem) || templateItem == null) { return; }
                string itemName = templateItem.gameObject.name;
                // The blacklist config string is parsed on every call, and a match on the template
                // name skips the draw entirely.
                if (WeightedPicker.ParseList(ModConfig.Band.InstrumentBlacklist.Value).Contains(itemName)) { return; }

                // The empty name is the "keep unchanged" entry.
                string targetName = WeightedPicker.Pick(new List<WeightedItem>
                {
                    new WeightedItem(string.Empty, ModConfig.Band.InstrumentNoChangeWeight.Value),
                    new WeightedItem("Bugle", ModConfig.Band.InstrumentBugleWeight.Value),
                    new WeightedItem("Bugle_Scoutmaster Variant", ModConfig.Band.InstrumentScoutmasterWeight.Value),
                    new WeightedItem("Bugle_Magic", ModConfig.Band.InstrumentMagicWeight.Value)
                });
                // Drawing the keep entry, or the same instrument already picked up, leaves the ID
                // alone and logs nothing; for example, picking up a Bugle and drawing "Bugle"
                // returns here.
                if (string.IsNullOrEmpty(targetName) || targetName == itemName) { return; }

                Item targetItem;
                // If the drawn name has no database entry, the pickup goes ahead with the original
                // ID.
                if (!ItemDatabase.TryGetItem(targetName, out targetItem) || targetItem == null) { return; }
                itemID = targetItem.itemID;
                Plugin.Log.LogInfo("[RollOfTheScout] 乐器：" + character.characterName + " 拾取的 " + itemName + " 变成了 " + targetName + "。");
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 乐器·处理入包拾取时异常：" + e.Message); }
        }
    }
}
