using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 表情动作：主机把播放表情的角色与表情名交给 HostClassManager
    /// （万圣节耸肩、表情转职、舞王全场欢呼 / 舞动青春）。
    /// </summary>
    public static class EmotePatch
    {
        /// <summary>
        /// Harmony binds emoteName by the patched method's parameter name. The RPC is sent on the
        /// character's own view, so the character sits on the same object.
        /// </summary>
        public static void Postfix(CharacterAnimations __instance, string emoteName)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value) { return; }

                Character character = __instance.GetComponent<Character>();
                if (character == null) { return; }

                HostClassManager.Instance.OnEmotePlayed(character, emoteName);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 表情动作·处理表情时异常：" + e.Message); }
        }
    }
}
