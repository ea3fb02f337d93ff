/*
 * Tracks Miles gems used on another character. The feed prefix reads the current interaction
 * target and records, in Harmony's __state, whether this is a downed or a normal feed. It also
 * snapshots the holder's petrification before use through MilesGemUsePatch.Snapshot. The postfix
 * reports the use with that feed type, but only when the item's template is a Miles gem. A
 * separate postfix reports the start of a feed with the giver, receiver, gem name and total using
 * time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 迈尔斯「喂他人」：只有 canUseOnFriend 为 true 的宝石才走这条路。
    /// Prefix 取当前交互目标，按目标是否倒地决定喂食类型并快照「使用前」的石化；
    /// Postfix 在确认是迈尔斯宝石后通知 HostClassManager。
    /// </summary>
    public static class MilesFeedGemPatch
    {
        /// <summary>
        /// This is resolved once when the type initialises. If the field is absent it is null, and
        /// every target lookup then returns null.
        /// </summary>
        private static readonly FieldInfo BestCharacterField = AccessTools.Field(typeof(Interaction), "bestCharacter");

        private static Character GetFeedTarget()
        {
            if (Interaction.instance == null || BestCharacterField == null) { return null; }

            // The target is the character behind Interaction's private bestCharacter field, read
            // by reflection. An interactible that is not a CharacterInteractible gives null.
            CharacterInteractible interactible = BestCharacterField.GetValue(Interaction.instance) as CharacterInteractible;
            if (interactible == null) { return null; }
            return interactible.character;
        }

        public static void Prefix(Item __instance, out HostClassManager.MilesGemUsage __state)
        {
            // Set first so that any early return or exception leaves Unknown, which the postfix
            // treats as no feed.
            __state = HostClassManager.MilesGemUsage.Unknown;
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                // Gems that cannot be used on a friend are never counted as feeds.
                if (!__instance.canUseOnFriend) { return; }

                Character target = GetFeedTarget();
                if (target == null) { return; }

                // The target's downed state is read before the original runs. A downed target
                // gives FeedDowned and any other gives FeedNormal. Harmony passes this value to
                // Postfix as __state.
                __state = HostClassManager.IsDowned(target)
                    ? HostClassManager.MilesGemUsage.FeedDowned
                    : HostClassManager.MilesGemUsage.FeedNormal;
                // Snapshot checks the gem name itself, so items that are not Miles gems are not
                // snapshotted.
                MilesGemUsePatch.Snapshot(__instance);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 喂食宝石·前缀异常：" + e.Message); }
        }

        public static void Postfix(Item __instance, HostClassManager.MilesGemUsage __state)
        {
            try
            {
                // Unknown covers non-master clients, items not usable on friends, a missing
                // target, and a prefix that threw.
                if (__state == HostClassManager.MilesGemUsage.Unknown) { return; }
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }

                // The holder, not the fed target, is reported as the user.
                Character holder = __instance.holderCharacter;
                if (holder == null) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return; }
                if (!HostClassManager.IsMilesGemName(templateItem.gameObject.name)) { return; }

                HostClassManager.Instance.NotifyMilesGemUsed(__instance, holder, __state);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 喂食宝石·异常：" + e.Message); }
        }
    }

    /// <summary>
    /// 迈尔斯喂食开始：主机按 ViewID 找到喂食者与接收者，通知 HostClassManager 宝石名与总时长。
    /// </summary>
    public static class MilesFeedStartPatch
    {
        public static void Postfix(Item __instance, int giverID, int recieverID, float totalUsingTime)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }

                Item templateItem;
                if (!ItemDatabase.TryGetItem(__instance.itemID, out templateItem) || templateItem == null) { return; }
                if (!HostClassManager.IsMilesGemName(templateItem.gameObject.name)) { return; }

                // giverID and recieverID are PhotonView IDs matched against
                // Character.AllCharacters. Both characters must be found before anything is
                // reported.
                Character giver = FindCharacterByViewId(giverID);
                Character receiver = FindCharacterByViewId(recieverID);
                if (giver == null || receiver == null) { return; }

                HostClassManager.Instance.OnMilesFeedStarted(giver, receiver, templateItem.gameObject.name, totalUsingTime);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 喂食开始·异常：" + e.Message); }
        }

        /// <summary>
        /// Scans all characters in order and returns the first whose ViewID matches. It returns
        /// null when none matches or the list is null.
        /// </summary>
        private static Character FindCharacterByViewId(int viewId)
        {
            List<Character> characters = Character.AllCharacters;
            if (characters == null) { return null; }

            for (int i = 0; i < characters.Count; i++)
            {
                Character character = characters[i];
                if (character != null && character.photonView != null && character.photonView.ViewID == viewId)
                {
                    return character;
                }
            }
            return null;
        }
    }
}
