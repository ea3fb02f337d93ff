/*
 * Tests the Gunner's item supply. It gets a cannon at the start, on a timer and on each new level,
 * and dynamite only when its Injury rises. With full slots, the dynamite goes to the temporary
 * slot and into the hand. Both tests make every player a Gunner, so Alice is one. Each test then
 * changes her Injury and reads her slot names.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class GunnerTests
    {
        [Fact]
        public void Gunner_GetsACannonEachLevelAndOverTime_AndDynamiteWhenHurt()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Gunner);
            Host.Group<int>(ClassType.Gunner, "MaxPlayers").Value = 0;
            ModConfig.Gunner.CannonIntervalSeconds.Value = 3f;
            host.Run(1f);
            Character alice = host["Alice"];
            Assert.Equal(new[] { "ScoutCannonItem", "(empty)", "(empty)" }, Slots(alice));

            // At 3.5 s, the 3 s timer has added a second cannon.
            host.Run(2.5f);
            Assert.Equal(new[] { "ScoutCannonItem", "ScoutCannonItem", "(empty)" }, Slots(alice));

            // A rise to 0.2 Injury puts Dynamite in the third slot.
            alice.refs.afflictions.SetStatus(Injury, 0.2f);
            host.Run(1f);
            Assert.Equal("Dynamite", Slots(alice)[2]);

            foreach (ItemSlot slot in alice.player.itemSlots) slot.EmptyOut();
            host.Run(8f);
            // With every slot emptied, lighting a campfire marks a new level, and a cannon comes
            // back.
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(1f);
            Assert.Contains("ScoutCannonItem", Slots(alice));
        }

        [Fact]
        public void Misfire_OnlyOnARise_AndWithFullSlotsTheDynamiteGoesIntoTheHand()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Gunner);
            Host.Group<int>(ClassType.Gunner, "MaxPlayers").Value = 0;
            // A 0 interval switches the cannon timer off, so only the starting cannon is present.
            ModConfig.Gunner.CannonIntervalSeconds.Value = 0f;
            host.Run(1f);
            Character alice = host["Alice"];
            alice.refs.afflictions.SetStatus(Injury, 0.3f);
            host.Run(1f);
            // Falling from 0.3 to 0.1 adds no dynamite. Only the first rise did.
            alice.refs.afflictions.SetStatus(Injury, 0.1f);
            host.Run(1f);
            Assert.Equal(new[] { "ScoutCannonItem", "Dynamite", "(empty)" }, Slots(alice));

            alice.refs.afflictions.SetStatus(Injury, 0.2f);
            host.Run(1f);
            // The rise to 0.2 fills the last slot. The rise to 0.3 then finds every slot full, so
            // the dynamite goes to tempFullSlot and into her hand.
            alice.refs.afflictions.SetStatus(Injury, 0.3f);
            host.Run(1f);
            Assert.Equal("Dynamite", alice.player.tempFullSlot.ToString());
            Assert.Equal("Dynamite", alice.data.currentItem?.GetName());
        }
    }
}
