/*
 * Checks the on-screen toast feed. Assignment, reclass and ability toasts must show both on the
 * host's screen and in the GUI drawn by a client-side manager for Alice. Each hat toast reaches
 * only its own player. The feed shows at most five toasts, drops the oldest first, and each lasts
 * eight seconds.
 */
using System.Collections.Generic;
using RollOfTheScout;
using Xunit;

namespace General
{
    public class ToastTests
    {
        [Fact]
        public void AssignmentReclassAndAbilityToasts_ReachTheHostsScreen_AndAClient()
        {
            // Start also hands back alice, a second manager for Alice's machine, whose drawn GUI
            // is read later through AliceMachine.OnGui.
            using var host = AliceMachine.Start(out HostClassManager alice);
            // No other toasts, so that it stays clear which five show.
            QuietClasses.Only(host);
            ModConfig.General.HalloweenPumpkinHat.Value = true;
            host.Run(4f);
            Character me = host["Host"], bob = host["Bob"];
            // Bob's class is kept before the reclass so that the expected toast can name both his
            // old class and his new one.
            ClassType rolled = host.Manager.GetClassOf(bob);
            host.Spawn(ModConfig.General.ReclassItem.Value, bob).Consume(bob.photonView.ViewID);
            // A Pacifist's reach is a kick; with nobody in front of the host it misses.
            Host.Group<bool>(ClassType.Pacifist, "Enabled").Value = true;
            host.Ledger.ForceAssign(me, ClassType.Pacifist);
            // Sending the reach RPC to all makes the host try the kick, and the 0.1 seconds of
            // play let the miss toast appear.
            me.refs.view.RPC("RPCA_StartReaching", Photon.Pun.RpcTarget.All);
            host.Run(0.1f);

            var toasts = new List<string>
            {
                "Carol class: " + host.Manager.GetClassOf(host["Carol"]),
                "Bob reclassed: " + rolled + " → " + host.Manager.GetClassOf(bob),
                "Pacifism?: Host missed the kick",
            };
            List<string> onAlicesScreen = AliceMachine.OnGui(alice, AliceMachine.Actor);
            foreach (string toast in toasts)
            {
                Assert.Contains(toast, host.Screen);
                Assert.Contains(onAlicesScreen, drawn => drawn.Contains(toast));
            }
            // Each player's hat toast goes to that player alone.
            Assert.Single(onAlicesScreen, drawn => drawn.Contains("Happy Halloween!"));
        }

        [Fact]
        public void AtMostFiveToastsShow_TheOldestGoingFirst_EachForEightSeconds()
        {
            // Six players give six assignment toasts, one more than the feed can show.
            using var host = new Host("Host", "Alice", "Bob", "Carol", "Dave", "Eve");
            QuietClasses.Only(host);
            host.Run(7.5f);
            // At 7.5 seconds the host's own toast has been pushed out while the five others
            // remain.
            Assert.DoesNotContain("Host class:", host.Screen);
            foreach (string nick in new[] { "Alice", "Bob", "Carol", "Dave", "Eve" })
                Assert.Contains(nick + " class: " + host.Manager.GetClassOf(host[nick]), host.Screen);

            // One more second takes the toasts past eight seconds, so every class toast is gone.
            host.Run(1f);
            Assert.DoesNotContain(" class: ", host.Screen);
        }
    }
}
