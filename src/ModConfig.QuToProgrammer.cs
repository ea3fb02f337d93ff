/*
 * Declares configuration entries for four role classes nested in the static ModConfig: QuConfig,
 * AstronautConfig, LangwangConfig and ProgrammerConfig. Every entry is a BepInEx ConfigEntry
 * property initialised to null!, so it stays null until something assigns it. The Qu, Astronaut
 * and Langwang classes assign theirs in Initialize(ConfigFile), calling BindL with a section named
 * after the role, a key, a default and a player-facing description. Callers must run Initialize on
 * an instance before reading its entries. Most float settings use a 0–1 scale where 0.05 means 5
 * points of a status bar.
 */
using BepInEx.Configuration;

namespace RollOfTheScout;

public static partial class ModConfig
{
    public partial class QuConfig
    {
        //核心配置项
        public ConfigEntry<float> ManyQuThresholdRadius { get; private set; } = null!;   // 好多区·阈值半径（米）
        /// <summary>
        /// Cap on ManyQu bonus stacks. Zero or a negative value removes the cap.
        /// </summary>
        public ConfigEntry<int> ManyQuMaxStacks { get; private set; } = null!;   // 好多区·最大层数（0 = 不限制）

        /// <summary>
        /// Compared against the number of early-bird worms in the inventory. Reaching it grants one
        /// extra speed boost.
        /// </summary>
        public ConfigEntry<int> ManyQuSpeedWormCount { get; private set; } = null!;   // 好多区·加速虫儿数
        /// <summary>
        /// Compared against the count of living Qu within ManyQuThresholdRadius, counting the
        /// player themself. It is not the stack count, which uses ManyQuQuRadius and excludes self.
        /// </summary>
        public ConfigEntry<int> ManyQuSpeedQuCount { get; private set; } = null!;   // 好多区·加速区数
        /// <summary>
        /// Uses the same self-inclusive count as ManyQuSpeedQuCount. The default of 4 sits one
        /// above the speed threshold of 3, so infinite stamina comes as a further step after speed.
        /// </summary>
        public ConfigEntry<int> ManyQuInfiniteQuCount { get; private set; } = null!;   // 好多区·无限体力区数
        /// <summary>
        /// Switch for the curse penalty a Qu receives on eating early-bird worms.
        /// </summary>
        public ConfigEntry<bool> ToxinEnabled { get; private set; } = null!;   // 区毒不食子·是否启用
        /// <summary>
        /// Curse added per worm eaten, cooked or not. At the default of 0.1, three worms add 0.3,
        /// which is 30 points.
        /// </summary>
        public ConfigEntry<float> ToxinCurse { get; private set; } = null!;   // 区毒不食子·每次食用虫儿增加的诅咒

        /// <summary>
        /// Binds every Qu setting under the one section "区". This includes the shared
        /// role-assignment entries Enabled, MaxPlayers, MinPlayers and Weight. Each assignment
        /// replaces the null! placeholder, so this must run before any Qu feature reads its
        /// settings.
        /// </summary>
        public void Initialize(ConfigFile config)
        {
            // Master switch for the Qu role as a whole, separate from the per-feature switches
            // below.
            Enabled = config.BindL("区", "启用职业", true,
                "是否启用「区」职业。");
            // The default is 4, above the single slot typical of other roles. ManyQu bonuses need
            // at least 3 or 4 Qu nearby, and Blockchain conversion relies on several Qu being in
            // range. Zero means no limit.
            MaxPlayers = config.BindL("区", "最大人数", 4,
                "本局最多分配多少名区。0 = 不限制。默认 4。\n" +
                "【好多区】按「自身半径内（见『好多区-阈值半径』）区的存活人数（**含自己**）」（≥3 / ≥4）结算加成，\n" +
                "且【区块链】会把孢子过量的玩家强制转职成区，需要邻近能凑出多名区，故默认给到 4。");
            // Minimum slots filled first during random assignment. Zero means nothing is reserved.
            MinPlayers = config.BindL("区", "最小人数", 0,
                "本局至少分配多少名区（用于随机分配时优先补齐）。默认 0。");
            // Relative weight in the random role draw. It is compared against the other roles'
            // weights, for example the Astronaut default of 10.
            Weight = config.BindL("区", "抽取权重", 5,
                "随机分配时「区」被抽中的权重。默认 5。");

            // ---- 攀爬-上坡打滑 ----
            // 原版「攀爬速度」与「攀爬体力消耗倍率」都在**攀爬者自己的客户端**上结算（`data.climbMod`
            // 不网络同步、每帧被属主按本机射线覆盖），主机无法改写 → 「速度减慢」已放弃实现。
            // 现改为「周期性强制脱手」（见下两项），由「必须重新抓墙、把同一段高度再爬一次」等效实现「体力消耗增加」。
            ClimbEnabled = config.BindL("区", "攀爬-启用", true,
                "【！？区区？！】是否启用「攀爬时固定有雨林下雨湿滑」效果。默认 true。\n" +
                "原版「攀爬速度」与「攀爬体力消耗倍率」都在**攀爬者自己的客户端**上结算（`data.climbMod` 不网络同步、\n" +
                "每帧被属主按本机射线覆盖），主机**无法改写** → 「速度减慢」**已放弃实现**。\n" +
                "现改为「周期性强制脱手」（见下两项），由「必须重新抓墙、把同一段高度再爬一次」等效实现「体力消耗增加」。");
            // Seconds of continuous climbing before a forced release. The timer runs only while
            // isClimbing is true and resets once it turns false, so it never ticks while the
            // player is off the wall. At 0.5, an unbroken climb is interrupted twice per second.
            // Zero or a negative value turns this off.
            ClimbInterval = config.BindL("区", "攀爬-间隔", 0.5f,
                "【！？区区？！】攀爬期间，每隔多少秒强制中断一次攀爬（秒）。默认 0.5。设为 0 或负数关闭。\n" +
                "中断后角色会脱手（掉落 / 需重新抓墙恢复攀爬），从而**等效额外消耗体力**。\n" +
                "计时只在「正在攀爬」时累计：一旦被中断（`isClimbing` 变假）即清零，故不会在脱手后空转，\n" +
                "而是等玩家重新抓墙并再爬满该间隔后才会再次触发。");
            // When true, only natural-wall climbing (isClimbing) triggers slips. Rope, chain and
            // anti-rope climbing (isRopeClimbing), vine climbing (isVineClimbing) and hanging on a
            // ClimbHandle are exempt. When false, every climb mode can slip.
            ClimbIgnoreAids = config.BindL("区", "攀爬-忽略攀爬物", true,
                "【！？区区？！】攀爬时若**借助已放置/已挂载的攀爬物**（藤蔓 / 绳索 / 反重绳索 / 锁链 / 岩钉），是否**不触发**强制脱手。默认 true。\n" +
                "true = 只有**自然岩壁**（原版 `isClimbing`）才会「湿滑」脱手；\n" +
                "      借助上述攀爬物（绳索 / 反重绳索 / 锁链 → `isRopeClimbing`；藤蔓 → `isVineClimbing`；\n" +
                "      岩钉锤入后变成的攀爬钉 / 镐 → 悬挂在 `ClimbHandle`）时**不脱手**。\n" +
                "false = 任何攀爬（自然岩壁 / 绳索 / 藤蔓）都会脱手。");

            // Spawns a cooked early-bird worm at the body, but only on real death.
            DeathWormEnabled = config.BindL("区", "死亡生成虫儿-启用", true,
                "【！？区区？！】区真正死亡时，是否在尸体处生成一只**烤熟的**早起虫儿。默认 true。");

            // Switch for Decomposer, which consumes pickups listed in DecomposerItems instead of
            // storing them.
            DecomposerEnabled = config.BindL("区", "分解者-启用", true,
                "【分解者】是否启用：拾取下方物品池中的物品时，物品直接消失并使自身饥饿下降。默认 true。");
            // Hunger removed per Decomposer trigger. It is stored as a positive 0.05 (5 points)
            // and applied as a decrease.
            DecomposerHunger = config.BindL("区", "分解者-饥饿", 0.05f,
                "【分解者】每次触发时自身**减少**的饥饿（0.05 = 5 点，负向下发）。默认 0.05。");
            // Comma-separated prefab names. Torn guidebook pages are matched by the GuidebookPage
            // name prefix, so the GuidebookPage and GuidebookPageScroll Variant entries here only
            // document that case. Misspelt or unknown names are skipped rather than raising
            // errors.
            DecomposerItems = config.BindL("区", "分解者-物品池",
                "Berrynana Peel Pink Variant,Berrynana Peel Blue Variant,Berrynana Peel Brown Variant,Berrynana Peel Yellow," +
                "FireWood,Torch," +
                "Mushroom Lace Poison,Mushroom Cluster Poison,Mushroom Normie Poison," +
                "BounceShroom,ShelfShroom,CloudFungus,WarpFungus,HealingPuffShroom,CactusBall,MagicBean," +
                "Guidebook,GuidebookPageScroll Variant,GuidebookPage,BookOfBones",
                "【分解者】会把拾取物直接分解掉的物品清单（英文逗号分隔的预制体名）。默认 = \n" +
                "四种香蕉皮、木棍、火把、三种有毒蘑菇（喇叭菇 / 银针菇 / 馒头菇的有毒变种）、\n" +
                "弹力菇、踏板菇、云雾菇、曲迁菇、灵药菇、仙人球、魔豆、旅行指南、卷轴、骸骨之书。\n" +
                "⚠ 撕下的书页（含卷轴使用后生成的纸页）**不需要**写进本清单：它们的预制体名统一以\n" +
                "`GuidebookPage` 开头（实测为 `GuidebookPage_0_Intro` / `GuidebookPage_3_Revival` /\n" +
                "`GuidebookPage_10_Sleepy` / `GuidebookPage_7_BurningSun` …，各版本的编号与名称会变），\n" +
                "代码里按该前缀统一命中，因此本清单里的 `GuidebookPage` / `GuidebookPageScroll Variant` 仅为\n" +
                "文档说明用途。写错或未实装的名称会被自动跳过。");

            // ---- 区块链 ----
            BlockchainEnabled = config.BindL("区", "区块链-启用", true,
                "【区块链】是否启用。默认 true。");
            // Period of one Blockchain tick. Each tick clears the Qu's own spores, adds spores to
            // nearby non-Qu players, and checks for conversion.
            BlockchainInterval = config.BindL("区", "区块链-间隔", 7f,
                "【区块链】每隔多少秒结算一次「自身清除孢子 + 半径内其他玩家增加孢子 + 传染判定」（秒）。默认 7。");
            // Spores cleared from the Qu each tick. 1 means 100 points, enough to empty the bar.
            // Zero disables the self-clear.
            BlockchainSelfSporeClear = config.BindL("区", "区块链-自身清除孢子", 1f,
                "【区块链】每次结算为**自身**清除的孢子量（1 = 100 点，足以清空）。默认 1。设为 0 关闭。");
            // Spores added per tick to each non-Qu player in range. The amount does not stack: a
            // player near three Qu still gains 0.025 once, not 0.075.
            BlockchainAllySpore = config.BindL("区", "区块链-同伴孢子", 0.025f,
                "【区块链】每次结算为半径内「除区以外」的所有玩家增加的孢子（0.025 = 2.5 点）。默认 0.025。\n" +
                "**多名区不叠加**：只要玩家 10 米内有任意存活区就加一次，而不是按区数量反复叠加。");
            // One radius governs both spore gain and forced conversion, so a player must be within
            // it for either effect.
            BlockchainRadius = config.BindL("区", "区块链-作用半径", 10f,
                "【区块链】作用半径（米）：半径内的其他玩家获得孢子，半径内孢子过量的玩家会被强制转职成区。默认 10。");
            // Extra spores given to a player each time a Qu feeds them an early-bird worm, cooked
            // or raw. 0.15 is 15 points.
            BlockchainFeedSpore = config.BindL("区", "区块链-喂食孢子", 0.15f,
                "【区块链】区每喂其他玩家食用 1 只早起虫儿（无论是否烤熟），额外使被喂玩家增加的孢子（0.15 = 15 点）。默认 0.15。");
            // When false, Blockchain still spreads spores but never converts anyone.
            BlockchainConvertEnabled = config.BindL("区", "区块链-传染启用", true,
                "【区块链】孢子值达到阈值且位于半径内的玩家是否会被**强制转职成区**。默认 true。");
            // Conversion needs spores at or above this threshold (0.5, or 50 points) and a
            // position inside BlockchainRadius. At the 0.025-per-tick default, ambient ticks alone
            // take 20 ticks, or 140 s at the 7 s interval, to reach 0.5 from zero. Feeding worms
            // shortens this.
            BlockchainConvertThreshold = config.BindL("区", "区块链-传染阈值", 0.5f,
                "【区块链】传染所需的孢子阈值（0.5 = 50 点）。默认 0.5。");
            // On each successful conversion, every Qu on the map receives one worm, not only the
            // one responsible.
            BlockchainRewardWorm = config.BindL("区", "区块链-奖励虫儿", true,
                "【区块链】每次成功把其他玩家传染成区时，是否让**场上所有区**各获得 1 只早起虫儿。默认 true。");

            // ---- 好多区 ----
            ManyQuEnabled = config.BindL("区", "好多区-启用", true,
                "【好多区】是否启用。默认 true。");
            // Decomposer triggers needed per worm, counted per player. At 5, ten triggers yield
            // two worms. Zero disables this.
            ManyQuTriggerCount = config.BindL("区", "好多区-触发次数", 5,
                "【好多区】自身每触发多少次【分解者】，就获得 1 只早起虫儿（各玩家独立计数）。默认 5。设为 0 关闭。");
            // Period between ManyQu bonus payouts, which use the stack count at that moment.
            ManyQuInterval = config.BindL("区", "好多区-间隔", 60f,
                "【好多区】每隔多少秒结算一次「虫儿 / 区 数量」加成（秒）。默认 60。");
            // Hunger removed per stack on each payout.
            ManyQuHunger = config.BindL("区", "好多区-减饥饿", 0.025f,
                "【好多区】每 1 个「虫儿或附近区」为自身减少的饥饿（0.025 = 2.5 点）。默认 0.025。");
            // Extra stamina added per stack on each payout.
            ManyQuStamina = config.BindL("区", "好多区-额外体力", 0.025f,
                "【好多区】每 1 个「虫儿或附近区」为自身增加的额外体力（0.025 = 2.5 点）。默认 0.025。");
            // Radius for counting other Qu toward stacks, excluding self. It is separate from
            // ManyQuThresholdRadius, which is 20 m and includes self.
            ManyQuQuRadius = config.BindL("区", "好多区-区半径", 30f,
                "【好多区】「自身半径多少米内的区」也计入加成（米）。默认 30。");
            // Radius for the speed and infinite-stamina thresholds only. It does not change the
            // stack count.
            ManyQuThresholdRadius = config.BindL("区", "好多区-阈值半径", 20f,
                "【好多区】「加速 / 无限体力」阈值判定时，统计「自身半径多少米内存活的区人数（**含自己**）」所用的半径（米）。默认 20。\n" +
                "（与上面「好多区-区半径」30m 是两套半径：后者用于计算层数，本项用于判定加速 / 无限体力。）");
            // Stacks are worms in the inventory plus Qu within ManyQuQuRadius, excluding self,
            // capped here. Example: 3 worms plus 2 nearby Qu gives 5, capped to 4. Each payout
            // then removes 4 × 0.025 = 0.1 hunger and adds 0.1 extra stamina.
            ManyQuMaxStacks = config.BindL("区", "好多区-最大层数", 4,
                "【好多区】加成最多叠加多少层。默认 4。\n" +
                "层数 = 物品栏中的早起虫儿数 + 自身半径内（见「好多区-区半径」）的区数（不含自己），\n" +
                "超过本值后按本值封顶（每层 = 「好多区-减饥饿」的饥饿 + 「好多区-额外体力」的额外体力）。\n" +
                "设为 0 或负数 = 不限制层数。");
            // Threshold based on worms alone, independent of nearby Qu.
            ManyQuSpeedWormCount = config.BindL("区", "好多区-加速虫儿数", 3,
                "【好多区】物品栏中早起虫儿数量达到该值时，额外获得一次**加速**效果。默认 3。");
            // A lone Qu counts as 1, so at least two other Qu must be within 20 m to reach the
            // default of 3.
            ManyQuSpeedQuCount = config.BindL("区", "好多区-加速区数", 3,
                "【好多区】「自身『好多区-阈值半径』内存活的区人数（含自己）」达到该值时，额外获得一次**加速**效果。默认 3。");
            // Needs at least three other living Qu within ManyQuThresholdRadius at the default of
            // 4.
            ManyQuInfiniteQuCount = config.BindL("区", "好多区-无限体力区数", 4,
                "【好多区】「自身『好多区-阈值半径』内存活的区人数（含自己）」达到该值时，再额外获得一次**无限体力**效果。默认 4。");

            // ---- 区毒不食子 ----
            ToxinEnabled = config.BindL("区", "区毒不食子-启用", true,
                "【区毒不食子】是否启用。默认 true。");
            // Curse per worm eaten. 0.10 means 10 points.
            ToxinCurse = config.BindL("区", "区毒不食子-诅咒", 0.1f,
                "【区毒不食子】区每食用 1 只早起虫儿（无论是否烤熟），自身增加的诅咒（0.10 = 10 点）。默认 0.10。");
        }
    }

    /// <summary>
    /// Holds the Astronaut role's settings, bound under the section "太空人" by Initialize. They cover
    /// balloons (Float), pickups that turn into backpacks (Fly), food-safety poison and periodic
    /// hot/cold relief (Nasa).
    /// </summary>
    public class AstronautConfig
    {
        /// <summary>
        /// Enabled, MaxPlayers, MinPlayers and Weight repeat the role-assignment quartet that the
        /// other role classes here also declare.
        /// </summary>
        public ConfigEntry<bool> Enabled { get; private set; } = null!;   // 启用职业

        public ConfigEntry<int> MaxPlayers { get; private set; } = null!;   // 最大人数

        public ConfigEntry<int> MinPlayers { get; private set; } = null!;   // 最小人数

        public ConfigEntry<int> Weight { get; private set; } = null!;   // 抽取权重

        // -------------------------------------------------------------------------
        // 【轻飘飘】开局初始绑定 2 个气球，之后每 2 分钟再绑 2 个；
        //           拾取「气球 Balloon」或「一束气球 BalloonBunch」时物品消失（可选）。
        // -------------------------------------------------------------------------
        public ConfigEntry<int> FloatInitialBalloons { get; private set; } = null!;   // 初始气球数（0=不给）
        /// <summary>
        /// Zero turns off periodic balloons. The initial balloons from FloatInitialBalloons are
        /// still given.
        /// </summary>
        public ConfigEntry<float> FloatIntervalSeconds { get; private set; } = null!;   // 绑气球间隔（秒，0=不重复绑）
        /// <summary>
        /// Balloons attached on each interval tick.
        /// </summary>
        public ConfigEntry<int> FloatBalloonsPerTick { get; private set; } = null!;   // 每次绑定的气球数（默认 2）
        /// <summary>
        /// When false, Balloon and BalloonBunch pickups behave as normal.
        /// </summary>
        public ConfigEntry<bool> FloatPickupDisappear { get; private set; } = null!;   // 拾取气球是否消失

        // -------------------------------------------------------------------------
        // 【飞起来】所有「非食物物品」（且不在特殊物品黑名单内）被拾取时，有概率变为：
        //           - 20% 概率变为火箭背包 Rocketpack
        //           - 10% 概率变为喷气背包 Jetpack
        //           其他情况正常拾取（物品保持不变）
        //           食物物品与特殊物品黑名单内的物品被拾取时必定保持不变
        //           判定成功时：拾取的物品直接消失，并在脚下生成指定物品
        // -------------------------------------------------------------------------
        public ConfigEntry<bool> FlyEnabled { get; private set; } = null!;   // 飞起来·是否启用
        /// <summary>
        /// Rolled first on an eligible pickup. A hit removes the picked item and spawns a
        /// Rocketpack at the player's feet.
        /// </summary>
        public ConfigEntry<float> FlyRocketpackChance { get; private set; } = null!;   // 变火箭背包概率（0~1）
        /// <summary>
        /// Tried only when the rocketpack roll misses. Zero disables this branch.
        /// </summary>
        public ConfigEntry<float> FlyJetpackChance { get; private set; } = null!;   // 变喷气背包概率（0~1）
        /// <summary>
        /// Food here means items tagged Berry, Mushroom or PackagedFood, or with CookedAmount ≥ 1.
        /// When false, such items never roll.
        /// </summary>
        public ConfigEntry<bool> FlyIncludeFood { get; private set; } = null!;   // 是否也让「食物物品」参与概率判定（false = 食物物品必定不变）
        /// <summary>
        /// Blacklisted prefab names never roll. Rocketpack and Jetpack are on the default list, so
        /// a spawned backpack cannot be turned into another.
        /// </summary>
        public ConfigEntry<string> FlyBlacklist { get; private set; } = null!;   // 特殊物品黑名单（预制体名，英文逗号分隔）

        // -------------------------------------------------------------------------
        // 【太空食品安全】太空人每次食用「不符合条件的食物」时增加一次性中毒值 0.20。
        //   符合条件 = 包装食物（PackagedFood 标签）或烤过的食物（CookedAmount ≥ 1）
        //   黑名单内的物品豁免（不包括诡异菇、万灵药）
        // -------------------------------------------------------------------------
        public ConfigEntry<float> FoodSafetyPoison { get; private set; } = null!;   // 触发时增加的中毒值
        /// <summary>
        /// Exempt prefab names. An empty string exempts nothing, so Mushroom Glow and Cure-All
        /// would then poison as well.
        /// </summary>
        public ConfigEntry<string> FoodSafetyBlacklist { get; private set; } = null!;   // 黑名单物品预制体名（英文逗号分隔）

        // -------------------------------------------------------------------------
        // 【我去，老美的NASA这么厉害】每 X 秒减少太空人的「炎热」与「寒冷」，
        //           并在其每次「增加」蛛网 / 捕蝇草时额外追加增加一次；诅咒不参与。
        // -------------------------------------------------------------------------
        public ConfigEntry<float> NasaIntervalSeconds { get; private set; } = null!;   // 减少间隔（秒）
        /// <summary>
        /// Hot reduced per Nasa tick. Zero disables it.
        /// </summary>
        public ConfigEntry<float> NasaHotReduce { get; private set; } = null!;   // 每次为该玩家减少的「炎热」（0=不减）
        /// <summary>
        /// Cold reduced per Nasa tick. Zero disables it.
        /// </summary>
        public ConfigEntry<float> NasaColdReduce { get; private set; } = null!;   // 每次为该玩家减少的「寒冷」（0=不减）
        /// <summary>
        /// Added on top of every detected increase in web or flytrap status. Curse is excluded.
        /// </summary>
        public ConfigEntry<float> NasaExtraBonus { get; private set; } = null!;   // 每次【增加】蛛网 / 捕蝇草时额外追加的同种状态值（0=不追加）
        /// <summary>
        /// Quiet window after each extra addition. It stops the host, reading delayed remote
        /// status, from treating one increase as several and compounding it. Zero or a negative
        /// value disables the window.
        /// </summary>
        public ConfigEntry<float> NasaExtraCooldownSeconds { get; private set; } = null!;   // 「额外增加」之后的防抖冷却（秒；0=不设冷却，退回旧行为）

        /// <summary>
        /// Binds every Astronaut setting under the section "太空人". It follows the same pattern and
        /// placeholder-replacement rule as the Qu Initialize.
        /// </summary>
        public void Initialize(ConfigFile config)
        {
            Enabled = config.BindL("太空人", "启用职业", true,
                "是否启用太空人职业。");

            // Default is 1 player. Zero means no limit.
            MaxPlayers = config.BindL("太空人", "最大人数", 1,
                "太空人最多分配给几名玩家。设为 0 表示不限制。");

            MinPlayers = config.BindL("太空人", "最小人数", 0,
                "太空人最少分配给几名玩家。人数不足时会优先补齐该职业。");

            Weight = config.BindL("太空人", "抽取权重", 10,
                "随机分配时太空人被抽中的权重。");

            // ---- 轻飘飘：初始气球 + 周期是否再次绑气球 + 每次绑气球数量 + 拾取气球是否消失 ----
            FloatInitialBalloons = config.BindL("太空人", "轻飘飘-初始气球数", 2,
                "【轻飘飘】开局初始为太空人绑上的气球个数。默认 2。设为 0 关闭初始气球。");
            // 120 s means two balloons, at FloatBalloonsPerTick's default, every two minutes.
            FloatIntervalSeconds = config.BindL("太空人", "轻飘飘-间隔", 120f,
                "【轻飘飘】每隔多少秒再次为该太空人绑上气球（秒）。默认 120（2 分钟）。设为 0 关闭周期绑气球。");
            FloatBalloonsPerTick = config.BindL("太空人", "轻飘飘-每次气球数", 2,
                "【轻飘飘】每到「轻飘飘-间隔」时为该太空人绑上的气球个数。默认 2。");
            FloatPickupDisappear = config.BindL("太空人", "轻飘飘-拾取气球消失", true,
                "【轻飘飘】太空人拾取「气球 Balloon」或「一束气球 BalloonBunch」时，物品是否直接消失（不进物品栏）。\n" +
                "默认 true。设为 false 则按原版正常拾取。");

            // ---- 飞起来：拾取非食物物品概率变火箭背包 / 喷气背包；含特殊物品黑名单 ----
            FlyEnabled = config.BindL("太空人", "飞起来-启用", true,
                "【飞起来】是否启用。默认 true。");
            // 0.20 means 20%. Zero disables the rocketpack branch.
            FlyRocketpackChance = config.BindL("太空人", "飞起来-火箭背包概率", 0.2f,
                "【飞起来】拾取物品时变为火箭背包 Rocketpack 的概率（0.20 = 20%）。\n" +
                "概率判定成功时：拾取的物品直接消失，并在脚下生成 1 个火箭背包。默认 0.20。设为 0 关闭该分支。");
            // 0.10 means 10% on the fallback roll. Zero disables the jetpack branch.
            FlyJetpackChance = config.BindL("太空人", "飞起来-喷气背包概率", 0.1f,
                "【飞起来】拾取物品时变为喷气背包 Jetpack 的概率（0.10 = 10%）。\n" +
                "先判定火箭背包分支，未命中时再判定本分支。命中时拾取物品消失并在脚下生成喷气背包。默认 0.10。设为 0 关闭该分支。");
            // Default false keeps food out of the rolls.
            FlyIncludeFood = config.BindL("太空人", "飞起来-对食物物品也生效", false,
                "【飞起来】是否让「食物物品」也参与概率变化。默认 false。\n" +
                "需求口径：拾取「非食物物品（且不在特殊物品黑名单内）」的物品才有概率变为火箭背包 / 喷气背包；\n" +
                "拾取**食物物品**与**特殊物品黑名单**内的物品时必定保持不变、**不做概率判定**。\n" +
                "食物物品 = 带 Berry（浆果）/ Mushroom（蘑菇）/ PackagedFood（包装食物）标签，或 CookedAmount ≥ 1（烤过）的物品。\n" +
                "仅当你希望「连食物也可能变成背包」时才改为 true（会偏离需求口径）。");
            // Default list covers glow mushroom, both backpacks, flare, strange gem, four amulets
            // and ScoutsHonor.
            FlyBlacklist = config.BindL("太空人", "飞起来-特殊物品黑名单",
                "Mushroom Glow,Rocketpack,Jetpack,Flare,Strange Gem,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor",
                "【飞起来】不受影响（不会被变成背包）的特殊物品预制体名，英文逗号分隔。\n" +
                "默认：诡异菇 Mushroom Glow、火箭背包 Rocketpack、喷气背包 Jetpack、信号棒 Flare、奇怪水晶 Strange Gem、童军的毅力/进取/盛情/野心（四种护符）、童军的荣耀 ScoutsHonor。");

            // ---- 太空食品安全：食用不符合条件食物增加中毒值 ----
            FoodSafetyPoison = config.BindL("太空人", "太空食品安全-中毒", 0.2f,
                "【太空食品安全】太空人每次食用「不符合条件的食物」时增加的中毒值（0.20 = 20 点）。\n" +
                "符合条件 = 包装食物（PackagedFood 标签）或烤过的食物（CookedAmount ≥ 1）。\n" +
                "黑名单内的物品豁免、不触发中毒（不包括诡异菇、万灵药）。默认 0.20。设为 0 关闭。");
            // Eating anything not PackagedFood-tagged and not cooked (CookedAmount ≥ 1) adds
            // FoodSafetyPoison unless the item is listed here.
            FoodSafetyBlacklist = config.BindL("太空人", "太空食品安全-黑名单",
                "Mushroom Glow,Cure-All",
                "【太空食品安全】食用这些物品**不触发**中毒（预制体名，英文逗号分隔）。\n" +
                "默认 Mushroom Glow（诡异菇）/ Cure-All（万灵药）—— 即「不包括诡异菇、万灵药」。\n" +
                "留空表示不豁免任何物品（此时诡异菇、万灵药也会触发中毒）。");

            // ---- 我去，老美的NASA这么厉害：炎热 / 寒冷 / 蛛网 / 捕蝇草 行为变化 ----
            NasaIntervalSeconds = config.BindL("太空人", "NASA-间隔", 5f,
                "【我去，老美的NASA这么厉害】每隔多少秒结算一次「炎热 / 寒冷」削减（秒）。默认 5。");
            // At the 5 s default interval, 0.05 per tick removes 0.6 Hot per minute.
            NasaHotReduce = config.BindL("太空人", "NASA-炎热", 0.05f,
                "【NASA】每次为该太空人减少的炎热（Hot）值（0.05 = 5 点）。默认 0.05。设为 0 关闭。");
            NasaColdReduce = config.BindL("太空人", "NASA-寒冷", 0.05f,
                "【NASA】每次为该太空人减少的寒冷（Cold）值（0.05 = 5 点）。默认 0.05。设为 0 关闭。");
            // 0.025 means 2.5 points per detected increase.
            NasaExtraBonus = config.BindL("太空人", "NASA-额外增加", 0.025f,
                "【NASA】每次该太空人获得（增加）蛛网 / 捕蝇草时，额外追加的同种状态值（0.025 = 2.5 点）。\n" +
                "诅咒不参与该效果。默认 0.025。设为 0 关闭。");
            // Default is 1 s.
            NasaExtraCooldownSeconds = config.BindL("太空人", "NASA-额外增加-冷却", 1f,
                "【NASA】每次为「蛛网 / 捕蝇草」额外追加一次后，在多少秒内**不再检测、也不再追加**（秒）。\n" +
                "用于避免「主机读到的远端状态同步滞后 → 同一笔增加被反复识别 → 状态异常连加」。\n" +
                "默认 1.0。设为 0 或负数关闭冷却（退回旧行为）。");
        }
    }

    /// <summary>
    /// Holds the Langwang role's settings under the section "榔王". They cover timed berry gifts,
    /// addiction drowsiness, fibrosis injury, and conversion of other players by berry streak.
    /// </summary>
    public class LangwangConfig
    {
        public ConfigEntry<bool> Enabled { get; private set; } = null!;   // 启用职业

        public ConfigEntry<int> MaxPlayers { get; private set; } = null!;   // 最大人数

        public ConfigEntry<int> MinPlayers { get; private set; } = null!;   // 最小人数

        public ConfigEntry<int> Weight { get; private set; } = null!;   // 抽取权重

        // -------------------------------------------------------------------------
        // 【精品大果】榔王每 X 秒获得 1 个「荔莓」（Kingberry 系列，仅限「青荔莓」/「紫荔莓」）。
        //           优先放入物品栏空位，物品栏满了就在脚下生成。
        //           青荔莓食用后获得 1 次加速；紫荔莓食用后获得 1 次无限体力。
        // -------------------------------------------------------------------------
        public ConfigEntry<float> BerryIntervalSeconds { get; private set; } = null!;   // 发放间隔（秒，0=关闭）
        /// <summary>
        /// Prefab given when the weighted draw picks green. Eating it grants a speed boost.
        /// </summary>
        public ConfigEntry<string> GreenBerryItem { get; private set; } = null!;   // 青荔莓物品预制体名
        /// <summary>
        /// Weights are relative. With green 10 and purple 5, green is drawn about 10/15, or two
        /// times in three.
        /// </summary>
        public ConfigEntry<int> GreenBerryWeight { get; private set; } = null!;   // 青荔莓抽取权重
        /// <summary>
        /// Prefab given when the weighted draw picks purple. Eating it grants infinite stamina.
        /// </summary>
        public ConfigEntry<string> PurpleBerryItem { get; private set; } = null!;   // 紫荔莓物品预制体名
        /// <summary>
        /// Relative weight of the purple draw.
        /// </summary>
        public ConfigEntry<int> PurpleBerryWeight { get; private set; } = null!;   // 紫荔莓抽取权重

        // -------------------------------------------------------------------------
        // 【上瘾】【没吃的赶紧戒】两项功能都涉及「荔莓」物品。荔莓默认 = 王莓系列
        //        （`Kingberry Green`（绿王莓）/ `Kingberry Purple`（紫王莓)），
        //        可在此配置中改为实际游戏内的「荔莓」预制体名。
        // -------------------------------------------------------------------------
        public ConfigEntry<string> BerryItems { get; private set; } = null!;   // 荔莓物品预制体名（英文逗号分隔）

        // -------------------------------------------------------------------------
        // 【上瘾】榔王食用非荔莓食物时增加困倦；超过一定时间未食用荔莓则持续增加困倦。
        // -------------------------------------------------------------------------
        public ConfigEntry<float> AddictionDrowsyPerEat { get; private set; } = null!;   // 每次食用非荔莓增加的困倦值
        /// <summary>
        /// Seconds since the last berry after which drowsiness starts accruing.
        /// </summary>
        public ConfigEntry<float> AddictionNoBerryInterval { get; private set; } = null!;   // 「超过 X 秒未食用」判定阈值（秒）
        /// <summary>
        /// Once past the threshold, drowsiness is added every this many seconds.
        /// </summary>
        public ConfigEntry<float> AddictionTickInterval { get; private set; } = null!;   // 超时后每 X 秒结算一次困倦（秒）
        /// <summary>
        /// At the defaults, 5 s ticks of 0.05 each add 0.6 drowsiness per minute once 300 s have
        /// passed without a berry.
        /// </summary>
        public ConfigEntry<float> AddictionDrowsyPerTick { get; private set; } = null!;   // 超时后每次结算增加的困倦值

        // -------------------------------------------------------------------------
        // 【纤维化】榔王每次食用任意物品时增加损伤；黑名单内的物品豁免。
        // -------------------------------------------------------------------------
        public ConfigEntry<float> FibrosisInjuryPerEat { get; private set; } = null!;   // 每次食用增加的损伤值
        /// <summary>
        /// An empty string disables the blacklist, so every eaten item adds injury.
        /// </summary>
        public ConfigEntry<string> FibrosisBlacklist { get; private set; } = null!;   // 不触发加损伤的物品预制体名

        // -------------------------------------------------------------------------
        // 【没吃的赶紧戒】本局存在榔王时，其他玩家连续食用荔莓的次数大于指定次数
        //                后被强制转职为榔王。「连续」= 期间没有食用非荔莓食物。
        //                连续次数设为 0 或负数时关闭。
        // -------------------------------------------------------------------------
        public ConfigEntry<bool> ConvertEnabled { get; private set; } = null!;   // 是否启用转职
        /// <summary>
        /// A strict greater-than test. The default of 3 converts on the 4th consecutive berry.
        /// Eating any non-berry food resets the streak, and zero or a negative value disables
        /// conversion.
        /// </summary>
        public ConfigEntry<int> ConvertStreak { get; private set; } = null!;   // 阈值：连续食用荔莓的次数大于该值时转职为榔王

        /// <summary>
        /// Binds every Langwang setting under the section "榔王". The same placeholder-replacement
        /// rule applies.
        /// </summary>
        public void Initialize(ConfigFile config)
        {
            Enabled = config.BindL("榔王", "启用职业", true,
                "是否启用榔王职业。");

            // Default of 10 suits a role that spreads. Forced conversion ignores this cap.
            MaxPlayers = config.BindL("榔王", "最大人数", 10,
                "榔王最多分配给几名玩家。设为 0 表示不限制。默认 10。\n" +
                "（榔王能通过【没吃的赶紧戒】把其他玩家强制转职为榔王，属于「可传染」职业，\n" +
                "故默认人数与待皓 / 区 同类放宽到 10，而不是 1。）\n" +
                "注：【没吃的赶紧戒】的强制转职不受本上限限制。");

            MinPlayers = config.BindL("榔王", "最小人数", 0,
                "榔王最少分配给几名玩家。人数不足时会优先补齐该职业。");

            // Five, half the Astronaut's 10, makes Langwang less likely in random draws.
            Weight = config.BindL("榔王", "抽取权重", 5,
                "随机分配时榔王被抽中的权重。默认 5（可传染职业，与待皓 / 区 同档，低于普通职业的 10）。");

            // ---- 精品大果：定时发放「青荔莓 / 紫荔莓」（权重抽取，优先背包，满了脚下生成）----
            BerryIntervalSeconds = config.BindL("榔王", "精品大果-发放间隔", 100f,
                "【精品大果】每隔多少秒给每名榔王发放 1 个荔莓（秒）。默认 100。\n" +
                "优先放入 3 个物品栏空位；物品栏已满则在脚下生成。设为 0 关闭发放。");
            // BerryIntervalSeconds of 0 stops gifts entirely. Otherwise one berry goes to each
            // Langwang per interval, into a free inventory slot or at the player's feet when full.
            GreenBerryItem = config.BindL("榔王", "精品大果-青荔莓物品", "Kingberry Green",
                "【精品大果】「青荔莓」的物品预制体名。默认 Kingberry Green（绿王莓）。\n" +
                "食用后榔王获得一次加速效果。");
            GreenBerryWeight = config.BindL("榔王", "精品大果-青荔莓权重", 10,
                "【精品大果】抽中「青荔莓」的权重。默认 10。");
            PurpleBerryItem = config.BindL("榔王", "精品大果-紫荔莓物品", "Kingberry Purple",
                "【精品大果】「紫荔莓」的物品预制体名。默认 Kingberry Purple（紫王莓）。\n" +
                "食用后榔王获得一次无限体力效果。");
            PurpleBerryWeight = config.BindL("榔王", "精品大果-紫荔莓权重", 5,
                "【精品大果】抽中「紫荔莓」的权重。默认 5。");

            // This list is separate from GreenBerryItem and PurpleBerryItem. If those are changed,
            // this must be kept in step, or gifted berries will not count for Addiction or
            // conversion.
            BerryItems = config.BindL("榔王", "荔莓物品", "Kingberry Green,Kingberry Purple",
                "【上瘾】【没吃的赶紧戒】中视为「荔莓」的物品预制体名，英文逗号分隔。\n" +
                "默认：绿王莓 / 紫王莓（王莓系列）。\n" +
                "若与实际游戏内「荔莓」称呼不符，请把真实预制体名填入此处（含青 / 紫荔莓）。");

            // Drowsiness per non-berry meal. 0.30 means 30 points.
            AddictionDrowsyPerEat = config.BindL("榔王", "上瘾-每次困倦", 0.3f,
                "【上瘾】榔王每次食用「非荔莓」食物时增加的困倦值（0.30 = 30 点）。默认 0.30。设为 0 关闭。");
            // Default is 300 s.
            AddictionNoBerryInterval = config.BindL("榔王", "上瘾-未食用间隔", 300f,
                "【上瘾】距上次食用荔莓超过多少秒后开始持续增加困倦（秒）。默认 300。");
            // Default is 5 s.
            AddictionTickInterval = config.BindL("榔王", "上瘾-检查间隔", 5f,
                "【上瘾】超时后每隔多少秒结算一次困倦（秒）。默认 5。");
            // 0.05 means 5 points. Zero disables the timed drowsiness.
            AddictionDrowsyPerTick = config.BindL("榔王", "上瘾-困倦", 0.05f,
                "【上瘾】超时后每次结算增加的困倦值（0.05 = 5 点）。默认 0.05。设为 0 关闭。");

            // Injury added per item eaten, berries included, unless the item is on
            // FibrosisBlacklist.
            FibrosisInjuryPerEat = config.BindL("榔王", "纤维化-损伤", 0.05f,
                "【纤维化】榔王每次食用任意物品时增加的损伤值（0.05 = 5 点）。默认 0.05。设为 0 关闭。\n" +
                "（诡异菇、能量饮料、奶白金、大棒棒糖除外）");

            // The default holds five exemptions, including Cure-All.
            FibrosisBlacklist = config.BindL("榔王", "纤维化-黑名单", "Mushroom Glow,Cure-All,Energy Drink,FortifiedMilk,Lollipop",
                "【纤维化】食用这些物品时**不触发**加损伤（预制体名，英文逗号分隔）。\n" +
                "默认：诡异菇 Mushroom Glow（转职触发物品）、万灵药 Cure-All、能量饮料 Energy Drink、奶白金 FortifiedMilk、大棒棒糖 Lollipop。\n" +
                "⚠ 其中「万灵药 Cure-All」也在黑名单内（需求列举的 5 项之一），故实际豁免 5 项；效果描述里的括注按需求原文只写了 4 项。留空表示不设黑名单。");

            // Applies only in rounds where a Langwang exists.
            ConvertEnabled = config.BindL("榔王", "没吃的赶紧戒-启用", true,
                "【没吃的赶紧戒】本局存在榔王时，其他玩家连续食用荔莓超过指定次数会被强制转职为榔王。默认 true。");

            // Streaks are counted per player per round.
            ConvertStreak = config.BindL("榔王", "没吃的赶紧戒-连续次数", 3,
                "【没吃的赶紧戒】连续食用荔莓的次数「大于」该值时触发强制转职（连续次数 > 本值）。默认 3（即连续第 4 次起触发）。\n" +
                "“连续”指期间没有食用非荔莓食物；玩家各局独立计数。设为 0 或负数关闭。");
        }
    }


    public partial class ProgrammerConfig
    {
        /// <summary>
        /// The same role-assignment quartet as the other role classes.
        /// </summary>
        public ConfigEntry<bool> Enabled { get; private set; } = null!;
        public ConfigEntry<int> MaxPlayers { get; private set; } = null!;
        public ConfigEntry<int> MinPlayers { get; private set; } = null!;
        public ConfigEntry<int> Weight { get; private set; } = null!;

        /// <summary>
        /// Interval setting for the Bug feature.
        /// </summary>
        public ConfigEntry<float> BugIntervalSeconds { get; private set; } = null!;

        /// <summary>
        /// The Bug entries form prefab-name and int-weight pairs (tick, scorpion, worm), the same
        /// shape as the berry pairs in LangwangConfig.
        /// </summary>
        public ConfigEntry<string> BugTickItem { get; private set; } = null!;
        public ConfigEntry<int> BugTickWeight { get; private set; } = null!;
        public ConfigEntry<string> BugScorpionItem { get; private set; } = null!;
        public ConfigEntry<int> BugScorpionWeight { get; private set; } = null!;
        public ConfigEntry<string> BugWormItem { get; private set; } = null!;
        public ConfigEntry<int> BugWormWeight { get; private set; } = null!;

        /// <summary>
        /// Float amounts for the tick and scorpion items. The worm has none here.
        /// </summary>
        public ConfigEntry<float> BugTickPoison { get; private set; } = null!;
        public ConfigEntry<float> BugScorpionPoison { get; private set; } = null!;

        /// <summary>
        /// Bool switch paired with the float OverflowLimit.
        /// </summary>
        public ConfigEntry<bool> OverflowEnabled { get; private set; } = null!;
        public ConfigEntry<float> OverflowLimit { get; private set; } = null!;

        /// <summary>
        /// Bool switch paired with the float interval below.
        /// </summary>
        public ConfigEntry<bool> NightOwlEnabled { get; private set; } = null!;
        public ConfigEntry<float> NightOwlIntervalSeconds { get; private set; } = null!;

        // 待皓作弊专属配置。
        public ConfigEntry<bool> CheatEnabled { get; private set; } = null!;
        /// <summary>
        /// Interval for the clean action.
        /// </summary>
        public ConfigEntry<float> CheatCleanIntervalSeconds { get; private set; } = null!;

        /// <summary>
        /// Radius setting for the Cheat feature.
        /// </summary>
        public ConfigEntry<float> CheatSoloRadius { get; private set; } = null!;

        /// <summary>
        /// CheatCleanTypes is a single string, unlike the bool and float entries around it.
        /// </summary>
        public ConfigEntry<float> CheatCleanAmount { get; private set; } = null!;
        public ConfigEntry<string> CheatCleanTypes { get; private set; } = null!;

        /// <summary>
        /// Bool switch paired with its copy interval.
        /// </summary>
        public ConfigEntry<bool> CheatCopyEnabled { get; private set; } = null!;
        public ConfigEntry<float> CheatCopyIntervalSeconds { get; private set; } = null!;

        // 待皓作弊：单次复制最长持续时间。
        public ConfigEntry<float> CheatCopyDurationSeconds { get; private set; } = null!;
        
        // 待皓作弊：刚复制到某个功能时是否提示。
        public ConfigEntry<bool> CheatCopyNotify { get; private set; } = null!;
    }
}
