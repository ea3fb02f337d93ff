/*
 * Tests for the Narcissist class, run in a room where every scout rolls it. The helpers drive the
 * class two ways: UseUp empties a Sunscreen bottle through its use counter, and Sunbathe adds the
 * sunscreen affliction directly. The tests check the starting curse and bottles, the stamina and
 * petrify reward for an emptied bottle, the refill at a lit campfire, and the reward's cooldown.
 * The last test also checks that the disabled class does nothing.
 */
using Peak.Afflictions;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class NarcissistTests
    {
        /// <summary>The character sprays the sunscreen of that slot until it is used up.</summary>
        private static void UseUp(Character c, byte slot)
        {
            // The bottle in the slot must be held first, because the loop below reads its use
            // counter through currentItem.
            c.HoldSlot(slot);
            Action_ReduceUses uses = c.data.currentItem.GetComponent<Action_ReduceUses>();
            // Calling the RPC totalUses times brings the counter to its end, which is the only use
            // the class rewards.
            for (int i = 0; i < uses.totalUses; i++) uses.ReduceUsesRPC();
        }

        /// <summary>
        /// This goes round the bottle and adds the 30-second status itself, so the status reward
        /// can be timed apart from the bottle reward.
        /// </summary>
        private static void Sunbathe(Character c) => c.refs.afflictions.AddAffliction(new Affliction_Sunscreen { totalTime = 30f });

        private static Host Room()
        {
            var host = new Host();
            host.OnlyClasses(ClassType.Narcissist);
            // Setting the class cap to 0 before the first run gives everyone this class, as in the
            // Pacifist room.
            Host.Group<int>(ClassType.Narcissist, "MaxPlayers").Value = 0;
            host.Run(1f);
            return host;
        }

        [Fact]
        public void Narcissist_StartsCursed_GetsSunscreensEachLevel_AndABottleUsedUpGivesStaminaAndPetrify()
        {
            using var host = Room();
            Character alice = host["Alice"];
            Assert.Equal(0.1f, Status(alice, Curse), 3);
            Assert.Equal(new[] { "Sunscreen", "Sunscreen", "Sunscreen" }, Slots(alice));

            // Emptying bottle 0 gives 0.3 extra stamina and 0.1 petrify, and leaves that slot
            // empty.
            UseUp(alice, 0);
            host.Run(0.1f);
            Assert.Equal("(empty)", Slots(alice)[0]);
            Assert.Equal(0.3f, alice.data.extraStamina, 3);
            Assert.Equal(0.1f, Status(alice, Petrify), 3);

            host.Run(8f);
            // Lighting a campfire after the wait hands out a fresh set of three bottles.
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(1f);
            Assert.Equal(new[] { "Sunscreen", "Sunscreen", "Sunscreen" }, Slots(alice));
        }

        [Fact]
        public void SunscreenUsedUp_CountsOnceWithinItsGuard_AndOnlyTheLastUseOfASunscreenCounts()
        {
            using var host = Room();
            Character alice = host["Alice"];

            alice.HoldSlot(0);
            // One use out of many is not the last use, so it gives no stamina.
            alice.data.currentItem.GetComponent<Action_ReduceUses>().ReduceUsesRPC();
            Assert.Equal(0f, alice.data.extraStamina, 3);

            UseUp(alice, 1);
            // Bottle 2 is emptied inside the guard started by bottle 1, so the two together still
            // give 0.3 and not 0.6.
            UseUp(alice, 2);
            Assert.Equal(0.3f, alice.data.extraStamina, 3);
            host.Run(2f);
            // Two seconds later the guard has passed, and eating another bottle counts again:
            // stamina goes from 0.3 to 0.6 and petrify from 0.1 to 0.2.
            host.Spawn("Sunscreen", alice).Consume(alice.photonView.ViewID);
            Assert.Equal(0.6f, alice.data.extraStamina, 3);
            Assert.Equal(0.2f, Status(alice, Petrify), 3);
        }

        [Fact]
        public void SunscreenStatus_GivesStaminaOncePerCooldown_AndNothingWhenTheClassIsDisabled()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];

            Sunbathe(alice);
            host.Run(2f);
            // At 2 seconds the cooldown still holds, so this second status gives nothing and
            // stamina stays at 0.2.
            Sunbathe(alice);
            Assert.Equal(0.2f, alice.data.extraStamina, 3);
            host.Run(4f);
            // Six seconds after the first status, the cooldown has passed and stamina rises to
            // 0.4.
            Sunbathe(alice);
            Assert.Equal(0.4f, alice.data.extraStamina, 3);

            ModConfig.Narcissist.Enabled.Value = false;
            // With the class off, neither path moves Bob's stamina or petrify off zero.
            Sunbathe(bob);
            UseUp(bob, 0);
            Assert.Equal(0f, bob.data.extraStamina, 3);
            Assert.Equal(0f, Status(bob, Petrify), 3);
        }
    }
}
