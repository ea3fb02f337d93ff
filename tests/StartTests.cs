/*
 * Checks plugin startup through Host. Every patch must report success, with nothing skipped or
 * failed, and the config file must have the General and Trickster sections. After a second of play
 * each character must have a class, shown on screen with its English description.
 */
using System.IO;
using System.Linq;
using RollOfTheScout;
using Xunit;

public class StartTests
{
    [Fact]
    public void PluginStart_InstallsEveryPatch_WritesTheConfig_AndRollsEveryPlayerAClass()
    {
        using var host = new Host();

        Assert.Equal(51, host.Log.Count(l => l.Contains("补丁成功")));
        Assert.DoesNotContain(host.Log, l => l.Contains("跳过") || l.Contains("失败"));
        string config = File.ReadAllText(host.ConfigPath);
        Assert.Contains("[General通用]", config);
        Assert.Contains("[Trickster捣蛋鬼]", config);

        host.Run(1f);
        foreach (Character character in Character.AllCharacters)
        {
            ClassType type = host.Manager.GetClassOf(character);
            Assert.NotEqual(ClassType.None, type);
            Assert.Contains(character.characterName + " class: " + ClassLedger.DescribeEnglish(type), host.Screen);
        }
    }
}
