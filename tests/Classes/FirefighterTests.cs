/*
 * Tests the Firefighter class. A downed player draws a warp after a delay, and the Firefighter is
 * Fortified on arrival. Carrying gives a sprint and stamina and heals both characters on a timer.
 * A human death petrifies the Firefighter, once per cooldown. Down and Carry are shortcuts: Down
 * drives Injury to 1, and Carry starts a carry through the same RPC the game uses. Room lets
 * everyone roll Pacifist first, then makes Alice the Firefighter and gives the new class half a
 * second of updates before any test acts.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class FirefighterTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Firefighter.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Firefighter);
            host.Run(0.5f);
            return host;
        }

        /// <summary>
        /// Injury at 1 downs the character, which is what starts a rescue.
        /// </summary>
        private static void Down(Character c) => c.refs.afflictions.SetStatus(Injury, 1f);

        /// <summary>
        /// Sends RPCA_StartCarry to every client with the carried character's view, so the carry
        /// begins everywhere at once.
        /// </summary>
        private static void Carry(Character carrier, Character carried) =>
            carrier.photonView.RPC("RPCA_StartCarry", RpcTarget.All, carried.photonView);

        [Fact]
        public void Firefighter_WarpsToADownedPlayerAfterTheDelay_Invincible_AndCarryingThemPays()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            bob.transform.position = new Vector3(50f, 0f, 0f);

            Down(bob);
            // 2.5 s after the downing, Alice has not moved. By 3.5 s she has warped to Bob's
            // center and is Fortified.
            host.Run(2.5f);
            Assert.NotEqual(bob.Center, alice.Center);
            host.Run(1f);
            Assert.Equal(bob.Center, alice.Center);
            Assert.True(Has(alice, Affliction.AfflictionType.Fortified));

            Carry(alice, bob);
            // Within half a second of carrying Bob, Alice gains a sprint and 0.5 extra stamina.
            host.Run(0.5f);
            Assert.True(Has(alice, Affliction.AfflictionType.FasterBoi));
            Assert.Equal(0.5f, alice.data.extraStamina, 3);
        }

        [Fact]
        public void Rescue_HasACooldown_AndIsDroppedWhenTheTargetGetsUpOrTheFirefighterIsCarrying()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            Vector3 start = alice.Center;
            bob.transform.position = new Vector3(50f, 0f, 0f);
            carol.transform.position = new Vector3(-50f, 0f, 0f);

            Down(bob);
            host.Run(1f);
            // Bob gets up before the warp, which drops his rescue.
            bob.refs.afflictions.SetStatus(Injury, 0f);
            Down(carol);
            // Carol was downed while the rescue cooldown was running, so four seconds later Alice
            // is still at her start.
            host.Run(4f);
            Assert.Equal(start, alice.Center);

            carol.refs.afflictions.SetStatus(Injury, 0f);
            host.Run(6f);
            // Six more seconds pass the cooldown, but Alice is now carrying the Host. Bob's
            // downing therefore draws no warp either.
            Carry(alice, host["Host"]);
            Down(bob);
            host.Run(4f);
            Assert.Equal(start, alice.Center);
        }

        [Fact]
        public void Firefighter_CarryingHealsBoth_AndAHumanDeathPetrifiesOncePerCooldown()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            ModConfig.Firefighter.WarmIntervalSeconds.Value = 1f;
            alice.refs.afflictions.SetStatus(Injury, 0.5f);
            bob.refs.afflictions.SetStatus(Injury, 0.5f);
            Carry(alice, bob);
            host.Run(0.1f);
            // One warm tick heals each of them by 0.025, from 0.5 to 0.475.
            Assert.Equal(0.475f, Status(alice, Injury), 3);
            Assert.Equal(0.475f, Status(bob, Injury), 3);

            carol.data.isSkeleton = true;
            carol.photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            // A skeleton's death does not count as a human death, so Petrify stays at 0.
            Assert.Equal(0f, Status(alice, Petrify), 3);
            host["Host"].photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            // The Host's death gives 0.15 Petrify. Bob's death one second later falls inside the
            // cooldown and adds nothing.
            Assert.Equal(0.15f, Status(alice, Petrify), 3);
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            Assert.Equal(0.15f, Status(alice, Petrify), 3);
        }
    }
}
