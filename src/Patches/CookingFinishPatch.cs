using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 特级厨师 / 炊事员·烹饪感知：烹饪完成前通知 HostClassManager。
    /// </summary>
    public static class CookingFinishPatch
    {
        /// <summary>
        /// A prefix, so the manager reads the cooked amount from before this cook.
        /// </summary>
        public static void Prefix(ItemCooking __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value) { return; }

                HostClassManager.Instance.OnItemCooked(__instance);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 烹饪感知·处理烹饪时异常：" + e.Message); }
        }
    }
}
