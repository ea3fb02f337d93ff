/*
 * Plants standard-bearer checkpoint flags and checks the effects they hand out. Bearers builds a
 * room in which everyone is a standard bearer, and PlantFlag places a flag as a given player. Each
 * granted effect is fed as a spawned item that is gone a second later. Drowsiness left by a sprint
 * or by infinite stamina is reduced by the configured clear amount.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static Host;

namespace General
{
    public class TransientFeedTests
    {
        private static float Drowsy(Character c) => c.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Drowsy);

        /// <summary>A room of standard bearers whose planted flag gives each living player its buffs at once.</summary>
        private static Host Bearers(int sprint, int stamina, int invincible)
        {
            var host = new Host();
            host.OnlyClasses(ClassType.StandardBearer);
            Host.Group<int>(ClassType.StandardBearer, "MaxPlayers").Value = 0;
            // Zero delay and zero cleanse radius let the flag act at once; the three weights
            // passed in set which effects can be drawn.
            ModConfig.StandardBearer.EffectDelaySeconds.Value = 0f;
            ModConfig.StandardBearer.CleanseRadius.Value = 0f;
            ModConfig.StandardBearer.EffectCountMin.Value = 3;
            ModConfig.StandardBearer.SprintWeight.Value = sprint;
            ModConfig.StandardBearer.StaminaWeight.Value = stamina;
            ModConfig.StandardBearer.InvincibleWeight.Value = invincible;
            host.Run(1f);
            return host;
        }

        private static void PlantFlag(Character planter)
        {
            CheckpointFlag flag = null;
            // The flag is created as the planter's actor, so the network makes that player its
            // owner.
            Engine.RunAs(planter.photonView.Owner.ActorNumber, () =>
                flag = PhotonNetwork.Instantiate("CheckpointFlag", planter.Center, Quaternion.identity).GetComponent<CheckpointFlag>());
            flag.photonView.RPC("SetColor", RpcTarget.All, new Vector3(1f, 0f, 0f));
        }

        [Fact]
        public void GrantedEffects_AreFedAsSpawnedItems_ThatAreGoneASecondLater()
        {
            using var host = Bearers(1, 1, 1);

            PlantFlag(host["Alice"]);
            host.Run(0.1f);

            Assert.All(Character.AllCharacters, c =>
            {
                Assert.True(Has(c, Affliction.AfflictionType.FasterBoi));
                Assert.True(Has(c, Affliction.AfflictionType.InfiniteStamina));
                Assert.True(Has(c, Affliction.AfflictionType.Fortified));
            });
            host.Run(1f);
            // Fed items are looked for below y -100; none left there a second later means they
            // were all removed.
            Assert.DoesNotContain(Object.FindObjectsOfType<Item>(), i => i.transform.position.y < -100f);
        }

        [Fact]
        public void DrowsinessAfterASprintOrInfiniteStamina_IsClearedByTheConfiguredAmount()
        {
            using var host = Bearers(1, 0, 0);
            ModConfig.StandardBearer.SprintDrowsyClearAmount.Value = 0.1f;
            Character alice = host["Alice"];

            PlantFlag(alice);
            host.Run(16f);
            // With a 0.1 clear, 0.05 drowsiness is left after the sprint wears off.
            Assert.Equal(0.05f, Drowsy(alice), 3);

            ModConfig.StandardBearer.SprintWeight.Value = 0;
            ModConfig.StandardBearer.StaminaWeight.Value = 1;
            ModConfig.StandardBearer.StaminaDrowsyClearAmount.Value = 0.2f;
            PlantFlag(alice);
            host.Run(21f);
            // With a 0.2 clear, drowsiness goes from 0.05 to 0.15, a net gain of 0.1.
            Assert.Equal(0.15f, Drowsy(alice), 3);

            ModConfig.StandardBearer.StaminaDrowsyClearAmount.Value = 0f;
            PlantFlag(alice);
            host.Run(21f);
            // With no clear, drowsiness goes from 0.15 to 0.45, a full 0.3 gain; so the 0.2 clear
            // in the last round took 0.2 off that 0.3.
            Assert.Equal(0.45f, Drowsy(alice), 3);
        }
    }
}
