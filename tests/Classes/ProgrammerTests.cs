/*
 * Tests for the Programmer class. The Room helper lets every scout roll Pacifist first, with the
 * bug timer at 0 and Night Owl and Cheat off, and then forces the Programmer onto Alice. Each test
 * switches on only the feature it checks: the bug timer that hands out an insect with its poison,
 * Night Owl's speed at night, Cheat's solo status cleaning, Cheat's copy of another class's
 * effect, and Overflow's wrap of extra stamina.
 */
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class ProgrammerTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse, nothing to copy), then Alice is made a Programmer with every timer off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            // An interval of 0 keeps the bug timer from firing until a test sets it.
            ModConfig.Programmer.BugIntervalSeconds.Value = 0f;
            ModConfig.Programmer.NightOwlEnabled.Value = false;
            ModConfig.Programmer.CheatEnabled.Value = false;
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Programmer);
            return host;
        }

        [Fact]
        public void Bug_GivesAnInsectWithItsPoison_AndNothingToAFullInventory()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Programmer.BugIntervalSeconds.Value = 2f;
            // Only the Scorpion has weight, so each insect the timer picks is a Scorpion.
            ModConfig.Programmer.BugScorpionWeight.Value = 1;
            ModConfig.Programmer.BugTickWeight.Value = 0;
            ModConfig.Programmer.BugWormWeight.Value = 0;

            host.Run(2.1f);
            // The first bug tick, at 2 seconds, puts a Scorpion in slot 0 and gives 0.25 poison.
            Assert.Equal(new[] { "Scorpion", "(empty)", "(empty)" }, Slots(alice));
            Assert.Equal(0.25f, Status(alice, CharacterAfflictions.STATUSTYPE.Poison), 3);

            host.Spawn("RopeSpool", alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            // Once all three slots are full, the next tick gives neither an insect nor more
            // poison, so the poison stays at 0.25.
            host.Run(2f);
            Assert.Equal(new[] { "Scorpion", "RopeSpool", "Compass" }, Slots(alice));
            Assert.Equal(0.25f, Status(alice, CharacterAfflictions.STATUSTYPE.Poison), 3);
        }

        [Fact]
        public void NightOwl_SprintsOnlyAtNight()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Programmer.NightOwlEnabled.Value = true;
            ModConfig.Programmer.NightOwlIntervalSeconds.Value = 2f;

            host.Run(2.5f);
            // After the first 2-second check it is still day, so she has no speed.
            Assert.False(Has(alice, Affliction.AfflictionType.FasterBoi));

            // Setting isDay to 0 makes it night, and the next check gives her FasterBoi. Bob is
            // not a Programmer, so he gets nothing.
            DayNightManager.instance.isDay = 0f;
            host.Run(2f);
            Assert.True(Has(alice, Affliction.AfflictionType.FasterBoi));
            Assert.False(Has(host["Bob"], Affliction.AfflictionType.FasterBoi));
        }

        [Fact]
        public void CheatAlone_LowersOneListedStatus_OnlyWithNoTeammateInTheRadius()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Programmer.CheatEnabled.Value = true;
            ModConfig.Programmer.CheatCopyEnabled.Value = false;
            ModConfig.Programmer.CheatCleanIntervalSeconds.Value = 2f;
            ModConfig.Programmer.CheatCleanTypes.Value = "Injury";
            // Bob and Carol stay within 30 units of Alice, so the first clean tick leaves her
            // injury at 0.2.
            ModConfig.Programmer.CheatSoloRadius.Value = 30f;
            alice.refs.afflictions.SetStatus(Injury, 0.2f);
            alice.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Poison, 0.2f);

            host.Run(2.1f);
            Assert.Equal(0.2f, Status(alice, Injury), 3);

            // After the warp to x 100 no teammate is in range, so the next tick lowers injury from
            // 0.2 to 0.175. Poison is not in the listed types, so it stays at 0.2.
            alice.WarpPlayerRPC(new Vector3(100f, 0f, 0f), false);
            host.Run(2f);
            Assert.Equal(0.175f, Status(alice, Injury), 3);
            Assert.Equal(0.2f, Status(alice, CharacterAfflictions.STATUSTYPE.Poison), 3);
        }

        [Fact]
        public void CheatCopy_GivesAnotherClassesEffect_UndoesItAtTheNextCheck_AndWaitsWhileAnInsectIsHeld()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            host.Ledger.ForceAssign(bob, ClassType.Assassin);
            ModConfig.Programmer.CheatEnabled.Value = true;
            // A clean interval of 0 keeps cleaning off, so only the copy timer acts.
            ModConfig.Programmer.CheatCleanIntervalSeconds.Value = 0f;
            ModConfig.Programmer.CheatCopyIntervalSeconds.Value = 2f;

            host.Run(2.1f);
            // The copy of Bob's Assassin gives her the dagger and the dart, and a message naming
            // the copied class is shown.
            Assert.Equal(new[] { "RitualDagger", "HealingDart Variant", "(empty)" }, Slots(alice));
            Assert.Contains("Alice copied \"Assassin\"", host.Screen);

            host.Ledger.ForceAssign(bob, ClassType.Pacifist);
            // At the next check the copy is undone and its items are taken away. Bob is a Pacifist
            // by then, so there is nothing new to copy.
            host.Run(2f);
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(alice));

            // A copy that lowers statuses already at zero has nothing to give back at its undo.
            host.Ledger.ForceAssign(bob, ClassType.Scout);
            host.Run(2f);
            host.Ledger.ForceAssign(bob, ClassType.Pacifist);
            host.Run(2f);
            Assert.Equal(0f, Status(alice, Injury));
            Assert.Equal(0f, Status(alice, Hunger));

            host.Ledger.ForceAssign(bob, ClassType.Assassin);
            // With the Bugfix held, the next check copies nothing and her slots keep only the
            // Bugfix.
            host.Spawn("Bugfix", alice).RequestPickup(alice.photonView);
            host.Run(2f);
            Assert.Equal(new[] { "Bugfix", "(empty)", "(empty)" }, Slots(alice));
        }

        [Fact]
        public void Overflow_WrapsAProgrammersExtraStaminaPastTheLimit_FromThePlugInAndFromTheGame()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];

            alice.data.extraStamina = 0.8f;
            // For a Programmer, extra stamina past 1 wraps: 0.8 + 0.5 = 1.3, which becomes 0.3.
            HostApi.BoostExtraStamina(alice, 0.5f);
            Assert.Equal(0.3f, alice.data.extraStamina, 3);

            alice.data.extraStamina = 0.8f;
            // The game's own stamina call wraps in the same way, so the rule holds whichever path
            // adds the stamina.
            alice.AddExtraStamina(0.5f);
            Assert.Equal(0.3f, alice.data.extraStamina, 3);

            bob.data.extraStamina = 0.8f;
            // Bob is not a Programmer, so he keeps the full 1.3.
            HostApi.BoostExtraStamina(bob, 0.5f);
            Assert.Equal(1.3f, bob.data.extraStamina, 3);

            // With Overflow off, Alice also keeps 1.3.
            ModConfig.Programmer.OverflowEnabled.Value = false;
            alice.data.extraStamina = 0.8f;
            HostApi.BoostExtraStamina(alice, 0.5f);
            Assert.Equal(1.3f, alice.data.extraStamina, 3);
        }
    }
}
