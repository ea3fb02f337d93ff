/*
 * Checks when classes are rolled. With the mod off nothing is rolled, and turning it on rolls for
 * everyone, each shown on screen as "name class: type". A joiner gets its class at once. The
 * Leader's starting curse waits until the joiner is alive, has a Player object, and two seconds
 * have passed.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class RollTests
    {
        private static float Curse(Character c) => c.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Curse);

        [Fact]
        public void WithTheModOff_NothingIsRolled_UntilItIsOn()
        {
            using var host = new Host();
            UnityEngine.Random.InitState(6);
            ModConfig.General.Enabled.Value = false;
            host.Run(1f);
            Assert.All(Character.AllCharacters, c => Assert.Equal(ClassType.None, host.Manager.GetClassOf(c)));
            Assert.DoesNotContain(" class: ", host.Screen);

            ModConfig.General.Enabled.Value = true;
            host.Run(1f);
            Assert.All(Character.AllCharacters, c =>
                Assert.Contains(c.characterName + " class: " + host.Manager.GetClassOf(c), host.Screen));
        }

        [Fact]
        public void PlayerJoiningMidRun_GetsAClass_AndStartEffectsOnceAliveTwoSecondsWithAnInventory()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Leader);
            Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 0;
            host.Run(1f);

            // The plug-in tells a joiner by its being down when it is first seen: Dave comes in dead and is revived later.
            Character dave = GameSession.AddPlayer("Dave");
            dave.photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            Assert.Equal(ClassType.Leader, host.Manager.GetClassOf(dave));
            Assert.Contains("Dave class: Leader", host.Screen);
            Assert.Equal(0f, Curse(dave));

            dave.ReviveCharacter(false);
            // Destroying Dave's Player object takes away his inventory, so the start effects wait
            // even though he is alive.
            Object.Destroy(dave.player.gameObject);
            host.Run(3f);
            Assert.Equal(0f, Curse(dave));

            // The Player object is recreated under Dave's own actor. After 1.5 s there is still no
            // curse, and by 2.5 s InitCurseAmount is applied.
            Engine.RunAs(dave.photonView.Owner.ActorNumber, () => PhotonNetwork.Instantiate("Player", dave.Center, Quaternion.identity));
            host.Run(1.5f);
            Assert.Equal(0f, Curse(dave));
            host.Run(1f);
            Assert.Equal(ModConfig.Leader.InitCurseAmount.Value, Curse(dave), 3);
        }
    }
}
