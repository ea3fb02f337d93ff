/*
 * Tests of the Astronaut class in a simulated room. Each test forces Alice into the class, changes
 * ModConfig.Astronaut values, advances time with Run, and then checks balloons, item slots,
 * statuses and items left on the ground. Config values are set before the Run call whose ticks
 * they are meant to affect. Bob is the control, a player outside the class who must stay
 * unaffected.
 */
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class AstronautTests
    {
        /// <summary>Alice is the Astronaut from the start; everyone else rolls a Pacifist without a start curse.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet(ClassType.Astronaut);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Astronaut);
            return host;
        }

        /// <summary>
        /// Only unheld items of that prefab are counted, so an item in a hand or slot is skipped.
        /// The tests check the length of the result to show that a pickup vanished or that a
        /// converted item lies free.
        /// </summary>
        private static string[] OnTheGround(string prefab) =>
            Object.FindObjectsOfType<Item>().Where(i => i.GetName() == prefab && i.holderCharacter == null).Select(i => i.GetName()).ToArray();

        [Fact]
        public void Astronaut_GetsBalloonsAtTheStartAndOverTime_AndAPickedUpBalloonVanishes()
        {
            using var host = Room();
            // With the interval at five seconds, the Astronaut has two balloons one second in and
            // four by 5.5 seconds, while Bob has none.
            ModConfig.Astronaut.FloatIntervalSeconds.Value = 5f;
            host.Run(1f);
            Character alice = host["Alice"];
            Assert.Equal(2, alice.refs.balloons.tiedBalloons.Count);

            host.Run(4.5f);
            Assert.Equal(4, alice.refs.balloons.tiedBalloons.Count);
            Assert.Empty(host["Bob"].refs.balloons.tiedBalloons);

            // A picked-up Balloon must leave the first slot empty and nothing on the ground.
            host.Spawn("Balloon", alice).RequestPickup(alice.photonView);
            host.Run(0.1f);
            Assert.True(alice.player.itemSlots[0].IsEmpty());
            Assert.Empty(OnTheGround("Balloon"));
        }

        [Fact]
        public void Pickups_MayBecomeARocketOrAJetPack_ButNeverFoodOrBlacklistedItems()
        {
            using var host = Room();
            // At a chance of one, the Granola Bar (food) and the Flare keep their slots, and the
            // first Compass is converted into a Rocketpack.
            ModConfig.Astronaut.FlyRocketpackChance.Value = 1f;
            host.Run(1f);
            Character alice = host["Alice"];

            foreach (string prefab in new[] { "Granola Bar", "Flare" }) host.Spawn(prefab, alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            // Switching the chances between pickups sends the second Compass to a Jetpack instead.
            // Neither Compass remains in a slot or on the ground.
            ModConfig.Astronaut.FlyRocketpackChance.Value = 0f;
            ModConfig.Astronaut.FlyJetpackChance.Value = 1f;
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            host.Run(0.1f);

            Assert.Equal(new[] { "Granola Bar", "Flare", "(empty)" }, alice.player.itemSlots.Select(s => s.ToString()));
            Assert.Single(OnTheGround("Rocketpack"));
            Assert.Single(OnTheGround("Jetpack"));
            Assert.Empty(OnTheGround("Compass"));
        }

        [Fact]
        public void Nasa_CoolsAndWarmsOverTime_AndAddsToABonusStatusOncePerCooldown()
        {
            using var host = Room();
            ModConfig.Astronaut.NasaIntervalSeconds.Value = 2f;
            host.Run(1f);
            Character alice = host["Alice"];
            // Hot and Cold start at 0.3 and Crab at 0.1. Bob's Crab is the control.
            alice.refs.afflictions.SetStatus(Hot, 0.3f);
            alice.refs.afflictions.SetStatus(Cold, 0.3f);
            alice.refs.afflictions.SetStatus(Crab, 0.1f);
            host["Bob"].refs.afflictions.SetStatus(Crab, 0.1f);

            host.Run(0.6f);
            // After 0.6 seconds Alice's Crab has risen by 0.025 to 0.125. Adding 0.1 and running
            // again gives 0.225, not 0.25, because the bonus is given only once per cooldown.
            Assert.Equal(0.125f, Status(alice, Crab), 3);
            Assert.Equal(0.1f, Status(host["Bob"], Crab), 3);
            alice.refs.afflictions.AddStatus(Crab, 0.1f);
            host.Run(0.6f);
            Assert.Equal(0.225f, Status(alice, Crab), 3);

            host.Run(1f);
            // About 3.2 seconds in, with a two-second interval, Hot and Cold have each dropped by
            // 0.05 from 0.3.
            Assert.Equal(0.25f, Status(alice, Hot), 3);
            Assert.Equal(0.25f, Status(alice, Cold), 3);
        }

        [Fact]
        public void EatingFood_ThatIsNeitherPackagedNorCooked_PoisonsOncePerMeal()
        {
            using var host = Room();
            host.Run(1f);
            Character alice = host["Alice"];
            int viewId = alice.photonView.ViewID;

            // A packaged item, a cooked item (CookedAmount 1) and a Cure-All all leave Poison at
            // zero.
            host.Spawn("Granola Bar", alice).Consume(viewId);
            Item cooked = host.Spawn("Apple Berry Red", alice);
            cooked.GetData<IntItemData>(DataEntryKey.CookedAmount).Value = 1;
            cooked.Consume(viewId);
            host.Spawn("Cure-All", alice).Consume(viewId);
            Assert.Equal(0f, Status(alice, Poison));

            // A raw apple adds 0.2 Poison, and a mushroom one second later adds another 0.2 for a
            // total of 0.4, so each meal poisons once. Bob, who is not an Astronaut, gets none.
            host.Spawn("Apple Berry Red", alice).Consume(viewId);
            Assert.Equal(0.2f, Status(alice, Poison), 3);
            host.Run(1f);
            host.Spawn("Mushroom Normie", alice).Consume(viewId);
            Assert.Equal(0.4f, Status(alice, Poison), 3);
            host.Spawn("Apple Berry Red", host["Bob"]).Consume(host["Bob"].photonView.ViewID);
            Assert.Equal(0f, Status(host["Bob"], Poison));
        }
    }
}
