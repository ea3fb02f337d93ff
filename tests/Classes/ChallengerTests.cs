/*
 * Tests of the Challenger class against Firefighters. Room calls the optional config callback
 * before the first second of play, so settings that matter at the roll or later, such as revival
 * values or Disdain injury, are in place before anything uses them. Hook fires
 * RPCA_RescueCharacter from the holder's current item, which is how Disdain is triggered. Results
 * are read from slots, Curse, Injury and petrifyAmount.
 */
using System;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class ChallengerTests
    {
        /// <summary>The roll makes the Host the one Challenger (its minimum is one) and everyone else a Firefighter.</summary>
        private static Host Room(Action config = null)
        {
            var host = new Host().AmongFirefighters(ClassType.Challenger, 1);
            config?.Invoke();
            host.Run(1f);
            return host;
        }

        /// <summary>The character fires the hook it holds at the target.</summary>
        private static void Hook(Character holder, Character target) =>
            holder.data.currentItem.photonView.RPC("RPCA_RescueCharacter", RpcTarget.All, target.photonView);

        [Fact]
        public void TopPlayerAndLimit_StartWithGoldenHookGliderCurseAndPetrify_TheHooksGoWithTheClass()
        {
            using var host = Room();
            Character challenger = host["Host"];
            // The starting kit is the infinite rescue hook in slot 0 and a Glider in slot 1, with
            // Curse at 0.6 and petrifyAmount at 70.
            Assert.Equal(new[] { "RescueHook_Infinite", "Glider", "(empty)" }, Slots(challenger));
            Assert.Equal(0.6f, Status(challenger, Curse), 3);
            Assert.Equal(70, challenger.data.petrifyAmount);

            // Eating the configured reclass item moves the Challenger to Firefighter. The hook
            // leaves with the class while the Glider stays.
            host.Spawn(ModConfig.General.ReclassItem.Value, challenger).Consume(challenger.photonView.ViewID);
            host.Run(0.1f);

            Assert.Equal(ClassType.Firefighter, host.Manager.GetClassOf(challenger));
            Assert.Equal(new[] { "(empty)", "Glider", "(empty)" }, Slots(challenger));
        }

        [Fact]
        public void Revival_SetsCurseAndPetrifyToTheirFixedValues()
        {
            using var host = Room(() =>
            {
                ModConfig.Challenger.ReviveCurseFixed.Value = 0.3f;
                ModConfig.Challenger.RevivePetrifyFixed.Value = 0.4f;
            });
            Character challenger = host["Host"];

            challenger.photonView.RPC("RPCA_Die", RpcTarget.All);
            host.Run(1f);
            // Revival sets fixed values rather than adding to them: Curse becomes 0.3, and the 0.4
            // petrify setting shows as a petrifyAmount of 40.
            challenger.photonView.RPC("RPCA_ReviveAtPosition", RpcTarget.All, Vector3.zero, false, 0);
            host.Run(2f);

            Assert.Equal(0.3f, Status(challenger, Curse), 3);
            Assert.Equal(40, challenger.data.petrifyAmount);
        }

        [Fact]
        public void Disdain_HookingAPlayerInjuresOnlyAChallenger_AndAPickedUpPandorasBoxVanishesWhileSwitchedOn()
        {
            using var host = Room(() => ModConfig.Challenger.DisdainInjury.Value = 0.2f);
            Character challenger = host["Host"], alice = host["Alice"], bob = host["Bob"];
            // The Challenger holds slot 0, the golden hook, and Bob, a Firefighter, gets a plain
            // RescueHook.
            challenger.HoldSlot(0);
            host.Spawn("RescueHook", bob).RequestPickup(bob.photonView);

            Hook(challenger, alice);
            Hook(bob, alice);
            // Only the Challenger's hook costs its user 0.2 Injury. Bob's costs him nothing.
            Assert.Equal(0.2f, Status(challenger, Injury), 3);
            Assert.Equal(0f, Status(bob, Injury), 3);

            Item box = host.Spawn("PandorasBox", challenger);
            box.RequestPickup(challenger.photonView);
            host.Run(0.1f);
            // Unity's equality reports a destroyed object as equal to null, so this checks that
            // the box was removed.
            Assert.True(box == null);
            Assert.Equal("(empty)", Slots(challenger)[2]);

            // With DisdainBoxVanish off, the picked-up box stays in the third slot.
            ModConfig.Challenger.DisdainBoxVanish.Value = false;
            host.Spawn("PandorasBox", challenger).RequestPickup(challenger.photonView);
            Assert.Equal("PandorasBox", Slots(challenger)[2]);
        }
    }
}
