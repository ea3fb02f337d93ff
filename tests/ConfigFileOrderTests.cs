/*
 * Checks that ConfigFileOrder rewrites a BepInEx config file so chosen sections come first, and
 * that it leaves an already ordered file byte for byte the same. Each test works in its own
 * temporary folder, made in the constructor and removed in Dispose, on a file with the mod's
 * config name. Apply is called directly. Tick is driven through Engine.RunFrame until it comes
 * due.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Configuration;
using RollOfTheScout;
using UnityEngine;
using Xunit;

public class ConfigFileOrderTests : IDisposable
{
    /// <summary>
    /// A fresh Guid per instance keeps tests from sharing a folder, since xUnit makes a new
    /// instance for every test.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "rots-order-" + Guid.NewGuid().ToString("N"));

    public ConfigFileOrderTests() => Directory.CreateDirectory(_dir);

    private string CfgPath => Path.Combine(_dir, "com.zenredor.RollOfTheScout.cfg");

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void Apply_PutsListedSectionsFirst_OthersAfterInTheirOrder_AndASecondApplyChangesNothing()
    {
        // Four sections in the order C, B, X, A, under a header comment.
        File.WriteAllText(CfgPath, "## header\n\n[C]\nc = 1\n\n[B]\nb = 1\n\n[X]\nx = 1\n\n[A]\na = 1\n\n");
        var config = new ConfigFile(CfgPath);

        ConfigFileOrder.Apply(config, new List<string> { "A", "B" });
        byte[] ordered = File.ReadAllBytes(CfgPath);
        // The header stays on top, A and B follow as listed, then C and X keep the order they had.
        Assert.Equal("## header\n\n[A]\na = 1\n\n[B]\nb = 1\n\n[C]\nc = 1\n\n[X]\nx = 1\n\n", File.ReadAllText(CfgPath));

        ConfigFileOrder.Apply(config, new List<string> { "A", "B" });
        Assert.Equal(ordered, File.ReadAllBytes(CfgPath));

        // Touched but not changed: the file is read and written again, to the same bytes.
        File.SetLastWriteTimeUtc(CfgPath, DateTime.UtcNow.AddMinutes(1));
        ConfigFileOrder.Apply(config, new List<string> { "A", "B" });
        Assert.Equal(ordered, File.ReadAllBytes(CfgPath));
    }

    [Fact]
    public void Tick_RestoresTheOrder_ThenLeavesTheFileAlone()
    {
        ModConfig.Initialize(new ConfigFile(CfgPath));
        string written = File.ReadAllText(CfgPath);
        // second points just past the first newline that precedes a '[' line, so the rewrite moves
        // everything before that header to the end of the file.
        int second = written.IndexOf("\n[", StringComparison.Ordinal) + 1;
        File.WriteAllText(CfgPath, written.Substring(second) + written.Substring(0, second));

        // Tick keeps its 2 s pace across tests, so give it up to an hour of game time to come due.
        for (int s = 0; s < 3600 && File.ReadAllText(CfgPath) != written; s++)
        {
            Engine.RunFrame(1f);
            ConfigFileOrder.Tick();
        }
        Assert.Equal(written, File.ReadAllText(CfgPath));

        byte[] ordered = File.ReadAllBytes(CfgPath);
        // Five ticks over 12.5 s find the file already ordered and leave its bytes alone.
        for (int i = 0; i < 5; i++)
        {
            Engine.RunFrame(2.5f);
            ConfigFileOrder.Tick();
        }
        Assert.Equal(ordered, File.ReadAllBytes(CfgPath));
    }
}
