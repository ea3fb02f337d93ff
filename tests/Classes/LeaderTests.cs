/*
 * Exercises the Leader class in a Host room of Host, Alice, Bob and Carol. It covers her start
 * afflictions, the Inspire tick and its drowsiness clear, the statue's curse and petrify by the
 * dead, the divine gift, and the morale penalty when she dies. Room parks both Inspire timers at
 * 1000 s, so a test fires one tick by lowering an interval to 1 s for a short run and then raising
 * it again. UseStatue brings about the statue's effects through a RespawnChest's SpawnItems.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class LeaderTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Leader with her timers far off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            // Set before the first run so no Inspire tick fires while the room settles; tests
            // lower them only for a measured window.
            ModConfig.Leader.InspireIntervalSeconds.Value = 1000f;
            ModConfig.Leader.InspireDrowsyIntervalSeconds.Value = 1000f;
            host.Run(1f);
            // Enabled only after the roll, so the ForceAssign below is what makes Alice the one
            // Leader whose abilities the tests measure.
            ModConfig.Leader.Enabled.Value = true;
            host.Ledger.ForceAssign(host["Alice"], ClassType.Leader);
            return host;
        }

        private static void UseStatue(Host host)
        {
            // The chest is a networked room object at the origin, and SpawnItems gets one new
            // empty spot; the 0.1 s run lets the statue's effects land before the asserts.
            var chest = PhotonNetwork.InstantiateRoomObject("RespawnChest", Vector3.zero, Quaternion.identity).GetComponent<RespawnChest>();
            chest.SpawnItems(new List<Transform> { new GameObject("Spot").transform });
            host.Run(0.1f);
        }

        [Fact]
        public void Leader_StartsWithCursePetrifyAndExtraStamina()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Leader);
            ModConfig.Leader.InitCurseAmount.Value = 0.2f;
            ModConfig.Leader.InitPetrifyAmount.Value = 0.3f;
            ModConfig.Leader.InitExtraStamina.Value = 0.4f;

            host.Run(1f);
            Character leader = host["Host"];
            Assert.Equal(ClassType.Leader, host.Manager.GetClassOf(leader));
            Assert.Equal(0.2f, Status(leader, Curse), 3);
            // InitPetrifyAmount 0.3 reads back as petrifyAmount 30: the config holds a fraction,
            // while petrify is kept as a whole number 100 times larger.
            Assert.Equal(30, leader.data.petrifyAmount);
            Assert.Equal(0.4f, leader.data.extraStamina, 3);
            Assert.Equal(0f, Status(host["Alice"], Curse));
        }

        [Fact]
        public void Inspire_AndItsDrowsinessClear_ReachEveryoneInTheirRadius_TheLeaderToo()
        {
            using var host = Room();
            ModConfig.Leader.InspireRadius.Value = 3f;
            ModConfig.Leader.InspireExtraStamina.Value = 0.1f;
            ModConfig.Leader.InspireHungerAmount.Value = 0.1f;
            ModConfig.Leader.InspireHealAmount.Value = 0.05f;
            ModConfig.Leader.InspireDrowsyRadius.Value = 5f;
            ModConfig.Leader.InspireDrowsyClearAmount.Value = 0.1f;
            foreach (Character c in Character.AllCharacters)
            {
                c.refs.afflictions.AddStatus(Hunger, 0.3f);
                c.refs.afflictions.AddStatus(Injury, 0.2f);
                c.refs.afflictions.AddStatus(Drowsy, 0.3f);
            }

            // Alice stands at x 2, Bob at 4, Carol at 6.
            ModConfig.Leader.InspireIntervalSeconds.Value = 1f;
            ModConfig.Leader.InspireDrowsyIntervalSeconds.Value = 1f;
            host.Run(0.1f);
            ModConfig.Leader.InspireIntervalSeconds.Value = 1000f;
            ModConfig.Leader.InspireDrowsyIntervalSeconds.Value = 1000f;
            host.Run(2f);

            // Alice is the centre and Bob is 2 away, inside the 3-unit Inspire radius: stamina 0
            // to 0.1, hunger 0.3 − 0.1 = 0.2, injury 0.2 − 0.05 = 0.15, drowsy 0.3 − 0.1 = 0.2.
            foreach (Character c in new[] { host["Alice"], host["Bob"] })
            {
                Assert.Equal(0.1f, c.data.extraStamina, 3);
                Assert.Equal(0.2f, Status(c, Hunger), 3);
                Assert.Equal(0.15f, Status(c, Injury), 3);
                Assert.Equal(0.2f, Status(c, Drowsy), 3);
            }
            // Carol is 4 away, outside Inspire's 3 but inside the 5-unit drowsy radius, so only
            // her drowsiness falls, from 0.3 to 0.2.
            Character carol = host["Carol"];
            Assert.Equal(0f, carol.data.extraStamina);
            Assert.Equal(0.3f, Status(carol, Hunger), 3);
            Assert.Equal(0.2f, Status(carol, Drowsy), 3);
        }

        [Fact]
        public void Statue_CursesAndPetrifiesTheLeaderByTheDead_AndEasesItByTheLiving()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Leader.CursePerDeath.Value = 0.1f;
            ModConfig.Leader.PetrifyPerDeath.Value = 0.1f;
            ModConfig.Leader.CurseReducePerAlive.Value = 0.025f;
            // With the Leader left out of the living count, Host is the only one easing the curse
            // in the first use.
            ModConfig.Leader.CurseReduceIncludeLeader.Value = false;
            ModConfig.Leader.DivineExtraMystical.Value = 1;
            host["Bob"].RPCA_Die();
            host["Carol"].refs.afflictions.AddStatus(Injury, 1f);

            // Two dead or down, one other alive: curse 2 × 0.1 − 1 × 0.025, petrify 2 × 0.1, and no divine item.
            UseStatue(host);
            Assert.Equal(0.175f, Status(alice, Curse), 3);
            Assert.Equal(20, alice.data.petrifyAmount);
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(alice));

            // The Leader counted among the living: with everyone dead she eases only her own share.
            ModConfig.Leader.CurseReduceIncludeLeader.Value = true;
            // Host and Carol now die as well, which makes three dead (Bob, Host, Carol) with Alice
            // the only one living.
            host["Host"].RPCA_Die();
            host["Carol"].RPCA_Die();
            UseStatue(host);
            // The second use stacks on the first: curse gains 3 × 0.1 and loses the Leader's own
            // 0.025, and petrify goes from 20 by 30 to 50.
            Assert.Equal(0.175f + 0.3f - 0.025f, Status(alice, Curse), 3);
            Assert.Equal(50, alice.data.petrifyAmount);
        }

        [Fact]
        public void DivineGift_WithEveryoneAlive_GivesTheLeaderMysticalItems_ThenFixesTheRestByTheCampfire()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Leader.CursePerDeath.Value = 0f;
            ModConfig.Leader.CurseReducePerAlive.Value = 0f;
            ModConfig.Leader.DivineExtraMystical.Value = 2;
            ModConfig.Leader.DivineItemPool.Value = "BookOfBones";
            ItemDatabase.TryGetItem("Compass", out Item compass);
            // Two compasses fill the first two slots, so only one slot is free for the two
            // mystical items.
            alice.player.itemSlots[0].SetItem(compass, null);
            alice.player.itemSlots[1].SetItem(compass, null);
            Vector3 fire = new Vector3(50f, 0f, 0f);
            PhotonNetwork.InstantiateRoomObject("Campfire", fire, Quaternion.identity);

            UseStatue(host);

            Assert.Equal("BookOfBones", Slots(alice)[2]);
            Item fixedBook = Object.FindObjectsOfType<Item>().Single(i => i.GetName() == "BookOfBones" && i.kinematic);
            // The second book sits 1.9 to 2.1 units from the campfire at x 50, far from Alice at x
            // 2, so the overflow is placed by the fire and held kinematic.
            Assert.InRange(Vector3.Distance(fixedBook.transform.position, fire), 1.9f, 2.1f);
            Assert.Equal(0f, Status(alice, Curse));
        }

        [Fact]
        public void Morale_TheLeadersDeathPenalisesTheLiving_HerRevivalTakesBackOnlyThePenalty_AndSheInheritsHerCappedStatuses()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            ModConfig.Leader.MoraleCurseAmount.Value = 0.1f;
            ModConfig.Leader.MoraleExtraStamina.Value = 0.3f;
            ModConfig.Leader.MoralePetrifyAmount.Value = 0.1f;
            ModConfig.Leader.RevivePetrifyCap.Value = 40;
            // Distinct starting values let the asserts tell the penalty from what each player had:
            // Alice 0.3 curse and petrify 60, Bob 0.2, Carol 0.3, Host none.
            alice.refs.afflictions.AddStatus(Curse, 0.3f);
            alice.data.SetPetrify(60);
            bob.refs.afflictions.AddStatus(Curse, 0.2f);
            carol.refs.afflictions.AddStatus(Curse, 0.3f);

            alice.RPCA_Die();
            host.Run(1f);
            foreach (Character c in new[] { host["Host"], bob, carol })
            {
                // Each gains exactly the 0.1: Host 0 to 0.1, Bob 0.2 to 0.3, Carol 0.3 to 0.4; the
                // 0.1 petrify reads as 10.
                Assert.Equal(c == bob ? 0.3f : c == carol ? 0.4f : 0.1f, Status(c, Curse), 3);
                Assert.Equal(10, c.data.petrifyAmount);
                Assert.Equal(0.3f, c.data.extraStamina, 3);
                Assert.True(c.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
            }

            // Curse below what Bob had before the penalty is not the penalty's: it stays.
            bob.refs.afflictions.SubtractStatus(Curse, 0.25f);
            alice.ReviveCharacter(false);
            host.Run(2f);
            Assert.Equal(0f, Status(host["Host"], Curse));
            Assert.Equal(0.05f, Status(bob, Curse), 3);
            // What is owed comes back whole though 0.4f - 0.3f is a little under 0.1f, and the revert is done.
            Assert.Equal(0.3f, Status(carol, Curse), 3);
            Assert.Contains(host.Log, l => l.Contains("士气回退完成：Carol"));
            Assert.Equal(0, bob.data.petrifyAmount);
            Assert.Equal(0.3f, Status(alice, Curse), 3);
            // Alice keeps her own 0.3 curse through death and revival, but her 60 petrify is cut
            // to the cap of 40.
            Assert.Equal(40, alice.data.petrifyAmount);
        }
    }
}
