/*
 * Tests the Langwang class: berries handed out on a timer, the different effects of berries and
 * other food, and drowsiness after too long without a berry. It also tests another player becoming
 * a Langwang by eating berries in an unbroken row. Room makes Alice the Langwang but does not run
 * the host, so each test calls Run itself before or while acting.
 */
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class LangwangTests
    {
        /// <summary>Alice is the Langwang from the start, with no berries handed out; everyone else rolls a Pacifist without a start curse.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet(ClassType.Langwang);
            // At most one Langwang is allowed and the berry timer is off, so only Alice is one and
            // her slots start empty.
            Host.Group<int>(ClassType.Langwang, "MaxPlayers").Value = 1;
            ModConfig.Langwang.BerryIntervalSeconds.Value = 0f;
            host.Ledger.ForceAssign(host["Alice"], ClassType.Langwang);
            return host;
        }

        [Fact]
        public void Langwang_GetsBerriesOverTime_AndAGreenOneGivesASprintWithFibrosis()
        {
            using var host = Room();
            ModConfig.Langwang.BerryIntervalSeconds.Value = 5f;
            ModConfig.Langwang.PurpleBerryWeight.Value = 0;
            // One 5 s tick with the purple weight at 0 gives Alice a green berry. Bob, who is not
            // a Langwang, gets none.
            host.Run(5.5f);
            Character alice = host["Alice"];
            Assert.Equal("Kingberry Green", alice.player.itemSlots[0].ToString());
            Assert.True(host["Bob"].player.itemSlots[0].IsEmpty());

            host.Eat(alice, "Kingberry Green");

            // The green berry gives a sprint and 0.05 Injury from fibrosis, with no drowsiness.
            Assert.True(Has(alice, Affliction.AfflictionType.FasterBoi));
            Assert.Equal(0.05f, Status(alice, Injury), 3);
            Assert.Equal(0f, Status(alice, Drowsy));
        }

        [Fact]
        public void ForALangwang_PurpleGivesInfiniteStamina_OtherFoodMakesDrowsy_AndFibrosisSparesItsBlacklist()
        {
            using var host = Room();
            host.Run(1f);
            Character alice = host["Alice"];

            // A purple berry gives infinite stamina without drowsiness.
            host.Eat(alice, "Kingberry Purple");
            Assert.True(Has(alice, Affliction.AfflictionType.InfiniteStamina));
            Assert.Equal(0f, Status(alice, Drowsy));

            host.Eat(alice, "Granola Bar");
            // Non-berry food makes the Langwang 0.3 more Drowsy, and Injury reaches 0.1.
            Assert.Equal(0.3f, Status(alice, Drowsy), 3);
            Assert.Equal(0.1f, Status(alice, Injury), 3);

            // Fortified milk adds another 0.3 Drowsy but no Injury, because fibrosis spares it.
            host.Eat(alice, "FortifiedMilk");
            Assert.Equal(0.6f, Status(alice, Drowsy), 3);
            Assert.Equal(0.1f, Status(alice, Injury), 3);
        }

        [Fact]
        public void Addiction_MakesDrowsyAfterTooLongWithoutABerry_AndABerryResetsTheClock()
        {
            using var host = Room();
            ModConfig.Langwang.AddictionNoBerryInterval.Value = 2.5f;
            ModConfig.Langwang.AddictionTickInterval.Value = 1f;
            // 3.5 s without a berry is past the 2.5 s limit, but no drowsiness has come yet. One
            // more second brings the first 0.05.
            host.Run(3.5f);
            Character alice = host["Alice"];
            Assert.Equal(0f, Status(alice, Drowsy));

            host.Run(1f);
            Assert.Equal(0.05f, Status(alice, Drowsy), 3);

            // Eating a berry resets the clock, so 1.5 s later, still under 2.5 s, no more
            // drowsiness is added.
            host.Eat(alice, "Kingberry Green");
            host.Run(1.5f);
            Assert.Equal(0.05f, Status(alice, Drowsy), 3);
        }

        [Fact]
        public void AnotherPlayerWhoEatsMoreBerriesInARowThanTheStreak_BecomesALangwang()
        {
            using var host = Room();
            host.Run(1f);
            Character bob = host["Bob"];

            // The longest unbroken berry run here is three, since the granola bar splits the
            // sequence. Bob is still a Pacifist.
            foreach (string food in new[] { "Kingberry Green", "Kingberry Purple", "Kingberry Green", "Granola Bar", "Kingberry Green", "Kingberry Green", "Kingberry Purple" })
                host.Eat(bob, food);
            Assert.Equal(ClassType.Pacifist, host.Manager.GetClassOf(bob));

            // A fourth berry in a row makes Bob a Langwang, and the screen announces the switch.
            host.Eat(bob, "Kingberry Green");
            Assert.Equal(ClassType.Langwang, host.Manager.GetClassOf(bob));
            Assert.Contains("Bob quit-or-die: Pacifist → Langwang", host.Screen);
        }
    }
}
