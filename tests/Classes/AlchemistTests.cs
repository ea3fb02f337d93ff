/*
 * Exercises the Alchemist's abilities with Alice forced into the class after the roll. Picked
 * tools turn into another item at a status cost, and picked food is drained for relief. Stones
 * build up to a reward, and carrying another player triggers forbidden alchemy. Slots and Status
 * come from Host through the static import.
 */
using System.Collections.Generic;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class AlchemistTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made an Alchemist; tools all turn into the one given item.</summary>
        private static Host Room(string toolsBecome = "Balloon")
        {
            var host = new Host().Quiet();
            host.Run(1f);
            ModConfig.Alchemist.Enabled.Value = true;
            ModConfig.Alchemist.EquivStatusPool.Value = "Injury";
            // Every conversion chance but the stone-and-stick one is zeroed, and that one is set
            // to 1 with a single target item. So each conversion yields toolsBecome, and its cost
            // can only land on Injury, the one status in the pool.
            foreach (var entry in new[]
            {
                ModConfig.Alchemist.ConvertRootBeanChance, ModConfig.Alchemist.ConvertRopeDrinkChance, ModConfig.Alchemist.ConvertClimbToolChance,
                ModConfig.Alchemist.ConvertBalloonChance, ModConfig.Alchemist.ConvertAntiGravityChance, ModConfig.Alchemist.ConvertPandoraChance,
                ModConfig.Alchemist.ConvertExplosiveChance, ModConfig.Alchemist.ConvertStatueChance, ModConfig.Alchemist.ConvertDollChance,
            }) entry.Value = 0f;
            ModConfig.Alchemist.ConvertStoneStickChance.Value = 1f;
            ModConfig.Alchemist.ConvertStoneStickItems.Value = toolsBecome;
            host.Ledger.ForceAssign(host["Alice"], ClassType.Alchemist);
            return host;
        }

        [Fact]
        public void EquivalentExchange_TurnsAPickedToolIntoAnotherItem_WithAStatusCost_ThenCoolsDown()
        {
            using var host = Room();
            Character alice = host["Alice"];

            host.Pick(alice, "Compass");
            Assert.Equal(new[] { "Balloon", "(empty)", "(empty)" }, Slots(alice));
            Assert.Equal(0.1f, Status(alice, Injury), 3);

            // Picked while the conversion is still cooling down, the Lantern is kept as picked and
            // costs nothing.
            host.Pick(alice, "Lantern");
            Assert.Equal(new[] { "Balloon", "Lantern", "(empty)" }, Slots(alice));
            Assert.Equal(0.1f, Status(alice, Injury), 3);

            // Once the cooldown is over, the Flare stays a Flare. The rise to 0.2 comes with the
            // Compass, picked when all three slots are already full.
            host.Run(5f);
            host.Pick(alice, "Flare");
            host.Pick(alice, "Compass");
            Assert.Equal(new[] { "Balloon", "Lantern", "Flare" }, Slots(alice));
            Assert.Equal(0.2f, Status(alice, Injury), 3);
        }

        [Fact]
        public void EnergyDrain_EatsPickedFood_EasesStatuses_AndRewardsEveryNthDifferentFood()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Alchemist.DrainCooldownSeconds.Value = 1f;
            ModConfig.Alchemist.DrainRewardEvery.Value = 2;
            ModConfig.Alchemist.DrainCureAllChance.Value = 1f;
            ModConfig.Alchemist.DrainPandoraChance.Value = 0f;
            ModConfig.Alchemist.DrainDynamiteChance.Value = 0f;
            alice.refs.afflictions.SetStatus(Injury, 0.2f);
            alice.data.SetPetrify(10);

            // Only the berry is drained. Injury falls from 0.2 to 0.175, petrify falls from 10 to
            // 7, and 0.05 extra stamina is given. The two items picked within the 1 second
            // cooldown are kept as picked.
            Item berry = host.Spawn("Apple Berry Red", alice);
            berry.RequestPickup(alice.photonView);
            host.Pick(alice, "Sports Drink");
            host.Pick(alice, "Apple Berry Yellow");
            host.Run(0.1f);
            Assert.True(berry == null);
            Assert.Equal(new[] { "Sports Drink", "Apple Berry Yellow", "(empty)" }, Slots(alice));
            Assert.Equal(0.175f, Status(alice, Injury), 3);
            Assert.Equal(7, alice.data.petrifyAmount);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);

            // A second red berry is not a different food, so the Granola Bar is the second
            // different one. With DrainRewardEvery 2 and a Cure-All chance of 1, it rewards a
            // Cure-All in the free slot.
            host.Run(1f);
            host.Pick(alice, "Apple Berry Red");
            host.Run(1f);
            host.Pick(alice, "Granola Bar");
            Assert.Equal(new[] { "Sports Drink", "Apple Berry Yellow", "Cure-All" }, Slots(alice));
        }

        [Fact]
        public void PhilosophersStone_EveryNthStoneRollsAStatueOrACleanse()
        {
            using var host = Room("Stone");
            Character alice = host["Alice"];
            // With no cooldown, every Compass becomes a Stone. With SageThreshold 2, the second
            // stone rolls, and a statue chance of 1 makes it a ScoutEffigy.
            ModConfig.Alchemist.EquivCooldownSeconds.Value = 0f;
            ModConfig.Alchemist.SageThreshold.Value = 2;
            ModConfig.Alchemist.SageStatueChance.Value = 1f;

            host.Pick(alice, "Compass");
            host.Pick(alice, "Compass");
            Assert.Equal(new[] { "Stone", "ScoutEffigy", "(empty)" }, Slots(alice));

            // With statue, doll and gem chances at 0, the roll on the fourth stone cleanses
            // instead. The Injury from four conversions and the 0.3 Curse both go to 0, and
            // Fortified is added.
            ModConfig.Alchemist.SageStatueChance.Value = 0f;
            ModConfig.Alchemist.SageDollChance.Value = 0f;
            ModConfig.Alchemist.SageGemChance.Value = 0f;
            alice.refs.afflictions.SetStatus(Curse, 0.3f);
            host.Pick(alice, "Compass");
            host.Pick(alice, "Compass");
            host.Run(0.5f);
            Assert.Equal(new[] { "Stone", "ScoutEffigy", "Stone" }, Slots(alice));
            Assert.Equal(0f, Status(alice, Injury), 3);
            Assert.Equal(0f, Status(alice, Curse), 3);
            Assert.Equal(1f, alice.data.extraStamina, 3);
            Assert.True(Has(alice, Affliction.AfflictionType.Fortified));
        }

        [Fact]
        public void ForbiddenAlchemy_OnceForEachPlayerPickedUp_MakesASkeletonOrASkullAndAZombie()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            var eaten = new List<string>();
            GlobalEvents.OnItemConsumed += (item, eater) => eaten.Add(eater.characterName + ":" + item.GetName());
            ModConfig.Alchemist.ForbiddenSkeletonChance.Value = 1f;
            CharacterCarrying carrying = alice.GetComponent<CharacterCarrying>();

            carrying.RPCA_StartCarry(bob.photonView);
            host.Run(1f);
            Assert.True(bob.data.isSkeleton);
            Assert.Equal(0.2f, Status(alice, Curse), 3);

            carrying.RPCA_Drop(bob.photonView);
            ModConfig.Alchemist.ForbiddenSkeletonChance.Value = 0f;
            // With the skeleton chance at 0, carrying Carol takes the other branch. She consumes a
            // Cursed Skull, seen through OnItemConsumed, and one zombie appears already chasing.
            carrying.RPCA_StartCarry(carol.photonView);
            host.Run(1f);
            Assert.False(carol.data.isSkeleton);
            Assert.Contains("Carol:Cursed Skull", eaten);
            MushroomZombie zombie = Assert.Single(Object.FindObjectsOfType<MushroomZombie>());
            Assert.Equal(MushroomZombie.State.Chasing, zombie.currentState);

            // Two more seconds of carrying Carol bring no second zombie and no more Curse, so the
            // effect fires once for each player carried.
            host.Run(2f);
            Assert.Single(Object.FindObjectsOfType<MushroomZombie>());
            Assert.Equal(0.2f, Status(alice, Curse), 3);
        }
    }
}
