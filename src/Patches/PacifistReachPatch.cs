using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 和平主义者·右键改踢人：角色开始伸手拉人后，主机交给 HostClassManager 取消并改为踢人。
    /// </summary>
    public static class PacifistReachPatch
    {
        /// <summary>
        /// The RPC is sent on the character's own view, so the character sits on the same object.
        /// </summary>
        public static void Postfix(CharacterGrabbing __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Pacifist.Enabled.Value) { return; }

                Character character = __instance.GetComponent<Character>();
                if (character == null) { return; }

                HostClassManager.Instance.OnPacifistReachPressed(character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 和平？·处理伸手时异常：" + e.Message); }
        }
    }
}
