/*
 * Checks the Trickster class: the sugar round that hands out candy, the trick on a full inventory,
 * picked-up food turned into candy, and the cavity injury from sweets. Room lets everyone roll
 * Pacifist, then makes Alice the Trickster with Lollipop as the only candy, so every handed-out or
 * converted sweet is a Lollipop. Tests that need the sugar round switch it back on with their own
 * interval and radius, then advance time with host.Run.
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
    public class TricksterTests
    {
        private static void Pick(Host host, Character c, params string[] items)
        {
            // Spawns each item at the character and has that character pick it up, which fills the
            // slots in order.
            foreach (string item in items) host.Spawn(item, c).RequestPickup(c.photonView);
        }

        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Trickster handing out lollipops, with the sugar round off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            host.Run(1f);
            ModConfig.Trickster.Enabled.Value = true;
            ModConfig.Trickster.SugarIntervalSeconds.Value = 0f;
            ModConfig.Trickster.CandyPool.Value = "Lollipop";
            host.Ledger.ForceAssign(host["Alice"], ClassType.Trickster);
            return host;
        }

        [Fact]
        public void Sugar_GivesCandyToPlayersInTheRadius_AndStaminaToTheTrickster()
        {
            using var host = Room();
            ModConfig.Trickster.SugarIntervalSeconds.Value = 2f;
            // Going by the slots checked below, the Host and Bob stand within this 3 unit radius
            // and Carol outside it.
            ModConfig.Trickster.SugarRadius.Value = 3f;

            host.Run(2.1f);

            Assert.Equal(new[] { "Lollipop", "(empty)", "(empty)" }, Slots(host["Host"]));
            Assert.Equal(new[] { "Lollipop", "(empty)", "(empty)" }, Slots(host["Bob"]));
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(host["Carol"]));
            // The Trickster gets no candy from its own round, only 0.1 extra stamina.
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(host["Alice"]));
            Assert.Equal(0.1f, host["Alice"].data.extraStamina, 3);
        }

        [Fact]
        public void Trick_OnAFullInventory_TakesAnItemOrQueuesPandorasBoxes_AndMakesBothDrowsy()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            var eaten = new List<string>();
            // Records each consumption as "eater:item" so the Pandora's boxes Bob is made to eat
            // can be counted.
            GlobalEvents.OnItemConsumed += (item, eater) => eaten.Add(eater.characterName + ":" + item.GetName());
            ModConfig.Trickster.SugarIntervalSeconds.Value = 2f;
            ModConfig.Trickster.SugarRadius.Value = 3f;
            ModConfig.Trickster.TrickTransferChance.Value = 1f;
            // Three compasses fill Bob's three slots. Warping the Host 50 units off takes it out
            // of the 3 unit radius.
            Pick(host, bob, "Compass", "Compass", "Compass");
            host["Host"].WarpPlayerRPC(new Vector3(-50f, 0f, 0f), false);

            host.Run(2.1f);
            // With a transfer chance of 1, the trick moves one compass from Bob to Alice, leaving
            // Bob with 0.15 Drowsy and Alice with 0.05.
            Assert.Equal(new[] { "Compass", "(empty)", "(empty)" }, Slots(alice));
            Assert.Equal(2, Slots(bob).Count(s => s == "Compass"));
            Assert.Equal(0.15f, Status(bob, Drowsy), 3);
            Assert.Equal(0.05f, Status(alice, Drowsy), 3);

            // With transfer off, refilling Bob's freed slot makes his inventory full again, so the
            // trick falls back to queuing two Pandora's boxes.
            ModConfig.Trickster.TrickTransferChance.Value = 0f;
            ModConfig.Trickster.TrickPandoraCount.Value = 2;
            ModConfig.Trickster.TrickPandoraIntervalSeconds.Value = 1f;
            Pick(host, bob, "Compass");
            // Cleared so that only boxes from this trick are counted.
            eaten.Clear();
            host.Run(2f);
            Assert.Contains("super Pandora trick", host.Screen);
            // One box is eaten within 2 s and the second a second later, matching the 1 s Pandora
            // interval.
            Assert.Equal(1, eaten.Count(e => e == "Bob:PandorasBox"));
            host.Run(1f);
            Assert.Equal(2, eaten.Count(e => e == "Bob:PandorasBox"));
        }

        [Fact]
        public void PickupToCandy_TurnsPickedFoodIntoCandy_ExceptBlacklistedAndNonFood()
        {
            using var host = Room();
            Character alice = host["Alice"];

            Pick(host, alice, "Apple Berry Red", "Marshmallow", "Compass");
            // The apple becomes a Lollipop. The Marshmallow, blacklisted, and the Compass, not a
            // food, stay as picked.
            Assert.Equal(new[] { "Lollipop", "Marshmallow", "Compass" }, Slots(alice));

            ModConfig.Trickster.PickupCandyChance.Value = 0f;
            // The third slot is emptied so the next apple has room, and at chance 0 it stays an
            // apple.
            alice.player.itemSlots[2].EmptyOut();
            Pick(host, alice, "Apple Berry Red");
            Assert.Equal(new[] { "Lollipop", "Marshmallow", "Apple Berry Red" }, Slots(alice));
        }

        [Fact]
        public void Cavity_HurtsOncePerListedSweetEaten()
        {
            using var host = Room();
            Character alice = host["Alice"];

            host.Spawn("TrailMix", alice).Consume(alice.photonView.ViewID);
            // Trail mix is not on the sweets list and does no harm. A Marshmallow does 0.025
            // Injury, even though it is spared from candy conversion.
            Assert.Equal(0f, Status(alice, Injury), 3);

            host.Spawn("Marshmallow", alice).Consume(alice.photonView.ViewID);
            Assert.Equal(0.025f, Status(alice, Injury), 3);
        }
    }
}
