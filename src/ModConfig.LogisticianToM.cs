/*
 * Declares the tuning values for several player roles and binds each one to a BepInEx ConfigFile,
 * with one section per role named in Chinese. Each role's entries are ConfigEntry properties with
 * private setters, so they are assigned only inside that role's Initialize. Initialize must run
 * with a ConfigFile before any property is read, or the property is still null. Every role starts
 * with the same four entries (enable, maximum count, minimum count, draw weight) for role
 * assignment, followed by role-specific values. Status amounts are fractions that the descriptions
 * show as points times 100, so 0.025 is 2.5 points.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    public static partial class ModConfig
    {
        public partial class LogisticianConfig
        {
            /// <summary>绑定后勤配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Each BindL call passes the config file, section, key, default and description.
                // The section and key strings are what name the entry, so changing either one
                // binds a different entry and a value saved under the old name is no longer read.
                Enabled = BindL(config, "后勤", "启用职业", true,
                    "是否启用后勤职业。");
                // Per the description, 0 removes the cap, so the default of 1 allows at most one
                // logistician.
                MaxPlayers = BindL(config, "后勤", "最大人数", 1,
                    "后勤最多分配给几名玩家。设为 0 表示不限制。");
                // The minimum and maximum are bound independently, and nothing here checks that
                // the minimum stays within a nonzero maximum. The default of 0 means the role is
                // never filled first.
                MinPlayers = BindL(config, "后勤", "最小人数", 0,
                    "后勤最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // A weight is relative to the other roles' weights. For example, this default of
                // 10 against the assassin's 5 makes this role twice as likely to be drawn as the
                // assassin.
                Weight = BindL(config, "后勤", "抽取权重", 10,
                    "随机分配时后勤被抽中的权重。");
                // The default is a float literal in seconds to match the float entry, and 90
                // seconds is 1.5 minutes.
                AirdropIntervalSeconds = BindL(config, "后勤", "空投-触发间隔", 90f,
                    "紧急空投：自动触发的间隔（秒），默认 90 = 1.5 分钟。");
                // Sets how many items each airdrop hands out, 1 by default.
                AirdropCount = BindL(config, "后勤", "空投-每次数量", 1,
                    "紧急空投：每次发放的物品数量。");
                // Empty is the default: the description makes an empty pool mean every item that
                // is not disabled, with the blacklist below still taking priority.
                AirdropPool = BindL(config, "后勤", "空投-物品池", "",
                    "紧急空投：可空投物品的预制体名列表（英文逗号分隔）。留空表示使用全部未禁用物品。\n含空格的名称请原样保留（例如 Energy Drink）。");
                // Per the description, the list is split on ASCII commas and applies before the
                // pool. The same five default names also open the Pandora pickup blacklist and
                // appear in the assassin's pickup blacklist.
                AirdropBlacklist = BindL(config, "后勤", "空投-物品黑名单",
                    "Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor",
                    "紧急空投：物品黑名单（英文逗号分隔），优先于物品池。\n默认排除 5 个童军宝石：童军的毅力 / 进取 / 盛情 / 野心 / 荣誉。");
                // Each backpack-type item is drawn on its own between the two weights below. With
                // the default of 1 item and weights of 5 and 5, a backpack and a jetpack each come
                // out half the time.
                InitialBackpacks = BindL(config, "后勤", "备战充分-初始背包数", 1,
                    "备战充分：开局直接发放的背包类物品数量。每件按下方两个权重在「背包」与「喷气背包」之间抽取。");
                // Only the ratio to the jetpack weight matters. For example, a backpack weight of
                // 15 against a jetpack weight of 5 gives a backpack 15/20 = 75% of the time.
                BackpackWeight = BindL(config, "后勤", "备战充分-背包权重", 5,
                    "备战充分：发放物品为「背包」的权重。");
                // Must be read together with the backpack weight above.
                JetpackWeight = BindL(config, "后勤", "备战充分-喷气背包权重", 5,
                    "备战充分：发放物品为「喷气背包」的权重。与「备战充分-背包权重」默认均为 5，即各 50%。");
                // 0.1 stands for 10 curse points at the start.
                InitCurseAmount = BindL(config, "后勤", "积损-初始诅咒", 0.1f,
                    "积损：开局初始诅咒（0.10 = 10 点）。");
                // 0.7 is a fraction meaning 70 petrify points. The revive value below uses points
                // directly, so 70 there and 0.7 here describe the same amount.
                InitPetrifyAmount = BindL(config, "后勤", "积损-初始石化", 0.7f,
                    "积损：开局初始石化（0.70 = 70 点）。");
                // This one is in display points (0 to 100), not a fraction like the two above.
                RevivePetrifyFixed = BindL(config, "后勤", "复活继承-石化值", 70,
                    "后勤复活时不再继承死亡瞬间的石化值，而是每次复活都把石化「设为」该固定值（0~100）。\n例：死亡时石化 100 → 复活后石化 = 70（而不是 25 + 70 = 95，以免立即再次石化死亡）。");
            }
        }

        /// <summary>医生配置。</summary>
        public class DoctorConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>便携医疗包：每关背包内的物品数。</summary>
            public ConfigEntry<int> BackpackItemCount { get; private set; }
            /// <summary>物品池权重：绷带。</summary>
            public ConfigEntry<int> BandagesWeight { get; private set; }
            /// <summary>物品池权重：药用根茎。</summary>
            public ConfigEntry<int> MedicinalRootWeight { get; private set; }
            /// <summary>物品池权重：医疗箱。</summary>
            public ConfigEntry<int> FirstAidKitWeight { get; private set; }
            /// <summary>物品池权重：万灵药。</summary>
            public ConfigEntry<int> CureAllWeight { get; private set; }
            /// <summary>物品池权重：灵药菇。</summary>
            public ConfigEntry<int> HealingPuffShroomWeight { get; private set; }
            /// <summary>毒理学-触发间隔（秒）。</summary>
            public ConfigEntry<float> PoisonReduceInterval { get; private set; }
            /// <summary>毒理学-作用半径（米）。</summary>
            public ConfigEntry<float> PoisonReduceRadius { get; private set; }
            /// <summary>毒理学-队友削减量。</summary>
            public ConfigEntry<float> PoisonReduceAlly { get; private set; }
            /// <summary>毒理学-自身倍率。</summary>
            public ConfigEntry<float> PoisonReduceSelfMultiplier { get; private set; }
            /// <summary>护理学-触发间隔（秒）。</summary>
            public ConfigEntry<float> NursingInterval { get; private set; }
            /// <summary>护理学-作用半径（米）。</summary>
            public ConfigEntry<float> NursingRadius { get; private set; }
            /// <summary>护理学-队友削减量。</summary>
            public ConfigEntry<float> NursingAlly { get; private set; }
            /// <summary>护理学-自身倍率。</summary>
            public ConfigEntry<float> NursingSelfMultiplier { get; private set; }
            /// <summary>共情-自身损伤。</summary>
            public ConfigEntry<float> EmpathyDamage { get; private set; }
            /// <summary>共情-冷却（秒）。</summary>
            public ConfigEntry<float> EmpathyCooldown { get; private set; }

            /// <summary>绑定医生配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same four shared entries as the other roles, under the doctor section.
                Enabled = BindL(config, "医生", "启用职业", true,
                    "是否启用医生职业。");
                MaxPlayers = BindL(config, "医生", "最大人数", 1,
                    "医生最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "医生", "最小人数", 0,
                    "医生最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "医生", "抽取权重", 10,
                    "随机分配时医生被抽中的权重。");
                // The default of 4 matches the backpack capacity of 4 given in the description.
                // Each slot is drawn independently from the weighted pool below, so one item can
                // repeat.
                BackpackItemCount = BindL(config, "医生", "背包物品数", 4,
                    "便携医疗包：每次进入新关卡时直接装备到该玩家身上的背包内装入几件物品（背包容量 4）。\n物品在下方物品池中按权重「独立随机」抽取，允许重复。");
                // The five pool weights add up to 10+7+2+1+2 = 22. Each slot is therefore bandages
                // with chance 10/22, about 45%, and cure-all with chance 1/22, about 4.5%.
                BandagesWeight = BindL(config, "医生", "物品权重-绷带", 10,
                    "物品池权重：绷带 Bandages。");
                MedicinalRootWeight = BindL(config, "医生", "物品权重-药用根茎", 7,
                    "物品池权重：药用根茎 MedicinalRoot。");
                FirstAidKitWeight = BindL(config, "医生", "物品权重-医疗箱", 2,
                    "物品池权重：医疗箱 FirstAidKit。");
                CureAllWeight = BindL(config, "医生", "物品权重-万灵药", 1,
                    "物品池权重：万灵药 Cure-All。");
                HealingPuffShroomWeight = BindL(config, "医生", "物品权重-灵药菇", 2,
                    "物品池权重：灵药菇 HealingPuffShroom。");
                // Every 8 seconds, this skill acts on players within the 5-metre radius below.
                PoisonReduceInterval = BindL(config, "医生", "毒理学-触发间隔", 8f,
                    "毒理学（原「毒物熟悉」）：触发间隔（秒）。");
                PoisonReduceRadius = BindL(config, "医生", "毒理学-作用半径", 5f,
                    "毒理学（原「毒物熟悉」）：作用半径（米）。");
                // 0.025 is 2.5 points of poison or spores removed from each ally per tick. This is
                // also the smallest step that the Pandora and necromancer descriptions say a
                // status can change by.
                PoisonReduceAlly = BindL(config, "医生", "毒理学-队友削减量", 0.025f,
                    "毒理学（原「毒物熟悉」）：为队友削减的中毒 / 孢子（0.025 = 2.5 点）。");
                // The doctor's own reduction is the ally amount times this value. For example, 2
                // gives the doctor 0.05 per tick while allies get 0.025.
                PoisonReduceSelfMultiplier = BindL(config, "医生", "毒理学-自身倍率", 1f,
                    "毒理学（原「毒物熟悉」）：对自身的削减倍率（1 = 与队友相同）。");
                // Nursing uses the same defaults as the poison skill above (8 seconds, 5 metres,
                // 0.025) but binds separate entries, so the two can be tuned apart.
                NursingInterval = BindL(config, "医生", "护理学-触发间隔", 8f,
                    "护理学：每隔多少秒为半径内所有玩家恢复一次损伤（秒），默认 8。");
                NursingRadius = BindL(config, "医生", "护理学-作用半径", 5f,
                    "护理学：作用半径（米），默认 5。");
                NursingAlly = BindL(config, "医生", "护理学-队友削减量", 0.025f,
                    "护理学：为半径内队友削减（治疗）的损伤（0.025 = 2.5 点）。");
                NursingSelfMultiplier = BindL(config, "医生", "护理学-自身倍率", 1f,
                    "护理学：医生自身的削减（治疗）倍率（1 = 与队友相同）。");
                // 0.1 is 10 points of damage to the doctor. Per the description, only a real death
                // triggers it; a downed teammate does not.
                EmpathyDamage = BindL(config, "医生", "共情-自身损伤", 0.1f,
                    "共情：有队友真正死亡时医生受到的损伤（0.10 = 10 点）。\n注意：只有「死亡」才触发，队友倒地等待救援不触发。");
                // Per the description, 0 turns the cooldown off. With the default of 10 seconds,
                // three deaths within 10 seconds cost the doctor 0.1 once instead of 0.3.
                EmpathyCooldown = BindL(config, "医生", "共情-冷却", 10f,
                    "共情：医生受到一次共情损伤后的冷却时间（秒）。冷却期内即使再有队友死亡，医生也不会再次受到共情损伤，\n以免「同时多人死亡 → 医生连续掉血致死」。设为 0 关闭冷却。");
            }
        }

        /// <summary>刺客配置。</summary>
        public class AssassinConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>刺杀-初始匕首数。</summary>
            public ConfigEntry<int> InitDaggerCount { get; private set; }
            /// <summary>刺杀-初始吹箭筒数。</summary>
            public ConfigEntry<int> InitBlowgunCount { get; private set; }
            /// <summary>刺杀-拾取变匕首概率（0~1）。</summary>
            public ConfigEntry<float> PickupToDaggerChance { get; private set; }
            /// <summary>刺杀-变匕首权重。</summary>
            public ConfigEntry<int> ToDaggerWeight { get; private set; }
            /// <summary>刺杀-变吹箭筒权重。</summary>
            public ConfigEntry<int> ToDartWeight { get; private set; }
            /// <summary>刺杀-拾取变匕首黑名单（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> PickupToDaggerBlacklist { get; private set; }

            /// <summary>绑定刺客配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same four shared entries as the other roles, under the assassin section.
                Enabled = BindL(config, "刺客", "启用职业", true,
                    "是否启用刺客职业。默认 true。");
                MaxPlayers = BindL(config, "刺客", "最大人数", 1,
                    "刺客最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "刺客", "最小人数", 0,
                    "刺客最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // The assassin's draw weight defaults to 5, half the 10 used by the other roles in
                // this file.
                Weight = BindL(config, "刺客", "抽取权重", 5,
                    "随机分配时刺客被抽中的权重。默认 5。");
                // Sets how many daggers go straight into the player's three inventory slots at the
                // start.
                InitDaggerCount = BindL(config, "刺客", "刺杀-初始匕首数", 1,
                    "刺杀：开局直接放入玩家 3 个物品栏的仪式匕首 RitualDagger 数量（默认 1）。");
                // Sets how many blowguns go into the same three slots at the start.
                InitBlowgunCount = BindL(config, "刺客", "刺杀-初始吹箭筒数", 1,
                    "刺杀：开局直接放入玩家 3 个物品栏的吹箭筒 HealingDart Variant 数量（默认 1）。");
                // Per the description, 0 turns replacement off so picked-up items stay as they
                // are.
                PickupToDaggerChance = BindL(config, "刺客", "刺杀-拾取变匕首概率", 0.1f,
                    "刺杀：刺客从世界中拾取任意物品时，被替换为 RitualDagger / HealingDart Variant 的概率（0.10 = 10%）。\n命中后按「刺杀-变匕首权重 / 刺杀-变吹箭筒权重」随机决定替换目标。设为 0 关闭（拾取物品保持不变）。\n仅主机安装即可生效，客机零安装。");
                // With the default 10% chance and weights of 1 and 1, each pickup becomes a dagger
                // 5% of the time and a blowgun 5% of the time. Per the description, if both
                // weights are 0 the item is kept.
                ToDaggerWeight = BindL(config, "刺客", "刺杀-变匕首权重", 1,
                    "刺杀：拾取替换命中后变为 RitualDagger 的权重。默认 1。");
                ToDartWeight = BindL(config, "刺客", "刺杀-变吹箭筒权重", 1,
                    "刺杀：拾取替换命中后变为 HealingDart Variant 的权重。默认 1。两个权重之和为 0 时不替换（保留原物品）。");
                // The default list includes both items this role hands out, so issued daggers and
                // blowguns are not replaced again. Names keep their inner spaces, for example
                // HealingDart Variant, and an empty string means no blacklist.
                PickupToDaggerBlacklist = BindL(config, "刺客", "刺杀-拾取变匕首黑名单",
                    "HealingDart Variant,Flare,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor,Mushroom Glow,RitualDagger",
                    "刺杀：拾取时永远不会变为 RitualDagger / HealingDart Variant 的物品黑名单（预制体名，英文逗号分隔）。\n默认排除：HealingDart Variant、Flare、Amulet_Healing、Amulet_SuperJump、Amulet_Clone、Amulet_InfiniteStamina、\nScoutsHonor、Mushroom Glow、RitualDagger（以免本职业发放的仪式匕首再次被替换）。\n含空格的名称请原样保留（例如 HealingDart Variant）。留空表示不设黑名单。");
            }
        }

        /// <summary>潘多拉配置。</summary>
        public class PandoraConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>潘多拉-触发间隔（秒）。</summary>
            public ConfigEntry<float> BoxIntervalSeconds { get; private set; }
            /// <summary>潘多拉-作用半径（米）。</summary>
            public ConfigEntry<float> BoxRadius { get; private set; }
            /// <summary>潘多拉-拾取变魔盒概率（0~1，其余概率物品消失）。</summary>
            public ConfigEntry<float> PickupToBoxChance { get; private set; }
            /// <summary>潘多拉-拾取黑名单启用。</summary>
            public ConfigEntry<bool> PickupBlacklistEnabled { get; private set; }
            /// <summary>潘多拉-拾取黑名单（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> PickupBlacklist { get; private set; }
            /// <summary>潘多拉-魔盒含自身。</summary>
            public ConfigEntry<bool> BoxIncludeSelf { get; private set; }
            /// <summary>潘多拉-诅咒间隔（秒）。</summary>
            public ConfigEntry<float> CurseIntervalSeconds { get; private set; }
            /// <summary>潘多拉-诅咒量。</summary>
            public ConfigEntry<float> CurseAmount { get; private set; }

            /// <summary>绑定潘多拉配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same four shared entries as the other roles, under the Pandora section.
                Enabled = BindL(config, "潘多拉", "启用职业", true,
                    "是否启用潘多拉职业。");
                MaxPlayers = BindL(config, "潘多拉", "最大人数", 1,
                    "潘多拉最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "潘多拉", "最小人数", 0,
                    "潘多拉最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "潘多拉", "抽取权重", 10,
                    "随机分配时潘多拉被抽中的权重。");
                // Every 5 seconds a box is spawned and used on each target in range, per the
                // description.
                BoxIntervalSeconds = BindL(config, "潘多拉", "潘多拉-触发间隔", 5f,
                    "潘多拉：每隔多少秒对半径内其他玩家施加一次潘多拉魔盒（秒），默认 5。\n实现方式与先驱高代谢的加速相同：生成一个潘多拉魔盒并让目标玩家「使用」它。");
                // Whether the Pandora player counts as a target is decided by BoxIncludeSelf
                // below, not by this radius.
                BoxRadius = BindL(config, "潘多拉", "潘多拉-作用半径", 5f,
                    "潘多拉：作用半径（米），默认 5。范围内的其他玩家会被施加潘多拉魔盒（不含自己）。");
                // Turning into a box and vanishing are complementary outcomes. For example, 0.3
                // gives a 30% box and a 70% vanish, and 0 makes every non-blacklisted pickup
                // vanish.
                PickupToBoxChance = BindL(config, "潘多拉", "潘多拉-拾取变魔盒概率", 0.5f,
                    "潘多拉：本职业从世界中拾取任意物品时变为潘多拉魔盒的概率（0.5 = 50%）。\n其余概率（1 − 该值）物品直接消失，即「消失概率 = 1 − 该值」，两者互补。\n例如 0.5 = 50% 变魔盒 / 50% 消失；0 = 100% 消失；1 = 100% 变魔盒。命中「潘多拉-拾取黑名单」的物品不受影响。\n仅主机安装即可生效，客机零安装。");
                // When this is false, the blacklist below is ignored even if it is not empty.
                PickupBlacklistEnabled = BindL(config, "潘多拉", "潘多拉-拾取黑名单启用", true,
                    "潘多拉：是否启用「拾取黑名单」。开启（默认）时黑名单内的物品被潘多拉拾取时不变也不消失；\n关闭时黑名单无效，所有拾取的物品都参与「变魔盒 / 消失」判定。");
                // The default list starts with PandorasBox itself, so boxes picked up by this role
                // are left unchanged.
                PickupBlacklist = BindL(config, "潘多拉", "潘多拉-拾取黑名单",
                    "PandorasBox,Flare,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor,Mushroom Glow",
                    "潘多拉：拾取时「不受潘多拉效果影响」的物品黑名单（预制体名，英文逗号分隔）。\n默认排除：PandorasBox、Flare、Amulet_Healing、Amulet_SuperJump、Amulet_Clone、Amulet_InfiniteStamina、ScoutsHonor、Mushroom Glow。\n含空格的名称请原样保留。留空表示不设黑名单。仅在「潘多拉-拾取黑名单启用」为 true 时生效。");
                // Default false limits the timed box to other players only.
                BoxIncludeSelf = BindL(config, "潘多拉", "潘多拉-魔盒含自身", false,
                    "潘多拉：上方「每 N 秒施加潘多拉魔盒」是否把潘多拉自己也算进作用范围。\nfalse（默认）= 只对半径内其他玩家（不含自己）；true = 含自己。");
                // Self-curse uses its own 30-second timer, separate from the 5-second box timer.
                CurseIntervalSeconds = BindL(config, "潘多拉", "潘多拉-诅咒间隔", 30f,
                    "潘多拉：每隔多少秒为潘多拉自身叠加一次诅咒（秒），默认 30。");
                // 0.05 is two 0.025 steps. Per the description, an amount below 0.025, such as
                // 0.01, has no effect.
                CurseAmount = BindL(config, "潘多拉", "潘多拉-诅咒量", 0.05f,
                    "潘多拉：每次为自身叠加的诅咒（0.05 = 5 点）。设为 0 关闭。\n注意：状态以 0.025 为最小单位，低于该值的增量不生效。");
            }
        }

        /// <summary>死灵法师配置。</summary>
        public class NecromancerConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>骸骨-初始诅咒。</summary>
            public ConfigEntry<float> InitCurseAmount { get; private set; }
            /// <summary>骸骨-每层骸骨之书数。</summary>
            public ConfigEntry<int> BookCount { get; private set; }
            /// <summary>骸骨-魔盒变骸骨之书。</summary>
            public ConfigEntry<bool> PandoraBoxToBookOfBones { get; private set; }
            /// <summary>亡灵-每死亡减诅咒。</summary>
            public ConfigEntry<float> DeathCurseReduce { get; private set; }
            /// <summary>亡灵-每死亡加体力。</summary>
            public ConfigEntry<float> DeathExtraStamina { get; private set; }
            /// <summary>亡灵-复活为人类加诅咒。</summary>
            public ConfigEntry<float> ReviveHumanCurse { get; private set; }
            /// <summary>亡灵-复活为骷髅减诅咒（负数表示减少）。</summary>
            public ConfigEntry<float> ReviveSkeletonCurse { get; private set; }
            /// <summary>亡灵-骷髅体力间隔（秒）。</summary>
            public ConfigEntry<float> SkeletonStaminaIntervalSeconds { get; private set; }
            /// <summary>亡灵-每骷髅加体力。</summary>
            public ConfigEntry<float> SkeletonStaminaPer { get; private set; }
            /// <summary>亡灵-骷髅减诅咒间隔（秒）。</summary>
            public ConfigEntry<float> SkeletonCurseIntervalSeconds { get; private set; }
            /// <summary>亡灵-每骷髅减诅咒（负数表示减少）。</summary>
            public ConfigEntry<float> SkeletonCursePer { get; private set; }
            /// <summary>亡灵-光环间隔（秒）。</summary>
            public ConfigEntry<float> AuraIntervalSeconds { get; private set; }
            /// <summary>亡灵-光环半径（米）。</summary>
            public ConfigEntry<float> AuraRadius { get; private set; }
            /// <summary>亡灵-光环人类中毒。</summary>
            public ConfigEntry<float> AuraHumanPoison { get; private set; }
            /// <summary>亡灵-光环骷髅体力。</summary>
            public ConfigEntry<float> AuraSkeletonStamina { get; private set; }
            /// <summary>亡灵-光环无敌间隔（秒）。</summary>
            public ConfigEntry<float> AuraSkeletonInvincibleIntervalSeconds { get; private set; }

            /// <summary>绑定死灵法师配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same four shared entries as the other roles, under the necromancer section.
                Enabled = BindL(config, "死灵法师", "启用职业", true,
                    "是否启用死灵法师职业。");
                MaxPlayers = BindL(config, "死灵法师", "最大人数", 1,
                    "死灵法师最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "死灵法师", "最小人数", 0,
                    "死灵法师最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "死灵法师", "抽取权重", 10,
                    "随机分配时死灵法师被抽中的权重。");
                // 0.5 is 50 curse points at the start, five times the logistician's starting
                // curse.
                InitCurseAmount = BindL(config, "死灵法师", "骸骨-初始诅咒", 0.5f,
                    "骸骨：开局初始诅咒（0.50 = 50 点）。");
                // Books go into empty inventory slots first and drop at the player's feet when all
                // three are full. Setting this to 0 turns it off.
                BookCount = BindL(config, "死灵法师", "骸骨-每层骸骨之书数", 1,
                    "骸骨：每次进入新关卡获得的骸骨之书 BookOfBones 数量。\n优先放入玩家 3 个物品栏的空位；物品栏已满时在脚下生成，落地后可拾取。设为 0 关闭。");
                // Applies only to boxes that this role picks up.
                PandoraBoxToBookOfBones = BindL(config, "死灵法师", "骸骨-魔盒变骸骨之书", true,
                    "骸骨：死灵法师拾取的潘多拉魔盒 PandorasBox 是否直接变为骸骨之书 BookOfBones。默认 true（开启）。");
                // This value is written as a positive number even though it lowers curse. The
                // revive-as-skeleton and per-skeleton curse entries below carry their own minus
                // sign instead.
                DeathCurseReduce = BindL(config, "死灵法师", "亡灵-每死亡减诅咒", 0.05f,
                    "亡灵：每有 1 名玩家死亡，死灵法师减少的诅咒（0.05 = 5 点）。");
                // 0.2 is 20 points of extra stamina for each player death.
                DeathExtraStamina = BindL(config, "死灵法师", "亡灵-每死亡加体力", 0.2f,
                    "亡灵：每有 1 名玩家死亡，死灵法师获得的额外体力（0.20 = 20 点）。");
                // A revive as a human adds 0.05 curse, while a revive as a skeleton applies the
                // negative value bound next.
                ReviveHumanCurse = BindL(config, "死灵法师", "亡灵-复活为人类加诅咒", 0.05f,
                    "亡灵：每有 1 名玩家复活为人类，死灵法师增加的诅咒（0.05 = 5 点）。设为 0 关闭。");
                // The manager adds these two curse values as they are, so a decrease is written
                // as a negative number.
                ReviveSkeletonCurse = BindL(config, "死灵法师", "亡灵-复活为骷髅减诅咒", -0.1f,
                    "亡灵：每有 1 名玩家复活为骷髅，死灵法师减少的诅咒（-0.10 = 减 10 点）。设为 0 关闭。");
                // This timer only counts while at least one skeleton player exists.
                SkeletonStaminaIntervalSeconds = BindL(config, "死灵法师", "亡灵-骷髅体力间隔", 60f,
                    "亡灵：场上存在骷髅玩家时，每隔多少秒为死灵法师增加一次额外体力（秒）。默认 60。");
                // The gain scales with the number of skeletons. For example, 3 skeletons give 3 ×
                // 0.15 = 0.45 extra stamina every 60 seconds.
                SkeletonStaminaPer = BindL(config, "死灵法师", "亡灵-每骷髅加体力", 0.15f,
                    "亡灵：每次按每名骷髅玩家为死灵法师增加的额外体力（0.15 = 15 点），随场上骷髅数量线性叠加。");
                // A separate 180-second timer, also active only while skeletons exist.
                SkeletonCurseIntervalSeconds = BindL(config, "死灵法师", "亡灵-骷髅减诅咒间隔", 180f,
                    "亡灵：场上存在骷髅玩家时，每隔多少秒为死灵法师减少一次诅咒（秒）。默认 180（3 分钟）。");
                // The sign is part of the value. For example, 2 skeletons give 2 × −0.025 = −0.05
                // curse every 180 seconds, and per the description a step smaller than 0.025 has
                // no effect.
                SkeletonCursePer = BindL(config, "死灵法师", "亡灵-每骷髅减诅咒", -0.025f,
                    "亡灵：每次按每名骷髅玩家为死灵法师减少的诅咒（-0.025 = 减 2.5 点），随场上骷髅数量线性叠加。\n注意：状态以 0.025 为最小单位，低于该值的增量不生效。");
                // A single 5-second tick applies both the human poison and the skeleton stamina
                // below. Setting it to 0 turns the aura off.
                AuraIntervalSeconds = BindL(config, "死灵法师", "亡灵-光环间隔", 5f,
                    "亡灵：死灵法师对半径内玩家施加光环效果的间隔（秒）。默认 5。设为 0 关闭。");
                // The 15-metre radius is centred on the necromancer and excludes them.
                AuraRadius = BindL(config, "死灵法师", "亡灵-光环半径", 15f,
                    "亡灵：光环半径（米），以死灵法师自身为中心（不含自己）。默认 15。");
                // Each tick adds 0.025 poison to each human in range. Setting it to 0 turns this
                // off.
                AuraHumanPoison = BindL(config, "死灵法师", "亡灵-光环人类中毒", 0.025f,
                    "亡灵：每次光环为半径内人类玩家增加的中毒（0.025 = 2.5 点）。设为 0 关闭。");
                // Each tick adds 0.025 extra stamina to each skeleton in range.
                AuraSkeletonStamina = BindL(config, "死灵法师", "亡灵-光环骷髅体力", 0.025f,
                    "亡灵：每次光环为半径内骷髅玩家增加的额外体力（0.025 = 2.5 点）。设为 0 关闭。");
                // Runs on its own timer, separate from the aura interval, but uses the same
                // radius. Zero or any negative value turns it off, and humans are never affected.
                AuraSkeletonInvincibleIntervalSeconds = BindL(config, "死灵法师", "亡灵-光环无敌间隔", 10f,
                    "亡灵：每隔多少秒为光环半径内的骷髅玩家（不含死灵法师自己）施加一次无敌效果（奶白金 FortifiedMilk）。默认 10。\n设为 0 或负数关闭。与「亡灵-光环间隔」独立计时，受「亡灵-光环半径」限制；人类玩家不受本项影响。");
            }
        }

        /// <summary>M 配置。</summary>
        public class MConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>享受-倍率。</summary>
            public ConfigEntry<float> SufferMultiplier { get; private set; }
            /// <summary>享受-检测间隔（秒）。</summary>
            public ConfigEntry<float> CleanIntervalSeconds { get; private set; }
            /// <summary>享受-无状态扣除。</summary>
            public ConfigEntry<float> CleanDeduct { get; private set; }
            /// <summary>耐受-启用。</summary>
            public ConfigEntry<bool> ToleranceEnabled { get; private set; }
            /// <summary>耐受-间隔（秒）。</summary>
            public ConfigEntry<float> ToleranceIntervalSeconds { get; private set; }
            /// <summary>耐受-削减量。</summary>
            public ConfigEntry<float> ToleranceReduce { get; private set; }

            /// <summary>绑定 M 配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same four shared entries as the other roles, under the M section.
                Enabled = BindL(config, "M", "启用职业", true,
                    "是否启用 M 职业。");
                MaxPlayers = BindL(config, "M", "最大人数", 1,
                    "M 最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "M", "最小人数", 0,
                    "M 最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "M", "抽取权重", 10,
                    "随机分配时 M 被抽中的权重。");
                // Extra stamina gained is the listed negative status taken times this value. For
                // example, 5 points of damage gives 5 stamina at 1 and 10 at 2, and 0 turns it
                // off.
                SufferMultiplier = BindL(config, "M", "享受-倍率", 1f,
                    "享受：M 每承受 1 点下列负面状态获得的额外体力倍率（默认 1 = 等量）。\n涵盖的负面状态：损伤、中毒、孢子、荆棘、灼烧、冻伤、蛛网、箭矢、捕蝇草。\n例如 1 = 受到 5 点损伤获得 5 点额外体力；2 = 获得 10 点；设为 0 关闭该效果。");
                // Every 60 seconds the player's status is checked, and the penalty below applies
                // only if none of the nine listed statuses is present. Setting the interval to 0
                // turns the check off.
                CleanIntervalSeconds = BindL(config, "M", "享受-检测间隔", 60f,
                    "享受：每隔多少秒检测一次自身状态（秒）。默认 60。检测时若身上没有下列任一特定负面状态，\n则扣除「享受-无状态扣除」的额外体力。特定负面状态：损伤、中毒、孢子、荆棘、灼烧、冻伤、蛛网、箭矢、捕蝇草。\n设为 0 关闭该效果。");
                // Extra stamina is clamped at 0. For example, 0.06 extra stamina minus 0.1 leaves
                // 0, not −0.04.
                CleanDeduct = BindL(config, "M", "享受-无状态扣除", 0.1f,
                    "享受：上方检测发现「没有任何特定负面状态」时扣除的额外体力（0.10 = 10 点）。默认 10 点。\n额外体力下限为 0，不会扣成负数。设为 0 关闭该效果。");
                // Acts as an on/off switch for tolerance, separate from its amount. Setting the
                // amount below to 0 also turns tolerance off.
                ToleranceEnabled = BindL(config, "M", "耐受-启用", true,
                    "耐受：是否启用「耐受」效果。默认 true。");
                // Tolerance uses its own 10-second timer, separate from the 60-second suffer
                // check.
                ToleranceIntervalSeconds = BindL(config, "M", "耐受-间隔", 10f,
                    "耐受：每隔多少秒削减一次下列特定负面状态（秒）。默认 10。");
                // Tolerance covers six statuses, fewer than the nine in the suffer list. Per the
                // description, thorns are only actually reduced when the M player is also the
                // host.
                ToleranceReduce = BindL(config, "M", "耐受-削减量", 0.05f,
                    "耐受：每次削减的特定负面状态量（0.05 = 5 点）。默认 5 点。设为 0 关闭。\n涵盖：损伤、中毒、孢子、荆棘、灼烧、冻伤。注意：荆棘被原版「状态数组通道」硬排除，仅当 M 就是主机本人时才会真正削减。");
            }
        }

        public partial class SavageConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>自然韧性：清除中毒与孢子的间隔（秒）。</summary>
            public ConfigEntry<float> CleanseIntervalSeconds { get; private set; }
            /// <summary>自然韧性：每次清除的中毒值。</summary>
            public ConfigEntry<float> CleansePoison { get; private set; }
            /// <summary>自然韧性：每次清除的孢子值。</summary>
            public ConfigEntry<float> CleanseSpores { get; private set; }
            /// <summary>野性未泯：食用包装 / 烤过的食物时增加的损伤。</summary>
            public ConfigEntry<float> EatDamage { get; private set; }
            /// <summary>野性未泯：烤熟的自然食物是否也触发。</summary>
            public ConfigEntry<bool> CookedNaturalFoodTriggers { get; private set; }
            /// <summary>野性未泯：不触发的物品黑名单（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> EatBlacklist { get; private set; }
            /// <summary>不拿拿：发放间隔（秒）。</summary>
            public ConfigEntry<float> BananaIntervalSeconds { get; private set; }
        }
    }
}
