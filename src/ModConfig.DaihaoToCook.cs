/*
 * Declares the per-role settings holders nested in ModConfig and fills them from a BepInEx
 * ConfigFile. Each holder exposes ConfigEntry properties with private setters. Its Initialize
 * assigns every one through BindL, passing the role's section name, a key, a default and the
 * description shown to users. Properties start out null, so Initialize must run before any entry
 * is read. Status amounts use a 0–1 scale where 1 equals 100 points, intervals are in seconds and
 * radii in metres, and most interval descriptions state that zero or a negative value turns the
 * effect off.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    public static partial class ModConfig
    {
        public partial class DaihaoConfig
        {
            /// <summary>绑定待皓配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Every Daihao entry goes under the same section string, so the role's settings
                // stay together. The type of each default literal (bool, int, float or string)
                // must match the ConfigEntry type of the property that receives BindL's result.
                Enabled = BindL(config, "待皓", "启用职业", true,
                    "是否启用待皓职业。");
                // Per its description, 0 means no cap, so a reader of MaxPlayers must treat 0 as
                // unlimited rather than as zero seats. The default 1 allows a single Daihao.
                MaxPlayers = BindL(config, "待皓", "最大人数", 1,
                    "待皓最多分配给几名玩家。设为 0 表示不限制。");
                // With the default 0 nothing is reserved for this role. Per the description, a
                // positive value makes the role filled first when too few players hold it.
                MinPlayers = BindL(config, "待皓", "最小人数", 0,
                    "待皓最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // The weight only matters relative to the other roles' weights. Against one other
                // role weighted 30, the default 10 gives a 10 / (10 + 30) = 25% share of a
                // proportional draw.
                Weight = BindL(config, "待皓", "抽取权重", 10,
                    "随机分配时待皓被抽中的权重。");
                // This switch gates every avatar slot entry below. When it is false the slot
                // numbers are not applied at all, per its description.
                AvatarEnabled = BindL(config, "待皓", "化身-启用", true,
                    "化身：本局是否把待皓玩家的外观换成下方指定的样式。false = 完全不改外观。\n仅在玩家职业为待皓时套用；玩家不再是待皓（例如转职离开）时立即恢复其原本外观。");
                // -1 keeps that slot of the player's own outfit; the other defaults are the
                // Daihao set.
                AvatarSkin = BindL(config, "待皓", "化身-皮肤", 0,
                    "化身：肤色编号。默认 0（待皓套装）。-1 = 保留玩家原本的肤色。");
                // Each slot number is read on its own. Only -1 has a special meaning (keep the
                // player's own slot); any other value selects that entry for the slot.
                AvatarEyes = BindL(config, "待皓", "化身-眼睛", 3,
                    "化身：眼睛编号。默认 3（待皓套装）。-1 = 保留玩家原本的眼睛。");
                AvatarMouth = BindL(config, "待皓", "化身-嘴巴", 6,
                    "化身：嘴巴编号。默认 6（待皓套装）。-1 = 保留玩家原本的嘴巴。");
                AvatarAccessory = BindL(config, "待皓", "化身-饰品", 8,
                    "化身：饰品编号。默认 8（待皓套装）。-1 = 保留玩家原本的饰品。");
                AvatarOutfit = BindL(config, "待皓", "化身-服装", 25,
                    "化身：服装编号。默认 25（待皓套装）。-1 = 保留玩家原本的服装。");
                AvatarHat = BindL(config, "待皓", "化身-帽子", 25,
                    "化身：帽子编号。默认 25（待皓套装）。-1 = 保留玩家原本的帽子。");
                // Sash and medal default to -1. Out of the box the set therefore replaces six
                // slots (skin, eyes, mouth, accessory, outfit, hat) and leaves these two as the
                // player had them.
                AvatarSash = BindL(config, "待皓", "化身-腰带", -1,
                    "化身：腰带编号。默认 -1 = 保留玩家原本的腰带。");
                AvatarMedal = BindL(config, "待皓", "化身-奖章", -1,
                    "化身：奖章编号。默认 -1 = 保留玩家原本的奖章。");
                // At one comparison per second, the default 15 gives about 15 checks after the
                // avatar is applied. Any later override of the appearance in that window is
                // answered by sending the avatar again. A value of 0 or less applies the avatar
                // once with no further checks.
                AvatarMonitorSeconds = BindL(config, "待皓", "化身-监控时长", 15f,
                    "化身：套用后持续自愈监控的时长（秒），期间每秒比对一次，被覆盖则重发。默认 15。\n目标玩家自己的客户端在角色实例化后会异步读取 Steam 外观并再广播一份真实外观，若晚于本效果到达会把化身覆盖回去\n（表现为「开局不生效，离开职业再回来才生效」）。因此玩家被分配为待皓后的一段时间内每秒检查一次并重发自愈；\n窗口结束后不再检查。设为 0 或负数 = 关闭自愈（只套用一次）。");
                // Speech is sampled only at the instant of each check, so the default 60 grants at
                // most once per minute. With the default VoiceStamina of 0.1, that caps this
                // effect at 10 points of extra stamina a minute.
                VoiceIntervalSeconds = BindL(config, "待皓", "喂喂喂-检测间隔", 60f,
                    "喂喂喂，听得到吗：每隔多少秒检测一次待皓玩家的语音状态（秒）。默认 60。\n以游戏内「正在说话」的判定为准（带噪声阈值，仅开麦不说话不算），只有检测那一刻正在说话才加额外体力。设为 0 或负数关闭。");
                // This amount and the interval above disable the effect independently: either one
                // at 0 is enough.
                VoiceStamina = BindL(config, "待皓", "喂喂喂-额外体力", 0.1f,
                    "喂喂喂，听得到吗：检测到说话时为该待皓玩家增加的额外体力（0.1 = 10 点）。设为 0 关闭该效果。");
                // With the default 150 seconds, a 30-minute run forces 30 × 60 / 150 = 12
                // backflips, each ending in a fall of about a second per the description.
                SlipIntervalSeconds = BindL(config, "待皓", "脚滑-触发间隔", 150f,
                    "脚滑：每隔多少秒强制待皓玩家后空翻一次（秒）。默认 150。\n后空翻为原版表情 A_Scout_Emote_BackFlip，翻完必定摔倒（倒地约 1 秒）。设为 0 或负数关闭。");
                // The item is named by prefab name. The same string is what the stamina check at
                // the 生产-体力间隔 entry looks for in the player's three slots.
                ProductionItem = BindL(config, "待皓", "生产-物品", "NestEgg",
                    "生产：定期发放的物品预制体名。默认 NestEgg（大蛋，砸开后得到煎蛋 Egg）。");
                // At the default 120 seconds each Daihao receives one item every two minutes,
                // which is 5 items over 10 minutes. The item goes to a free slot of the three, or
                // is spawned at the player's feet when all three are full.
                ProductionEggIntervalSeconds = BindL(config, "待皓", "生产-发放间隔", 120f,
                    "生产：每隔多少秒向每名待皓玩家发放 1 个「生产-物品」（秒）。默认 120。\n优先放入 3 个物品栏空位；三个物品栏全满时在玩家脚下生成（落地后可拾取）。设为 0 或负数关闭发放。");
                // The grant depends on whether any slot holds the item, not on how many do.
                // Holding it in all three slots at the default 0.05 still yields 5 points per
                // 60-second check, or 50 points over 10 minutes.
                ProductionStaminaIntervalSeconds = BindL(config, "待皓", "生产-体力间隔", 60f,
                    "生产：待皓玩家的 3 个物品栏中任一格有「生产-物品」时，每隔多少秒增加一次额外体力（秒）。默认 60。设为 0 或负数关闭。");
                ProductionStamina = BindL(config, "待皓", "生产-额外体力", 0.05f,
                    "生产：每次检测到物品栏中有「生产-物品」时增加的额外体力（0.05 = 5 点）。设为 0 关闭。");
                // Per the description, this conversion ignores MaxPlayers. The Daihao count can
                // therefore grow past the cap through this route even though random assignment
                // respects it.
                MemeEnabled = BindL(config, "待皓", "模因污染-启用", true,
                    "模因污染：本局存在待皓职业玩家时，其他玩家吃下「模因污染-触发物品」会直接转职为待皓。默认 true。\n转职前提是该玩家本身不是待皓。注意：该转职绕过「最大人数」限制（否则待皓满员后此效果永远无法触发）。");
                // The value may list several prefab names separated by commas. With the defaults
                // the effects chain together: the produced NestEgg is broken into Egg, and another
                // player eating that Egg becomes a Daihao.
                MemeItem = BindL(config, "待皓", "模因污染-触发物品", "Egg",
                    "模因污染：触发转职的物品预制体名（英文逗号分隔，可填多个）。默认 Egg（煎蛋，砸开大蛋 NestEgg 得到）。\n注意：大蛋 NestEgg 本身是可砸开的蛋，不走食用通道，所以触发物只能是它产出的煎蛋 Egg。");
                // Only other Daihao inside this radius are counted; the player doing the settling
                // is excluded.
                AllSameRadius = BindL(config, "待皓", "我们全都是-半径", 50f,
                    "我们全都是：计数半径（米）。默认 50。");
                // Each settlement happens once per interval, so the default gives two per minute.
                // A value of 0 or less disables the effect even if the heal amount below is
                // positive.
                AllSameIntervalSeconds = BindL(config, "待皓", "我们全都是-触发间隔", 30f,
                    "我们全都是：每隔多少秒结算一次（秒）。默认 30。设为 0 或负数关闭该效果。");
                // The heal scales with the count. With three other Daihao within 50 m, one
                // settlement removes 3 × 0.025 = 0.075 injury (7.5 points); with none it removes
                // nothing.
                AllSameInjuryReduce = BindL(config, "待皓", "我们全都是-减损伤", 0.025f,
                    "我们全都是：半径内除自己外每有 1 名其他待皓，本次结算减少（治疗）的损伤（0.025 = 2.5 点）。\n默认 0.025，即每 30 秒为自己治疗「其他待皓人数 × 2.5 点」。设为 0 关闭该效果。");
            }
        }

        /// <summary>圣人配置。</summary>
        public class SaintConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>教诲-触发间隔（秒）。</summary>
            public ConfigEntry<float> TeachIntervalSeconds { get; private set; }
            /// <summary>教诲-半径（米）。</summary>
            public ConfigEntry<float> TeachRadius { get; private set; }
            /// <summary>教诲-额外体力。</summary>
            public ConfigEntry<float> TeachStamina { get; private set; }
            /// <summary>教诲-困倦。</summary>
            public ConfigEntry<float> TeachDrowsy { get; private set; }
            /// <summary>完美主义-触发间隔（秒）。</summary>
            public ConfigEntry<float> PerfectionIntervalSeconds { get; private set; }
            /// <summary>完美主义-额外体力。</summary>
            public ConfigEntry<float> PerfectionStamina { get; private set; }
            /// <summary>完美主义-拾取消失概率（0~1）。</summary>
            public ConfigEntry<float> PerfectionismPickupVanishChance { get; private set; }
            /// <summary>完美主义-拾取黑名单（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> PerfectionismPickupBlacklist { get; private set; }
            /// <summary>辟谷养生-饥饿。</summary>
            public ConfigEntry<float> FastingHunger { get; private set; }
            /// <summary>辟谷养生-无敌。</summary>
            public ConfigEntry<bool> FastingInvincible { get; private set; }
            /// <summary>超然物外-启用。</summary>
            public ConfigEntry<bool> TranscendentEnabled { get; private set; }
            /// <summary>跌落神坛-检测间隔（秒）。</summary>
            public ConfigEntry<float> FallIntervalSeconds { get; private set; }
            /// <summary>跌落神坛-损伤。</summary>
            public ConfigEntry<float> FallInjury { get; private set; }

            /// <summary>绑定圣人配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Same binding pattern as the other roles, under the Saint section. Until this
                // method runs, every Saint property is still null.
                Enabled = BindL(config, "圣人", "启用职业", true,
                    "是否启用圣人职业。");
                MaxPlayers = BindL(config, "圣人", "最大人数", 1,
                    "圣人最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "圣人", "最小人数", 0,
                    "圣人最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "圣人", "抽取权重", 10,
                    "随机分配时圣人被抽中的权重。");
                // At the default 10-second interval a nearby player is affected six times a
                // minute. At the defaults that adds 6 × 0.025 = 0.15 extra stamina and 6 × 0.1 =
                // 0.6 drowsiness per minute, while the Saint gets nothing from this effect.
                TeachIntervalSeconds = BindL(config, "圣人", "教诲-触发间隔", 10f,
                    "教诲：每隔多少秒为半径内其他玩家施加一次加成（秒）。默认 10。");
                // The radius excludes the Saint. A Saint standing alone therefore produces no
                // grants at all.
                TeachRadius = BindL(config, "圣人", "教诲-半径", 10f,
                    "教诲：作用半径（米）。默认 10。范围内的其他玩家获得加成（不含自己）。");
                TeachStamina = BindL(config, "圣人", "教诲-额外体力", 0.025f,
                    "教诲：每次为半径内每名其他玩家增加的额外体力（0.025 = 2.5 点）。设为 0 关闭该项。");
                // The description says status moves in steps of 0.025, so a value under 0.025 has
                // no effect. The default 0.1 is four steps.
                TeachDrowsy = BindL(config, "圣人", "教诲-困倦", 0.1f,
                    "教诲：每次为半径内每名其他玩家增加的困倦（0.10 = 10 点）。设为 0 关闭该项。\n注意：状态以 0.025 为最小单位，低于该值的增量不生效。");
                PerfectionIntervalSeconds = BindL(config, "圣人", "完美主义-触发间隔", 60f,
                    "完美主义：每隔多少秒为圣人自身增加一次额外体力（秒）。默认 60。");
                // At the default 1 every 60 seconds, the Saint gains 100 points of extra stamina
                // per minute from this alone.
                PerfectionStamina = BindL(config, "圣人", "完美主义-额外体力", 1f,
                    "完美主义：每次为圣人自身增加的额外体力（1 = 100 点）。设为 0 关闭该项。");
                // The chance is a 0–1 fraction: 1 removes every pickup not on the blacklist, and
                // 0.5 would remove about half. Blacklisted items always go to the bag normally.
                PerfectionismPickupVanishChance = BindL(config, "圣人", "完美主义-拾取消失概率", 1f,
                    "完美主义：圣人从世界中拾取物品时，该物品直接消失的概率（1 = 100%）。\n命中「完美主义-拾取黑名单」的物品不受影响（正常进包）。仅主机安装即可生效，客机零安装。");
                // Names such as Mushroom Glow contain spaces, so only commas separate entries and
                // the spaces inside a name are part of it. An empty string means no blacklist, per
                // the description.
                PerfectionismPickupBlacklist = BindL(config, "圣人", "完美主义-拾取黑名单",
                    "Mushroom Glow,Flare,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor",
                    "完美主义：拾取时「不受完美主义影响（不会消失）」的物品黑名单（预制体名，英文逗号分隔）。\n默认排除：Mushroom Glow、Flare、Amulet_Healing、Amulet_SuperJump、Amulet_Clone、Amulet_InfiniteStamina、ScoutsHonor。\n含空格的名称请原样保留。留空表示不设黑名单。");
                // The value is a positive amount subtracted each time a new level is entered: 1
                // clears hunger entirely. Setting it to 0 also stops the invincibility grant
                // below, which per its description only applies when this value is above 0.
                FastingHunger = BindL(config, "圣人", "辟谷养生-饥饿", 1f,
                    "辟谷养生：每次进入新关卡时为圣人清除的饥饿（1 = 100 点，即清空饥饿）。\n该值为正数，表示要「减去」的饥饿量；设为 0 关闭该项。");
                FastingInvincible = BindL(config, "圣人", "辟谷养生-无敌", true,
                    "辟谷养生：每次进入新关卡时除清除饥饿外，是否再为圣人额外施加一次无敌效果（奶白金 FortifiedMilk）。默认 true。\n仅在「辟谷养生-饥饿」> 0 时结算。");
                // Covers three effects from other roles: Pandora's box, the Necromancer undead
                // aura damage, and the Dance King's forced dancing. The Challenger's Pandora
                // immunity covers only the first of these.
                TranscendentEnabled = BindL(config, "圣人", "超然物外-启用", true,
                    "超然物外：圣人是否免疫其他职业施加的下列负面效果。默认 true。\n免疫范围：（1）潘多拉之子·潘多拉（处于潘多拉范围内不会被施加潘多拉魔盒）；\n（2）死灵法师·亡灵·光环（作为人类玩家不会因光环受到伤害；骷髅形态的体力加成不受影响）；\n（3）舞王·全场欢呼（舞王跳舞时不会被强制跟跳）。");
                // Each check compares injury against the previous check, so the default 1 second
                // makes almost any hit count within about a second.
                FallIntervalSeconds = BindL(config, "圣人", "跌落神坛-检测间隔", 1f,
                    "跌落神坛：每隔多少秒检测一次圣人自身是否受到损伤（秒）。默认 1。");
                // At the default 1, a single detected injury increase adds a full 100 points of
                // injury. The description warns that this added injury interacts with the effect
                // itself.
                FallInjury = BindL(config, "圣人", "跌落神坛-损伤", 1f,
                    "跌落神坛：检测到圣人自身在本间隔内损伤增加时，额外追加的损伤（1 = 100 点）。\n该效果致死性极强，且会与自身追加的损伤相互作用；设为 0 关闭。");
            }
        }

        /// <summary>法师配置。</summary>
        public class MageConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }

            // ---- 魔法卷轴 / 黑魔法 ----
            public ConfigEntry<float> ScrollIntervalSeconds { get; private set; }
            /// <summary>
            /// A prefab name string; the default includes a space, which is part of the name.
            /// </summary>
            public ConfigEntry<string> ScrollItem { get; private set; }
            /// <summary>
            /// Only the human form waits this delay before its random effect starts.
            /// </summary>
            public ConfigEntry<float> HumanDelaySeconds { get; private set; }
            /// <summary>
            /// The form decides the self-cost: human form pays this petrification, and skeleton
            /// form pays the curse in the next entry instead.
            /// </summary>
            public ConfigEntry<float> HumanPetrify { get; private set; }
            public ConfigEntry<float> SkeletonCurse { get; private set; }
            /// <summary>
            /// Each continuation is a fresh roll. At 0.3, the chance of a second effect is 30% and
            /// of a third is 0.3 × 0.3 = 9%, giving an expected 1 / (1 − 0.3) ≈ 1.43 effects per
            /// scroll.
            /// </summary>
            public ConfigEntry<float> ChainChance { get; private set; }
            /// <summary>
            /// With the default 1, a three-effect chain spreads over about 2 seconds.
            /// </summary>
            public ConfigEntry<float> ChainIntervalSeconds { get; private set; }

            // ---- 人类形态效果 ----
            public ConfigEntry<float> BuffRadius { get; private set; }
            /// <summary>
            /// Buff, stamina and invincibility radii all include the Mage, as their descriptions
            /// say.
            /// </summary>
            public ConfigEntry<float> StaminaRadius { get; private set; }
            public ConfigEntry<float> InvincibleRadius { get; private set; }
            /// <summary>
            /// Unlike the neighbouring radii, this one excludes the Mage. A lone Mage therefore
            /// gains nothing from Enlighten.
            /// </summary>
            public ConfigEntry<float> EnlightenRadius { get; private set; }
            public ConfigEntry<float> EnlightenStamina { get; private set; }
            public ConfigEntry<float> CleanseRadius { get; private set; }
            /// <summary>
            /// Duration times rate gives the total: at the defaults, 5 × 0.025 = 0.125, so up to
            /// 12.5 points are removed from each listed negative status per target.
            /// </summary>
            public ConfigEntry<float> CleanseDuration { get; private set; }
            public ConfigEntry<float> CleansePerSecond { get; private set; }
            public ConfigEntry<float> HealRadius { get; private set; }
            /// <summary>
            /// At the defaults, 10 seconds × 0.025 removes up to 0.25 injury (25 points) per player
            /// in range.
            /// </summary>
            public ConfigEntry<float> HealDuration { get; private set; }
            public ConfigEntry<float> HealPerSecond { get; private set; }
            public ConfigEntry<float> AntiGravRadius { get; private set; }
            /// <summary>
            /// With a 10-second duration and a 5-second interval, each player in range gets about
            /// 10 / 5 = 2 rounds of anti-gravity fields.
            /// </summary>
            public ConfigEntry<float> AntiGravDuration { get; private set; }
            public ConfigEntry<float> AntiGravInterval { get; private set; }
            /// <summary>
            /// An empty value disables the effect. Otherwise the name registered in the scene is
            /// looked up first, and this string is used only if that lookup fails, per the
            /// description.
            /// </summary>
            public ConfigEntry<string> AntiGravPrefab { get; private set; }
            public ConfigEntry<float> TeleportRadius { get; private set; }
            /// <summary>
            /// Targets nearer than this distance to the Mage are not eligible as a destination.
            /// </summary>
            public ConfigEntry<float> TeleportMinDistance { get; private set; }
            /// <summary>
            /// Shared by two effects, Revive and Revenant, so changing it moves the revival point
            /// for both.
            /// </summary>
            public ConfigEntry<float> ReviveDistance { get; private set; }

            // ---- 骷髅形态效果（黑魔法池）----
            public ConfigEntry<float> BloodRadius { get; private set; }
            /// <summary>
            /// Blood costs scale with the number of targets. Hitting three humans at the defaults
            /// gives each of them +0.1 injury and +0.2 stamina, while the Mage gains 3 × 0.025 =
            /// 0.075 curse and 3 × 0.25 = 0.75 stamina.
            /// </summary>
            public ConfigEntry<float> BloodInjury { get; private set; }
            public ConfigEntry<float> BloodStamina { get; private set; }
            public ConfigEntry<float> BloodSelfCursePerTarget { get; private set; }
            public ConfigEntry<float> BloodSelfStaminaPerTarget { get; private set; }
            public ConfigEntry<float> SacrificeRadius { get; private set; }
            /// <summary>
            /// Per the description, the host spawns this prefab and feeds it to one random target
            /// through the normal feeding route. An empty value leaves the target untouched and
            /// only affects the Mage.
            /// </summary>
            public ConfigEntry<string> SacrificeItem { get; private set; }
            public ConfigEntry<float> SacrificeSelfCurse { get; private set; }
            /// <summary>
            /// When no player is at least this far away, the Mage receives one WarpFungus instead
            /// of swapping.
            /// </summary>
            public ConfigEntry<float> SwapMinDistance { get; private set; }
            /// <summary>
            /// The host destroys the tornado once this lifetime ends.
            /// </summary>
            public ConfigEntry<float> DisasterLifetime { get; private set; }
            public ConfigEntry<float> PlagueRadius { get; private set; }
            /// <summary>
            /// Spawn height is measured above each player in range, not above the Mage.
            /// </summary>
            public ConfigEntry<float> PlagueHeight { get; private set; }
            public ConfigEntry<float> CorpseRadius { get; private set; }
            /// <summary>
            /// The spores go to one random human in range, not to everyone. With nobody eligible, a
            /// zombie spawns at CorpseZombieDistance from the Mage instead.
            /// </summary>
            public ConfigEntry<float> CorpseSpores { get; private set; }
            public ConfigEntry<float> CorpseSelfCurse { get; private set; }
            public ConfigEntry<float> CorpseZombieDistance { get; private set; }
            /// <summary>
            /// Used only when no dead player can be revived: a leader spawns this far in front of
            /// the Mage.
            /// </summary>
            public ConfigEntry<float> RevenantDistance { get; private set; }
            /// <summary>
            /// The leader chases the Mage for this long and then leaves.
            /// </summary>
            public ConfigEntry<float> RevenantChaseTime { get; private set; }
            /// <summary>
            /// The radius includes the Mage, so at the defaults the Mage also takes 0.1 curse and
            /// 0.1 petrification.
            /// </summary>
            public ConfigEntry<float> BacklashRadius { get; private set; }
            public ConfigEntry<float> BacklashCurse { get; private set; }
            public ConfigEntry<float> BacklashPetrify { get; private set; }

            // ---- 抽取权重 ----
            public ConfigEntry<int> WeightBuff { get; private set; }
            /// <summary>
            /// Weights are relative within a pool. In a pool of eight entries at 10 each, every
            /// effect has a 10/80 = 12.5% chance; setting one to 0 raises each remaining effect to
            /// 1/7 ≈ 14.3%.
            /// </summary>
            public ConfigEntry<int> WeightStamina { get; private set; }
            public ConfigEntry<int> WeightInvincible { get; private set; }
            public ConfigEntry<int> WeightEnlighten { get; private set; }
            public ConfigEntry<int> WeightCleanse { get; private set; }
            public ConfigEntry<int> WeightHeal { get; private set; }
            public ConfigEntry<int> WeightAntiGrav { get; private set; }
            public ConfigEntry<int> WeightTeleport { get; private set; }
            public ConfigEntry<int> WeightRevive { get; private set; }
            public ConfigEntry<int> WeightBlood { get; private set; }
            public ConfigEntry<int> WeightSacrifice { get; private set; }
            public ConfigEntry<int> WeightSwap { get; private set; }
            public ConfigEntry<int> WeightDisaster { get; private set; }
            public ConfigEntry<int> WeightPlague { get; private set; }
            public ConfigEntry<int> WeightCorpse { get; private set; }
            public ConfigEntry<int> WeightRevenant { get; private set; }
            public ConfigEntry<int> WeightBacklash { get; private set; }

            /// <summary>绑定法师配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Binds every Mage entry under the Mage section, in declaration order. Until this
                // method runs, every Mage property is still null.
                Enabled = BindL(config, "法师", "启用职业", true,
                    "是否启用法师职业。");
                MaxPlayers = BindL(config, "法师", "最大人数", 1,
                    "法师最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = BindL(config, "法师", "最小人数", 0,
                    "法师最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = BindL(config, "法师", "抽取权重", 10,
                    "随机分配时法师被抽中的权重。");
                // At the default 180 seconds, each Mage receives 10 scrolls over 30 minutes. A
                // scroll goes to a free slot, or is spawned at the Mage's feet when all three are
                // full.
                ScrollIntervalSeconds = BindL(config, "法师", "卷轴-发放间隔", 180f,
                    "魔法卷轴：每隔多少秒为每名法师发放 1 个卷轴（秒）。默认 180（3 分钟）。\n优先放入 3 个物品栏空位；三个物品栏全满时在法师脚下生成（落地后可拾取）。设为 0 或负数关闭发放。");
                ScrollItem = BindL(config, "法师", "卷轴-物品", "GuidebookPageScroll Variant",
                    "魔法卷轴：卷轴的物品预制体名。默认 GuidebookPageScroll Variant（使用后变为教程页的卷轴）。");
                HumanDelaySeconds = BindL(config, "法师", "卷轴-延迟", 3f,
                    "魔法卷轴：人类形态下打开卷轴后多少秒触发随机效果（秒）。默认 3。");
                HumanPetrify = BindL(config, "法师", "卷轴-人类石化", 0.05f,
                    "魔法卷轴：人类形态下每次打开卷轴为法师自身增加的石化（0.05 = 5 点）。设为 0 关闭。");
                SkeletonCurse = BindL(config, "法师", "卷轴-骷髅诅咒", 0.05f,
                    "黑魔法：骷髅形态下每次打开卷轴为法师自身增加的诅咒（0.05 = 5 点）。设为 0 关闭。");
                // At 0 every scroll triggers exactly one effect; at 1 the chain would never stop
                // rolling.
                ChainChance = BindL(config, "法师", "卷轴-连锁概率", 0.3f,
                    "黑魔法：触发 1 个效果后再次触发下一个效果的概率（0~1）。默认 0.30（30%）。\n每次连锁触发后都会重新掷骰决定是否继续；设为 0 则每次只触发 1 个效果。");
                // Spacing chained effects by this delay spreads their cost over time. At 0 the
                // next effect lands on about the next frame.
                ChainIntervalSeconds = BindL(config, "法师", "卷轴-连锁间隔", 1f,
                    "黑魔法：连锁触发时下一个效果相对上一个的延迟（秒）。默认 1。\n用于避免一次触发过多效果、降低瞬时性能开销。设为 0 则几乎立即连续结算（约下一帧）。");
                BuffRadius = BindL(config, "法师", "强化-半径", 15f,
                    "【强化】作用半径（米），含自己。默认 15。");
                StaminaRadius = BindL(config, "法师", "激化-半径", 15f,
                    "【激化】作用半径（米），含自己。默认 15。");
                InvincibleRadius = BindL(config, "法师", "固化-半径", 15f,
                    "【固化】作用半径（米），含自己。默认 15。");
                // Enlighten excludes the Mage, so only other players inside 10 m receive the 0.5
                // stamina grant.
                EnlightenRadius = BindL(config, "法师", "点化-半径", 10f,
                    "【点化】作用半径（米）。默认 10。不含自己。");
                EnlightenStamina = BindL(config, "法师", "点化-额外体力", 0.5f,
                    "【点化】每次为半径内每名玩家增加的额外体力（0.5 = 50 点）。设为 0 关闭该项。");
                CleanseRadius = BindL(config, "法师", "净化-半径", 10f,
                    "【净化】作用半径（米），含自己。默认 10。");
                CleanseDuration = BindL(config, "法师", "净化-时长", 5f,
                    "【净化】持续时间（秒）。默认 5。期间每秒按「净化-每秒」削减负面状态。");
                CleansePerSecond = BindL(config, "法师", "净化-每秒", 0.025f,
                    "【净化】每秒为半径内每名玩家清除的负面状态量（0.025 = 2.5 点）。\n作用于可治疗的负面状态（损伤 / 饥饿 / 寒冷 / 中毒 / 困倦 / 炎热 / 孢子 / 蛛网 / 捕蝇草）。设为 0 关闭。");
                HealRadius = BindL(config, "法师", "治愈-半径", 15f,
                    "【治愈】作用半径（米），含自己。默认 15。");
                HealDuration = BindL(config, "法师", "治愈-时长", 10f,
                    "【治愈】持续时间（秒）。默认 10。期间每秒按「治愈-每秒」削减损伤。");
                HealPerSecond = BindL(config, "法师", "治愈-每秒", 0.025f,
                    "【治愈】每秒为半径内每名玩家清除的损伤（0.025 = 2.5 点）。设为 0 关闭。");
                AntiGravRadius = BindL(config, "法师", "反重-半径", 20f,
                    "【反重】作用半径（米），含自己。默认 20。");
                AntiGravDuration = BindL(config, "法师", "反重-时长", 10f,
                    "【反重】持续时间（秒）。默认 10。期间每隔「反重-间隔」秒在脚下生成 1 个反重力场。");
                AntiGravInterval = BindL(config, "法师", "反重-间隔", 5f,
                    "【反重】每隔多少秒在半径内每名玩家脚下生成 1 个反重力场（秒）。默认 5。");
                AntiGravPrefab = BindL(config, "法师", "反重-预制体", "AntiSphere",
                    "【反重】每次生成的反重力场预制体名。默认 AntiSphere（与反重力炮开火生成的反重力场为同一预制体）。\n留空则该效果失效。实现：先在场景中查找并解析该预制体在游戏内登记的名称，找不到时才回退到此处配置的名称。");
                TeleportRadius = BindL(config, "法师", "传送-半径", 10f,
                    "【传送】被传送玩家的选取半径（米），含自己。默认 10。");
                // A teleport needs some player at least 50 m from the Mage to act as the
                // destination; the players within 10 m are moved to that player.
                TeleportMinDistance = BindL(config, "法师", "传送-最小距离", 50f,
                    "【传送】目标玩家与法师之间的最小距离（米）。默认 50。\n即把半径内的玩家传送到一名「距法师 50 米以外」的随机玩家身边。");
                ReviveDistance = BindL(config, "法师", "复活-距离", 1.5f,
                    "【苏生】/【还魂】复活玩家时，复活点相对法师的偏移距离（米）。默认 1.5（即「自己身边」）。");
                BloodRadius = BindL(config, "法师", "血祭-半径", 15f,
                    "【血祭】作用半径（米）。默认 15。");
                BloodInjury = BindL(config, "法师", "血祭-人类损伤", 0.1f,
                    "【血祭】为半径内每名人类玩家增加的损伤（0.10 = 10 点）。设为 0 关闭。");
                BloodStamina = BindL(config, "法师", "血祭-人类体力", 0.2f,
                    "【血祭】为半径内每名人类玩家增加的额外体力（0.20 = 20 点）。设为 0 关闭。");
                BloodSelfCursePerTarget = BindL(config, "法师", "血祭-自身每人诅咒", 0.025f,
                    "【血祭】每影响 1 名玩家，为法师自身增加的诅咒（0.025 = 2.5 点）。设为 0 关闭。");
                BloodSelfStaminaPerTarget = BindL(config, "法师", "血祭-自身每人体力", 0.25f,
                    "【血祭】每影响 1 名玩家，为法师自身增加的额外体力（0.25 = 25 点）。设为 0 关闭。");
                SacrificeRadius = BindL(config, "法师", "献祭-半径", 15f,
                    "【献祭】作用半径（米）。默认 15。");
                // The default contains a space, which is part of the prefab name.
                SacrificeItem = BindL(config, "法师", "献祭-物品", "Cursed Skull",
                    "【献祭】对半径内随机 1 名玩家「使用」的物品预制体名。默认 Cursed Skull。\n实现：主机生成该物品并通过原版喂食通道交给目标玩家使用。留空则该效果只强化自己、不影响目标。");
                SacrificeSelfCurse = BindL(config, "法师", "献祭-自身诅咒", 0.05f,
                    "【献祭】为法师自身增加的诅咒（0.05 = 5 点）。设为 0 关闭。");
                SwapMinDistance = BindL(config, "法师", "易位-最小距离", 50f,
                    "【易位】被交换位置的目标玩家与法师之间的最小距离（米）。默认 50。没有符合条件的玩家时改为获得 1 个 WarpFungus。");
                DisasterLifetime = BindL(config, "法师", "天灾-存在时长", 5f,
                    "【天灾】龙卷风存在时长（秒），到时由主机销毁。默认 5。");
                PlagueRadius = BindL(config, "法师", "虫灾-半径", 15f,
                    "【虫灾】作用半径（米），含自己。默认 15。");
                PlagueHeight = BindL(config, "法师", "虫灾-生成高度", 2.5f,
                    "【虫灾】甲虫在每名玩家「头顶」生成的高度（米）。默认 2.5。");
                // The only dark-magic radius here that excludes the Mage; it limits who can
                // receive the spores.
                CorpseRadius = BindL(config, "法师", "尸变-半径", 15f,
                    "【尸变】作用半径（米），不含自己。默认 15。");
                CorpseSpores = BindL(config, "法师", "尸变-孢子", 1f,
                    "【尸变】为半径内随机 1 名人类玩家增加的孢子（1 = 100 点）。设为 0 关闭。");
                CorpseSelfCurse = BindL(config, "法师", "尸变-自身诅咒", 0.025f,
                    "【尸变】为法师自身增加的诅咒（0.025 = 2.5 点）。设为 0 关闭。");
                CorpseZombieDistance = BindL(config, "法师", "尸变-僵尸距离", 3f,
                    "【尸变】半径内没有符合条件的人类玩家时，改为在距法师「多少米」处生成 1 只僵尸。默认 3。");
                RevenantDistance = BindL(config, "法师", "还魂-领队距离", 10f,
                    "【还魂】没有可复活的死亡玩家时，在法师「前方多少米」处生成 1 名童军领队（米）。默认 10。");
                // Per the description, this uses the same mechanism as the stock horn, so the
                // leader gives up once the time runs out.
                RevenantChaseTime = BindL(config, "法师", "还魂-追击时间", 15f,
                    "【还魂】童军领队被强制追击法师的时长（秒）。默认 15；超时后领队停止追击自行离去（与原版喇叭机制相同）。");
                BacklashRadius = BindL(config, "法师", "反噬-半径", 15f,
                    "【反噬】作用半径（米），含自己。默认 15。");
                BacklashCurse = BindL(config, "法师", "反噬-诅咒", 0.1f,
                    "【反噬】为半径内每名玩家增加的诅咒（0.10 = 10 点）。设为 0 关闭。");
                // Backlash hits everyone in range including the Mage, so a larger radius raises
                // the cost to allies as well.
                BacklashPetrify = BindL(config, "法师", "反噬-石化", 0.1f,
                    "【反噬】为半径内每名玩家增加的石化（0.10 = 10 点）。设为 0 关闭。");
                // Equal weights: every effect of a pool is as likely as the others until edited.
                WeightBuff = BindL(config, "法师", "权重-强化", 10,
                    "【强化】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightStamina = BindL(config, "法师", "权重-激化", 10,
                    "【激化】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightInvincible = BindL(config, "法师", "权重-固化", 10,
                    "【固化】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightEnlighten = BindL(config, "法师", "权重-点化", 10,
                    "【点化】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightCleanse = BindL(config, "法师", "权重-净化", 10,
                    "【净化】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightHeal = BindL(config, "法师", "权重-治愈", 10,
                    "【治愈】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightAntiGrav = BindL(config, "法师", "权重-反重", 10,
                    "【反重】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightTeleport = BindL(config, "法师", "权重-传送", 10,
                    "【传送】被随机抽中的权重。设为 0 则不会抽到该效果。");
                WeightRevive = BindL(config, "法师", "权重-苏生", 10,
                    "【苏生】被随机抽中的权重。设为 0 则不会抽到该效果。");
                // Weights marked as dark-pool only have no effect on human-form draws.
                WeightBlood = BindL(config, "法师", "权重-血祭", 10,
                    "【血祭】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightSacrifice = BindL(config, "法师", "权重-献祭", 10,
                    "【献祭】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightSwap = BindL(config, "法师", "权重-易位", 10,
                    "【易位】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightDisaster = BindL(config, "法师", "权重-天灾", 10,
                    "【天灾】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightPlague = BindL(config, "法师", "权重-虫灾", 10,
                    "【虫灾】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightCorpse = BindL(config, "法师", "权重-尸变", 10,
                    "【尸变】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightRevenant = BindL(config, "法师", "权重-还魂", 10,
                    "【还魂】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
                WeightBacklash = BindL(config, "法师", "权重-反噬", 10,
                    "【反噬】被随机抽中的权重（仅黑魔法池）。设为 0 则不会抽到该效果。");
            }
        }

        /// <summary>挑战者配置。</summary>
        public class ChallengerConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【极限】开局诅咒。</summary>
            public ConfigEntry<float> InitCurseAmount { get; private set; }
            /// <summary>【极限】开局石化（比例，0.70 = 70 点）。</summary>
            public ConfigEntry<float> InitPetrifyAmount { get; private set; }
            /// <summary>【极限】复活后的诅咒固定值。</summary>
            public ConfigEntry<float> ReviveCurseFixed { get; private set; }
            /// <summary>【极限】复活后的石化固定值（比例，0.70 = 70 点）。</summary>
            public ConfigEntry<float> RevivePetrifyFixed { get; private set; }
            /// <summary>【顶级玩家】开局黄金抓钩数。</summary>
            public ConfigEntry<int> GoldenHookCount { get; private set; }
            /// <summary>【顶级玩家】开局滑翔翼数。</summary>
            public ConfigEntry<int> GliderCount { get; private set; }
            /// <summary>【顶级玩家】免疫潘多拉。</summary>
            public ConfigEntry<bool> TopPlayerPandoraImmune { get; private set; }
            /// <summary>【不屑】钩中玩家时自身损伤。</summary>
            public ConfigEntry<float> DisdainInjury { get; private set; }
            /// <summary>【不屑】拾取的潘多拉魔盒消失。</summary>
            public ConfigEntry<bool> DisdainBoxVanish { get; private set; }

            /// <summary>绑定挑战者配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Binds the Challenger section. Until this method runs, every Challenger property
                // is still null.
                Enabled = BindL(config, "挑战者", "启用职业", true,
                    "是否启用「挑战者」职业。");
                MaxPlayers = BindL(config, "挑战者", "最大人数", 1,
                    "本局最多分配多少名挑战者。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "挑战者", "最小人数", 0,
                    "本局至少分配多少名挑战者（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "挑战者", "抽取权重", 10,
                    "随机分配时「挑战者」被抽中的权重。默认 10。");
                // Start values: 0.6 curse and 0.7 petrification together put 130 points of status
                // on the Challenger at the start.
                InitCurseAmount = BindL(config, "挑战者", "极限-初始诅咒", 0.6f,
                    "【极限】开局自动获得的诅咒（0.60 = 60 点）。默认 0.60。设为 0 关闭。");
                InitPetrifyAmount = BindL(config, "挑战者", "极限-初始石化", 0.7f,
                    "【极限】开局自动获得的石化（0.70 = 70 点）。默认 0.70。设为 0 关闭。");
                // Per the description, revival adds curse, and the host then sends only the
                // difference needed to reach this fixed value. For example, if curse stands at
                // 0.65 after revival, the host sends −0.05 to land on 0.6.
                ReviveCurseFixed = BindL(config, "挑战者", "极限-复活诅咒", 0.6f,
                    "【极限】死亡复活后诅咒恢复为该固定值（0.60 = 60 点）。默认 0.60。\n原版复活会 +5 点诅咒；主机在复活后把诅咒重新对齐到该固定值（发送差值）。设为 0 则复活时诅咒清零。");
                // Petrification is assigned an absolute value rather than a delta. Repeated
                // corrections therefore all land on the same 0.7 and are harmless.
                RevivePetrifyFixed = BindL(config, "挑战者", "极限-复活石化", 0.7f,
                    "【极限】死亡复活后石化恢复为该固定值（0.70 = 70 点）。默认 0.70。\n原版复活会减 75 点石化；主机在复活后反复校正到位（绝对赋值，幂等）。设为 0 则复活时不再恢复石化。");
                // Count of the infinite golden hook prefab named in the description; 0 gives none.
                GoldenHookCount = BindL(config, "挑战者", "顶级玩家-黄金抓钩", 1,
                    "【顶级玩家】开局发放的黄金抓钩数量（预制体 RescueHook_Infinite，钩子模式的无限黄金救援爪）。默认 1。设为 0 不发放。");
                GliderCount = BindL(config, "挑战者", "顶级玩家-滑翔翼", 1,
                    "【顶级玩家】开局发放的滑翔翼数量（预制体 Glider）。默认 1。设为 0 不发放。");
                TopPlayerPandoraImmune = BindL(config, "挑战者", "顶级玩家-免疫潘多拉", true,
                    "【顶级玩家】挑战者是否免疫潘多拉的职业效果：站在潘多拉范围内不会被施加潘多拉魔盒。\n默认 true（参考圣人的超然物外，但只覆盖潘多拉；不抵抗亡灵光环损伤 / 全场欢呼的强制跟跳）。");
                // Each hooked player adds 0.5 injury at the default, so two hooks in a row add 100
                // points.
                DisdainInjury = BindL(config, "挑战者", "不屑-损伤", 0.5f,
                    "【不屑】用抓钩（黄金抓钩 / 救援抓钩）钩中玩家时立即为自身增加的损伤（0.50 = 50 点）。设为 0 关闭。");
                // When false, the box is picked up like any other item.
                DisdainBoxVanish = BindL(config, "挑战者", "不屑-魔盒消失", true,
                    "【不屑】挑战者拾取潘多拉魔盒（预制体 PandorasBox）时物品立即消失、不进背包。默认 true。\n设为 false 关闭（此时魔盒可正常拾取）。");
            }
        }

        /// <summary>特级厨师配置。</summary>
        public class MasterChefConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【自带厨具】开局便携烤炉数。</summary>
            public ConfigEntry<int> InitialStoveCount { get; private set; }
            /// <summary>【自带厨具】发放间隔（秒）。</summary>
            public ConfigEntry<float> StoveIntervalSeconds { get; private set; }
            /// <summary>【自带厨具】每次发放数量。</summary>
            public ConfigEntry<int> StoveCountPerInterval { get; private set; }
            /// <summary>【手暖炉】结算间隔（秒）。</summary>
            public ConfigEntry<float> HandWarmerIntervalSeconds { get; private set; }
            /// <summary>【手暖炉】每次炎热量。</summary>
            public ConfigEntry<float> HandWarmerHot { get; private set; }
            /// <summary>【烹饪】每烤一件减少的饥饿。</summary>
            public ConfigEntry<float> CookHungerReduce { get; private set; }
            /// <summary>【煤气中毒】每烤多少件触发一次。</summary>
            public ConfigEntry<int> GasPoisonEveryCooks { get; private set; }
            /// <summary>【煤气中毒】中毒量。</summary>
            public ConfigEntry<float> GasPoisonAmount { get; private set; }
            /// <summary>【破坏大师】触发间隔（秒）。</summary>
            public ConfigEntry<float> BreakerIntervalSeconds { get; private set; }
            /// <summary>【破坏大师】额外体力。</summary>
            public ConfigEntry<float> BreakerStamina { get; private set; }

            /// <summary>绑定特级厨师配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Binds the Master Chef section. Until this method runs, every Master Chef
                // property is still null.
                Enabled = BindL(config, "特级厨师", "启用职业", true,
                    "是否启用「特级厨师」职业。");
                MaxPlayers = BindL(config, "特级厨师", "最大人数", 1,
                    "本局最多分配多少名特级厨师。0 = 不限制。默认 1。");
                MinPlayers = BindL(config, "特级厨师", "最小人数", 0,
                    "本局至少分配多少名特级厨师（用于随机分配时优先补齐）。默认 0。");
                Weight = BindL(config, "特级厨师", "抽取权重", 10,
                    "随机分配时「特级厨师」被抽中的权重。默认 10。");
                // Delivered like other grants: a free slot first, otherwise spawned at the
                // player's feet.
                InitialStoveCount = BindL(config, "特级厨师", "自带厨具-初始数量", 1,
                    "【自带厨具】开局发放的便携烤炉初始数量（预制体 PortableStovetopItem）。\n优先放入 3 个物品栏空位，全满则在脚下生成。默认 1。设为 0 不发放。");
                // Along with the initial stove, the defaults hand out 1 + (30 × 60 / 300) × 1 = 7
                // stoves over a 30-minute run.
                StoveIntervalSeconds = BindL(config, "特级厨师", "自带厨具-发放间隔", 300f,
                    "【自带厨具】每隔多少秒额外发放一次便携烤炉（默认 300 秒 = 5 分钟）。设为 0 或负数关闭。");
                StoveCountPerInterval = BindL(config, "特级厨师", "自带厨具-每次数量", 1,
                    "【自带厨具】每次触发发放的便携烤炉数量。默认 1。");
                // Heat is only added while a portable stove is held. At one settlement per second,
                // holding it for a minute gives 60 × 0.025 = 1.5 heat (150 points) at the
                // defaults.
                HandWarmerIntervalSeconds = BindL(config, "特级厨师", "手暖炉-间隔", 1f,
                    "【手暖炉】手持便携烤炉时每隔多少秒结算一次炎热加成（默认 1 秒）。设为 0 或负数关闭。");
                HandWarmerHot = BindL(config, "特级厨师", "手暖炉-炎热量", 0.025f,
                    "【手暖炉】每次结算获得的炎热（0.025 = 2.5 点）。默认 0.025。");
                // Applied per cooked item: ten items remove 0.25 hunger (25 points).
                CookHungerReduce = BindL(config, "特级厨师", "烹饪-减饥饿", 0.025f,
                    "【烹饪】本局每烤制一件物品为自身减少的饥饿（0.025 = 2.5 点）。默认 0.025。设为 0 关闭。");
                // Counts cooked items over the whole run. At the default 3, the 3rd, 6th and 9th
                // items trigger poisoning, so nine items give 3 × 0.1 = 0.3 poison.
                GasPoisonEveryCooks = BindL(config, "特级厨师", "煤气中毒-每N次", 3,
                    "【煤气中毒】本局每烤制多少件物品触发一次中毒。默认 3。设为 0 关闭。");
                GasPoisonAmount = BindL(config, "特级厨师", "煤气中毒-中毒量", 0.1f,
                    "【煤气中毒】每次触发增加的中毒（0.10 = 10 点）。默认 0.10。");
                // Limits the bonus to one per window. Cooking five non-food items within the same
                // minute still grants only one 0.1 stamina.
                BreakerIntervalSeconds = BindL(config, "特级厨师", "破坏大师-触发间隔", 60f,
                    "【破坏大师】每隔多少秒内，烤制非食物物品最多获得一次额外体力（默认 60 秒 = 1 分钟）。\n即同一分钟内多次烤制非食物只触发一次。设为 0 或负数关闭。");
                BreakerStamina = BindL(config, "特级厨师", "破坏大师-额外体力", 0.1f,
                    "【破坏大师】触发时获得的额外体力（0.10 = 10 点）。默认 0.10。");
            }
        }

        public partial class CookConfig
        {
            /// <summary>是否启用「炊事员」职业。默认 true。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }
            /// <summary>本局最多分配多少名炊事员。0 = 不限制。默认 1。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }
            /// <summary>本局至少分配多少名炊事员。默认 0。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }
            /// <summary>随机分配时「炊事员」被抽中的权重。默认 10。</summary>
            public ConfigEntry<int> Weight { get; private set; }
            /// <summary>【后勤保障】每层便携烤炉数。</summary>
            public ConfigEntry<int> InitialStoveCount { get; private set; }
            /// <summary>【后勤保障】便携烤炉发放间隔（秒）。</summary>
            public ConfigEntry<float> StoveIntervalSeconds { get; private set; }
            /// <summary>【后勤保障】每次发放的便携烤炉数。</summary>
            public ConfigEntry<int> StoveCountPerInterval { get; private set; }
            /// <summary>【后勤保障】判定后勤在附近的半径（米）。</summary>
            public ConfigEntry<float> SupportRadius { get; private set; }
            /// <summary>【后勤保障】随机食物发放间隔（秒）。</summary>
            public ConfigEntry<float> FoodIntervalSeconds { get; private set; }
            /// <summary>【后勤保障】随机食物候选池（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> FoodPool { get; private set; }
            /// <summary>【饮食供给】作用半径（米）。</summary>
            public ConfigEntry<float> SupplyRadius { get; private set; }
            /// <summary>【饮食供给】减饥饿。</summary>
            public ConfigEntry<float> SupplyHungerReduce { get; private set; }
            /// <summary>【饮食供给】额外体力。</summary>
            public ConfigEntry<float> SupplyStamina { get; private set; }
            /// <summary>【食品安全】减饥饿。</summary>
            public ConfigEntry<float> SafetyHungerReduce { get; private set; }
            /// <summary>【食品安全】减损伤。</summary>
            public ConfigEntry<float> SafetyInjuryReduce { get; private set; }
            /// <summary>【食品安全】额外体力。</summary>
            public ConfigEntry<float> SafetyStamina { get; private set; }
            /// <summary>【创伤应激】损伤。</summary>
            public ConfigEntry<float> StressInjury { get; private set; }
            /// <summary>【创伤应激】中毒。</summary>
            public ConfigEntry<float> StressPoison { get; private set; }
            /// <summary>【创伤应激】困倦。</summary>
            public ConfigEntry<float> StressDrowsy { get; private set; }
            /// <summary>【创伤应激】光环半径（米）。</summary>
            public ConfigEntry<float> StressRadius { get; private set; }
            /// <summary>【创伤应激】光环间隔（秒）。</summary>
            public ConfigEntry<float> StressIntervalSeconds { get; private set; }
            /// <summary>【创伤应激】饥饿阈值。</summary>
            public ConfigEntry<float> StressHungerThreshold { get; private set; }
            /// <summary>【创伤应激】每次困倦量。</summary>
            public ConfigEntry<float> StressDrowsyPerTick { get; private set; }
            /// <summary>【创伤应激】不触发的物品黑名单（预制体名，英文逗号分隔）。</summary>
            public ConfigEntry<string> StressBlacklist { get; private set; }
        }
    }
}
