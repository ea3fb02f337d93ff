/*
 * Checks how the Assassin gets weapons. Starting grants give daggers and blowguns. The pickup rule
 * turns a find into a dagger or a dart, by chance and weight, unless the find is blacklisted.
 */
using RollOfTheScout;
using Xunit;
using static Host;

namespace Classes
{
    public class AssassinTests
    {
        [Fact]
        public void Assassin_StartsWithDaggersAndBlowguns_WhichNoPickupRuleReplaces()
        {
            using var host = new Host();
            // Only Assassin is enabled, so the Host player rolls it. The grants give two
            // RitualDagger and one HealingDart Variant, the item the blowgun grant yields.
            host.OnlyClasses(ClassType.Assassin);
            ModConfig.Assassin.InitDaggerCount.Value = 2;
            ModConfig.Assassin.InitBlowgunCount.Value = 1;
            // Were the grants pickups, every one would turn into a blowgun.
            ModConfig.Assassin.PickupToDaggerChance.Value = 1f;
            ModConfig.Assassin.ToDaggerWeight.Value = 0;
            ModConfig.Assassin.PickupToDaggerBlacklist.Value = "";

            host.Run(1f);
            Character assassin = host["Host"];
            Assert.Equal(ClassType.Assassin, host.Manager.GetClassOf(assassin));
            Assert.Equal(new[] { "RitualDagger", "RitualDagger", "HealingDart Variant" }, Slots(assassin));
        }

        [Fact]
        public void Pickup_TurnsTheAssassinsFindsIntoWeaponsByChanceAndWeight_ExceptTheBlacklist()
        {
            using var host = new Host();
            host.Quiet();
            // Starting counts of 0 leave Alice's slots empty, so each find fills the next slot.
            // She is forced into the class only after Run, and Bob's find below must stay a
            // Compass.
            ModConfig.Assassin.InitDaggerCount.Value = 0;
            ModConfig.Assassin.InitBlowgunCount.Value = 0;
            host.Run(1f);
            ModConfig.Assassin.Enabled.Value = true;
            Character alice = host["Alice"], bob = host["Bob"];
            host.Ledger.ForceAssign(alice, ClassType.Assassin);
            ModConfig.Assassin.PickupToDaggerChance.Value = 1f;
            // Dagger weight 0 and dart weight 1 make every converted find a dart. The blacklisted
            // Flare and Bob's Compass stay as picked.
            ModConfig.Assassin.ToDaggerWeight.Value = 0;
            ModConfig.Assassin.ToDartWeight.Value = 1;
            ModConfig.Assassin.PickupToDaggerBlacklist.Value = "Flare";

            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            host.Spawn("Flare", alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", bob).RequestPickup(bob.photonView);
            Assert.Equal(new[] { "HealingDart Variant", "Flare", "(empty)" }, Slots(alice));
            Assert.Equal(new[] { "Compass", "(empty)", "(empty)" }, Slots(bob));

            // No chance, or no weight at all: the find stays what it is.
            ModConfig.Assassin.ToDartWeight.Value = 0;
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            ModConfig.Assassin.ToDaggerWeight.Value = 1;
            ModConfig.Assassin.PickupToDaggerChance.Value = 0f;
            // Alice's three slots are full by now, so the Lantern ends up in tempFullSlot.
            host.Spawn("Lantern", alice).RequestPickup(alice.photonView);
            Assert.Equal(new[] { "HealingDart Variant", "Flare", "Compass" }, Slots(alice));
            Assert.Equal("Lantern", alice.player.tempFullSlot.ToString());
        }
    }
}
