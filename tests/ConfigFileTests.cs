/*
 * Checks the file that ModConfig.Initialize writes: every section once and in a fixed order, each
 * key an English name followed by a Chinese one, English descriptions above Chinese ones, and
 * edited values surviving the next start. Each test writes into its own temporary folder, removed
 * in Dispose if it exists. Expected section and key names are built through ConfigLocalization
 * rather than written out.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using RollOfTheScout;
using Xunit;

public class ConfigFileTests : IDisposable
{
    // ModConfig.Initialize's order, by the Chinese section ids BindL receives.
    private static readonly string[] SectionIds =
    {
        "通用", "先驱", "领袖", "后勤", "医生", "刺客", "潘多拉", "死灵法师", "M", "野人", "童军", "旗手", "舞王",
        "待皓", "圣人", "法师", "挑战者", "特级厨师", "炊事员", "和平主义者", "仓鼠", "救火队员", "自恋狂", "独狼",
        "炮手", "乐队成员", "残魂", "区", "太空人", "榔王", "程序员", "混乱末影人", "石像鬼", "炼金术士", "捣蛋鬼",
    };

    private readonly string _dir = Path.Combine(Path.GetTempPath(), "rots-config-" + Guid.NewGuid().ToString("N"));

    private string CfgPath => Path.Combine(_dir, "com.zenredor.RollOfTheScout.cfg");

    public void Dispose()
    {
        // No constructor creates the folder here, so it exists only if a ConfigFile wrote into it.
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    [Fact]
    public void Initialize_WritesEverySectionOnce_InOrder_WithBilingualKeysAndDescriptions()
    {
        ModConfig.Initialize(new ConfigFile(CfgPath));
        string[] lines = File.ReadAllLines(CfgPath);

        // Headers are the lines opening with '['. With brackets trimmed, they must equal each id
        // passed through ConfigLocalization.Section, in list order.
        string[] headers = lines.Where(l => l.StartsWith("[")).Select(l => l.Trim('[', ']')).ToArray();
        Assert.Equal(SectionIds.Select(ConfigLocalization.Section), headers);
        Assert.Equal("General通用", headers[0]);

        // Every entry: an English name before the Chinese key, and the English description above the Chinese one.
        var cjk = new Regex(@"\p{IsCJKUnifiedIdeographs}");
        for (int i = 0; i < lines.Length; i++)
        {
            // Comment lines and lines without " = " are skipped. What remains is treated as an
            // entry.
            if (lines[i].StartsWith("#") || !lines[i].Contains(" = ")) continue;
            string key = lines[i].Substring(0, lines[i].IndexOf(" = ", StringComparison.Ordinal));
            // Key rule: an uppercase letter, then ASCII letters, digits or hyphens, then at least
            // one CJK character.
            Assert.Matches(@"^[A-Z][A-Za-z0-9-]*\p{IsCJKUnifiedIdeographs}", key);
            // The description is taken to end three lines above the entry, and the loop climbs
            // over the "## " lines before it to the first one.
            int first = i - 3;
            while (lines[first - 1].StartsWith("## ")) first--;
            // That first line must not open in Chinese, and some later line in the block must
            // contain Chinese, so the English text comes first.
            Assert.DoesNotMatch(@"^## \p{IsCJKUnifiedIdeographs}", lines[first]);
            Assert.Contains(lines.Skip(first + 1).Take(i - 3 - first), l => cjk.IsMatch(l));
        }

        // Worked examples of the key rule, one plain, one split over the key's parts, one with a tag.
        string text = File.ReadAllText(CfgPath);
        Assert.Contains("## Master switch. When off, the host no longer assigns classes or applies any class effects.\n## 总开关。关闭后主机不再分配职业、不再施加任何职业效果。\n", text);
        Assert.Contains("\nModEnabled启用模组 = true\n", text);
        Assert.Contains("\nClassDisplay-Key职业显示-按键 = Tab\n", text);
        Assert.Contains("\nEnhance-Radius强化-半径 = 15\n", text);
    }

    [Fact]
    public void EditedValue_IsReadBackOnNextStart()
    {
        ModConfig.Initialize(new ConfigFile(CfgPath));
        string key = ConfigLocalization.Key("医生", "护理学-作用半径");
        // Replace only matches if the default was written as exactly " = 5\n". Otherwise nothing
        // changes and the asserts below fail.
        File.WriteAllText(CfgPath, File.ReadAllText(CfgPath).Replace(key + " = 5\n", key + " = 7.5\n"));

        // A new ConfigFile reads the edited file, as at the next start.
        ModConfig.Initialize(new ConfigFile(CfgPath));

        Assert.Equal(7.5f, ModConfig.Doctor.NursingRadius.Value);
        // Initializing again keeps the edited value rather than writing the default back.
        Assert.Contains(key + " = 7.5\n", File.ReadAllText(CfgPath));
    }
}
