/*
 * Drives scene loads and a room leave through the Host harness to check when a class run starts
 * and ends. A run starts only on a gameplay level, not on the title. It ends on reaching the
 * Airport scene or on leaving the room, and the next level rolls everyone again.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;

namespace General
{
    public class RunTests
    {
        [Fact]
        public void EnteringTheAirport_EndsTheRun_AndTheNextLevelStartsAFreshOne()
        {
            using var host = new Host();
            // Seeding Unity's random generator makes the class rolls repeat from one test run to
            // the next.
            UnityEngine.Random.InitState(6);
            // With one reclass per run, the last Consume can only change Alice's class if ending
            // the run gave back the use spent here.
            ModConfig.General.ReclassCount.Value = 1;
            // Only a gameplay scene starts a run.
            SceneManager.LoadScene("Title");
            host.Run(0.5f);
            Assert.DoesNotContain(host.Log, l => l.Contains("检测到新的一局开始"));
            SceneManager.LoadScene("Level_0");
            host.Run(1f);
            Assert.Contains(host.Log, l => l.Contains("检测到新的一局开始，共 4 名角色"));
            Character alice = host["Alice"];
            ClassType first = host.Manager.GetClassOf(alice);
            host.Spawn(ModConfig.General.ReclassItem.Value, alice).Consume(alice.photonView.ViewID);
            Assert.NotEqual(first, host.Manager.GetClassOf(alice));
            // ForceAssign skips rolling so the Daihao effect can be seen: a second later Alice has
            // 3 eyes, and ending the run must take them back to 0.
            host.Ledger.ForceAssign(alice, ClassType.Daihao);
            host.Run(1f);
            Assert.Equal(3, Look(alice).currentEyes);

            SceneManager.LoadScene("Airport");
            host.Run(1f);

            Assert.Contains(host.Log, l => l.Contains("一局结束"));
            // Every character, not only Alice, must have no class once the run has ended.
            Assert.All(Character.AllCharacters, c => Assert.Equal(ClassType.None, host.Manager.GetClassOf(c)));
            Assert.Equal(0, Look(alice).currentEyes);

            // A new run: everyone is rolled again and the reclass used in the last one is back.
            SceneManager.LoadScene("Level_1");
            host.Run(1f);
            Assert.All(Character.AllCharacters, c => Assert.NotEqual(ClassType.None, host.Manager.GetClassOf(c)));
            ClassType rolled = host.Manager.GetClassOf(alice);
            host.Spawn(ModConfig.General.ReclassItem.Value, alice).Consume(alice.photonView.ViewID);
            Assert.NotEqual(rolled, host.Manager.GetClassOf(alice));
        }

        [Fact]
        public void LeavingTheRoom_EndsTheRun()
        {
            using var host = new Host();
            UnityEngine.Random.InitState(6);
            // A second of play first lets the run start, so that leaving the room has a run to
            // end.
            host.Run(1f);

            PhotonNetwork.LeaveRoom();
            host.Run(0.5f);

            Assert.Contains(host.Log, l => l.Contains("一局结束"));
            Assert.All(Character.AllCharacters, c => Assert.Equal(ClassType.None, host.Manager.GetClassOf(c)));
        }
    }
}
