/*
 * Harmony patches that report gem use to MilesSoulLocal.Instance on this machine, without any
 * master-client check. Amulet toggles, healing gems and super-jump amulets each get a prefix that
 * calls SnapshotPreUse and a postfix that calls OnGemUsed as SelfUse. Clone actions report SelfUse
 * with the third argument set to true. Feeding a gem to someone picks FeedDowned or FeedNormal
 * from the current interaction target and carries that choice from prefix to postfix through
 * Harmony's __state. Every patch does nothing when the local instance is missing, and logs
 * exceptions instead of letting them reach the game.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Peak;

namespace RollOfTheScout.Shared
{
    /// <summary>
    /// 残魂本机镜像·宝石自用：与 Patches.MilesGemUsePatch 同样的目标，只处理本机残魂手里的宝石。
    /// Prefix 快照「使用前」的石化，Postfix 交给 MilesSoulLocal 结算并上报。
    /// </summary>
    public static class MilesLocalGemUsePatch
    {
        /// <summary>
        /// ItemActionBase's private "item" field, as in MilesGemUsePatch; null when it is missing.
        /// </summary>
        private static readonly FieldInfo ItemField = AccessTools.Field(typeof(ItemActionBase), "item");

        /// <summary>
        /// A null action or a missing field gives a null item, and that null is still passed on to
        /// MilesSoulLocal.
        /// </summary>
        private static Item ItemOf(ItemActionBase action)
            => action != null && ItemField != null ? ItemField.GetValue(action) as Item : null;

        /// <summary>
        /// AmuletBase exposes item directly, so toggles need no reflection.
        /// </summary>
        public static void ToggleGemPrefix(AmuletBase __instance) => Snapshot(__instance != null ? __instance.item : null);

        public static void ToggleGemPostfix(AmuletBase __instance) => Used(__instance != null ? __instance.item : null);

        public static void HealingGemPrefix(Action_HealingGem __instance) => Snapshot(ItemOf(__instance));

        public static void HealingGemPostfix(Action_HealingGem __instance) => Used(ItemOf(__instance));

        public static void SuperJumpPrefix(Action_SuperJumpAmulet __instance) => Snapshot(ItemOf(__instance));

        public static void SuperJumpPostfix(Action_SuperJumpAmulet __instance) => Used(ItemOf(__instance));

        private static void Snapshot(Item item)
        {
            try
            {
                if (MilesSoulLocal.Instance != null) MilesSoulLocal.Instance.SnapshotPreUse(item);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 残魂本机·宝石使用·前缀异常：" + e.Message); }
        }

        private static void Used(Item item)
        {
            try
            {
                if (MilesSoulLocal.Instance != null) MilesSoulLocal.Instance.OnGemUsed(item, HostClassManager.MilesGemUsage.SelfUse, false);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 残魂本机·宝石使用·异常：" + e.Message); }
        }
    }

    /// <summary>
    /// 残魂本机镜像·童军的盛情：克隆发射后算一次成功的克隆。
    /// </summary>
    public static class MilesLocalClonePatch
    {
        /// <summary>
        /// There is no prefix here, so no pre-use snapshot is taken for clones. The third argument
        /// is true here and false in every other call in this file.
        /// </summary>
        public static void Postfix(Action_CloneSelectedItem __instance)
        {
            try
            {
                // The action sits on the gem item, as in MilesClonePatch.
                if (MilesSoulLocal.Instance != null && __instance != null)
                    MilesSoulLocal.Instance.OnGemUsed(__instance.GetComponent<Item>(), HostClassManager.MilesGemUsage.SelfUse, true);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 残魂本机·童军的盛情·异常：" + e.Message); }
        }
    }

    /// <summary>
    /// 残魂本机镜像·宝石喂食：本机的交互目标就是喂食对象，按其是否倒地决定用法。
    /// </summary>
    public static class MilesLocalFeedPatch
    {
        private static readonly FieldInfo BestCharacterField = AccessTools.Field(typeof(Interaction), "bestCharacter");

        public static void Prefix(Item __instance, out HostClassManager.MilesGemUsage __state)
        {
            // Unknown makes the postfix do nothing.
            __state = HostClassManager.MilesGemUsage.Unknown;
            try
            {
                // Items that cannot be used on a friend are not treated as feeds.
                if (MilesSoulLocal.Instance == null || __instance == null || !__instance.canUseOnFriend) return;
                if (Interaction.instance == null || BestCharacterField == null) return;
                // The local Interaction's private bestCharacter is read as the feed target, at
                // prefix time, before the original method runs.
                CharacterInteractible interactible = BestCharacterField.GetValue(Interaction.instance) as CharacterInteractible;
                if (interactible == null || interactible.character == null) return;
                // A downed target gives FeedDowned and anyone else gives FeedNormal; the postfix
                // passes the value on unchanged.
                __state = HostClassManager.IsDowned(interactible.character)
                    ? HostClassManager.MilesGemUsage.FeedDowned
                    : HostClassManager.MilesGemUsage.FeedNormal;
                // The snapshot is taken only once a usage has been chosen, so every early return
                // above skips both the snapshot and the postfix's report.
                MilesSoulLocal.Instance.SnapshotPreUse(__instance);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 残魂本机·宝石喂食·前缀异常：" + e.Message); }
        }

        public static void Postfix(Item __instance, HostClassManager.MilesGemUsage __state)
        {
            try
            {
                if (__state == HostClassManager.MilesGemUsage.Unknown || MilesSoulLocal.Instance == null) return;
                MilesSoulLocal.Instance.OnGemUsed(__instance, __state, false);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 残魂本机·宝石喂食·异常：" + e.Message); }
        }
    }
}
