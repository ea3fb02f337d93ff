/*
 * Holds the BepInEx settings classes of eight professions. Seven of them have an
 * Initialize(ConfigFile) that writes every one of their ConfigEntry properties. Each write calls
 * BindL with the ConfigFile, the profession's Chinese section name, a key, a default and a
 * description, then stores the returned entry. An Initialize must run before anything reads that
 * class's properties. Each block opens with the same four entries, 启用职业, 最大人数, 最小人数 and 抽取权重. The
 * profession's ability entries follow, and their keys carry the ability name as a prefix. Float
 * amounts use one scale, where 0.05 stands for 5 points.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace RollOfTheScout
{
    /// <summary>
    /// 配置项登记处（全局见 wiki「配置系统」）。
    /// <para>在「BepInEx/config/<c>com.zenredor.RollOfTheScout.cfg</c>」中改值。</para>
    /// </summary>
    public static partial class ModConfig
    {
        /// <summary>
        /// 「炊事员」职业的配置。<para>关键词：「职业：炊事员」。规则见 wiki「炊事员」。</para>
        /// </summary>
        public partial class CookConfig
        {
            /// <summary>登记「炊事员」的全部配置。详见 wiki「炊事员/修改方法」。</summary>
            public void Initialize(ConfigFile config)
            {
                // The section string 炊事员 is repeated literally in every call below. Renaming the
                // section means changing all of these calls together, because a single mismatch
                // would pass a different section to BindL.
                Enabled = BindL(config, "炊事员", "启用职业", true,
                    "是否启用「炊事员」职业。");
                // MaxPlayers 0 means no cap, so the default of 1 is a real limit. MinPlayers 0
                // asks for no guaranteed slots. With these defaults a round places at most one
                // cook and is never forced to place any.
                MaxPlayers = BindL(config, "炊事员", "最大人数", 1,
                    "本局最多分配多少名炊事员。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "炊事员", "最小人数", 0,
                    "本局至少分配多少名炊事员（用于随机分配时优先补齐）。默认 0。");
                // Every profession in this file defaults to a weight of 10. Raising this one to 20
                // doubles its share relative to any profession left at 10.
                Weight = BindL(config, "炊事员", "抽取权重", 10,
                    "随机分配时「炊事员」被抽中的权重。默认 10。");
                // The stove handout has two parts: InitialStoveCount once per new level, plus
                // StoveCountPerInterval every StoveIntervalSeconds. With the defaults 1, 180 and
                // 1, a cook who spends 9 minutes on one level ends with 1 + 3 = 4 stoves.
                InitialStoveCount = BindL(config, "炊事员", "后勤保障-每层数量", 1,
                    "【后勤保障】每次进入新关卡自动获得的便携烤炉数量（预制体 PortableStovetopItem）。\n优先放入 3 个物品栏空位，全满则在脚下生成。默认 1。设为 0 不发放。");
                // A value of 0 or below turns off only the periodic handout. The per-level count
                // above keeps working on its own.
                StoveIntervalSeconds = BindL(config, "炊事员", "后勤保障-发放间隔", 180.0f,
                    "【后勤保障】每隔多少秒额外获得一次便携烤炉（默认 180 秒 = 3 分钟）。\n设为 0 或负数关闭。");
                StoveCountPerInterval = BindL(config, "炊事员", "后勤保障-每次数量", 1,
                    "【后勤保障】每次触发发放的便携烤炉数量。默认 1。");
                // SupportRadius gates FoodIntervalSeconds: food arrives only while a player of the
                // 后勤 profession is within 30 m. With the 90 s default, two foods can arrive for
                // each 180 s stove interval, provided a hotbar slot is free each time.
                SupportRadius = BindL(config, "炊事员", "后勤保障-后勤半径", 30.0f,
                    "【后勤保障】自身半径多少米内存在「后勤」职业玩家时，才会触发下方的随机食物发放。\n默认 30。");
                FoodIntervalSeconds = BindL(config, "炊事员", "后勤保障-食物间隔", 90.0f,
                    "【后勤保障】半径内存在后勤时，每隔多少秒向自身的 3 个物品栏发放 1 个随机食物（默认 90 秒）。\n三个物品栏全满时不发放，也绝不塞主手（与后勤·紧急空投同规则）。设为 0 或负数关闭。");
                // Entries are separated by English commas and many contain spaces, such as Apple
                // Berry Green. When editing, keep the spaces inside a name and use commas only
                // between names.
                FoodPool = BindL(config, "炊事员", "后勤保障-食物池",
                    "Item_Coconut_half,Item_Coconut,Energy Drink,Sports Drink,Granola Bar,TrailMix,FortifiedMilk,Lollipop,Marshmallow,Glizzy,Airplane Food,ScoutCookies,ScoutCookies_Vanilla,Beehive,Item_Honeycomb,NestEgg,NestEgg_Raven,Egg,EggTurkey,EarlyWorm,FrogLegs,Bugfix,Apple Berry Green,Apple Berry Yellow,Apple Berry Red,Pepper Berry,Berrynana Pink,Berrynana Yellow,Berrynana Blue,Berrynana Brown,Clusterberry Black,Clusterberry Yellow,Clusterberry Red,Kingberry Green,Kingberry Purple,Prickleberry_Gold,Prickleberry_Red,Winterberry Orange,Winterberry Yellow,Napberry,Mushroom Chubby,Mushroom Cluster,Mushroom Cluster Poison,Mushroom Lace,Mushroom Lace Poison,Mushroom Normie,Mushroom Normie Poison,Shroomberry_Blue,Shroomberry_Green,Shroomberry_Purple,Shroomberry_Red,Shroomberry_Yellow",
                    "【后勤保障】随机食物的候选池（英文逗号分隔的物品预制体名）。\n默认 52 项：普通食物 22 + 浆果 18 + 蘑菇 12（含 Mushroom Cluster Poison、Mushroom Lace Poison、\nMushroom Normie Poison 等有毒变种）。\n写错或未实装的名称会被自动跳过。留空时退化为「数据库中带恢复饥饿组件 Action_RestoreHunger 的全部物品」。");
                // The supply bonus fires only when cooking a food never cooked before, and it
                // reaches every player within 15 m, the cook included. With five players in range,
                // one such cook gives each of them −0.05 hunger and +0.05 extra stamina.
                SupplyRadius = BindL(config, "炊事员", "饮食供给-半径", 15.0f,
                    "【饮食供给】烤制「从未烤过的食物」时，作用半径（默认 15 米，含自己）。");
                SupplyHungerReduce = BindL(config, "炊事员", "饮食供给-减饥饿", 0.05f,
                    "【饮食供给】半径内每名玩家减少的饥饿（0.05 = 5 点）。默认 0.05。");
                SupplyStamina = BindL(config, "炊事员", "饮食供给-额外体力", 0.05f,
                    "【饮食供给】半径内每名玩家获得的额外体力（0.05 = 5 点）。默认 0.05。");
                // With the defaults, one cooked meal removes 2.5 points of hunger and 2.5 points
                // of injury from the cook, and adds 10 points of extra stamina.
                SafetyHungerReduce = BindL(config, "炊事员", "食品安全-减饥饿", 0.025f,
                    "【食品安全】食用「烤熟的食物」后自身减少的饥饿（0.025 = 2.5 点）。默认 0.025。");
                SafetyInjuryReduce = BindL(config, "炊事员", "食品安全-减损伤", 0.025f,
                    "【食品安全】食用「烤熟的食物」后自身减少的损伤（0.025 = 2.5 点）。默认 0.025。");
                SafetyStamina = BindL(config, "炊事员", "食品安全-额外体力", 0.10f,
                    "【食品安全】食用「烤熟的食物」后自身获得的额外体力（0.10 = 10 点）。默认 0.10。");
                // Each uncooked meal adds 10 points of injury, 20 of poison and 30 of drowsiness.
                // Anything named in StressBlacklist below is exempt.
                StressInjury = BindL(config, "炊事员", "创伤应激-损伤", 0.10f,
                    "【创伤应激】食用「未烤熟的食物」后自身增加的损伤（0.10 = 10 点）。默认 0.10。\n（诡异菇、能量饮料、奶白金、大棒棒糖除外）");
                StressPoison = BindL(config, "炊事员", "创伤应激-中毒", 0.20f,
                    "【创伤应激】食用「未烤熟的食物」后自身增加的中毒（0.20 = 20 点）。默认 0.20。");
                StressDrowsy = BindL(config, "炊事员", "创伤应激-困倦", 0.30f,
                    "【创伤应激】食用「未烤熟的食物」后自身增加的困倦（0.30 = 30 点）。默认 0.30。");
                // The aura check is separate from the eating penalty. It runs on its own interval
                // and compares every player within StressRadius, the cook included, against
                // StressHungerThreshold.
                StressRadius = BindL(config, "炊事员", "创伤应激-光环半径", 15.0f,
                    "【创伤应激】持续检测的半径（默认 15 米）。");
                // With the defaults the aura adds 0.05 every 3 s. That is 20 ticks, or 1.00
                // drowsiness (100 points), per minute while someone nearby stays above 30 points
                // of hunger. Doubling the interval to 6 s halves that rate.
                StressIntervalSeconds = BindL(config, "炊事员", "创伤应激-间隔", 3.0f,
                    "【创伤应激】半径内存在饥饿值超过阈值的玩家（含自身）时，每隔多少秒为自身叠加一次困倦\n（默认 3 秒）。设为 0 或负数关闭。");
                StressHungerThreshold = BindL(config, "炊事员", "创伤应激-饥饿阈值", 0.30f,
                    "【创伤应激】判定用饥饿阈值（0.30 = 30 点）。半径内有玩家饥饿高于该值时触发。默认 0.30。");
                StressDrowsyPerTick = BindL(config, "炊事员", "创伤应激-困倦量", 0.05f,
                    "【创伤应激】每次触发为自身增加的困倦（0.05 = 5 点）。默认 0.05。");
                // Energy Drink, FortifiedMilk and Lollipop appear both here and in the default
                // FoodPool, so those three pool items never cause the uncooked penalty. Mushroom
                // Glow appears only here.
                StressBlacklist = BindL(config, "炊事员", "创伤应激-黑名单",
                    "Mushroom Glow,Energy Drink,FortifiedMilk,Lollipop",
                    "【创伤应激】食用这些物品时**不触发**损伤 / 中毒 / 困倦（预制体名，英文逗号分隔）。\n默认：诡异菇 Mushroom Glow（转职触发物品）、能量饮料 Energy Drink、奶白金 FortifiedMilk、大棒棒糖 Lollipop。\n留空表示不设黑名单。");
            }
        }

        /// <summary>
        /// 「和平主义者」职业的配置。<para>关键词：「职业：和平主义者」。
        /// 规则见 wiki「和平主义者（PacifistClass）」。</para>
        /// </summary>
        public class PacifistConfig
        {
            /// <summary>是否启用「和平主义者」职业。默认 true。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名和平主义者。0 = 不限制。默认 1。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名和平主义者。默认 0。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「和平主义者」被抽中的权重。默认 10。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【和平？】开局自动获得的诅咒（0.2 = 20 点）。默认 0.2。设为 0 关闭。</summary>
            public ConfigEntry<float> InitCurseAmount { get; private set; }
            /// <summary>【和平？】踢中一名玩家时获得的额外体力。默认 0.05。</summary>
            public ConfigEntry<float> HitStamina { get; private set; }
            /// <summary>【和平？】踢人未踢中玩家时**扣除**的额外体力。默认 0.05。</summary>
            public ConfigEntry<float> MissStamina { get; private set; }
            /// <summary>【和平？】踢人未踢中玩家时增加的困倦。默认 0.2。</summary>
            public ConfigEntry<float> MissDrowsy { get; private set; }
            /// <summary>【和平？】两次右键踢人之间的最小间隔（秒）。用于去重（按住右键会反复触发）。默认 0.7。</summary>
            public ConfigEntry<float> KickCooldown { get; private set; }
            /// <summary>【和平？】踢击判定距离（米）。默认 1.5。</summary>
            public ConfigEntry<float> KickDistance { get; private set; }
            /// <summary>【和平？】踢击判定角度（度，单侧）：目标与踢人者朝向的夹角超过该值则不算踢中。默认 60。</summary>
            public ConfigEntry<float> KickAngle { get; private set; }
            /// <summary>【和平？】踢中后被踢者进入倒地状态的时长（秒）。0 = 只结算体力与音效、不击倒。默认 1。</summary>
            public ConfigEntry<float> KickRagdollSeconds { get; private set; }

            /// <summary>登记「和平主义者」的全部配置。详见 wiki「和平主义者（PacifistClass）->修改方法」。</summary>
            public void Initialize(ConfigFile config)
            {
                // Every property of this class is auto-implemented with a private setter, and only
                // this method assigns it. Each one therefore stays null until Initialize runs, and
                // callers must read .Value only afterwards.
                Enabled = BindL(config, "和平主义者", "启用职业", true,
                    "是否启用「和平主义者」职业。");
                MaxPlayers = BindL(config, "和平主义者", "最大人数", 1,
                    "本局最多分配多少名和平主义者。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "和平主义者", "最小人数", 0,
                    "本局至少分配多少名和平主义者（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "和平主义者", "抽取权重", 10,
                    "随机分配时「和平主义者」被抽中的权重。默认 10。");
                // From here on the f suffix keeps each default a float, matching the
                // ConfigEntry<float> properties the results are stored in. The integer literals
                // above likewise match the ConfigEntry<int> properties.
                InitCurseAmount = BindL(config, "和平主义者", "和平？-初始诅咒", 0.2f,
                    "【和平？】开局自动获得的诅咒（0.20 = 20 点）。默认 0.20。设为 0 关闭。");
                // Hit and miss are symmetric in stamina: a hit gives +0.05 and a miss takes 0.05,
                // so one hit and one miss cancel out. A miss also adds 0.20 drowsiness.
                HitStamina = BindL(config, "和平主义者", "和平？-踢中体力", 0.05f,
                    "【和平？】踢中一名玩家时获得的额外体力（0.05 = 5 点）。默认 0.05。");
                MissStamina = BindL(config, "和平主义者", "和平？-未中扣体力", 0.05f,
                    "【和平？】踢人未踢中玩家时**扣除**的额外体力（0.05 = 5 点）。默认 0.05。");
                MissDrowsy = BindL(config, "和平主义者", "和平？-未中困倦", 0.2f,
                    "【和平？】踢人未踢中玩家时增加的困倦（0.20 = 20 点）。默认 0.20。");
                // The cooldown collapses the repeated broadcasts from one held press. At about one
                // broadcast per 0.2 s, a 0.7 s window absorbs the three that follow the first (at
                // 0.2, 0.4 and 0.6 s), so one press yields one kick. A value below 0.2 would let a
                // single press kick again.
                KickCooldown = BindL(config, "和平主义者", "和平？-踢人冷却", 0.7f,
                    "【和平？】两次右键踢人之间的最小间隔（秒），用于去重：\n按住右键后原版会在约 0.2 秒内反复广播「开始拉人」，若不限流会一次按键踢出多脚。\n默认 0.7。");
                // Distance and angle together define a cone about 120° wide. With 1.5 m and 60°
                // per side, a target 1 m away and 45° off the facing counts as hit. A target 2 m
                // away, or one 70° off, does not.
                KickDistance = BindL(config, "和平主义者", "和平？-踢人距离", 1.5f,
                    "【和平？】踢击的判定距离（米）：只对该距离内、且位于身前锥形范围内的玩家判定为「踢中」。\n默认 1.5（原版踢击的判定距离约 1 米）。");
                KickAngle = BindL(config, "和平主义者", "和平？-踢人角度", 60f,
                    "【和平？】踢击的判定角度（度，单侧）：目标与踢人者朝向的夹角超过该值则不算踢中。\n默认 60（原版踢击约 45）。");
                // At 0, a hit still settles stamina and plays sound, and still counts for
                // HitStamina; only the knockdown is skipped.
                KickRagdollSeconds = BindL(config, "和平主义者", "和平？-击倒时长", 1f,
                    "【和平？】被踢中者进入倒地（布娃娃）状态的时长（秒），与原版踢击的踢倒时长一致。\n默认 1。设为 0 则只结算体力与音效、不让对方倒地。");
            }
        }

        /// <summary>
        /// 「仓鼠」职业的配置。<para>关键词：「职业：仓鼠」。
        /// 规则见 wiki「仓鼠（HamsterClass）」。</para>
        /// </summary>
        public class HamsterConfig
        {
            /// <summary>是否启用「仓鼠」职业。默认 true。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名仓鼠。0 = 不限制。默认 1。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名仓鼠。默认 0。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「仓鼠」被抽中的权重。默认 10。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【我全都要】开局为仓鼠装备的背包数量。默认 1（一个空背包）。
            /// 与后勤「备战充分」同套机制：分配职业后每帧幂等补发，已装备背包会被覆盖替换。0 = 关闭。</summary>
            public ConfigEntry<int> InitialBackpacks { get; private set; }
            /// <summary>【我全都要】触发加速的自身「负重」下限。负重由原版按「背包 + 3 个物品栏 + 主手
            /// + 背负队友」实时统计，并以 0.025 为一个量子步长写入状态数组（下标 Weight）；
            /// 本模组直接读取该同步值判定。默认 0.50。</summary>
            public ConfigEntry<float> WeightThreshold { get; private set; }
            /// <summary>【我全都要】负重达标时两次续发加速之间的最短间隔（秒）。默认 10。设为 0
            /// 或负数关闭。</summary>
            public ConfigEntry<float> SprintIntervalSeconds { get; private set; }
            /// <summary>【我全都要】能量饮料的加速效果结束、玩家被附加困倦后，抵消该困倦量。与先驱
            /// 「高代谢-加速后清除困倦」同理。默认 0.25。设 0 关闭。</summary>
            public ConfigEntry<float> SprintDrowsyClearAmount { get; private set; }
            /// <summary>【我全都要】负重达标时每隔多少秒额外发放一次体力（与加速各自独立计时）。默认 20。
            /// 设为 0 或负数关闭。</summary>
            public ConfigEntry<float> ExtraStaminaIntervalSeconds { get; private set; }
            /// <summary>【我全都要】负重达标时每次额外发放的体力（0.05 = 5 点）。默认 0.05。</summary>
            public ConfigEntry<float> ExtraStamina { get; private set; }

            /// <summary>登记「仓鼠」的全部配置。详见 wiki「仓鼠（HamsterClass）->修改方法」。</summary>
            public void Initialize(ConfigFile config)
            {
                // As in the other classes, these properties are null until this method assigns
                // them.
                Enabled = BindL(config, "仓鼠", "启用职业", true,
                    "是否启用「仓鼠」职业。");
                MaxPlayers = BindL(config, "仓鼠", "最大人数", 1,
                    "本局最多分配多少名仓鼠。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "仓鼠", "最小人数", 0,
                    "本局至少分配多少名仓鼠（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "仓鼠", "抽取权重", 10,
                    "随机分配时「仓鼠」被抽中的权重。默认 10。");
                // The backpack grant is reapplied each frame after the profession is assigned. It
                // replaces an already equipped backpack rather than stacking with it.
                InitialBackpacks = BindL(config, "仓鼠", "我全都要-初始背包", 1,
                    "【我全都要】开局为仓鼠装备的背包数量。默认 1（一个空背包）。\n与后勤「备战充分」同套机制：分配职业后每帧幂等补发，已装备背包会被覆盖替换。设为 0 关闭。");
                // The threshold is compared against the synced Weight value, which moves in steps
                // of 0.025. The default 0.5 is exactly 20 such steps.
                WeightThreshold = BindL(config, "仓鼠", "我全都要-负重阈值", 0.5f,
                    "【我全都要】触发加速所需的自身「负重」下限（0.50 = 50 点）。\n负重由原版按「背包 + 3 个物品栏 + 主手 + 背负队友」实时统计，并以 0.025 为一个量子步长\n写入状态数组（下标 Weight），本模组直接读取该同步值。默认 0.50。");
                // The interval must stay below the drink's roughly 11 s boost. Drinking again
                // during an active boost does not extend it, so a refresh only helps once the
                // boost has ended. With a 10 s minimum gap, the next boost can follow at once. At
                // 12 s, a boost ending at 11 s would leave at least 1 s without any boost.
                SprintIntervalSeconds = BindL(config, "仓鼠", "我全都要-加速间隔", 10.0f,
                    "【我全都要】负重达标时维持加速：加速效果一结束就立刻续发（实现「无限加速」），\n本项为两次续发之间的最短间隔（秒）。默认 10。\n注意：原版能量饮料的加速（FasterBoi）在「已生效时再次饮用」不会延长时长\n（Affliction_FasterBoi.Stack 只取 max(totalTime)、不重置已累计的 timeElapsed），\n因此不能靠固定间隔盲发来衔接，本模组改为「检测到效果结束即续发」。\n本值需小于能量饮料的实测时长（约 11 秒）才能保证无间断。设为 0 或负数关闭本效果。");
                // This offsets the drowsiness the drink applies when its boost ends: 0.25 cancels
                // 25 points of it. At 0, that drowsiness stays.
                SprintDrowsyClearAmount = BindL(config, "仓鼠", "我全都要-加速清除困倦", 0.25f,
                    "【我全都要】能量饮料的加速效果结束、玩家被附加困倦后，主机下发抵消的困倦量（0.25 = 25 点）。\n与先驱「高代谢-加速后清除困倦」同理。设为 0 关闭清除。");
                // The stamina timer runs separately from the sprint timer. With the defaults, one
                // minute above the threshold gives three grants of 0.05, 0.15 in total, alongside
                // continuous boosting.
                ExtraStaminaIntervalSeconds = BindL(config, "仓鼠", "我全都要-额外体力间隔", 20.0f,
                    "【我全都要】负重达标时，每隔多少秒获得一次额外体力（秒）。默认 20。\n与「我全都要-加速间隔」各自独立计时。设为 0 或负数关闭。");
                ExtraStamina = BindL(config, "仓鼠", "我全都要-额外体力", 0.05f,
                    "【我全都要】负重达标时每次获得的额外体力（0.05 = 5 点）。默认 0.05。设为 0 关闭。");
            }
        }

        /// <summary>
        /// 「救火队员」职业的全部配置。<para>关键词：「职业：救火队员」。</para>
        /// </summary>
        public class FirefighterConfig
        {
            /// <summary>是否启用「救火队员」职业。默认 true。详见 wiki-救火队员·修改方法。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名「救火队员」。默认 1。详见 wiki-救火队员·修改方法。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名「救火队员」。默认 0。详见 wiki-救火队员·修改方法。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「救火队员」被抽中的权重。默认 10。详见 wiki-救火队员·修改方法。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【温暖臂膀】背起玩家的结算间隔（秒）。默认 20。详见 wiki-救火队员·温暖臂膀·修改方法。
            /// 设为 0 或负数关闭。</summary>
            public ConfigEntry<float> WarmIntervalSeconds { get; private set; }
            /// <summary>【温暖臂膀】每次结算削减的损伤（0.025 = 2.5 点）。默认 0.025。背人者和被背者各自
            /// 独立结算。详见 wiki-救火队员·温暖臂膀·修改方法。</summary>
            public ConfigEntry<float> WarmHealInjury { get; private set; }
            /// <summary>【火线救援】有玩家进入昏迷时发放给救火队员的无敌物品预制体名。
            /// 默认 <c>FortifiedMilk</c> = 奶白金（原版无敌效果）。详见 wiki-救火队员·火线救援·修改方法。</summary>
            public ConfigEntry<string> RescueInvincibleItem { get; private set; }
            /// <summary>【火线救援】能量饮料的加速效果结束、玩家被附加困倦后，抵消该困倦量。与先驱/仓鼠
            /// 「加速后清除困倦」同理。默认 0.25。设 0 关闭。</summary>
            public ConfigEntry<float> RescueSprintDrowsyClearAmount { get; private set; }
            /// <summary>【火线救援】有玩家进入昏迷后，救火队员延迟多少秒再前往救援。默认 3。
            /// 详见 wiki-救火队员·火线救援·修改方法。</summary>
            public ConfigEntry<float> RescueDelaySeconds { get; private set; }
            /// <summary>【火线救援】救火队员背起「等待救援的那名昏迷玩家」时一次性获得的额外体力。
            /// 默认 0.50（50 点）。详见 wiki-救火队员·火线救援·修改方法。</summary>
            public ConfigEntry<float> RescueExtraStamina { get; private set; }
            /// <summary>【火线救援】每名救火队员「触发」（登记救援任务）的最短间隔（秒）。默认 10。
            /// 详见 wiki-救火队员·火线救援·修改方法。设为 0 或负数关闭冷却。</summary>
            public ConfigEntry<float> RescueCooldownSeconds { get; private set; }
            /// <summary>【尽职尽责】每有「人类玩家」死亡，所有救火队员各自增加的石化值。默认 0.15。
            /// 详见 wiki-救火队员·尽职尽责·修改方法。</summary>
            public ConfigEntry<float> DutyPetrify { get; private set; }
            /// <summary>【尽职尽责】每名救火队员两次石化之间的最短间隔（秒）。默认 60。
            /// 详见 wiki-救火队员·尽职尽责·修改方法。设为 0 或负数关闭 CD（每次死亡都触发）。</summary>
            public ConfigEntry<float> DutyCooldownSeconds { get; private set; }

            /// <summary>登记「救火队员」的全部配置。详见 wiki-救火队员·修改方法。</summary>
            public void Initialize(ConfigFile config)
            {
                // These four shared entries mirror the other professions; only the section string
                // and the description text set this block apart.
                Enabled = BindL(config, "救火队员", "启用职业", true,
                    "是否启用「救火队员」职业。");
                MaxPlayers = BindL(config, "救火队员", "最大人数", 1,
                    "本局最多分配多少名救火队员。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "救火队员", "最小人数", 0,
                    "本局至少分配多少名救火队员（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "救火队员", "抽取权重", 10,
                    "随机分配时「救火队员」被抽中的权重。默认 10。");
                // Healing happens only while the firefighter is carrying someone, and both sides
                // heal. With the defaults each loses 0.025 injury every 20 s, so a 60 s carry
                // removes 7.5 points from each of them.
                WarmIntervalSeconds = BindL(config, "救火队员", "温暖臂膀-间隔", 20.0f,
                    "【温暖臂膀】背起玩家时，每隔多少秒结算一次治疗（秒）。默认 20。设为 0 或负数关闭。");
                WarmHealInjury = BindL(config, "救火队员", "温暖臂膀-减损伤", 0.025f,
                    "【温暖臂膀】每次结算为「救火队员自身」与「他正背着的玩家」各削减的损伤（0.025 = 2.5 点）。默认 0.025。\n只有救火队员正在背人时才结算：被背着的昏迷队友正是背人的目的，因此同样获得治疗。");
                // The value must be an exact prefab name. The default, FortifiedMilk, is the same
                // name that the cook's StressBlacklist exempts. One item is handed out for each
                // player who falls unconscious.
                RescueInvincibleItem = BindL(config, "救火队员", "火线救援-无敌物品", "FortifiedMilk",
                    "【火线救援】每有玩家进入昏迷（倒地，非死亡）时，发放给救火队员的无敌物品预制体名。\n默认 FortifiedMilk = 奶白金（原版无敌效果）。优先放入空物品栏，三栏全满时在脚下生成。");
                RescueSprintDrowsyClearAmount = BindL(config, "救火队员", "火线救援-加速清除困倦", 0.25f,
                    "【火线救援】能量饮料的加速效果结束、玩家被附加困倦后，主机下发抵消的困倦量（0.25 = 25 点）。\n与先驱「高代谢-加速后清除困倦」同理。设为 0 关闭清除。");
                // Delay and cooldown interact. The 3 s delay runs after a rescue task is
                // registered, while the 10 s cooldown limits how often tasks are registered. If
                // two players collapse 5 s apart, the firefighter gets a task only for the first.
                RescueDelaySeconds = BindL(config, "救火队员", "火线救援-延迟", 3.0f,
                    "【火线救援】有玩家进入昏迷后，救火队员延迟多少秒再前往救援（秒）。默认 3。\n到点时若该昏迷玩家仍在昏迷、且救火队员仍存活，则为其施加一次无敌效果并传送到该昏迷玩家处，等待背起。");
                // The 0.50 bonus is granted once, and only for picking up the player the task was
                // created for, not any other carried player.
                RescueExtraStamina = BindL(config, "救火队员", "火线救援-额外体力", 0.5f,
                    "【火线救援】救火队员背起「等待救援的那名昏迷玩家」时，一次性获得的额外体力（0.50 = 50 点）。默认 0.50。设为 0 关闭。");
                RescueCooldownSeconds = BindL(config, "救火队员", "火线救援-冷却", 10.0f,
                    "【火线救援】每名救火队员两次「触发」之间的最短间隔（秒）。默认 10。\n有玩家进入昏迷时为救火队员登记一次救援任务即视为一次触发；冷却内不再登记新的救援任务。\n另：救火队员自身正背着玩家时无法触发本效果。设为 0 或负数关闭冷却。");
                // Only true deaths of human players count, and each firefighter keeps an own
                // cooldown. Three deaths within the 60 s window add 0.15 petrification once, not
                // 0.45. With the cooldown at 0 or below, the same three deaths add 0.45.
                DutyPetrify = BindL(config, "救火队员", "尽职尽责-石化", 0.15f,
                    "【尽职尽责】每有「人类玩家」死亡（真正死亡，昏迷不算；骷髅玩家不算）时，所有救火队员各自增加的石化值（0.15 = 15 点）。默认 0.15。设为 0 关闭。");
                DutyCooldownSeconds = BindL(config, "救火队员", "尽职尽责-冷却", 60.0f,
                    "【尽职尽责】每名救火队员两次石化之间的最短间隔（秒）。默认 60。\n仍由每一次人类玩家死亡触发，但每名救火队员在一次冷却内最多结算一次。设为 0 或负数关闭冷却。");
            }
        }

        /// <summary>
        /// 「自恋狂」职业的全部配置。<para>关键词：「职业：自恋狂」。</para>
        /// </summary>
        public class NarcissistConfig
        {
            /// <summary>是否启用「自恋狂」职业。默认 true。详见 wiki-自恋狂·修改方法。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名「自恋狂」。默认 1。详见 wiki-自恋狂·修改方法。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名「自恋狂」。默认 0。详见 wiki-自恋狂·修改方法。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「自恋狂」被抽中的权重。默认 10。详见 wiki-自恋狂·修改方法。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【化妆盒】每层关卡发放的防晒喷雾数量。默认 3（强制覆盖该玩家 3 个物品栏，先清空目标槽位再写入）。详见 wiki-自恋狂·化妆盒·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<int> SunscreenCount { get; private set; }
            /// <summary>【化妆盒】发放的物品预制体名。默认 <c>Sunscreen</c>（防晒喷雾）。详见 wiki-自恋狂·化妆盒·修改方法。</summary>
            public ConfigEntry<string> SunscreenItem { get; private set; }
            /// <summary>【精致】开局初始自带的诅咒（0.10 = 10 点）。默认 0.10。与领袖「宿命」同套「绝对赋值 +
            /// 反复校正」机制。详见 wiki-自恋狂-精致·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> RefinedInitCurse { get; private set; }
            /// <summary>【精致】每用完 1 瓶防晒喷雾获得的额外体力（0.30 = 30 点）。默认 0.30。详见 wiki-自恋狂-精致·修改方法。</summary>
            public ConfigEntry<float> RefinedStamina { get; private set; }
            /// <summary>【精致】自身每次「获得防晒状态」（使用防晒喷雾套上原版 Sunscreen 状态，含刷新）
            /// 获得的额外体力。默认 0.20（20 点）。详见 wiki-自恋狂-精致·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> SunscreenStatusStamina { get; private set; }
            /// <summary>【精致-状态额外体力】冷却时间（秒）：防晒状态在持续期间会被反复刷新（每次刷新都会
            /// 触发一次「获得」），为防止高频刷出大量额外体力，同一玩家在该冷却内只结算
            /// 一次「每次获得防晒状态 +额外体力」。默认 5（秒）。详见 wiki-自恋狂-精致·修改方法。
            /// 设为 0 或负数关闭冷却（不限频）。</summary>
            public ConfigEntry<float> SunscreenStatusCooldown { get; private set; }
            /// <summary>【化学中毒】每用完 1 瓶防晒喷雾增加的石化值（0.10 = 10 点）。默认 0.10。详见 wiki-自恋狂-化学中毒·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> ChemicalPetrify { get; private set; }

            /// <summary>登记「自恋狂」的全部配置。详见 wiki「自恋狂」→「修改方法」。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same shared four entries, under the section 自恋狂.
                Enabled = BindL(config, "自恋狂", "启用职业", true,
                    "是否启用「自恋狂」职业。");
                MaxPlayers = BindL(config, "自恋狂", "最大人数", 1,
                    "本局最多分配多少名自恋狂。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "自恋狂", "最小人数", 0,
                    "本局至少分配多少名自恋狂（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "自恋狂", "抽取权重", 10,
                    "随机分配时「自恋狂」被抽中的权重。默认 10。");
                // The default of 3 matches the three hotbar slots. Target slots are cleared before
                // writing, so whatever the player held there is lost to make room.
                SunscreenCount = BindL(config, "自恋狂", "化妆盒-每层数量", 3,
                    "【化妆盒】每次进入新关卡自动获得的防晒喷雾数量（默认 3）。\n强制覆盖该玩家 3 个物品栏（先清空目标槽位再写入，物品栏已满也能拿到）。设为 0 关闭。");
                SunscreenItem = BindL(config, "自恋狂", "化妆盒-物品", "Sunscreen",
                    "【化妆盒】发放的物品预制体名。默认 Sunscreen = 防晒喷雾。");
                // The curse is assigned as an absolute value and corrected repeatedly, so it
                // settles at 0.10 rather than adding 0.10 on each correction. Late joiners receive
                // it once they have respawned.
                RefinedInitCurse = BindL(config, "自恋狂", "精致-初始诅咒", 0.1f,
                    "【精致】开局初始自带的诅咒值（0.10 = 10 点）。默认 0.10。设为 0 关闭。\n与领袖「宿命」等初始诅咒同套机制（绝对赋值 + 反复校正），中途加入者复活到位后幂等补齐。");
                // Per level with the defaults, using all three sprays gives 0.90 extra stamina
                // from this entry and 0.30 petrification from ChemicalPetrify. Any bonus from the
                // status entries below comes on top.
                RefinedStamina = BindL(config, "自恋狂", "精致-额外体力", 0.3f,
                    "【精致】每用完 1 瓶防晒喷雾获得的额外体力（0.30 = 30 点）。默认 0.30。");
                // Each refresh of the Sunscreen status counts as gaining it again. The cooldown
                // below therefore caps this bonus at one 0.20 grant per player per 5 s, at most
                // 2.40 per minute.
                SunscreenStatusStamina = BindL(config, "自恋狂", "精致-状态额外体力", 0.2f,
                    "【精致】自身每次「获得防晒状态」（使用防晒喷雾套上原版 Sunscreen 状态，含刷新）时获得的额外体力（0.20 = 20 点）。默认 0.20。设为 0 关闭。");
                SunscreenStatusCooldown = BindL(config, "自恋狂", "精致-状态额外体力冷却", 5f,
                    "【精致】「每次获得防晒状态 +额外体力」的冷却时间（秒）。默认 5。\n防晒状态在持续期间会被反复刷新（每次刷新都会触发一次「获得」），为防止高频刷额外体力，\n同一玩家在冷却时间内只结算一次。设为 0 或负数关闭冷却（不限频）。");
                ChemicalPetrify = BindL(config, "自恋狂", "化学中毒-石化", 0.1f,
                    "【化学中毒】每用完 1 瓶防晒喷雾增加的石化值（0.10 = 10 点）。默认 0.10。设为 0 关闭。");
            }
        }

        /// <summary>
        /// 「独狼」职业的全部配置。<para>关键词：「职业：独狼」。</para>
        /// </summary>
        public class LoneWolfConfig
        {
            /// <summary>是否启用「独狼」职业。默认 true。详见 wiki-独狼·修改方法。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名「独狼」。默认 1。详见 wiki-独狼·修改方法。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名「独狼」。默认 0。详见 wiki-独狼·修改方法。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「独狼」被抽中的权重。默认 10。详见 wiki-独狼·修改方法。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【独行长路】身边无玩家时每隔多少秒结算一次额外体力的间隔（秒）。默认 30。详见 wiki-独狼·独行长路·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> SoloIntervalSeconds { get; private set; }
            /// <summary>【独行长路】判定「身边无玩家」的距离（米）。默认 50。详见 wiki-独狼·独行长路·修改方法。</summary>
            public ConfigEntry<float> SoloRadius { get; private set; }
            /// <summary>【独行长路】每次独行结算获得的额外体力。默认 0.10（10 点）。详见 wiki-独狼·独行长路·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> SoloExtraStamina { get; private set; }
            /// <summary>【独行长路】触发困倦的距离（米）。默认 15。详见 wiki-独狼·独行长路·修改方法。</summary>
            public ConfigEntry<float> NearbyRadius { get; private set; }
            /// <summary>【独行长路】身边有玩家时施加困倦的间隔（秒）。默认 3。详见 wiki-独狼·独行长路·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> NearbyDrowsyInterval { get; private set; }
            /// <summary>【独行长路】每次施加的困倦量（0.025 = 2.5 点）。默认 0.025。详见 wiki-独狼·独行长路·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> NearbyDrowsy { get; private set; }

            /// <summary>登记「独狼」的全部配置。详见 wiki-独狼·修改方法。</summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = BindL(config, "独狼", "启用职业", true,
                    "是否启用「独狼」职业。");
                MaxPlayers = BindL(config, "独狼", "最大人数", 1,
                    "本局最多分配多少名独狼。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "独狼", "最小人数", 0,
                    "本局至少分配多少名独狼（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "独狼", "抽取权重", 10,
                    "随机分配时「独狼」被抽中的权重。默认 10。");
                // The solo and nearby rules use separate radii. With the defaults, when the
                // nearest other player is between 15 m and 50 m away, neither rule applies, so the
                // wolf gets no stamina and no drowsiness.
                SoloIntervalSeconds = BindL(config, "独狼", "独行-间隔", 30f,
                    "【独行长路】身边无其他玩家（自身 独行-半径 内没有任何其他存活玩家）时，每隔多少秒结算一次额外体力（秒）。默认 30。设为 0 关闭。");
                SoloRadius = BindL(config, "独狼", "独行-半径", 50f,
                    "【独行长路】判定「身边无人」的距离（米），以独狼自身为中心；此半径内没有任何其他玩家即视为独行。默认 50。");
                // With the defaults, a full minute alone yields two grants of 0.10, 0.20 in total.
                SoloExtraStamina = BindL(config, "独狼", "独行-额外体力", 0.1f,
                    "【独行长路】每次独行结算获得的额外体力（0.10 = 10 点）。默认 0.10。设为 0 关闭。");
                NearbyRadius = BindL(config, "独狼", "同伴-半径", 15f,
                    "【独行长路】判定「身边有人」的距离（米），以独狼自身为中心；此半径内存在任意其他玩家即触发困倦。默认 15。");
                NearbyDrowsyInterval = BindL(config, "独狼", "同伴-困倦间隔", 3f,
                    "【独行长路】身边有玩家时，每隔多少秒施加一次困倦（秒）。默认 3。设为 0 关闭。");
                // Nearby drowsiness adds up fast: 0.025 every 3 s is 20 ticks, or 0.50 (50
                // points), per minute while anyone is within 15 m.
                NearbyDrowsy = BindL(config, "独狼", "同伴-困倦", 0.025f,
                    "【独行长路】身边有玩家时每次施加的困倦量（0.025 = 2.5 点）。默认 0.025。设为 0 关闭。");
            }
        }

        /// <summary>
        /// 「炮手」职业的全部配置。<para>关键词：「职业：炮手」。</para>
        /// </summary>
        public class GunnerConfig
        {
            /// <summary>是否启用「炮手」职业。默认 true。详见 wiki-炮手·修改方法。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名「炮手」。默认 1。详见 wiki-炮手·修改方法。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名「炮手」。默认 0。详见 wiki-炮手·修改方法。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「炮手」被抽中的权重。默认 10。详见 wiki-炮手·修改方法。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【开炮】每层关卡发放的童子军大炮数。默认 1。详见 wiki-炮手-开炮·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<int> LevelCannonCount { get; private set; }
            /// <summary>【开炮】大炮的间隔（秒）。默认 180（3 分钟）。详见 wiki-炮手-开炮·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<float> CannonIntervalSeconds { get; private set; }
            /// <summary>【开炮】达到大炮的间隔后获得的童子军大炮数量。默认 1。详见 wiki-炮手-开炮·修改方法。</summary>
            public ConfigEntry<int> CannonCount { get; private set; }
            /// <summary>【炸膛】受到损伤（损伤状态增加）时获得的炸药数量。默认 1。详见 wiki-炮手-炸膛·修改方法。设为 0 关闭。</summary>
            public ConfigEntry<int> ExplosiveCount { get; private set; }

            /// <summary>登记「炮手」的全部配置。详见 wiki-炮手·修改方法。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same shared four entries, under the section 炮手.
                Enabled = BindL(config, "炮手", "启用职业", true,
                    "是否启用「炮手」职业。");
                MaxPlayers = BindL(config, "炮手", "最大人数", 1,
                    "本局最多分配多少名炮手。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "炮手", "最小人数", 0,
                    "本局至少分配多少名炮手（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "炮手", "抽取权重", 10,
                    "随机分配时「炮手」被抽中的权重。默认 10。");
                // When no hotbar slot is free, per-level cannons wait and are retried on later
                // frames. ExplosiveCount below instead falls back to the main hand.
                LevelCannonCount = BindL(config, "炮手", "开炮-每层大炮数", 1,
                    "【开炮】每次进入新关卡自动获得的童子军大炮 ScoutCannonItem 数量（默认 1）。\n优先放入空物品栏；物品栏没有空位时本次不发、后续帧继续尝试。设为 0 关闭。");
                // The defaults give one cannon per level plus one every 180 s. Six minutes on one
                // level give 1 + 2 = 3 cannons, slots allowing.
                CannonIntervalSeconds = BindL(config, "炮手", "开炮-大炮间隔", 180.0f,
                    "【开炮】每隔多少秒额外获得一次童子军大炮（秒）。默认 180（3 分钟）。设为 0 关闭。");
                CannonCount = BindL(config, "炮手", "开炮-大炮数", 1,
                    "【开炮】每到大炮间隔时获得的童子军大炮 ScoutCannonItem 数量（默认 1）。");
                // A grant happens each time injury rises compared with the previous check, so two
                // separate hits mean two grants of ExplosiveCount. With all three slots full, the
                // explosive goes into the main hand and is held.
                ExplosiveCount = BindL(config, "炮手", "炸膛-炸药", 1,
                    "【炸膛】每次受到损伤（损伤状态较上一轮增加）时获得的炸药 Dynamite 数量（默认 1）。\n优先放入空物品栏；3 个物品栏全满时放入主手并强制握住。设为 0 关闭。");
            }
        }

        /// <summary>
        /// 「乐队演奏」职业的配置。<para>关键词：「职业：乐队演奏」。
        /// 规则见 wiki「乐队演奏（BandClass）」。</para>
        /// </summary>
        public partial class BandConfig
        {
            /// <summary>是否启用「乐队演奏」职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名乐队演奏者。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名乐队演奏者。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「乐队演奏」被抽中的权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【交响乐团】额外抽到「什么事情都不做」的权重份数。详见 wiki-乐队演奏·修改方法。</summary>
            public ConfigEntry<int> InstrumentNoChangeWeight { get; private set; }
        }
    }
}
