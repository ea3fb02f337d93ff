/*
 * Postfix on CheckpointFlag that, on the host and with the StandardBearer class enabled, maps the
 * flag's PhotonView owner to a character and reports that character to
 * HostClassManager.OnCheckpointFlagPlanted.
 */
using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 旗手·执旗：检查点旗标插下（设定旗色）后，主机按旗标的所有者找到插旗人，交给 HostClassManager。
    /// </summary>
    public static class CheckpointFlagPatch
    {
        public static void Postfix(CheckpointFlag __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.StandardBearer.Enabled.Value) { return; }

                // The flag is created by the player who plants it, so its view's owner is the
                // planter.
                PhotonView view = __instance.photonView;
                if (view == null || view.Owner == null) { return; }

                Character planter = HostClassManager.Instance.FindCharacterOfPlayer(view.Owner);
                // If FindCharacterOfPlayer returns no character for the owner, the flag goes
                // unreported and no error is logged.
                if (planter == null) { return; }

                HostClassManager.Instance.OnCheckpointFlagPlanted(planter);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 执旗·处理插旗时异常：" + e.Message); }
        }
    }
}
