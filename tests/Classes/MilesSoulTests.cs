/*
 * Checks the MilesSoul class: its start curse and the rise with each level, the four gems and what
 * their pickups and uses give, the RuleZero warps and nearby stamina, freeing the souls, and how a
 * gem use is counted when the soul plays on another machine. Room force-assigns the named players
 * and caps the class at that many. Down places a character and brings them down with full injury.
 * Engine.RunAs(2, ...) runs an action on Alice's side, so the host has to learn of her gem uses.
 */
using System.Linq;
using Peak;
using Photon.Pun;
using RollOfTheScout;
using RollOfTheScout.Shared;
using UnityEngine;
using Xunit;
using Zorro.Core;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class MilesSoulTests
    {
        /// <summary>The named players are MilesSouls from the start; everyone else rolls a Pacifist without a start curse.</summary>
        private static Host Room(params string[] souls)
        {
            var host = new Host().Quiet(ClassType.MilesSoul);
            Host.Group<int>(ClassType.MilesSoul, "MaxPlayers").Value = souls.Length;
            foreach (string name in souls) host.Ledger.ForceAssign(host[name], ClassType.MilesSoul);
            return host;
        }

        private static void Down(Character c, Vector3 at)
        {
            c.transform.position = at;
            c.refs.afflictions.SetStatus(Injury, 1f);
        }

        [Fact]
        public void MilesSoul_StartsCursed_LosesOtherPickups_AndAGemUseEasesHungerAndPetrify()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"];
            Assert.Equal(0.2f, Status(me, Curse), 3);

            // The Compass picked up is lost while the gem stays, so only the gem is left, in slot
            // 0.
            host.Spawn("Compass", me).RequestPickup(me.photonView);
            Item gem = host.Pick(me, "Amulet_InfiniteStamina");
            Assert.Equal(new[] { "Amulet_InfiniteStamina", "(empty)", "(empty)" }, me.player.itemSlots.Select(s => s.ToString()));
            // The first gem pickup lifts the curse by 0.05, from 0.2 to 0.15.
            Assert.Equal(0.15f, Status(me, Curse), 3);

            me.refs.afflictions.SetStatus(Hunger, 0.3f);
            me.data.SetPetrify(40);
            gem.GetComponent<AmuletBase>().ToggleGem();
            host.Run(1f);

            // One use of this gem takes hunger from 0.3 to 0.2, gives 0.25 stamina and takes 25
            // petrify off the 40.
            Assert.Equal(0.2f, Status(me, Hunger), 3);
            Assert.Equal(0.25f, me.data.extraStamina, 3);
            Assert.Equal(15, me.data.petrifyAmount);
        }

        [Fact]
        public void Curse_RisesWithEachNewLevelButNotOnThePeak_AndComesBackWhenLoweredFromOutside()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"];
            me.refs.afflictions.SetStatus(Curse, 0.05f);
            host.Run(2f);
            // The curse lowered to 0.05 from outside is restored to its level of 0.2 within 2 s.
            Assert.Equal(0.2f, Status(me, Curse), 3);

            Campfire campfire = PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>();
            host.Run(6f);
            campfire.Light_Rpc();
            host.Run(1f);
            // Lighting a campfire counts as a new level and raises the curse by 0.05 to 0.25; on
            // the Peak the same lighting adds nothing.
            Assert.Equal(0.25f, Status(me, Curse), 3);

            Singleton<MapHandler>.Instance.currentBiome = Biome.BiomeType.Peak;
            host.Run(8f);
            campfire.Light_Rpc();
            host.Run(1f);
            Assert.Equal(0.25f, Status(me, Curse), 3);
        }

        [Fact]
        public void FirstPickupOfEachGem_LiftsCurseOnce_AndAllFourGiveTheScoutsPower()
        {
            using var host = Room("Host");
            ModConfig.MilesSoul.InitCurse.Value = 0.5f;
            host.Run(1f);
            Character me = host["Host"];
            host.Pick(me, "Amulet_Healing");
            host.Pick(me, "Amulet_Healing");
            Assert.Equal(0.5f, Status(me, Curse), 3);

            // Emptying the slots makes room for the other three gems.
            foreach (ItemSlot slot in me.player.itemSlots) slot.EmptyOut();
            me.refs.afflictions.SetStatus(Injury, 0.3f);
            me.data.SetPetrify(30);
            foreach (string gem in new[] { "Amulet_SuperJump", "Amulet_Clone", "Amulet_InfiniteStamina" }) host.Pick(me, gem);
            host.Run(0.5f);

            // Once all four gems are found, the curse is 0.25, injury and petrify are cleared, and
            // Fortified and FasterBoi are on.
            Assert.Equal(0.25f, Status(me, Curse), 3);
            Assert.Equal(0f, Status(me, Injury));
            Assert.Equal(0, me.data.petrifyAmount);
            Assert.True(Has(me, Affliction.AfflictionType.Fortified));
            Assert.True(Has(me, Affliction.AfflictionType.FasterBoi));
        }

        [Fact]
        public void EachGemUse_CountsOnceThroughAnyOfItsHooks_AndTheCloneOnlyWhenItShoots()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"];
            me.refs.afflictions.SetStatus(Hunger, 0.5f);

            Item healing = host.Pick(me, "Amulet_Healing");
            healing.GetComponent<Action_HealingGem>().RunAction();
            healing.GetComponent<AmuletBase>().ToggleGem();
            // RunAction and ToggleGem on the same Healing gem make one use, so hunger drops by 0.1
            // only once.
            Assert.Equal(0.4f, Status(me, Hunger), 3);

            host.Pick(me, "Amulet_SuperJump").GetComponent<Action_SuperJumpAmulet>().RunAction();
            Assert.Equal(0.05f, me.data.extraStamina, 3);

            Item clone = host.Pick(me, "Amulet_Clone");
            clone.GetComponent<AmuletBase>().ToggleGem();
            // Toggling the Clone gem alone counts for nothing; only its RPCA_Shoot adds 0.2
            // stamina and takes hunger from 0.4 to 0.25.
            Assert.Equal(0.05f, me.data.extraStamina, 3);
            clone.photonView.RPC("RPCA_Shoot", RpcTarget.All, me.Center + Vector3.forward);
            Assert.Equal(0.25f, me.data.extraStamina, 3);
            Assert.Equal(0.25f, Status(me, Hunger), 3);

            Item ambition = host.Pick(me, "Amulet_InfiniteStamina");
            ambition.photonView.RPC("RPC_GemActiveChanged", RpcTarget.All, false);
            // Turning the gem inactive counts as no use; turning it active adds 0.25, to 0.5.
            Assert.Equal(0.25f, me.data.extraStamina, 3);
            ambition.photonView.RPC("RPC_GemActiveChanged", RpcTarget.All, true);
            Assert.Equal(0.5f, me.data.extraStamina, 3);
        }

        [Fact]
        public void RuleZero_OnceAHealingGemIsFound_WarpsToTheDownedWithACooldown_AndEachDeathHurts()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"], alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            Down(bob, new Vector3(50f, 0f, 0f));
            host.Run(0.5f);
            // Bob goes down before any Healing gem is found, so there is no warp.
            Assert.Equal(Vector3.zero, me.Center);

            host.Pick(me, "Amulet_Healing");
            host.Run(0.5f);
            Down(carol, new Vector3(-50f, 0f, 0f));
            host.Run(0.5f);
            // Once the gem is found, Carol's fall warps the soul onto her and makes it Fortified.
            Assert.Equal(carol.Center, me.Center);
            Assert.True(Has(me, Affliction.AfflictionType.Fortified));

            Down(alice, new Vector3(0f, 0f, 50f));
            host.Run(0.5f);
            // Alice falls half a second later, inside the cooldown, so the soul stays with Carol.
            Assert.Equal(carol.Center, me.Center);

            alice.RPCA_Die();
            host.Run(1f);
            // Alice's death gives the soul 0.1 injury.
            Assert.Equal(0.1f, Status(me, Injury), 3);
        }

        [Fact]
        public void HealingFedToTheDowned_CancelsItsPetrifyAndGivesStamina_AndEveryOtherUseCountsTowardTheScoutmaster()
        {
            using var host = Room("Host");
            ModConfig.MilesSoul.GemUsesPerScoutmaster.Value = 2;
            host.Run(1f);
            Character me = host["Host"], alice = host["Alice"];
            me.data.SetPetrify(20);
            Item healing = host.Pick(me, "Amulet_Healing");
            Down(alice, alice.Center);
            host.Run(0.5f);

            // The feed RPC names the soul as feeder and the downed Alice as target before the cast
            // finishes.
            healing.photonView.RPC("SendFeedDataRPC", RpcTarget.All, me.photonView.ViewID, alice.photonView.ViewID, 1f);
            healing.FinishCastSecondary();
            host.Run(1f);
            Assert.Equal(20, me.data.petrifyAmount);
            // The feed leaves the soul's petrify at 20 and gives 0.3 stamina.
            Assert.Equal(0.3f, me.data.extraStamina, 3);

            Action_SuperJumpAmulet jump = host.Pick(me, "Amulet_SuperJump").GetComponent<Action_SuperJumpAmulet>();
            jump.RunAction();
            host.Run(1f);
            Assert.Empty(Object.FindObjectsOfType<Scoutmaster>());
            jump.RunAction();
            host.Run(1f);
            // The feed did not count toward GemUsesPerScoutmaster, so it takes the second jump to
            // reach 2 and bring a Scoutmaster after the soul.
            Assert.Same(me, Object.FindObjectsOfType<Scoutmaster>().Single().currentTarget);
        }

        [Fact]
        public void RuleZero_GivesStaminaForEachLivingPlayerNearby()
        {
            using var host = Room("Host");
            ModConfig.MilesSoul.RuleZeroNearbyInterval.Value = 2f;
            host.Run(1f);
            host["Bob"].RPCA_Die();
            host["Carol"].transform.position = new Vector3(40f, 0f, 0f);
            host.Run(1.5f);
            // By 2.5 s one 2 s tick has run; Bob is dead and Carol is 40 units off, so only Alice
            // counts, giving 0.05.
            Assert.Equal(0.05f, host["Host"].data.extraStamina, 3);
        }

        [Fact]
        public void FreeingTheSouls_CleansesEveryoneOncePerRun_AndDropsTheCurseRecord()
        {
            using var host = Room("Host");
            host.Run(1f);
            Character me = host["Host"], bob = host["Bob"];
            bob.refs.afflictions.SetStatus(Poison, 0.4f);

            GlobalEvents.OnSoulFreed(1);
            host.Run(2f);
            // The curse stays at 0 through 2 s rather than being restored, so the curse record is
            // dropped; everyone also gets 1 stamina.
            Assert.Equal(0f, Status(me, Curse));
            Assert.Equal(0f, Status(bob, Poison));
            Assert.All(Character.AllCharacters, c => Assert.Equal(1f, c.data.extraStamina, 3));
            Assert.Contains("Scoutmaster's souls freed", host.Screen);

            bob.refs.afflictions.SetStatus(Poison, 0.4f);
            GlobalEvents.OnSoulFreed(2);
            // A second soul freed in the same run cleanses nothing, so Bob's 0.4 poison stays.
            Assert.Equal(0.4f, Status(bob, Poison), 3);
        }

        [Fact]
        public void ARemoteSoulsGemUse_IsReadFromItsPetrifyRise_OncePerCooldown()
        {
            using var host = Room("Alice");
            host.Run(1f);
            Character alice = host["Alice"];
            Action_SuperJumpAmulet jump = host.Pick(alice, "Amulet_SuperJump").GetComponent<Action_SuperJumpAmulet>();
            host.Run(1f);

            Engine.RunAs(2, jump.RunAction);
            host.Run(0.6f);
            // The host sees the remote jump only through its petrify rise, giving 0.05 stamina; a
            // second use 0.6 s later is inside the cooldown and adds nothing.
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
            Engine.RunAs(2, jump.RunAction);
            host.Run(0.6f);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);

            host.Run(1f);
            Engine.RunAs(2, jump.RunAction);
            host.Run(5f);
            // After the cooldown a third use counts again, taking stamina to 0.1.
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
            Assert.Equal(5, alice.data.petrifyAmount);
        }

        [Fact]
        public void AClientWithThePlugIn_AppliesItsOwnGemUses_AndReportsThem_UntilItGoesQuiet()
        {
            using var host = Room("Alice");
            ModConfig.MilesSoul.GemUsesPerScoutmaster.Value = 1;
            // Alice's machine runs the plug-in too: its MilesSoulLocal comes after the host's.
            MilesSoulLocal local = null;
            Engine.RunAs(2, () => local = new GameObject("Alice's plug-in").AddComponent<MilesSoulLocal>());
            host.Run(1f);
            Character alice = host["Alice"];
            Action_SuperJumpAmulet jump = host.Pick(alice, "Amulet_SuperJump").GetComponent<Action_SuperJumpAmulet>();
            host.Run(1f);

            Engine.RunAs(2, jump.RunAction);
            host.Run(2f);
            Assert.Equal(0.05f, alice.data.extraStamina, 3);
            // With the client reporting its own use, the soul's petrify stays 0, and one use at
            // GemUsesPerScoutmaster 1 sends a Scoutmaster after Alice.
            Assert.Equal(0, alice.data.petrifyAmount);
            Assert.Same(alice, Object.FindObjectsOfType<Scoutmaster>().Single().currentTarget);

            Object.Destroy(local.gameObject);
            // After the client's component is destroyed and 13 s pass, the next use is read from
            // petrify again, taking stamina to 0.1.
            host.Run(13f);
            Engine.RunAs(2, jump.RunAction);
            host.Run(5f);
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
        }
    }
}
