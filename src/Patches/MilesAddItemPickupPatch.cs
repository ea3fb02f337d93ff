/*
 * On the master client, with the seal option on, this prefix tells HostClassManager which item
 * template a MilesSoul character has just taken into the inventory. It runs before the original
 * adds the item and never blocks it.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 迈尔斯「首拾」：Player.AddItem 的 Prefix 先于登记执行，主机在封印之力开启时
    /// 把迈尔斯拾到的物品模板名交给 HostClassManager。
    /// </summary>
    public static class MilesAddItemPickupPatch
    {
        public static void Prefix(Player __instance, ushort itemID)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.MilesSoul.SealEnabled.Value) { return; }

                Character character = __instance.character;
                if (character == null) { return; }
                if (HostClassManager.Instance.GetClassOf(character) != ClassType.MilesSoul) { return; }

                Item itemTemplate;
                // itemID is mapped to its database template, and the template's GameObject name is
                // what gets reported. Unknown IDs are skipped.
                if (!ItemDatabase.TryGetItem(itemID, out itemTemplate) || itemTemplate == null) { return; }

                HostClassManager.Instance.OnMilesGemPicked(character, itemTemplate.gameObject.name);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 封印之力·处理入包首拾时异常：" + e.Message); }
        }
    }
}
