using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 死灵法师·骸骨·魔盒变书：Player.AddItem 的 Prefix 先于入包执行，主机把死灵法师拾到的
    /// 潘多拉魔盒（PandorasBox）直接换成骸骨之书（BookOfBones）。
    /// </summary>
    public static class NecromancerPickupPatch
    {
        /// <summary>
        /// Harmony binds itemID by name; writing it before the original runs makes AddItem put
        /// the book in the slot instead.
        /// </summary>
        public static void Prefix(Player __instance, ref ushort itemID)
        {
            try
            {
                // Items HostApi gives are not pickups.
                if (AssassinPickupPatch.Suppressed) { return; }
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Necromancer.Enabled.Value) { return; }
                if (!ModConfig.Necromancer.PandoraBoxToBookOfBones.Value) { return; }

                Character character = __instance.character;
                if (character == null) { return; }
                if (HostClassManager.Instance.GetClassOf(character) != ClassType.Necromancer) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(itemID, out templateItem) || templateItem == null) { return; }
                if (templateItem.gameObject.name != "PandorasBox") { return; }

                Item bookItem;
                if (!ItemDatabase.TryGetItem("BookOfBones", out bookItem) || bookItem == null) { return; }
                itemID = bookItem.itemID;
                Plugin.Log.LogInfo("[RollOfTheScout] 骸骨：" + character.characterName + " 拾取的潘多拉魔盒变成了骸骨之书。");
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 骸骨·处理入包拾取时异常：" + e.Message); }
        }
    }
}
