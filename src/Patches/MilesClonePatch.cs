using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 迈尔斯残魂·童军的盛情：克隆发射（RPCA_Shoot）即克隆成功，主机以 cloneSuccess 通知 HostClassManager。
    /// </summary>
    public static class MilesClonePatch
    {
        public static void Postfix(Peak.Action_CloneSelectedItem __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }

                // The action sits on the gem item; whoever holds it used the gem.
                Item item = __instance.GetComponent<Item>();
                if (item == null || item.holderCharacter == null) { return; }

                HostClassManager.Instance.OnMilesGemUsed(item.holderCharacter, "Amulet_Clone", cloneSuccess: true);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 童军的盛情·处理克隆时异常：" + e.Message); }
        }
    }
}
