/*
 * Checks stamina and status changes on scouts of ClassType.M through its config group: stamina
 * from rises in statuses, the clean deduct and the tolerance tick. Each test zeroes or disables
 * the settings it isn't measuring, and fires a timed effect by a short run with a 1 s interval.
 */
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class MTests
    {
        [Fact]
        public void M_GainsExtraStaminaFromEachRiseOfASuffering_ButNotFromAFall()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.M);
            ModConfig.M.SufferMultiplier.Value = 2f;
            ModConfig.M.CleanDeduct.Value = 0f;
            ModConfig.M.ToleranceEnabled.Value = false;
            host.Run(1f);
            Character m = host["Host"];
            Assert.Equal(ClassType.M, host.Manager.GetClassOf(m));

            m.refs.afflictions.AddStatus(Injury, 0.1f);
            m.refs.afflictions.AddStatus(Poison, 0.05f);
            host["Alice"].refs.afflictions.AddStatus(Injury, 0.1f);
            host.Run(1f);
            // Rises of 0.1 injury and 0.05 poison total 0.15, and at multiplier 2 that is 0.3;
            // Alice, not of this class, gains nothing.
            Assert.Equal(0.3f, m.data.extraStamina, 3);
            Assert.Equal(0f, host["Alice"].data.extraStamina);

            // A fall in one suffering takes nothing off a rise in another.
            m.refs.afflictions.SubtractStatus(Injury, 0.1f);
            m.refs.afflictions.AddStatus(Poison, 0.05f);
            host.Run(1f);
            // Only the 0.05 poison rise counts, times 2, so stamina goes from 0.3 to 0.4; the 0.1
            // injury fall subtracts nothing.
            Assert.Equal(0.4f, m.data.extraStamina, 3);
        }

        [Fact]
        public void CleanDeduct_TakesStaminaFromAnMWithoutSuffering_AndToleranceEasesThem_ThornsOnlyOnTheHostsOwn()
        {
            using var host = new Host();
            host.Quiet();
            ModConfig.M.SufferMultiplier.Value = 0f;
            ModConfig.M.CleanDeduct.Value = 0f;
            ModConfig.M.ToleranceEnabled.Value = false;
            host.Run(1f);
            Character hostScout = host["Host"], alice = host["Alice"];
            host.Ledger.ForceAssign(hostScout, ClassType.M);
            host.Ledger.ForceAssign(alice, ClassType.M);
            hostScout.data.extraStamina = alice.data.extraStamina = 0.5f;
            alice.refs.afflictions.AddStatus(Poison, 0.2f);

            ModConfig.M.CleanDeduct.Value = 0.1f;
            ModConfig.M.CleanIntervalSeconds.Value = 1f;
            // The clean timer has run over a second, so the 1 s interval fires one deduct in this
            // 0.1 s run: Host, with no status, loses 0.1, while Alice's poison spares her.
            host.Run(0.1f);
            ModConfig.M.CleanIntervalSeconds.Value = 1000f;
            Assert.Equal(0.4f, hostScout.data.extraStamina, 3);
            Assert.Equal(0.5f, alice.data.extraStamina, 3);

            foreach (var type in new[] { Injury, Thorns, Hot })
                hostScout.refs.afflictions.AddStatus(type, 0.2f);
            alice.refs.afflictions.AddStatus(Thorns, 0.2f);
            alice.refs.afflictions.AddStatus(Cold, 0.2f);
            ModConfig.M.ToleranceEnabled.Value = true;
            ModConfig.M.ToleranceReduce.Value = 0.05f;
            ModConfig.M.ToleranceIntervalSeconds.Value = 1f;
            host.Run(0.5f);
            // Disabling tolerance straight after the 0.5 s run allows exactly one 0.05 reduction,
            // and the 2 s run cannot add another.
            ModConfig.M.ToleranceEnabled.Value = false;
            host.Run(2f);

            foreach (var type in new[] { Injury, Thorns, Hot })
                Assert.Equal(0.15f, Status(hostScout, type), 3);
            Assert.Equal(0.15f, Status(alice, Poison), 3);
            Assert.Equal(0.15f, Status(alice, Cold), 3);
            // Thorns falls for Host but not for Alice, while both ease their other statuses from
            // 0.2 to 0.15.
            Assert.Equal(0.2f, Status(alice, Thorns), 3);
        }
    }
}
