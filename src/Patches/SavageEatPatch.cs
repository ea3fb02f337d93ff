using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 野人·野性未泯：Prefix 按 consumerID 找到食用者，交给 HostClassManager 处理。
    /// </summary>
    public static class SavageEatPatch
    {
        /// <summary>
        /// The same handler is also reached from GlobalEvents.OnItemConsumed; its 0.5 s guard per
        /// player makes one meal count once.
        /// </summary>
        public static void Prefix(Item __instance, int consumerID)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }
                if (HostClassManager.Instance == null) { return; }

                PhotonView view = PhotonNetwork.GetPhotonView(consumerID);
                if (view == null) { return; }

                Character character = view.GetComponent<Character>();
                if (character == null || character.player == null) { return; }

                HostClassManager.Instance.OnSavageItemConsumed(__instance, character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 野性未泯·处理食用事件时异常：" + e.Message); }
        }
    }
}
