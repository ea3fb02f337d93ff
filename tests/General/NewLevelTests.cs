/*
 * Checks that a lit campfire starts a new level for a Standard Bearer, who gains a checkpoint flag
 * per new level. Level starts are limited to one per 8 s. Flags counts the plantable checkpoint
 * flags in a character's slots.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class NewLevelTests
    {
        private static int Flags(Character c) => c.player.itemSlots.Count(s => !s.IsEmpty() && s.prefab.name == "Flag_Plantable_Checkpoint");

        private static void LightCampfire() =>
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();

        [Fact]
        public void LightingACampfire_StartsANewLevel_AtMostOnceIn8Seconds()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.StandardBearer);
            Host.Group<int>(ClassType.StandardBearer, "MaxPlayers").Value = 0;
            host.Run(1f);
            Character alice = host["Alice"];
            Assert.Equal(1, Flags(alice));

            // The run's start counts as the first level.
            LightCampfire();
            host.Run(8f);
            Assert.Equal(1, Flags(alice));

            // 8 s after the first lighting, a second one starts a level and adds a flag. Another
            // lighting within a second is ignored.
            LightCampfire();
            host.Run(1f);
            Assert.Equal(2, Flags(alice));
            LightCampfire();
            host.Run(1f);
            Assert.Equal(2, Flags(alice));
        }
    }
}
