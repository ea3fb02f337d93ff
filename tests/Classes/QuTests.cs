/*
 * Checks the Qu class in a simulated room: picked-up scraps turned into lost hunger, worms that
 * curse or spore, climbing cut short, a worm left on death, the blockchain conversion round and
 * the ManyQu stamina stack. Each test builds its room through Room, which makes the named players
 * Qu. It then changes ModConfig values and advances game time with host.Run before checking
 * statuses, slots and the on-screen log. The precision argument 3 compares floats rounded to three
 * decimals, which absorbs drift in summed statuses.
 */
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class QuTests
    {
        /// <summary>The named players are Qu from the start; everyone else rolls a Pacifist without a start curse.</summary>
        private static Host Room(params string[] qu)
        {
            var host = new Host().Quiet(ClassType.Qu);
            Host.Group<int>(ClassType.Qu, "MaxPlayers").Value = qu.Length;
            foreach (string name in qu) host.Ledger.ForceAssign(host[name], ClassType.Qu);
            return host;
        }

        [Fact]
        public void Qu_DecomposesPickedUpScraps_ForHunger_AndEveryNthGivesAWorm()
        {
            using var host = Room("Alice");
            // With a trigger count of 2, the first decomposed scrap (the page) yields nothing and
            // the second (the peel) yields a worm.
            ModConfig.Qu.ManyQuTriggerCount.Value = 2;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            alice.refs.afflictions.SetStatus(Hunger, 0.5f);

            host.Pick(alice, "GuidebookPage");
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(alice));
            // Hunger drops from 0.5 to 0.45, so one decomposed scrap takes 0.05 off, and the page
            // never reaches a slot.
            Assert.Equal(0.45f, Status(alice, Hunger), 3);

            // The peel is the second scrap: it takes hunger to 0.4 and leaves an EarlyWorm in the
            // first slot. The Compass is not a scrap and is kept as picked.
            host.Pick(alice, "Berrynana Peel Yellow");
            host.Pick(alice, "Compass");
            host.Pick(bob, "Berrynana Peel Yellow");
            Assert.Equal(new[] { "EarlyWorm", "Compass", "(empty)" }, Slots(alice));
            Assert.Equal(0.4f, Status(alice, Hunger), 3);
            // Bob is not Qu, so his peel stays an ordinary item.
            Assert.Equal("Berrynana Peel Yellow", Slots(bob)[0]);
        }

        [Fact]
        public void AWormCursesTheQuWhoEatsIt_AndSporesTheOneAQuFeedsItTo()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"], alice = host["Alice"];

            Item worm = host.Pick(me, "EarlyWorm");
            // Consume with the Qu's own view id means the Qu eats the worm itself, which gives 0.1
            // Curse and no Spores.
            worm.Consume(me.photonView.ViewID);
            Assert.Equal(0.1f, Status(me, Curse), 3);
            Assert.Equal(0f, Status(me, Spores));

            // FinishCastSecondary feeds the worm to another character instead. Alice gets 0.15
            // Spores and no Curse, and the feeder's Curse stays at the 0.1 from the first worm.
            host.Pick(me, "EarlyWorm").FinishCastSecondary();
            Assert.Equal(0.15f, Status(alice, Spores), 3);
            Assert.Equal(0f, Status(alice, Curse));
            Assert.Equal(0.1f, Status(me, Curse), 3);
        }

        [Fact]
        public void Climbing_IsCutAfterTheInterval_ButNotOnARope_AndADyingQuLeavesACookedWorm()
        {
            using var host = Room("Alice");
            host.Run(1f);
            Character alice = host["Alice"];

            alice.data.isClimbing = true;
            // The climb is still on at 0.4 s and cut by 0.6 s, so the interval ends between the
            // two.
            host.Run(0.4f);
            Assert.True(alice.data.isClimbing);
            host.Run(0.2f);
            Assert.False(alice.data.isClimbing);

            // Rope climbing is exempt: a full second later the flag is still set.
            alice.data.isRopeClimbing = true;
            host.Run(1f);
            Assert.True(alice.data.isRopeClimbing);

            alice.RPCA_Die();
            host.Run(1f);
            // Single fails if the death left no worm or more than one. The one worm must be cooked
            // once and lie within 1 unit of Alice's centre.
            Item worm = Object.FindObjectsOfType<Item>().Single(i => i.GetName() == "EarlyWorm");
            Assert.Equal(1, worm.GetData<IntItemData>(DataEntryKey.CookedAmount).Value);
            Assert.True(Vector3.Distance(alice.Center, worm.transform.position) < 1f);
        }

        [Fact]
        public void Blockchain_ConvertsTheSporedNearby_SporesTheRest_SparesTheSaint_AndRewardsEveryQuAWorm()
        {
            using var host = Room("Alice");
            ModConfig.Qu.BlockchainInterval.Value = 2f;
            // The Host is made a Saint so the test can show that a Saint is neither converted nor
            // cleared of spores.
            host.Ledger.ForceAssign(host["Host"], ClassType.Saint);
            host.Run(1f);
            Character me = host["Host"], alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // Three characters start at 0.6 Spores: the Qu (Alice), a Pacifist (Bob) and the Saint
            // (Host). Carol starts with none.
            foreach (Character c in new[] { me, alice, bob }) c.refs.afflictions.SetStatus(Spores, 0.6f);

            // After 2.5 s of play in all, one round at the 2 s interval is expected to have run.
            host.Run(1.5f);

            // In that round the existing Qu's spores are cleared and spored Bob becomes Qu, with a
            // log line naming his old and new class. The Saint keeps both its class and its 0.6
            // Spores, unspored Carol gains 0.025, and each Qu, old and new, gets a worm.
            Assert.Equal(0f, Status(alice, Spores));
            Assert.Equal(ClassType.Qu, host.Manager.GetClassOf(bob));
            Assert.Contains("Bob blockchain: Pacifist → Qu", host.Screen);
            Assert.Equal(ClassType.Saint, host.Manager.GetClassOf(me));
            Assert.Equal(0.6f, Status(me, Spores), 3);
            Assert.Equal(0.025f, Status(carol, Spores), 3);
            Assert.Equal("EarlyWorm", Slots(alice)[0]);
            Assert.Equal("EarlyWorm", Slots(bob)[0]);
        }

        [Fact]
        public void ManyQu_StacksWormsAndNearbyQuUpToTheCap_AndThreeWormsGiveASprint()
        {
            // Both Alice and Bob are Qu here, so each counts the other as a nearby Qu.
            using var host = Room("Alice", "Bob");
            ModConfig.Qu.ManyQuInterval.Value = 2f;
            ModConfig.Qu.ManyQuMaxStacks.Value = 3;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            for (int i = 0; i < 3; i++) host.Pick(alice, "EarlyWorm");

            host.Run(1.5f);

            // At 0.025 a stack, Alice has 3 worms plus 1 nearby Qu, which is 4 stacks capped at 3,
            // giving 0.075. Bob has 0 worms plus 1 nearby Qu, giving 0.025. Only Alice, holding
            // three worms, gets the FasterBoi sprint.
            Assert.Equal(0.075f, alice.data.extraStamina, 3);
            Assert.Equal(0.025f, bob.data.extraStamina, 3);
            Assert.True(alice.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
            Assert.False(bob.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _));
        }
    }
}
