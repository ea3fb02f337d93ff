/*
 * Postfix on RescueHook that, only on the master client and with the Challenger class enabled,
 * reports the character holding the hook to HostClassManager; any missing piece ends it silently.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 挑战者·不屑：抓钩钩到玩家后，主机把抓钩的持有者交给 HostClassManager。
    /// </summary>
    public static class ChallengerHookPatch
    {
        public static void Postfix(RescueHook __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Challenger.Enabled.Value) { return; }

                // The hook is an item; whoever holds it fired it.
                Item item = __instance.GetComponent<Item>();
                // A hook with no holder at that moment is not reported.
                if (item == null || item.holderCharacter == null) { return; }

                HostClassManager.Instance.OnChallengerHookedCharacter(item.holderCharacter);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 不屑·处理抓钩时异常：" + e.Message); }
        }
    }
}
