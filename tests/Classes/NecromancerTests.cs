/*
 * Tests for the Necromancer class. The Room helper first lets every scout roll a class with no
 * start curse, with all four Necromancer timers at 0. Only after that first run does it switch the
 * class on and force it onto Alice, so each test controls on its own when the timers fire. The
 * tests cover the start books and their overflow at a lit campfire, curse and stamina from deaths
 * and revives, the skeleton-count and aura ticks, and the Pandora's box swap on pickup.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class NecromancerTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Necromancer with her timers off.</summary>
        private static Host Room(params string[] nickNames)
        {
            var host = new Host(nickNames).Quiet();
            // An interval of 0 keeps each timer from firing; the tests set it above 0 only when
            // they want a tick.
            ModConfig.Necromancer.SkeletonStaminaIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.SkeletonCurseIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.AuraIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.AuraSkeletonInvincibleIntervalSeconds.Value = 0f;
            host.Run(1f);
            ModConfig.Necromancer.Enabled.Value = true;
            // The class is forced onto Alice after the first run so that her start curse and items
            // from the roll do not apply.
            host.Ledger.ForceAssign(host["Alice"], ClassType.Necromancer);
            return host;
        }

        [Fact]
        public void Necromancer_StartsCursed_WithBooksOfBonesEachLevel_AtHerFeetWhenHerSlotsAreFull()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Necromancer);
            ModConfig.Necromancer.InitCurseAmount.Value = 0.3f;
            // With 2 books per level and three slots, the first level leaves one slot empty.
            ModConfig.Necromancer.BookCount.Value = 2;

            host.Run(1f);
            Character necromancer = host["Host"];
            Assert.Equal(ClassType.Necromancer, host.Manager.GetClassOf(necromancer));
            Assert.Equal(0.3f, Status(necromancer, Curse), 3);
            // 2 books fill two of the three slots, and the third slot stays empty.
            Assert.Equal(new[] { "BookOfBones", "BookOfBones", "(empty)" }, Slots(necromancer));

            host.Run(8f);
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(1f);
            // The second pair of books fills the free slot, and the book that no longer fits lands
            // within 1 unit of her.
            Assert.Equal(new[] { "BookOfBones", "BookOfBones", "BookOfBones" }, Slots(necromancer));
            // Single fails if there is no unheld book, or more than one.
            Item atFeet = Object.FindObjectsOfType<Item>().Single(i => i.GetName() == "BookOfBones" && i.holderCharacter == null);
            Assert.True(Vector3.Distance(atFeet.transform.position, necromancer.Center) < 1f);
        }

        [Fact]
        public void Undead_EachDeathEasesHerCurseAndGivesStamina_EachReviveCursesHer_ButTheFirstHumanReviveIsFree()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            ModConfig.Necromancer.DeathCurseReduce.Value = 0.05f;
            ModConfig.Necromancer.DeathExtraStamina.Value = 0.2f;
            ModConfig.Necromancer.ReviveHumanCurse.Value = 0.1f;
            ModConfig.Necromancer.ReviveSkeletonCurse.Value = -0.2f;
            // Her curse starts at 0.5 so that both the drops and the rises can be read off it.
            alice.refs.afflictions.AddStatus(Curse, 0.5f);

            bob.RPCA_Die();
            host.Run(1f);
            // Bob's death lowers her curse by 0.05, from 0.5 to 0.45, and adds 0.2 stamina.
            Assert.Equal(0.45f, Status(alice, Curse), 3);
            Assert.Equal(0.2f, alice.data.extraStamina, 3);
            bob.ReviveCharacter(false);
            host.Run(1f);
            // The first human revive costs her nothing, so her curse stays at 0.45.
            Assert.Equal(0.45f, Status(alice, Curse), 3);

            bob.RPCA_Die();
            host.Run(1f);
            bob.ReviveCharacter(false);
            host.Run(1f);
            // The second death takes her curse to 0.40, and this paid revive adds 0.1, bringing it
            // back to 0.5; stamina is now 0.4.
            Assert.Equal(0.5f, Status(alice, Curse), 3);
            Assert.Equal(0.4f, alice.data.extraStamina, 3);

            // A skeleton revive is never free, and leaves the free human revive unused.
            carol.RPCA_Die();
            host.Run(1f);
            carol.ReviveCharacter(false);
            carol.data.SetSkeleton(true);
            host.Run(1f);
            // Carol's death takes the curse from 0.5 to 0.45. Because she turns skeleton within
            // the same run, the revive counts once, as a skeleton revive: 0.45 - 0.2 = 0.25, with
            // no human cost added.
            Assert.Equal(0.25f, Status(alice, Curse), 3);
        }

        [Fact]
        public void SkeletonCountAndAura_StrengthenHerAndNearbySkeletons_PoisonNearbyHumansButTheSaint_AndGiveSkeletonsInvincibility()
        {
            using var host = Room("Host", "Alice", "Bob", "Carol", "Dave");
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"], hostScout = host["Host"], dave = host["Dave"];
            alice.refs.afflictions.AddStatus(Curse, 0.5f);
            // Bob and Carol are skeletons, and Carol stands 28 units from Alice, so she counts
            // toward the skeleton total but is outside the aura.
            bob.data.SetSkeleton(true);
            carol.data.SetSkeleton(true);
            carol.transform.position = new Vector3(30f, 0f, 0f);
            // Dave stands 2 units from Alice, inside the 3-unit aura; as the transcendent Saint he
            // is still spared the poison.
            dave.transform.position = new Vector3(2f, 0f, -2f);
            host.Ledger.ForceAssign(dave, ClassType.Saint);
            ModConfig.Saint.TranscendentEnabled.Value = true;
            ModConfig.Necromancer.SkeletonStaminaPer.Value = 0.1f;
            ModConfig.Necromancer.SkeletonCursePer.Value = -0.05f;
            ModConfig.Necromancer.AuraRadius.Value = 3f;
            ModConfig.Necromancer.AuraHumanPoison.Value = 0.05f;
            ModConfig.Necromancer.AuraSkeletonStamina.Value = 0.1f;

            // Alice stands at x 2, Host at 0, Bob at 4; every timer fires once.
            ModConfig.Necromancer.SkeletonStaminaIntervalSeconds.Value = 0.01f;
            ModConfig.Necromancer.SkeletonCurseIntervalSeconds.Value = 0.01f;
            ModConfig.Necromancer.AuraIntervalSeconds.Value = 0.01f;
            ModConfig.Necromancer.AuraSkeletonInvincibleIntervalSeconds.Value = 0.01f;
            // A 0.01-second run with 0.01-second intervals lets each timer fire once. Setting the
            // intervals back to 0 right after stops any further ticks during the 0.1-second run.
            host.Run(0.01f);
            ModConfig.Necromancer.SkeletonStaminaIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.SkeletonCurseIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.AuraIntervalSeconds.Value = 0f;
            ModConfig.Necromancer.AuraSkeletonInvincibleIntervalSeconds.Value = 0f;
            host.Run(0.1f);

            // Two skeletons at 0.1 each give her 0.2 stamina, and at -0.05 each they take her
            // curse from 0.5 to 0.4.
            Assert.Equal(0.2f, alice.data.extraStamina, 3);
            Assert.Equal(0.4f, Status(alice, Curse), 3);
            // Bob is a skeleton 2 units away, so the aura gives him 0.1 stamina and Fortified but
            // no poison.
            Assert.Equal(0.1f, bob.data.extraStamina, 3);
            Assert.True(bob.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Fortified, out _));
            Assert.Equal(0f, Status(bob, Poison));
            // Host is a human 2 units away, so he takes 0.05 poison and is not Fortified.
            Assert.Equal(0.05f, Status(hostScout, Poison), 3);
            Assert.Equal(0f, Status(dave, Poison));
            Assert.False(hostScout.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Fortified, out _));
            // Carol is outside the radius, so the aura gives her nothing even though she is a
            // skeleton.
            Assert.Equal(0f, carol.data.extraStamina);
            Assert.False(carol.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Fortified, out _));
            Assert.Equal(0f, Status(alice, Poison));
        }

        [Fact]
        public void Pickup_TurnsTheNecromancersPandorasBoxIntoABookOfBones_WhileSwitchedOn()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            ModConfig.Necromancer.PandoraBoxToBookOfBones.Value = true;

            // Only Alice's box is swapped for a book. The Compass is left as it is, and Bob is not
            // a Necromancer, so his box stays a box.
            host.Spawn("PandorasBox", alice).RequestPickup(alice.photonView);
            host.Spawn("Compass", alice).RequestPickup(alice.photonView);
            host.Spawn("PandorasBox", bob).RequestPickup(bob.photonView);
            ModConfig.Necromancer.PandoraBoxToBookOfBones.Value = false;
            // With the switch off, a box she picks up stays a box.
            host.Spawn("PandorasBox", alice).RequestPickup(alice.photonView);

            Assert.Equal(new[] { "BookOfBones", "Compass", "PandorasBox" }, Slots(alice));
            Assert.Equal(new[] { "PandorasBox", "(empty)", "(empty)" }, Slots(bob));
        }
    }
}
