/*
 * Declares the configuration entries for five roles as nested classes of the static ModConfig:
 * Savage, Scout, StandardBearer, Dancer and Daihao. Each class exposes BepInEx ConfigEntry
 * properties with private setters. Where an Initialize method is present, it fills those
 * properties by calling ModConfig.BindL with the role's section string, a key, a default value and
 * a user-facing description. Callers must call Initialize with the plugin's ConfigFile before
 * reading any entry's Value. Amounts are floats on a scale where 0.025 is described as 2.5 points,
 * and interval settings are in seconds.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    /// <summary>
    /// 统一配置中心：整个模块的「配置文件」只知道有哪些配置（数据层）。
    /// </summary>
    public static partial class ModConfig
    {
        // ---- 野人 ----
        public partial class SavageConfig
        {
            /// <summary>不拿拿：发放的物品预制体名（粉香蕉 = Berrynana Pink）。</summary>
            public BepInEx.Configuration.ConfigEntry<string> BananaItem { get; private set; }
            /// <summary>不拿拿：每次发放数量（优先放物品栏，满则脚下生成）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> BananaCount { get; private set; }
            /// <summary>知识污染：命中的来源物品会被替换成的「目标物品」预制体名（默认 FireWood 木棍）。</summary>
            public BepInEx.Configuration.ConfigEntry<string> PickupTargetItem { get; private set; }
            /// <summary>知识污染：会被替换的「来源物品」预制体名，英文逗号分隔（默认 岩钉/绳索炮/锁链/抓钩/反重力炮）。</summary>
            public BepInEx.Configuration.ConfigEntry<string> PickupSourceItems { get; private set; }

            /// <summary>
            /// Binds every Savage entry under the single section "野人" and stores each BindL result
            /// in its property. Calling it again with another ConfigFile replaces every property
            /// with what BindL returns for that file.
            /// </summary>
            public void Initialize(BepInEx.Configuration.ConfigFile config)
            {
                // The four role-wide settings use the same keys in every Initialize in this
                // document: 启用职业, 最大人数, 最小人数 and 抽取权重. Only the section string tells one role's
                // copies apart, so that string must differ between roles.
                Enabled = ModConfig.BindL(config, "野人", "启用职业", true,
                    "是否启用野人职业。");
                MaxPlayers = ModConfig.BindL(config, "野人", "最大人数", 1,
                    "野人最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = ModConfig.BindL(config, "野人", "最小人数", 0,
                    "野人最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = ModConfig.BindL(config, "野人", "抽取权重", 10,
                    "随机分配时野人被抽中的权重。");
                // The interval and the two cleanse amounts act together. At the defaults of 5 s
                // and 0.025, one minute gives 12 cleanses, so 12 × 0.025 = 0.3 poison and 0.3
                // spores are removed per minute.
                CleanseIntervalSeconds = ModConfig.BindL(config, "野人", "自然韧性-触发间隔", 5f,
                    "自然韧性：每隔多少秒为野人清除一次中毒与孢子（秒）。默认 5。");
                CleansePoison = ModConfig.BindL(config, "野人", "自然韧性-中毒量", 0.025f,
                    "自然韧性：每次清除的中毒值（0.025 = 2.5 点，为引擎最小有效步长）。设为 0 关闭。");
                CleanseSpores = ModConfig.BindL(config, "野人", "自然韧性-孢子量", 0.025f,
                    "自然韧性：每次清除的孢子值（0.025 = 2.5 点）。设为 0 关闭。");
                // EatDamage uses the same float scale. The four exceptions its description names
                // are the same four prefab names that EatBlacklist defaults to below, so changing
                // one default without the other makes the text and the behaviour disagree.
                EatDamage = ModConfig.BindL(config, "野人", "野性未泯-损伤", 0.05f,
                    "野性未泯：野人食用「包装食物」或「烤过的食物」时增加的损伤（0.05 = 5 点）。\n判定依据游戏物品标签：包装食物 = PackagedFood；烤过的食物 = CookedAmount ≥ 1。\n自然食物（浆果、蘑菇、生的食材等）在不烤熟时不触发；设为 0 关闭该效果。\n（诡异菇、能量饮料、奶白金、大棒棒糖除外）");
                // This is a plain bool. Its description sets the enabled state (the default)
                // against the narrower GourmandRequirement-only behaviour.
                CookedNaturalFoodTriggers = ModConfig.BindL(config, "野人", "野性未泯-烤熟自然食物触发", true,
                    "野性未泯：自然食物（浆果、蘑菇等）被烤熟后是否也触发扣血。\n开启（默认）：只要物品被烤过（CookedAmount ≥ 1）就触发，符合「烤过的食物」的原意。\n关闭：仅原版「美食家」类食物（带 GourmandRequirement 标签）烤熟后才触发，自然食物烤熟不触发（旧行为）。");
                // The default blacklist is one comma-separated string. Names such as "Mushroom
                // Glow" and "Energy Drink" keep their inner spaces, so a space is part of a prefab
                // name and not a separator.
                EatBlacklist = ModConfig.BindL(config, "野人", "野性未泯-黑名单",
                    "Mushroom Glow,Energy Drink,FortifiedMilk,Lollipop",
                    "野性未泯：食用这些物品时**不触发**扣血（预制体名，英文逗号分隔）。\n默认：诡异菇 Mushroom Glow、能量饮料 Energy Drink、奶白金 FortifiedMilk、大棒棒糖 Lollipop。\n留空表示不设黑名单（此时仅「自然食物」等标签判定生效）。");
                // With the defaults, one Berrynana Pink every 60 s at BananaCount 1 gives 10
                // bananas over ten minutes. The description says an empty or wrong prefab name, or
                // a count of 0, means nothing is given.
                BananaIntervalSeconds = ModConfig.BindL(config, "野人", "不拿拿-触发间隔", 60f,
                    "不拿拿：每隔多少秒为野人发放一次粉香蕉（秒）。默认 60。");
                BananaItem = ModConfig.BindL(config, "野人", "不拿拿-物品", "Berrynana Pink",
                    "不拿拿：发放的物品预制体名。默认 Berrynana Pink = 粉香蕉。填错或留空则不发。");
                BananaCount = ModConfig.BindL(config, "野人", "不拿拿-数量", 1,
                    "不拿拿：每次发放的数量。优先放入物品栏空位；物品栏已满时在脚下生成。设为 0 关闭。");
                // The target and source settings form one mapping: every prefab named in
                // PickupSourceItems is described as being replaced by the single PickupTargetItem
                // prefab.
                PickupTargetItem = ModConfig.BindL(config, "野人", "知识污染-目标物品", "FireWood",
                    "知识污染：命中的来源物品会被直接替换成该物品（填预制体名）。默认 FireWood = 木棍。");
                // The five default source names are separated by commas with no spaces. Any name
                // added must match the prefab name exactly.
                PickupSourceItems = ModConfig.BindL(config, "野人", "知识污染-来源物品",
                    "ClimbingSpike,RopeShooter,ChainShooter,RescueHook,AntiZooka",
                    "知识污染：会被替换成「目标物品」的来源物品预制体名，英文逗号分隔。\n默认：岩钉 ClimbingSpike、绳索炮 RopeShooter、锁链发射器 ChainShooter、救援抓钩 RescueHook、反重力炮 AntiZooka。");
            }
        }

        // ---- 童军 ----
        public class ScoutConfig
        {
            /// <summary>
            /// Unlike SavageConfig, ScoutConfig is not partial, so every entry it uses is declared
            /// here. Each stays null until Initialize assigns it.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<bool> Enabled { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MaxPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MinPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> Weight { get; private set; }

            // ---- 行李（开局背包）----
            public BepInEx.Configuration.ConfigEntry<bool>   LuggageEnabled   { get; private set; }
            /// <summary>
            /// The backpack is a single prefab name, while the item pool is a comma-separated list.
            /// LuggageItemCount says how many distinct pool entries go into the pack.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<string> LuggageBackpack  { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int>    LuggageItemCount { get; private set; }
            public BepInEx.Configuration.ConfigEntry<string> LuggageItemPool  { get; private set; }

            // ---- 集体（半径内决定收益/惩罚）----
            public BepInEx.Configuration.ConfigEntry<float> GroupRadius { get; private set; }

            // 半径内无其他玩家（集体·独自：惩罚）
            public BepInEx.Configuration.ConfigEntry<float> SoloIntervalSeconds { get; private set; }
            /// <summary>
            /// Solo injury and solo hunger share one interval, SoloIntervalSeconds. The peer and
            /// ally tiers below each have separate injury and hunger intervals.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> SoloInjury         { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> SoloHunger         { get; private set; }

            // 半径内有其他玩家（集体·同伴）
            public BepInEx.Configuration.ConfigEntry<float> PeerInjuryIntervalSeconds { get; private set; }
            /// <summary>
            /// The peer tier pairs each reduction with its own interval. At the defaults, injury
            /// drops 0.025 every 20 s and hunger drops 0.025 every 50 s.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> PeerInjuryReduce          { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> PeerHungerIntervalSeconds { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> PeerHungerReduce          { get; private set; }

            // 半径内有其他童军/领袖（集体·童军/领袖；优先级高于同伴）
            public BepInEx.Configuration.ConfigEntry<float> AllyInjuryIntervalSeconds    { get; private set; }
            /// <summary>
            /// The ally tier is described as taking priority over the peer tier. Its default
            /// intervals are shorter: over 60 s it removes 4 × 0.025 = 0.1 injury, against 3 ×
            /// 0.025 = 0.075 for peers.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> AllyInjuryReduce             { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> AllyHungerIntervalSeconds    { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> AllyHungerReduce             { get; private set; }
            /// <summary>
            /// AllyExtraStamina has no interval of its own. Its description ties it to each ally
            /// hunger settlement, so at the 30 s default it adds 0.05 twice a minute.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> AllyExtraStamina             { get; private set; }

            /// <summary>
            /// Binds all Scout entries under the section "童军" in the order they are declared:
            /// role-wide settings, then luggage, then the group radius and the solo, peer and ally
            /// tiers.
            /// </summary>
            public void Initialize(BepInEx.Configuration.ConfigFile config)
            {
                Enabled = ModConfig.BindL(config, "童军", "启用职业", true,
                    "是否启用童军职业。默认 true。\n童军【行李】开局自带「滑稽背包（内含 2 个随机物品）」，单人时【集体】为纯惩罚、附近有其他玩家或童军/领袖时才转为收益。");
                // The Scout default maximum is 4, while the other roles in this document default
                // to 1. Its description also notes that the beneficial tiers need other players
                // within GroupRadius.
                MaxPlayers = ModConfig.BindL(config, "童军", "最大人数", 4,
                    "童军最多分配给几名玩家。设为 0 表示不限制。默认 4。\n注意：第 2/3 档增益需要半径内有其他玩家、或其他童军/领袖。");
                MinPlayers = ModConfig.BindL(config, "童军", "最小人数", 0,
                    "童军最少分配给几名玩家。人数不足时会优先补齐该职业。默认 0（不强制）。");
                Weight = ModConfig.BindL(config, "童军", "抽取权重", 5,
                    "随机分配时童军被抽中的权重。");

                // ---- 行李 ----
                LuggageEnabled = ModConfig.BindL(config, "童军", "行李-启用", true,
                    "【行李】是否启用。默认 true。");
                // The default is Fannypack. The description says a wrong or empty name falls back
                // to Backpack.
                LuggageBackpack = ModConfig.BindL(config, "童军", "行李-背包", "Fannypack",
                    "【行李】开局为童军直接装备的背包预制体名。默认 Fannypack = 滑稽背包。\n填错或留空则退化为默认的 Backpack。");
                // The count is meant to be no more than the number of pool entries. The default 2
                // draws two distinct names from the 33 below, and 0 is described as giving an
                // empty pack.
                LuggageItemCount = ModConfig.BindL(config, "童军", "行李-物品数", 2,
                    "【行李】背包内放入的随机物品个数（**不重复**）。默认 2。设 0 则只给空背包。");
                // The default pool is built by concatenating string literals. Every piece except
                // the last ends with a comma, and that comma must stay when editing, or two prefab
                // names fuse into one. Counting the pieces gives 7 + 6 + 8 + 12 = 33 names, which
                // matches the count in the description.
                LuggageItemPool = ModConfig.BindL(config, "童军", "行李-物品池",
                    "ScoutCookies,Lollipop,Airplane Food,Glizzy,Marshmallow,TrailMix,Granola Bar,"
                  + "Winterberry Yellow,Apple Berry Red,Berrynana Yellow,NestEgg_Raven,Energy Drink,Sports Drink,"
                  + "RopeSpool,FortifiedMilk,Bandages,FirstAidKit,Balloon,BalloonBunch,Glider,Parachute,"
                  + "Parasol,Flare,Lantern,Pirate Compass,Binoculars,Basketball,Compass,Frisbee,Torch,Stone,Passport,BingBong",
                    "【行李】背包内随机物品的候选池（预制体名，英文逗号分隔，共 33 项）。\n"
                  + "对应：童军饼干 ScoutCookies / 大棒棒糖 Lollipop / 飞机餐 Airplane Food / 热狗肠 Glizzy / 棉花糖 Marshmallow / "
                  + "混合坚果 TrailMix / 燕麦棒 Granola Bar / 黄雪莓 Winterberry Yellow / 红脆莓 Apple Berry Red / 黄莓蕉 Berrynana Yellow / "
                  + "小小蛋 NestEgg_Raven / 能量饮料 Energy Drink / 运动饮料 Sports Drink / 绳索 RopeSpool / 奶白金 FortifiedMilk / "
                  + "绷带 Bandages / 急救箱 FirstAidKit / 气球 Balloon / 一束气球 BalloonBunch / 滑翔伞 Glider / "
                  + "自动降落伞 Parachute / 太阳伞 Parasol / 照明棒 Flare / 提灯 Lantern / 海盗罗盘 Pirate Compass / "
                  + "望远镜 Binoculars / 篮球 Basketball / 罗盘 Compass / 飞盘 Frisbee / 火炬 Torch / 石头 Stone / 护照 Passport / 宾邦 BingBong。\n"
                  + "⚠ 「滑翔伞 / 照明棒」两项的预制体名未能从现有反编译资料确证，暂用 Glider / Flare；\n"
                  + "若实测发不出来（日志会提示该名字未找到物品），请把这两项换成真实预制体名。");

                // ---- 集体 ----
                GroupRadius = ModConfig.BindL(config, "童军", "集体-半径", 25f,
                    "【集体】判定「附近有其他玩家 / 童军或领袖」的半径（米）。默认 25。");

                // With the solo defaults, a minute alone gives three ticks at 20 s each, adding 3
                // × 0.025 = 0.075 injury and 0.075 hunger.
                SoloIntervalSeconds = ModConfig.BindL(config, "童军", "集体-独自间隔", 20f,
                    "【集体·独自】半径内**没有其他玩家**时，每隔多少秒为童军叠加一次损伤与饥饿（秒）。默认 20。");
                SoloInjury = ModConfig.BindL(config, "童军", "集体-独自损伤", 0.025f,
                    "【集体·独自】每次叠加的损伤（0.025 = 2.5 点）。设为 0 关闭该项。");
                SoloHunger = ModConfig.BindL(config, "童军", "集体-独自饥饿", 0.025f,
                    "【集体·独自】每次叠加的饥饿（0.025 = 2.5 点）。设为 0 关闭该项。");

                // The peer defaults are an injury reduction every 20 s and a hunger reduction
                // every 50 s. Each amount can be set to 0 on its own to turn off just that
                // reduction.
                PeerInjuryIntervalSeconds = ModConfig.BindL(config, "童军", "集体-同伴损伤间隔", 20f,
                    "【集体·同伴】半径内有其他玩家（但**没有**童军或领袖）时，每隔多少秒减少一次损伤（秒）。默认 20。");
                PeerInjuryReduce = ModConfig.BindL(config, "童军", "集体-同伴减损伤", 0.025f,
                    "【集体·同伴】每次减少的损伤（0.025 = 2.5 点）。设为 0 关闭该项。");
                PeerHungerIntervalSeconds = ModConfig.BindL(config, "童军", "集体-同伴饥饿间隔", 50f,
                    "【集体·同伴】每隔多少秒减少一次饥饿（秒）。默认 50。");
                PeerHungerReduce = ModConfig.BindL(config, "童军", "集体-同伴减饥饿", 0.025f,
                    "【集体·同伴】每次减少的饥饿（0.025 = 2.5 点）。设为 0 关闭该项。");

                // The ally defaults are 15 s for injury and 30 s for hunger, with both amounts at
                // 0.025.
                AllyInjuryIntervalSeconds = ModConfig.BindL(config, "童军", "集体-童军损伤间隔", 15f,
                    "【集体·童军/领袖】半径内有其他童军或领袖时，每隔多少秒减少一次损伤（秒）。默认 15。");
                AllyInjuryReduce = ModConfig.BindL(config, "童军", "集体-童军减损伤", 0.025f,
                    "【集体·童军/领袖】每次减少的损伤（0.025 = 2.5 点）。设为 0 关闭该项。");
                AllyHungerIntervalSeconds = ModConfig.BindL(config, "童军", "集体-童军饥饿间隔", 30f,
                    "【集体·童军/领袖】每隔多少秒减少一次饥饿（秒）。默认 30。");
                AllyHungerReduce = ModConfig.BindL(config, "童军", "集体-童军减饥饿", 0.025f,
                    "【集体·童军/领袖】每次减少的饥饿（0.025 = 2.5 点）。设为 0 关闭该项。");
                // The default 0.05 is twice the other per-tick amounts. Setting it to 0 turns off
                // only the extra stamina, not the ally hunger reduction.
                AllyExtraStamina = ModConfig.BindL(config, "童军", "集体-童军额外体力", 0.05f,
                    "【集体·童军/领袖】每次结算饥饿时同时获得的额外体力（0.05 = 5 点）。默认 0.05。设为 0 关闭。");
            }
        }

        // ---- 旗手 ----
        public class StandardBearerConfig
        {
            /// <summary>启用职业。</summary>
            public BepInEx.Configuration.ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数（0 = 不限制）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数（0 = 不强制）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机抽取权重。</summary>
            public BepInEx.Configuration.ConfigEntry<int> Weight { get; private set; }

            /// <summary>每次进入新关卡发给旗手的检查点旗标数量。</summary>
            public BepInEx.Configuration.ConfigEntry<int> FlagCount { get; private set; }
            /// <summary>插旗后延迟多少秒才施加效果（默认 3 秒）。</summary>
            public BepInEx.Configuration.ConfigEntry<float> EffectDelaySeconds { get; private set; }
            /// <summary>每次插旗，每名存活玩家至少获得的随机效果数量（1~3）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> EffectCountMin { get; private set; }
            /// <summary>每次插旗，每名存活玩家至多获得的随机效果数量（1~3）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> EffectCountMax { get; private set; }
            /// <summary>随机效果「无限体力（大棒棒糖）」的权重（0 = 不抽取）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> StaminaWeight { get; private set; }
            /// <summary>随机效果「加速（能量饮料）」的权重（0 = 不抽取）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> SprintWeight { get; private set; }
            /// <summary>随机效果「无敌（奶白金）」的权重（0 = 不抽取）。</summary>
            public BepInEx.Configuration.ConfigEntry<int> InvincibleWeight { get; private set; }
            /// <summary>加速效果结束后，主机额外下发抵消的困倦量（0.25 = 25 点）。设 0 关闭困倦清除。</summary>
            public BepInEx.Configuration.ConfigEntry<float> SprintDrowsyClearAmount { get; private set; }
            /// <summary>无限体力及其后续持续叠加困倦结束后，主机下发抵消的困倦量（0.35 = 35 点）。设 0 关闭困倦清除。</summary>
            public BepInEx.Configuration.ConfigEntry<float> StaminaDrowsyClearAmount { get; private set; }
            /// <summary>净化半径（m），作用于插旗时半径内所有玩家（含旗手自身）。</summary>
            public BepInEx.Configuration.ConfigEntry<float> CleanseRadius { get; private set; }
            /// <summary>净化是否一并作用于旗手自己（默认 true，含自身）。</summary>
            public BepInEx.Configuration.ConfigEntry<bool> CleanseIncludeSelf { get; private set; }
            /// <summary>插旗时，旗手“自身”额外获得的石化值（净化的代价；0.20 = 20 点，默认 0.20，设 0 关闭）。</summary>
            public BepInEx.Configuration.ConfigEntry<float> CleanseSelfPetrify { get; private set; }

            /// <summary>
            /// Binds all StandardBearer entries under the section "旗手". The flag, delay,
            /// effect-count, weight, drowsy-clear and cleanse entries all share the key prefix 执旗.
            /// </summary>
            public void Initialize(BepInEx.Configuration.ConfigFile config)
            {
                Enabled = ModConfig.BindL(config, "旗手", "启用职业", true,
                    "是否启用旗手职业。");
                MaxPlayers = ModConfig.BindL(config, "旗手", "最大人数", 1,
                    "旗手最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = ModConfig.BindL(config, "旗手", "最小人数", 0,
                    "旗手最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = ModConfig.BindL(config, "旗手", "抽取权重", 10,
                    "随机分配时旗手被抽中的权重。");
                // FlagCount is a per-level count. The description says flags go into free
                // inventory slots first and are spawned at the player's feet when the slots are
                // full.
                FlagCount = ModConfig.BindL(config, "旗手", "执旗-每层旗标数", 1,
                    "执旗：每次进入新关卡获得的检查点旗标 Flag_Plantable_Checkpoint 数量。\n优先放入该玩家 3 个物品栏的空位；物品栏已满时在该玩家脚下生成，落地后可拾取。设为 0 关闭。");
                EffectDelaySeconds = ModConfig.BindL(config, "旗手", "执旗-触发延迟", 3f,
                    "执旗：插旗后延迟多少秒才施加效果（秒）。默认 3。");
                // The minimum and maximum bound how many random effects each living player
                // receives, and default to 1 and 3. The description of the maximum says a 0 in
                // either is forced into the range 1 to 3.
                EffectCountMin = ModConfig.BindL(config, "旗手", "执旗-效果数量下限", 1,
                    "执旗：每次插旗，每名存活玩家至少获得的随机效果数量（1~3）。默认 1。");
                EffectCountMax = ModConfig.BindL(config, "旗手", "执旗-效果数量上限", 3,
                    "执旗：每次插旗，每名存活玩家至多获得的随机效果数量（1~3）。默认 3。\n三种效果（无限体力 / 加速 / 无敌）可同时叠加。下限或上限为 0 时会被强制夹到 1~3 区间。");
                // The three effect weights are ints that default to 1 each. Per their
                // descriptions, a weight of 0 removes that effect from the draw.
                StaminaWeight = ModConfig.BindL(config, "旗手", "执旗-无限体力权重", 1,
                    "执旗：随机效果「无限体力（大棒棒糖 Lollipop）」的权重。设为 0 表示该效果不参与抽取。\n注意：大棒棒糖的无限体力结束后会通过原版 Affliction_AdjustDrowsyOverTime「持续」叠加困倦（实测约 32.5 点），该困倦在客户端会因「持续叠加不断刷新 LastAddedStatus」而无法自然消退，\n故由主机在本效果结束后代为清除（见「执旗-无限体力-清除困倦」）。");
                SprintWeight = ModConfig.BindL(config, "旗手", "执旗-加速权重", 1,
                    "执旗：随机效果「加速（能量饮料）」的权重。设为 0 表示该效果不参与抽取。");
                InvincibleWeight = ModConfig.BindL(config, "旗手", "执旗-无敌权重", 1,
                    "执旗：随机效果「无敌（奶白金）」的权重。设为 0 表示该效果不参与抽取。");
                // The sprint and stamina drowsy-clear amounts are separate floats because the two
                // effects leave different amounts of drowsiness. At the defaults, 0.25 and 0.35
                // are 25 and 35 points.
                SprintDrowsyClearAmount = ModConfig.BindL(config, "旗手", "执旗-加速-清除困倦", 0.25f,
                    "执旗：能量饮料的加速效果结束、玩家被附加困倦后，主机下发抵消的困倦量（0.25 = 25 点）。\n与先驱「高代谢-加速后清除困倦」同理：加速时长由能量饮料自身决定（约 10 秒），主机无法改写。\n设为 0 关闭清除。");
                StaminaDrowsyClearAmount = ModConfig.BindL(config, "旗手", "执旗-无限体力-清除困倦", 0.35f,
                    "执旗：大棒棒糖的无限体力结束、且其后续「持续叠加困倦」的 affliction 也结束后，主机下发抵消的困倦量（0.35 = 35 点，覆盖实测的约 32.5 点）。\n原理：该「持续叠加」在客户端每帧调整困倦并刷新 LastAddedStatus(Drowsy)，使困倦永远不满足自然消退条件（表现为「困倦值保持不变」）；且它是在无限体力结束之后才开始叠加的，故必须在它结束后再清除。\n主机通过观察该 affliction（DrowsyOverTime）由「有」变「无」来确定清除时机。设为 0 关闭清除。");
                // CleanseRadius is a distance in metres. Its description says 0 turns the cleanse
                // off and that curse and petrification are never cleared.
                CleanseRadius = ModConfig.BindL(config, "旗手", "执旗-净化半径", 15f,
                    "执旗：插旗时「立即」清除半径内所有玩家负面状态的半径（米）。默认 15。\n清除的负面状态为「损伤 / 饥饿 / 寒冷 / 中毒 / 困倦 / 过热 / 孢子 / 蛛网 / 捕蝇草」，\n**不包括诅咒与石化**。设为 0 关闭净化。\n（螃蟹 / 负重 / 荆棘 / 箭 与原版一致地不可清除，属游戏原版「不可治愈」判定。）");
                // The include-self flag decides whether the planter is cleansed along with nearby
                // players.
                CleanseIncludeSelf = ModConfig.BindL(config, "旗手", "执旗-净化含自身", true,
                    "执旗：净化是否也作用于插旗者自己。默认 true（含自身）。");
                // The self petrification is the planter's cost for the cleanse. Because the
                // cleanse excludes petrification, the default 0.2 survives the same round.
                CleanseSelfPetrify = ModConfig.BindL(config, "旗手", "执旗-插旗石化", 0.2f,
                    "执旗：插旗净化时，为旗手「自身」额外施加的石化值（0.20 = 20 点）。默认 0.20。\n该石化是净化效果的代价，不会被同一轮净化清除（净化本就排除诅咒与石化）。设为 0 关闭。");
            }
        }

        // ---- 舞王 ----
        public class DancerConfig
        {
            /// <summary>
            /// DancerConfig is not partial, so every entry it uses is declared in this class.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<bool> Enabled { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MaxPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MinPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> Weight { get; private set; }

            /// <summary>舞动青春：舞王附近多大半径内有玩家跳舞就获得加成。</summary>
            public BepInEx.Configuration.ConfigEntry<float> YouthRadius { get; private set; }
            /// <summary>舞动青春：半径内有 1 名玩家跳舞时对舞王与该跳舞玩家的额外体力加成。</summary>
            public BepInEx.Configuration.ConfigEntry<float> YouthStamina { get; private set; }
            /// <summary>舞动青春：检测到一次跳舞后，该玩家短时间内（秒）再次跳舞不会触发本次增益。</summary>
            public BepInEx.Configuration.ConfigEntry<float> YouthCooldownSeconds { get; private set; }
            /// <summary>全场欢呼：舞王触发时强制该半径内的玩家一起跳舞（米）。</summary>
            public BepInEx.Configuration.ConfigEntry<float> CheerRadius { get; private set; }
            /// <summary>狂热舞者：舞王自己每隔多少秒后空翻一次（秒）；0 = 关闭。</summary>
            public BepInEx.Configuration.ConfigEntry<float> FrenzyIntervalSeconds { get; private set; }

            /// <summary>跳舞动作名（动画名），主机「强制跳舞」时使用（英文逗号分隔）；默认 A_Scout_Emote_Dance1。
            /// 此外还会兜底识别任何名字里含 dance 的表情，因此多数情况下无需修改。</summary>
            public BepInEx.Configuration.ConfigEntry<string> DanceEmoteNames { get; private set; }

            /// <summary>
            /// Binds all Dancer entries under the section "舞王". YouthRadius and CheerRadius are
            /// separate settings even though both default to 15 m.
            /// </summary>
            public void Initialize(BepInEx.Configuration.ConfigFile config)
            {
                Enabled = ModConfig.BindL(config, "舞王", "启用职业", true,
                    "是否启用舞王职业。");
                MaxPlayers = ModConfig.BindL(config, "舞王", "最大人数", 1,
                    "舞王最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = ModConfig.BindL(config, "舞王", "最小人数", 0,
                    "舞王最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = ModConfig.BindL(config, "舞王", "抽取权重", 10,
                    "随机分配时舞王被抽中的权重。");
                YouthRadius = ModConfig.BindL(config, "舞王", "舞动青春-半径", 15f,
                    "舞动青春：判定「玩家在舞王多近范围内跳舞」的半径（米）。默认 15。");
                // YouthStamina is added to both the Dancer and the dancing player. At 0.025, one
                // detected dance gives each of them 2.5 points.
                YouthStamina = ModConfig.BindL(config, "舞王", "舞动青春-额外体力", 0.025f,
                    "舞动青春：半径内有 1 名玩家跳舞时，为舞王与该跳舞玩家各增加的额外体力（0.025 = 2.5 点）。\n设为 0 关闭该效果。");
                // The cooldown is per player. With the default of 1 s, repeated dance detections
                // from the same player within a second are described as not re-triggering the
                // bonus.
                YouthCooldownSeconds = ModConfig.BindL(config, "舞王", "舞动青春-检测冷却", 1f,
                    "舞动青春：检测到一次跳舞后，该玩家在多少秒内的再次跳舞不再触发本次加成（秒）。默认 1。");
                CheerRadius = ModConfig.BindL(config, "舞王", "全场欢呼-半径", 15f,
                    "全场欢呼：舞王自己跳舞时，强制其该半径（米）内的所有其他存活玩家一起跳舞。默认 15。");
                // The description says values of 0 or below turn the backflip off. At the default
                // of 120 s, it fires five times in ten minutes.
                FrenzyIntervalSeconds = ModConfig.BindL(config, "舞王", "狂热舞者-间隔", 120f,
                    "狂热舞者：每隔多少秒强制舞王自己后空翻一次（秒）。默认 120。\n后空翻为原版表情 A_Scout_Emote_BackFlip，翻完后会倒地约 1 秒；\n该动作不是「跳舞」，不会触发「舞动青春」与「全场欢呼」。设为 0 或负数关闭。");
                // The order of the default names matters. The description says forced dancing uses
                // the first name, so A_Scout_Emote_Dance1 is the one played, and a working name
                // added later must go in front.
                DanceEmoteNames = ModConfig.BindL(config, "舞王", "跳舞动作名",
                    "A_Scout_Emote_Dance1,A_Scout_Emote_Dance",
                    "跳舞动作的动画名（可英文逗号分隔填多个）；主机「强制跳舞」时使用列表的第一项。\n默认 A_Scout_Emote_Dance1（实测有效）；此外只要表情名里含 dance（不区分大小写）也会被当作跳舞，\n因此多数情况下无需修改。若强制跳舞看不到动作：在游戏里手动做一次跳舞表情，然后到日志里搜索「舞王·观测到表情」找到实际动画名，再填到此处（放第一位）。");
            }
        }

        // ---- 大毫 ----
        public partial class DaihaoConfig
        {
            /// <summary>
            /// The role-wide entries of DaihaoConfig follow the same four-entry pattern as the
            /// other roles. Their private setters mean only code inside DaihaoConfig can assign
            /// them.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<bool> Enabled { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MaxPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> MinPlayers { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> Weight { get; private set; }

            // ---- 外观（A 组）----
            public BepInEx.Configuration.ConfigEntry<bool> AvatarEnabled { get; private set; }
            /// <summary>
            /// The appearance settings are int entries, one per avatar slot, grouped under the
            /// AvatarEnabled switch.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<int> AvatarSkin { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarEyes { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarMouth { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarAccessory { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarOutfit { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarHat { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarSash { get; private set; }
            public BepInEx.Configuration.ConfigEntry<int> AvatarMedal { get; private set; }
            /// <summary>
            /// AvatarMonitorSeconds is the only float in the appearance group.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> AvatarMonitorSeconds { get; private set; }

            // ---- 唱歌（B 组：量化滑铲）----
            public BepInEx.Configuration.ConfigEntry<float> VoiceIntervalSeconds { get; private set; }
            /// <summary>
            /// The voice group pairs an interval with a stamina amount and adds a separate slip
            /// interval.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> VoiceStamina { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> SlipIntervalSeconds { get; private set; }

            // ---- 产品 ----
            public BepInEx.Configuration.ConfigEntry<string> ProductionItem { get; private set; }
            /// <summary>
            /// ProductionItem is a prefab-name string. The two float intervals and
            /// ProductionStamina are separate settings.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> ProductionEggIntervalSeconds { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> ProductionStaminaIntervalSeconds { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> ProductionStamina { get; private set; }

            // ---- 搞抽象 ----
            public BepInEx.Configuration.ConfigEntry<bool> MemeEnabled { get; private set; }
            /// <summary>
            /// MemeEnabled is a bool switch paired with a prefab-name string.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<string> MemeItem { get; private set; }

            // ---- 大家都一样 ----
            public BepInEx.Configuration.ConfigEntry<float> AllSameRadius { get; private set; }
            /// <summary>
            /// AllSameRadius, AllSameIntervalSeconds and AllSameInjuryReduce form a radius,
            /// interval and amount triple, the same shape as Scout's group settings.
            /// </summary>
            public BepInEx.Configuration.ConfigEntry<float> AllSameIntervalSeconds { get; private set; }
            public BepInEx.Configuration.ConfigEntry<float> AllSameInjuryReduce { get; private set; }
        }
    }
}
