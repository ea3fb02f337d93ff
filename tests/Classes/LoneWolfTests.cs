/*
 * Checks the LoneWolf class's two timed abilities: drowsiness while living company is near, and
 * extra stamina while none is. Between the two radii neither applies. Room sets both intervals to
 * 2 s, so each 2 s run is one tick.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class LoneWolfTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a LoneWolf, with both abilities every 2 s.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            ModConfig.LoneWolf.SoloIntervalSeconds.Value = 2f;
            ModConfig.LoneWolf.NearbyDrowsyInterval.Value = 2f;
            host.Run(0.5f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.LoneWolf);
            return host;
        }

        [Fact]
        public void LoneWolf_InCompanyGrowsDrowsy_AndAloneGainsStamina()
        {
            using var host = Room();
            Character alice = host["Alice"];

            host.Run(2f);
            // At the start positions the others are close, so one tick adds 0.025 drowsy and no
            // stamina.
            Assert.Equal(0.025f, Status(alice, Drowsy), 3);
            Assert.Equal(0f, alice.data.extraStamina, 3);

            // At 500 units out no one is within either radius, so the next tick gives 0.1 stamina
            // and no more drowsiness.
            alice.transform.position = new Vector3(500f, 0f, 0f);
            host.Run(2f);
            Assert.Equal(0.025f, Status(alice, Drowsy), 3);
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
        }

        [Fact]
        public void LoneWolf_BetweenTheTwoRadiiGetsNeither_AndTheDeadAreNoCompany()
        {
            using var host = Room();
            Character alice = host["Alice"];
            alice.transform.position = new Vector3(30f, 0f, 0f);
            host.Run(2f);
            Assert.Equal(0f, Status(alice, Drowsy), 3);
            Assert.Equal(0f, alice.data.extraStamina, 3);

            foreach (string name in new[] { "Host", "Bob", "Carol" }) host[name].photonView.RPC("RPCA_Die", RpcTarget.All);
            // Standing on Bob's body with everyone else dead shows that the dead count as no
            // company.
            alice.transform.position = host["Bob"].Center;
            host.Run(2f);
            Assert.Equal(0f, Status(alice, Drowsy), 3);
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
        }
    }
}
