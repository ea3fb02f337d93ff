/*
 * Checks the carry watchdog. The watchdog releases a rider whose carrier has left, and makes a
 * carrier drop a rider who died or was revived on its back, unless a carry plug-in is detected.
 * Carry starts a carry by calling the carrier's RPC handler directly, and DownAndRevive downs a
 * character and revives it. The cached plug-in check is reset through reflection before, during
 * and after the second test, so no result leaks between tests.
 */
using System.IO;
using System.Reflection;
using RollOfTheScout.Patches;
using Xunit;

namespace General
{
    public class CarryWatchdogTests
    {
        private static void Carry(Character carrier, Character rider) => carrier.GetComponent<CharacterCarrying>().RPCA_StartCarry(rider.photonView);

        /// <summary>Whether a carry plug-in is installed is found once per process; this makes it look again.</summary>
        private static void ForgetCarryPlugin() =>
            typeof(CarryReleaseWatchdogPatch).GetField("_awakeCarryModPresent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        private static void DownAndRevive(Host host, Character c)
        {
            // Full Injury downs the character, and 0.2 s passes before the revive.
            c.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, 1f);
            host.Run(0.2f);
            c.ReviveCharacter(false);
        }

        [Fact]
        public void APlayerLeftCarried_WhenTheCarrierIsGone_IsReleasedAfterHalfASecond()
        {
            using var host = new Host();
            host.OnlyClasses();
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            Carry(alice, bob);
            host.Run(1f);
            Assert.True(bob.data.isCarried);

            // The carrier's owner leaves the session. Bob is still carried at 0.4 s, free by 0.6
            // s, and his carrier is cleared.
            GameSession.RemovePlayer(alice.photonView.Owner);
            host.Run(0.4f);
            Assert.True(bob.data.isCarried);
            host.Run(0.2f);
            Assert.False(bob.data.isCarried);
            Assert.Null(bob.data.carrier);
        }

        [Fact]
        public void ACarrierIsMadeToDrop_ADeadRider_OrOneRevivedOnTheBack_UnlessACarryPluginAllowsAwakeRiders()
        {
            ForgetCarryPlugin();
            try
            {
                using var host = new Host();
                // No classes, so that no ability reacts to a fall or a death.
                host.OnlyClasses();
                host.Run(1f);
                Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
                Carry(alice, bob);
                bob.RPCA_Die();
                // Within 0.6 s a dead rider is dropped.
                host.Run(0.6f);
                Assert.Null(alice.data.carriedPlayer);

                Carry(alice, carol);
                DownAndRevive(host, carol);
                host.Run(0.6f);
                Assert.False(carol.data.isCarried);

                // Once the cache is reset, an empty config file with this name in the config
                // folder is enough for the watchdog to count a carry plug-in as installed.
                File.WriteAllText(Path.Combine(host.ConfigFolder, "modauthor.peak.piggyback.cfg"), "");
                ForgetCarryPlugin();
                Carry(alice, carol);
                DownAndRevive(host, carol);
                host.Run(1f);
                // With the plug-in seen, the revived Carol stays on Alice's back for a full
                // second.
                Assert.Equal(carol, alice.data.carriedPlayer);
            }
            finally { ForgetCarryPlugin(); }
        }
    }
}
