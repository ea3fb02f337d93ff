/*
 * Holds a fixed bilingual text table for the class intro panel and for what the host sends to
 * clients. Each class code maps to a row of two strings: a keyword list and a short intro, each
 * with the English half before the Chinese. Keywords and Intro read entry 0 and entry 1 of a row
 * through the bounds-checked Text. KeywordsLine adds the panel's label, while IntroLine passes the
 * intro through unchanged. Row 0 is null. Any code that is 0, negative or past the last row gives
 * an empty string instead of an exception, so callers can test for empty text rather than
 * range-check codes themselves.
 */
namespace RollOfTheScout
{
    /// <summary>
    /// 职业简介：每个职业一行关键词与一两句简介，英文在前、中文在后，与提示和职业名的双语写法一致。
    /// 下标即 ClassType 的数值；主机把原文广播给客机，本机面板用 …Line 的形式。
    /// </summary>
    internal static class ClassIntroText
    {
        /// <summary>
        /// No method in this class prepends this heading, so any code that wants the title line has
        /// to add it itself.
        /// </summary>
        public const string TitlePrefix = "[职业介绍 / Class Intro] ";

        /// <summary>
        /// A row's position is its class code: row 1 goes with code 1, and so on up to the last
        /// class. Inserting, removing or reordering a row therefore shifts every class after it
        /// onto the wrong text. Row 0 stands for code 0 and is null; Text never reads it because it
        /// requires code &gt; 0. Every other row must hold exactly two strings, keywords first and
        /// intro second, or Text's index would fall outside the row. Keyword lists separate their
        /// items with middle dots and put a slash between the English and Chinese halves. Intros
        /// put the Chinese sentence on its own line with \n.
        /// </summary>
        private static readonly string[][] Texts =
        {
            null,
            new[] { "Unbroken · Hypermetabolism · Trailblaze / 不屈 · 高代谢 · 开路",
                "Once per run, passing out clears your bad statuses; you hunger fast but sprint often, with a climbing backpack each level.\n每局首次昏迷时清除负面状态；饿得快但常获加速，每关获得一个攀登背包。" },
            new[] { "Fate · Call · Holy · Revelation · Morale / 宿命 · 号召 · 圣洁 · 神启 · 士气",
                "Your call restores stamina, hunger and injuries nearby; the revival statue weighs the dead, and your death rallies the team.\n号召为附近的人回复体力、饥饿与伤势；复活神像按伤亡结算，你的死亡会激励全队。" },
            new[] { "Accumulated Loss · Fully Prepared · Airdrop / 积损 · 备战充分 · 空投",
                "Start with extra backpacks or a jetpack and receive airdropped items over time.\n开局获得额外背包或喷气背包，并定时获得空投物品。" },
            new[] { "Portable Medkit · Toxicology · Nursing · Empathy / 背包 · 毒理学 · 护理学 · 共情",
                "A medical backpack each level; you ease poison and injuries around you, but every death hurts you.\n每关获得医疗背包；为周围的人减轻中毒与伤势，但每有人死亡你也会受伤。" },
            new[] { "Assassination / 刺杀",
                "Start with ritual daggers and a healing blowgun; items you pick up may turn into them.\n开局携带仪式匕首与治疗吹箭筒；拾取的物品可能变成它们。" },
            new[] { "Pandora / 潘多拉",
                "You keep handing Pandora's boxes to those nearby while your curse grows; pickups may become boxes or vanish.\n定时给附近的人塞潘多拉魔盒，自身诅咒渐增；拾取物可能变成魔盒或消失。" },
            new[] { "Bones · Undead / 骸骨 · 亡灵",
                "Books of bones each level; deaths strengthen you, revivals curse you, and your aura empowers skeletons.\n每关获得骸骨之书；有人死亡你变强，有人复活你受诅，光环强化附近的骷髅。" },
            new[] { "Enjoy · Tolerance / 享受 · 耐受",
                "Suffering turns into extra stamina and your bad statuses slowly fade; without pain you lose stamina.\n受苦会化为额外体力，负面状态慢慢消退；毫无痛苦时反而流失体力。" },
            new[] { "Wildness · Natural Tenacity · Bananas · Knowledge Pollution / 野性未泯 · 自然韧性 · 不拿拿 · 知识污染",
                "Cooked or packaged food hurts you; poison and spores fade on their own, and bananas keep coming.\n吃熟食或加工食品会受伤；中毒与孢子自然消退，香蕉源源不断。" },
            new[] { "Luggage · Collective / 行李 · 集体",
                "Start with a luggage backpack; alone you get hurt and hungry, near others you recover.\n开局携带行李箱；独处会受伤挨饿，与队友同行则会恢复。" },
            new[] { "Flag Bearer / 执旗",
                "Flags each level; planting one cleanses those nearby and grants everyone sprint, stamina or invincibility.\n每关获得旗帜；插旗净化附近的人，并为全员带来加速、无限体力或无敌。" },
            new[] { "Full Cheer · Dance Youth · Fanatic Dancer / 全场欢呼 · 舞动青春 · 狂热舞者",
                "When you dance, those nearby must dance too and dancers gain stamina; now and then you backflip.\n你跳舞时附近的人被迫一起跳，跳舞者获得体力；你会不时后空翻。" },
            new[] { "Avatar · Hello Hello · Slip · Produce · Meme Pollution · We Are All / 化身 · 喂喂喂 · 脚滑 · 生产 · 模因污染 · 我们全都是",
                "Your look is overwritten; talking gives stamina, you produce eggs and sometimes slip, and the meme item turns its eaters into you.\n外观被改写；说话获得体力，会产蛋也会脚滑，吃下模因物品的人会变成待皓。" },
            new[] { "Fasting · Teaching · Perfectionism · Fallen from Altar · Detachment / 辟谷养生 · 教诲 · 完美主义 · 跌落神坛 · 超然物外",
                "You fast each level and teach those nearby; injuries hit you harder, pickups may vanish, and many class effects pass you by.\n每关辟谷，并教诲附近的人；受伤会加重，拾取物可能消失，许多职业效果对你无效。" },
            new[] { "Scroll / 卷轴",
                "Read the scrolls you receive for a random spell; as a skeleton your spells turn dark and chain.\n定时获得卷轴，阅读后触发随机法术；化为骷髅后法术变得黑暗并会连锁。" },
            new[] { "Limit · Top Player · Disdain / 极限 · 顶级玩家 · 不屑",
                "Start cursed with a golden hook and a glider; hooking players hurts you, and Pandora's boxes vanish in your hands.\n开局带诅咒，携带金色抓钩与滑翔翼；钩人会伤到自己，潘多拉魔盒在你手中消失。" },
            new[] { "Own Cookware · Hand Warmer · Cooking · Gas Poisoning · Demolition Master / 自带厨具 · 手暖炉 · 烹饪 · 煤气中毒 · 破坏大师",
                "Portable stoves keep coming; cooking feeds you, but now and then the gas poisons you.\n持续获得便携炉灶；烹饪会填饱肚子，但偶尔煤气中毒。" },
            new[] { "Logistics · Food Supply · Food Safety · Trauma / 后勤保障 · 饮食供给 · 食品安全 · 创伤应激",
                "Stoves each level and food near a logistician; your cooking feeds those nearby, while raw food hurts you.\n每关获得炉灶，后勤在旁时获得食物；烹饪喂饱附近的人，生食会伤到你。" },
            new[] { "Peace? / 和平？",
                "Reaching out kicks instead: hit someone for stamina, miss and you grow drowsy.\n伸手变成踢人：踢中获得体力，踢空则困倦。" },
            new[] { "Want It All / 我全都要",
                "Extra backpacks; carrying a heavy load gives you sprint and stamina.\n开局获得额外背包；负重越多，越能获得加速与体力。" },
            new[] { "Frontline Rescue · Warm Arm · Dedicated / 火线救援 · 温暖臂膀 · 尽职尽责",
                "You are warped to downed teammates to carry them out, and carrying heals you both; deaths petrify you.\n队友倒地时你会被传送去救援，背人时双方回复；有人死亡你会石化。" },
            new[] { "Makeup Box · Exquisite · Chemical Poisoning / 化妆盒 · 精致 · 化学中毒",
                "Sunscreen each level; using it up gives stamina but poisons you.\n每关获得防晒喷雾；用完获得体力，但会化学中毒。" },
            new[] { "Solo · Companion / 独行 · 同伴",
                "Alone you gain stamina; company makes you drowsy.\n独处获得体力；有人靠近就会困倦。" },
            new[] { "Fire Cannon · Barrel Burst / 开炮 · 炸膛",
                "Cannons each level and over time; getting hurt puts dynamite in your hands.\n每关并定时获得大炮；受伤时手里会多出炸药。" },
            new[] { "Frailty · Instrument · Performance · Band · Transfer / 体弱 · 乐器 · 演奏 · 乐队 · 转职",
                "Instruments give you stamina and your bugle cheers those nearby; bandmates resonate, and others may join the band.\n持有乐器获得体力，吹号鼓舞附近的人；队员相互共鸣，别人也可能加入乐队。" },
            new[] { "Cursed Soul · Soul Hindrance · Seal Power · Rule Zero · Seal Release / 受诅残魂 · 众魂阻挠 · 封印之力 · 零号守则 · 封印解放",
                "A cursed soul: other pickups vanish, scout gems ease your hunger and petrify, and rule zero draws you to downed teammates.\n受诅咒的残魂：其他拾取物会消失，童军宝石缓解饥饿与石化，零号守则把你带到倒地的队友身边。" },
            new[] { "Decomposer · Blockchain · Many Qu · Qu Poison · Climb / 分解者 · 区块链 · 好多区 · 区毒不食子 · 攀爬",
                "You decompose pages into worms and spread spores that turn others into Qu; walls make you slip.\n分解书页换取虫儿，散播孢子把别人同化为区；攀爬会打滑。" },
            new[] { "Floaty · Takeoff · Space Food Safety · NASA / 轻飘飘 · 飞起来 · 太空食品安全 · NASA",
                "Balloons keep you floating and pickups may bring a jetpack; only space food is safe, and heat and cold fade.\n气球让你轻飘飘，拾取可能获得喷气背包；只有太空食品安全，冷热自然消退。" },
            new[] { "Premium Berry · Addiction · Fibrosis · Quit Without Food / 精品大果 · 上瘾 · 纤维化 · 没吃的赶紧戒",
                "Berries keep coming and give sprint or stamina; without them you grow drowsy, and berry lovers become Langwang.\n持续获得莓果，吃下获得加速或无限体力；断果会困倦，爱吃莓果的人会变成榔王。" },
            new[] { "BUG · Overflow · Stay Up Late · Cheat / BUG · 溢出 · 熬夜 · 开挂",
                "Bugs crawl into your pack; you sprint at night, extra stamina overflows, and cheats clean you up or copy others' skills.\n背包里会爬进虫子；夜里加速，额外体力会溢出，开挂可清除状态或复制他人技能。" },
            new[] { "Chaos Teleport · Chaos · Ender / 混乱传送 · 混乱 · 末影",
                "When the watched status rises you swap places with someone; water and some drinks hurt you, and pickups may vanish.\n被盯上的状态上升时与他人互换位置；水和某些饮品会伤到你，拾取物可能消失。" },
            new[] { "Stone Body · Petrify · Shell Break · Light Shy · Guardian / 石躯 · 石化 · 破壳 · 畏光 · 守护",
                "Standing still petrifies you, and petrify brings buffs and guards those nearby; daylight makes you drowsy.\n静止会石化，石化越高增益越多并守护附近的人；白天会困倦。" },
            new[] { "Equivalent Exchange · Energy Drain · Philosopher's Stone · Forbidden Alchemy / 等价交换 · 能量汲取 · 贤者之石 · 禁忌炼成",
                "Food you pick up is drained into healing and tools are transmuted; carrying someone may turn them into a skeleton.\n拾取的食物被汲取为治疗，工具被炼成他物；背起的人可能被炼成骷髅。" },
            new[] { "Sugar · Trick · Pickup Candy · Cavity / 发糖 · 捣蛋 · 拾取变糖 · 蛀牙",
                "Hand out candy to those nearby, or trick those with full pockets; food may turn to candy, and sweets hurt your teeth.\n给附近的人发糖，口袋满的就捣蛋；食物可能变成糖果，吃糖会蛀牙。" },
        };

        /// <summary>
        /// Returns the first string of the row: the bilingual keyword list. An unknown code gives
        /// an empty string.
        /// </summary>
        public static string Keywords(int code) => Text(code, 0);

        /// <summary>
        /// Returns the second string of the row: the intro, with its English and Chinese sentences
        /// split by a newline. An unknown code gives an empty string.
        /// </summary>
        public static string Intro(int code) => Text(code, 1);

        public static string KeywordsLine(int code)
        {
            string keywords = Keywords(code);
            // An empty keyword string comes back unchanged rather than as a bare label, so a code
            // without a row yields nothing to show. A row whose keywords are "A / 甲" gives
            // "Keywords / 关键词：A / 甲".
            return keywords.Length == 0 ? keywords : "Keywords / 关键词：" + keywords;
        }

        /// <summary>
        /// Unlike KeywordsLine, this adds no label and returns the intro text as it is, including
        /// its embedded newline.
        /// </summary>
        public static string IntroLine(int code) => Intro(code);

        // Codes outside the table give an empty text, which the callers leave out.
        private static string Text(int code, int index)
            => code > 0 && code < Texts.Length ? Texts[code][index] : string.Empty;
    }
}
