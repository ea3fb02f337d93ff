/*
 * On the master client, this Harmony prefix finds the eater from the consumerID PhotonView ID. It
 * reports the eaten item to HostClassManager.OnLangwangItemConsumed before the original method
 * runs, and it never blocks that method.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 榔王·食用记录：Prefix 按 consumerID 找到食用者，交给 HostClassManager 处理。
    /// </summary>
    public static class LangwangEatPatch
    {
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
                // Characters without a Player are ignored.
                if (character == null || character.player == null) { return; }

                HostClassManager.Instance.OnLangwangItemConsumed(__instance, character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 榔王·处理食用事件时异常：" + e.Message); }
        }
    }
}
