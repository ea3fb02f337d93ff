/*
 * After each call of the patched CharacterCarrying method, the master client breaks up carry links
 * that should already have ended. These are a carrier whose passenger is dead or has woken after
 * being downed, a carrier that is itself down or dead, and a character still marked as carried
 * after its carrier is gone. DownedDuringCarry remembers who went down while being carried.
 * SinceSeen delays action until an anomaly has lasted ConfirmSeconds. If a mod that allows
 * carrying awake players is detected, the revived-after-downed cases are no longer treated as
 * broken. Each drop is broadcast to all clients through the RPCA_Drop RPC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 背人状态自愈：主机发现背人双方有一方死亡 / 昏迷，或被背者的背人者已不存在时，
    /// 持续 ConfirmSeconds 后代为广播放下。
    /// 装有允许背起清醒玩家的第三方模组时，不再把「曾昏迷后苏醒」当作异常拆散。
    /// </summary>
    public static class CarryReleaseWatchdogPatch
    {
        /// <summary>
        /// An entry is removed as soon as the character shows no anomaly, so an anomaly that
        /// briefly clears restarts the wait.
        /// </summary>
        private static readonly Dictionary<int, float> SinceSeen = new Dictionary<int, float>();  // key = 角色 photonView.ViewID，值 = 首次发现异常的时间（秒）
        /// <summary>
        /// 在背人期间曾昏迷或死亡的角色（key = photonView.ViewID）。
        /// </summary>
        private static readonly Dictionary<int, bool> DownedDuringCarry = new Dictionary<int, bool>();
        private const float ConfirmSeconds = 0.5f;

        /// <summary>
        /// 是否装有允许背起清醒玩家的第三方模组（按程序集名、插件 ID、配置文件检测，结果缓存）。
        /// </summary>
        private static bool? _awakeCarryModPresent;

        private static bool _awakeCarryModLogged;
        private static bool AwakeCarryModPresent()
        {
            // The result is cached after the first call, false included, so a mod that loads later
            // is not detected.
            if (_awakeCarryModPresent.HasValue) { return _awakeCarryModPresent.Value; }

            // Three checks run in order and stop at the first hit: loaded assembly names, then
            // BepInEx plugin IDs, then a config file in the BepInEx config folder. Each check
            // swallows its own errors, and an error counts as not found.
            bool found = false;
            try
            {
                foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string name = asm != null ? asm.GetName().Name : null;
                    if (!string.IsNullOrEmpty(name) && name.IndexOf("piggyback", StringComparison.OrdinalIgnoreCase) >= 0) { found = true; break; }
                }
            }
            catch { }
            if (!found)
            {
                try
                {
                    foreach (string id in BepInEx.Bootstrap.Chainloader.PluginInfos.Keys)
                    { if (id != null && id.IndexOf("piggyback", StringComparison.OrdinalIgnoreCase) >= 0) { found = true; break; } }
                }
                catch { }
            }
            if (!found)
            {
                try { if (System.IO.File.Exists(System.IO.Path.Combine(BepInEx.Paths.ConfigPath, "modauthor.peak.piggyback.cfg"))) { found = true; } }
                catch { }
            }
            _awakeCarryModPresent = found;
            if (found && !_awakeCarryModLogged)
            {
                _awakeCarryModLogged = true;
                Plugin.Log.LogInfo("[RollOfTheScout] 检测到「允许背起清醒玩家」的第三方模组（Piggyback）。背人自愈将只处理被背者死亡 / 背人者倒地 / 背人者消失，不再把「背起清醒玩家」当作异常拆散。");
            }
            return found;
        }

        private static System.Reflection.FieldInfo _characterField;

        private static bool _characterFieldResolved;

        /// <summary>取 CharacterCarrying.character；解析不到时退化到同物体上的 Character 组件。</summary>
        private static Character GetCharacter(CharacterCarrying carrying)
        {
            if (!_characterFieldResolved)
            {
                // The field is marked resolved before the lookup, so a failed reflection lookup is
                // tried only once.
                _characterFieldResolved = true;
                try
                {
                    _characterField = AccessTools.Field(typeof(CharacterCarrying), "character");
                }
                catch { _characterField = null; }
            }
            if (_characterField != null)
            {
                try
                {
                    Character viaField = _characterField.GetValue(carrying) as Character;
                    if (viaField != null) { return viaField; }
                }
                catch { }
            }
            // This fallback is used when the field is missing, unreadable or null.
            return carrying.GetComponent<Character>();
        }

        public static void Postfix(CharacterCarrying __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null) { return; }

                Character character = GetCharacter(__instance);
                if (character == null || character.data == null) { return; }

                PhotonView photonView = character.photonView;
                if (photonView == null) { return; }
                int viewId = photonView.ViewID;

                // From this character's view, carried is the one it carries, while carrier and
                // isCarried describe it being carried.
                Character carried = character.data.carriedPlayer;
                Character carrier = character.data.carrier;
                bool isCarried    = character.data.isCarried;

                // 记录背人期间的昏迷 / 死亡。
                if (carried != null && carried.data != null && carried.photonView != null)
                {
                    if (carried.data.fullyPassedOut || carried.data.dead)
                    {
                        // The carrier side marks its passenger when that passenger is fully passed
                        // out or dead.
                        DownedDuringCarry[carried.photonView.ViewID] = true;
                    }
                }
                // A carried character also marks itself. Once it is neither carried nor has a
                // carrier, its mark is removed.
                if (isCarried && (character.data.fullyPassedOut || character.data.dead))
                {
                    DownedDuringCarry[viewId] = true;
                }
                else if (!isCarried && carrier == null && DownedDuringCarry.Count > 0)
                {
                    DownedDuringCarry.Remove(viewId);
                }

                bool modPresent    = AwakeCarryModPresent();
                bool wasDowned     = carried != null && carried.photonView != null
                                     && DownedDuringCarry.TryGetValue(carried.photonView.ViewID, out bool carriedDowned) && carriedDowned;
                bool playerDowned  = DownedDuringCarry.TryGetValue(viewId, out bool selfDowned) && selfDowned;
                bool carriedValid  = carried != null && carried.data != null && carried.photonView != null;
                // carriedRevived is true only for a passenger that is up again after being marked,
                // and only when the awake-carry mod is absent.
                bool carriedRevived= carriedValid && !carried.data.fullyPassedOut && !carried.data.dead && wasDowned && !modPresent;
                // The carrier side is handled only for characters the master client does not own
                // (IsMine false).
                bool carrierBroken = !photonView.IsMine && carriedValid
                                     && ( carried.data.dead || carriedRevived || character.data.fullyPassedOut || character.data.dead);
                bool selfBroken    = (!character.data.fullyPassedOut && !character.data.dead) && playerDowned && !modPresent;

                // 被背一方：自己未背人，却仍带有「被背」标记。
                bool carriedBroken = carried == null && (isCarried || carrier != null);
                // A stale carried mark is acted on when the carrier is gone, when this character
                // is dead, or when it woke after being downed.
                bool needAct       = carriedBroken && (carrier == null || character.data.dead || selfBroken);

                if (!carrierBroken && !needAct)
                {
                    // With no anomaly, any pending timestamp is dropped so the next anomaly starts
                    // a fresh wait.
                    if (SinceSeen.Count > 0) { SinceSeen.Remove(viewId); }
                    return;
                }

                // 异常须持续 ConfirmSeconds 才处理。
                float now = Time.time;
                // Example: first seen at Time.time 10.0, the time is stored and nothing happens.
                // At 10.3 the gap of 0.3 is below 0.5, so it waits. At 10.6 it acts and restamps
                // to 10.6, so a lasting anomaly is retried about every 0.5 s.
                if (!SinceSeen.TryGetValue(viewId, out float seenAt)) { SinceSeen[viewId] = now; return; }
                if (now - seenAt < ConfirmSeconds) { return; }
                SinceSeen[viewId] = now;

                // When both cases hold, the carrier side takes priority.
                if (carrierBroken)
                {
                    // The reason follows the same order as the carrierBroken test: dead passenger,
                    // revived passenger, dead carrier, and otherwise a passed-out carrier.
                    string why = carried.data.dead ? "被背者已死亡"
                               : carriedRevived    ? "被背者曾在背上昏迷后苏醒"
                               : character.data.dead ? "背人者已死亡"
                               : "背人者已昏迷";
                    // The carrier's view sends the drop to every client, with the passenger's view
                    // as the argument.
                    photonView.RPC("RPCA_Drop", RpcTarget.All, carried.photonView);

                    if (carried.photonView != null)
                    {
                        // The passenger's mark is cleared so a later carry starts without it.
                        DownedDuringCarry.Remove(carried.photonView.ViewID);
                    }

                    Plugin.Log.LogInfo("[RollOfTheScout] 背人状态自愈：" + NameOf(character)
                        + " 早该放下 " + NameOf(carried) + "（" + why + "），主机代为广播放下。");
                }
                else
                {
                    // For a stale carried mark, the character's own view is both sender and
                    // argument.
                    photonView.RPC("RPCA_Drop", RpcTarget.All, photonView);
                    DownedDuringCarry.Remove(viewId);

                    Plugin.Log.LogInfo("[RollOfTheScout] 背人状态自愈：" + NameOf(character)
                        + " 仍残留「被背」标记（"
                        + (carrier == null ? "背人者已不存在" : character.data.dead ? "自己已死亡" : "自己曾昏迷后苏醒")
                        + "），主机代为清除。");
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 背人状态自愈异常：" + e.Message);
            }
        }

        /// <summary>
        /// Builds log text, with placeholders for a null or unnamed character.
        /// </summary>
        private static string NameOf(Character character)
        {
            if (character == null) { return "(null)"; }
            if (!string.IsNullOrEmpty(character.characterName)) { return character.characterName; }
            return "(未命名)";
        }
    }
}
