/*
 * Checks the config revision check across a simulated restart. The test edits the saved config and
 * its .rev marker, then adds a fresh Plugin component as the game does on start. A missing or
 * different revision must move the old file aside as a *.cfg.old-* backup, write defaults and the
 * current revision, and log the backup's file name. A matching revision must keep the edited
 * values.
 */
using System.IO;
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class ConfigResetTests
    {
        /// <summary>
        /// The saved line for the reclass count, whose default value is 1.
        /// </summary>
        private const string CountLine = "Reclass-Count转职-次数 = ";

        /// <summary>The game starts again with the plug-in's config folder as the last run left it, edited in between.</summary>
        private static void RestartWith(Host host, string revision, int reclassCount)
        {
            // Only the exact text CountLine + "1" is replaced, so this needs the file to still
            // hold the default count.
            File.WriteAllText(host.ConfigPath, File.ReadAllText(host.ConfigPath).Replace(CountLine + "1", CountLine + reclassCount));
            if (revision == null) File.Delete(host.ConfigPath + ".rev");
            else File.WriteAllText(host.ConfigPath + ".rev", revision);
            // Adding Plugin to a new manager object starts the plug-in again, and it reads the
            // edited files.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        private static string[] Backups(Host host) => Directory.GetFiles(host.ConfigFolder, "*.cfg.old-*");

        [Fact]
        public void OutdatedConfig_IsMovedAside_AndReplacedByDefaults()
        {
            // A stale revision string and a deleted .rev file must both count as outdated.
            foreach (string staleRevision in new[] { "2020-01-01-old", null })
            {
                using var host = new Host();
                string current = File.ReadAllText(host.ConfigPath + ".rev");

                RestartWith(host, staleRevision, 5);

                string backup = Assert.Single(Backups(host));
                Assert.Contains(CountLine + "5", File.ReadAllText(backup));
                Assert.Contains(CountLine + "1", File.ReadAllText(host.ConfigPath));
                Assert.Equal(1, ModConfig.General.ReclassCount.Value);
                Assert.Equal(current, File.ReadAllText(host.ConfigPath + ".rev"));
                Assert.Contains(host.Log, l => l.Contains(Path.GetFileName(backup)));
            }
        }

        [Fact]
        public void CurrentConfig_KeepsItsEditedValues()
        {
            using var host = new Host();
            string current = File.ReadAllText(host.ConfigPath + ".rev");

            RestartWith(host, current, 5);

            Assert.Empty(Backups(host));
            Assert.Equal(5, ModConfig.General.ReclassCount.Value);
            Assert.Contains(CountLine + "5", File.ReadAllText(host.ConfigPath));
        }
    }
}
