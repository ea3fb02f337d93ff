/*
 * Prefix and postfix around a character's revive, active only on the host with the mod enabled.
 * The prefix has HostClassManager record the character through NotifyBeforeRevive, and the postfix
 * has it written back through NotifyAfterRevive. Errors in either half are logged and swallowed.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 复活继承·确定性通道：复活前记录诅咒 / 石化，复活后按职业写回。
    /// 与 PollClosedLoop 的死亡 / 复活边沿共用同一套记录。
    /// </summary>
    public static class ReviveCharacterPatch
    {
        public static void Prefix(Character __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value) { return; }

                HostClassManager.Instance.NotifyBeforeRevive(__instance);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 复活继承·复活前记录时异常：" + e.Message); }
        }

        /// <summary>
        /// If the revive itself throws, Harmony does not run this postfix, so nothing recorded by
        /// the prefix is written back here.
        /// </summary>
        public static void Postfix(Character __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value) { return; }

                HostClassManager.Instance.NotifyAfterRevive(__instance);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 复活继承·复活后写回时异常：" + e.Message); }
        }
    }
}
