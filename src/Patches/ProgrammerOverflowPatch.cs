/*
 * For Programmer characters with overflow enabled, this prefix rewrites the extra stamina amount
 * about to be added. Stamina past the configured percentage limit then wraps around instead of
 * building up.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 程序员·额外体力溢出
    /// ─────────────────────────────────────────
    /// 增加额外体力时，若结果超过配置的上限（百分比），则按上限取模回绕。
    /// </summary>
    public static class ProgrammerOverflowPatch
    {
        public static void Prefix(Character __instance, ref float add)
        {
            try
            {
                // Only positive additions are wrapped; zero or negative amounts pass through
                // unchanged.
                if (__instance == null || add <= 0f) { return; }
                if (!ModConfig.Programmer.OverflowEnabled.Value) { return; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return; }
                if (manager.GetClassOf(__instance) != ClassType.Programmer) { return; }

                float limit = ModConfig.Programmer.OverflowLimit.Value / 100f;
                // A limit of zero or less turns wrapping off.
                if (limit <= 0f) { return; }

                float current = __instance.data != null ? __instance.data.extraStamina : 0f;
                float total = current + add;
                if (total <= limit) { return; }

                // Mathf.Repeat wraps total into [0, limit). Example: a limit of 100 gives 1.0, and
                // with 0.8 current and 0.5 added, total 1.3 wraps to 0.3, so add becomes -0.5. add
                // can therefore turn negative.
                add = Mathf.Repeat(total, limit) - current;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 程序员·溢出处理额外体力时异常：" + e.Message); }
        }
    }

}
