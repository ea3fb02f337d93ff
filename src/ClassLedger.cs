/*
 * Keeps the host's record of which class each player holds for the run, keyed by a stable id
 * string, and decides which class a new or reclassed player gets. Assign and TryReassign both
 * start from OpenClasses. OpenClasses reads each class's enabled flag, cap, minimum and weight
 * from config through RulesOf, and counts current holders with CountOf. Assign fills classes that
 * are still under their minimum first. ForceAssign writes straight into the ledger and skips those
 * rules. The static Describe helpers turn a class into its Chinese, English or combined name;
 * ChineseNames must list one name per ClassType value in enum order, starting with None at index
 * 0.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace RollOfTheScout
{
    /// <summary>
    /// 职业账本（房主侧）：按玩家的稳定 ID 记录本局职业，负责开局 / 中途加入的抽取与转职。
    /// Entries stay until Clear at the end of the run, so a player who leaves and rejoins keeps the
    /// class, and the slot stays taken meanwhile.
    /// </summary>
    public sealed class ClassLedger
    {
        /// <summary>各职业的中文名，即 ConfigLocalization 中该职业的 section 名；下标为 (int)ClassType。</summary>
        private static readonly string[] ChineseNames =
        {
            "无", "先驱", "领袖", "后勤", "医生", "刺客", "潘多拉", "死灵法师", "M", "野人", "童军", "旗手", "舞王",
            "待皓", "圣人", "法师", "挑战者", "特级厨师", "炊事员", "和平主义者", "仓鼠", "救火队员", "自恋狂", "独狼",
            "炮手", "乐队成员", "残魂", "区", "太空人", "榔王", "程序员", "混乱末影人", "石像鬼", "炼金术士", "捣蛋鬼",
        };

        /// <summary>
        /// Maps a stable id to its class. Entries are written by Assign, TryReassign and
        /// ForceAssign, and removed only by Clear.
        /// </summary>
        private readonly Dictionary<string, ClassType> _classes = new Dictionary<string, ClassType>();
        /// <summary>
        /// Reused buffer that HasClassInRoom refills on every call.
        /// </summary>
        private readonly List<Character> _active = new List<Character>(16);

        /// <summary>已分配职业的玩家数。</summary>
        public int Count => _classes.Count;

        /// <summary>
        /// The Photon UserId first (HostApi.StableId), which survives death, revival, reclass and a
        /// rejoin; the actor number only when no user id is known.
        /// </summary>
        public string IdOf(Character character) => HostApi.StableId(character);

        public ClassType GetClass(Character character)
        {
            string id = IdOf(character);
            // A character with no id, or with an id not in the ledger, reads as None.
            return id != null && _classes.TryGetValue(id, out ClassType type) ? type : ClassType.None;
        }

        /// <summary>
        /// Looks up by id alone, so it also answers for players who are no longer in the room.
        /// </summary>
        public bool TryGet(string id, out ClassType type) => _classes.TryGetValue(id, out type);

        /// <summary>Only players still in the room count: the active characters as HostApi lists them.</summary>
        public bool HasClassInRoom(ClassType type)
        {
            // Checks live characters only, unlike CountOf, which counts every ledger entry,
            // including players who have left.
            HostApi.FillActiveCharacters(_active);
            foreach (var c in _active)
                if (GetClass(c) == type) return true;
            return false;
        }

        /// <summary>
        /// 抽取一个职业并记入账本。人数不足时先补齐未达最小人数的职业；随机分配时按权重抽取，否则按职业顺序
        /// 取第一个。没有可分配的职业时返回 None，下一帧再试。
        /// </summary>
        public ClassType Assign(Character character)
        {
            string id = IdOf(character);
            // Passing None excludes nothing, so every enabled class under its cap is a candidate.
            List<ClassType> open = OpenClasses(ClassType.None);
            // With an empty id or no open class, the ledger is left untouched and the caller gets
            // None.
            if (string.IsNullOrEmpty(id) || open.Count == 0) return ClassType.None;

            // Minimums come first: if any open class has fewer holders than its MinPlayers, only
            // those classes are drawn from. Example: Explorer is open with Min 1 and no holder,
            // and Leader is open with Min 0. Then belowMin is [Explorer], so Explorer is picked
            // whether random assignment is on or off.
            List<ClassType> belowMin = open.FindAll(t => CountOf(t) < RulesOf(t).Min);
            if (belowMin.Count > 0) open = belowMin;
            // With random assignment off, open[0] is the first candidate in enum order, so classes
            // fill in that order until each reaches its cap.
            ClassType picked = ModConfig.General.RandomAssign.Value ? Pick(open) : open[0];
            // Overwrites any class this id already held, so the earlier class loses that holder in
            // CountOf from here on.
            _classes[id] = picked;
            return picked;
        }

        /// <summary>转职：在当前未占满名额的其他职业中按权重重新抽取；没有可转的职业时返回 false。</summary>
        public bool TryReassign(Character character, out ClassType reassignedFrom, out ClassType newType)
        {
            // reassignedFrom is set before any check, so it holds the current class even when this
            // method returns false.
            reassignedFrom = GetClass(character);
            newType = ClassType.None;
            string id = IdOf(character);
            // Excluding the current class means a successful reassignment always changes the
            // class.
            List<ClassType> open = OpenClasses(reassignedFrom);
            if (string.IsNullOrEmpty(id) || open.Count == 0) return false;

            // The draw is always weighted, whatever the random-assignment setting, and it ignores
            // minimums.
            newType = Pick(open);
            _classes[id] = newType;
            return true;
        }

        /// <summary>强制改职（模因污染、乐队、区块链、榔王）：不受人数上限与启用开关限制。</summary>
        public bool ForceAssign(Character character, ClassType type)
        {
            string id = IdOf(character);
            // Only an empty id or None is refused. Enabled and MaxPlayers are not checked, so a
            // class can end up above its cap.
            if (string.IsNullOrEmpty(id) || type == ClassType.None) return false;
            _classes[id] = type;
            return true;
        }

        /// <summary>没有任何职业还能再分配一名玩家。</summary>
        public bool IsFull() => OpenClasses(ClassType.None).Count == 0;

        /// <summary>
        /// Empties the ledger, so the next run starts with every slot free.
        /// </summary>
        public void Clear() => _classes.Clear();

        /// <summary>
        /// The uint cast turns a negative value into a large one, so a single comparison rejects
        /// both negative and too-large values. Those values fall back to the enum name.
        /// </summary>
        public static string Describe(ClassType type) =>
            (uint)type < (uint)ChineseNames.Length ? ChineseNames[(int)type] : type.ToString();

        /// <summary>The enum names are the English section names.</summary>
        public static string DescribeEnglish(ClassType type) => type.ToString();

        /// <summary>职业列表、头顶前缀与职业名广播所用的形式：「English · 中文」。</summary>
        public static string DescribeBilingual(ClassType type) => DescribeEnglish(type) + " · " + Describe(type);

        /// <summary>
        /// Enabled classes below their MaxPlayers (0 = no limit), in class order, except one. After
        /// the beach campfire MilesSoul is closed to new players when BeachOnly is on.
        /// </summary>
        private List<ClassType> OpenClasses(ClassType except)
        {
            var open = new List<ClassType>();
            // The loop walks the enum by incrementing it, so it relies on the classes from
            // Explorer to Trickster having consecutive values. A class placed after Trickster
            // would never be offered.
            for (var t = ClassType.Explorer; t <= ClassType.Trickster; t++)
            {
                var rules = RulesOf(t);
                // A Max of 0 or less means no cap. Otherwise a class is full once its holders
                // reach Max; for example, Max 2 with two ledger entries is full.
                if (t == except || !rules.Enabled || (rules.Max > 0 && CountOf(t) >= rules.Max)) continue;
                if (t == ClassType.MilesSoul && ModConfig.MilesSoul.BeachOnly.Value && HostClassManager.MilesPastBeach()) continue;
                open.Add(t);
            }
            return open;
        }

        /// <summary>
        /// A linear count over all ledger values, so departed players still in the ledger keep
        /// occupying their slot.
        /// </summary>
        private int CountOf(ClassType type)
        {
            int n = 0;
            foreach (var held in _classes.Values)
                if (held == type) n++;
            return n;
        }

        private static ClassType Pick(List<ClassType> classes)
        {
            // Candidates go to WeightedPicker as their enum name plus configured weight, and the
            // chosen name is parsed back into the enum. The name string must therefore match the
            // enum name exactly.
            var pool = classes.ConvertAll(t => new WeightedItem(t.ToString(), RulesOf(t).Weight));
            return (ClassType)Enum.Parse(typeof(ClassType), WeightedPicker.Pick(pool));
        }

        /// <summary>
        /// Bundles the four config values as they are when called, so config changes take effect on
        /// the next draw.
        /// </summary>
        private static (bool Enabled, int Max, int Min, int Weight) Rules(
            ConfigEntry<bool> enabled, ConfigEntry<int> max, ConfigEntry<int> min, ConfigEntry<int> weight)
        {
            return (enabled.Value, max.Value, min.Value, weight.Value);
        }

        private static (bool Enabled, int Max, int Min, int Weight) RulesOf(ClassType type)
        {
            // Every class in the OpenClasses range needs a case here. A class without one falls to
            // the default, which reads as disabled, so it would never be offered.
            switch (type)
            {
                case ClassType.Explorer: return Rules(ModConfig.Explorer.Enabled, ModConfig.Explorer.MaxPlayers, ModConfig.Explorer.MinPlayers, ModConfig.Explorer.Weight);
                case ClassType.Leader: return Rules(ModConfig.Leader.Enabled, ModConfig.Leader.MaxPlayers, ModConfig.Leader.MinPlayers, ModConfig.Leader.Weight);
                case ClassType.Logistician: return Rules(ModConfig.Logistician.Enabled, ModConfig.Logistician.MaxPlayers, ModConfig.Logistician.MinPlayers, ModConfig.Logistician.Weight);
                case ClassType.Doctor: return Rules(ModConfig.Doctor.Enabled, ModConfig.Doctor.MaxPlayers, ModConfig.Doctor.MinPlayers, ModConfig.Doctor.Weight);
                case ClassType.Assassin: return Rules(ModConfig.Assassin.Enabled, ModConfig.Assassin.MaxPlayers, ModConfig.Assassin.MinPlayers, ModConfig.Assassin.Weight);
                case ClassType.Pandora: return Rules(ModConfig.Pandora.Enabled, ModConfig.Pandora.MaxPlayers, ModConfig.Pandora.MinPlayers, ModConfig.Pandora.Weight);
                case ClassType.Necromancer: return Rules(ModConfig.Necromancer.Enabled, ModConfig.Necromancer.MaxPlayers, ModConfig.Necromancer.MinPlayers, ModConfig.Necromancer.Weight);
                case ClassType.M: return Rules(ModConfig.M.Enabled, ModConfig.M.MaxPlayers, ModConfig.M.MinPlayers, ModConfig.M.Weight);
                case ClassType.Savage: return Rules(ModConfig.Savage.Enabled, ModConfig.Savage.MaxPlayers, ModConfig.Savage.MinPlayers, ModConfig.Savage.Weight);
                case ClassType.Scout: return Rules(ModConfig.Scout.Enabled, ModConfig.Scout.MaxPlayers, ModConfig.Scout.MinPlayers, ModConfig.Scout.Weight);
                case ClassType.StandardBearer: return Rules(ModConfig.StandardBearer.Enabled, ModConfig.StandardBearer.MaxPlayers, ModConfig.StandardBearer.MinPlayers, ModConfig.StandardBearer.Weight);
                case ClassType.Dancer: return Rules(ModConfig.Dancer.Enabled, ModConfig.Dancer.MaxPlayers, ModConfig.Dancer.MinPlayers, ModConfig.Dancer.Weight);
                case ClassType.Daihao: return Rules(ModConfig.Daihao.Enabled, ModConfig.Daihao.MaxPlayers, ModConfig.Daihao.MinPlayers, ModConfig.Daihao.Weight);
                case ClassType.Saint: return Rules(ModConfig.Saint.Enabled, ModConfig.Saint.MaxPlayers, ModConfig.Saint.MinPlayers, ModConfig.Saint.Weight);
                case ClassType.Mage: return Rules(ModConfig.Mage.Enabled, ModConfig.Mage.MaxPlayers, ModConfig.Mage.MinPlayers, ModConfig.Mage.Weight);
                case ClassType.Challenger: return Rules(ModConfig.Challenger.Enabled, ModConfig.Challenger.MaxPlayers, ModConfig.Challenger.MinPlayers, ModConfig.Challenger.Weight);
                case ClassType.MasterChef: return Rules(ModConfig.MasterChef.Enabled, ModConfig.MasterChef.MaxPlayers, ModConfig.MasterChef.MinPlayers, ModConfig.MasterChef.Weight);
                case ClassType.Cook: return Rules(ModConfig.Cook.Enabled, ModConfig.Cook.MaxPlayers, ModConfig.Cook.MinPlayers, ModConfig.Cook.Weight);
                case ClassType.Pacifist: return Rules(ModConfig.Pacifist.Enabled, ModConfig.Pacifist.MaxPlayers, ModConfig.Pacifist.MinPlayers, ModConfig.Pacifist.Weight);
                case ClassType.Hamster: return Rules(ModConfig.Hamster.Enabled, ModConfig.Hamster.MaxPlayers, ModConfig.Hamster.MinPlayers, ModConfig.Hamster.Weight);
                case ClassType.Firefighter: return Rules(ModConfig.Firefighter.Enabled, ModConfig.Firefighter.MaxPlayers, ModConfig.Firefighter.MinPlayers, ModConfig.Firefighter.Weight);
                case ClassType.Narcissist: return Rules(ModConfig.Narcissist.Enabled, ModConfig.Narcissist.MaxPlayers, ModConfig.Narcissist.MinPlayers, ModConfig.Narcissist.Weight);
                case ClassType.LoneWolf: return Rules(ModConfig.LoneWolf.Enabled, ModConfig.LoneWolf.MaxPlayers, ModConfig.LoneWolf.MinPlayers, ModConfig.LoneWolf.Weight);
                case ClassType.Gunner: return Rules(ModConfig.Gunner.Enabled, ModConfig.Gunner.MaxPlayers, ModConfig.Gunner.MinPlayers, ModConfig.Gunner.Weight);
                case ClassType.Band: return Rules(ModConfig.Band.Enabled, ModConfig.Band.MaxPlayers, ModConfig.Band.MinPlayers, ModConfig.Band.Weight);
                case ClassType.MilesSoul: return Rules(ModConfig.MilesSoul.Enabled, ModConfig.MilesSoul.MaxPlayers, ModConfig.MilesSoul.MinPlayers, ModConfig.MilesSoul.Weight);
                case ClassType.Qu: return Rules(ModConfig.Qu.Enabled, ModConfig.Qu.MaxPlayers, ModConfig.Qu.MinPlayers, ModConfig.Qu.Weight);
                case ClassType.Astronaut: return Rules(ModConfig.Astronaut.Enabled, ModConfig.Astronaut.MaxPlayers, ModConfig.Astronaut.MinPlayers, ModConfig.Astronaut.Weight);
                case ClassType.Langwang: return Rules(ModConfig.Langwang.Enabled, ModConfig.Langwang.MaxPlayers, ModConfig.Langwang.MinPlayers, ModConfig.Langwang.Weight);
                case ClassType.Programmer: return Rules(ModConfig.Programmer.Enabled, ModConfig.Programmer.MaxPlayers, ModConfig.Programmer.MinPlayers, ModConfig.Programmer.Weight);
                case ClassType.ChaosEnderman: return Rules(ModConfig.ChaosEnderman.Enabled, ModConfig.ChaosEnderman.MaxPlayers, ModConfig.ChaosEnderman.MinPlayers, ModConfig.ChaosEnderman.Weight);
                case ClassType.Gargoyle: return Rules(ModConfig.Gargoyle.Enabled, ModConfig.Gargoyle.MaxPlayers, ModConfig.Gargoyle.MinPlayers, ModConfig.Gargoyle.Weight);
                case ClassType.Alchemist: return Rules(ModConfig.Alchemist.Enabled, ModConfig.Alchemist.MaxPlayers, ModConfig.Alchemist.MinPlayers, ModConfig.Alchemist.Weight);
                case ClassType.Trickster: return Rules(ModConfig.Trickster.Enabled, ModConfig.Trickster.MaxPlayers, ModConfig.Trickster.MinPlayers, ModConfig.Trickster.Weight);
                // None and any unknown value come back disabled, with no cap, minimum or weight.
                default: return (false, 0, 0, 0);
            }
        }
    }
}
