/*
 * Tests the Explorer class: a weighted backpack at the start and on each new level, a one-time
 * recovery from passing out, and two timed effects. The first adds Hunger; the second grants a
 * sprint whose drowsiness is cleared when it ends. Room lets the roll finish, then makes Alice the
 * Explorer with both timers parked at 1000 s. Tests lower a timer only for the step that should
 * tick. Sprint wraps one sprint tick plus the wait until the rush is over, so tests can check the
 * state after the sprint.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class ExplorerTests
    {
        /// <summary>
        /// Lists the backpack's item slots by name. It returns an empty array when the backpack
        /// holds no contents entry, so a missing backpack fails the comparison instead of throwing.
        /// </summary>
        private static string[] Backpack(Character c) =>
            c.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackContents, out BackpackData contents)
                ? contents.itemSlots.Select(s => s.ToString()).ToArray()
                : new string[0];

        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made an Explorer with its timers far off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            // Parking both timers at 1000 s keeps Hunger and sprint ticks from firing unless a
            // test lowers them.
            ModConfig.Explorer.HungerIntervalSeconds.Value = 1000f;
            ModConfig.Explorer.SprintIntervalSeconds.Value = 1000f;
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Explorer);
            return host;
        }

        [Fact]
        public void Explorer_GetsABackpackOfWeightedItemsAtTheStartAndOnEachNewLevel()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Explorer);
            // With only the climbing spike weighted, all three drawn items are spikes and the
            // fourth slot stays empty.
            ModConfig.Explorer.BackpackItemCount.Value = 3;
            ModConfig.Explorer.RopeSpoolWeight.Value = 0;
            ModConfig.Explorer.ClimbingSpikeWeight.Value = 1;
            ModConfig.Explorer.ScoutCookiesWeight.Value = 0;
            ModConfig.Explorer.ChainShooterWeight.Value = 0;
            ModConfig.Explorer.RescueHookWeight.Value = 0;
            ModConfig.Explorer.AntiZookaWeight.Value = 0;

            host.Run(1f);
            Character explorer = Character.AllCharacters.Single(c => host.Manager.GetClassOf(c) == ClassType.Explorer);
            Assert.Equal("Backpack", explorer.player.backpackSlot.ToString());
            Assert.Equal(new[] { "ClimbingSpike", "ClimbingSpike", "ClimbingSpike", "(empty)" }, Backpack(explorer));

            // Emptying the backpack first shows that the later refill comes from the new level,
            // not from leftovers.
            explorer.player.backpackSlot.EmptyOut();
            host.Run(8f);
            // Lighting a campfire room object marks the new level. The pack is refilled with the
            // same weighted draw of three spikes.
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(1f);
            Assert.Equal(new[] { "ClimbingSpike", "ClimbingSpike", "ClimbingSpike", "(empty)" }, Backpack(explorer));
        }

        [Fact]
        public void Unbroken_ClearsTheExplorersFirstPassOut_OnlyOncePerRun()
        {
            using var host = Room();
            Character alice = host["Alice"];

            // 0.6 Injury plus 0.5 Hunger passes 1, so Alice is fully passed out at once.
            alice.refs.afflictions.AddStatus(Injury, 0.6f);
            alice.refs.afflictions.AddStatus(Hunger, 0.5f);
            Assert.True(alice.data.fullyPassedOut);
            // A single 0.1 s step is enough for the recovery to wake her and zero both statuses.
            host.Run(0.1f);
            Assert.False(alice.data.fullyPassedOut);
            Assert.Equal(0f, Status(alice, Injury) + Status(alice, Hunger));

            // A second pass-out in the same run is not cleared. She is still out a full second
            // later.
            alice.refs.afflictions.AddStatus(Injury, 1f);
            host.Run(1f);
            Assert.True(alice.data.fullyPassedOut);
        }

        [Fact]
        public void Metabolism_AddsHungerOnItsTimer_AndASprintWhoseDrowsinessIsClearedWhenItEnds()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Explorer.HungerIntervalSeconds.Value = 5f;
            ModConfig.Explorer.HungerPerTick.Value = 0.05f;
            // Six seconds contain one 5 s tick, which adds 0.05 Hunger to Alice only.
            host.Run(6f);
            Assert.Equal(0.05f, Status(alice, Hunger), 3);
            Assert.Equal(0f, Status(host["Bob"], Hunger));
            // The per-tick amount is read when the tick happens. Set to 0, the next tick leaves
            // Hunger at 0.05.
            ModConfig.Explorer.HungerPerTick.Value = 0f;
            host.Run(5f);
            Assert.Equal(0.05f, Status(alice, Hunger), 3);

            Sprint(host);
            // Once the rush ends, FasterBoi is gone and the drink's drowsiness has been cleared to
            // 0.
            Assert.False(alice.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
            Assert.Equal(0f, Status(alice, Drowsy));

            // Without the clear, the drink's drowsiness stays.
            ModConfig.Explorer.DrowsyClearAmount.Value = 0f;
            Sprint(host);
            Assert.True(Status(alice, Drowsy) > 0f);
        }

        /// <summary>One sprint tick, then the run until the drink's rush is over.</summary>
        private static void Sprint(Host host)
        {
            // A 1 s interval lets one sprint tick land in the 0.1 s step. Setting it back to 1000
            // stops a second tick during the long wait.
            ModConfig.Explorer.SprintIntervalSeconds.Value = 1f;
            host.Run(0.1f);
            ModConfig.Explorer.SprintIntervalSeconds.Value = 1000f;
            Assert.True(host["Alice"].refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
            // 15.5 s outlasts the drink's rush, so its end and any clearing at that moment have
            // already happened when the caller checks.
            host.Run(15.5f);
        }
    }
}
