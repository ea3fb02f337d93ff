/*
 * Postfix on BugleSFX that, only on the master client and with the Band class enabled, reports the
 * instrument's holder and its template name to HostClassManager.OnBandBlowStarted.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 乐队成员·演奏：乐器开始吹响后，主机把吹奏者与乐器模板名交给 HostClassManager。
    /// </summary>
    public static class BandBuglePatch
    {
        public static void StartTootPostfix(BugleSFX __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Band.Enabled.Value) { return; }

                // The instrument is an item; whoever holds it is blowing it.
                Item item = __instance.GetComponent<Item>();
                if (item == null || item.holderCharacter == null) { return; }

                Item templateItem;
                // The database entry's object name is passed rather than this instance's name, so
                // every copy of an instrument is reported under the same name.
                if (!ItemDatabase.TryGetItem(item.itemID, out templateItem) || templateItem == null) { return; }

                HostClassManager.Instance.OnBandBlowStarted(item.holderCharacter, templateItem.gameObject.name);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 演奏·处理吹奏时异常：" + e.Message); }
        }
    }
}
