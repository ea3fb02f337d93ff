/*
 * Reads the settings of two roles from a BepInEx ConfigFile. Each role's Initialize calls BindL
 * once per setting with the same section string, a key, a default and a description. It stores
 * each returned ConfigEntry in a property. Because each role's entries share one section, they sit
 * under one [section] header in the file, which is the unit ConfigFileOrder moves as a block.
 * Initialize must run before any entry is read; the Trickster properties stay null until then.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    public static partial class ModConfig
    {
        public partial class AlchemistConfig
        {
            /// <summary>
            /// Every call below passes the same section string, so all Alchemist entries share one
            /// header in the file. Editing that string in only some calls would split the role
            /// across two sections.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = BindL(config, "炼金术士", "启用职业", true, "是否启用炼金术士职业。");

                // Per the description, a cap of 0 means unlimited. A minimum above a non-zero cap
                // would ask for more players than the cap admits.
                MaxPlayers = BindL(config, "炼金术士", "最大人数", 1, "炼金术士最多分配给几名玩家。设为 0 表示不限制。默认 1。");
                MinPlayers = BindL(config, "炼金术士", "最小人数", 0, "炼金术士最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // This default of 10 is twice the Trickster's default weight of 5.
                Weight = BindL(config, "炼金术士", "抽取权重", 10, "随机分配时炼金术士被抽中的权重。默认 10。");

                EquivCooldownSeconds = BindL(config, "炼金术士", "等价交换-冷却", 5.0f, "【等价交换】两次触发之间的冷却（秒）。默认 5。设为 0 关闭冷却。");
                // The three literals are joined by + into one list, so every piece but the last
                // must end with a comma. Without it, AntiZooka and Bandages would fuse into one
                // unknown name. Names may contain spaces and hyphens, as in Anti-Rope Spool and
                // Heat Pack; only commas separate them.
                EquivToolItems = BindL(config, "炼金术士", "等价交换-工具物品池",
                    "RopeSpool,ClimbingSpike,RopeShooter,ChainShooter,RescueHook,Anti-Rope Spool,RopeShooterAnti,AntiZooka,"
                    + "Bandages,FirstAidKit,Antidote,Balloon,Dynamite,Lantern,Candle,MagicBean,ScoutCannonItem,PortableStovetopItem,"
                    + "Heat Pack,Sunscreen,Parasol,Glider,Parachute,Binoculars,Compass,Pirate Compass",
                    "【等价交换】只有拾取这些「工具物品」时才触发（英文逗号分隔的预制体名）。\n"
                    + "默认：绳索 / 岩钉 / 绳索炮 / 锁链发射器 / 救援抓钩 / 反重绳索 / 反重绳索炮 / 反重力炮 /\n"
                    + "绷带 / 急救箱 / 解毒剂 / 气球 / 炸药 / 提灯 / 烛台 / 魔豆 / 童子军大炮 / 便携烤炉 /\n"
                    + "暖宝宝 / 防晒喷雾 / 太阳伞 / 滑翔伞 / 自动降落伞 / 望远镜 / 罗盘 / 海盗罗盘。");
                // ---- 【等价交换】「负面」状态池：从中随机抽 1 种增加 ----
                EquivStatusPool = BindL(config, "炼金术士", "等价交换-负面状态池",
                    "Injury,Hunger,Poison,Spores,Hot,Cold,Web,Curse,Petrify",
                    "【等价交换】每次触发时，从状态池中随机抽取 1 种负面状态并增加（STATUSTYPE 名，英文逗号分隔）。\n"
                    + "默认：损伤 / 饥饿 / 中毒 / 孢子 / 炎热 / 寒冷 / 蛛网 / 诅咒 / 石化。\n"
                    + "无法识别的名字会被跳过（并在日志中提示一次）。");
                // Amounts here use the same scale as the Drain and Forbidden amounts, where 1.0 is
                // 100 points.
                EquivStatusAmount = BindL(config, "炼金术士", "等价交换-负面增加", 0.10f,
                    "【等价交换】每次触发的负面状态增加量（0.10 = 10 点）。默认 0.10。\n"
                    + "石化按整数百分比结算，10 点即 +10 石化。");

                // ---- 【等价交换】「转换」转盘配置 ----
                // 「石木」分支：默认只产出 Stone（石头）
                ConvertStoneStickChance = BindL(config, "炼金术士", "等价交换-转换-石头木棍概率", 0.30f, "【等价交换】工具被转化为「石头」（该组物品池默认只有 Stone）的概率。默认 0.30。");
                // The ten conversion chances default to 0.30, 0.25, 0.15, 0.10, 0.075, 0.05, 0.03,
                // 0.025, 0.01 and 0.01, which sum to exactly 1.0. Raising one default without
                // lowering another takes the total above 1.
                ConvertStoneStickItems = BindL(config, "炼金术士", "等价交换-转换-石头木棍物品", "Stone",
                    "【等价交换】该组结果里等概率随机抽取的物品（英文逗号分隔）。默认 Stone（石头）。");
                // 「药材」分支：默认 药材 / 魔豆
                ConvertRootBeanChance = BindL(config, "炼金术士", "等价交换-转换-药材魔豆概率", 0.25f, "【等价交换】工具被转化为「药用根茎 / 魔豆」的概率。默认 0.25。");
                // Both items are drawn with equal chance, so each gets half of the 0.25 branch:
                // 0.125 per conversion by default.
                ConvertRootBeanItems = BindL(config, "炼金术士", "等价交换-转换-药材魔豆物品", "MedicinalRoot,MagicBean",
                    "【等价交换】该组结果里等概率随机抽取的物品。默认 MedicinalRoot,MagicBean。");
                // 「绳索与饮料」分支：默认 绳索 / 能量饮料 / 运动饮料
                ConvertRopeDrinkChance = BindL(config, "炼金术士", "等价交换-转换-绳索饮料概率", 0.15f, "【等价交换】工具被转化为「绳索 / 能量饮料 / 运动饮料」的概率。默认 0.15。");
                // Each of the three items gets 0.15 / 3 = 0.05. RopeSpool is also in the tool pool
                // above.
                ConvertRopeDrinkItems = BindL(config, "炼金术士", "等价交换-转换-绳索饮料物品", "RopeSpool,Energy Drink,Sports Drink",
                    "【等价交换】该组结果里等概率随机抽取的物品。默认 RopeSpool,Energy Drink,Sports Drink。");
                // 「攀爬」分支：默认 岩钉 / 绳索炮 / 锁链发射器 / 童子军大炮 / 救援抓钩
                ConvertClimbToolChance = BindL(config, "炼金术士", "等价交换-转换-攀爬道具概率", 0.1f, "【等价交换】工具被转化为「岩钉 / 绳索炮 / 锁链发射器 / 童子军大炮 / 救援抓钩」的概率。默认 0.10。");
                // Five items share the 0.10 branch, so each gets 0.02 by default.
                ConvertClimbToolItems = BindL(config, "炼金术士", "等价交换-转换-攀爬道具物品",
                    "ClimbingSpike,RopeShooter,ChainShooter,ScoutCannonItem,RescueHook", "【等价交换】该组结果里等概率随机抽取的物品。");
                // 「飘浮」分支：默认 气球 / 一束气球
                ConvertBalloonChance = BindL(config, "炼金术士", "等价交换-转换-气球概率", 0.075f, "【等价交换】工具被转化为「气球 / 一束气球」的概率。默认 0.075。");
                // Balloon is also in the tool pool, but BalloonBunch is not.
                ConvertBalloonItems = BindL(config, "炼金术士", "等价交换-转换-气球物品", "Balloon,BalloonBunch", "【等价交换】该组结果里等概率随机抽取的物品。");
                // 「反重力」分支：默认 反重绳索 / 反重绳索炮 / 反重力炮 / 曼德拉草
                ConvertAntiGravityChance = BindL(config, "炼金术士", "等价交换-转换-反重道具概率", 0.05f, "【等价交换】工具被转化为「反重绳索 / 反重绳索炮 / 反重力炮 / 曼德拉草」的概率。默认 0.05。");
                // Four items share the 0.05 branch, 0.0125 each. Mandrake also appears in the
                // Drain exempt list.
                ConvertAntiGravityItems = BindL(config, "炼金术士", "等价交换-转换-反重道具物品",
                    "Anti-Rope Spool,RopeShooterAnti,AntiZooka,Mandrake", "【等价交换】该组结果里等概率随机抽取的物品。");
                // 「潘多拉」分支
                ConvertPandoraChance = BindL(config, "炼金术士", "等价交换-转换-潘多拉概率", 0.03f, "【等价交换】工具被转化为「潘多拉餐盒」的概率。默认 0.03。");
                // PandorasBox is the only default item here, so the whole 0.03 goes to it. It is
                // also a Drain reward and is Drain-exempt.
                ConvertPandoraItems = BindL(config, "炼金术士", "等价交换-转换-潘多拉物品", "PandorasBox", "【等价交换】该组结果里等概率随机抽取的物品。默认 PandorasBox。");
                // 「炸弹与水晶」分支
                ConvertExplosiveChance = BindL(config, "炼金术士", "等价交换-转换-炸药水晶概率", 0.025f, "【等价交换】工具被转化为「炸药 / 奇怪水晶」的概率。默认 0.025。");
                // Dynamite also appears in the tool pool and as a Drain reward. Each of these
                // bindings keeps its own string, so editing one list leaves the others unchanged.
                ConvertExplosiveItems = BindL(config, "炼金术士", "等价交换-转换-炸药水晶物品", "Dynamite,Strange Gem",
                    "【等价交换】该组结果里等概率随机抽取的物品。");
                // 「雕像」分支（独立低概率：童军雕像）
                ConvertStatueChance = BindL(config, "炼金术士", "等价交换-转换-童军雕像概率", 0.01f, "【等价交换】工具被转化为「童军雕像」的概率。默认 0.01。");
                // ScoutEffigy is also the default of SageStatueItem; the two entries are
                // independent.
                ConvertStatueItems = BindL(config, "炼金术士", "等价交换-转换-童军雕像物品", "ScoutEffigy",
                    "【等价交换】该组结果里等概率随机抽取的物品。默认 ScoutEffigy。");
                // 「玩偶」分支（独立低概率：古老玩偶）
                ConvertDollChance = BindL(config, "炼金术士", "等价交换-转换-古老玩偶概率", 0.01f, "【等价交换】工具被转化为「古老玩偶」的概率。默认 0.01。");
                // AncientIdol is also the default of SageDollItem; changing one does not change
                // the other.
                ConvertDollItems = BindL(config, "炼金术士", "等价交换-转换-古老玩偶物品", "AncientIdol",
                    "【等价交换】该组结果里等概率随机抽取的物品。默认 AncientIdol。");

                // ---- 【能量汲取】 ----
                DrainExemptItems = BindL(config, "炼金术士", "能量汲取-豁免物品", "Mushroom Glow,Sports Drink,MedicinalRoot,Mandrake,PandorasBox,Cure-All",
                    "【能量汲取】这些物品即使可食用也不会被销毁，按正常拾取处理（英文逗号分隔）。\n"
                    + "默认：诡异菇、运动饮料、药用根茎、曼德拉草、潘多拉餐盒、万灵药。");
                // Only adds names to the edible test; it cannot remove items the built-in rules
                // already count as edible.
                DrainExtraEdibleItems = BindL(config, "炼金术士", "能量汲取-额外食物物品", "AloeVera",
                    "【能量汲取】除原版「恢复饥饿 / 食物标签 / 已烤制」判定外，额外视为可食用物品的预制体名（英文逗号分隔）。\n"
                    + "默认 AloeVera（芦荟）。");
                DrainCooldownSeconds = BindL(config, "炼金术士", "能量汲取-冷却", 3.0f,
                    "【能量汲取】两次触发之间的冷却（秒）。默认 3。设为 0 关闭冷却。");
                // Four reductions of 0.025 cancel one Equivalent Exchange gain of 0.10.
                DrainStatusReduce = BindL(config, "炼金术士", "能量汲取-负面削减", 0.025f,
                    "【能量汲取】每次销毁可食用物品时，自身可治愈负面状态的削减量（0.025 = 2.5 点）。\n"
                    + "覆盖损伤 / 饥饿 / 寒冷 / 中毒 / 诅咒 / 困倦 / 炎热 / 孢子 / 蛛网 / 捕蝇草；\n"
                    + "石化由单独的「能量汲取-石化削减」结算。默认 0.025。");
                // This is an int entry on a percent scale, unlike the float amounts around it. The
                // value 3 means 3 percent, not 0.03.
                DrainPetrifyReduce = BindL(config, "炼金术士", "能量汲取-石化削减", 3,
                    "【能量汲取】每次销毁可食用物品时，自身石化削减的点数（百分比整数）。默认 3。设为 0 不削减石化。");
                // Twenty drains at 0.05 add 1.0, the same as one Sage cleanse at its default.
                DrainStamina = BindL(config, "炼金术士", "能量汲取-额外体力", 0.05f,
                    "【能量汲取】每次销毁可食用物品时，自身增加的额外体力（0.05 = 5 点）。默认 0.05。");
                // At the default of 12, twenty-four counted triggers give two reward rolls. A
                // pickup that repeats the previous edible adds nothing to the count.
                DrainRewardEvery = BindL(config, "炼金术士", "能量汲取-触发次数", 12,
                    "【能量汲取】每触发多少次进行一次额外奖励判定。默认 12。设为 0 关闭奖励判定。\n"
                    + "连续拾取与上一次相同的可食用物品时，该次拾取不计入次数累计（避免原地刷同一种食物）。");
                // The three reward chances default to 0.40, 0.50 and 0.10, which sum to 1.0.
                DrainPandoraChance = BindL(config, "炼金术士", "能量汲取-潘多拉概率", 0.40f, "【能量汲取】额外奖励判定中，获得「潘多拉餐盒」的概率。默认 0.40。");
                DrainPandoraItem = BindL(config, "炼金术士", "能量汲取-潘多拉物品", "PandorasBox", "【能量汲取】该奖励的物品预制体名。默认 PandorasBox。");
                DrainCureAllChance = BindL(config, "炼金术士", "能量汲取-万灵药概率", 0.50f, "【能量汲取】额外奖励判定中，获得「万灵药」的概率。默认 0.50。");
                DrainCureAllItem = BindL(config, "炼金术士", "能量汲取-万灵药物品", "Cure-All", "【能量汲取】该奖励的物品预制体名。默认 Cure-All。");
                DrainDynamiteChance = BindL(config, "炼金术士", "能量汲取-炸药概率", 0.10f, "【能量汲取】额外奖励判定中，获得「炸药」的概率。默认 0.10。");
                DrainDynamiteItem = BindL(config, "炼金术士", "能量汲取-炸药物品", "Dynamite", "【能量汲取】该奖励的物品预制体名。默认 Dynamite。\n"
                    + "奖励统一优先放入空物品栏；三个物品栏都满时直接塞入主手并立刻握持。");

                // ---- 【贤者之石】 ----
                SageThreshold = BindL(config, "炼金术士", "贤者之石-触发数量", 12, "【贤者之石】通过【等价交换】累计获得多少个石头后触发一次特殊炼制。默认 12。设为 0 关闭。");
                // Each Sage outcome below is expressed as a chance for the stone that reaches this
                // count.
                SageStatueChance = BindL(config, "炼金术士", "贤者之石-童军雕像概率", 0.25f, "【贤者之石】第 N 个石头变为「童军雕像」的概率。默认 0.25。");
                SageStatueItem = BindL(config, "炼金术士", "贤者之石-童军雕像物品", "ScoutEffigy", "【贤者之石】该结果的物品预制体名。默认 ScoutEffigy。");
                SageDollChance = BindL(config, "炼金术士", "贤者之石-古老玩偶概率", 0.10f, "【贤者之石】第 N 个石头变为「古老玩偶」的概率。默认 0.10。");
                SageDollItem = BindL(config, "炼金术士", "贤者之石-古老玩偶物品", "AncientIdol", "【贤者之石】该结果的物品预制体名。默认 AncientIdol。");
                // Five gems share this 0.05, so each gets 0.01 by default.
                SageGemChance = BindL(config, "炼金术士", "贤者之石-童军宝石概率", 0.05f, "【贤者之石】第 N 个石头变为「童军宝石（五选一）」的概率。默认 0.05。");
                SageGemItems = BindL(config, "炼金术士", "贤者之石-童军宝石物品",
                    "Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor",
                    "【贤者之石】该结果里等概率随机抽取的童军宝石（英文逗号分隔）。\n"
                    + "默认：童军的毅力 / 进取 / 盛情 / 野心 / 荣耀。");
                // By the description's rule, the remainder is 1 − (0.25 + 0.10 + 0.05) = 0.60 with
                // the defaults. Raising the three chances shrinks this branch.
                SageCleanseEnabled = BindL(config, "炼金术士", "贤者之石-清负-启用", true,
                    "【贤者之石】剩余概率（不与上面三项命中时）：石头消失，清空自身所有负面状态、增加额外体力并获得一次无敌。默认 true。");
                SageCleanseStamina = BindL(config, "炼金术士", "贤者之石-清负-额外体力", 1.0f,
                    "【贤者之石】清负分支增加的额外体力（1.0 = 100 点）。默认 1.0。");
                SageCleanseInvincible = BindL(config, "炼金术士", "贤者之石-清负-无敌", true,
                    "【贤者之石】清负分支是否额外获得一次无敌。默认 true。");

                // ---- 【禁忌炼成】 ----
                ForbiddenIntervalSeconds = BindL(config, "炼金术士", "禁忌炼成-检测间隔", 0.5f,
                    "【禁忌炼成】每隔多少秒检测一次「是否背起了另一名玩家」（秒）。默认 0.5。设为 0 关闭该效果。");
                // The zombie branch takes the remaining 1 − 0.7 = 0.3.
                ForbiddenSkeletonChance = BindL(config, "炼金术士", "禁忌炼成-骷髅概率", 0.7f,
                    "【禁忌炼成】背起玩家时，把该玩家直接变为骷髅的概率；其余概率走「诅咒头骨 + 僵尸」分支。默认 0.70。");
                ForbiddenSelfCurse = BindL(config, "炼金术士", "禁忌炼成-自身诅咒", 0.2f,
                    "【禁忌炼成】「变为骷髅」分支中，自身增加的诅咒（0.20 = 20 点）。默认 0.20。");
                // Both prefab names are used only by the 0.3 branch at the default chance.
                ForbiddenSkullItem = BindL(config, "炼金术士", "禁忌炼成-诅咒头骨物品", "Cursed Skull",
                    "【禁忌炼成】「诅咒头骨 + 僵尸」分支中，强制被背者使用的物品预制体名。默认 Cursed Skull。");
                ForbiddenZombieItem = BindL(config, "炼金术士", "禁忌炼成-僵尸物品", "MushroomZombie",
                    "【禁忌炼成】「诅咒头骨 + 僵尸」分支中，在被背者原地生成的僵尸预制体名。默认 MushroomZombie。");
            }
        }
        /// <summary>
        /// This class is not partial and its setters are private, so only Initialize assigns these
        /// entries. Reading any of them earlier gives null.
        /// </summary>
        public class TricksterConfig
        {
            public ConfigEntry<bool> Enabled { get; private set; }
            public ConfigEntry<int> MaxPlayers { get; private set; }
            public ConfigEntry<int> MinPlayers { get; private set; }
            public ConfigEntry<int> Weight { get; private set; }
            public ConfigEntry<float> SugarIntervalSeconds { get; private set; }
            public ConfigEntry<float> SugarRadius { get; private set; }
            public ConfigEntry<float> SugarSelfStaminaPerPlayer { get; private set; }
            public ConfigEntry<string> CandyPool { get; private set; }
            public ConfigEntry<int> CandyWeightTrailMix { get; private set; }
            public ConfigEntry<int> CandyWeightMarshmallow { get; private set; }
            public ConfigEntry<int> CandyWeightLollipop { get; private set; }
            public ConfigEntry<float> PickupCandyChance { get; private set; }
            public ConfigEntry<string> PickupCandyBlacklist { get; private set; }
            public ConfigEntry<float> TrickDrowsy { get; private set; }
            public ConfigEntry<float> TrickTransferChance { get; private set; }
            public ConfigEntry<int> TrickPandoraCount { get; private set; }
            public ConfigEntry<float> TrickPandoraIntervalSeconds { get; private set; }
            public ConfigEntry<float> TrickTransferIntervalSeconds { get; private set; }
            public ConfigEntry<float> TrickSelfDrowsy { get; private set; }
            public ConfigEntry<string> CavityItems { get; private set; }
            public ConfigEntry<float> CavityInjury { get; private set; }

            /// <summary>
            /// Uses its own section string throughout, so Trickster entries form one block apart
            /// from the Alchemist block.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = BindL(config, "捣蛋鬼", "启用职业", true, "是否启用捣蛋鬼职业。");

                // The default allows two players, against one for the Alchemist.
                MaxPlayers = BindL(config, "捣蛋鬼", "最大人数", 2, "捣蛋鬼最多分配给几名玩家。设为 0 表示不限制。默认 2。");
                MinPlayers = BindL(config, "捣蛋鬼", "最小人数", 0, "捣蛋鬼最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "捣蛋鬼", "抽取权重", 5, "随机分配时捣蛋鬼被抽中的权重。默认 5。");

                // Per the description, 0 turns the effect off rather than making it fire every
                // frame.
                SugarIntervalSeconds = BindL(config, "捣蛋鬼", "发糖-触发间隔", 120f, "【发糖】每隔多少秒自动为自身半径内的玩家发一次糖（秒）。默认 120。设为 0 关闭本效果。");
                SugarRadius = BindL(config, "捣蛋鬼", "发糖-半径", 30f, "【发糖】作用半径（米），半径内**不包括自己**的其他玩家每人判定一次。默认 30。");
                // Candying four other players adds 4 × 0.05 = 0.20.
                SugarSelfStaminaPerPlayer = BindL(config, "捣蛋鬼", "发糖-自身每人额外体力", 0.05f, "【发糖】每成功使一名玩家获得糖果，自身增加的额外体力（0.05 = 5 点）。默认 0.05。");
                CandyPool = BindL(config, "捣蛋鬼", "糖果池", "TrailMix,Marshmallow,Lollipop",
                    "【发糖】可发放的糖果物品池（英文逗号分隔的预制体名，权重见下方三项）。默认：\n"
                    + "TrailMix 混合坚果 / Marshmallow 棉花糖 / Lollipop 大棒棒糖。\n"
                    + "填错或留空时退回「混合坚果 / 棉花糖 / 大棒棒糖」的默认三项。");
                // The weights 5, 3 and 1 total 9, so TrailMix is weighted 5 of 9 and Lollipop 1 of
                // 9. Each weight is bound by item name, not by position in the pool.
                CandyWeightTrailMix = BindL(config, "捣蛋鬼", "糖果权重-混合坚果", 5, "【发糖】混合坚果 TrailMix 的抽取权重。默认 5。");
                CandyWeightMarshmallow = BindL(config, "捣蛋鬼", "糖果权重-棉花糖", 3, "【发糖】棉花糖 Marshmallow 的抽取权重。默认 3。");
                CandyWeightLollipop = BindL(config, "捣蛋鬼", "糖果权重-大棒棒糖", 1, "【发糖】大棒棒糖 Lollipop 的抽取权重。默认 1。");

                // ---- 拾取替换 ----
                PickupCandyChance = BindL(config, "捣蛋鬼", "拾取变糖概率", 1.0f,
                    "拾取**可食用物品**时把它替换为随机糖果的概率。默认 1（必定替换），设为 0 关闭。\n"
                    + "糖果从「糖果池」按同一套权重抽取；命中「拾取变糖黑名单」的物品不受影响。");
                // The blacklist holds every default pool candy, so a candy that replaced a pickup
                // is not itself replaced when picked up.
                PickupCandyBlacklist = BindL(config, "捣蛋鬼", "拾取变糖黑名单",
                    "Mushroom Glow,TrailMix,Marshmallow,Lollipop,Cure-All,PandorasBox",
                    "拾取这些物品时不替换为糖果（英文逗号分隔的预制体名）。默认：\n"
                    + "诡异菇 / 混合坚果 / 棉花糖 / 大棒棒糖 / 万灵药 / 潘多拉餐盒。\n"
                    + "前四种是转职触发物与糖果本身（避免自替换），后两种是药剂与魔盒。");

                TrickDrowsy = BindL(config, "捣蛋鬼", "捣蛋-困倦", 0.15f, "【捣蛋】受影响的玩家物品栏已满时，改为增加的困倦（0.15 = 15 点）。默认 0.15。");
                // The Pandora branch gets the remaining 1 − 0.7 = 0.3.
                TrickTransferChance = BindL(config, "捣蛋鬼", "捣蛋-转移概率", 0.7f, "【捣蛋】特殊判定中「转移物品」的概率；其余概率走「连续施加潘多拉」分支。默认 0.70。");
                // Three applications spaced 1 second apart span 2 seconds from the first to the
                // last.
                TrickPandoraCount = BindL(config, "捣蛋鬼", "捣蛋-潘多拉次数", 3, "【捣蛋】潘多拉分支对该玩家连续施加潘多拉效果的次数。默认 3。设为 0 关闭该分支。");
                TrickPandoraIntervalSeconds = BindL(config, "捣蛋鬼", "捣蛋-潘多拉间隔", 1f, "【捣蛋】潘多拉分支相邻两次施加的间隔（秒）。默认 1。");
                // With the default of 1 second, three queued transfers finish 2 seconds after the
                // first.
                TrickTransferIntervalSeconds = BindL(config, "捣蛋鬼", "捣蛋-转移间隔", 1f,
                    "【捣蛋】相邻两次「转移物品」的最小间隔（秒）。默认 1。\n"
                    + "一次发糖可能同时捣蛋多名玩家；若同一帧连续转移，物品栏 / 背包的同步尚未完成，\n"
                    + "多件物品可能因容量判定重叠而丢失。用队列按该间隔依次发放可避免。");
                // Affecting four players adds 4 × 0.05 = 0.20 drowsiness to the Trickster.
                TrickSelfDrowsy = BindL(config, "捣蛋鬼", "捣蛋-自身困倦", 0.05f, "【捣蛋】每影响一名玩家（无论走转移还是潘多拉），自身增加的困倦（0.05 = 5 点）。默认 0.05。");

                // ---- 【蛀牙】 ----
                CavityItems = BindL(config, "捣蛋鬼", "蛀牙-物品", "Marshmallow,Lollipop",
                    "【蛀牙】食用这些物品时自身受到损伤（英文逗号分隔的预制体名）。\n"
                    + "默认：棉花糖 Marshmallow / 大棒棒糖 Lollipop。");
                // Four cavity candies add 0.10, matching one Equivalent Exchange gain at its
                // default.
                CavityInjury = BindL(config, "捣蛋鬼", "蛀牙-损伤", 0.025f, "【蛀牙】每次食用上述物品后自身增加的损伤（0.025 = 2.5 点）。默认 0.025。");
            }
        }
    }
}
