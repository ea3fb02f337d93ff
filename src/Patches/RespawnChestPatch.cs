using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 领袖·圣洁 / 神启：复活雕像刷新物品前，主机把雕像与刷新点交给 HostClassManager。
    /// </summary>
    public static class RespawnChestPatch
    {
        /// <summary>
        /// Harmony binds spawnSpots by the patched method's parameter name. The original always
        /// runs; this only reports the use.
        /// </summary>
        public static void Prefix(RespawnChest __instance, List<Transform> spawnSpots)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Leader.Enabled.Value) { return; }

                HostClassManager.Instance.OnAncientStatueUsed(__instance, spawnSpots);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 圣洁·处理复活雕像时异常：" + e.Message); }
        }
    }
}
