/*
 * Tests of the Chaos Enderman class. Room lets everyone roll Pacifist for a second, then enables
 * the class, zeros its teleport, rotation and ender-water intervals and its vanish chance, and
 * forces Alice into it. Each test then turns on only the timer or chance it needs. Lying collects
 * unheld items of a given name, used to count fungi and vanished pickups. Results come from slots,
 * statuses, character positions and the GlobalEvents consumption event.
 */
using System.Collections.Generic;
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class ChaosEndermanTests
    {
        private static Item[] Lying(string name) =>
            Object.FindObjectsOfType<Item>().Where(i => i.GetName() == name && i.holderCharacter == null).ToArray();

        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Chaos Enderman with every timer and chance off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            host.Run(1f);
            ModConfig.ChaosEnderman.Enabled.Value = true;
            ModConfig.ChaosEnderman.TeleportIntervalSeconds.Value = 0f;
            ModConfig.ChaosEnderman.TeleportRotateSeconds.Value = 0f;
            ModConfig.ChaosEnderman.EnderWaterIntervalSeconds.Value = 0f;
            ModConfig.ChaosEnderman.ChaosPickupVanishChance.Value = 0f;
            host.Ledger.ForceAssign(host["Alice"], ClassType.ChaosEnderman);
            return host;
        }

        [Fact]
        public void ChaosTeleport_SwapsPlacesWhenTheWatchedStatusRose_ElseGivesAFungus()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.ChaosEnderman.TeleportStatusPool.Value = "Injury";
            ModConfig.ChaosEnderman.TeleportIntervalSeconds.Value = 2f;

            // With Injury as the watched status and a two-second interval, the first tick sees no
            // rise and gives a WarpFungus.
            host.Run(2.1f);
            Assert.Equal(new[] { "WarpFungus", "(empty)", "(empty)" }, Slots(alice));

            Vector3 before = alice.Center;
            // Raising Injury before the next tick makes it swap places instead. Some other
            // character now stands at Alice's old center, Alice has moved, and no second fungus is
            // given.
            alice.refs.afflictions.AddStatus(Injury, 0.1f);
            host.Run(2f);
            Character other = Character.AllCharacters.Single(c => c.Center == before);
            Assert.NotEqual(alice, other);
            Assert.NotEqual(before, alice.Center);
            Assert.Equal(new[] { "WarpFungus", "(empty)", "(empty)" }, Slots(alice));

            // The tick after that sees no new rise, so a second fungus fills slot 1.
            host.Run(2f);
            Assert.Equal(new[] { "WarpFungus", "WarpFungus", "(empty)" }, Slots(alice));
        }

        [Fact]
        public void EnderWater_HurtsAndWarpsInWater_NotInSprings_AndHoardedFungusMakesDrowsy()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.ChaosEnderman.EnderWaterIntervalSeconds.Value = 2f;
            // Alice is moved to (50, 0, 0), inside a 10-unit WaterZone centered there.
            alice.WarpPlayerRPC(new Vector3(50f, 0f, 0f), false);
            new GameObject("Sea").AddComponent<WaterZone>().zoneBounds = new Bounds(new Vector3(50f, 0f, 0f), new Vector3(10f, 10f, 10f));

            // Under the Alpine biome the tick leaves Injury at zero. After switching to Shore, the
            // next tick adds 0.1 Injury and puts another character at Alice's position.
            MapHandler.Instance.currentBiome = Biome.BiomeType.Alpine;
            host.Run(2.1f);
            Assert.Equal(0f, Status(alice, Injury), 3);

            MapHandler.Instance.currentBiome = Biome.BiomeType.Shore;
            host.Run(2f);
            Assert.Equal(0.1f, Status(alice, Injury), 3);
            Assert.Contains(Character.AllCharacters, c => c != alice && c.Center == alice.Center);
            Assert.Equal(0f, Status(alice, Drowsy), 3);

            // With two fungi carried, the next tick adds 0.2 Drowsy and no more Injury.
            host.Spawn("WarpFungus", alice).RequestPickup(alice.photonView);
            host.Spawn("WarpFungus", alice).RequestPickup(alice.photonView);
            host.Run(2f);
            Assert.Equal(0.1f, Status(alice, Injury), 3);
            Assert.Equal(0.2f, Status(alice, Drowsy), 3);
        }

        [Fact]
        public void EnderDeath_LeavesAFungusWhereTheEndermanDied()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];

            // Bob dies as well, as a control. Only one fungus lies free, within one unit of where
            // Alice died.
            alice.RPCA_Die();
            bob.RPCA_Die();
            host.Run(1f);

            Item fungus = Assert.Single(Lying("WarpFungus"));
            Assert.True(Vector3.Distance(fungus.transform.position, alice.Center) < 1f);
        }

        [Fact]
        public void ChaosPickup_MakesTheItemVanishForAPandorasBox_UnlessBlacklisted()
        {
            using var host = Room();
            Character alice = host["Alice"];
            var eaten = new List<string>();
            // Each consumption is recorded as eater:item, so the test can see what Alice was made
            // to eat.
            GlobalEvents.OnItemConsumed += (item, eater) => eaten.Add(eater.characterName + ":" + item.GetName());
            ModConfig.ChaosEnderman.ChaosPickupVanishChance.Value = 1f;

            // With the vanish chance at one, the Flare stays. The Compass leaves no copy in a slot
            // or on the ground, and Alice is reported as consuming one PandorasBox.
            host.Spawn("Flare", alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            host.Run(0.5f);

            Assert.Equal(new[] { "Flare", "(empty)", "(empty)" }, Slots(alice));
            Assert.Empty(Lying("Compass"));
            Assert.Equal(new[] { "Alice:PandorasBox" }, eaten);
        }

        [Fact]
        public void PenaltyDrink_HurtsOncePerDrink_OtherDrinksDoNot()
        {
            using var host = Room();
            Character alice = host["Alice"];

            // An Energy Drink leaves Injury at zero, and a Sports Drink then adds 0.2.
            host.Spawn("Energy Drink", alice).Consume(alice.photonView.ViewID);
            Assert.Equal(0f, Status(alice, Injury), 3);

            host.Spawn("Sports Drink", alice).Consume(alice.photonView.ViewID);
            Assert.Equal(0.2f, Status(alice, Injury), 3);
        }

        [Fact]
        public void DroppedFungus_IsClearedOnTheNextTick_AThrownOneStays()
        {
            using var host = Room();
            Character alice = host["Alice"];

            host.Spawn("WarpFungus", alice).RequestPickup(alice.photonView);
            Item held = alice.data.currentItem;
            // The held fungus is given thrown data with 0.5, and half a second later it still lies
            // free.
            held.RPC_SetThrownData(alice.photonView.ViewID, 0.5f);
            host.Run(0.5f);
            Assert.Single(Lying("WarpFungus"));

            host.Spawn("WarpFungus", alice).RequestPickup(alice.photonView);
            // The second fungus is given 0 instead and is gone by the next check, so only the
            // first remains and all three slots are empty.
            alice.data.currentItem.RPC_SetThrownData(alice.photonView.ViewID, 0f);
            host.Run(0.5f);
            Assert.Single(Lying("WarpFungus"));
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(alice));
        }
    }
}
