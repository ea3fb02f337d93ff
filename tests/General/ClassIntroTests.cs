/*
 * Checks that the local player's class intro appears only while Tab shows the class list, follows
 * each reassignment, and disappears when Tab is released. Each ForceAssign or key change is
 * followed by 0.1 s of play so the screen text is rebuilt before it is read.
 */
using RollOfTheScout;
using UnityEngine;
using Xunit;

namespace General
{
    public class ClassIntroTests
    {
        [Fact]
        public void TheLocalPlayersIntro_ShowsOnlyWithTheClassList_AndFollowsTheirClass()
        {
            using var host = new Host();
            host.OnlyClasses();
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Leader);
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            // The list shows Alice, but the host's own player has no class to introduce.
            Assert.Contains("Alice：" + ClassLedger.DescribeBilingual(ClassType.Leader), host.Screen);
            Assert.DoesNotContain(ClassIntroText.TitlePrefix, host.Screen);

            Character me = host["Host"];
            host.Ledger.ForceAssign(me, ClassType.Scout);
            host.Run(0.1f);
            Assert.Contains(ClassIntroText.TitlePrefix + ClassLedger.DescribeBilingual(ClassType.Scout), host.Screen);
            // Under the title comes the class's keywords line, a newline, then its intro, both
            // looked up by the class's int value.
            Assert.Contains(ClassIntroText.KeywordsLine((int)ClassType.Scout) + "\n" + ClassIntroText.Intro((int)ClassType.Scout), host.Screen);

            host.Ledger.ForceAssign(me, ClassType.Dancer);
            host.Run(0.1f);
            Assert.Contains(ClassIntroText.TitlePrefix + ClassLedger.DescribeBilingual(ClassType.Dancer), host.Screen);
            // Switching to Dancer replaces the Scout intro rather than adding a second one.
            Assert.DoesNotContain(ClassIntroText.TitlePrefix + ClassLedger.DescribeBilingual(ClassType.Scout), host.Screen);

            Input.Release(KeyCode.Tab);
            host.Run(0.1f);
            // Releasing Tab hides the intro along with the list.
            Assert.DoesNotContain(ClassIntroText.TitlePrefix, host.Screen);
        }
    }
}
