/*
 * Tests the Hamster class. It starts with a backpack, and while carrying enough Weight it gains
 * extra stamina and sprints that are renewed only after the previous one ends. Sprinting checks
 * for the FasterBoi affliction. Sprints counts log lines that contain both the player's nickname
 * and the renewal marker.
 */
using System.Linq;
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;

namespace Classes
{
    public class HamsterTests
    {
        private static bool Sprinting(Character c) => c.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out _);

        private static int Sprints(Host host, string nickName) => host.Log.Count(l => l.Contains("我全都要：" + nickName) && l.Contains("续发一次加速"));

        [Fact]
        public void Hamster_StartsWithABackpack_AndWhileLoadedSprintsAndGainsStamina()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Hamster);
            Host.Group<int>(ClassType.Hamster, "MaxPlayers").Value = 0;
            ModConfig.Hamster.ExtraStaminaIntervalSeconds.Value = 2f;
            host.Run(1f);
            Character alice = host["Alice"];
            Assert.Equal("Backpack", alice.player.backpackSlot.ToString());
            Assert.False(Sprinting(alice));

            // At 0.6 Weight, one 2 s tick within 2.5 s starts a sprint and adds 0.05 stamina.
            alice.refs.afflictions.SetStatus(Weight, 0.6f);
            host.Run(2.5f);
            Assert.True(Sprinting(alice));
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
        }

        [Fact]
        public void Hamster_SprintIsRenewedOnlyAfterItEnds_ItsDrowsinessIsCleared_AndALightLoadGivesNothing()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Hamster);
            Host.Group<int>(ClassType.Hamster, "MaxPlayers").Value = 0;
            ModConfig.Hamster.ExtraStaminaIntervalSeconds.Value = 2f;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            // The threshold lies between these loads: Bob at 0.48 gets nothing, while Alice at
            // 0.49 qualifies.
            bob.refs.afflictions.SetStatus(Weight, 0.48f);
            alice.refs.afflictions.SetStatus(Weight, 0.49f);

            // Alice's sprint is renewed once within 12 s. The second renewal comes only by 18 s,
            // after the first has run out. She is sprinting again, and no drowsiness is left.
            host.Run(12f);
            Assert.Equal(1, Sprints(host, "Alice"));
            host.Run(6f);
            Assert.Equal(2, Sprints(host, "Alice"));
            Assert.True(Sprinting(alice));
            Assert.Equal(0f, alice.refs.afflictions.GetCurrentStatus(Drowsy), 3);

            // Bob's lighter load gives neither a sprint nor stamina.
            Assert.Equal(0, Sprints(host, "Bob"));
            Assert.Equal(0f, bob.data.extraStamina, 3);
        }
    }
}
