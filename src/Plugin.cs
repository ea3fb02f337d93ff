/*
 * Sets the mod up when the game loads it. Awake first checks a sidecar revision file and resets
 * the BepInEx config if it is outdated, then binds the settings. It adds the host class manager
 * and the local soul component to the plugin's GameObject, then hooks a long series of game
 * methods with Harmony. Targets are found by small reflection helpers that prefer an overload by
 * its first parameter type. Every hook goes through TryPatch, so a missing or failing target is
 * logged and skipped without stopping the rest. Several targets, such as Player.AddItem,
 * Item.RequestPickup, Item.Consume and the gem methods, receive several independent prefixes or
 * postfixes.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using Zorro.Core;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using RollOfTheScout.Patches;

namespace RollOfTheScout
{
    // 本模块只在「主机（房主）」机器上工作。
    [BepInPlugin(Guid, "RollOfTheScout", "1.1.1")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Serves as both the BepInEx plugin id and the Harmony id in Awake, so every patch applied
        /// here is registered under this one id.
        /// </summary>
        public const string Guid = "com.zenredor.RollOfTheScout";
        /// <summary>
        /// Static copy of the plugin's ManualLogSource, set first thing in Awake, so static helpers
        /// such as ResetOutdatedConfig and TryPatch can log without an instance.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// Static handle to the same Harmony object as _harmony, giving other types in the assembly
        /// access to the instance that applied these patches.
        /// </summary>
        internal static Harmony HarmonyInstance;
        private Harmony _harmony;

        /// <summary>
        /// Compared ordinally with the trimmed text of the ".rev" sidecar file; changing this
        /// constant makes the next launch back up and reset every existing config file.
        /// </summary>
        private const string ConfigRevision = "2026-11-01-alchemist-1";

        /// <summary>
        /// Backs up and empties the config file when its recorded revision is missing or differs,
        /// then reloads so bound entries fall back to defaults. Any I/O error is caught and logged
        /// as a warning, and the config is left as it was.
        /// </summary>
        private static void ResetOutdatedConfig(BepInEx.Configuration.ConfigFile config)
        {
            try
            {
                // With no config object or no file path there is nothing to compare, so the method
                // returns without touching the disk.
                var path = config?.ConfigFilePath;
                if (string.IsNullOrEmpty(path)) return;

                // The revision lives beside the config, e.g. "RollOfTheScout.cfg" gets
                // "RollOfTheScout.cfg.rev"; Trim lets a trailing newline added by hand still
                // match.
                var revisionPath = path + ".rev";
                var currentRevision = File.Exists(revisionPath)
                    ? File.ReadAllText(revisionPath).Trim()
                    : null;

                // First run with no config file: there is nothing to back up, so only the revision
                // is recorded, and the file generated later is not treated as outdated on the next
                // launch.
                if (!File.Exists(path))
                {
                    File.WriteAllText(revisionPath, ConfigRevision);
                    return;
                }

                // A config with no ".rev" file gives a null revision, which never equals the
                // constant, so such a config is always reset.
                if (string.Equals(currentRevision, ConfigRevision, StringComparison.Ordinal))
                    return;

                // The backup name adds ".old-" and a local timestamp in yyyyMMdd-HHmmss form to
                // the config path, so successive resets in different seconds keep separate
                // backups.
                var backupPath = path + ".old-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
                // If the move throws, for example when a backup of that name already exists, the
                // catch below logs it. The revision file is not rewritten, so the reset is tried
                // again on the next launch.
                File.Move(path, backupPath);
                // The config object read the old file when it was made; reloading it from an empty
                // file drops those values, so binding takes the defaults.
                File.WriteAllText(path, string.Empty);
                config.Reload();
                // The revision is written last, after the reset and reload succeed, so a failure
                // at any earlier step leaves the old revision and the check repeats next time.
                File.WriteAllText(revisionPath, ConfigRevision);
                Log.LogWarning("[RollOfTheScout] 配置文件结构已更新，旧配置已备份为 " + Path.GetFileName(backupPath)
                    + "，并将重新生成包含固定中英双语键名 / 注释的默认配置。");
            }
            catch (Exception ex)
            {
                // Every exception is swallowed so that Awake still goes on to ModConfig.Initialize
                // and the patching below.
                Log.LogWarning("[RollOfTheScout] 检查旧配置文件失败（已忽略）：" + ex.Message);
            }
        }

        /// <summary>
        /// Unity entry point. The order is logging, then config reset, then binding, then
        /// components, then patches. The patches come after the components and config they may read
        /// at runtime.
        /// </summary>
        private void Awake()
        {
            // Logger is the BepInEx log source for this plugin; copying it to the static field
            // lets the static members of this class use it.
            Log = Logger;
            // Must run after Log is set, since it logs, and before ModConfig.Initialize binds the
            // settings, so the outdated file is moved aside and its values dropped before any entry
            // is bound.
            ResetOutdatedConfig(Config);
            ModConfig.Initialize(Config);

            // 主持端职业管家
            gameObject.AddComponent<HostClassManager>();

            // 残魂本机侧
            gameObject.AddComponent<RollOfTheScout.Shared.MilesSoulLocal>().Configure(
                msg => Log.LogInfo("[RollOfTheScout] " + msg),
                msg => Log.LogWarning("[RollOfTheScout] " + msg));

            // Patches are applied through this instance, and TryPatch reads it, so it must be
            // created before the first TryPatch call.
            _harmony = new Harmony(Guid);
            HarmonyInstance = _harmony;

            // 篝火

            var campfireLight = AccessTools.Method(typeof(Campfire), "Light_Rpc");
            // AccessTools.Method returns null when no method of that name exists, and TryPatch
            // then logs a skip instead of failing.
            TryPatch("Campfire.Light_Rpc", campfireLight,
                prefix: null, postfix: AccessTools.Method(typeof(CampfireLightPatch), nameof(CampfireLightPatch.Postfix)));

            // 复活箱刷新物品
            var respawnChestSpawnItems = AccessTools.Method(typeof(RespawnChest), "SpawnItems", new Type[] { typeof(System.Collections.Generic.List<Transform>) });
            // This lookup names the exact parameter list, so only the SpawnItems overload taking a
            // List of Transform is hooked.
            TryPatch("RespawnChest.SpawnItems", respawnChestSpawnItems,
                prefix: AccessTools.Method(typeof(RespawnChestPatch), nameof(RespawnChestPatch.Prefix)), postfix: null);

            // 复活继承（确定性通道）
            var revive = ResolveMethod(typeof(Character), "ReviveCharacter", firstParam: typeof(bool));
            // ResolveMethod picks the ReviveCharacter overload whose first parameter is bool. If
            // none has one, it falls back to the first ReviveCharacter found, so the hook still
            // goes on.
            TryPatch("Character.ReviveCharacter (复活继承·确定性通道)", revive,
                prefix: AccessTools.Method(typeof(ReviveCharacterPatch), nameof(ReviveCharacterPatch.Prefix)),
                postfix: AccessTools.Method(typeof(ReviveCharacterPatch), nameof(ReviveCharacterPatch.Postfix)));

            // 「背着尸体 → 松开」状态兜底

            var carryUpdate = AccessTools.Method(typeof(CharacterCarrying), "Update");
            // A postfix on Update runs after every frame's update of each CharacterCarrying, so it
            // sees the carry state the game has just computed.
            TryPatch("CharacterCarrying.Update (背人状态自愈)", carryUpdate,
                prefix: null,
                postfix: AccessTools.Method(typeof(CarryReleaseWatchdogPatch), nameof(CarryReleaseWatchdogPatch.Postfix)));

            // 刺客 / 野人·知识污染 / 死灵法师·魔盒变书
            // 共用同一个 Player.AddItem 入口，由各自的 Prefix 内部判断。
            var addItem = AccessTools.Method(typeof(Player), nameof(Player.AddItem));
            // Player.AddItem ends up with five separate prefixes: these three, plus the
            // band-instrument and gem first-pickup ones registered further down. Each is its own
            // patch on the same target.
            TryPatch("Player.AddItem", addItem,
                prefix: AccessTools.Method(typeof(AssassinPickupPatch), nameof(AssassinPickupPatch.Prefix)),
                postfix: null);
            TryPatch("Player.AddItem (野人·知识污染)", addItem,
                prefix: AccessTools.Method(typeof(SavagePickupPatch), nameof(SavagePickupPatch.Prefix)),
                postfix: null);
            TryPatch("Player.AddItem (死灵法师·骸骨·魔盒变书)", addItem,
                prefix: AccessTools.Method(typeof(NecromancerPickupPatch), nameof(NecromancerPickupPatch.Prefix)),
                postfix: null);

            // 程序员·溢出：体力增加入口(AddExtraStamina)
            var programmerAddStamina = ResolveMethod(typeof(Character), "AddExtraStamina", typeof(float));
            // The third argument is firstParam, so this picks the AddExtraStamina overload that
            // starts with a float.
            TryPatch("Character.AddExtraStamina (程序员·溢出)", programmerAddStamina,
                prefix: AccessTools.Method(typeof(ProgrammerOverflowPatch), nameof(ProgrammerOverflowPatch.Prefix)),
                postfix: null);

            // 潘多拉·魔盒 / 圣人·完美主义 / 挑战者·不屑 / 迈尔斯残魂·封印之力 / 区·分解者 / 太空人(轻飘飘) / 混乱末影人·混乱 / 石像鬼·石化（都需要在物品开始拾取前做决定 → RequestPickup）
            var requestPickup = ResolveItemRequestPickup();
            // When RequestPickup cannot be resolved, one specific warning is logged and all ten
            // pickup prefixes below are skipped together, rather than ten generic skips from
            // TryPatch.
            if (requestPickup == null)
                Log.LogWarning("[RollOfTheScout] 未找到 Item.RequestPickup，潘多拉·拾取效果将不可用。");
            else
            {
                // Ten prefixes are registered on the same RequestPickup method, one per class
                // effect, each through its own TryPatch call so that one failure does not block
                // the others.
                TryPatch("Item.RequestPickup", requestPickup,
                    prefix: AccessTools.Method(typeof(PandoraPickupPatch), nameof(PandoraPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (圣人·完美主义)", requestPickup,
                    prefix: AccessTools.Method(typeof(SaintPickupPatch), nameof(SaintPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (挑战者·不屑)", requestPickup,
                    prefix: AccessTools.Method(typeof(ChallengerDisdainPickupPatch), nameof(ChallengerDisdainPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (迈尔斯残魂·封印之力)", requestPickup,
                    prefix: AccessTools.Method(typeof(MilesPickupPatch), nameof(MilesPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (区·分解者)", requestPickup,
                    prefix: AccessTools.Method(typeof(QuDecomposerPickupPatch), nameof(QuDecomposerPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (太空人·轻飘飘/飞起来)", requestPickup,
                    prefix: AccessTools.Method(typeof(AstronautPickupPatch), nameof(AstronautPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (混乱末影人·混乱)", requestPickup,
                    prefix: AccessTools.Method(typeof(ChaosEndermanPickupPatch), nameof(ChaosEndermanPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (石像鬼·石化)", requestPickup,
                    prefix: AccessTools.Method(typeof(GargoylePickupPatch), nameof(GargoylePickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (炼金术士·等价交换/能量汲取)", requestPickup,
                    prefix: AccessTools.Method(typeof(AlchemistPickupPatch), nameof(AlchemistPickupPatch.Prefix)),
                    postfix: null);
                TryPatch("Item.RequestPickup (捣蛋鬼·拾取变糖)", requestPickup,
                    prefix: AccessTools.Method(typeof(TricksterPickupPatch), nameof(TricksterPickupPatch.Prefix)),
                    postfix: null);
            }

            // 混乱末影人·末影：丢弃清除
            var rpcSetThrownData = AccessTools.Method(typeof(Item), "RPC_SetThrownData");
            // This null check mirrors the RequestPickup case: a missing RPC_SetThrownData gives a
            // feature-specific warning and the drop-clear prefix is not attempted.
            if (rpcSetThrownData == null)
                Log.LogWarning("[RollOfTheScout] 未找到 Item.RPC_SetThrownData，混乱末影人·末影的「丢弃清除」效果将不生效。");
            else
            {
                TryPatch("Item.RPC_SetThrownData (混乱末影人·末影)", rpcSetThrownData,
                    prefix: AccessTools.Method(typeof(ChaosEndermanDropClearPatch), nameof(ChaosEndermanDropClearPatch.Prefix)),
                    postfix: null);
            }

            // 转职
            var itemConsume = ResolveItemConsume();
            // If Item.Consume is missing, all seven eat prefixes below are skipped at once; the
            // warning names the event-based path mentioned in its own text.
            if (itemConsume == null)
                Log.LogWarning("[RollOfTheScout] 未找到 Item.Consume，转职、野人·野性未泯与待皓·模因污染将只依赖 GlobalEvents.OnItemConsumed 兜底通道。");
            else
            {
                // Item.Consume gets seven prefixes in all, from reclassing through the candy
                // effect, each registered separately on the same resolved method.
                TryPatch("Item.Consume", itemConsume,
                    prefix: AccessTools.Method(typeof(ReclassConsumePatch), nameof(ReclassConsumePatch.Prefix)),
                    postfix: null);
                // 野人·野性未泯
                TryPatch("Item.Consume (野人·野性未泯)", itemConsume,
                    prefix: AccessTools.Method(typeof(SavageEatPatch), nameof(SavageEatPatch.Prefix)),
                    postfix: null);
                // 待皓·模因污染
                TryPatch("Item.Consume (待皓·模因污染)", itemConsume,
                    prefix: AccessTools.Method(typeof(MemeConsumePatch), nameof(MemeConsumePatch.Prefix)),
                    postfix: null);
                // 太空人·太空食品安全
                TryPatch("Item.Consume (太空人·太空食品安全)", itemConsume,
                    prefix: AccessTools.Method(typeof(AstronautEatPatch), nameof(AstronautEatPatch.Prefix)),
                    postfix: null);
                // 榔王
                TryPatch("Item.Consume (榔王)", itemConsume,
                    prefix: AccessTools.Method(typeof(LangwangEatPatch), nameof(LangwangEatPatch.Prefix)),
                    postfix: null);
                // 混乱末影人·末影
                TryPatch("Item.Consume (混乱末影人·末影)", itemConsume,
                    prefix: AccessTools.Method(typeof(ChaosEndermanEatPatch), nameof(ChaosEndermanEatPatch.Prefix)),
                    postfix: null);
                // 捣蛋鬼·蛀牙
                TryPatch("Item.Consume (捣蛋鬼·蛀牙)", itemConsume,
                    prefix: AccessTools.Method(typeof(TricksterEatPatch), nameof(TricksterEatPatch.Prefix)),
                    postfix: null);
            }

            // 转职立旗：旗子颜色
            var checkpointSetColor = ResolveMethod(typeof(CheckpointFlag), "SetColor", firstParam: typeof(Vector3));
            // The SetColor overload whose first parameter is a Vector3 is preferred; otherwise
            // ResolveMethod falls back to the first method named SetColor.
            TryPatch("CheckpointFlag.SetColor", checkpointSetColor,
                prefix: null, postfix: AccessTools.Method(typeof(CheckpointFlagPatch), nameof(CheckpointFlagPatch.Postfix)));

            // 表情动作 RPCA_PlayRemove
            var playRemoveRpc = ResolveMethod(typeof(CharacterAnimations), "RPCA_PlayRemove", typeof(string));
            // The emote hook is a postfix on the RPC, so it runs after the game has handled each
            // RPCA_PlayRemove call with its string argument.
            TryPatch("CharacterAnimations.RPCA_PlayRemove", playRemoveRpc,
                prefix: null, postfix: AccessTools.Method(typeof(EmotePatch), nameof(EmotePatch.Postfix)));

            // 挑战者·不屑：拨弄队友
            var rescueCharacterRpc = ResolveMethod(typeof(RescueHook), "RPCA_RescueCharacter", firstParam: typeof(PhotonView));
            // A postfix on the rescue RPC, choosing the overload whose first parameter is a
            // PhotonView.
            TryPatch("RescueHook.RPCA_RescueCharacter (挑战者·不屑)", rescueCharacterRpc,
                prefix: null, postfix: AccessTools.Method(typeof(ChallengerHookPatch), nameof(ChallengerHookPatch.Postfix)));

            // 法师·天灾 的兜底目标解析
            var tornadoPickTarget = ResolveMethod(typeof(Tornado), "PickTarget", null);
            // Passing null for firstParam returns the first method named PickTarget with no check
            // on its parameters. The reflection order of GetMethods is unspecified, so with
            // several overloads the choice is not fixed.
            TryPatch("Tornado.PickTarget (法师·天灾兜底)", tornadoPickTarget,
                prefix: AccessTools.Method(typeof(TornadoPickTargetPatch), nameof(TornadoPickTargetPatch.Prefix)),
                postfix: null);

            // 特级厨师 / 炊事员：烹饪感知
            var finishCookingImpl = ResolveMethod(typeof(ItemCooking), "FinishCookingImpl", null);
            // The prefix runs before FinishCookingImpl, so it sees the item's state before cooking
            // completes.
            TryPatch("ItemCooking.FinishCookingImpl (特级厨师/炊事员·烹饪感知)", finishCookingImpl,
                prefix: AccessTools.Method(typeof(CookingFinishPatch), nameof(CookingFinishPatch.Prefix)),
                postfix: null);

            // 和平主义者：右键改踢人
            var startReaching = ResolveMethod(typeof(CharacterGrabbing), "RPCA_StartReaching", null);
            // The postfix runs after RPCA_StartReaching, so it acts once the game has started the
            // reach.
            TryPatch("CharacterGrabbing.RPCA_StartReaching (和平主义者·右键改踢人)", startReaching,
                prefix: null, postfix: AccessTools.Method(typeof(PacifistReachPatch), nameof(PacifistReachPatch.Postfix)));

            // 自恋狂：防晒喷雾用完
            var reduceUsesRpc = ResolveMethod(typeof(Action_ReduceUses), "ReduceUsesRPC", null);
            // The postfix follows each ReduceUsesRPC call on an Action_ReduceUses; which item is
            // involved is left to the patch.
            TryPatch("Action_ReduceUses.ReduceUsesRPC (自恋狂·防晒喷雾用完)", reduceUsesRpc,
                prefix: null, postfix: AccessTools.Method(typeof(SunscreenUsePatch), nameof(SunscreenUsePatch.Postfix)));

            // 自恋狂·精致：获得防晒状态
            var sunscreenOnApplied = typeof(Peak.Afflictions.Affliction_Sunscreen).GetMethod(
                "OnApplied",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // The same patch class hooks both OnApplied and Stack, so gaining the status and
            // refreshing an existing one both reach it.
            TryPatch("Affliction_Sunscreen.OnApplied (自恋狂·精致·获得防晒状态)", sunscreenOnApplied,
                prefix: null, postfix: AccessTools.Method(typeof(NarcissistSunscreenStatusPatch), nameof(NarcissistSunscreenStatusPatch.OnAppliedPostfix)));
            var sunscreenStack = typeof(Peak.Afflictions.Affliction_Sunscreen).GetMethod(
                "Stack",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            TryPatch("Affliction_Sunscreen.Stack (自恋狂·精致·获得防晒状态·刷新)", sunscreenStack,
                prefix: null, postfix: AccessTools.Method(typeof(NarcissistSunscreenStatusPatch), nameof(NarcissistSunscreenStatusPatch.StackPostfix)));

            // 乐队成员：拾取乐器
            TryPatch("Player.AddItem (乐队成员·乐器)", addItem,
                prefix: AccessTools.Method(typeof(BandPickupPatch), nameof(BandPickupPatch.Prefix)),
                postfix: null);
            // 乐队成员：演奏
            var startTootRpc = ResolveMethod(typeof(BugleSFX), "RPC_StartToot", typeof(int));
            // A postfix on RPC_StartToot, choosing the overload that starts with an int.
            TryPatch("BugleSFX.RPC_StartToot (乐队成员·演奏)", startTootRpc,
                prefix: null, postfix: AccessTools.Method(typeof(BandBuglePatch), nameof(BandBuglePatch.StartTootPostfix)));

            // 迈尔斯残魂·童军的盛情：房主机克隆发射后
            var cloneShootRpc = ResolveMethod(typeof(Peak.Action_CloneSelectedItem), "RPCA_Shoot", typeof(UnityEngine.Vector3));
            // RPCA_Shoot gets two postfixes, a host-side one from the Patches namespace and a
            // local one from Shared, added as separate patches on the same method.
            TryPatch("Action_CloneSelectedItem.RPCA_Shoot (迈尔斯残魂·童军的盛情)", cloneShootRpc,
                prefix: null, postfix: AccessTools.Method(typeof(MilesClonePatch), nameof(MilesClonePatch.Postfix)));
            // 残魂本机：童军的盛情
            TryPatch("Action_CloneSelectedItem.RPCA_Shoot (残魂本机·童军的盛情)", cloneShootRpc,
                prefix: null,
                postfix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalClonePatch), nameof(RollOfTheScout.Shared.MilesLocalClonePatch.Postfix)));
            // 宝石使用：迈尔斯残魂·宝石使用（三件宝石共用基类 AmuletBase.ToggleGem）
            var toggleGem = ResolveMethod(typeof(Peak.AmuletBase), "ToggleGem", null);
            // The prefix runs before and the postfix after ToggleGem on the base class, so both
            // sides of a gem toggle are observed.
            TryPatch("AmuletBase.ToggleGem (迈尔斯残魂·宝石使用)", toggleGem,
                prefix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.ToggleGemPrefix)),
                postfix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.ToggleGemPostfix)));
            // 童军的毅力
            var healingGemRun = ResolveMethod(typeof(Peak.Action_HealingGem), "RunAction", null);
            // RunAction on the healing gem is wrapped by a prefix and a postfix, so the state can
            // be captured before the action and compared after it.
            TryPatch("Action_HealingGem.RunAction (迈尔斯残魂·童军的毅力)", healingGemRun,
                prefix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.HealingGemPrefix)),
                postfix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.HealingGemPostfix)));
            // 童军的进取
            var superJumpRun = ResolveMethod(typeof(Peak.Action_SuperJumpAmulet), "RunAction", null);
            TryPatch("Action_SuperJumpAmulet.RunAction (迈尔斯残魂·童军的进取)", superJumpRun,
                prefix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.SuperJumpAmuletPrefix)),
                postfix: AccessTools.Method(typeof(MilesGemUsePatch), nameof(MilesGemUsePatch.SuperJumpAmuletPostfix)));
            // 残魂本机镜像
            TryPatch("AmuletBase.ToggleGem (残魂本机·宝石使用)", toggleGem,
                prefix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.ToggleGemPrefix)),
                postfix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.ToggleGemPostfix)));
            // These Shared mirrors give each of the three gem targets a second prefix and postfix
            // pair beside the host-side pair registered above.
            TryPatch("Action_HealingGem.RunAction (残魂本机·童军的毅力)", healingGemRun,
                prefix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.HealingGemPrefix)),
                postfix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.HealingGemPostfix)));
            TryPatch("Action_SuperJumpAmulet.RunAction (残魂本机·童军的进取)", superJumpRun,
                prefix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.SuperJumpPrefix)),
                postfix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalGemUsePatch), nameof(RollOfTheScout.Shared.MilesLocalGemUsePatch.SuperJumpPostfix)));

            // 宝石喂食
            var finishCast = ResolveMethod(typeof(Item), "FinishCastSecondary", null);
            // FinishCastSecondary is resolved with a null firstParam, so the first method of that
            // name found is hooked.
            TryPatch("Item.FinishCastSecondary (迈尔斯残魂·宝石喂食)", finishCast,
                prefix: AccessTools.Method(typeof(MilesFeedGemPatch), nameof(MilesFeedGemPatch.Prefix)),
                postfix: AccessTools.Method(typeof(MilesFeedGemPatch), nameof(MilesFeedGemPatch.Postfix)));
            //   残魂本机镜像
            TryPatch("Item.FinishCastSecondary (残魂本机·宝石喂食)", finishCast,
                prefix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalFeedPatch), nameof(RollOfTheScout.Shared.MilesLocalFeedPatch.Prefix)),
                postfix: AccessTools.Method(typeof(RollOfTheScout.Shared.MilesLocalFeedPatch), nameof(RollOfTheScout.Shared.MilesLocalFeedPatch.Postfix)));
            //   宝石喂食意图
            var sendFeedData = ResolveMethod(typeof(Item), "SendFeedDataRPC", typeof(int));
            // A postfix on SendFeedDataRPC, choosing the overload whose first parameter is an int.
            TryPatch("Item.SendFeedDataRPC (迈尔斯残魂·宝石喂食意图)", sendFeedData,
                prefix: null,
                postfix: AccessTools.Method(typeof(MilesFeedStartPatch), nameof(MilesFeedStartPatch.Postfix)));
            //   宝石激活
            var gemActive = ResolveMethod(typeof(Peak.AmuletBase), "RPC_GemActiveChanged", typeof(bool));
            // A postfix on RPC_GemActiveChanged, choosing the overload whose first parameter is a
            // bool.
            TryPatch("AmuletBase.RPC_GemActiveChanged (迈尔斯残魂·宝石激活)", gemActive,
                prefix: null,
                postfix: AccessTools.Method(typeof(MilesGemActivePatch), nameof(MilesGemActivePatch.Postfix)));
            //   宝石首拾
            TryPatch("Player.AddItem (迈尔斯残魂·宝石首拾)", addItem,
                prefix: AccessTools.Method(typeof(MilesAddItemPickupPatch), nameof(MilesAddItemPickupPatch.Prefix)),
                postfix: null);

            // 头顶名字追加职业前缀
            var uiUpdateName = ResolveMethod(typeof(UIPlayerNames), "UpdateName", typeof(int));
            // A postfix on UpdateName, choosing the overload that starts with an int.
            TryPatch("UIPlayerNames.UpdateName (头顶职业前缀)", uiUpdateName,
                prefix: null, postfix: AccessTools.Method(typeof(DisplayNamePatch), nameof(DisplayNamePatch.Postfix)));
            // The callback reads the NamePrefix setting and the manager instance on every call. A
            // prefix therefore appears only while the option is on and a HostClassManager exists;
            // otherwise it returns an empty string.
            PeakOverheadCompat.ThirdPartyOverheadNameCompat.Initialize(
                actor => ModConfig.General.NamePrefix.Value && HostClassManager.Instance != null
                    ? HostClassManager.Instance.GetLocalClassNameByActor(actor)
                    : string.Empty,
                msg => Log.LogWarning(msg));

            Log.LogInfo("[RollOfTheScout] 已加载。仅主机（房主）需要安装本模组。");
        }

        /// <summary>
        /// 解析目标方法：在名字相匹配的候选中，优先第一个参数类型匹配 firstParam 的那一个；
        /// 若指定 firstParam 但无匹配签名，则返回第一个匹配名字的方法；若无任何候选，返回 null。
        /// </summary>
        private static MethodInfo ResolveMethod(Type type, string name, Type firstParam)
        {
            // Both instance and static methods of any visibility are searched, so private RPC
            // handlers can be found by name.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo fallback = null;
            // For example, with firstParam bool and overloads (int) then (bool, int), the first
            // sets fallback and the second is returned. If only (int) existed, the fallback (int)
            // would be returned.
            foreach (var m in type.GetMethods(flags))
            {
                // Only exact, case-sensitive name matches are considered.
                if (m.Name != name) continue;
                // With no firstParam, the first method found with that name is returned
                // immediately, whatever its parameters.
                if (firstParam == null) return m;
                var ps = m.GetParameters();
                if (ps.Length >= 1 && ps[0].ParameterType == firstParam) return m;
                // Only the first name match is kept as the fallback; later non-matching overloads
                // do not replace it.
                if (fallback == null) fallback = m;
            }
            // The result is null only when no method of that name exists, which TryPatch reports
            // as a skipped patch.
            return fallback;
        }

        /// <summary>查找 Item.Consume（优先第一个参数为 int 的重载）。</summary>
        private static MethodInfo ResolveItemConsume()
        {
            // Same search as ResolveMethod with firstParam int, written out for Item.Consume.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo fallback = null;
            foreach (var m in typeof(Item).GetMethods(flags))
            {
                if (m.Name != "Consume") continue;
                var ps = m.GetParameters();
                // An overload with no parameters can only become the fallback, since it has no
                // first parameter to compare.
                if (ps.Length >= 1 && ps[0].ParameterType == typeof(int)) return m;
                if (fallback == null) fallback = m;
            }
            return fallback;
        }

        /// <summary>
        /// 查找 Item.RequestPickup（优先第一个参数为 Photon.Pun.PhotonView 的重载）。
        /// 返回 null = 未来版本中改了/换名，相关拾取补丁将被「跳过」但模组整体仍能运行。
        /// </summary>
        private static MethodInfo ResolveItemRequestPickup()
        {
            // Same search pattern, preferring an overload that starts with a PhotonView.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo fallback = null;
            foreach (var m in typeof(Item).GetMethods(flags))
            {
                if (m.Name != "RequestPickup") continue;
                var ps = m.GetParameters();
                // The type is compared exactly, so a parameter whose type derives from PhotonView
                // does not count as a match.
                if (ps.Length >= 1 && ps[0].ParameterType == typeof(PhotonView)) return m;
                if (fallback == null) fallback = m;
            }
            return fallback;
        }

        /// <summary>
        /// 单个补丁独立容错：目标方法不存在 / 版本不兼容 / 签名变化等都不阻止整个模组加载。
        /// </summary>
        private void TryPatch(string label, MethodBase target, MethodInfo prefix = null, MethodInfo postfix = null)
        {
            // A null target comes from a failed lookup, so a warning is logged and Harmony is
            // never called.
            if (target == null)
            {
                Log.LogWarning($"[RollOfTheScout] 未找到目标方法，跳过补丁：{label}（游戏版本可能不兼容）");
                return;
            }
            try
            {
                // Any exception thrown while applying this patch is caught below, so the remaining
                // TryPatch calls in Awake still run.
                _harmony.Patch(
                    target,
                    prefix: prefix != null ? new HarmonyMethod(prefix) : null,
                    postfix: postfix != null ? new HarmonyMethod(postfix) : null);
                Log.LogInfo($"[RollOfTheScout] 补丁成功：{label}");
            }
            catch (Exception ex)
            {
                // The failure is logged as an error with the exception message only, and Awake
                // carries on with the next patch.
                Log.LogError($"[RollOfTheScout] 补丁失败：{label} → {ex.Message}");
            }
        }
    }
}
