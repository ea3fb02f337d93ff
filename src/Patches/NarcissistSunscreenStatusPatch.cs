/*
 * Harmony postfixes on the sunscreen affliction. The first application and every later stack both
 * go to Notify. On the host, with the mod and the Narcissist class enabled, Notify hands the
 * affected character to HostClassManager.OnNarcissistSunscreenStatusGained. Exceptions are logged
 * and swallowed, so they never reach the game's method.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 自恋狂·精致：获得（或刷新）防晒状态时，主机通知 HostClassManager；冷却由它负责。
    /// </summary>
    public static class NarcissistSunscreenStatusPatch
    {
        public static void OnAppliedPostfix(Peak.Afflictions.Affliction_Sunscreen __instance)
        {
            Notify(__instance);
        }

        public static void StackPostfix(Peak.Afflictions.Affliction_Sunscreen __instance)
        {
            Notify(__instance);
        }

        private static void Notify(Peak.Afflictions.Affliction_Sunscreen affliction)
        {
            try
            {
                // Non-host machines stop here, so the manager is only ever called on the host.
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (affliction == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Narcissist.Enabled.Value) { return; }
                if (affliction.character == null) { return; }

                HostClassManager.Instance.OnNarcissistSunscreenStatusGained(affliction.character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 精致·处理防晒状态时异常：" + e.Message); }
        }
    }
}
