/*
 * Checks which statuses a character brings back from death. DieAndRevive sets curse and petrify,
 * kills the character over RPC, waits a second and revives it at the origin. Room enables a single
 * class with MaxPlayers 0. Leaders regain their curse at once and their petrify down to
 * RevivePetrifyCap. With the revive patch removed, a later poll restores both. Challengers and
 * Logisticians get fixed values, and other classes come back clean.
 */
using HarmonyLib;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class DeathRevivalTests
    {
        private static float Curse(Character c) => c.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Curse);

        /// <summary>The character dies with that curse and petrify, is seen dead, and is brought back by the game.</summary>
        private static void DieAndRevive(Host host, Character c, float curse, int petrify)
        {
            c.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Curse, curse);
            // Petrify is set in integer points here, while curse is a status fraction.
            c.data.SetPetrify(petrify);
            c.photonView.RPC("RPCA_Die", RpcTarget.All);
            // The one-second wait lets the death be seen before the revive RPC.
            host.Run(1f);
            c.photonView.RPC("RPCA_ReviveAtPosition", RpcTarget.All, Vector3.zero, false, 0);
        }

        private static Host Room(ClassType type)
        {
            var host = new Host();
            host.OnlyClasses(type);
            // MaxPlayers 0 on the only enabled class; the tests then expect every character to
            // hold that class.
            Host.Group<int>(type, "MaxPlayers").Value = 0;
            host.Run(1f);
            return host;
        }

        [Fact]
        public void RevivedLeader_GetsBackItsCurse_AndItsPetrifyUpToTheCap()
        {
            using var host = Room(ClassType.Leader);
            Character alice = host["Alice"];

            DieAndRevive(host, alice, 0.3f, 100);
            // The curse is back straight after the revive RPC, before any frame runs, so it comes
            // through the revive patch and not a poll.
            Assert.Equal(0.3f, Curse(alice), 3);
            host.Run(2f);

            // Petrify 100 is brought down to the configured cap once two more seconds have run.
            Assert.Equal(ModConfig.Leader.RevivePetrifyCap.Value, alice.data.petrifyAmount);
            Assert.Contains(host.Log, l => l.Contains("复活继承：Alice"));
        }

        [Fact]
        public void WithoutTheRevivePatch_ThePollCarriesTheStatusesOver()
        {
            using var host = Room(ClassType.Leader);
            // Removing this plug-in's patches from ReviveCharacter leaves polling as the only way
            // statuses return.
            Plugin.HarmonyInstance.Unpatch(AccessTools.Method(typeof(Character), "ReviveCharacter"), HarmonyPatchType.All, Plugin.Guid);
            Character alice = host["Alice"];

            DieAndRevive(host, alice, 0.3f, 40);
            // Right after the revive the curse is still 0. Only after 2.5 s of polling is it back
            // at 0.3, with petrify back at 40.
            Assert.Equal(0f, Curse(alice));
            host.Run(2.5f);

            Assert.Equal(0.3f, Curse(alice), 3);
            Assert.Equal(40, alice.data.petrifyAmount);
        }

        [Fact]
        public void ChallengerAndLogistician_ComeBackWithFixedValues_OtherClassesWithNothing()
        {
            using var host = Room(ClassType.Explorer);
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            host.Ledger.ForceAssign(alice, ClassType.Challenger);
            host.Ledger.ForceAssign(bob, ClassType.Logistician);

            DieAndRevive(host, alice, 0.2f, 10);
            DieAndRevive(host, bob, 0.2f, 10);
            DieAndRevive(host, carol, 0.2f, 10);
            host.Run(2f);

            Assert.Equal(ModConfig.Challenger.ReviveCurseFixed.Value, Curse(alice), 3);
            // The Challenger's petrify setting is a fraction turned into points by rounding value
            // × 100, so 0.25 would give 25.
            Assert.Equal(Mathf.RoundToInt(ModConfig.Challenger.RevivePetrifyFixed.Value * 100f), alice.data.petrifyAmount);
            // A Logistician keeps the curse it died with and gets a fixed petrify given directly
            // in points.
            Assert.Equal(0.2f, Curse(bob), 3);
            Assert.Equal(ModConfig.Logistician.RevivePetrifyFixed.Value, bob.data.petrifyAmount);
            Assert.Equal(0f, Curse(carol));
            Assert.Equal(0, carol.data.petrifyAmount);
        }
    }
}
