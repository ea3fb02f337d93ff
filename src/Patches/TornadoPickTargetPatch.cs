using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 法师·天灾兜底：关卡内没有 TornadoSpawner 时，法师召出的龙卷风没有收到 RPCA_InitTornado、
    /// 无处可选目标；此时跳过选目标，龙卷风在原地停留，直到主机按存在时长销毁。
    /// </summary>
    public static class TornadoPickTargetPatch
    {
        /// <summary>返回 false → 跳过原方法（不选新目标）。</summary>
        public static bool Prefix(Tornado __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Mage.Enabled.Value) { return true; }

                // With a spawner in the level the tornado was initialised and picks as usual.
                return UnityEngine.Object.FindFirstObjectByType<TornadoSpawner>() != null;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 天灾兜底·处理选目标时异常：" + e.Message); return true; }
        }
    }
}
