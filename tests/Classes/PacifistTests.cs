/*
 * Tests for the Pacifist class, in a room where every scout rolls it. Alice faces +z with Bob just
 * ahead and Carol 100 units away. Reach sends the start-reaching RPC the way a right-click does,
 * and Reaching reads the grab state back. The tests check that a reach turns into a kick that
 * knocks over whoever stands in front, that kicks have a cooldown and misses have a cost, and that
 * the reach stays plain for other classes or while the class is off.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class PacifistTests
    {
        /// <summary>The character starts reaching out to grab, as a right-click sends it to the room.</summary>
        private static void Reach(Character c) => c.photonView.RPC("RPCA_StartReaching", RpcTarget.All);

        private static bool Reaching(Character c) => c.GetComponent<CharacterGrabbing>().isReaching;

        /// <summary>Everyone is a Pacifist; Alice (facing +z) has Bob right in front of her and Carol far off.</summary>
        private static Host Room()
        {
            var host = new Host();
            host.OnlyClasses(ClassType.Pacifist);
            Host.Group<int>(ClassType.Pacifist, "MaxPlayers").Value = 0;
            host.Run(1f);
            // Bob is put 1 unit ahead and 0.3 to the side of Alice's center, so he is in front of
            // her but not dead ahead.
            host["Bob"].transform.position = host["Alice"].Center + new Vector3(0.3f, 0f, 1f);
            host["Carol"].transform.position = new Vector3(100f, 0f, 0f);
            return host;
        }

        [Fact]
        public void Pacifist_StartsCursed_AndReachingKicksThePlayerInFrontOver()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            Assert.Equal(0.2f, Status(alice, Curse), 3);

            Reach(alice);
            host.Run(0.1f);

            // The kick ends the reach at once, knocks Bob over for more than 0.8 seconds, and
            // gives Alice 0.05 stamina.
            Assert.False(Reaching(alice));
            Assert.True(bob.data.fallSeconds > 0.8f);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
            Assert.Contains("Pacifism?: Alice kicked a player", host.Screen);
        }

        [Fact]
        public void Pacifist_KickHasACooldown_MissesCostStaminaAndDrowsiness_AndTheDeadOrThoseBehindAreNotHit()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            alice.data.extraStamina = 0.5f;

            Reach(alice);
            host.Run(0.5f);
            // Half a second after the kick, the cooldown turns this into a plain reach. Stamina
            // stays at 0.5 + 0.05 = 0.55.
            Reach(alice);
            Assert.True(Reaching(alice));
            Assert.Equal(0.55f, alice.data.extraStamina, 3);

            // Bob now stands behind her, so a kick one second after the first one misses.
            bob.transform.position = alice.Center + new Vector3(0f, 0f, -1f);
            host.Run(0.5f);
            Reach(alice);
            host.Run(0.1f);
            // The miss costs 0.05, taking stamina from 0.55 to 0.5, and adds 0.2 drowsiness.
            Assert.Equal(0.5f, alice.data.extraStamina, 3);
            Assert.Equal(0.2f, Status(alice, Drowsy), 3);
            Assert.Contains("Pacifism?: Alice missed the kick", host.Screen);

            bob.transform.position = alice.Center + new Vector3(0f, 0f, 1f);
            // A dead Bob in front is not hit: his fall time stays at 0. The reach is still a miss
            // and costs another 0.05, leaving 0.45.
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            bob.data.fallSeconds = 0f;
            Reach(alice);
            // No run comes between the reach and these asserts, so the kick or miss is handled
            // during the RPC itself.
            Assert.Equal(0f, bob.data.fallSeconds, 3);
            Assert.Equal(0.45f, alice.data.extraStamina, 3);
        }

        [Fact]
        public void Reaching_IsAPlainReach_WhenThePacifistIsDisabled_OrForAnotherClass()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            // Under another class the reach stays a reach.
            host.Ledger.ForceAssign(alice, ClassType.Explorer);
            Reach(alice);
            Assert.True(Reaching(alice));

            host.Ledger.ForceAssign(alice, ClassType.Pacifist);
            ModConfig.Pacifist.Enabled.Value = false;
            // The run after forcing the class back, with the class off, comes before the reach, so
            // the switch has taken effect when Alice reaches.
            host.Run(1f);
            Reach(alice);
            Assert.True(Reaching(alice));
            Assert.Equal(0f, bob.data.fallSeconds, 3);
        }
    }
}
