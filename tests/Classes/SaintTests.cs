/*
 * Checks the Saint class with the Host as the Saint among Firefighters: fasting at each level
 * start, the Teaching and Perfection rounds, items vanishing on pickup, extra fall injury, and
 * staying out of a Dancer's cheer. Room applies a test's changes before the first second of play,
 * so anything that acts at the start already sees them. Tests then advance time with host.Run and
 * check statuses, extra stamina, slots and emotes.
 */
using System;
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class SaintTests
    {
        /// <summary>The roll makes the Host the one Saint (its minimum is one) and everyone else a Firefighter.</summary>
        private static Host Room(Action config = null)
        {
            var host = new Host().AmongFirefighters(ClassType.Saint, 1);
            config?.Invoke();
            host.Run(1f);
            return host;
        }

        [Fact]
        public void Fasting_ClearsHungerAndFeedsInvincibility_AtTheStartAndEachNewLevel()
        {
            // The test relies on AllCharacters[0] being the Host's character, whose 0.5 hunger the
            // fast must clear at the start. Fortified then shows that the cleared hunger fed
            // invincibility.
            using var host = Room(() => Character.AllCharacters[0].refs.afflictions.AddStatus(Hunger, 0.5f));
            Character saint = host["Host"];
            Assert.Equal(0f, Status(saint, Hunger), 3);
            Assert.True(saint.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Fortified, out _));

            // Hunger added after the start waits for the next level, which the lit campfire
            // begins, and is back to 0 a tenth of a second later.
            saint.refs.afflictions.AddStatus(Hunger, 0.4f);
            host.Run(8f);
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(0.1f);
            Assert.Equal(0f, Status(saint, Hunger), 3);
        }

        [Fact]
        public void TeachingAndPerfection_OthersAliveInRangeGetStaminaAndDrowsiness_TheSaintItsOwnStamina()
        {
            using var host = Room(() =>
            {
                ModConfig.Saint.TeachIntervalSeconds.Value = 2f;
                ModConfig.Saint.PerfectionIntervalSeconds.Value = 3f;
            });
            Character saint = host["Host"], alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // Bob is dead and Carol 100 units away, so Alice is the only other character both
            // alive and in range.
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            carol.transform.position = new Vector3(0f, 0f, 100f);

            // After 2.5 s in all, the 2 s Teaching round has run once: Alice gets 0.025 stamina
            // and 0.1 Drowsy. The dead, the distant and the Saint itself get neither.
            host.Run(1.5f);
            Assert.Equal(0.025f, alice.data.extraStamina, 3);
            Assert.Equal(0.1f, Status(alice, Drowsy), 3);
            Assert.Equal(0f, Status(bob, Drowsy), 3);
            Assert.Equal(0f, Status(carol, Drowsy), 3);
            Assert.Equal(0f, Status(saint, Drowsy), 3);
            Assert.Equal(0f, saint.data.extraStamina, 3);

            // One more second passes the 3 s Perfection interval, which gives the Saint 1 extra
            // stamina.
            host.Run(1f);
            Assert.Equal(1f, saint.data.extraStamina, 3);
        }

        [Fact]
        public void PerfectionismPickup_APickedUpItemVanishes_UnlessBlacklisted_OrByItsChance()
        {
            using var host = Room();
            Character saint = host["Host"];

            Item rope = host.Spawn("RopeSpool", saint);
            rope.RequestPickup(saint.photonView);
            host.Spawn("Flare", saint).RequestPickup(saint.photonView);
            // The rope and flare are picked up under the default vanish chance. Setting the chance
            // to 0 before the compass is what keeps the compass.
            ModConfig.Saint.PerfectionismPickupVanishChance.Value = 0f;
            host.Spawn("Compass", saint).RequestPickup(saint.photonView);
            host.Run(0.1f);

            // The vanished rope left its slot free, so the flare, kept as blacklisted, sits first.
            Assert.Equal(new[] { "Flare", "Compass", "(empty)" }, saint.player.itemSlots.Select(s => s.ToString()));
            // Compared with == rather than Assert.Null because Unity's overloaded equality reports
            // a destroyed object as null while the C# reference is still set.
            Assert.True(rope == null);
        }

        [Fact]
        public void ThatsIt_ARiseInInjuryAddsMore_ButNotAgainForItsOwn_NorForHealing()
        {
            using var host = Room(() => ModConfig.Saint.FallInjury.Value = 0.1f);
            Character saint = host["Host"];

            // A rise of 0.05 sets off the extra 0.1 of FallInjury: 0.05 + 0.1 = 0.15 after 1.1 s.
            saint.refs.afflictions.AddStatus(Injury, 0.05f);
            host.Run(1.1f);
            Assert.Equal(0.15f, Status(saint, Injury), 3);
            // The 0.1 the Saint added is itself a rise but must not trigger again, so two more
            // seconds leave 0.15.
            host.Run(2f);
            Assert.Equal(0.15f, Status(saint, Injury), 3);

            // A drop from 0.15 to 0.05 counts as healing and adds nothing.
            saint.refs.afflictions.SubtractStatus(Injury, 0.1f);
            host.Run(1.1f);
            Assert.Equal(0.05f, Status(saint, Injury), 3);
        }

        [Fact]
        public void Transcendence_KeepsTheSaintOutOfADancersCheer_UnlessSwitchedOff()
        {
            using var host = Room();
            Character saint = host["Host"], alice = host["Alice"];
            host.Ledger.ForceAssign(alice, ClassType.Dancer);

            // No Run follows the RPC, so the cheer is expected to spread within the call itself.
            // Bob copies the dance while the Saint's lastEmote stays null.
            alice.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, "A_Scout_Emote_Dance1", false);
            Assert.Null(saint.refs.animations.lastEmote);
            Assert.Equal("A_Scout_Emote_Dance1", host["Bob"].refs.animations.lastEmote);

            // With Transcendence off, the Saint joins the cheer like anyone else.
            ModConfig.Saint.TranscendentEnabled.Value = false;
            alice.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, "A_Scout_Emote_Dance1", false);
            Assert.Equal("A_Scout_Emote_Dance1", saint.refs.animations.lastEmote);
        }
    }
}
