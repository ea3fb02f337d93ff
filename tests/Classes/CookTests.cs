/*
 * Tests of the Cook class. Room lets everyone roll Pacifist with the stove, food and stress timers
 * at zero, then forces Alice into Cook after the first second. Hold writes a new instance of a
 * prefab into the third slot and selects it, so cooking and eating act on a known item in hand
 * whatever else is carried. Cooking is driven through ItemCooking.FinishCookingImpl and eating
 * through Consume, and the checks read Hunger, Injury, Poison, Drowsy and extra stamina.
 */
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class CookTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Cook, with the timed abilities far off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            ModConfig.Cook.StoveIntervalSeconds.Value = 0f;
            ModConfig.Cook.FoodIntervalSeconds.Value = 0f;
            ModConfig.Cook.StressIntervalSeconds.Value = 0f;
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Cook);
            return host;
        }

        /// <summary>An item of that prefab in the character's hand, from its last slot.</summary>
        private static Item Hold(Character c, string prefabName)
        {
            ItemDatabase.TryGetItem(prefabName, out Item prefab);
            // A new Guid is written each call, replacing whatever the third slot held.
            c.player.itemSlots[2].SetItem(prefab, new ItemInstanceData(System.Guid.NewGuid()));
            c.HoldSlot(2);
            return c.data.currentItem;
        }

        [Fact]
        public void Cook_GetsAStoveEachLevel_AndCookingANewFoodFeedsEveryoneInRangeOnce()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Cook);
            Host.Group<int>(ClassType.Cook, "MaxPlayers").Value = 0;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"], carol = host["Carol"];
            // With Cook as the only class, Alice starts with a PortableStovetopItem in slot 0.
            Assert.Equal(new[] { "PortableStovetopItem", "(empty)", "(empty)" }, Slots(alice));
            // Carol is moved 100 units away, out of range, and everyone starts at 0.5 Hunger.
            carol.transform.position = new Vector3(100f, 0f, 0f);
            foreach (Character c in Character.AllCharacters) c.refs.afflictions.SetStatus(Hunger, 0.5f);

            ItemCooking cooking = Hold(alice, "Apple Berry Red").GetComponent<ItemCooking>();
            // Cooking the same apple twice feeds only once. Bob and Alice drop to 0.45 Hunger and
            // Bob gains 0.05 stamina, while Carol stays at 0.5.
            cooking.FinishCookingImpl();
            cooking.FinishCookingImpl();
            Assert.Equal(0.45f, Status(bob, Hunger), 3);
            Assert.Equal(0.05f, bob.data.extraStamina, 3);
            Assert.Equal(0.45f, Status(alice, Hunger), 3);
            Assert.Equal(0.5f, Status(carol, Hunger), 3);
            // Cooking a RopeSpool, which is not food, changes nothing.
            Hold(alice, "RopeSpool").GetComponent<ItemCooking>().FinishCookingImpl();
            Assert.Equal(0.45f, Status(bob, Hunger), 3);

            // After the stove is emptied out and a campfire is lit, Alice gets a stove back in
            // slot 0.
            alice.player.itemSlots[0].EmptyOut();
            host.Run(8f);
            PhotonNetwork.InstantiateRoomObject("Campfire", Vector3.zero, Quaternion.identity).GetComponent<Campfire>().Light_Rpc();
            host.Run(1f);
            Assert.Equal("PortableStovetopItem", Slots(alice)[0]);
        }

        [Fact]
        public void Cook_EatingCookedFoodHeals_RawFoodHurtsUnlessBlacklisted_AndNonFoodDoesNothing()
        {
            using var host = Room();
            Character alice = host["Alice"];
            alice.refs.afflictions.SetStatus(Injury, 0.2f);

            Item cooked = Hold(alice, "Apple Berry Red");
            cooked.GetComponent<ItemCooking>().FinishCookingImpl();
            // The stamina the cooking itself gave is saved, so the eating bonus can be measured on
            // its own.
            float supplied = alice.data.extraStamina;
            cooked.Consume(alice.photonView.ViewID);
            // Eating the cooked apple heals 0.025 Injury, from 0.2 to 0.175, and adds 0.1 stamina.
            Assert.Equal(0.175f, Status(alice, Injury), 3);
            Assert.Equal(supplied + 0.1f, alice.data.extraStamina, 3);

            // A raw apple adds 0.1 Injury to reach 0.275, plus 0.2 Poison and 0.3 Drowsy.
            Hold(alice, "Apple Berry Red").Consume(alice.photonView.ViewID);
            Assert.Equal(0.275f, Status(alice, Injury), 3);
            Assert.Equal(0.2f, Status(alice, Poison), 3);
            Assert.Equal(0.3f, Status(alice, Drowsy), 3);

            // An Energy Drink and a RopeSpool leave Injury and Poison unchanged.
            Hold(alice, "Energy Drink").Consume(alice.photonView.ViewID);
            host.Spawn("RopeSpool", alice).Consume(alice.photonView.ViewID);
            Assert.Equal(0.275f, Status(alice, Injury), 3);
            Assert.Equal(0.2f, Status(alice, Poison), 3);
        }

        [Fact]
        public void Cook_GetsFoodOnlyNearALogistician_AndGrowsDrowsyNearAHungryPlayer()
        {
            using var host = Room();
            Character alice = host["Alice"], bob = host["Bob"];
            ModConfig.Cook.FoodPool.Value = "TrailMix";
            ModConfig.Cook.FoodIntervalSeconds.Value = 1f;
            // With only Pacifists around, two seconds of one-second food ticks give no food.
            host.Run(2f);
            Assert.Equal(new[] { "PortableStovetopItem", "(empty)", "(empty)" }, Slots(alice));

            host.Ledger.ForceAssign(bob, ClassType.Logistician);
            // Once Bob is a Logistician, the TrailMix from the pool lands in slot 1.
            host.Run(2f);
            Assert.Equal("TrailMix", Slots(alice)[1]);

            ModConfig.Cook.FoodIntervalSeconds.Value = 0f;
            ModConfig.Cook.StressIntervalSeconds.Value = 1f;
            // The food timer is turned off and the stress timer on. Drowsy stays at zero until Bob
            // is hungry, then reaches at least 0.05.
            host.Run(2f);
            Assert.Equal(0f, Status(alice, Drowsy), 3);
            bob.refs.afflictions.SetStatus(Hunger, 0.5f);
            host.Run(2f);
            Assert.True(Status(alice, Drowsy) >= 0.05f);
        }
    }
}
