/*
 * Holds the tunable values for three player roles as BepInEx ConfigEntry properties nested in
 * ModConfig, and binds two of those sets to a ConfigFile. Each Initialize passes a section, a key,
 * a default and a description to ModConfig.BindL, then stores the returned entry in a property
 * with a private setter, so only the owning class can replace it. Each property starts as null!
 * and stays null until it is assigned. For BandConfig and MilesSoulConfig, Initialize must
 * therefore run with the plugin's ConfigFile before any code reads .Value. Fractional amounts
 * follow the scale the descriptions state, where 1 equals 100 points.
 */
using BepInEx;
using BepInEx.Configuration;

namespace RollOfTheScout
{
    public static partial class ModConfig
    {
        public partial class BandConfig
        {
            // 乐器检测
            public ConfigEntry<int> InstrumentBugleWeight { get; private set; } = null!;
            public ConfigEntry<int> InstrumentScoutmasterWeight { get; private set; } = null!;
            public ConfigEntry<int> InstrumentMagicWeight { get; private set; } = null!;
            /// <summary>
            /// This holds prefab names separated by commas. A space is part of a name, so
            /// "Bugle_Scoutmaster Variant" is one entry.
            /// </summary>
            public ConfigEntry<string> InstrumentBlacklist { get; private set; } = null!;
            /// <summary>
            /// This is the period of the carried-instrument scan, and the description says 0 turns
            /// the scan off. The three ExtraStamina entries below are paid once per matching
            /// instrument per scan. With defaults, two bugles and one horn give 2 × 0.025 + 0.05 =
            /// 0.10.
            /// </summary>
            public ConfigEntry<float> InstrumentIntervalSeconds { get; private set; } = null!;
            public ConfigEntry<float> BugleExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> ScoutmasterExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> MagicExtraStamina { get; private set; } = null!;

            // 演奏
            public ConfigEntry<float> BlowRadius { get; private set; } = null!;
            public ConfigEntry<float> BlowExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> BlowCooldown { get; private set; } = null!;
            public ConfigEntry<float> HornSelfExtraStamina { get; private set; } = null!;
            /// <summary>
            /// This works together with DrowsyPerBlows. The count is shared across all three
            /// instruments. With defaults, twelve blows of any mix apply drowsiness three times,
            /// for a total of 3 × 0.05 = 0.15.
            /// </summary>
            public ConfigEntry<int> DrowsyEveryBlows { get; private set; } = null!;
            public ConfigEntry<float> DrowsyPerBlows { get; private set; } = null!;

            // 乐队
            public ConfigEntry<float> GroupIntervalSeconds { get; private set; } = null!;
            public ConfigEntry<float> GroupRadius { get; private set; } = null!;
            public ConfigEntry<float> GroupExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> GroupClearDrowsy { get; private set; } = null!;
            public ConfigEntry<float> GroupRadiusBonus { get; private set; } = null!;
            /// <summary>
            /// This caps the summed GroupRadiusBonus. At 5 m per member, four nearby members reach
            /// the 20 m cap and a fifth adds nothing, so by default the blow radius tops out at 15
            /// + 20 = 35 m.
            /// </summary>
            public ConfigEntry<float> GroupRadiusBonusCap { get; private set; } = null!;

            // 激励
            public ConfigEntry<bool> TransferEnabled { get; private set; } = null!;
            public ConfigEntry<string> TransferItems { get; private set; } = null!;
            public ConfigEntry<float> TransferRadius { get; private set; } = null!;
            public ConfigEntry<float> TransferIntervalSeconds { get; private set; } = null!;
            /// <summary>
            /// The condition must hold on this many consecutive checks before any chance roll
            /// happens. With defaults, a player needs about 2 × 30 = 60 s within 5 m of a band
            /// member while carrying a TransferItems entry. After that, each further check rolls
            /// 10%.
            /// </summary>
            public ConfigEntry<int> TransferStreakRequired { get; private set; } = null!;
            public ConfigEntry<float> TransferChance { get; private set; } = null!;

            // 体弱
            public ConfigEntry<float> FrailInitCurse { get; private set; } = null!;

            /// <summary>
            /// Binds every band setting under the single section "乐队成员". BepInEx identifies a saved
            /// setting by its section plus key, so editing either string leaves the old value
            /// orphaned in the file and the entry falls back to its default.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = ModConfig.BindL(config, "乐队成员", "启用职业", true,
                    "是否启用「乐队成员」职业。");
                // Per the descriptions, 0 here means no upper limit, and MinPlayers is filled
                // first during random assignment.
                MaxPlayers = ModConfig.BindL(config, "乐队成员", "最大人数", 5,
                    "本局最多分配多少名乐队成员。0 = 不限制。默认 5。");
                MinPlayers = ModConfig.BindL(config, "乐队成员", "最小人数", 0,
                    "本局至少分配多少名乐队成员（用于随机分配时优先补齐）。默认 0。");
                Weight = ModConfig.BindL(config, "乐队成员", "抽取权重", 5,
                    "随机分配时「乐队成员」被抽中的权重。默认 5。");

                InstrumentNoChangeWeight = ModConfig.BindL(config, "乐队成员", "乐器-不变权重", 50,
                    "【乐器】拾取物品时「保持不变」的权重（默认 50）。");
                InstrumentBugleWeight = ModConfig.BindL(config, "乐队成员", "乐器-小号权重", 30,
                    "【乐器】拾取物品时「变成小号 Bugle」的权重（默认 30）。");
                InstrumentScoutmasterWeight = ModConfig.BindL(config, "乐队成员", "乐器-号角权重", 10,
                    "【乐器】拾取物品时「变成童军领队的号角 Bugle_Scoutmaster Variant」的权重（默认 10）。");
                InstrumentMagicWeight = ModConfig.BindL(config, "乐队成员", "乐器-友谊喇叭权重", 10,
                    "【乐器】拾取物品时「变成友谊喇叭 Bugle_Magic」的权重（默认 10）。");
                // The default list includes the three instruments themselves, so a picked-up
                // instrument is never re-rolled into another one. It shares eight names with the
                // MilesSoul SpecialItems default. It differs only by the three instruments here
                // and by Backpack and Fannypack there.
                InstrumentBlacklist = ModConfig.BindL(config, "乐队成员", "乐器-黑名单",
                    "Mushroom Glow,Bugle,Bugle_Scoutmaster Variant,Bugle_Magic,Flare,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor,Strange Gem",
                    "【乐器】拾取替换黑名单（英文逗号分隔的预制体名）：命中的物品永不被替换为乐器。\n默认排除诡异菇、三种乐器本体、信号棒与 5 件童军护符。");
                InstrumentIntervalSeconds = ModConfig.BindL(config, "乐队成员", "乐器-检测间隔", 30f,
                    "【乐器】每隔多少秒扫描一次自身 3 个物品栏中身背的乐器（秒）。默认 30。设为 0 关闭。");
                BugleExtraStamina = ModConfig.BindL(config, "乐队成员", "乐器-小号额外体力", 0.025f,
                    "【乐器】每检测到时身上有 1 个小号 Bugle 增加的额外体力（0.025 = 2.5 点）。默认 0.025。");
                ScoutmasterExtraStamina = ModConfig.BindL(config, "乐队成员", "乐器-号角额外体力", 0.05f,
                    "【乐器】每检测到时身上有 1 个童军领队的号角 Bugle_Scoutmaster Variant 增加的额外体力（0.05 = 5 点）。默认 0.05。");
                MagicExtraStamina = ModConfig.BindL(config, "乐队成员", "乐器-友谊喇叭额外体力", 0.05f,
                    "【乐器】每检测到时身上有 1 个友谊喇叭 Bugle_Magic 增加的额外体力（0.05 = 5 点）。默认 0.05。");

                BlowRadius = ModConfig.BindL(config, "乐队成员", "演奏-单次半径", 15f,
                    "【演奏】单次吹响时作用半径（米，不含自身）。默认 15。");
                BlowExtraStamina = ModConfig.BindL(config, "乐队成员", "演奏-单次额外体力", 0.025f,
                    "【演奏】每次吹响为半径内其他玩家增加的额外体力（0.025 = 2.5 点）。默认 0.025。设为 0 关闭。");
                // Per its description, blows closer together than this window count as one effect,
                // and 0 disables the deduplication.
                BlowCooldown = ModConfig.BindL(config, "乐队成员", "演奏-冷却", 1f,
                    "【演奏】小号单次吹响效果的冷却 / 去重窗口（秒）。默认 1。设为 0 关闭去重。");
                HornSelfExtraStamina = ModConfig.BindL(config, "乐队成员", "演奏-号角自身额外体力", 0.025f,
                    "【演奏】吹响「童军领队的号角 Bugle_Scoutmaster Variant」时为自身增加的额外体力（0.025 = 2.5 点）。默认 0.025。设为 0 关闭。");
                // At 0 no drowsiness is applied, however many blows accumulate.
                DrowsyEveryBlows = ModConfig.BindL(config, "乐队成员", "演奏-困倦每当吹响次数", 4,
                    "【演奏】每累计吹响多少次（小号 / 号角 / 友谊喇叭合计）为自身施加一次困倦。默认 4。设为 0 关闭。");
                DrowsyPerBlows = ModConfig.BindL(config, "乐队成员", "演奏-困倦量", 0.05f,
                    "【演奏】每累计吹响「演奏-困倦每当吹响次数」次为自身增加的困倦（0.05 = 5 点）。默认 0.05。");

                GroupIntervalSeconds = ModConfig.BindL(config, "乐队成员", "乐队-间隔", 30f,
                    "【乐队】每隔多少秒按附近其他乐队成员数量结算一次（秒）。默认 30。设为 0 关闭。");
                GroupRadius = ModConfig.BindL(config, "乐队成员", "乐队-半径", 15f,
                    "【乐队】扫描附近其他乐队成员的距离（米）。默认 15。");
                GroupExtraStamina = ModConfig.BindL(config, "乐队成员", "乐队-额外体力", 0.05f,
                    "【乐队】每有 1 名附近的其他乐队成员增加的额外体力（0.05 = 5 点）。默认 0.05。");
                GroupClearDrowsy = ModConfig.BindL(config, "乐队成员", "乐队-清除困倦", 0.3f,
                    "【乐队】每有 1 名附近的其他乐队成员清除的困倦（0.30 = 30 点）。默认 0.30。");
                GroupRadiusBonus = ModConfig.BindL(config, "乐队成员", "乐队-半径加成", 5f,
                    "【乐队】每有 1 名附近的其他乐队成员为【演奏】半径增加的米数。默认 5。");
                GroupRadiusBonusCap = ModConfig.BindL(config, "乐队成员", "乐队-半径加成上限", 20f,
                    "【乐队】【演奏】半径加成的上限（米）。默认 20。");

                TransferEnabled = ModConfig.BindL(config, "乐队成员", "转职-启用", true,
                    "是否启用【乐队】的补充效果「长期在乐队成员身边身背乐器的玩家有概率转职为乐队成员」。");
                // These defaults are the same three prefab names the pickup roll can produce, so
                // instruments gained from the band's own pickup effect also satisfy the condition.
                // A single matching slot out of three is enough.
                TransferItems = ModConfig.BindL(config, "乐队成员", "转职-物品",
                    "Bugle,Bugle_Scoutmaster Variant,Bugle_Magic",
                    "【乐队】触发转职判定所需的「乐器」预制体名（英文逗号分隔）：\n玩家 3 个物品栏中至少有 1 格是其中任意一件，才算满足条件。\n默认小号 Bugle、童军领队的号角 Bugle_Scoutmaster Variant、友谊喇叭 Bugle_Magic。");
                TransferRadius = ModConfig.BindL(config, "乐队成员", "转职-半径", 5f,
                    "【乐队】判定「附近存在乐队成员」的距离（米）。默认 5。");
                TransferIntervalSeconds = ModConfig.BindL(config, "乐队成员", "转职-检测间隔", 30f,
                    "【乐队】补充效果的检测间隔（秒）。默认 30。设为 0 关闭本效果。");
                TransferStreakRequired = ModConfig.BindL(config, "乐队成员", "转职-连续次数", 2,
                    "【乐队】连续检测到多少次满足条件后才进入「概率转职判定」。\n默认 2（即需连续满足约 2 × 转职-检测间隔 秒），未连续满足时不做任何判定，以节省性能。");
                // Per its description, a conversion triggered this way does not consume the
                // player's transfer count and ignores MaxPlayers. A band can therefore grow past
                // its configured limit.
                TransferChance = ModConfig.BindL(config, "乐队成员", "转职-概率", 0.10f,
                    "【乐队】满足条件后每「转职-检测间隔」秒判定一次、立即转职为乐队成员的概率（0.10 = 10%）。默认 0.10。\n该转职由被动效果触发，不消耗也不受「转职-次数」限制，并会绕过「最大人数」限制。");

                FrailInitCurse = ModConfig.BindL(config, "乐队成员", "体弱-初始诅咒", 0.2f,
                    "【体弱】开局初始自带的诅咒值（0.20 = 20 点）。默认 0.20。设为 0 关闭。\n与领袖「宿命」等初始诅咒同套机制（绝对赋值 + 反复校正），中途加入者复活到位后幂等补齐。");
            }
        }

        /// <summary>
        /// Holds the settings for the 残魂 role, all bound under one section. Unlike the other two
        /// classes here, it is not partial, and its Initialize assigns every property it declares.
        /// </summary>
        public class MilesSoulConfig
        {
            public ConfigEntry<bool> Enabled { get; private set; } = null!;
            public ConfigEntry<int> MaxPlayers { get; private set; } = null!;
            public ConfigEntry<int> MinPlayers { get; private set; } = null!;
            public ConfigEntry<int> Weight { get; private set; } = null!;
            /// <summary>
            /// Like FrailInitCurse, this is a target level that is reasserted rather than added. A
            /// player who joins midway is topped up to the same value once respawned.
            /// </summary>
            public ConfigEntry<float> InitCurse { get; private set; } = null!;
            /// <summary>
            /// With protection on, CurseCheckInterval sets how long an outside reduction can last
            /// before the recorded value is restored. By default that is about one second. The
            /// role's own effects and the named purification are exempt.
            /// </summary>
            public ConfigEntry<bool> CurseProtectEnabled { get; private set; } = null!;
            public ConfigEntry<float> CurseCheckInterval { get; private set; } = null!;
            public ConfigEntry<bool> PandoraImmune { get; private set; } = null!;
            /// <summary>
            /// This only blocks new assignments after the first stage. Players who already hold the
            /// role keep it.
            /// </summary>
            public ConfigEntry<bool> BeachOnly { get; private set; } = null!;
            /// <summary>
            /// Curse is added at each new stage except Peak and Void. From the default 0.15 start,
            /// three qualifying stage entries raise it to 0.15 + 3 × 0.05 = 0.30.
            /// </summary>
            public ConfigEntry<float> CursePerLevel { get; private set; } = null!;
            /// <summary>
            /// Uses of all four gems count together toward one spawn threshold. With the default
            /// 13, the 13th and 26th uses each spawn one scoutmaster at least 30 m away, who chases
            /// for 30 s. A Healing gem fed to a downed player is not counted while
            /// RuleZeroHealAssist is on.
            /// </summary>
            public ConfigEntry<int> GemUsesPerScoutmaster { get; private set; } = null!;
            public ConfigEntry<float> ScoutmasterSpawnDistance { get; private set; } = null!;
            public ConfigEntry<float> ScoutmasterChaseTime { get; private set; } = null!;
            public ConfigEntry<bool> SealEnabled { get; private set; } = null!;
            public ConfigEntry<string> SpecialItems { get; private set; } = null!;
            /// <summary>
            /// The description explains that gem use on a client is a local action the host cannot
            /// observe. For clients, a jump in petrification while a gem is held therefore counts
            /// as one use. A value of 0 or below closes this detection path entirely.
            /// </summary>
            public ConfigEntry<float> RemoteGemPetrifyThreshold { get; private set; } = null!;
            public ConfigEntry<float> RemoteGemCheckInterval { get; private set; } = null!;
            /// <summary>
            /// The cooldown is tracked per player and per individual gem. Switching to a different
            /// gem is not blocked. Reliable RPCs, feeding and the heuristic all pass through this
            /// one limit.
            /// </summary>
            public ConfigEntry<float> RemoteGemUseCooldown { get; private set; } = null!;
            public ConfigEntry<float> HealingPetrify { get; private set; } = null!;
            public ConfigEntry<float> HealingHunger { get; private set; } = null!;
            /// <summary>
            /// Each FirstCurse value applies once per round, on the first pickup of that gem.
            /// Collecting all four gems at defaults removes 4 × 0.05 = 0.20 curse, then PowerCurse
            /// removes 0.10 more, for 0.30 in total.
            /// </summary>
            public ConfigEntry<float> HealingFirstCurse { get; private set; } = null!;
            public ConfigEntry<float> SuperJumpPetrify { get; private set; } = null!;
            public ConfigEntry<float> SuperJumpHunger { get; private set; } = null!;
            public ConfigEntry<float> SuperJumpExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> SuperJumpFirstCurse { get; private set; } = null!;
            public ConfigEntry<float> ClonePetrify { get; private set; } = null!;
            public ConfigEntry<float> CloneHunger { get; private set; } = null!;
            /// <summary>
            /// Clone rewards apply only when a use actually duplicated an item, per the
            /// description. A use that copies nothing grants none of the three Clone amounts.
            /// </summary>
            public ConfigEntry<float> CloneExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> CloneFirstCurse { get; private set; } = null!;
            public ConfigEntry<float> AmbitionPetrify { get; private set; } = null!;
            public ConfigEntry<float> AmbitionHunger { get; private set; } = null!;
            public ConfigEntry<float> AmbitionExtraStamina { get; private set; } = null!;
            public ConfigEntry<float> AmbitionFirstCurse { get; private set; } = null!;
            /// <summary>
            /// This pays out only after all four gem types have been picked up. It also clears
            /// every negative status except curse, including petrification.
            /// </summary>
            public ConfigEntry<float> PowerCurse { get; private set; } = null!;
            // 零号守则
            public ConfigEntry<bool> RuleZeroHealAssist { get; private set; } = null!;
            public ConfigEntry<float> RuleZeroHealAssistExtraStamina { get; private set; } = null!;
            public ConfigEntry<string> RuleZeroInvincibleItem { get; private set; } = null!;
            /// <summary>
            /// This cooldown limits how often "someone goes down, then invincibility and teleport
            /// to them" can fire. The default 10 s means several players downed within that window
            /// trigger it once. A value of 0 removes the cooldown.
            /// </summary>
            public ConfigEntry<float> RuleZeroTeleportCooldown { get; private set; } = null!;
            public ConfigEntry<float> RuleZeroDeathInjury { get; private set; } = null!;
            public ConfigEntry<float> RuleZeroNearbyInterval { get; private set; } = null!;
            public ConfigEntry<float> RuleZeroNearbyRadius { get; private set; } = null!;
            /// <summary>
            /// This is paid per other player found in RuleZeroNearbyRadius on each
            /// RuleZeroNearbyInterval tick. For example, three others give 3 × 0.05 = 0.15.
            /// </summary>
            public ConfigEntry<float> RuleZeroNearbyStamina { get; private set; } = null!;
            // 封印解放
            public ConfigEntry<bool> SealReleaseEnabled { get; private set; } = null!;
            /// <summary>
            /// This goes to every player present when the seal is released. The default 1 grants a
            /// full 100 points each, alongside clearing all negative statuses, curse included.
            /// </summary>
            public ConfigEntry<float> SealReleaseExtraStamina { get; private set; } = null!;

            /// <summary>
            /// Binds every setting under the section "残魂". As with the band settings, changing a
            /// section or key string detaches the previously saved value. The "//" grouping
            /// comments here mirror the field groups above.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                // 职业
                Enabled = ModConfig.BindL(config, "残魂", "启用职业", true, "是否启用「领队·迈尔斯残魂」职业。");
                MaxPlayers = ModConfig.BindL(config, "残魂", "最大人数", 1, "本局最多分配多少名迈尔斯残魂。0 = 不限制。默认 1。");
                MinPlayers = ModConfig.BindL(config, "残魂", "最小人数", 0, "本局至少分配多少名迈尔斯残魂（用于随机分配时优先补齐）。默认 0。");
                Weight = ModConfig.BindL(config, "残魂", "抽取权重", 5, "随机分配时「迈尔斯残魂」被抽中的权重。默认 5。");

                InitCurse = ModConfig.BindL(config, "残魂", "受诅残魂-初始诅咒", 0.15f,
                    "【受诅残魂】开局初始自带的诅咒值（0.15 = 15 点）。默认 0.15。设为 0 关闭。\n与领袖「宿命」等初始诅咒同套机制（绝对赋值 + 反复校正），中途加入者复活到位后幂等补齐。");
                CurseProtectEnabled = ModConfig.BindL(config, "残魂", "受诅残魂-保护启用", true,
                    "【受诅残魂】是否启用诅咒保护：除「自身职业效果」与「法师·魔法卷轴·净化」以外，\n任何方式降低自身诅咒都会被强制恢复到「最新记录值」。默认 true。");
                CurseCheckInterval = ModConfig.BindL(config, "残魂", "受诅残魂-检测间隔", 1f,
                    "【受诅残魂】每隔多少秒检测一次自身诅咒是否被外部降低（秒）。默认 1。");
                PandoraImmune = ModConfig.BindL(config, "残魂", "受诅残魂-免疫潘多拉", true,
                    "【受诅残魂】是否免疫潘多拉之子的【潘多拉】效果（不被施加潘多拉魔盒）。默认 true。\n与圣人【超然物外】共用潘多拉入口守卫。");
                BeachOnly = ModConfig.BindL(config, "残魂", "受诅残魂-仅海滩可成为", true,
                    "【受诅残魂】是否限制「只有第一关海滩（Shore 生物群系）才能成为本职业」：\n点燃海滩篝火进入第二关（雨林 / 森蕈等）之后，**新的中途加入玩家**与**在场玩家转职**都无法再成为残魂\n（已经分配到的残魂不受影响，只是不再新增）。默认 true。");

                CursePerLevel = ModConfig.BindL(config, "残魂", "众魂阻挠-每层诅咒", 0.05f,
                    "【众魂阻挠】每次进入新关卡时自身增加的诅咒（0.05 = 5 点）。默认 0.05。\n进入「顶峰（Peak 生物群系）」与「天底（Void 生物群系）」时不再增加。");
                GemUsesPerScoutmaster = ModConfig.BindL(config, "残魂", "众魂阻挠-触发次数", 13,
                    "【众魂阻挠】每累计使用多少次童军宝石道具（毅力 / 进取 / 盛情 / 野心合计），\n在自身半径外生成 1 名童军领队。默认 13。设为 0 关闭。");
                ScoutmasterSpawnDistance = ModConfig.BindL(config, "残魂", "众魂阻挠-生成距离", 30f,
                    "【众魂阻挠】童军领队的生成距离：在自身「该距离之外」随机方向生成（米）。默认 30。");
                ScoutmasterChaseTime = ModConfig.BindL(config, "残魂", "众魂阻挠-追击时间", 30f,
                    "【众魂阻挠】童军领队生成后强制追击的时间（秒），超时后恢复原版 AI。默认 30。");

                SealEnabled = ModConfig.BindL(config, "残魂", "封印之力-启用", true,
                    "【封印之力】总开关。开启后除「特殊物品」外的任何物品被拾取都会直接消失。默认 true。");
                SpecialItems = ModConfig.BindL(config, "残魂", "封印之力-特殊物品",
                    "Mushroom Glow,Flare,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor,Strange Gem,Backpack,Fannypack",
                    "【封印之力】特殊物品白名单（英文逗号分隔的预制体名）：这些物品仍可正常拾取。\n默认 = 诡异菇、信号棒、童军的毅力 / 进取 / 盛情 / 野心 / 荣耀、奇怪水晶、背包、滑稽背包。");
                RemoteGemPetrifyThreshold = ModConfig.BindL(config, "残魂", "封印之力-客机判定阈值", 2.5f,
                    "【封印之力】客机玩家「使用童军宝石道具」的判定阈值（点）。\n原因：童军宝石的直接使用是使用者客户端的**本地动作**、不广播 RPC，主机无法直接感知。\n因此对客机改用启发式：玩家**手执童军宝石道具**（`CharacterData.currentItem`）时，\n其石化值**一次性增加 ≥ 本阈值**即视为「使用了一次该宝石」。默认 2.5：\n熔炉 / 雾沼特殊石头每接触一次恰好 +2.5（不触发），而宝石每次使用的石化增量大于 2.5（触发）。\n设为 0 或负数关闭该客机判定通道（此时客机使用宝石将不被感知）。");
                RemoteGemCheckInterval = ModConfig.BindL(config, "残魂", "封印之力-客机判定间隔", 0.5f,
                    "【封印之力】客机「手执宝石 + 石化增加」启发式判定的轮询间隔（秒）。默认 0.5。");
                RemoteGemUseCooldown = ModConfig.BindL(config, "残魂", "封印之力-客机判定冷却", 1.5f,
                    "【封印之力】未安装主模组或新版附属模组的客机，四种童军宝石效果的触发冷却（秒）。\n同一玩家的**同一件**宝石在冷却内使用不会触发对应职业效果（含减石化等），\n可靠 RPC、喂食与石化启发式统一经过该限制；换用另一件宝石不受影响。默认 1.5。");

                HealingPetrify = ModConfig.BindL(config, "残魂", "毅力-石化", 0.1f,
                    "【童军的毅力 Amulet_Healing】每次使用后立即降低的石化（0.10 = 10 点）。默认 0.10。");
                HealingHunger = ModConfig.BindL(config, "残魂", "毅力-饥饿", 0.1f,
                    "【童军的毅力】每次使用后立即降低的饥饿（0.10 = 10 点）。默认 0.10。");
                HealingFirstCurse = ModConfig.BindL(config, "残魂", "毅力-首拾诅咒", 0.05f,
                    "【童军的毅力】本局第一次拾取时降低的诅咒（0.05 = 5 点）。默认 0.05。");

                SuperJumpPetrify = ModConfig.BindL(config, "残魂", "进取-石化", 0.05f,
                    "【童军的进取 Amulet_SuperJump】每次使用后立即降低的石化（0.05 = 5 点）。默认 0.05。");
                SuperJumpHunger = ModConfig.BindL(config, "残魂", "进取-饥饿", 0.05f,
                    "【童军的进取】每次使用后立即降低的饥饿（0.05 = 5 点）。默认 0.05。");
                SuperJumpExtraStamina = ModConfig.BindL(config, "残魂", "进取-额外体力", 0.05f,
                    "【童军的进取】每次使用后立即增加的额外体力（0.05 = 5 点）。默认 0.05。设为 0 关闭。");
                SuperJumpFirstCurse = ModConfig.BindL(config, "残魂", "进取-首拾诅咒", 0.05f,
                    "【童军的进取】本局第一次拾取时降低的诅咒（0.05 = 5 点）。默认 0.05。");

                ClonePetrify = ModConfig.BindL(config, "残魂", "盛情-石化", 0.20f,
                    "【童军的盛情 Amulet_Clone】每次「使用且成功复制了物品」后立即降低的石化（0.20 = 20 点）。默认 0.20。");
                CloneHunger = ModConfig.BindL(config, "残魂", "盛情-饥饿", 0.10f,
                    "【童军的盛情】每次「使用且成功复制了物品」后立即降低的饥饿（0.10 = 10 点）。默认 0.10。");
                CloneExtraStamina = ModConfig.BindL(config, "残魂", "盛情-额外体力", 0.20f,
                    "【童军的盛情】每次「使用且成功复制了物品」后立即增加的额外体力（0.20 = 20 点）。默认 0.20。设为 0 关闭。");
                CloneFirstCurse = ModConfig.BindL(config, "残魂", "盛情-首拾诅咒", 0.05f,
                    "【童军的盛情】本局第一次拾取时降低的诅咒（0.05 = 5 点）。默认 0.05。");

                AmbitionPetrify = ModConfig.BindL(config, "残魂", "野心-石化", 0.25f,
                    "【童军的野心 Amulet_InfiniteStamina】每次使用后立即降低的石化（0.25 = 25 点）。默认 0.25。");
                AmbitionHunger = ModConfig.BindL(config, "残魂", "野心-饥饿", 0.10f,
                    "【童军的野心】每次使用后立即降低的饥饿（0.10 = 10 点）。默认 0.10。");
                AmbitionExtraStamina = ModConfig.BindL(config, "残魂", "野心-额外体力", 0.25f,
                    "【童军的野心】每次使用后立即增加的额外体力（0.25 = 25 点）。默认 0.25。");
                AmbitionFirstCurse = ModConfig.BindL(config, "残魂", "野心-首拾诅咒", 0.05f,
                    "【童军的野心】本局第一次拾取时降低的诅咒（0.05 = 5 点）。默认 0.05。");

                PowerCurse = ModConfig.BindL(config, "残魂", "童军力量-诅咒", 0.10f,
                    "【童军的力量】四种童军宝石道具都拾取过后，额外降低的诅咒（0.10 = 10 点），\n并清除「诅咒以外」的所有负面状态（包括石化）。默认 0.10。");

                // 零号守则
                RuleZeroHealAssist = ModConfig.BindL(config, "残魂", "零号守则-毅力助人", true,
                    "【零号守则】**把童军的毅力喂给「昏迷（倒地未死亡）」的其他玩家**时：\n本次使用给自身追加的石化**等量清除**（净变化为 0），且该次使用不计入【众魂阻挠】的次数累计。\n注意区分三种情形（只有毅力分情形）：自用 = 封印之力（−10 石化 / −10 饥饿）；\n喂给未昏迷的其他玩家 = 无任何职业效果（原版涨多少石化就是多少，仍计入次数）；喂给昏迷玩家 = 本项。默认 true。");
                RuleZeroHealAssistExtraStamina = ModConfig.BindL(config, "残魂", "零号守则-额外体力", 0.3f,
                    "【零号守则】把毅力喂给「昏迷（倒地未死亡）」玩家时，除了等量清除本次追加的石化，\n还为自己增加的额外体力（0.30 = 30 点）。默认 0.30。设为 0 关闭。");
                RuleZeroInvincibleItem = ModConfig.BindL(config, "残魂", "零号守则-无敌物品", "FortifiedMilk",
                    "【零号守则】有人进入昏迷时为自己施加的无敌效果物品（默认奶白金 FortifiedMilk）。\n留空则不施加无敌效果（仅传送）。");
                RuleZeroTeleportCooldown = ModConfig.BindL(config, "残魂", "零号守则-传送冷却", 10f,
                    "【零号守则】「昏迷 → 无敌 + 传送到昏迷者处」的触发冷却（秒）。默认 10。设为 0 关闭冷却。");
                RuleZeroDeathInjury = ModConfig.BindL(config, "残魂", "零号守则-死亡损伤", 0.1f,
                    "【零号守则】每有 1 名玩家死亡时，自身增加的损伤（0.10 = 10 点）。默认 0.10。");
                RuleZeroNearbyInterval = ModConfig.BindL(config, "残魂", "零号守则-附近玩家-间隔", 30f,
                    "【零号守则】每隔多少秒检测一次自身周围「半径」内的人数（秒）。默认 30。设为 0 关闭。");
                RuleZeroNearbyRadius = ModConfig.BindL(config, "残魂", "零号守则-附近玩家-半径", 30f,
                    "【零号守则】上述检测的半径（米）。默认 30。");
                RuleZeroNearbyStamina = ModConfig.BindL(config, "残魂", "零号守则-附近玩家-额外体力", 0.05f,
                    "【零号守则】检测半径内**每有一名玩家**（**不包括自己**）为自身增加的额外体力（0.05 = 5 点）。默认 0.05。\n例：半径内有 4 人 → 一次 +0.20（20 点）。");

                // 封印解放
                SealReleaseEnabled = ModConfig.BindL(config, "残魂", "封印解放-启用", true,
                    "【封印解放】是否启用：在天底解放童军领队的灵魂后，清除在场所有玩家的全部负面状态\n（含诅咒与石化）并增加额外体力。默认 true。");
                SealReleaseExtraStamina = ModConfig.BindL(config, "残魂", "封印解放-额外体力", 1f,
                    "【封印解放】解放时给予在场每名玩家的额外体力（1 = 100 点）。默认 1。");
            }
        }

        public partial class QuConfig
        {
            // 职业
            public ConfigEntry<bool> Enabled { get; private set; } = null!;
            public ConfigEntry<int> MaxPlayers { get; private set; } = null!;
            public ConfigEntry<int> MinPlayers { get; private set; } = null!;
            public ConfigEntry<int> Weight { get; private set; } = null!;

            // 攀岩
            public ConfigEntry<bool> ClimbEnabled { get; private set; } = null!;
            public ConfigEntry<float> ClimbInterval { get; private set; } = null!;
            public ConfigEntry<bool> ClimbIgnoreAids { get; private set; } = null!;

            // 致命虫群
            public ConfigEntry<bool> DeathWormEnabled { get; private set; } = null!;

            // 分解者
            public ConfigEntry<bool> DecomposerEnabled { get; private set; } = null!;
            public ConfigEntry<float> DecomposerHunger { get; private set; } = null!;
            /// <summary>
            /// This is a string setting; like the other item lists in this file, it is meant to
            /// hold comma-separated prefab names.
            /// </summary>
            public ConfigEntry<string> DecomposerItems { get; private set; } = null!;

            // 区块链
            public ConfigEntry<bool> BlockchainEnabled { get; private set; } = null!;
            public ConfigEntry<float> BlockchainInterval { get; private set; } = null!;
            public ConfigEntry<float> BlockchainSelfSporeClear { get; private set; } = null!;
            public ConfigEntry<float> BlockchainAllySpore { get; private set; } = null!;
            public ConfigEntry<float> BlockchainRadius { get; private set; } = null!;
            public ConfigEntry<float> BlockchainFeedSpore { get; private set; } = null!;
            public ConfigEntry<bool> BlockchainConvertEnabled { get; private set; } = null!;
            /// <summary>
            /// This float pairs with BlockchainConvertEnabled. The threshold only matters while the
            /// switch is on.
            /// </summary>
            public ConfigEntry<float> BlockchainConvertThreshold { get; private set; } = null!;
            public ConfigEntry<bool> BlockchainRewardWorm { get; private set; } = null!;

            // 多人虫群
            public ConfigEntry<bool> ManyQuEnabled { get; private set; } = null!;
            /// <summary>
            /// This integer count pairs with ManyQuInterval and the other ManyQu amounts, which are
            /// set per interval.
            /// </summary>
            public ConfigEntry<int> ManyQuTriggerCount { get; private set; } = null!;
            public ConfigEntry<float> ManyQuInterval { get; private set; } = null!;
            public ConfigEntry<float> ManyQuHunger { get; private set; } = null!;
            public ConfigEntry<float> ManyQuStamina { get; private set; } = null!;
            public ConfigEntry<float> ManyQuQuRadius { get; private set; } = null!;
        }
    }
}
