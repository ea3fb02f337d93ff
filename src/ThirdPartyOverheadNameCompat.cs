using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.PeakOverheadCompat
{
    /// <summary>
    /// 与其它头顶名称模组共存：别的 Harmony 补丁也挂在 UIPlayerNames.UpdateName 上、且本机正在显示职业前缀时，
    /// 双方会每帧互相改写文本导致掉帧；对每个这样的模组只警告一次。没有其它头顶名称模组时什么也不做。
    /// </summary>
    public static class ThirdPartyOverheadNameCompat
    {
        // Other plug-ins may patch after this one has loaded, so the check repeats at this pace.
        private const float CheckIntervalSeconds = 5f;

        private static readonly HashSet<string> WarnedOwners = new HashSet<string>();
        private static Func<int, string> _classNameForActor;
        private static Action<string> _logWarning;
        private static float _nextCheck;

        public static void Initialize(Func<int, string> classNameForActor, Action<string> logWarning)
        {
            _classNameForActor = classNameForActor;
            _logWarning = logWarning;
            WarnedOwners.Clear();
            _nextCheck = 0f;
        }

        public static void Tick(Harmony harmony)
        {
            if (harmony == null || _classNameForActor == null || Time.unscaledTime < _nextCheck) { return; }
            _nextCheck = Time.unscaledTime + CheckIntervalSeconds;

            try
            {
                var updateName = AccessTools.Method(typeof(UIPlayerNames), "UpdateName", new[] { typeof(int) });
                var patches = updateName != null ? Harmony.GetPatchInfo(updateName) : null;
                if (patches == null || !PrefixShown()) { return; }

                foreach (string owner in patches.Owners)
                {
                    if (owner == harmony.Id || !WarnedOwners.Add(owner)) { continue; }
                    _logWarning?.Invoke($"[RollOfTheScout] 头顶职业前缀：检测到其它模组（{owner}）也在改写头顶名称，双方会每帧互相改写导致掉帧；建议关闭「头顶职业前缀」或该模组。");
                }
            }
            catch (Exception e)
            {
                // A failed check stays off for the rest of the session.
                _nextCheck = float.MaxValue;
                _logWarning?.Invoke($"[RollOfTheScout] 头顶名称兼容检测失败，已停用：{e.Message}");
            }
        }

        // The delegate gives an empty name while the prefix is off, so a non-empty name for anyone
        // in the room means the prefix is being drawn.
        private static bool PrefixShown()
        {
            foreach (var player in PhotonNetwork.PlayerList)
            {
                if (!string.IsNullOrEmpty(_classNameForActor(player.ActorNumber))) { return true; }
            }
            return false;
        }
    }
}
