/*
 * Checks the Scout class with the Host as the only Scout among Firefighters: the starting
 * backpack, and the Company effect that changes with who is nearby. Room caps Scouts at one,
 * applies a test's own settings, then plays a second so start-of-run effects are in place. The
 * Company test moves the Scout and advances time in steps, reading injury, hunger and extra
 * stamina after each.
 */
using System;
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class ScoutTests
    {
        /// <summary>The roll makes the Host the one Scout (its minimum is one) and everyone else a Firefighter.</summary>
        private static Host Room(Action config = null)
        {
            var host = new Host().AmongFirefighters(ClassType.Scout, 1);
            // Set before config runs, so a test's own settings can still override it.
            ModConfig.Scout.MaxPlayers.Value = 1;
            config?.Invoke();
            host.Run(1f);
            return host;
        }

        [Fact]
        public void Luggage_EquipsTheConfiguredBackpack_WithAtMostFourDistinctItemsOfThePool()
        {
            string[] pool = { "Stone", "Flare", "Compass", "Torch", "Lantern" };
            using var host = Room(() =>
            {
                ModConfig.Scout.LuggageItemPool.Value = string.Join(",", pool);
                ModConfig.Scout.LuggageItemCount.Value = 9;
            });
            Character scout = host["Host"];

            Assert.Equal("Fannypack", scout.player.backpackSlot.ToString());
            Assert.True(scout.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackContents, out BackpackData contents));
            string[] packed = contents.itemSlots.Select(s => s.ToString()).ToArray();
            // Every slot must name a pool item, since an empty slot would fail Contains. Exactly
            // four names are distinct even though nine were asked for.
            Assert.Equal(4, packed.Distinct().Count());
            Assert.All(packed, name => Assert.Contains(name, pool));
        }

        [Fact]
        public void Company_AloneHurts_BesidePlayersHeals_BesideAnotherScoutHealsAndGivesStamina()
        {
            using var host = Room();
            Character scout = host["Host"];
            scout.refs.afflictions.AddStatus(Injury, 0.3f);
            scout.refs.afflictions.AddStatus(Hunger, 0.3f);
            // All five Company intervals are 2 s, so each step below sees one round of the effect
            // that applies.
            foreach (var entry in new[] { ModConfig.Scout.SoloIntervalSeconds, ModConfig.Scout.PeerInjuryIntervalSeconds, ModConfig.Scout.PeerHungerIntervalSeconds,
                ModConfig.Scout.AllyInjuryIntervalSeconds, ModConfig.Scout.AllyHungerIntervalSeconds })
                entry.Value = 2f;

            // Everyone else is out of the 25 m radius: alone.
            scout.transform.position = new Vector3(0f, 0f, 100f);
            host.Run(1.5f);
            // Alone: injury and hunger each rise by 0.025, from 0.3 to 0.325.
            Assert.Equal(0.325f, Status(scout, Injury), 3);
            Assert.Equal(0.325f, Status(scout, Hunger), 3);

            // Back beside the Firefighters: peers.
            scout.transform.position = Vector3.zero;
            host.Run(2f);
            // Beside Firefighters: each falls by 0.025, back to 0.3, and no stamina is given.
            Assert.Equal(0.3f, Status(scout, Injury), 3);
            Assert.Equal(0.3f, Status(scout, Hunger), 3);
            Assert.Equal(0f, scout.data.extraStamina, 3);

            // Alice becomes a Scout too: allies.
            host.Ledger.ForceAssign(host["Alice"], ClassType.Scout);
            host.Run(2f);
            // Beside another Scout: each falls by 0.025 again, to 0.275, and stamina rises to
            // 0.05.
            Assert.Equal(0.275f, Status(scout, Injury), 3);
            Assert.Equal(0.275f, Status(scout, Hunger), 3);
            Assert.Equal(0.05f, scout.data.extraStamina, 3);
        }
    }
}
