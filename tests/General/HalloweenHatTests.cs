/*
 * Checks the pumpkin hat option on character looks. Turning it on puts hat 27 on everyone, a later
 * joiner too, and shows a greeting. Turning it off brings back each character's own hat. A switch
 * within 60 s of the last one is dropped, not delayed, but disabling the whole mod restores hats
 * at once. In the Airport scene a shrug flips only the shrugger's hat, at most once per 30 s.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;

namespace General
{
    /// <summary>Nobody gets a class here, so that no ability (a Daihao's looks) touches the hats.</summary>
    public class HalloweenHatTests
    {
        /// <summary>
        /// Hat index every character must wear while the option is on.
        /// </summary>
        private const int Pumpkin = 27;

        /// <summary>
        /// Plays the shrug emote over RPC, as a player choosing it would.
        /// </summary>
        private static void Shrug(Character c) => c.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, "A_Scout_Emote_Shrug", false);

        [Fact]
        public void PumpkinHats_GoOnEveryone_AJoinerToo_AndTheOriginalsReturnWhenSwitchedOff()
        {
            using var host = new Host();
            host.OnlyClasses();
            Character alice = host["Alice"];
            Look(alice).currentHat = 5;
            ModConfig.General.HalloweenPumpkinHat.Value = true;
            host.Run(4f);
            Assert.All(Character.AllCharacters, c => Assert.Equal(Pumpkin, Look(c).currentHat));
            Assert.Contains("Happy Halloween!", host.Screen);

            Character dave = GameSession.AddPlayer("Dave");
            host.Run(4f);
            Assert.Equal(Pumpkin, Look(dave).currentHat);

            // Switching is possible again 60 s after it went on.
            Engine.RunSeconds(52f, 0.25f);
            // By now 4 + 4 + 52 = 60 s have passed since the option went on, so this switch-off is
            // accepted.
            ModConfig.General.HalloweenPumpkinHat.Value = false;
            host.Run(0.1f);
            Assert.Equal(5, Look(alice).currentHat);
            // Characters that had no hat set go back to hat 0.
            Assert.True(new[] { "Host", "Bob", "Carol", "Dave" }.All(n => Look(host[n]).currentHat == 0));
        }

        [Fact]
        public void InTheAirport_AShrugSwapsOnlyTheOwnHat_AtMostOnceIn30Seconds()
        {
            using var host = new Host();
            host.OnlyClasses();
            SceneManager.LoadScene("Airport");
            Character alice = host["Alice"];
            Look(alice).currentHat = 5;
            ModConfig.General.HalloweenPumpkinHat.Value = true;
            host.Run(4f);
            Assert.Equal(Pumpkin, Look(alice).currentHat);

            Shrug(alice);
            host.Run(2f);
            // Alice's shrug gives back her own hat 5 while Bob keeps the pumpkin; the second shrug
            // right after changes nothing.
            Assert.Equal(5, Look(alice).currentHat);
            Assert.Equal(Pumpkin, Look(host["Bob"]).currentHat);
            Shrug(alice);
            Assert.Equal(5, Look(alice).currentHat);

            // 2 + 28.5 = 30.5 s since the first shrug is past the 30 s limit, so this shrug flips
            // back to the pumpkin.
            host.Run(28.5f);
            Shrug(alice);
            Assert.Equal(Pumpkin, Look(alice).currentHat);
        }

        [Fact]
        public void ASwitchWithinTheCooldown_IsDropped_ButTurningTheModOff_RestoresAtOnce()
        {
            using var host = new Host();
            host.OnlyClasses();
            Character alice = host["Alice"];
            Look(alice).currentHat = 5;
            ModConfig.General.HalloweenPumpkinHat.Value = true;
            host.Run(4f);
            // Only four seconds after switching on, this switch-off falls inside the cooldown.
            ModConfig.General.HalloweenPumpkinHat.Value = false;
            host.Run(1f);
            Assert.Equal(Pumpkin, Look(alice).currentHat);
            // Dropped, not queued: the cooldown's end changes nothing.
            Engine.RunSeconds(60f, 0.25f);
            Assert.Equal(Pumpkin, Look(alice).currentHat);

            // Disabling the mod restores the hats even inside the cooldown.
            ModConfig.General.Enabled.Value = false;
            host.Run(0.1f);
            Assert.Equal(5, Look(alice).currentHat);
        }
    }
}
