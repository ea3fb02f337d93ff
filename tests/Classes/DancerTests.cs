/*
 * Tests the Dancer class in a small simulated room. Each test builds a Host through Room, moves or
 * changes characters, triggers emotes with Emote, then reads back the last emote, extra stamina,
 * log lines and on-screen text. Room invokes its config callback before the first Run. Settings
 * such as the frenzy interval are therefore in place when the roll happens and the class's timers
 * begin.
 */
using System;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static Host;

namespace Classes
{
    public class DancerTests
    {
        /// <summary>
        /// The dance emote that every cheer and stamina rule reacts to. Other emotes, such as the
        /// shrug below, trigger nothing.
        /// </summary>
        private const string Dance = "A_Scout_Emote_Dance1";

        /// <summary>The roll makes the first players Dancers (the Host, then Alice: as many as its minimum) and everyone else a Firefighter.</summary>
        private static Host Room(int dancers = 1, Action config = null)
        {
            var host = new Host().AmongFirefighters(ClassType.Dancer, dancers);
            // Setting MaxPlayers to the same count as the minimum keeps the roll to exactly that
            // many Dancers. With dancers 2, only Host and Alice are Dancers.
            ModConfig.Dancer.MaxPlayers.Value = dancers;
            config?.Invoke();
            host.Run(1f);
            return host;
        }

        [Fact]
        public void Cheer_ADancersDanceMakesTheLivingWithinItsRadiusDance()
        {
            using var host = Room();
            Character bob = host["Bob"], carol = host["Carol"];
            // At z 100 Carol is outside the cheer radius, so she must not copy the dance.
            carol.transform.position = new Vector3(0f, 0f, 100f);
            bob.data.isClimbing = true;

            Emote(host["Host"], Dance);

            Assert.Equal(Dance, host["Alice"].refs.animations.lastEmote);
            Assert.Equal(Dance, bob.refs.animations.lastEmote);
            // Being made to dance also clears Bob's climbing state.
            Assert.False(bob.data.isClimbing);
            Assert.Null(carol.refs.animations.lastEmote);
        }

        [Fact]
        public void Cheer_BetweenTwoDancersGoesOneWay_AndSkipsTheDeadAndOtherEmotes()
        {
            using var host = Room(dancers: 2);
            Character bob = host["Bob"], carol = host["Carol"];
            carol.photonView.RPC("RPCA_Die", RpcTarget.All);

            Emote(host["Host"], "A_Scout_Emote_Shrug");
            Assert.Null(bob.refs.animations.lastEmote);

            Emote(host["Host"], Dance);
            Assert.Equal(Dance, host["Alice"].refs.animations.lastEmote);
            Assert.Equal(Dance, bob.refs.animations.lastEmote);
            Assert.Null(carol.refs.animations.lastEmote);
            // Alice dances only because of the Host's cheer, and her copied dance does not cheer
            // back. So exactly one cheer log line appears, and it is the Host's.
            Assert.Single(host.Log, l => l.Contains("全场欢呼：Host 跳舞"));
            Assert.DoesNotContain(host.Log, l => l.Contains("全场欢呼：Alice 跳舞"));
        }

        [Fact]
        public void Youth_ADanceNearADancerGivesBothStamina_OncePerCooldown_AndNothingOutOfRange()
        {
            using var host = Room();
            Character dancer = host["Host"], alice = host["Alice"], carol = host["Carol"];
            carol.transform.position = new Vector3(0f, 0f, 100f);

            Emote(alice, Dance);
            // The second dance falls inside the cooldown, so both stay at 0.025 instead of
            // reaching 0.05. Bob does not copy, because Alice is not a Dancer.
            Emote(alice, Dance);
            Assert.Equal(0.025f, alice.data.extraStamina, 3);
            Assert.Equal(0.025f, dancer.data.extraStamina, 3);
            Assert.Null(host["Bob"].refs.animations.lastEmote);

            // Waiting 1.1 s ends the cooldown, so the next dance adds another 0.025 to each,
            // reaching 0.05. Carol's distant dance adds nothing to her or to the Dancer.
            host.Run(1.1f);
            Emote(alice, Dance);
            Emote(carol, Dance);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
            Assert.Equal(0.05f, dancer.data.extraStamina, 3);
            Assert.Equal(0f, carol.data.extraStamina, 3);
        }

        [Fact]
        public void Frenzy_WarnsTenSecondsAhead_ThenForcesABackflip()
        {
            using var host = Room(config: () => ModConfig.Dancer.FrenzyIntervalSeconds.Value = 20f);
            Character dancer = host["Host"];

            // With a 20 s interval, the warning is still absent 9.5 s in and shown by 10.5 s,
            // about ten seconds before the 20 s mark. No emote has been forced yet.
            host.Run(8.5f);
            Assert.DoesNotContain("Forced backflip incoming", host.Screen);
            host.Run(1f);
            Assert.Contains("Forced backflip incoming", host.Screen);
            Assert.Null(dancer.refs.animations.lastEmote);

            // Ten more seconds pass the 20 s mark, and the Dancer is forced into the backflip.
            host.Run(10f);
            Assert.Equal("A_Scout_Emote_BackFlip", dancer.refs.animations.lastEmote);
        }
    }
}
