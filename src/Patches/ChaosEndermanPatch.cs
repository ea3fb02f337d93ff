/*
 * Three Harmony prefixes pass chaos enderman events to HostClassManager on the master client. The
 * pickup prefix can veto a pickup: when the global and chaos enderman switches are on, the picker
 * is a ChaosEnderman, and OnChaosEndermanPickup returns true, the item is removed and the original
 * is skipped. The eat and drop prefixes find a character from a PhotonView ID and only report the
 * event, so the original method still runs. The drop prefix also passes on thrownAmount and checks
 * both switches. The eat prefix checks neither switch but requires a Player on the character.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 混乱末影人·拾取 / 食用 / 丢弃
    /// ─────────────────────────────────────────
    /// 三处补丁都只在主机上处理，具体规则由 HostClassManager 决定。
    /// </summary>
    public static class ChaosEndermanPickupPatch
    {
        /// <summary>返回 false → 拦截原方法（物品不入包）。</summary>
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            try
            {
                // Every early exit and any exception return true, so the original pickup goes
                // ahead.
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.ChaosEnderman.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.ChaosEnderman) { return true; }

                if (!manager.OnChaosEndermanPickup(__instance, character)) { return true; }

                // 物品被移除：销毁不入包。
                HostApi.ConsumePickedItem(__instance);
                // Returning false tells Harmony to skip the original, so the item never reaches
                // the inventory.
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 混乱末影人·处理拾取时异常：" + e.Message); return true; }
        }
    }

    /// <summary>
    /// 食用记录：Prefix 按 consumerID 找到食用者，交给 HostClassManager 处理。
    /// </summary>
    public static class ChaosEndermanEatPatch
    {
        public static void Prefix(Item __instance, int consumerID)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }
                if (HostClassManager.Instance == null) { return; }

                // consumerID is looked up as a PhotonView ID. An unknown ID gives null and is
                // ignored.
                PhotonView view = PhotonNetwork.GetPhotonView(consumerID);
                if (view == null) { return; }

                Character character = view.GetComponent<Character>();
                if (character == null || character.player == null) { return; }

                HostClassManager.Instance.OnChaosEndermanItemConsumed(__instance, character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 混乱末影人·处理食用事件时异常：" + e.Message); }
        }
    }

    /// <summary>
    /// 丢弃：Prefix 按 characterID 找到丢弃者，连同丢出力度交给 HostClassManager 处理。
    /// </summary>
    public static class ChaosEndermanDropClearPatch
    {
        public static void Prefix(Item __instance, int characterID, float thrownAmount)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }
                if (HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.ChaosEnderman.Enabled.Value) { return; }

                // characterID is looked up the same way, but here no Player on the character is
                // required.
                PhotonView view = PhotonNetwork.GetPhotonView(characterID);
                if (view == null) { return; }

                Character character = view.GetComponent<Character>();
                if (character == null) { return; }

                // thrownAmount is passed through unchanged.
                HostClassManager.Instance.OnChaosEndermanItemDropped(__instance, character, thrownAmount);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 混乱末影人·处理丢弃事件时异常：" + e.Message); }
        }
    }
}
