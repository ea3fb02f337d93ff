using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 刺客·刺杀·拾取：Player.AddItem 的 Prefix 先于入包执行，主机按「拾取变匕首概率」
    /// 把刺客拾到的物品换成 RitualDagger / HealingDart Variant（按两项权重抽取）；黑名单内的物品不变。
    /// HostApi 自己发放物品时用 PushSuppress / PopSuppress 包住 AddItem，这些物品不算拾取。
    /// </summary>
    public static class AssassinPickupPatch
    {
        /// <summary>Depth of HostApi grants in progress; above 0 no AddItem counts as a pickup.</summary>
        private static int _suppressDepth;

        public static void PushSuppress()
        {
            _suppressDepth++;
        }

        public static void PopSuppress()
        {
            _suppressDepth--;
        }

        /// <summary>True while HostApi is giving an item; the other AddItem prefixes check it too.</summary>
        internal static bool Suppressed => _suppressDepth > 0;

        /// <summary>
        /// Harmony binds itemID by name; writing it before the original runs makes AddItem put
        /// the replacement in the slot instead.
        /// </summary>
        public static void Prefix(Player __instance, ref ushort itemID)
        {
            try
            {
                if (Suppressed) { return; }
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Assassin.Enabled.Value) { return; }

                Character character = __instance.character;
                if (character == null) { return; }
                if (HostClassManager.Instance.GetClassOf(character) != ClassType.Assassin) { return; }

                float chance = Mathf.Clamp01(ModConfig.Assassin.PickupToDaggerChance.Value);
                if (chance <= 0f) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(itemID, out templateItem) || templateItem == null) { return; }
                string itemName = templateItem.gameObject.name;
                if (WeightedPicker.ParseList(ModConfig.Assassin.PickupToDaggerBlacklist.Value).Contains(itemName)) { return; }
                if (UnityEngine.Random.value >= chance) { return; }

                int daggerWeight = ModConfig.Assassin.ToDaggerWeight.Value;
                int dartWeight = ModConfig.Assassin.ToDartWeight.Value;
                // With no positive weight nothing is replaced (WeightedPicker would fall back to
                // an even pick).
                if (Mathf.Max(0, daggerWeight) + Mathf.Max(0, dartWeight) <= 0) { return; }
                string targetName = WeightedPicker.Pick(new List<WeightedItem>
                {
                    new WeightedItem("RitualDagger", daggerWeight),
                    new WeightedItem("HealingDart Variant", dartWeight)
                });

                Item targetItem;
                if (!ItemDatabase.TryGetItem(targetName, out targetItem) || targetItem == null) { return; }
                itemID = targetItem.itemID;
                Plugin.Log.LogInfo("[RollOfTheScout] 刺杀：" + character.characterName + " 拾取的 " + itemName + " 变成了 " + targetName + "。");
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 刺杀·处理入包拾取时异常：" + e.Message); }
        }
    }
}
