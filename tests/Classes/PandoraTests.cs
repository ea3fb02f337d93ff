/*
 * Tests for the Pandora class. BoxEaters records who eats a Pandora's box, using the game's
 * item-consumed event. The Room helper sets the box and curse timers to 1000 seconds, switches the
 * class on and forces it onto Alice. Box then makes one box tick happen exactly when a test calls
 * it. The tests cover who gets a box within the radius and who is spared, the self-curse timer,
 * and how Pandora's pickups turn into boxes or into nothing.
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
    public class PandoraTests
    {
        /// <summary>Who has eaten a Pandora's box since the call, as the game reports what is eaten.</summary>
        private static List<string> BoxEaters()
        {
            var eaters = new List<string>();
            // The handler stays subscribed after the helper returns and keeps adding to the
            // returned list, so tests read the list later and Clear it between rounds.
            GlobalEvents.OnItemConsumed += (item, eater) =>
            {
                if (item.GetName() == "PandorasBox") eaters.Add(eater.characterName);
            };
            return eaters;
        }

        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Pandora with her timers far off.</summary>
        private static Host Room(params string[] nickNames)
        {
            var host = new Host(nickNames).Quiet();
            // A 1000-second interval keeps both timers from firing during a test unless Box lowers
            // the interval.
            ModConfig.Pandora.BoxIntervalSeconds.Value = 1000f;
            ModConfig.Pandora.CurseIntervalSeconds.Value = 1000f;
            host.Run(1f);
            ModConfig.Pandora.Enabled.Value = true;
            host.Ledger.ForceAssign(host["Alice"], ClassType.Pandora);
            return host;
        }

        [Fact]
        public void Pandora_FeedsTheOthersInHerRadiusABox_AndCursesHerselfOnTheirTimers()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Pandora);
            ModConfig.Pandora.BoxIntervalSeconds.Value = 5f;
            ModConfig.Pandora.BoxRadius.Value = 3f;
            ModConfig.Pandora.CurseIntervalSeconds.Value = 5f;
            ModConfig.Pandora.CurseAmount.Value = 0.05f;
            // The list is made before the first run, so the box tick at 5 seconds is recorded.
            List<string> eaters = BoxEaters();

            host.Run(6f);
            Character pandora = host["Host"];
            Assert.Equal(ClassType.Pandora, host.Manager.GetClassOf(pandora));
            // Host is the Pandora at x 0. Alice at x 2 is inside the 3-unit radius, and Bob at x 4
            // is outside it, so only Alice eats a box.
            Assert.Equal(new[] { "Alice" }, eaters);
            // At 5 seconds the curse timer gives Pandora 0.05 curse; Alice, who ate the box, gets
            // none.
            Assert.Equal(0.05f, pandora.refs.afflictions.GetCurrentStatus(Curse), 3);
            Assert.Equal(0f, host["Alice"].refs.afflictions.GetCurrentStatus(Curse));

            ModConfig.Pandora.CurseAmount.Value = 0f;
            // With the amount at 0, the next curse tick adds nothing and the curse stays at 0.05.
            host.Run(5f);
            Assert.Equal(0.05f, pandora.refs.afflictions.GetCurrentStatus(Curse), 3);
        }

        [Fact]
        public void Box_SparesTheTranscendentSaint_AndTheImmuneChallengerAndMilesSoul_AndHerselfUnlessIncluded()
        {
            using var host = Room("Host", "Alice", "Bob", "Carol", "Dave");
            ModConfig.Pandora.BoxRadius.Value = 4f;
            ModConfig.Pandora.BoxIncludeSelf.Value = false;
            ModConfig.Saint.TranscendentEnabled.Value = true;
            // Each of these flags spares a different scout: Host as the Saint, Bob as the
            // Challenger and Carol as MilesSoul.
            ModConfig.Challenger.TopPlayerPandoraImmune.Value = true;
            ModConfig.MilesSoul.PandoraImmune.Value = true;
            host.Ledger.ForceAssign(host["Host"], ClassType.Saint);
            host.Ledger.ForceAssign(host["Bob"], ClassType.Challenger);
            host.Ledger.ForceAssign(host["Carol"], ClassType.MilesSoul);
            // Alice stands at x 2; Host at 0 and Bob at 4.
            host["Carol"].transform.position = new Vector3(2f, 0f, 3f);
            // Carol and Dave each stand 3 units from Alice, inside the 4-unit radius.
            host["Dave"].transform.position = new Vector3(2f, 0f, -3f);
            List<string> eaters = BoxEaters();

            Box(host);
            // With every flag on and Alice left out, Dave is the only one in range who eats a box.
            Assert.Equal(new[] { "Dave" }, eaters);

            eaters.Clear();
            // Dave is moved 5 units away, outside the radius, so the second round leaves him out.
            host["Dave"].transform.position = new Vector3(2f, 0f, -5f);
            ModConfig.Pandora.BoxIncludeSelf.Value = true;
            ModConfig.Saint.TranscendentEnabled.Value = false;
            ModConfig.Challenger.TopPlayerPandoraImmune.Value = false;
            ModConfig.MilesSoul.PandoraImmune.Value = false;
            Box(host);
            // With every flag off and Alice included, all four left in range eat a box. The names
            // are sorted because the order of eating is not checked.
            Assert.Equal(new[] { "Alice", "Bob", "Carol", "Host" }, eaters.OrderBy(n => n));
        }

        /// <summary>One box tick: the timer has run a second, then the interval comes down to it.</summary>
        private static void Box(Host host)
        {
            // With the interval at 1000, one second builds up on the timer without firing it.
            host.Run(1f);
            // Lowering the interval to the second already built up makes the next frame fire once.
            // Raising it again at once stops a second tick.
            ModConfig.Pandora.BoxIntervalSeconds.Value = 1f;
            host.Run(0.1f);
            ModConfig.Pandora.BoxIntervalSeconds.Value = 1000f;
        }

        [Fact]
        public void Pickup_TurnsPandorasFindsIntoBoxesOrNothing_ExceptTheBlacklistWhileItIsOn()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            ModConfig.Pandora.PickupBlacklist.Value = "Flare";
            ModConfig.Pandora.PickupBlacklistEnabled.Value = true;

            // A chance of 1 turns every pickup into a box, except the blacklisted Flare.
            ModConfig.Pandora.PickupToBoxChance.Value = 1f;
            Item compass = host.Spawn("Compass", alice);
            compass.RequestPickup(alice.photonView);
            host.Spawn("Flare", alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", bob).RequestPickup(bob.photonView);
            host.Run(0.1f);
            Assert.Equal(new[] { "PandorasBox", "Flare", "(empty)" }, Slots(alice));
            // Unity's == reports a destroyed object as null, so this shows the Compass was removed
            // and not just moved.
            Assert.True(compass == null);
            // Bob is not a Pandora, so his Compass is left as it is.
            Assert.Equal(new[] { "Compass", "(empty)", "(empty)" }, Slots(bob));

            ModConfig.Pandora.PickupToBoxChance.Value = 0f;
            ModConfig.Pandora.PickupBlacklistEnabled.Value = false;
            Item flare = host.Spawn("Flare", alice);
            // With the chance at 0 and the blacklist off, the Flare turns into nothing. Her slots
            // are unchanged and the Flare object is destroyed.
            flare.RequestPickup(alice.photonView);
            host.Run(0.1f);
            Assert.Equal(new[] { "PandorasBox", "Flare", "(empty)" }, Slots(alice));
            Assert.True(flare == null);
        }
    }
}
