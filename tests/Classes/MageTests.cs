/*
 * Checks the Mage class's scroll effects by reading a scroll and watching who is affected and how.
 * Only sets the named effect weights to 10 and all the rest to 0, so each read fires a known
 * effect. Read spawns the configured scroll at a character and consumes it as them. A human reader
 * is petrified and the effect waits out a delay. With isSkeleton set, the read curses instead, and
 * the skeleton effects and their chaining are covered. Carol is moved 100 units off whenever a
 * test needs someone out of range.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class MageTests
    {
        /// <summary>
        /// Only walks this list, so a weight left out of it would keep its config value and could
        /// fire alongside the chosen effects.
        /// </summary>
        private static readonly string[] Effects =
        {
            "WeightBuff", "WeightStamina", "WeightInvincible", "WeightEnlighten", "WeightCleanse", "WeightHeal", "WeightAntiGrav",
            "WeightTeleport", "WeightRevive", "WeightBlood", "WeightSacrifice", "WeightSwap", "WeightDisaster", "WeightPlague",
            "WeightCorpse", "WeightRevenant", "WeightBacklash",
        };

        /// <summary>Every effect weight 0 but those named.</summary>
        private static void Only(params string[] weights)
        {
            foreach (string w in Effects) Host.Group<int>(ClassType.Mage, w).Value = weights.Contains(w) ? 10 : 0;
        }

        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Mage (enabled, as the tornado patch needs, but weightless).</summary>
        private static Host Room()
        {
            var host = new Host().Quiet(ClassType.Mage);
            ModConfig.Mage.Weight.Value = 0;
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Mage);
            return host;
        }

        /// <summary>
        /// Bypasses the timed scroll grant; consuming with the mage's view ID makes the mage the
        /// reader.
        /// </summary>
        private static void Read(Host host, Character mage) =>
            host.Spawn(ModConfig.Mage.ScrollItem.Value, mage).Consume(mage.photonView.ViewID);

        [Fact]
        public void Mage_GetsScrollsOverTime_AndAHumanScrollPetrifiesThenFiresItsOneEffectOnThoseInRange()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            carol.transform.position = new Vector3(100f, 0f, 0f);
            ModConfig.Mage.ScrollIntervalSeconds.Value = 2f;
            Only("WeightBuff");

            host.Run(1.5f);
            Assert.Equal(ModConfig.Mage.ScrollItem.Value, alice.player.itemSlots[0].ToString());

            alice.HoldSlot(0);
            alice.data.currentItem.Consume(alice.photonView.ViewID);
            host.Run(0.1f);
            // 0.1 s after reading, the reader has 0.05 petrify, but the effect has not fired yet:
            // it waits for HumanDelaySeconds, left at its default.
            Assert.Equal(0.05f, Status(alice, Petrify), 3);
            Assert.False(Has(alice, Affliction.AfflictionType.FasterBoi));

            host.Run(3f);
            Assert.True(Has(alice, Affliction.AfflictionType.FasterBoi));
            Assert.True(Has(bob, Affliction.AfflictionType.FasterBoi));
            Assert.False(Has(carol, Affliction.AfflictionType.FasterBoi));
            Assert.Contains("Mage · Scroll: Alice triggered 【Enhance】", host.Screen);
        }

        [Fact]
        public void Mage_CleanseAndAntiGravity_TickEverySecondOnThoseInRange_ForTheirDuration()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            carol.transform.position = new Vector3(100f, 0f, 0f);
            // A zero delay lets the effect start at once, so the 3 s run covers the full 2 s
            // cleanse.
            ModConfig.Mage.HumanDelaySeconds.Value = 0f;
            ModConfig.Mage.CleanseDuration.Value = 2f;
            ModConfig.Mage.CleansePerSecond.Value = 0.1f;
            bob.refs.afflictions.SetStatus(Poison, 0.5f);
            carol.refs.afflictions.SetStatus(Poison, 0.5f);
            Only("WeightCleanse");

            Read(host, alice);
            host.Run(3f);
            // Two seconds at 0.1 per second take Bob's poison from 0.5 to 0.3.
            Assert.Equal(0.3f, Status(bob, Poison), 3);
            Assert.Equal(0.5f, Status(carol, Poison), 3);

            ModConfig.Mage.AntiGravDuration.Value = 6f;
            ModConfig.Mage.AntiGravInterval.Value = 5f;
            Only("WeightAntiGrav");
            Read(host, alice);
            host.Run(1f);
            // One sphere per player in range, with Carol out: Host, Alice and Bob make 3.
            Assert.Equal(3, Object.FindObjectsOfType<Peak.AntiSphere>().Length);
            host.Run(5f);
            // A second wave at the 5 s interval doubles them to 6; the 6 s duration ends before a
            // third wave, and the spheres already made remain.
            Assert.Equal(6, Object.FindObjectsOfType<Peak.AntiSphere>().Length);
            host.Run(5f);
            Assert.Equal(6, Object.FindObjectsOfType<Peak.AntiSphere>().Length);
        }

        [Fact]
        public void Mage_EnlightenTeleportAndRevive_ActOnTheRightPlayers_AndFallBackWhenNoOneQualifies()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            ModConfig.Mage.HumanDelaySeconds.Value = 0f;
            ModConfig.General.MageEffectNotify.Value = false;
            Only("WeightEnlighten");
            Read(host, alice);
            host.Run(0.5f);
            Assert.Equal(0.5f, bob.data.extraStamina, 3);
            Assert.Equal(0f, alice.data.extraStamina, 3);

            Only("WeightTeleport");
            Read(host, alice);
            host.Run(0.5f);
            // Bob is still at his start of x 4, so with everyone close this read moves him
            // nowhere.
            Assert.Equal(new Vector3(4f, 0f, 0f), bob.Center);

            Vector3 far = new Vector3(100f, 0f, 0f);
            carol.transform.position = far;
            Read(host, alice);
            host.Run(0.5f);
            // With Carol 100 units out, the next read brings Alice, Bob and Host to her spot.
            Assert.Equal(far, alice.Center);
            Assert.Equal(far, bob.Center);
            Assert.Equal(far, host["Host"].Center);

            Only("WeightRevive");
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            Read(host, alice);
            host.Run(0.5f);
            Assert.False(bob.data.dead);
            // The dead Bob comes back 1 to 2 units from the reader.
            Assert.InRange(Vector3.Distance(bob.Center, alice.Center), 1f, 2f);

            // No one is dead now, so the revive read falls back to clearing the reader's 0.4
            // poison.
            alice.refs.afflictions.SetStatus(Poison, 0.4f);
            Read(host, alice);
            host.Run(0.5f);
            Assert.Equal(0f, Status(alice, Poison), 3);
            // With MageEffectNotify off, no effect message reaches the screen.
            Assert.DoesNotContain("Mage ·", host.Screen);
        }

        [Fact]
        public void SkeletonMage_ChainsEveryEffectOnceAtChanceOne_ThenStops()
        {
            using var host = Room();
            Character alice = host["Alice"];
            alice.data.isSkeleton = true;
            ModConfig.Mage.ChainChance.Value = 1f;
            ModConfig.Mage.ChainIntervalSeconds.Value = 0f;

            Read(host, alice);
            // A skeleton's read curses the reader by 0.05 at once.
            Assert.Equal(0.05f, Status(alice, Curse), 3);
            host.Run(2f);

            // Each chained trigger line for Alice is cut from its bracket on, which leaves the
            // effect name; 8 distinct names among 8 lines means each effect fired exactly once.
            string[] fired = host.Log.Where(l => l.Contains("黑魔法：Alice 触发第")).Select(l => l.Substring(l.IndexOf('【'))).ToArray();
            Assert.Equal(8, fired.Distinct().Count());
            Assert.Equal(8, fired.Length);
            Assert.Contains(host.Log, l => l.Contains("Alice 无更多可触发效果"));
        }

        [Fact]
        public void SkeletonMage_Disaster_TornadoStaysPutWithoutASpawner_DriftsWithOne_AndGoesAfterItsLifetime()
        {
            using var host = Room();
            Character alice = host["Alice"];
            alice.data.isSkeleton = true;
            ModConfig.Mage.ChainChance.Value = 0f;
            ModConfig.Mage.DisasterLifetime.Value = 2f;
            Only("WeightDisaster");

            Read(host, alice);
            host.Run(0.5f);
            Tornado tornado = Object.FindObjectsOfType<Tornado>().Single();
            Vector3 at = tornado.transform.position;
            Assert.Contains(Character.AllCharacters, c => c.Center == at);
            Assert.Equal(6, alice.refs.balloons.tiedBalloons.Count);
            Assert.True(Has(alice, Affliction.AfflictionType.Fortified));
            host.Run(1f);
            // Without a TornadoSpawner the tornado has not moved in 1 s, and after its 2 s
            // lifetime it is gone.
            Assert.Equal(at, tornado.transform.position);
            host.Run(1f);
            Assert.Empty(Object.FindObjectsOfType<Tornado>());

            PhotonNetwork.InstantiateRoomObject("TornadoSpawner", new Vector3(0f, 0f, 50f), Quaternion.identity);
            Read(host, alice);
            host.Run(0.1f);
            tornado = Object.FindObjectsOfType<Tornado>().Single();
            // With a spawner present, the tornado's target is a child of TornadoPoints, and the
            // tornado closes more than 4 units on it in 1 s.
            Assert.Equal("TornadoPoints", tornado.target.parent.name);
            float before = Vector3.Distance(tornado.transform.position, tornado.target.position);
            host.Run(1f);
            Assert.True(Vector3.Distance(tornado.transform.position, tornado.target.position) < before - 4f);
        }

        [Fact]
        public void SkeletonMage_SwapAndRevenant_ActOnTheRightPlayers_AndFallBackWhenNoOneQualifies()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            alice.data.isSkeleton = true;
            ModConfig.Mage.ChainChance.Value = 0f;
            Only("WeightSwap");

            Read(host, alice);
            host.Run(0.5f);
            // With everyone close, the swap falls back to giving Alice a WarpFungus in slot 0.
            Assert.Equal("WarpFungus", alice.player.itemSlots[0].ToString());

            Vector3 far = new Vector3(100f, 0f, 0f), here = alice.Center;
            carol.transform.position = far;
            Read(host, alice);
            host.Run(0.5f);
            // Carol, 100 units out, is swapped with Alice: each ends at the other's old spot.
            Assert.Equal(far, alice.Center);
            Assert.Equal(here, carol.Center);

            Only("WeightRevenant");
            bob.photonView.RPC("RPCA_Die", RpcTarget.All);
            Read(host, alice);
            host.Run(0.5f);
            Assert.False(bob.data.dead);
            Assert.True(bob.data.isSkeleton);
            // Bob revives as a skeleton 1 to 2 units from the reader.
            Assert.InRange(Vector3.Distance(bob.Center, alice.Center), 1f, 2f);

            Read(host, alice);
            host.Run(1f);
            // No one is dead for this read, so a Scoutmaster appears instead, aimed at Alice from
            // 10 units away.
            Scoutmaster scoutmaster = Object.FindObjectsOfType<Scoutmaster>().Single();
            Assert.Equal(alice, scoutmaster.currentTarget);
            Assert.Equal(10f, Vector3.Distance(scoutmaster.transform.position, alice.Center), 2);
        }

        [Fact]
        public void SkeletonMage_BloodScalesWithTheHumansHit_AndBacklashCursesAndPetrifiesEveryoneInRange()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            alice.data.isSkeleton = true;
            carol.transform.position = new Vector3(100f, 0f, 0f);
            ModConfig.Mage.ChainChance.Value = 0f;
            Only("WeightBlood");

            Read(host, alice);
            host.Run(0.5f);
            Assert.Equal(0.1f, Status(bob, Injury), 3);
            Assert.Equal(0.2f, bob.data.extraStamina, 3);
            Assert.True(Has(bob, Affliction.AfflictionType.FasterBoi));
            Assert.Equal(0f, Status(carol, Injury), 3);
            // The reader's curse is the scroll's 0.05 plus 0.025 for each of the 2 humans hit; her
            // stamina is 0.25 per human, so 0.5.
            Assert.Equal(0.05f + 2 * 0.025f, Status(alice, Curse), 3);
            Assert.Equal(2 * 0.25f, alice.data.extraStamina, 3);
            Assert.True(Has(alice, Affliction.AfflictionType.Fortified));

            Only("WeightBacklash");
            Read(host, alice);
            host.Run(0.5f);
            Assert.Equal(0.1f, Status(bob, Curse), 3);
            Assert.Equal(0.1f, Status(bob, Petrify), 3);
            Assert.Equal(0.1f, Status(alice, Petrify), 3);
            Assert.Equal(0f, Status(carol, Curse), 3);
        }
    }
}
