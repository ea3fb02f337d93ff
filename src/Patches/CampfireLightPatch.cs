using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 篝火点燃 = 进入下一关：主机通知 HostClassManager 重新发放每关物品。
    /// </summary>
    public static class CampfireLightPatch
    {
        /// <summary>
        /// NotifyNewLevel counts every call within 8 s of the last accepted one as the same level,
        /// so a campfire lit twice in a row gives one new level.
        /// </summary>
        public static void Postfix()
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value) { return; }

                HostClassManager.Instance.NotifyNewLevel();
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 篝火·处理新关卡时异常：" + e.Message); }
        }
    }
}
