/*
 * Builds the mod's BepInEx configuration and holds it in one static object graph. Initialize
 * stores the ConfigFile, picks the display language, then asks the general group and each
 * per-class group to bind its entries. Every entry goes through BindL, which turns the Chinese
 * section, key and description into the chosen language and records each section the first time it
 * appears. Once all binding is done, the file is saved and the recorded section order is handed to
 * ConfigFileOrder. The group objects exist from type initialization, but their entries stay null
 * until Initialize has run.
 */
using BepInEx.Configuration;

namespace RollOfTheScout
{
    /// <summary>
    /// 模组配置定义 + 全局常量。
    /// 所有「可调效果」均通过 BepInEx 配置文件（config/com.zenredor.RollOfTheScout.cfg）暴露，
    /// 玩家可在不改代码的情况下调整职业人数、增益数值、查询间隔等。
    /// </summary>
    public static partial class ModConfig
    {
        /// <summary>当前配置文件（Initialize 之后非空）。供配置界面级联刷新等使用。</summary>
        internal static ConfigFile File { get; private set; }

        /// <summary>在插件 Awake 中调用一次，绑定所有配置项。</summary>
        public static void Initialize(ConfigFile config)
        {
            // Stored before any binding, so code that later needs the live ConfigFile can reach it
            // through ModConfig.File instead of being handed it.
            File = config;
            // 必须先于任何一次 BindL 调用，以保证 .cfg 中出现的是所选语言。
            ConfigLocalization.DetectLanguage();
            // 通用
            General.Initialize(config);

            // ===== 按职业分组 =====
            Explorer.Initialize(config);
            // Binding order here is the order sections first reach SectionOrder, because BindL
            // only appends a section it has not seen. Moving a call changes where that section's
            // block lands in the rewritten .cfg.
            Leader.Initialize(config);
            Logistician.Initialize(config);
            Doctor.Initialize(config);
            Assassin.Initialize(config);
            Pandora.Initialize(config);
            Necromancer.Initialize(config);
            // M, Qu and the other groups follow the same Initialize(config) pattern as the rest;
            // their entries are null until this call returns.
            M.Initialize(config);
            Savage.Initialize(config);
            Scout.Initialize(config);
            StandardBearer.Initialize(config);
            Dancer.Initialize(config);
            Daihao.Initialize(config);
            Saint.Initialize(config);
            Mage.Initialize(config);
            Challenger.Initialize(config);
            MasterChef.Initialize(config);
            Cook.Initialize(config);
            Pacifist.Initialize(config);
            Hamster.Initialize(config);
            Firefighter.Initialize(config);
            Narcissist.Initialize(config);
            LoneWolf.Initialize(config);
            Gunner.Initialize(config);
            Band.Initialize(config);
            MilesSoul.Initialize(config);
            Qu.Initialize(config);
            Astronaut.Initialize(config);
            Langwang.Initialize(config);
            Programmer.Initialize(config);
            ChaosEnderman.Initialize(config);
            Gargoyle.Initialize(config);
            Alchemist.Initialize(config);
            // The last group bound; SectionOrder is complete only after this line, which is why
            // saving and reordering come after it.
            Trickster.Initialize(config);
            // 收尾：写回配置文件
            config.Save();
            // Runs after Save and receives the full SectionOrder list, so every section bound
            // above is included in the order passed in.
            ConfigFileOrder.Apply(config, SectionOrder);
        }

        // ---------- 便捷方法 ----------

        /// <summary>绑定一条配置项。section/key/desc 交由 ConfigLocalization 按当前语言给出，
        /// 并把该 section 收进 SectionOrder，用于把 .cfg 的场景分隔符排成固定顺序。</summary>
        private static ConfigEntry<T> BindL<T>(
            this ConfigFile config, string zhSection, string zhKey, T defaultValue, string zhDescription)
        {
            // Translates only the section name here; Key and Desc below still receive the Chinese
            // zhSection, so lookups are keyed by the untranslated section plus key. The localized
            // section is what BepInEx actually writes to the file.
            string section = ConfigLocalization.Section(zhSection);
            // List.Contains is a linear scan, which is cheap at this size. It keeps each section
            // once in first-seen order, e.g. 通用 is added on the first General entry and skipped
            // for the other fifteen.
            if (!SectionOrder.Contains(section))
            {
                // Stores the translated name, so SectionOrder matches the headers actually written
                // to the .cfg in the current language.
                SectionOrder.Add(section);
            }
            // With BepInEx Bind, defaultValue is only used when the file has no value yet. An
            // existing user value is loaded instead, so changing a default here does not affect
            // configs already on disk.
            return config.Bind(
                section,
                ConfigLocalization.Key(zhSection, zhKey),
                defaultValue,
                ConfigLocalization.Desc(zhSection, zhKey, zhDescription));
        }

        /// 通用设置。
        public static GeneralConfig General { get; private set; } = new GeneralConfig();

        /// <summary>
        /// Each group property is created eagerly, so the group itself is never null. Its
        /// ConfigEntry properties are only assigned inside its Initialize, so reading .Value before
        /// ModConfig.Initialize fails.
        /// </summary>
        public static ExplorerConfig Explorer { get; private set; } = new ExplorerConfig();

        public static LeaderConfig Leader { get; private set; } = new LeaderConfig();

        public static LogisticianConfig Logistician { get; private set; } = new LogisticianConfig();

        public static DoctorConfig Doctor { get; private set; } = new DoctorConfig();

        public static AssassinConfig Assassin { get; private set; } = new AssassinConfig();

        public static PandoraConfig Pandora { get; private set; } = new PandoraConfig();

        public static NecromancerConfig Necromancer { get; private set; } = new NecromancerConfig();

        /// <summary>
        /// M is used only as written; its members and behavior live in MConfig.
        /// </summary>
        public static MConfig M { get; private set; } = new MConfig();

        public static SavageConfig Savage { get; private set; } = new SavageConfig();

        public static ScoutConfig Scout { get; private set; } = new ScoutConfig();

        public static StandardBearerConfig StandardBearer { get; private set; } = new StandardBearerConfig();

        public static DancerConfig Dancer { get; private set; } = new DancerConfig();

        public static DaihaoConfig Daihao { get; private set; } = new DaihaoConfig();

        public static SaintConfig Saint { get; private set; } = new SaintConfig();

        public static MageConfig Mage { get; private set; } = new MageConfig();

        public static ChallengerConfig Challenger { get; private set; } = new ChallengerConfig();

        public static MasterChefConfig MasterChef { get; private set; } = new MasterChefConfig();

        public static CookConfig Cook { get; private set; } = new CookConfig();

        public static PacifistConfig Pacifist { get; private set; } = new PacifistConfig();

        public static HamsterConfig Hamster { get; private set; } = new HamsterConfig();

        public static FirefighterConfig Firefighter { get; private set; } = new FirefighterConfig();

        public static NarcissistConfig Narcissist { get; private set; } = new NarcissistConfig();

        public static LoneWolfConfig LoneWolf { get; private set; } = new LoneWolfConfig();

        public static GunnerConfig Gunner { get; private set; } = new GunnerConfig();

        public static BandConfig Band { get; private set; } = new BandConfig();

        public static MilesSoulConfig MilesSoul { get; private set; } = new MilesSoulConfig();

        /// <summary>
        /// Qu is used only as written; its members live in QuConfig.
        /// </summary>
        public static QuConfig Qu { get; private set; } = new QuConfig();

        public static AstronautConfig Astronaut { get; private set; } = new AstronautConfig();

        public static LangwangConfig Langwang { get; private set; } = new LangwangConfig();

        public static ProgrammerConfig Programmer { get; private set; } = new ProgrammerConfig();

        public static ChaosEndermanConfig ChaosEnderman { get; private set; } = new ChaosEndermanConfig();

        public static GargoyleConfig Gargoyle { get; private set; } = new GargoyleConfig();

        public static AlchemistConfig Alchemist { get; private set; } = new AlchemistConfig();

        /// <summary>
        /// The private setters mean the group instances are not replaced after type initialization.
        /// Initialize fills in the existing objects rather than creating new ones.
        /// </summary>
        public static TricksterConfig Trickster { get; private set; } = new TricksterConfig();

        /// <summary>各 section 在 .cfg 中的出现顺序（与 Initialize 的绑定顺序一致）。
        /// 用于把 .cfg 的场景分隔符重排成固定顺序 通用→职业，见 ConfigFileOrder。</summary>
        internal static System.Collections.Generic.List<string> SectionOrder { get; } = new System.Collections.Generic.List<string>();

        /// <summary>通用配置。</summary>
        public class GeneralConfig
        {
            /// <summary>启用模组。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }

            /// <summary>随机分配职业。</summary>
            public ConfigEntry<bool> RandomAssign { get; private set; }

            /// <summary>状态轮询间隔（秒）。主机每隔多少秒轮询一次玩家状态，用于「不屈 / 高代谢 / 共情」的闭环检测。
            /// 间隔越大越省性能，越小效果越灵敏。</summary>
            public ConfigEntry<float> PollInterval { get; private set; }

            /// <summary>按键：显示当前职业分配情况（Unity KeyCode 名）。默认 Tab。注意：该面板只显示在
            /// 主机（房主）自己的屏幕上，客机没有安装本模组，看不到。</summary>
            public ConfigEntry<string> ClassListKey { get; private set; }

            /// <summary>职业分配面板的显示方式：1 = 按住显示松开隐藏；2 = 按下显示 5 秒后自动隐藏；
            /// 3 = 每按一次在「显示 / 隐藏」之间切换。默认 1（按住）。旧版的文字值（HoldToShow 等）仍兼容。</summary>
            public ConfigEntry<string> ClassListMode { get; private set; }

            /// <summary>法师效果提示：主机屏幕左上角提示区是否显示「法师：XXX 触发【强化】」类提示。
            /// 默认 true。提示只出现在主机（房主）自己的屏幕上，客机未安装本模组看不到。</summary>
            public ConfigEntry<bool> MageEffectNotify { get; private set; }

            /// <summary>职业显示网络同步：是否向安装了附属模组 com.zenredor.RollOfTheScoutClient 的
            /// 客机广播「职业分配情况」与「职业效果提示」（供其在客机自己屏幕上显示）。默认 true。
            /// 未装附属模组的客机完全不受影响（收到即忽略）。原理：本机用 Photon 自定义事件周期广播职业
            /// 快照，并在每次提示时广播该提示文本。</summary>
            public ConfigEntry<bool> DisplaySync { get; private set; }

            /// <summary>头顶玩家名称：是否把头顶名称改写为
            /// 「【职业】昵称」（如「Rhys」→「【先驱】Rhys」）。默认 false。
            /// 「【职业】」用该玩家进入游戏时的皮肤色着色，「昵称」保持原版颜色不变。
            /// 头顶名称是每客户端本地 UI，因此本开关只影响本机屏幕上看到的名字：
            /// 主机显示账本职业，装了附属模组的客机显示主机广播的职业，未装的客机看不到前缀。</summary>
            public ConfigEntry<bool> NamePrefix { get; private set; }

            /// <summary>转职-启用（转职机制总开关）。true=食用下方「转职-触发物品」可更换职业；false=关闭。
            /// 转职会从「当前未占满名额的其他职业」中按权重随机重新分配；
            /// 每名玩家每局最多可成功转职 ReclassCount 次；没有可转职业时不消耗次数。</summary>
            public ConfigEntry<bool> ReclassEnabled { get; private set; }

            /// <summary>转职-触发物品（食用该物品可触发转职的物品预制体名）。默认 Mushroom Glow（诡异菇）。</summary>
            public ConfigEntry<string> ReclassItem { get; private set; }

            /// <summary>转职-次数（每名玩家每局最多可成功转职的次数）。默认 1。</summary>
            public ConfigEntry<int> ReclassCount { get; private set; }

            /// <summary>转职-表情启用（通过做指定表情转职的开关）。默认**关闭**。
            /// 开启后：玩家本人做出下方「转职-表情」所填的原版表情即可转职，
            /// 效果与食用触发物品完全一致，并与物品转职**共用**「转职-次数」次数。
            /// 只在玩家存活、未昏迷、未死亡时生效；主机强制显示的表情不会触发转职。</summary>
            public ConfigEntry<bool> ReclassEmoteEnabled { get; private set; }

            /// <summary>转职-表情（触发转职的表情动画名，大小写不敏感）。
            /// 固定填原版表情的「动画名」，
            /// 但**不允许**是主机会强制播放的表情（跳舞 / 后空翻 / 装死），命中则表情转职失效。
            /// 默认 A_Scout_Emote_Nono（不行不行）。</summary>
            public ConfigEntry<string> ReclassEmoteName { get; private set; }

            /// <summary>夜晚抵消寒冷（仅在「天阶 >= 5」且为夜晚时生效；默认开启）。
            /// 原理：夜晚每 5 秒 +2.5 寒冷由原版在**每个玩家自己的客户端**上结算，主机无法直接关闭；
            /// 该开关改为每隔 NightHeatIntervalSeconds 秒由主机给所有存活玩家 +NightHeatAmount 的「炎热」，
            /// 炎热与寒冷互为抵消。仅天阶≥5 且夜晚且未过第 3 个检查点时生效。</summary>
            public ConfigEntry<bool> NightHeatEnabled { get; private set; }

            /// <summary>夜晚抵消寒冷-间隔（秒）。默认 5，与原版夜寒的积累节奏一致。</summary>
            public ConfigEntry<float> NightHeatIntervalSeconds { get; private set; }

            /// <summary>夜晚抵消寒冷-量（每次 +多少「炎热」）。默认 0.025（= 2.5 点；满夜时原版正好
            /// 每 5 秒 +2.5 寒冷，刚好抵消）。若还有其它寒冷来源可适当调大。</summary>
            public ConfigEntry<float> NightHeatAmount { get; private set; }

            /// <summary>万圣节彩蛋：开启后房间内所有玩家（含机场大厅、中途加入与退出重进的玩家）的
            /// 头饰会被强制换成南瓜头（帽子编号 27）。关闭后恢复为各自原本的头饰。
            /// 玩家「耸肩」表情可在原本帽子 / 南瓜头之间切换；
            /// 每名玩家该切换有 30s 冷却，冷却期间不做任何检测（也不延迟到冷却结束后生效）。
            /// 仅在主机生效。默认 false（关闭）。</summary>
            public ConfigEntry<bool> HalloweenPumpkinHat { get; private set; }

            /// <summary>绑定通用配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Master switch, bound first so it is the first entry in the 通用 section. The
                // description says turning it off stops class assignment and every class effect on
                // the host.
                Enabled = ModConfig.BindL(config,
                    "通用", "启用模组", true, "总开关。关闭后主机不再分配职业、不再施加任何职业效果。");
                // true means weighted random assignment, using each class's 抽取权重. false means
                // classes are handed out in class order.
                RandomAssign = ModConfig.BindL(config,
                    "通用", "随机分配职业", true, "是否由主机随机分配职业。true=按权重随机分配（无职业选择界面）；false=按职业顺序依次分配。");
                // Default 0.5 s, so about two host polls per second. The description suggests 0.25
                // to 1; a larger value saves work but reacts more slowly.
                PollInterval = ModConfig.BindL(config,
                    "通用", "状态轮询间隔", 0.5f, "主机轮询玩家同步状态的间隔（秒），用于「不屈 / 高代谢 / 共情」的闭环检测。建议 0.25~1。");
                // Kept as a string rather than a KeyCode, so the stored text must be a valid Unity
                // KeyCode name such as Tab or F1, converted where it is read.
                ClassListKey = ModConfig.BindL(config,
                    "通用", "职业显示-按键", "Tab", "按哪个键在主机屏幕上显示「当前职业分配情况」。\n填写 Unity 的 KeyCode 名，例如 Tab、F1、LeftAlt、BackQuote、Mouse2。\n注意：客机没有安装本模组，该面板只能显示在主机（房主）自己的屏幕上。");
                // A string rather than an int, so both the digits 1/2/3 and the older text values
                // described here can sit in the same entry. Default "1" means hold to show.
                ClassListMode = ModConfig.BindL(config,
                    "通用", "职业显示-模式", "1", "职业分配面板的显示方式（1 / 2 / 3）：\n1 = 按住该键时显示，松开立即隐藏；\n2 = 按一下显示 5 秒后自动隐藏；\n3 = 每按一次在「显示 / 隐藏」之间切换。\n默认 1。旧版的文字值（按住显示 / 按下显示 / 按下切换、HoldToShow 等）仍兼容。");
                MageEffectNotify = ModConfig.BindL(config,
                    "通用", "法师效果提示", true, "是否在主机屏幕左上角提示区，显示法师每次触发的是什么效果。\n默认 true。提示形如「法师：XXX 触发【强化】」，显示在左上角、约 8 秒后消失。\n提示只出现在主机（房主）自己的屏幕上；客机未安装本模组，看不到。\n若客机安装了附属模组 com.zenredor.RollOfTheScoutClient，见下方「职业显示-网络同步」。");
                // Only affects broadcasting to clients that run the companion mod. According to
                // the description, clients without it ignore the events, and false turns the
                // broadcast off completely.
                DisplaySync = ModConfig.BindL(config,
                    "通用", "职业显示-网络同步", true, "是否把「职业分配情况」与「职业效果提示」广播给安装了附属模组\ncom.zenredor.RollOfTheScoutClient 的客机（供其在客机自己屏幕上显示）。\n原理：主机用 Photon 自定义事件（码 197）周期广播职业快照、并在每次提示时广播该提示文本。\n未安装附属模组的客机完全不受影响（收到即忽略），因此客机仍然零安装可用。\n默认 true。设为 false 可彻底关闭该广播（客机侧将看不到任何职业显示）。");
                // Defaults to false because, as the description warns, the name refresh runs every
                // frame for every player and can fight other name-changing mods. It only changes
                // names on the local screen.
                NamePrefix = ModConfig.BindL(config,
                    "通用", "头顶职业前缀", false, "是否把「头顶玩家名称」改写成「【职业】昵称」，例如「Rhys」→「【先驱】Rhys」。\n「【职业】」用该玩家进入游戏时的皮肤色着色；「昵称」维持原版颜色不变。\n⚠ **默认关闭**：该功能由「头顶名称刷新补丁」每帧、每个玩家执行；若同时装有其它的头顶名称模组\n（例如 AlwaysDisplayPlayerName），双方会每帧互相改写文本，导致明显掉帧。\n⚠ 头顶名称是**每个客户端本地**的 UI，因此本开关只影响**本机屏幕**上看到的名字：\n   · 主机：显示本局账本里的职业；\n   · 装了本模组或附属模组的客机：显示主机广播过来的职业（见「职业显示-网络同步」）；\n   · 未装任何模组的客机：看不到任何前缀（仍显示原版昵称）。\n默认 false（关闭）。");
                // Master switch for reclassing by item. A reclass only picks from other classes
                // that still have free slots; when none are free, no attempt is used up.
                ReclassEnabled = ModConfig.BindL(config,
                    "通用", "转职-启用", true, "转职机制总开关。true=玩家食用下方「转职-触发物品」后可更换职业；false=完全关闭。\n转职会在「当前未占满名额的其他职业」中按权重随机重新分配；\n每名玩家每局最多成功转职的次数由下方「转职-次数」决定；\n若没有可转的职业（其余职业名额都已满）则本次不生效、不消耗次数。");
                // Matched against an item prefab name; the description says an empty or wrong name
                // means reclassing never triggers.
                ReclassItem = ModConfig.BindL(config,
                    "通用", "转职-触发物品", "Mushroom Glow", "食用哪种物品可触发转职（填物品预制体名）。默认 Mushroom Glow = 诡异菇。\n填错或留空则转职机制不会触发。");
                // Per player, per run, shared by item and emote reclassing. Setting it to 0 works
                // like disabling reclassing, as the description states.
                ReclassCount = ModConfig.BindL(config,
                    "通用", "转职-次数", 1, "每名玩家每局最多可成功转职的次数（默认 1）。\n每次成功转职消耗 1 次；没有可转职业时不消耗次数。\n设为 0 等价于关闭转职。每局开始时重置。");
                // Off by default because the chosen emote is an everyday one and could use up the
                // single default reclass by accident. It works only while the player is alive and
                // conscious, and forced emotes are excluded.
                ReclassEmoteEnabled = ModConfig.BindL(config,
                    "通用", "转职-表情启用", false, "是否允许玩家通过做「转职-表情」来转职（默认**关闭**）。\n开启后：玩家本人做出指定表情即可立即转职一次，效果与食用「转职-触发物品」完全一致，\n并与物品转职**共用**上面的「转职-次数」（每次成功都消耗 1 次）。\n只在玩家**存活、未昏迷、未死亡**时生效；主机为职业效果强制播放的表情不会触发转职。\n注意：「不行不行」是高频沟通表情，默认关闭以避免误触消耗掉本局唯一的转职机会。");
                // Compared without regard to case. Forced emotes such as dance, backflip and
                // play-dead are rejected; a match or an empty value disables emote reclassing.
                ReclassEmoteName = ModConfig.BindL(config,
                    "通用", "转职-表情", "A_Scout_Emote_Nono", "触发转职的表情。固定填原版动画名（默认 A_Scout_Emote_Nono，即「不行不行」）。\n大小写不敏感；留空则表情转职不会触发。\n为避免与职业效果冲突，该值**不允许**是跳舞 / 后空翻 / 装死等会被主机强制播放的表情\n（A_Scout_Emote_Dance / Dance1 / Dance2 / BackFlip / PlayDead），命中时表情转职自动失效。");
                // Counters the cold that the game applies on each client by having the host add
                // heat to every living player. It only applies in the same night, difficulty and
                // checkpoint conditions the description lists.
                NightHeatEnabled = ModConfig.BindL(config,
                    "通用", "夜晚抵消寒冷", true, "是否抵消「天阶 5 及以上难度」夜晚的寒冷（夜晚每 5 秒 +2.5 寒冷）。\n原理：该夜寒由原版在**每个玩家自己的客户端上**结算，主机无法直接关闭，\n因此改为由主机周期性给所有存活玩家 +「炎热」——原版里炎热与寒冷互为抵消。\n仅在「夜晚 + 天阶>=5（或自定义局开启冷夜）+ 尚未走完 3 个检查点」时生效，条件与原版一致。\n默认 true（开启）。设为 false 恢复原版夜寒。");
                // Default 5 s matches the base cold rhythm; per the description, 0 or a negative
                // value disables the effect.
                NightHeatIntervalSeconds = ModConfig.BindL(config,
                    "通用", "夜晚抵消寒冷-间隔", 5f, "每隔多少秒下发一次「炎热」（秒）。默认 5，与原版夜寒的积累节奏一致。\n设为 0 或负数关闭本效果。");
                // Worked example: 0.025 every 5 s is 0.005 per second. That equals the described
                // full-night cold rate of 2.5 points per 5 s, so the default cancels it exactly.
                NightHeatAmount = ModConfig.BindL(config,
                    "通用", "夜晚抵消寒冷-量", 0.025f, "每次下发的「炎热」量（0.025 = 2.5 点）。\n默认 0.025：满夜时原版正好每 5 秒 +2.5 寒冷（0.005/秒），因此该默认值可完全抵消。\n若同时受其它寒冷来源影响，可适当调大。");
                // Host-only cosmetic switch for forced pumpkin hats. The description sets a 60 s
                // cooldown on toggling it and a 30 s cooldown per player on the shrug toggle;
                // changes during a cooldown are dropped, not queued.
                HalloweenPumpkinHat = ModConfig.BindL(config,
                    "通用", "万圣节-南瓜头", false, "万圣节彩蛋：开启后，房间内所有玩家（含机场大厅、中途加入与退出重进的玩家）的头饰\n会被强制换成南瓜头（帽子编号 27）；关闭后恢复为各自原本的头饰。\n开启 / 关闭的切换有 60 秒内置冷却：冷却期间的修改会被**直接忽略**（不会排队到冷却结束后生效），\n如冷却期间改过本项，请在冷却结束后再切换一次。\n玩家做「耸肩」表情（A_Scout_Emote_Shrug）会在「原本帽子 / 南瓜头」之间切换；\n每名玩家该切换有 30 秒内置冷却，冷却期间不做任何检测与判断，也不会延迟到冷却结束后生效。\n仅在主机生效；默认 false（关闭）。");
            }
        }

        /// <summary>先驱配置。</summary>
        public class ExplorerConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }

            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }

            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }

            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }

            /// <summary>每次进入新关卡时背包物品数。</summary>
            public ConfigEntry<int> BackpackItemCount { get; private set; }

            /// <summary>物品池权重-绳索。</summary>
            public ConfigEntry<int> RopeSpoolWeight { get; private set; }

            /// <summary>物品池权重-岩钉。</summary>
            public ConfigEntry<int> ClimbingSpikeWeight { get; private set; }

            /// <summary>物品池权重-童军饼干。</summary>
            public ConfigEntry<int> ScoutCookiesWeight { get; private set; }

            /// <summary>物品池权重-锁链发射器。</summary>
            public ConfigEntry<int> ChainShooterWeight { get; private set; }

            /// <summary>物品池权重-救援抓钩（RescueHook）。</summary>
            public ConfigEntry<int> RescueHookWeight { get; private set; }

            /// <summary>物品池权重-反重力炮（AntiZooka）。</summary>
            public ConfigEntry<int> AntiZookaWeight { get; private set; }

            /// <summary>高代谢-饥饿注入间隔（秒）。</summary>
            public ConfigEntry<float> HungerIntervalSeconds { get; private set; }

            /// <summary>高代谢-每次注入的饥饿量（引擎最小步长 0.025）。</summary>
            public ConfigEntry<float> HungerPerTick { get; private set; }

            /// <summary>高代谢-加速间隔（秒）。</summary>
            public ConfigEntry<float> SprintIntervalSeconds { get; private set; }

            /// <summary>高代谢-加速后清除困倦（0.25 = 25 点）。设为 0 关闭。</summary>
            public ConfigEntry<float> DrowsyClearAmount { get; private set; }

            /// <summary>绑定先驱配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Explorer entries all share the 先驱 section, which BindL records on this first
                // call.
                Enabled = ModConfig.BindL(config,
                    "先驱", "启用职业", true, "是否启用先驱职业。");
                // 0 means no cap, as the description states; with the default 1, at most one
                // player gets this class.
                MaxPlayers = ModConfig.BindL(config,
                    "先驱", "最大人数", 1, "先驱最多分配给几名玩家。设为 0 表示不限制。");
                // A nonzero minimum makes assignment fill this class first when players are short,
                // per the description.
                MinPlayers = ModConfig.BindL(config,
                    "先驱", "最小人数", 0, "先驱最少分配给几名玩家。人数不足时会优先补齐该职业。");
                Weight = ModConfig.BindL(config,
                    "先驱", "抽取权重", 10, "随机分配时先驱被抽中的权重。");
                // Fills a backpack of capacity 4 on each new stage. Items are drawn independently
                // with repeats allowed, using the weights below.
                BackpackItemCount = ModConfig.BindL(config,
                    "先驱", "背包物品数", 4, "开路：每次进入新关卡时直接装备到该玩家身上的背包内装入几件物品（背包容量 4）。\n物品在下方物品池中按权重「独立随机」抽取，允许重复。");
                // Worked example: the default pool weights add up to 10+7+2+2+2+1 = 24, so each
                // draw yields a RopeSpool with chance 10/24, about 42%, and an AntiZooka with
                // chance 1/24.
                RopeSpoolWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-绳索", 10, "物品池权重：绳索 RopeSpool。");
                ClimbingSpikeWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-岩钉", 7, "物品池权重：岩钉 ClimbingSpike。");
                ScoutCookiesWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-童军饼干", 2, "物品池权重：童军饼干 ScoutCookies。");
                ChainShooterWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-锁链发射器", 2, "物品池权重：锁链发射器 ChainShooter。");
                RescueHookWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-救援抓钩", 2, "物品池权重：救援抓钩 RescueHook。");
                // Weight 1 makes this the rarest item in the default pool; 0 presumably removes
                // it, but only the relative weights are stated.
                AntiZookaWeight = ModConfig.BindL(config,
                    "先驱", "物品权重-反重力炮", 1, "物品池权重：反重力炮 AntiZooka。");

                // The description says each injection also clears the game's own hunger
                // accumulator, so this replaces natural hunger growth instead of adding to it.
                HungerIntervalSeconds = ModConfig.BindL(config,
                    "先驱", "高代谢-饥饿间隔", 20f, "高代谢：每隔多少秒给先驱注入一次饥饿（秒）。默认 20。\n该注入会直接生效并清空原版的饥饿累积器，因此会「覆盖替换」游戏默认的饥饿自然增长。");
                // 0.025 is the smallest step the engine applies. Worked example: with the 20 s
                // interval, that is 0.075 (7.5 shown points) per minute.
                HungerPerTick = ModConfig.BindL(config,
                    "先驱", "高代谢-每次饥饿", 0.025f, "高代谢：每次注入的饥饿量。0.025 = 显示 2.5 点（引擎最小有效步长）。");
                // The boost is produced by having the player drink an energy drink, so its length
                // comes from the game's drink and is not set here.
                SprintIntervalSeconds = ModConfig.BindL(config,
                    "先驱", "高代谢-加速间隔", 40f, "高代谢：每隔多少秒让先驱获得一次加速（秒）。默认 40。\n加速通过让先驱「饮用」一瓶能量饮料实现；时长由游戏内能量饮料自身决定（约 10 秒），\n仅房主安装时无法改写该时长，实际值会打印到日志。");
                // Cancels the drowsiness the energy drink adds when the boost ends; 0.25 clears 25
                // shown points, and 0 turns it off.
                DrowsyClearAmount = ModConfig.BindL(config,
                    "先驱", "高代谢-加速后清除困倦", 0.25f, "高代谢：加速效果结束时，为先驱清除的困倦值（0.25 = 25 点）。\n即抵消饮用能量饮料在加速结束时会附加的困倦效果。设为 0 关闭。");
            }
        }

        /// <summary>领袖配置。</summary>
        public class LeaderConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }

            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }

            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }

            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }

            /// <summary>号召-触发间隔。</summary>
            public ConfigEntry<float> InspireIntervalSeconds { get; private set; }

            /// <summary>号召-作用半径。</summary>
            public ConfigEntry<float> InspireRadius { get; private set; }

            /// <summary>号召-额外体力。</summary>
            public ConfigEntry<float> InspireExtraStamina { get; private set; }

            /// <summary>号召-恢复饥饿。</summary>
            public ConfigEntry<float> InspireHungerAmount { get; private set; }

            /// <summary>号召-恢复损伤（每次触发为半径内所有人回血，领袖自己也回）。</summary>
            public ConfigEntry<float> InspireHealAmount { get; private set; }

            /// <summary>号召·清醒-困倦触发间隔（独立于号召的体力/饥饿/损伤，默认 60 秒 = 1 分钟）。</summary>
            public ConfigEntry<float> InspireDrowsyIntervalSeconds { get; private set; }

            /// <summary>号召·清醒-作用半径（独立于号召的体力/饥饿/损伤，默认 20 米）。</summary>
            public ConfigEntry<float> InspireDrowsyRadius { get; private set; }

            /// <summary>号召·清醒-每次为半径内所有人（含领袖自己）清除困倦（0.30 = 30 点，独立计时）。</summary>
            public ConfigEntry<float> InspireDrowsyClearAmount { get; private set; }

            /// <summary>宿命-初始诅咒。</summary>
            public ConfigEntry<float> InitCurseAmount { get; private set; }

            /// <summary>宿命-初始石化。</summary>
            public ConfigEntry<float> InitPetrifyAmount { get; private set; }

            /// <summary>宿命-初始额外体力。</summary>
            public ConfigEntry<float> InitExtraStamina { get; private set; }

            /// <summary>圣洁-每死亡者获得诅咒。</summary>
            public ConfigEntry<float> CursePerDeath { get; private set; }

            /// <summary>圣洁-每死亡者获得石化。</summary>
            public ConfigEntry<float> PetrifyPerDeath { get; private set; }

            /// <summary>圣洁-每存活者消除诅咒。</summary>
            public ConfigEntry<float> CurseReducePerAlive { get; private set; }

            /// <summary>圣洁-计算「每有 1 人存活」时是否把领袖本人也计入人数。
            /// false（默认）= 不含领袖本人；true = 含领袖本人。</summary>
            public ConfigEntry<bool> CurseReduceIncludeLeader { get; private set; }

            /// <summary>士气-诅咒。</summary>
            public ConfigEntry<float> MoraleCurseAmount { get; private set; }

            /// <summary>士气-额外体力。</summary>
            public ConfigEntry<float> MoraleExtraStamina { get; private set; }

            /// <summary>士气-石化。</summary>
            public ConfigEntry<float> MoralePetrifyAmount { get; private set; }

            /// <summary>神启-全员存活时额外发放的神秘物品数量。</summary>
            public ConfigEntry<int> DivineExtraMystical { get; private set; }

            /// <summary>神启-额外物品的「白名单」物品池（预制体名、逗号分隔）。
            /// 从名单中随机抽取发放给领袖。留空则退化为按原版 Mystical 筛选（不推荐，该筛选会包含未实装物品）。</summary>
            public ConfigEntry<string> DivineItemPool { get; private set; }

            /// <summary>复活继承石化的上限（0~100）。防止「满石化死亡 → 复活即满石化」的无限死循环。</summary>
            public ConfigEntry<int> RevivePetrifyCap { get; private set; }

            /// <summary>绑定领袖配置。</summary>
            public void Initialize(ConfigFile config)
            {
                // Leader entries share the 领袖 section, recorded by BindL on this first call.
                Enabled = ModConfig.BindL(config,
                    "领袖", "启用职业", true, "是否启用领袖职业。");
                // Same rule as the other classes: 0 means no cap; the default allows one leader.
                MaxPlayers = ModConfig.BindL(config,
                    "领袖", "最大人数", 1, "领袖最多分配给几名玩家。设为 0 表示不限制。");
                MinPlayers = ModConfig.BindL(config,
                    "领袖", "最小人数", 0, "领袖最少分配给几名玩家。人数不足时会优先补齐该职业。默认 0（不强制）。");
                Weight = ModConfig.BindL(config,
                    "领袖", "抽取权重", 10, "随机分配时领袖被抽中的权重。");
                // Main rally timer, default 180 s. Each trigger gives stamina, hunger and healing
                // to everyone within InspireRadius, including the leader.
                InspireIntervalSeconds = ModConfig.BindL(config,
                    "领袖", "号召-触发间隔", 180f, "领袖号召：自动触发的间隔（秒），默认 180 = 3 分钟。每次触发对半径内所有人（含领袖自己）加额外体力、恢复饥饿与损伤。");
                InspireRadius = ModConfig.BindL(config,
                    "领袖", "号召-作用半径", 30f, "领袖号召：作用半径（米）。");
                InspireExtraStamina = ModConfig.BindL(config,
                    "领袖", "号召-额外体力", 0.25f, "领袖号召：额外体力（0.25 = 25）。");
                InspireHungerAmount = ModConfig.BindL(config,
                    "领袖", "号召-恢复饥饿", 0.1f, "领袖号召：恢复的饥饿值（0.1 = 10 点）。");
                // 0.05 heals 5 shown points per trigger; 0 disables healing while leaving the rest
                // of the rally unchanged.
                InspireHealAmount = ModConfig.BindL(config,
                    "领袖", "号召-恢复损伤", 0.05f, "领袖号召：每次触发为半径内所有人（含领袖自己）恢复的损伤（0.05 = 5 点）。设为 0 关闭。");
                // A separate timer from the 180 s rally: with defaults, drowsiness is cleared
                // three times for each stamina, hunger and heal trigger.
                InspireDrowsyIntervalSeconds = ModConfig.BindL(config,
                    "领袖", "号召-困倦间隔", 60f, "领袖号召·清醒：单独计时的困倦清除间隔（秒），默认 60 = 1 分钟。\n与上方「号召-触发间隔」相互独立（体力/饥饿/损伤按 3 分钟一次，困倦按 1 分钟一次）。");
                InspireDrowsyRadius = ModConfig.BindL(config,
                    "领袖", "号召-困倦半径", 20f, "领袖号召·清醒：作用半径（米），默认 20。");
                // Uses its own 20 m radius rather than InspireRadius; 0.3 clears 30 shown points
                // per trigger.
                InspireDrowsyClearAmount = ModConfig.BindL(config,
                    "领袖", "号召-清除困倦", 0.3f, "领袖号召·清醒：每次为半径内所有人（含领袖自己）清除的困倦（0.30 = 30 点）。");
                // Starting penalties and bonus for the leader: 0.2 curse, 0.2 petrification and
                // 0.3 extra stamina, shown as 20/20/30 points.
                InitCurseAmount = ModConfig.BindL(config,
                    "领袖", "宿命-初始诅咒", 0.2f, "宿命：开局初始诅咒（0.20 = 20 点）。");
                InitPetrifyAmount = ModConfig.BindL(config,
                    "领袖", "宿命-初始石化", 0.2f, "宿命：开局初始石化（0.20 = 20 点）。");
                InitExtraStamina = ModConfig.BindL(config,
                    "领袖", "宿命-初始额外体力", 0.3f, "宿命：开局初始额外体力（0.30 = 30 点）。");
                // Worked example from the descriptions: if two players are dead when the statue is
                // used, the leader gains 2×0.05 = 0.1 curse and 2×0.1 = 0.2 petrification.
                CursePerDeath = ModConfig.BindL(config,
                    "领袖", "圣洁-每死亡者诅咒", 0.05f, "圣洁：使用古老雕像时，每有 1 人死亡则领袖增加的诅咒（0.05 = 5 点）。");
                PetrifyPerDeath = ModConfig.BindL(config,
                    "领袖", "圣洁-每死亡者石化", 0.1f, "圣洁：使用古老雕像时，每有 1 人死亡则领袖增加的石化（0.10 = 10 点）。");
                // 0.025 is the engine's minimum step, so smaller values do nothing. Example: 4
                // living players, excluding the leader by default, remove 4×0.025 = 0.1 curse.
                CurseReducePerAlive = ModConfig.BindL(config,
                    "领袖", "圣洁-每存活者消除诅咒", 0.025f, "圣洁：使用古老雕像时，每有 1 人存活则领袖消除的诅咒（0.025 = 2.5 点）。\n存活人数是否含领袖本人，由下方「圣洁-存活计数含领袖」决定。\n注意：游戏状态的「最小步长」为 0.025（STATUS_INCREMENT），低于该值不会生效，\n0.025（= 显示 2.5 点）即引擎允许的最小有效变动量。");
                // With true, a living leader counts as one more survivor, which adds one more
                // 0.025 of curse removal in the example above.
                CurseReduceIncludeLeader = ModConfig.BindL(config,
                    "领袖", "圣洁-存活计数含领袖", false, "圣洁：计算「每有 1 人存活则领袖消除诅咒」时，存活人数是否把领袖本人也计入。\nfalse（默认）= 不含领袖本人；true = 含领袖本人（即领袖活着时自己多消一份）。");
                // Applied to each living player when the leader dies and removed by the same
                // amount on revival, as described; petrification below works the same way.
                MoraleCurseAmount = ModConfig.BindL(config,
                    "领袖", "士气-诅咒", 0.1f, "士气：领袖死亡时，对每名存活玩家施加的诅咒（0.10 = 10 点）；领袖复活时等量消除。");
                MoraleExtraStamina = ModConfig.BindL(config,
                    "领袖", "士气-额外体力", 0.3f, "士气：领袖死亡时，对每名存活玩家施加的额外体力（0.30 = 30 点）。");
                MoralePetrifyAmount = ModConfig.BindL(config,
                    "领袖", "士气-石化", 0.1f, "士气：领袖死亡时，对每名存活玩家施加的石化（0.10 = 10 点）；领袖复活时等量消除。\n另外领袖死亡时，存活玩家还会获得一次持续约 10 秒的加速（能量饮料效果）。");
                // Given only when everyone is alive. Items go into free slots first, otherwise
                // they spawn fixed near the campfire; 0 disables the bonus.
                DivineExtraMystical = ModConfig.BindL(config,
                    "领袖", "神启-额外神秘物品", 1, "神启：全员存活时使用古老雕像，为领袖额外发放的神秘物品数量。\n优先直接塞进领袖的 3 个物品栏空位；三个物品栏都满时改为在篝火附近生成并固定（不会滚落）。设为 0 关闭。");
                // Names are split on commas only, and some of them contain spaces or hyphens. Each
                // listed name has the same chance; an empty list falls back to the game's Mystical
                // filter, which the description advises against.
                DivineItemPool = ModConfig.BindL(config,
                    "领袖", "神启-物品池", "BookOfBones,PandorasBox,ScoutEffigy,Lantern_Faerie,Bugle_Magic,Cure-All,RitualDagger,AntiZooka,Anti-Rope Spool,RopeShooterAnti,AncientIdol,Cursed Skull", "神启：额外神秘物品的「白名单」物品池（英文逗号分隔的预制体名，从名单中等概率随机抽取）。\n默认只包含真正的神秘物品；留空则会退化为「按原版 Mystical 标签筛选」，\n该筛选会把未实装物品（例如 ClimbingChalk）也算进来，不建议留空。");
                // A 0 to 100 cap on petrification carried over through revival. Per the
                // description's examples, 100 at death becomes 90, while 20 stays 20, which
                // prevents an endless loop of dying at full petrification.
                RevivePetrifyCap = ModConfig.BindL(config,
                    "领袖", "复活继承-石化上限", 90, "领袖复活后继承死亡瞬间的石化值，但最高只继承到该值（0~100）。\n例：死亡时石化 100 → 复活后石化 = 90；死亡时石化 20 → 复活后石化 = 20。\n该上限用于防止「满石化死亡 → 复活即满石化 → 无限死亡循环」。");
            }
        }

        /// <summary>后勤配置。</summary>
        public partial class LogisticianConfig
        {
            /// <summary>启用职业。</summary>
            public ConfigEntry<bool> Enabled { get; private set; }

            /// <summary>最大人数。</summary>
            public ConfigEntry<int> MaxPlayers { get; private set; }

            /// <summary>最小人数。</summary>
            public ConfigEntry<int> MinPlayers { get; private set; }

            /// <summary>抽取权重。</summary>
            public ConfigEntry<int> Weight { get; private set; }

            /// <summary>空投间隔（秒）。</summary>
            public ConfigEntry<float> AirdropIntervalSeconds { get; private set; }

            /// <summary>空投次数。</summary>
            public ConfigEntry<int> AirdropCount { get; private set; }

            /// <summary>空投物品池。</summary>
            public ConfigEntry<string> AirdropPool { get; private set; }

            /// <summary>空投物品黑名单。</summary>
            public ConfigEntry<string> AirdropBlacklist { get; private set; }

            /// <summary>开局背包数。</summary>
            public ConfigEntry<int> InitialBackpacks { get; private set; }

            /// <summary>普通背包权重。</summary>
            public ConfigEntry<int> BackpackWeight { get; private set; }

            /// <summary>喷气背包（JetPack）权重。</summary>
            public ConfigEntry<int> JetpackWeight { get; private set; }

            /// <summary>宿命-初始诅咒。</summary>
            public ConfigEntry<float> InitCurseAmount { get; private set; }

            /// <summary>宿命-初始石化。</summary>
            public ConfigEntry<float> InitPetrifyAmount { get; private set; }

            /// <summary>复活后的石化值。</summary>
            public ConfigEntry<int> RevivePetrifyFixed { get; private set; }
        }
    }
}
