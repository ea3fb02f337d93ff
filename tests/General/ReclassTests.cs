/*
 * Checks the two ways to change class mid-run: playing the configured emote and eating the
 * configured reclass item. A reclass needs the switch on, a living player and another class with
 * room. An emote must also be the player's own and not one forced by a class effect. A refused
 * attempt does not use up ReclassCount. Emote comes from the static Host import, and Eat spawns
 * the item for the character and consumes it.
 */
using Photon.Pun;
using RollOfTheScout;
using Xunit;
using static Host;

namespace General
{
    public class ReclassTests
    {
        private static void Eat(Host host, Character c) => host.Spawn(ModConfig.General.ReclassItem.Value, c).Consume(c.photonView.ViewID);

        [Fact]
        public void PlayingTheReclassEmote_Reclasses()
        {
            using var host = new Host();
            // A fixed seed makes the rolled and new classes repeatable.
            UnityEngine.Random.InitState(6);
            ModConfig.General.ReclassEmoteEnabled.Value = true;
            ModConfig.General.ReclassEmoteName.Value = "不行不行";
            host.Run(1f);
            Character alice = host["Alice"];
            ClassType rolled = host.Manager.GetClassOf(alice);

            Emote(alice, "A_Scout_Emote_Nono");

            ClassType reclassed = host.Manager.GetClassOf(alice);
            Assert.NotEqual(rolled, reclassed);
            host.Run(0.1f);
            // The on-screen line names the old and new class, as in "Alice reclassed: Leader →
            // Explorer".
            Assert.Contains("Alice reclassed: " + rolled + " → " + reclassed, host.Screen);
        }

        [Fact]
        public void EmoteReclass_NeedsTheSwitch_TheConfiguredEmote_ALivingPlayer_AndNotAForcedEmote()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Explorer, ClassType.Leader);
            Host.Group<int>(ClassType.Explorer, "MaxPlayers").Value = 0;
            Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 0;
            ModConfig.General.ReclassCount.Value = 5;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            ClassType aliceClass = host.Manager.GetClassOf(alice), bobClass = host.Manager.GetClassOf(bob);

            // Three refusals follow: the emote switch is still off, then the wrong emote, then a
            // dead player.
            Emote(alice, "A_Scout_Emote_Nono");
            ModConfig.General.ReclassEmoteEnabled.Value = true;
            Emote(alice, "A_Scout_Emote_Flex");
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            Emote(bob, "A_Scout_Emote_Nono");
            Assert.Equal(aliceClass, host.Manager.GetClassOf(alice));
            Assert.Equal(bobClass, host.Manager.GetClassOf(bob));

            // A forced emote is not the player's own: the Dancer's forced dance may not reclass, nor be the reclass emote.
            host.Ledger.ForceAssign(alice, ClassType.Dancer);
            ModConfig.Dancer.DanceEmoteNames.Value = "A_Scout_Emote_Nope";
            bob.ReviveCharacter(false);
            Emote(alice, "A_Scout_Emote_Dance");
            // Alice's dance forces the configured emote on Bob, yet his class stays the same.
            Assert.Equal("A_Scout_Emote_Nope", bob.refs.animations.lastEmote);
            Assert.Equal(bobClass, host.Manager.GetClassOf(bob));
            // Making the forced emote the reclass emote is logged as a conflict, and Bob playing
            // it still does not reclass.
            ModConfig.General.ReclassEmoteName.Value = "A_Scout_Emote_Nope";
            Emote(bob, "A_Scout_Emote_Nope");
            Assert.Equal(bobClass, host.Manager.GetClassOf(bob));
            Assert.Contains(host.Log, l => l.Contains("与职业效果强制播放的表情冲突"));

            // The same emote played by Bob himself counts.
            ModConfig.General.ReclassEmoteName.Value = "NoNo";
            Emote(bob, "A_Scout_Emote_Nope");
            Assert.NotEqual(bobClass, host.Manager.GetClassOf(bob));
        }

        [Fact]
        public void ItemReclass_IsRefused_WhenSwitchedOff_OrNoOtherClassIsFree_WithoutUsingTheCount_AndOneMealCountsOnce()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Leader);
            Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 0;
            // One reclass is allowed. The two refused meals below must not use it up, since the
            // third one still reclasses.
            ModConfig.General.ReclassCount.Value = 1;
            host.Run(1f);
            Character alice = host["Alice"];

            ModConfig.General.ReclassEnabled.Value = false;
            Eat(host, alice);
            host.Run(1f);
            ModConfig.General.ReclassEnabled.Value = true;
            Eat(host, alice);
            host.Run(1f);
            Assert.Equal(ClassType.Leader, host.Manager.GetClassOf(alice));

            // Enabling Explorer gives Alice a free class to move to.
            Host.Group<bool>(ClassType.Explorer, "Enabled").Value = true;
            Eat(host, alice);
            Assert.Equal(ClassType.Explorer, host.Manager.GetClassOf(alice));

            // The eating patch and the game's consume event both report the meal: one reclass, not two.
            ModConfig.General.ReclassCount.Value = 5;
            host.Run(1f);
            Eat(host, alice);
            // With only Leader and Explorer enabled, one reclass moves Alice from Explorer back to
            // Leader.
            Assert.Equal(ClassType.Leader, host.Manager.GetClassOf(alice));
        }
    }
}
