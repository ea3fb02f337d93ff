/*
 * After each overhead name update, this Harmony postfix hands the UIPlayerNames instance and index
 * to HostClassManager.OnOverheadNameTick. It has no master-client check, so it runs on every
 * client.
 */
using System;
using HarmonyLib;
using UnityEngine;
using Zorro.Core;

namespace RollOfTheScout.Patches
{
    public static class DisplayNamePatch
    {
        public static void Postfix(UIPlayerNames __instance, int index)
        {
            HostClassManager manager = HostClassManager.Instance;
            if (manager == null) { return; }

            try
            {
                manager.OnOverheadNameTick(__instance, index);
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 头顶职业前缀·异常：" + e.Message);
            }
        }
    }
}
