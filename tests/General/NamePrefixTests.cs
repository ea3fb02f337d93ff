/*
 * Checks the class prefix on the name tags over characters. With NamePrefix on and a class
 * assigned, a tag opens a colour tag in the player's own colour, then the bracketed bilingual
 * class, then the name. With no class or the option off it is the bare name. A third test patches
 * UIPlayerNames.UpdateName from a second Harmony instance and expects one warning naming its id,
 * only after the prefix is on.
 */
using System.Linq;
using HarmonyLib;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class NamePrefixTests
    {
        /// <summary>The name tag over that character on the host's screen.</summary>
        private static string Tag(Character c) => Object.FindObjectsOfType<PlayerName>().First(t => t.characterInteractable.character == c).text.text;

        [Fact]
        public void WithThePrefixOn_ATagShowsTheClassInThePlayersColour()
        {
            using var host = new Host();
            // No Daihao, who would wear looks of its own.
            QuietClasses.Only(host);
            Character alice = host["Alice"];
            // Skin 2 gives Alice a colour unlike Bob's, which the next lines check, so a shared
            // default colour cannot pass the test.
            GameHandler.GetService<PersistentPlayerDataService>().GetPlayerData(alice.photonView.Owner).customizationData.currentSkin = 2;
            ModConfig.General.NamePrefix.Value = true;
            host.Run(1f);

            string colour = ColorUtility.ToHtmlStringRGB(alice.refs.customization.PlayerColor);
            Assert.NotEqual(ColorUtility.ToHtmlStringRGB(host["Bob"].refs.customization.PlayerColor), colour);
            // The expected tag is <color=#RRGGBB>, the class in 【】, </color> and then the name.
            Assert.Equal("<color=#" + colour + ">【" + ClassLedger.DescribeBilingual(host.Manager.GetClassOf(alice)) + "】</color>Alice", Tag(alice));
        }

        [Fact]
        public void WithNoClass_OrThePrefixOff_ATagShowsTheBareName()
        {
            using var host = new Host();
            host.OnlyClasses();
            ModConfig.General.NamePrefix.Value = true;
            host.Run(1f);
            Character alice = host["Alice"];
            // OnlyClasses with no arguments leaves Alice without a class, so her tag stays bare
            // until ForceAssign.
            Assert.Equal("Alice", Tag(alice));

            host.Ledger.ForceAssign(alice, ClassType.Scout);
            host.Run(0.1f);
            Assert.EndsWith("【" + ClassLedger.DescribeBilingual(ClassType.Scout) + "】</color>Alice", Tag(alice));

            ModConfig.General.NamePrefix.Value = false;
            host.Run(0.1f);
            Assert.Equal("Alice", Tag(alice));
        }

        /// <summary>
        /// Empty postfix whose only use is to give UpdateName a patch from another owner.
        /// </summary>
        private static void OtherModsNameTag() { }

        [Fact]
        public void AnotherModRewritingTheTags_IsWarnedOfOnce_WhileThePrefixShows()
        {
            using var host = new Host();
            var otherMod = new Harmony("other.overhead.names");
            otherMod.Patch(AccessTools.Method(typeof(UIPlayerNames), "UpdateName"), postfix: new HarmonyMethod(AccessTools.Method(typeof(NamePrefixTests), nameof(OtherModsNameTag))));
            try
            {
                // Six seconds with the prefix off log no warning. After it is switched on, 11 s of
                // checks log the warning exactly once.
                host.Run(6f);
                Assert.DoesNotContain(host.Log, l => l.Contains("other.overhead.names"));
                ModConfig.General.NamePrefix.Value = true;
                host.Run(11f);
                Assert.Single(host.Log, l => l.Contains("other.overhead.names"));
            }
            finally { otherMod.UnpatchAll(otherMod.Id); }
        }
    }
}
