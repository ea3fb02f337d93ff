/*
 * Two Harmony prefixes let the master client apply the astronaut class rules to item pickups and
 * item eating. The pickup prefix finds the picking character from its PhotonView. It removes the
 * item and skips the original pickup only when four things hold: the global switch is on, the
 * astronaut switch is on, the character's class is Astronaut, and
 * HostClassManager.OnAstronautPickup returns true. The eat prefix finds the eater from consumerID
 * and reports the item to HostClassManager. It never blocks the original method.
 */
using System;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 太空人·拾取与食用
    /// ─────────────────────────────────────────
    /// 拾取：Item.RequestPickup(PhotonView characterView) 只在服务端（MasterClient）处理；
    ///     Prefix 返回 false 即拒绝拾取，物品直接销毁、不入包。
    ///
    /// 食用：Prefix 按 consumerID 找到食用者，交给 HostClassManager 处理。
    /// </summary>
    public static class AstronautPickupPatch
    {
        /// <summary>返回 false → 拦截原方法（物品不入包）。</summary>
        public static bool Prefix(Item __instance, PhotonView characterView)
        {
            try
            {
                // Every early exit returns true, as does the catch, so the original pickup runs
                // unchanged whenever this patch does not take over.
                if (!PhotonNetwork.IsMasterClient) { return true; }
                if (__instance == null || characterView == null) { return true; }

                HostClassManager manager = HostClassManager.Instance;
                if (manager == null) { return true; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Astronaut.Enabled.Value) { return true; }

                Character character = characterView.GetComponent<Character>();
                if (character == null) { return true; }
                if (manager.GetClassOf(character) != ClassType.Astronaut) { return true; }

                // A false result from OnAstronautPickup means the astronaut keeps normal pickup
                // behaviour.
                if (!manager.OnAstronautPickup(__instance, character)) { return true; }

                // 物品被移除：直接销毁，不入包。
                HostApi.ConsumePickedItem(__instance);
                // Returning false makes Harmony skip the original method, so the item handed to
                // ConsumePickedItem never reaches the inventory.
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 太空人·处理拾取时异常：" + e.Message); return true; }
        }
    }

    public static class AstronautEatPatch
    {
        public static void Prefix(Item __instance, int consumerID)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }
                if (HostClassManager.Instance == null) { return; }

                // consumerID is a PhotonView ID. An ID with no matching view gives null, and the
                // event is ignored.
                PhotonView view = PhotonNetwork.GetPhotonView(consumerID);
                if (view == null) { return; }

                Character character = view.GetComponent<Character>();
                // Characters with no Player attached are not reported.
                if (character == null || character.player == null) { return; }

                HostClassManager.Instance.OnAstronautItemConsumed(__instance, character);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 太空食品安全·处理食用事件时异常：" + e.Message); }
        }
    }
}
