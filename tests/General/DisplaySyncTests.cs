using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    /// <summary>A room where Alice's machine (actor 2) also runs the plug-in's manager, and what a manager's OnGUI draws.</summary>
    internal static class AliceMachine
    {
        public const int Actor = 2;

        /// <summary>Alice's manager is made before the plug-in, so the host's stays the one the patches call.</summary>
        public static Host Start(out HostClassManager alice)
        {
            HostClassManager made = null;
            var host = new Host(() => Engine.RunAs(Actor, () => made = new GameObject("Alice's plug-in").AddComponent<HostClassManager>()));
            alice = made;
            return host;
        }

        /// <summary>The class name Alice's machine knows for that character's player, empty when none.</summary>
        public static string ClassShownFor(HostClassManager alice, Character character)
        {
            string name = null;
            Engine.RunAs(Actor, () => name = alice.GetLocalClassNameByActor(character.photonView.Owner.ActorNumber));
            return name;
        }

        /// <summary>
        /// The labels the manager's OnGUI draws on that machine while the native overlay is not ready. The overlay is one
        /// per process, so it is put away first; the next frame makes it again.
        /// </summary>
        public static List<string> OnGui(HostClassManager manager, int machine)
        {
            FieldInfo root = typeof(RollOfTheScout.PeakNativeUi.NativeOverlay).GetField("_root", BindingFlags.NonPublic | BindingFlags.Static);
            Object.Destroy((GameObject)root.GetValue(null));
            root.SetValue(null, null);
            GUI.Drawn.Clear();
            Engine.RunAs(machine, () => typeof(HostClassManager).GetMethod("OnGUI", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null));
            return new List<string>(GUI.Drawn);
        }
    }

    internal static class QuietClasses
    {
        /// <summary>Explorers and Scouts only, any number of each: no ability of theirs shows a toast or changes a class.</summary>
        public static void Only(Host host)
        {
            host.OnlyClasses(ClassType.Explorer, ClassType.Scout);
            Host.Group<int>(ClassType.Explorer, "MaxPlayers").Value = Host.Group<int>(ClassType.Scout, "MaxPlayers").Value = 0;
        }
    }

    public class DisplaySyncTests
    {
        private static void Send(int fromActor, string tag, string snapshot) => Engine.RunAs(fromActor, () => PhotonNetwork.RaiseEvent(197,
            new object[] { tag, (byte)1, snapshot }, new RaiseEventOptions { TargetActors = new[] { AliceMachine.Actor } }, SendOptions.SendReliable));

        [Fact]
        public void TheHostsClasses_ReachAClient_WhoseListAndIntroShowThem()
        {
            using var host = AliceMachine.Start(out HostClassManager alice);
            QuietClasses.Only(host);
            host.Run(1f);
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);

            List<string> drawn = AliceMachine.OnGui(alice, AliceMachine.Actor);
            foreach (Character character in Character.AllCharacters)
                Assert.Contains(character.characterName + "：" + ClassLedger.DescribeBilingual(host.Manager.GetClassOf(character)), drawn);
            int aliceClass = (int)host.Manager.GetClassOf(host["Alice"]);
            Assert.Contains(ClassIntroText.TitlePrefix + ClassLedger.DescribeBilingual((ClassType)aliceClass), drawn);
            Assert.Contains(ClassIntroText.KeywordsLine(aliceClass) + "\n" + ClassIntroText.Intro(aliceClass), drawn);
        }

        [Fact]
        public void AChange_ReachesTheClient_AtOnceWhenMarked_ElseWithinFiveSeconds()
        {
            using var host = AliceMachine.Start(out HostClassManager alice);
            QuietClasses.Only(host);
            host.Run(1f);

            // A new player's roll marks the snapshot changed.
            Character dave = GameSession.AddPlayer("Dave");
            host.Run(0.1f);
            Assert.Equal(ClassLedger.DescribeBilingual(host.Manager.GetClassOf(dave)), AliceMachine.ClassShownFor(alice, dave));

            // A class set straight in the ledger goes out with the next periodic snapshot.
            Character bob = host["Bob"];
            ClassType other = host.Manager.GetClassOf(bob) == ClassType.Scout ? ClassType.Explorer : ClassType.Scout;
            host.Ledger.ForceAssign(bob, other);
            host.Run(1f);
            Assert.NotEqual(ClassLedger.DescribeBilingual(other), AliceMachine.ClassShownFor(alice, bob));
            host.Run(4.5f);
            Assert.Equal(ClassLedger.DescribeBilingual(other), AliceMachine.ClassShownFor(alice, bob));
        }

        [Fact]
        public void WithSyncOff_NothingReachesTheClient_WhoIgnoresEventsNotFromTheHostOrUntagged()
        {
            using var host = AliceMachine.Start(out HostClassManager alice);
            ModConfig.General.DisplaySync.Value = false;
            host.Run(1f);
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Empty(AliceMachine.OnGui(alice, AliceMachine.Actor));

            // Alice as a Scout (code 10), sent by Bob's machine, then by the host under another tag.
            Send(3, Plugin.Guid, "2:2:10");
            Send(1, "some.other.mod", "2:2:10");
            host.Run(0.1f);
            Assert.Equal("", AliceMachine.ClassShownFor(alice, host["Alice"]));
            Send(1, Plugin.Guid, "2:2:10");
            host.Run(0.1f);
            Assert.Equal(ClassLedger.DescribeBilingual(ClassType.Scout), AliceMachine.ClassShownFor(alice, host["Alice"]));
        }
    }
}
