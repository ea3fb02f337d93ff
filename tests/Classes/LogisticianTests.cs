/*
 * Checks the Logistician class: its start curse, petrify and packs, what it keeps through death
 * and revival, and the airdrop that fills its free slots from a pool or from the item database.
 * Airdrop timers are parked at 1000 s and fired once at a time through the Airdrop helper.
 */
using System.Linq;
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class LogisticianTests
    {
        [Fact]
        public void Logistician_StartsCursedPetrifiedAndPacked_AndRevivesWithItsCurseAndAFixedPetrify()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Logistician);
            ModConfig.Logistician.InitCurseAmount.Value = 0.1f;
            ModConfig.Logistician.InitPetrifyAmount.Value = 0.7f;
            ModConfig.Logistician.InitialBackpacks.Value = 2;
            // Backpack weight 0 against jetpack weight 1 makes each of the 2 initial packs a
            // Jetpack.
            ModConfig.Logistician.BackpackWeight.Value = 0;
            ModConfig.Logistician.JetpackWeight.Value = 1;
            ModConfig.Logistician.AirdropIntervalSeconds.Value = 1000f;
            ModConfig.Logistician.RevivePetrifyFixed.Value = 30;

            host.Run(1f);
            Character logistician = host["Host"];
            Assert.Equal(ClassType.Logistician, host.Manager.GetClassOf(logistician));
            Assert.Equal(0.1f, logistician.refs.afflictions.GetCurrentStatus(Curse), 3);
            Assert.Equal(70, logistician.data.petrifyAmount);
            Assert.Equal(new[] { "Jetpack", "Jetpack", "(empty)" }, Slots(logistician));

            // Raising curse to 0.2 and petrify to 100 before death shows which of them survive the
            // revival.
            logistician.refs.afflictions.AddStatus(Curse, 0.1f);
            logistician.data.SetPetrify(100);
            logistician.RPCA_Die();
            host.Run(1f);
            logistician.ReviveCharacter(false);
            host.Run(2f);
            // The curse comes back as it was at death, 0.2, while petrify is set to
            // RevivePetrifyFixed, 30, whatever it was before.
            Assert.Equal(0.2f, logistician.refs.afflictions.GetCurrentStatus(Curse), 3);
            Assert.Equal(30, logistician.data.petrifyAmount);
        }

        [Fact]
        public void Airdrop_FillsFreeSlotsFromThePoolOrTheDatabase_KeepsTheBlacklistOut_AndStopsWhenFull()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Pacifist);
            Host.Group<int>(ClassType.Pacifist, "MaxPlayers").Value = 0;
            ModConfig.Logistician.AirdropIntervalSeconds.Value = 1000f;
            ModConfig.Logistician.InitialBackpacks.Value = 0;
            host.Run(1f);
            Character alice = host["Alice"];
            host.Ledger.ForceAssign(alice, ClassType.Logistician);
            // The pool's second entry has a leading space and still names the Compass; with Flare
            // blacklisted, both drops of the count of 2 are compasses.
            ModConfig.Logistician.AirdropPool.Value = "Flare, Compass";
            ModConfig.Logistician.AirdropBlacklist.Value = "Flare";
            ModConfig.Logistician.AirdropCount.Value = 2;

            Airdrop(host);
            Assert.Equal(new[] { "Compass", "Compass", "(empty)" }, Slots(alice));
            // Bob is not a Logistician, so he gets nothing.
            Assert.Equal(new[] { "(empty)", "(empty)", "(empty)" }, Slots(host["Bob"]));

            // With no pool, the whole item database less the blacklist.
            ModConfig.Logistician.AirdropPool.Value = "";
            // Blacklisting every database name except Compass leaves Compass as the only item the
            // empty pool can draw from the database.
            ModConfig.Logistician.AirdropBlacklist.Value = string.Join(",", ItemDatabase.Instance.Objects.Select(i => i.name).Where(n => n != "Compass"));
            Airdrop(host);
            Assert.Equal(new[] { "Compass", "Compass", "Compass" }, Slots(alice));
            // Only the last slot was free for a count of 2; an empty tempFullSlot shows the drop
            // stops once the slots are full instead of spilling into it.
            Assert.True(alice.player.tempFullSlot.IsEmpty());
        }

        /// <summary>One airdrop tick: the timer has run a second, then the interval comes down to it.</summary>
        private static void Airdrop(Host host)
        {
            host.Run(1f);
            ModConfig.Logistician.AirdropIntervalSeconds.Value = 1f;
            host.Run(0.1f);
            // Raising it again at once keeps the next Airdrop call's one-second run from firing an
            // extra drop.
            ModConfig.Logistician.AirdropIntervalSeconds.Value = 1000f;
        }
    }
}
