/*
 * Checks what Leader and Logistician players get when a run starts: curse, petrify, extra stamina
 * and backpacks, each given once per player. Also checks that a start curse and petrify lost on a
 * player's own machine are written back by the host.
 */
using System.Linq;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static Host;

namespace General
{
    public class StartEffectTests
    {
        [Fact]
        public void StartStatusesAndItems_LandOncePerPlayer()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Leader, ClassType.Logistician);
            Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 2;
            Host.Group<int>(ClassType.Logistician, "MaxPlayers").Value = 2;
            // With random assignment off and two slots for each class, the asserts rely on Alice
            // landing Leader and Bob landing Logistician.
            ModConfig.General.RandomAssign.Value = false;
            // Six seconds of play give the start effects time to land; the exact amounts below
            // show nothing was applied twice.
            host.Run(6f);

            Character alice = host["Alice"], bob = host["Bob"];
            Assert.Equal(ClassType.Leader, host.Manager.GetClassOf(alice));
            Assert.Equal(0.2f, Status(alice, CharacterAfflictions.STATUSTYPE.Curse), 3);
            Assert.Equal(20, alice.data.petrifyAmount);
            Assert.Equal(0.3f, alice.data.extraStamina, 3);
            Assert.Equal(ClassType.Logistician, host.Manager.GetClassOf(bob));
            Assert.Equal(0.1f, Status(bob, CharacterAfflictions.STATUSTYPE.Curse), 3);
            Assert.Equal(70, bob.data.petrifyAmount);
            // Counts the filled hotbar slots plus the backpack slot; the total must equal the
            // configured number of starting backpacks.
            Assert.Equal(ModConfig.Logistician.InitialBackpacks.Value, bob.player.itemSlots.Append(bob.player.backpackSlot).Count(s => !s.IsEmpty()));
        }

        [Fact]
        public void StartCurseAndPetrify_ThatDoNotHold_AreWrittenBack()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Leader);
            Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 0;
            // One frame is enough for Alice's start curse to be in place.
            Engine.RunFrame();
            Character alice = host["Alice"];
            Assert.Equal(0.2f, Status(alice, CharacterAfflictions.STATUSTYPE.Curse), 3);

            // Alice's machine loses both before the host sees them.
            alice.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Curse, 0f);
            alice.data.SetPetrify(0);
            host.Run(1f);
            // One second in, the loss still stands; only after the further 1.5 seconds are both
            // the curse and the petrify written back.
            Assert.Equal(0, alice.data.petrifyAmount);
            host.Run(1.5f);

            Assert.Equal(0.2f, Status(alice, CharacterAfflictions.STATUSTYPE.Curse), 3);
            Assert.Equal(20, alice.data.petrifyAmount);
        }
    }
}
