/*
 * Tests of the Band class. Each test forces named players into Band, tunes ModConfig.Band weights,
 * intervals and chances, and checks extra stamina, afflictions, slots and class changes. Blow is
 * the shared step for playing an instrument: it can spawn one and pick it up into the hand, then
 * it sends RPC_StartToot on whatever item is current. Distance cases are built by moving a player
 * a fixed offset from Alice's center.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static Host;

namespace Classes
{
    public class BandTests
    {
        /// <summary>The named players hold Band from the start; everyone else rolls a Pacifist without a start curse.</summary>
        private static Host Room(params string[] band)
        {
            var host = new Host().Quiet(ClassType.Band);
            // The Band player limit is set to the number of named members before they are forced
            // in.
            Host.Group<int>(ClassType.Band, "MaxPlayers").Value = band.Length;
            foreach (string name in band) host.Ledger.ForceAssign(host[name], ClassType.Band);
            return host;
        }

        /// <summary>The character picks the instrument up (it lands in hand) and starts tooting it.</summary>
        private static void Blow(Host host, Character c, string instrument = null)
        {
            if (instrument != null) host.Spawn(instrument, c).RequestPickup(c.photonView);
            // Without an instrument argument, the blow uses the item already held, so a later call
            // repeats on the last instrument picked up.
            c.data.currentItem.photonView.RPC("RPC_StartToot", RpcTarget.All, 0);
        }

        [Fact]
        public void Band_StartsFrail_AndABugleBlowGivesTheOthersExtraStamina()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Band);
            host.Run(1f);
            // With Band as the only class, everyone starts at 0.2 Curse. After a Bugle blow the
            // blower gains no stamina and every other player gains 0.025.
            Assert.All(Character.AllCharacters, c => Assert.Equal(0.2f, Status(c, CharacterAfflictions.STATUSTYPE.Curse), 3));

            Blow(host, host["Alice"], "Bugle");

            Assert.Equal(0f, host["Alice"].data.extraStamina);
            Assert.All(Character.AllCharacters.Where(c => c.characterName != "Alice"), c => Assert.Equal(0.025f, c.data.extraStamina, 3));
        }

        [Fact]
        public void Pickups_TurnIntoInstrumentsByWeight_ExceptBlacklistedOnesAndTheModsOwnGifts()
        {
            using var host = Room("Alice");
            // Only the Magic weight is nonzero, so any converted pickup becomes Bugle_Magic.
            ModConfig.Band.InstrumentNoChangeWeight.Value = 0;
            ModConfig.Band.InstrumentBugleWeight.Value = 0;
            ModConfig.Band.InstrumentScoutmasterWeight.Value = 0;
            ModConfig.Band.InstrumentMagicWeight.Value = 1;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];

            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            host.Spawn("Flare", alice).RequestPickup(alice.photonView);
            // The Compass Alice picks up turns into Bugle_Magic and the Flare stays a Flare. The
            // Compass given through HostApi stays a Compass, and so does the one Bob picks up,
            // since he is outside Band.
            HostApi.GiveItemToInventorySlots(alice, "Compass", out _);
            host.Spawn("Compass", bob).RequestPickup(bob.photonView);

            Assert.Equal(new[] { "Bugle_Magic", "Flare", "Compass" }, alice.player.itemSlots.Select(s => s.ToString()));
            Assert.Equal("Compass", bob.player.itemSlots[0].ToString());
        }

        [Fact]
        public void InstrumentsCarried_GiveStaminaPerInstrumentEachInterval_AndASprintForAllThree()
        {
            using var host = Room("Alice", "Bob");
            // A group interval of zero turns that timer off, leaving only the ten-second
            // instrument tick, which fires once within the 10.5 seconds run.
            ModConfig.Band.GroupIntervalSeconds.Value = 0f;
            ModConfig.Band.InstrumentIntervalSeconds.Value = 10f;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            foreach (string instrument in new[] { "Bugle", "Bugle", "Bugle_Magic" }) host.Spawn(instrument, alice).RequestPickup(alice.photonView);
            foreach (string instrument in new[] { "Bugle", "Bugle_Scoutmaster Variant", "Bugle_Magic" }) host.Spawn(instrument, bob).RequestPickup(bob.photonView);

            host.Run(9.5f);

            // Alice carries three instruments of two kinds and gets 0.1. Bob carries one of each
            // of the three kinds, gets 0.125, and is the only one given FasterBoi.
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
            Assert.Equal(0.125f, bob.data.extraStamina, 3);
            Assert.False(alice.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
            Assert.True(bob.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
        }

        [Fact]
        public void Blowing_KeepsItsCooldownAndRadius_TheHornFeedsTheBlower_AndEveryFourthBlowMakesDrowsy()
        {
            using var host = Room("Alice");
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // Carol stands 16 units away, outside the radius of a plain blow.
            carol.transform.position = alice.Center + new Vector3(16f, 0f, 0f);

            Blow(host, alice, "Bugle");
            // The second blow comes right after the first, inside the cooldown, so Bob stays at
            // 0.025 and Carol gets nothing.
            Blow(host, alice);
            Assert.Equal(0.025f, bob.data.extraStamina, 3);
            Assert.Equal(0f, carol.data.extraStamina);

            host.Run(1f);
            // After a second of waiting a blow counts again, bringing Bob to 0.05. Alice is still
            // not drowsy after three calls.
            Blow(host, alice);
            Assert.Equal(0.05f, bob.data.extraStamina, 3);
            Assert.Equal(0f, Status(alice, CharacterAfflictions.STATUSTYPE.Drowsy));

            // The fourth Blow call, on the Scoutmaster horn, gives Alice herself 0.025, leaves Bob
            // at 0.05 and adds 0.05 Drowsy to Alice.
            Blow(host, alice, "Bugle_Scoutmaster Variant");
            Assert.Equal(0.025f, alice.data.extraStamina, 3);
            Assert.Equal(0.05f, bob.data.extraStamina, 3);
            Assert.Equal(0.05f, Status(alice, CharacterAfflictions.STATUSTYPE.Drowsy), 3);
        }

        [Fact]
        public void Resonance_FeedsNearbyMembers_ClearsDrowsiness_AndWidensTheBlowRadius()
        {
            using var host = Room("Alice", "Bob");
            ModConfig.Band.GroupIntervalSeconds.Value = 5f;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // Carol at 18 units is outside the radius of the first blow, which reaches only Bob.
            carol.transform.position = alice.Center + new Vector3(18f, 0f, 0f);
            alice.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Drowsy, 0.5f);
            Blow(host, alice, "Bugle");
            Assert.Equal(0f, carol.data.extraStamina);

            host.Run(4.5f);
            // At 5.5 seconds the five-second group tick has fired once. Bob has 0.025 from the
            // blow plus 0.05, Alice has 0.05, and her Drowsy has fallen from 0.5 to 0.2.
            Assert.Equal(0.05f + 0.025f, bob.data.extraStamina, 3);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
            Assert.Equal(0.2f, Status(alice, CharacterAfflictions.STATUSTYPE.Drowsy), 3);

            // The next blow, 4.5 seconds later, reaches Carol at 18 units, showing the wider
            // radius.
            Blow(host, alice);
            Assert.Equal(0.025f, carol.data.extraStamina, 3);
        }

        [Fact]
        public void AHolderOfAnInstrumentNearABandMember_BecomesBandAfterTheStreak()
        {
            using var host = Room("Alice");
            ModConfig.Band.TransferIntervalSeconds.Value = 5f;
            ModConfig.Band.TransferChance.Value = 1f;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // Carol stands 6 units from Alice holding Bugle_Magic, Bob holds a plain Bugle, and
            // the Host holds nothing.
            carol.transform.position = alice.Center + new Vector3(6f, 0f, 0f);
            host.Spawn("Bugle", bob).RequestPickup(bob.photonView);
            host.Spawn("Bugle_Magic", carol).RequestPickup(carol.photonView);

            // One tick at five seconds is not enough: Bob is still Pacifist at 5.5 seconds. He
            // becomes Band only after the second tick, and the reclass line appears on screen. The
            // Host and Carol stay Pacifist.
            host.Run(4.5f);
            Assert.Equal(ClassType.Pacifist, host.Manager.GetClassOf(bob));

            host.Run(5f);
            Assert.Equal(ClassType.Band, host.Manager.GetClassOf(bob));
            Assert.Contains("Bob band reclass: Pacifist → Band", host.Screen);
            Assert.Equal(ClassType.Pacifist, host.Manager.GetClassOf(host["Host"]));
            Assert.Equal(ClassType.Pacifist, host.Manager.GetClassOf(carol));
        }
    }
}
