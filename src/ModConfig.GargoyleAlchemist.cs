/*
 * Defines the settings for two roles. Initialize binds each gargoyle setting to the given config
 * file, all under one section. Each call passes ModConfig.BindL the file, the section, a key, a
 * default value and a description, and the result is stored in the matching property. The
 * alchemist class only declares typed entries, grouped into equivalence, conversion, drain, sage
 * and forbidden-experiment settings. The gargoyle entries hold nothing until Initialize has run,
 * so it must be called before they are read.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

namespace RollOfTheScout
{
    public static partial class ModConfig
    {
        // ========================= 石像鬼：配置 =========================
        public partial class GargoyleConfig
        {
            /// <summary>
            /// Binds in the order of the four ability groups: stone body, petrify, shell break and
            /// light aversion, then guard. Each group comes after the role-wide enable, count and
            /// weight entries. Keys are unique within the section, and the value type of each entry
            /// follows its default: bool, int, float or string.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = ModConfig.BindL(config, "石像鬼", "启用职业", true, "是否启用石像鬼职业。");
                // According to its description, 0 here means no upper limit rather than zero
                // players.
                MaxPlayers = ModConfig.BindL(config, "石像鬼", "最大人数", 1, "石像鬼最多分配给几名玩家。设为 0 表示不限制。默认 1。");
                // The description says this role is filled first when fewer than this many players
                // hold it.
                MinPlayers = ModConfig.BindL(config, "石像鬼", "最小人数", 0, "石像鬼最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // This is a relative weight, so its odds depend on the other roles' weights and
                // not on a fixed percentage.
                Weight = ModConfig.BindL(config, "石像鬼", "抽取权重", 5, "随机分配时石像鬼被抽中的权重。默认 5（需要长期站桩，负面代价较重）。");

                // ---- 石躯 ----
                InitialPetrify = ModConfig.BindL(config, "石像鬼", "石躯-初始石化", 0.4f, "【石躯】开局初始自带的石化值（0.40 = 40 点）。默认 0.40。");
                // Per the description, 0 turns off displacement checks, so the stationary gain and
                // moving loss below then never apply.
                MoveCheckIntervalSeconds = ModConfig.BindL(config, "石像鬼", "石躯-位移检测间隔", 5f, "【石躯】每隔多少秒记录并检测一次位置（秒）。默认 5。设为 0 关闭位移检测。");
                // The movement between two consecutive samples is compared against this distance.
                // With the 5 s interval, under 1 m in 5 s counts as stationary.
                MoveThresholdMeters = ModConfig.BindL(config, "石像鬼", "石躯-静止位移阈值", 1f, "【石躯】两次检测之间位移小于该值（米）视为「静止」。默认 1.0。");
                // Petrify uses two scales. Int entries like this one are whole percent, while
                // InitialPetrify uses a fraction. By the descriptions, 0.40 equals 40 on this
                // scale.
                StationaryPetrifyGain = ModConfig.BindL(config, "石像鬼", "石躯-静止石化增加", 5, "【石躯】判定为静止时，每次检测增加的石化值（百分比整数）。默认 5。");
                // Worked example with defaults: the start is 40, the gain is 5 per check and the
                // cap is 80. That takes (80-40)/5 = 8 checks, or 40 s of standing still, to reach
                // the cap.
                PetrifyCap = ModConfig.BindL(config, "石像鬼", "石躯-石化上限", 80, "【石躯】站立增加的石化上限：达到该值后不再因静止而增加。默认 80。");
                // Loss is much slower than gain. At 1 per 5 s check, moving from 80 back down to
                // 40 takes 40 checks, or 200 s.
                MovingPetrifyLoss = ModConfig.BindL(config, "石像鬼", "石躯-移动石化减少", 1, "【石躯】判定为移动时，每次检测减少的石化值（百分比整数）。默认 1。");
                // This status check runs on its own timer, separate from the displacement check.
                // Its benefits are tiered by the float thresholds that follow.
                StatusCheckIntervalSeconds = ModConfig.BindL(config, "石像鬼", "石躯-状态检测间隔", 10f, "【石躯】每隔多少秒按石化值结算一次状态收益（秒）。默认 10。设为 0 关闭。");

                // The thresholds rise in tiers of 0.30, 0.50, 0.70 and 0.80. By its description,
                // each tier applies at "reaches", so a value exactly at a threshold qualifies.
                DrowsyThreshold = ModConfig.BindL(config, "石像鬼", "石躯-困倦阈值", 0.30f, "【石躯】石化达到该值时，开始削减困倦（0.30 = 30 点）。默认 0.30。");
                DrowsyReduce = ModConfig.BindL(config, "石像鬼", "石躯-困倦削减", 0.25f, "【石躯】每次状态检测削减的困倦（0.25 = 25 点）。默认 0.25。");
                // One threshold gates three effects: the stamina gain and the poison and spore
                // reductions bound next.
                StaminaThreshold = ModConfig.BindL(config, "石像鬼", "石躯-额外体力阈值", 0.50f, "【石躯】石化达到该值时，额外获得体力 / 削减中毒与孢子（0.50 = 50 点）。默认 0.50。");
                StaminaGain = ModConfig.BindL(config, "石像鬼", "石躯-额外体力", 5f, "【石躯】每次状态检测增加的额外体力。默认 5。");
                PoisonReduce = ModConfig.BindL(config, "石像鬼", "石躯-中毒削减", 0.30f, "【石躯】每次状态检测削减的中毒（0.30 = 30 点）。默认 0.30。");
                SporesReduce = ModConfig.BindL(config, "石像鬼", "石躯-孢子削减", 0.30f, "【石躯】每次状态检测削减的孢子（0.30 = 30 点）。默认 0.30。");
                // Hunger's per-check cut is only 0.025, far below the 0.50 for cold and heat. At
                // the 10 s interval, that is 2.5 points per check.
                HungerThreshold = ModConfig.BindL(config, "石像鬼", "石躯-饥饿阈值", 0.70f, "【石躯】石化达到该值时，额外削减饥饿 / 寒冷 / 炎热（0.70 = 70 点）。默认 0.70。");
                HungerReduce = ModConfig.BindL(config, "石像鬼", "石躯-饥饿削减", 0.025f, "【石躯】每次状态检测削减的饥饿（0.025 = 2.5 点）。默认 0.025。");
                ColdReduce = ModConfig.BindL(config, "石像鬼", "石躯-寒冷削减", 0.50f, "【石躯】每次状态检测削减的寒冷（0.50 = 50 点）。默认 0.50。");
                HotReduce = ModConfig.BindL(config, "石像鬼", "石躯-炎热削减", 0.50f, "【石躯】每次状态检测削减的炎热（0.50 = 50 点）。默认 0.50。");

                // The default 0.80 matches the stationary cap of 80, so standing still alone can
                // reach this tier.
                InvincibleThreshold = ModConfig.BindL(config, "石像鬼", "石躯-无敌阈值", 0.80f, "【石躯】石化达到该值时，每次状态检测获得一次无敌（0.80 = 80 点）。默认 0.80。");
                // This toggle is separate from the threshold, so the tier can be turned off
                // without changing the value.
                InvincibleEnabled = ModConfig.BindL(config, "石像鬼", "石躯-无敌启用", true, "【石躯】是否启用「石化 ≥ 阈值时获得无敌」。默认 true。");

                // ---- 石化 ----
                FoodPetrifyThreshold = ModConfig.BindL(config, "石像鬼", "石化-食物石化阈值", 30,
                    "【石化】自身石化达到该值时，拾取可食用物品会被变成石头（百分比整数）。默认 30。");
                // The food and stone names default to the same prefab, "Stone". Food turned to
                // stone therefore matches StoneItem unless one of the two is changed.
                FoodToStoneItem = ModConfig.BindL(config, "石像鬼", "石化-食物变石物品", "Stone",
                    "【石化】可食用物品被转化成的物品预制体名。默认 Stone（石头）。");
                // Entries are separated by English commas. Names with spaces, such as "Mushroom
                // Glow", are kept whole within one entry.
                FoodExemptItems = ModConfig.BindL(config, "石像鬼", "石化-食物豁免物品", "Mushroom Glow,Cure-All,PandorasBox",
                    "【石化】这些可食用物品即使达到阈值也不会变成石头（英文逗号分隔）。\n" +
                    "默认：诡异菇 Mushroom Glow、万灵药 Cure-All、潘多拉餐盒 PandorasBox。");
                StoneItem = ModConfig.BindL(config, "石像鬼", "石化-石头物品", "Stone",
                    "【石化】触发随机判定的「石头」物品预制体名。默认 Stone。");
                StatueItem = ModConfig.BindL(config, "石像鬼", "石化-雕像物品", "ScoutEffigy",
                    "【石化】2.5% 分支把石头变成的物品预制体名。默认 ScoutEffigy（童军雕像）。");
                // The five default stone-branch chances sum to exactly 1.0: 0.30 + 0.30 + 0.30 +
                // 0.075 + 0.025.
                StoneNoChangeChance = ModConfig.BindL(config, "石像鬼", "石化-石头-无变化概率", 0.30f,
                    "【石化】拾取石头时「无变化」的概率。默认 0.30。");
                StonePetrifyStaminaChance = ModConfig.BindL(config, "石像鬼", "石化-石头-石化回体概率", 0.30f,
                    "【石化】拾取石头时「+石化 / -损伤 / +额外体力」的概率。默认 0.30。");
                StonePetrifyGain = ModConfig.BindL(config, "石像鬼", "石化-石头-石化回体-石化", 5,
                    "【石化】该分支增加的石化值（百分比整数）。默认 5。");
                StoneInjuryReduce = ModConfig.BindL(config, "石像鬼", "石化-石头-石化回体-损伤", 0.05f,
                    "【石化】该分支削减的损伤（0.05 = 5 点）。默认 0.05。");
                StoneStaminaGain = ModConfig.BindL(config, "石像鬼", "石化-石头-石化回体-体力", 10f,
                    "【石化】该分支增加的额外体力。默认 10。");
                StoneHungerSprintChance = ModConfig.BindL(config, "石像鬼", "石化-石头-解饿加速概率", 0.30f,
                    "【石化】拾取石头时「-饥饿 / 获得一次加速」的概率。默认 0.30。");
                StoneHungerReduce = ModConfig.BindL(config, "石像鬼", "石化-石头-解饿加速-饥饿", 0.10f,
                    "【石化】该分支削减的饥饿（0.10 = 10 点）。默认 0.10。");
                StoneSprintEnabled = ModConfig.BindL(config, "石像鬼", "石化-石头-解饿加速-加速", true,
                    "【石化】该分支是否给予一次加速（结束不清除困倦）。默认 true。");
                // The description says this cleanse excludes curse and petrify, so those two stay
                // in place.
                StoneCleanseChance = ModConfig.BindL(config, "石像鬼", "石化-石头-清负概率", 0.075f,
                    "【石化】拾取石头时「清除负面（诅咒与石化除外）+ 获得一次无敌」的概率。默认 0.075。");
                StoneCleanseInvincible = ModConfig.BindL(config, "石像鬼", "石化-石头-清负-无敌", true,
                    "【石化】清负分支是否额外给予一次无敌。默认 true。");
                // The statue outcome is split further by the two thresholds below. It also clears
                // petrify by StoneStatuePetrifyClear.
                StoneStatueChance = ModConfig.BindL(config, "石像鬼", "石化-石头-雕像概率", 0.025f,
                    "【石化】拾取石头时触发「化成童军雕像」特殊判定的概率。默认 0.025。");
                // Example: with petrify at 60, which is at least 50 but under 70, the 0.05 curse
                // is added. At 75 no curse is added.
                StoneStatueLowThreshold = ModConfig.BindL(config, "石像鬼", "石化-石头-雕像-低档阈值", 50,
                    "【石化】雕像判定的低档石化阈值：≥该值但 < 高档阈值时，额外 +诅咒。默认 50。");
                StoneStatueHighThreshold = ModConfig.BindL(config, "石像鬼", "石化-石头-雕像-高档阈值", 70,
                    "【石化】雕像判定的高档石化阈值：≥该值时不加诅咒。默认 70。");
                StoneStatueCurse = ModConfig.BindL(config, "石像鬼", "石化-石头-雕像-诅咒", 0.05f,
                    "【石化】低档雕像分支增加的诅咒（0.05 = 5 点）。默认 0.05。");
                // Like ShellPetrifyClear, 100 removes all petrify, per the description. Smaller
                // values remove only part of it.
                StoneStatuePetrifyClear = ModConfig.BindL(config, "石像鬼", "石化-石头-雕像-清空石化", 100,
                    "【石化】雕像分支清空的石化值（100 = 清零）。默认 100。");

                // ---- 破壳 ----
                ShellIntervalSeconds = ModConfig.BindL(config, "石像鬼", "破壳-间隔", 20f, "【破壳】每隔多少秒检测一次（秒）。默认 20。设为 0 关闭。");
                // Per the description, the cooldown also pauses the 20 s checks, so no petrify
                // test happens until it ends.
                ShellCooldownSeconds = ModConfig.BindL(config, "石像鬼", "破壳-冷却", 180f,
                    "【破壳】每次成功触发后的冷却时长（秒）。冷却期间不再检测石化，也不会再次触发。默认 180。");
                // This test is strict. With defaults, standing still stops at exactly 80, which
                // does not pass a >80 test. Another gain, such as the stone branch's +5 or light
                // aversion's +10, is needed.
                ShellPetrifyThreshold = ModConfig.BindL(config, "石像鬼", "破壳-石化阈值", 80,
                    "【破壳】石化必须大于该值才触发（百分比整数）。默认 80（即 >80）。");
                ShellPetrifyClear = ModConfig.BindL(config, "石像鬼", "破壳-清空石化", 100, "【破壳】触发时清空的石化值（100 = 清零）。默认 100。");
                // This radius includes the caster. GuardRadius, by contrast, excludes the caster.
                ShellRadius = ModConfig.BindL(config, "石像鬼", "破壳-半径", 15f, "【破壳】效果半径（米），含自己。默认 15。");
                ShellDrowsyReduce = ModConfig.BindL(config, "石像鬼", "破壳-困倦削减", 1f,
                    "【破壳】为半径内所有玩家削减的困倦（1.00 = 100 点）。默认 1.00。");
                ShellStaminaGain = ModConfig.BindL(config, "石像鬼", "破壳-额外体力", 20f, "【破壳】为半径内所有玩家增加的额外体力。默认 20。");
                ShellInvincible = ModConfig.BindL(config, "石像鬼", "破壳-无敌", true, "【破壳】触发时是否给自身一次无敌。默认 true。");
                ShellSprint = ModConfig.BindL(config, "石像鬼", "破壳-加速", true, "【破壳】触发时是否给自身一次加速。默认 true。");
                ShellInfiniteStamina = ModConfig.BindL(config, "石像鬼", "破壳-无限体力", true, "【破壳】触发时是否给自身一次无限体力。默认 true。");

                // ---- 畏光 ----
                LightIntervalSeconds = ModConfig.BindL(config, "石像鬼", "畏光-间隔", 10f, "【畏光】每隔多少秒检测一次白天与困倦（秒）。默认 10。设为 0 关闭。");
                // This compares with an int percent, unlike LightDrowsyThreshold, which compares
                // drowsiness as a float fraction.
                LightLowPetrifyThreshold = ModConfig.BindL(config, "石像鬼", "畏光-低石化阈值", 30,
                    "【畏光】仅当自身石化低于该值时才在白天叠加困倦（百分比整数）。默认 30。");
                LightDayDrowsy = ModConfig.BindL(config, "石像鬼", "畏光-白天困倦", 0.15f,
                    "【畏光】白天且石化低于阈值时，每次检测增加的困倦（0.15 = 15 点）。默认 0.15。");
                // Crossing this adds both injury and 10 petrify. That extra petrify can push the
                // gargoyle past the shell-break threshold.
                LightDrowsyThreshold = ModConfig.BindL(config, "石像鬼", "畏光-困倦阈值", 0.50f,
                    "【畏光】困倦达到该值时，额外增加损伤与石化（0.50 = 50 点）。默认 0.50。");
                LightDrowsyInjury = ModConfig.BindL(config, "石像鬼", "畏光-困倦损伤", 0.025f,
                    "【畏光】困倦达到阈值时增加的损伤（0.025 = 2.5 点）。默认 0.025。");
                LightDrowsyPetrify = ModConfig.BindL(config, "石像鬼", "畏光-困倦石化", 10,
                    "【畏光】困倦达到阈值时增加的石化值（百分比整数）。默认 10。");

                // ---- 守护 ----
                GuardIntervalSeconds = ModConfig.BindL(config, "石像鬼", "守护-间隔", 60f, "【守护】每隔多少秒检测一次（秒）。默认 60。设为 0 关闭。");
                // The default of 60 sits below the cap of 80, so standing long enough keeps this
                // trigger active every 60 s.
                GuardPetrifyThreshold = ModConfig.BindL(config, "石像鬼", "守护-石化阈值", 60, "【守护】自身石化达到该值时触发（百分比整数）。默认 60。");
                // Only other players within 20 m are affected. The injury reduction and the
                // invincibility each apply to each of them.
                GuardRadius = ModConfig.BindL(config, "石像鬼", "守护-半径", 20f, "【守护】作用半径（米），不含自己。默认 20。");
                GuardInjuryReduce = ModConfig.BindL(config, "石像鬼", "守护-损伤削减", 0.05f, "【守护】为半径内其他玩家削减的损伤（0.05 = 5 点）。默认 0.05。");
                GuardInvincible = ModConfig.BindL(config, "石像鬼", "守护-无敌", true, "【守护】是否给半径内其他玩家各一次无敌。默认 true。");
            }
        }

        // ========================= 炼金术士：配置 =========================
        public partial class AlchemistConfig
        {
            /// <summary>
            /// Every entry has a private setter, so only code inside this class can assign it.
            /// Until that happens, each reads as null.
            /// </summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            public ConfigEntry<int> MaxPlayers { get; private set; }
            public ConfigEntry<int> MinPlayers { get; private set; }
            public ConfigEntry<int> Weight { get; private set; }

            // —— 等价 ——
            public ConfigEntry<float> EquivCooldownSeconds { get; private set; }
            /// <summary>
            /// The tool list and status pool are strings. How they are split into separate entries
            /// is left to the code that reads them.
            /// </summary>
            public ConfigEntry<string> EquivToolItems { get; private set; }
            public ConfigEntry<string> EquivStatusPool { get; private set; }
            public ConfigEntry<float> EquivStatusAmount { get; private set; }

            // —— 转化 ——
            public ConfigEntry<float> ConvertStoneStickChance { get; private set; }
            /// <summary>
            /// The conversion group is made of paired entries, a chance followed by its item list,
            /// with ten pairs in all.
            /// </summary>
            public ConfigEntry<string> ConvertStoneStickItems { get; private set; }
            public ConfigEntry<float> ConvertRootBeanChance { get; private set; }
            public ConfigEntry<string> ConvertRootBeanItems { get; private set; }
            public ConfigEntry<float> ConvertRopeDrinkChance { get; private set; }
            public ConfigEntry<string> ConvertRopeDrinkItems { get; private set; }
            public ConfigEntry<float> ConvertClimbToolChance { get; private set; }
            public ConfigEntry<string> ConvertClimbToolItems { get; private set; }
            public ConfigEntry<float> ConvertBalloonChance { get; private set; }
            public ConfigEntry<string> ConvertBalloonItems { get; private set; }
            public ConfigEntry<float> ConvertAntiGravityChance { get; private set; }
            public ConfigEntry<string> ConvertAntiGravityItems { get; private set; }
            public ConfigEntry<float> ConvertPandoraChance { get; private set; }
            public ConfigEntry<string> ConvertPandoraItems { get; private set; }
            public ConfigEntry<float> ConvertExplosiveChance { get; private set; }
            public ConfigEntry<string> ConvertExplosiveItems { get; private set; }
            public ConfigEntry<float> ConvertStatueChance { get; private set; }
            public ConfigEntry<string> ConvertStatueItems { get; private set; }
            public ConfigEntry<float> ConvertDollChance { get; private set; }
            public ConfigEntry<string> ConvertDollItems { get; private set; }

            // —— 抽取 ——
            public ConfigEntry<string> DrainExemptItems { get; private set; }
            /// <summary>
            /// The exempt and extra-edible lists both adjust which items the drain accepts: the
            /// first removes items and the second adds them.
            /// </summary>
            public ConfigEntry<string> DrainExtraEdibleItems { get; private set; }
            public ConfigEntry<float> DrainCooldownSeconds { get; private set; }
            public ConfigEntry<float> DrainStatusReduce { get; private set; }
            public ConfigEntry<int> DrainPetrifyReduce { get; private set; }
            public ConfigEntry<float> DrainStamina { get; private set; }
            /// <summary>
            /// This is an int count, unlike the float cooldown and amount entries around it.
            /// </summary>
            public ConfigEntry<int> DrainRewardEvery { get; private set; }
            public ConfigEntry<float> DrainPandoraChance { get; private set; }
            public ConfigEntry<string> DrainPandoraItem { get; private set; }
            public ConfigEntry<float> DrainCureAllChance { get; private set; }
            public ConfigEntry<string> DrainCureAllItem { get; private set; }
            public ConfigEntry<float> DrainDynamiteChance { get; private set; }
            public ConfigEntry<string> DrainDynamiteItem { get; private set; }

            // —— 智者 ——
            public ConfigEntry<int> SageThreshold { get; private set; }
            /// <summary>
            /// Statue and doll each name a single item, while the gem entry holds a list of items.
            /// </summary>
            public ConfigEntry<float> SageStatueChance { get; private set; }
            public ConfigEntry<string> SageStatueItem { get; private set; }
            public ConfigEntry<float> SageDollChance { get; private set; }
            public ConfigEntry<string> SageDollItem { get; private set; }
            public ConfigEntry<float> SageGemChance { get; private set; }
            public ConfigEntry<string> SageGemItems { get; private set; }
            public ConfigEntry<bool> SageCleanseEnabled { get; private set; }
            public ConfigEntry<float> SageCleanseStamina { get; private set; }
            public ConfigEntry<bool> SageCleanseInvincible { get; private set; }

            // —— 禁忌实验 ——
            public ConfigEntry<float> ForbiddenIntervalSeconds { get; private set; }
            /// <summary>
            /// The skull and zombie entries each name one item, and the self-curse entry is a float
            /// amount.
            /// </summary>
            public ConfigEntry<float> ForbiddenSkeletonChance { get; private set; }
            public ConfigEntry<float> ForbiddenSelfCurse { get; private set; }
            public ConfigEntry<string> ForbiddenSkullItem { get; private set; }
            public ConfigEntry<string> ForbiddenZombieItem { get; private set; }
        }
    }
}
