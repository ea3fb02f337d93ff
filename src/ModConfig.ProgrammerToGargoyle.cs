/*
 * Declares the settings for three player classes as nested types of the static ModConfig. Each
 * class exposes BepInEx ConfigEntry properties that the plugin reads at run time. Initialize binds
 * each entry through BindL with the ConfigFile, a per-class section name, a key, a typed default
 * and a description. The default's literal type fixes the entry's value type, so 180f makes a
 * float entry and 1 makes an int entry. Since each class has its own section string, identical
 * keys such as 启用职业 stay separate entries. The auto-properties declared here stay null until
 * Initialize runs.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    /// <summary>
    /// 职业运行时设置：从 BepInEx 配置文件读取。
    /// 全部设置均在 「<BepInEx>/config/<插件 GUID>.cfg」里修改，无需编译。
    /// </summary>
    public static partial class ModConfig
    {
        // ---------- 职业（按职业隔离配置） ----------

        /// <summary>
        /// 程序员职业的设置。里面的配置项与其他职业**完全隔离**，
        /// 互不共用，也几乎不会与它们冲突——无需关心别人的职业也用了「启用职业」这种 key。
        /// </summary>
        public partial class ProgrammerConfig
        {
            /// <summary>
            /// Binds the programmer entries under the single section 程序员. Keys are grouped by
            /// effect, and a shared prefix such as BUG-, 溢出-, 熬夜- or 开挂- marks which effect a key
            /// belongs to.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                // These four role-assignment entries use the same keys and value types as the
                // other classes. Only the section and the defaults differ.
                Enabled   = BindL(config, "程序员", "启用职业", true, "是否启用程序员职业。");
                MaxPlayers = BindL(config, "程序员", "最大人数", 1, "程序员最多分配给几名玩家。设为 0 表示不限制。默认 1。");
                // With defaults of 1 for the maximum and 0 for the minimum, the class is never
                // forced onto anyone and at most one player receives it.
                MinPlayers = BindL(config, "程序员", "最小人数", 0, "程序员最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // Weight is relative to the other classes' weights. If only this class (10) and
                // 混乱末影人 (5) compete, programmer is drawn about twice as often.
                Weight    = BindL(config, "程序员", "抽取权重", 10, "随机分配时程序员被抽中的权重。默认 10。");

                // 【BUG】：围绕「bug（昆虫）」展开的一组效果 ----------
                BugIntervalSeconds     = BindL(config, "程序员", "BUG-间隔", 180f, "【BUG】每隔多少秒获得一个随机昆虫（秒）。默认 180。设为 0 关闭发放。");
                // Item entries hold prefab names as plain strings, so pointing an effect at a
                // different item is a config edit. Each item name is followed by its weight on the
                // next line.
                BugTickItem           = BindL(config, "程序员", "BUG-蜱虫物品", "Bugfix", "【BUG】「蜱虫」的物品预制体名。默认 Bugfix。");
                BugTickWeight         = BindL(config, "程序员", "BUG-蜱虫权重", 70, "【BUG】抽中「蜱虫」的权重。默认 70。");
                BugScorpionItem       = BindL(config, "程序员", "BUG-蝎子物品", "Scorpion", "【BUG】「蝎子」的物品预制体名。默认 Scorpion。");
                BugScorpionWeight     = BindL(config, "程序员", "BUG-蝎子权重", 20, "【BUG】抽中「蝎子」的权重。默认 20。");
                BugWormItem            = BindL(config, "程序员", "BUG-早起虫儿物品", "EarlyWorm", "【BUG】「早起虫儿」的物品预制体名。默认 EarlyWorm。");
                // The default weights 70, 20 and 10 add up to 100, so each reads directly as a
                // chance out of 100: tick 70, scorpion 20, early worm 10.
                BugWormWeight          = BindL(config, "程序员", "BUG-早起虫儿权重", 10, "【BUG】抽中「早起虫儿」的权重。默认 10。");
                // Only the tick and the scorpion have a poison entry. Drawing the early worm
                // applies no poison from these settings.
                BugTickPoison          = BindL(config, "程序员", "BUG-蜱虫中毒", 0.10f, "【BUG】抽中「蜱虫」时立刻增加的中毒值（0.10 = 10 点）。默认 0.10。设为 0 关闭。");
                BugScorpionPoison      = BindL(config, "程序员", "BUG-蝎子中毒", 0.25f, "【BUG】抽中「蝎子」时立刻增加的中毒值（0.25 = 25 点）。默认 0.25。设为 0 关闭。");

                // 【溢出】：额外体力达到上限后不再封顶，而是取模
                OverflowEnabled = BindL(config, "程序员", "溢出-启用", true, "【溢出】是否启用。默认 true。");
                // Another trace: at 98 extra stamina, a food giving +5 yields (98+5) mod 100 = 3.
                // The limit is a float, so a non-integer cap can be entered.
                OverflowLimit   = BindL(config, "程序员", "溢出-上限", 100f, "【溢出】额外体力达到该值后不再封顶、而是取模（100 = 满，与游戏内额外体力上限一致）。默认 100。\n例：额外体力 95 时吃下本会 +10 额外体力的食物，(95+10) mod 100 = 5，额外体力变为 5。");

                // 【熬夜】：夜晚检测一次，若为夜晚则饮用一次能量饮料效果
                NightOwlEnabled           = BindL(config, "程序员", "熬夜-启用", true, "【熬夜】是否启用。默认 true。");
                // The interval is in seconds. A value of 0 switches the check off rather than
                // running it continuously.
                NightOwlIntervalSeconds   = BindL(config, "程序员", "熬夜-间隔", 60f, "【熬夜】每隔多少秒检测一次（秒）。默认 60。\n检测时若为「夜晚」（DayNightManager.isDay < 0.5），则获得一次能量饮料效果；\n加速结束后**不会**额外清除因此产生的困倦。设为 0 关闭。");

                // 【开挂】：无队友时削减负面状态 + 复制在场玩家职业（均属「开挂」，共用一个开关，但各自一个检测间隔）
                CheatEnabled          = BindL(config, "程序员", "开挂-启用", true, "【开挂】是否启用。默认 true。");

                // 【开挂-动作A】：孤独时削减负面状态
                CheatCleanIntervalSeconds = BindL(config, "程序员", "开挂-检测间隔", 10f, "【开挂·无队友】每隔多少秒检测一次（秒）。默认 10。\n检测时若自身「无队友半径」内没有其他玩家，则随机削减自身 1 项负面状态。设为 0 关闭。");
                // Only players inside this radius count. At the default of 30, a teammate standing
                // 31 m away still leaves the programmer counted as alone.
                CheatSoloRadius        = BindL(config, "程序员", "开挂-无队友半径", 30f, "【开挂·无队友】判定「没有其他玩家」的半径（米）。默认 30。");
                // Each lone check lowers one randomly chosen status from the list below. At the
                // defaults (every 10 s, 0.025 per check), one status can drop by at most 0.15 per
                // minute, and only if it is picked every time.
                CheatCleanAmount       = BindL(config, "程序员", "开挂-削减量", 0.025f, "【开挂·无队友】每次随机削减 1 项负面状态的值（0.025 = 2.5 点）。默认 0.025。设为 0 关闭。");
                // This list feeds both cheat actions. Action B copies only when none of these
                // statuses is present, so adding a name here also makes copying rarer.
                CheatCleanTypes        = BindL(config, "程序员", "开挂-负面状态", "Injury,Spores,Poison,Drowsy,Cold,Hot", "【开挂·无队友】可被随机削减的负面状态（STATUSTYPE 名，英文逗号分隔）。\n默认：损伤 / 孢子 / 中毒 / 睡眠 / 寒冷 / 炎热。");

                // 【开挂-动作B】：复制在场玩家职业（复制间隔、时长均独立于上面的「检测间隔」）
                CheatCopyEnabled          = BindL(config, "程序员", "开挂-复制启用", true, "【开挂·复制】是否启用。默认 true。");
                // The copy timer runs separately from the 10 s clean interval, so the two actions
                // fire on their own schedules under the one 开挂-启用 switch.
                CheatCopyIntervalSeconds  = BindL(config, "程序员", "开挂-复制间隔", 180f, "【开挂·复制】每隔多少秒检测一次（秒）。默认 180。\n检测时若自身「没有任何负面状态」（见「开挂-负面状态」），\n则复制在场随机一名其他玩家当前职业的随机 1 个职业效果，持续「开挂-复制时长」秒。设为 0 关闭。");
                // The default duration equals the 180 s copy interval, so a copied effect lasts
                // until the next check. A shorter value such as 60 leaves a 120 s gap in every
                // cycle.
                CheatCopyDurationSeconds  = BindL(config, "程序员", "开挂-复制时长", 180f, "【开挂·复制】复制到的职业效果生效时长（秒）。默认 180（与复制间隔一致，直到下一次检测）。\n对「加速 / 无限体力」这类有持续时间的 affliction 效果会在窗口内自动续发，\n对一次性效果（发放物品 / 施加状态）只生效一次。设为 0 表示只生效一次、不续发。");
                CheatCopyNotify           = BindL(config, "程序员", "开挂-复制提示", true, "【开挂·复制】成功复制到效果时是否在屏幕上显示提示（与法师效果提示同款 Toast）。默认 true。");
            }
        }

        /// <summary>
        /// 混乱末影人职业的设置。里面的配置项与其他职业**完全隔离**，
        /// 互不共用。
        /// </summary>
        public class ChaosEndermanConfig
        {
            // ----- 职业分配 -----
            public ConfigEntry<bool>  Enabled { get; private set; }
            /// <summary>
            /// The assignment counts and the weight are ints, while the timings and amounts below
            /// are floats. The private setters mean only code in this class, namely Initialize, can
            /// assign them.
            /// </summary>
            public ConfigEntry<int>   MaxPlayers { get; private set; }
            public ConfigEntry<int>   MinPlayers { get; private set; }
            public ConfigEntry<int>   Weight { get; private set; }
            /// <summary>窗口2「混乱传送」检测间隔（秒）。每隔该时间检测一次自身负面状态；设为 0 关闭。</summary>
            public ConfigEntry<float> TeleportIntervalSeconds { get; private set; }
            /// <summary>窗口2「混乱传送」状态轮换间隔（秒）。每隔该时间换一种被检测的负面状态。</summary>
            public ConfigEntry<float> TeleportRotateSeconds { get; private set; }
            /// <summary>窗口2「混乱传送」可轮换的负面状态池。逗号分隔的 STATUSTYPE 名。</summary>
            public ConfigEntry<string> TeleportStatusPool { get; private set; }
            /// <summary>窗口2「混乱传送」检测时状态没有增加就获得曲迁菇？</summary>
            public ConfigEntry<bool>  TeleportGrantFungus { get; private set; }
            /// <summary>窗口1「混乱」拾取时物品消失概率（0~1）。</summary>
            public ConfigEntry<float> ChaosPickupVanishChance { get; private set; }
            /// <summary>窗口1「混乱」特殊物品黑名单（逗号分隔的物品预制体名）。</summary>
            public ConfigEntry<string> ChaosPickupBlacklist { get; private set; }
            /// <summary>窗口3「末影」食用这些饮品后增加损伤（逗号分隔的物品预制体名）。</summary>
            public ConfigEntry<string> EnderPenaltyDrinks { get; private set; }
            /// <summary>窗口3「末影」食用惩罚饮品时增加的损伤。</summary>
            public ConfigEntry<float> EnderDrinkInjury { get; private set; }
            /// <summary>窗口3「末影」死亡时是否在尸体处生成 1 个曲迁菇？</summary>
            public ConfigEntry<bool>  EnderDeathFungus { get; private set; }
            /// <summary>窗口3「末影」水体检测间隔（秒）；设为 0 关闭。</summary>
            public ConfigEntry<float> EnderWaterIntervalSeconds { get; private set; }
            /// <summary>窗口3「末影」在水里时增加的损伤。</summary>
            public ConfigEntry<float> EnderWaterInjury { get; private set; }
            /// <summary>窗口3「末影」在水里时立即随机传送到其他存活玩家？</summary>
            public ConfigEntry<bool>  EnderWaterTeleport { get; private set; }
            /// <summary>窗口3「末影」曲迁菇总数需**大于**该值才触发困倦（默认 1 → ≥2）。</summary>
            public ConfigEntry<int>   EnderFungusDrowsyThreshold { get; private set; }
            /// <summary>窗口3「末影」曲迁菇数超过阈值时每次检测增加的困倦。</summary>
            public ConfigEntry<float> EnderFungusDrowsy { get; private set; }
            /// <summary>「曲迁菇」物品预制体名。</summary>
            public ConfigEntry<string> WarpFungusItem { get; private set; }

            /// <summary>
            /// Binds every entry under the section 混乱末影人. Windows are bound in the order 2, 1, 3,
            /// and the shared fungus prefab name comes last.
            /// </summary>
            public void Initialize(ConfigFile config)
            {
                Enabled = BindL(config, "混乱末影人", "启用职业", true, "是否启用混乱末影人职业。");
                MaxPlayers = BindL(config, "混乱末影人", "最大人数", 1, "混乱末影人最多分配给几名玩家。设为 0 表示不限制。默认 1。");
                MinPlayers = BindL(config, "混乱末影人", "最小人数", 0, "混乱末影人最少分配给几名玩家。人数不足时会优先补齐该职业。");
                // Default weight 5 is half the programmer's 10. When the two compete alone, this
                // class is drawn about one time in three.
                Weight = BindL(config, "混乱末影人", "抽取权重", 5, "随机分配时混乱末影人被抽中的权重。默认 5（负面代价较重，低于普通职业的 10）。");

                // 窗口2「混乱传送」
                TeleportIntervalSeconds = BindL(config, "混乱末影人", "混乱传送-检测间隔", 30f, "【混乱传送】每隔多少秒检测一次自身负面状态（秒）。默认 30。设为 0 关闭该检测。");
                // At the defaults, the 150 s rotation is five times the 30 s check. Each drawn
                // status is therefore watched for about five checks before another one replaces
                // it.
                TeleportRotateSeconds = BindL(config, "混乱末影人", "混乱传送-状态轮换间隔", 150f, "【混乱传送】每隔多少秒从状态池中**随机换一种**被检测状态（秒）。默认 150。");
                // The pool is stored as one comma-separated string. Splitting it and matching
                // status names happen where the value is read, not at bind time.
                TeleportStatusPool = BindL(config, "混乱末影人", "混乱传送-状态池", "Injury,Hot,Cold,Poison,Spores,Thorns,Drowsy,Curse,Petrify,Arrow",
                    "【混乱传送】参与轮换检测的负面状态（STATUSTYPE 名，英文逗号分隔）。\n默认：损伤 / 炎热 / 寒冷 / 中毒 / 孢子 / 荆棘 / 困倦 / 诅咒 / 石化 / 箭。\n每次轮换会从池中**随机抽取**一种（尽量不重复上一种）；无法识别的名字会被跳过（并在日志中提示一次）。");
                // Granting needs both this flag and a non-zero check interval above. With the
                // interval at 0 no check runs, so no fungus is granted either.
                TeleportGrantFungus = BindL(config, "混乱末影人", "混乱传送-未增加发放曲迁菇", true,
                    "【混乱传送】检测时若该状态相比上次检测**没有增加**，是否获得 1 个曲迁菇。默认 true。\n曲迁菇只放入 3 个物品栏空位；物品栏已满时**不获得**。\n（首次检测因没有上次记录，按「没有增加」处理，也会尝试获得 1 个。）");

                // 窗口1「混乱」
                ChaosPickupVanishChance = BindL(config, "混乱末影人", "混乱-拾取消失概率", 0.5f, "【混乱】拾取物品时物品直接消失的概率（0.5 = 50%）。\n命中时：物品消失，并强制对自身使用一次潘多拉餐盒。默认 0.50。设为 0 关闭。");
                // The default list includes WarpFungus, the default for 曲迁菇物品, so picked-up fungi
                // are never lost to the vanish roll. If that prefab name is changed, this list
                // needs the new name as well.
                ChaosPickupBlacklist = BindL(config, "混乱末影人", "混乱-特殊物品黑名单", "Mushroom Glow,WarpFungus,PandorasBox,Flare,Strange Gem,Amulet_Healing,Amulet_SuperJump,Amulet_Clone,Amulet_InfiniteStamina,ScoutsHonor",
                    "【混乱】拾取这些物品时不受影响（不会消失、也不会触发潘多拉餐盒），英文逗号分隔。\n默认：诡异菇、曲迁菇、潘多拉餐盒、信号棒、奇怪水晶、童军的毅力 / 进取 / 盛情 / 野心、童军的荣耀。");

                // 窗口3「末影」
                EnderPenaltyDrinks = BindL(config, "混乱末影人", "末影-惩罚饮品", "Sports Drink,Cure-All",
                    "【末影】食用这些饮品（预制体名，英文逗号分隔）后增加损伤。\n默认 Sports Drink（运动饮料）/ Cure-All（万灵药）。");
                // This injury is added once per drink of any item listed in 末影-惩罚饮品.
                EnderDrinkInjury = BindL(config, "混乱末影人", "末影-饮品损伤", 0.2f, "【末影】每次食用「末影-惩罚饮品」后增加的损伤（0.2 = 20 点）。默认 0.20。设为 0 关闭。");
                EnderDeathFungus = BindL(config, "混乱末影人", "末影-死亡生成曲迁菇", true, "【末影】死亡时是否在尸体处生成 1 个曲迁菇。默认 true。");
                // One interval drives both the water check and the fungus-count check. Setting it
                // to 0 turns off the water injury, the water teleport and the fungus drowsiness
                // together.
                EnderWaterIntervalSeconds = BindL(config, "混乱末影人", "末影-水体检测间隔", 5f, "【末影】每隔多少秒检测一次自身是否处于水体、以及曲迁菇数量（秒）。默认 5。\n水体指海滩 / 森蕈 / 雾沼等实际水体；雪山 / 方山的温泉不计入。\n设为 0 关闭水体检测与曲迁菇积攒检测。");
                EnderWaterInjury = BindL(config, "混乱末影人", "末影-水中损伤", 0.1f, "【末影】检测时若自身处于水体，增加的损伤（0.10 = 10 点）。默认 0.10。设为 0 关闭。");
                EnderWaterTeleport = BindL(config, "混乱末影人", "末影-水中传送", true, "【末影】检测时若自身处于水体，是否立即把自身传送到随机一名其他存活玩家处。默认 true。");
                // The comparison is strictly greater than. For example, a threshold of 3 needs at
                // least 4 fungi across inventory and equipped backpack before drowsiness is added.
                EnderFungusDrowsyThreshold = BindL(config, "混乱末影人", "末影-曲迁菇数量阈值", 1, "【末影】当自身物品栏 + 已装备背包中的曲迁菇总数**大于**该值时触发困倦。默认 1（即总数 ≥ 2 时触发）。");
                EnderFungusDrowsy = BindL(config, "混乱末影人", "末影-曲迁菇困倦", 0.2f, "【末影】曲迁菇总数超过阈值时，每次检测增加的困倦（0.20 = 20 点）。默认 0.20。设为 0 关闭。");

                // This single name serves window 2 granting, window 3 counting and the death drop.
                // Changing it therefore moves all three to the new item at once.
                WarpFungusItem = BindL(config, "混乱末影人", "曲迁菇物品", "WarpFungus", "「曲迁菇」的物品预制体名。用于发放、计数与死亡掉落。默认 WarpFungus。");
            }
        }

        /// <summary>
        /// 石化石像职业的设置。里面的配置项与其他职业**完全隔离**。
        /// </summary>
        public partial class GargoyleConfig
        {
            // ----- 职业分配 -----
            public ConfigEntry<bool>  Enabled { get; private set; }
            /// <summary>
            /// The class is partial, so its private setters can be assigned from any part of the
            /// class, not only from code in this declaration.
            /// </summary>
            public ConfigEntry<int>   MaxPlayers { get; private set; }
            public ConfigEntry<int>   MinPlayers { get; private set; }
            public ConfigEntry<int>   Weight { get; private set; }

            // ----- 初始 -----
            /// <summary>进入游戏时的石化值。</summary>
            public ConfigEntry<float> InitialPetrify { get; private set; }

            // ===== 窗口1「石化加重」：每 N 秒判定一次该玩家静止/移动 =====
            public ConfigEntry<float> MoveCheckIntervalSeconds { get; private set; }
            /// <summary>
            /// Stillness or movement is judged once per MoveCheckIntervalSeconds. The distance
            /// threshold is a float in metres, while the petrify gain and loss are whole numbers.
            /// </summary>
            public ConfigEntry<float> MoveThresholdMeters { get; private set; }
            public ConfigEntry<int>   StationaryPetrifyGain { get; private set; }
            /// <summary>石化值上限（静止累加不突破）。</summary>
            public ConfigEntry<int>   PetrifyCap { get; private set; }
            /// <summary>
            /// The loss while moving is an int, like the stationary gain and PetrifyCap, so petrify
            /// changes from window 1 come in whole steps.
            /// </summary>
            public ConfigEntry<int>   MovingPetrifyLoss { get; private set; }

            // ===== 窗口2「石化驱使」：检测睡眠与困倦 =====
            public ConfigEntry<float> StatusCheckIntervalSeconds { get; private set; }
            /// <summary>
            /// Window 2 runs once per StatusCheckIntervalSeconds. Drowsiness is compared to a float
            /// threshold and lowered by a float amount.
            /// </summary>
            public ConfigEntry<float> DrowsyThreshold { get; private set; }
            public ConfigEntry<float> DrowsyReduce { get; private set; }

            // ----- 石化 ⇄ 体力（窗口2） -----
            public ConfigEntry<float> StaminaThreshold { get; private set; }
            /// <summary>
            /// The stamina threshold and gain form a pair, like the hunger threshold and reduction
            /// that follow.
            /// </summary>
            public ConfigEntry<float> StaminaGain { get; private set; }

            // ----- 石化 ⇄ 疾病（窗口2） -----
            public ConfigEntry<float> PoisonReduce { get; private set; }
            public ConfigEntry<float> SporesReduce { get; private set; }

            // ----- 石化 ⇄ 饥饿（窗口2） -----
            public ConfigEntry<float> HungerThreshold { get; private set; }
            /// <summary>
            /// Hunger follows the same threshold-then-amount layout as stamina.
            /// </summary>
            public ConfigEntry<float> HungerReduce { get; private set; }

            // ----- 石化 ⇄ 寒暖 -----
            public ConfigEntry<float> ColdReduce { get; private set; }
            /// <summary>
            /// Cold and heat have only a reduction amount, with no threshold entry of their own.
            /// </summary>
            public ConfigEntry<float> HotReduce { get; private set; }

            // ----- 石化 ⇄ 霸体 -----
            public ConfigEntry<float> InvincibleThreshold { get; private set; }
            /// <summary>
            /// The invincibility trigger has a float threshold and a separate on/off switch.
            /// </summary>
            public ConfigEntry<bool>  InvincibleEnabled { get; private set; }

            // ----- 石化 ⇄ 食物变石头（窗口2） -----
            public ConfigEntry<int>    FoodPetrifyThreshold { get; private set; }
            /// <summary>
            /// The food-to-stone threshold is an int, and the items are held as prefab-name
            /// strings, like the other item entries.
            /// </summary>
            public ConfigEntry<string> FoodToStoneItem { get; private set; }
            /// <summary>不会变成石头的食物名单。</summary>
            public ConfigEntry<string> FoodExemptItems { get; private set; }

            /// <summary>石头物品预制体名。</summary>
            public ConfigEntry<string> StoneItem { get; private set; }
            /// <summary>石像物品预制体名。</summary>
            public ConfigEntry<string> StatueItem { get; private set; }

            // ----- 石化 ⇄ 诡术·石头（窗口2） -----
            public ConfigEntry<float> StoneNoChangeChance { get; private set; }
            /// <summary>
            /// Each stone trick's chance is a float, and each chance is paired with the amount or
            /// flag it governs in the entries after it.
            /// </summary>
            public ConfigEntry<float> StonePetrifyStaminaChance { get; private set; }
            public ConfigEntry<int>   StonePetrifyGain { get; private set; }
            public ConfigEntry<float> StoneInjuryReduce { get; private set; }
            public ConfigEntry<float> StoneStaminaGain { get; private set; }
            public ConfigEntry<float> StoneHungerSprintChance { get; private set; }
            public ConfigEntry<float> StoneHungerReduce { get; private set; }
            public ConfigEntry<bool>  StoneSprintEnabled { get; private set; }
            public ConfigEntry<float> StoneCleanseChance { get; private set; }
            public ConfigEntry<bool>  StoneCleanseInvincible { get; private set; }
            public ConfigEntry<float> StoneStatueChance { get; private set; }
            /// <summary>
            /// The statue outcome has two int thresholds, a low one and a high one, alongside a
            /// float curse amount and an int petrify clear.
            /// </summary>
            public ConfigEntry<int>   StoneStatueLowThreshold { get; private set; }
            public ConfigEntry<int>   StoneStatueHighThreshold { get; private set; }
            public ConfigEntry<float> StoneStatueCurse { get; private set; }
            public ConfigEntry<int>   StoneStatuePetrifyClear { get; private set; }

            // ----- 石化 ⇄ 回响（Shell） -----
            public ConfigEntry<float> ShellIntervalSeconds { get; private set; }
            /// <summary>回响冷却时间（秒）。</summary>
            public ConfigEntry<float> ShellCooldownSeconds { get; private set; }
            /// <summary>继续判定的最低石化值。</summary>
            public ConfigEntry<int>   ShellPetrifyThreshold { get; private set; }
            /// <summary>触发后清掉的石化值。</summary>
            public ConfigEntry<int>   ShellPetrifyClear { get; private set; }
            /// <summary>
            /// Shell reach is a float radius, and its drowsiness and stamina amounts are floats.
            /// </summary>
            public ConfigEntry<float> ShellRadius { get; private set; }
            public ConfigEntry<float> ShellDrowsyReduce { get; private set; }
            public ConfigEntry<float> ShellStaminaGain { get; private set; }
            public ConfigEntry<bool> ShellInvincible { get; private set; }
            public ConfigEntry<bool> ShellSprint { get; private set; }
            /// <summary>
            /// Each Shell buff (invincibility, sprint, infinite stamina) has its own bool, so any
            /// combination can be switched on.
            /// </summary>
            public ConfigEntry<bool> ShellInfiniteStamina { get; private set; }

            // ----- 石化 ⇄ Light -----
            public ConfigEntry<float> LightIntervalSeconds { get; private set; }
            /// <summary>
            /// The Light petrify threshold is an int, like the other petrify entries, while its
            /// drowsiness amounts are floats.
            /// </summary>
            public ConfigEntry<int>   LightLowPetrifyThreshold { get; private set; }
            public ConfigEntry<float> LightDayDrowsy { get; private set; }
            public ConfigEntry<float> LightDrowsyThreshold { get; private set; }
            public ConfigEntry<float> LightDrowsyInjury { get; private set; }
            public ConfigEntry<int>   LightDrowsyPetrify { get; private set; }

            // ----- 石化 ⇄ 护手（Guard） -----
            public ConfigEntry<float> GuardIntervalSeconds { get; private set; }
            /// <summary>继续判定的最低石化值。</summary>
            public ConfigEntry<int>   GuardPetrifyThreshold { get; private set; }
            /// <summary>
            /// Guard reach is a float radius, paired with a float injury reduction and a bool for
            /// invincibility.
            /// </summary>
            public ConfigEntry<float> GuardRadius { get; private set; }
            public ConfigEntry<float> GuardInjuryReduce { get; private set; }
            public ConfigEntry<bool>  GuardInvincible { get; private set; }
        }
    }
}
