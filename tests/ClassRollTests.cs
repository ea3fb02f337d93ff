/*
 * Drives the class roll in a simulated room. Each test builds a Host, changes config entries, and
 * advances time with Run so the roll and its effects take place. It then checks classes through
 * the host's manager, lines on Screen, or a character's statuses.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;

public class ClassRollTests
{
    [Fact]
    public void Roll_KeepsEachClassWithinItsBounds_AndNeverGivesADisabledClass()
    {
        using var host = new Host("Host", "Alice", "Bob", "Carol", "Dave");
        // There are five players: Host, Alice, Bob, Carol and Dave. Doctor's minimum of 3 must be
        // met and Explorer is capped at 1, so Leader takes the remaining 1 or 2. The maxima of 5
        // never bind.
        host.OnlyClasses(ClassType.Explorer, ClassType.Leader, ClassType.Doctor);
        Host.Group<int>(ClassType.Explorer, "MaxPlayers").Value = 1;
        // Weightless, Doctor comes only to fill its minimum.
        Host.Group<int>(ClassType.Doctor, "Weight").Value = 0;
        Host.Group<int>(ClassType.Doctor, "MinPlayers").Value = 3;
        Host.Group<int>(ClassType.Doctor, "MaxPlayers").Value = 5;
        Host.Group<int>(ClassType.Leader, "MaxPlayers").Value = 5;

        host.Run(1f);

        var classes = Character.AllCharacters.Select(host.Manager.GetClassOf).ToList();
        Assert.All(classes, t => Assert.Contains(t, new[] { ClassType.Explorer, ClassType.Leader, ClassType.Doctor }));
        Assert.Equal(3, classes.Count(t => t == ClassType.Doctor));
        Assert.True(classes.Count(t => t == ClassType.Explorer) <= 1);
    }

    [Fact]
    public void EatingTheReclassItem_RerollsAtMostReclassCountTimes()
    {
        using var host = new Host();
        ModConfig.General.ReclassEnabled.Value = true;
        ModConfig.General.ReclassCount.Value = 1;
        host.Run(1f);
        Character alice = host["Alice"];
        ClassType rolled = host.Manager.GetClassOf(alice);

        // The reclass item is spawned at Alice and eaten with her view ID. With ReclassCount 1,
        // this first meal must change her class and put a Screen line naming both classes.
        host.Spawn(ModConfig.General.ReclassItem.Value, alice).Consume(alice.photonView.ViewID);
        host.Run(1f);
        ClassType reclassed = host.Manager.GetClassOf(alice);
        Assert.NotEqual(rolled, reclassed);
        Assert.Contains("Alice reclassed: " + rolled + " → " + reclassed, host.Screen);

        // A second meal goes past the count of 1, so her class must stay as it is.
        host.Spawn(ModConfig.General.ReclassItem.Value, alice).Consume(alice.photonView.ViewID);
        host.Run(1f);
        Assert.Equal(reclassed, host.Manager.GetClassOf(alice));
    }

    [Fact]
    public void ClassSnapshot_BroadcastByTheHost_ReadsBackOnAClient()
    {
        // Alice's machine also has the manager; it is made first, so the host's stays the one the patches call.
        HostClassManager client = null;
        using var host = new Host(() =>
            Engine.RunAs(2, () => client = new GameObject("Alice's plug-in").AddComponent<HostClassManager>()));
        host.Run(1f);

        foreach (Character character in Character.AllCharacters)
        {
            string name = null;
            // The lookup runs under actor 2 through Alice's manager, so the name comes from what
            // the host broadcast rather than the host's own state. It must equal the bilingual
            // label of each character's class on the host.
            Engine.RunAs(2, () => name = client.GetLocalClassNameByActor(character.photonView.Owner.ActorNumber));
            Assert.Equal(ClassLedger.DescribeBilingual(host.Manager.GetClassOf(character)), name);
        }
    }

    [Fact]
    public void HostApiStatusChange_OnAnotherPlayersCharacter_LandsOnItsStatuses()
    {
        using var host = new Host();
        Character bob = host["Bob"];
        Assert.False(bob.photonView.IsMine);

        HostApi.ApplyStatus(bob, CharacterAfflictions.STATUSTYPE.Poison, 0.25f);

        Assert.Equal(0.25f, bob.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Poison), 3);
    }
}
