/*
 * Tests of the Daihao class. Room also caps the class at the same count it rolls, and calls an
 * optional callback before the first second, which the avatar test uses to send looks before the
 * roll. OwnLook resends a player's own skin, hat and sash through PersistentPlayerDataService, and
 * the tests read the worn look back with Look. Class changes come from Eat and ForceAssign, and
 * the screen log shows reclass lines and warnings.
 */
using System;
using RollOfTheScout;
using UnityEngine.SceneManagement;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class DaihaoTests
    {
        /// <summary>The roll makes the first players Daihao (the Host, then Alice: as many as its minimum) and everyone else a Firefighter.</summary>
        private static Host Room(int daihao = 1, Action config = null)
        {
            var host = new Host().AmongFirefighters(ClassType.Daihao, daihao);
            ModConfig.Daihao.MaxPlayers.Value = daihao;
            config?.Invoke();
            host.Run(1f);
            return host;
        }

        /// <summary>The player's own machine sends its own look again, as it does after the scout is made.</summary>
        private static void OwnLook(Character c, int skin) =>
            GameHandler.GetService<PersistentPlayerDataService>().SetPlayerData(c.photonView.Owner,
                new PersistentPlayerData { customizationData = new CharacterCustomizationData { currentSkin = skin, currentHat = 2, currentSash = 4 } });

        [Fact]
        public void MemeInfection_EatingTheMemeItemMakesTheEaterADaihao()
        {
            using var host = Room();
            Character bob = host["Bob"];

            // Eating an Egg turns a Firefighter into a Daihao and logs the meme infection line.
            host.Eat(bob, "Egg");

            Assert.Equal(ClassType.Daihao, host.Manager.GetClassOf(bob));
            Assert.Contains("Bob meme infection: Firefighter → Daihao", host.Screen);
        }

        [Fact]
        public void MemeInfection_NeedsTheMemeItem_ItsSwitch_AndADaihaoInTheRoom()
        {
            using var host = Room();
            Character bob = host["Bob"];

            // Three attempts must all fail: a NestEgg, an Egg with MemeEnabled off, and an Egg
            // after the only Daihao has become a Firefighter.
            host.Eat(bob, "NestEgg");
            ModConfig.Daihao.MemeEnabled.Value = false;
            host.Eat(bob, "Egg");
            ModConfig.Daihao.MemeEnabled.Value = true;
            host.Ledger.ForceAssign(host["Host"], ClassType.Firefighter);
            host.Eat(bob, "Egg");

            Assert.Equal(ClassType.Firefighter, host.Manager.GetClassOf(bob));
        }

        [Fact]
        public void Avatar_IsSetAndKeptForItsMonitorTime_AndRevertedOnLeavingTheClassOrTheRun()
        {
            using var host = Room(daihao: 2, config: () =>
            {
                OwnLook(Character.AllCharacters[0], 5);
                OwnLook(Character.AllCharacters[1], 5);
            });
            Character daihao = host["Host"], alice = host["Alice"];
            // Both players sent skin 5 before the roll, yet the Daihao wears skin 0, eyes 3, hat
            // 25 and sash 4.
            Assert.Equal((0, 3, 25, 4), (Look(daihao).currentSkin, Look(daihao).currentEyes, Look(daihao).currentHat, Look(daihao).currentSash));

            // A resend within the monitor time is set back to skin 0 within 1.1 seconds.
            OwnLook(daihao, 5);
            host.Run(1.1f);
            Assert.Equal(0, Look(daihao).currentSkin);

            // After 15 more seconds the monitor has ended, so the player's own skin 5 now stays.
            host.Run(15f);
            OwnLook(daihao, 5);
            host.Run(1.1f);
            Assert.Equal(5, Look(daihao).currentSkin);

            // Leaving the class reverts Alice to her own skin 5 and hat 2, with eyes 0.
            host.Ledger.ForceAssign(alice, ClassType.Firefighter);
            host.Run(0.1f);
            Assert.Equal((5, 0, 2), (Look(alice).currentSkin, Look(alice).currentEyes, Look(alice).currentHat));

            // Loading the Airport scene leaves the Host on skin 5 and hat 2, not the skin 7 sent
            // just before the load.
            OwnLook(daihao, 7);
            SceneManager.LoadScene("Airport");
            host.Run(0.1f);
            Assert.Equal((5, 0, 2), (Look(daihao).currentSkin, Look(daihao).currentEyes, Look(daihao).currentHat));
        }

        [Fact]
        public void TimedAbilities_Talking_AllOfUs_Production_AndAWarnedSlip()
        {
            using var host = Room(daihao: 2, config: () =>
            {
                ModConfig.Daihao.VoiceIntervalSeconds.Value = 2f;
                ModConfig.Daihao.AllSameIntervalSeconds.Value = 2f;
                ModConfig.Daihao.ProductionEggIntervalSeconds.Value = 3f;
                ModConfig.Daihao.ProductionStaminaIntervalSeconds.Value = 3f;
                ModConfig.Daihao.SlipIntervalSeconds.Value = 12f;
            });
            Character daihao = host["Host"], alice = host["Alice"];
            // The Daihao is marked as speaking, and both players start at 0.1 Injury.
            daihao.GetComponent<AnimatedMouth>().isSpeaking = true;
            daihao.refs.afflictions.AddStatus(Injury, 0.1f);
            alice.refs.afflictions.AddStatus(Injury, 0.1f);

            // At 2.5 seconds, with two-second timers, only the speaking Daihao has 0.1 stamina.
            // Both Injuries have fallen by 0.025 to 0.075, and the backflip warning is already on
            // screen.
            host.Run(1.5f);
            Assert.Equal(0.1f, daihao.data.extraStamina, 3);
            Assert.Equal(0f, alice.data.extraStamina, 3);
            Assert.Equal(0.075f, daihao.refs.afflictions.GetCurrentStatus(Injury), 3);
            Assert.Equal(0.075f, alice.refs.afflictions.GetCurrentStatus(Injury), 3);
            Assert.Contains("Forced backflip incoming", host.Screen);

            // At 3.5 seconds the three-second production tick has given Alice a NestEgg and 0.05
            // stamina, and the Daihao another 0.05, bringing it to 0.15.
            host.Run(1f);
            Assert.Equal("NestEgg", alice.player.itemSlots[0].ToString());
            Assert.Equal(0.15f, daihao.data.extraStamina, 3);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);

            // No emote is played until the twelve-second slip timer fires. By 12.5 seconds the
            // Daihao has done the backflip.
            Assert.Null(daihao.refs.animations.lastEmote);
            host.Run(9f);
            Assert.Equal("A_Scout_Emote_BackFlip", daihao.refs.animations.lastEmote);
        }
    }
}
