/*
 * Checks the StandardBearer class with the Host as the only StandardBearer among Firefighters:
 * flags handed out each level, the cleanse and Petrify cost of planting, and the delayed
 * blessings. Plant imitates a real planting by creating a CheckpointFlag as the planter's own
 * client and sending SetColor to all. The assertions expect that to set the effects going.
 * Blessing choice is steered through the ModConfig weights and effect counts.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static Affliction.AfflictionType;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class StandardBearerTests
    {
        /// <summary>The roll makes the Host the one StandardBearer (its minimum is one) and everyone else a Firefighter.</summary>
        private static Host Room()
        {
            var host = new Host().AmongFirefighters(ClassType.StandardBearer, 1);
            host.Run(1f);
            return host;
        }

        /// <summary>The character plants a checkpoint flag where it stands, coloured as it goes up.</summary>
        private static void Plant(Character planter) => Engine.RunAs(planter.photonView.Owner.ActorNumber, () =>
            PhotonNetwork.Instantiate("CheckpointFlag", planter.Center, Quaternion.identity).GetComponent<CheckpointFlag>()
                .photonView.RPC("SetColor", RpcTarget.All, new Vector3(1f, 0f, 0f)));

        [Fact]
        public void Flags_AreGivenAtTheStart_AndAgainWhenACampfireStartsANewLevel()
        {
            using var host = Room();
            Character bearer = host["Host"];
            // After the first second the starting flag sits in the first slot.
            Assert.Equal("Flag_Plantable_Checkpoint", bearer.player.itemSlots[0].ToString());

            host.Run(8f);
            // The lit campfire starts a new level, which must add a second flag.
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(0.1f);

            Assert.Equal(2, bearer.player.itemSlots.Count(s => s.ToString() == "Flag_Plantable_Checkpoint"));
        }

        [Fact]
        public void PlantingAFlag_CleansesWithinTheRadius_CostsPetrify_AndBlessesEveryoneAfterTheDelay()
        {
            using var host = Room();
            Character bearer = host["Host"], bob = host["Bob"], carol = host["Carol"];
            // Stamina and sprint weighted 0, with at most one effect, leave Fortified as the
            // blessing the test looks for.
            ModConfig.StandardBearer.StaminaWeight.Value = 0;
            ModConfig.StandardBearer.SprintWeight.Value = 0;
            ModConfig.StandardBearer.EffectCountMax.Value = 1;
            bob.refs.afflictions.AddStatus(Poison, 0.3f);
            bob.refs.afflictions.AddStatus(Curse, 0.2f);
            carol.transform.position = new Vector3(0f, 0f, 100f);
            carol.refs.afflictions.AddStatus(Poison, 0.3f);

            Plant(bearer);

            // Bob, beside the bearer, loses his Poison at once but keeps his Curse, so Curse is
            // not among what the cleanse clears. Carol, 100 units off, keeps her Poison, and the
            // bearer pays 0.2 Petrify.
            Assert.Equal(0f, Status(bob, Poison), 3);
            Assert.Equal(0.2f, Status(bob, Curse), 3);
            Assert.Equal(0.3f, Status(carol, Poison), 3);
            Assert.Equal(0.2f, Status(bearer, Petrify), 3);

            // No one is Fortified 2.5 s after planting and everyone is by 3.5 s, so the delay ends
            // between the two.
            host.Run(2.5f);
            Assert.DoesNotContain(Character.AllCharacters, c => Has(c, Fortified));
            host.Run(1f);
            Assert.All(Character.AllCharacters, c => Assert.True(Has(c, Fortified)));
        }

        [Fact]
        public void Blessings_AreDistinct_LeaveOutAWeightlessOne_AndOnlyAStandardBearersFlagCounts()
        {
            using var host = Room();
            Character bearer = host["Host"], bob = host["Bob"];
            ModConfig.StandardBearer.SprintWeight.Value = 0;
            ModConfig.StandardBearer.EffectCountMin.Value = 3;

            // A Firefighter's flag does nothing: Bob gets no Petrify and no one is blessed 3.5 s
            // later.
            Plant(bob);
            host.Run(3.5f);
            Assert.Equal(0f, Status(bob, Petrify), 3);
            Assert.DoesNotContain(Character.AllCharacters, c => Has(c, Fortified));

            Plant(bearer);
            host.Run(3.5f);
            // Though at least three blessings are asked for, every character gets InfiniteStamina
            // and Fortified and never the weightless FasterBoi.
            Assert.All(Character.AllCharacters, c => Assert.True(Has(c, InfiniteStamina) && Has(c, Fortified) && !Has(c, FasterBoi)));
        }
    }
}
