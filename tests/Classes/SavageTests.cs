/*
 * Tests the Savage class in a room where the host's scout is the only Savage. Packaged food adds
 * 0.05 Injury per meal, while blacklisted food, raw food and other players' meals add nothing.
 * Poison and Spores are cleansed and bananas handed out on timers, and a picked-up RescueHook
 * becomes FireWood. Each test builds its room with Room, feeds through Eat and moves game time
 * with host.Run.
 */
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class SavageTests
    {
        /// <summary>The roll makes the Host the one Savage (its minimum is one) and everyone else a Firefighter.</summary>
        private static Host Room()
        {
            var host = new Host().AmongFirefighters(ClassType.Savage, 1);
            host.Run(1f);
            return host;
        }

        /// <summary>The character eats the item (cooked once first if asked), then the 0.5 s guard runs out.</summary>
        private static void Eat(Host host, Character eater, string item, bool cooked = false)
        {
            Item food = host.Spawn(item, eater);
            if (cooked) food.GetComponent<ItemCooking>().FinishCookingImpl();
            food.Consume(eater.photonView.ViewID);
            // 0.6 s outlasts the 0.5 s guard, so a following Eat in the same test starts after the
            // guard has run out.
            host.Run(0.6f);
        }

        [Fact]
        public void WildAtHeart_PackagedFoodInjuresTheSavageOnce_ThroughThePatchAndTheEvent()
        {
            using var host = Room();
            Character savage = host["Host"];
            Assert.Equal(ClassType.Savage, host.Manager.GetClassOf(savage));

            Eat(host, savage, "Airplane Food");
            // 0.05, not 0.10: the patched Consume and the consumed event both see this meal, yet
            // it counts once.
            Assert.Equal(0.05f, Status(savage, Injury), 3);

            // With the consumed event lost (until the manager subscribes again), the patched Consume alone counts the meal.
            GlobalEvents.OnItemConsumed = null;
            Eat(host, savage, "Granola Bar");
            // A second 0.05 on top of the first, counted by the patch alone.
            Assert.Equal(0.10f, Status(savage, Injury), 3);
        }

        [Fact]
        public void WildAtHeart_SparesTheBlacklistRawFoodAndOthers_AndCookedNaturalFoodFollowsItsSwitch()
        {
            using var host = Room();
            Character savage = host["Host"], bob = host["Bob"];

            Eat(host, savage, "Energy Drink");
            Eat(host, savage, "Apple Berry Red");
            Eat(host, bob, "Airplane Food");
            // Energy Drink is blacklisted, the Apple Berry Red is raw, and Bob is a Firefighter,
            // so none of these meals injures anyone.
            Assert.Equal(0f, Status(savage, Injury), 3);
            Assert.Equal(0f, Status(bob, Injury), 3);

            Eat(host, savage, "Apple Berry Red", cooked: true);
            // Cooked, the same berry counts while the switch is on: one meal, 0.05.
            Assert.Equal(0.05f, Status(savage, Injury), 3);

            // Switched off, only cooked food of the gourmand kind (meat) still counts.
            ModConfig.Savage.CookedNaturalFoodTriggers.Value = false;
            Eat(host, savage, "Apple Berry Red", cooked: true);
            // Still 0.05, because the cooked berry no longer counts; the cooked FrogLegs below is
            // meat and still does.
            Assert.Equal(0.05f, Status(savage, Injury), 3);
            Eat(host, savage, "FrogLegs", cooked: true);
            Assert.Equal(0.10f, Status(savage, Injury), 3);
        }

        [Fact]
        public void NaturalResilienceAndBananas_RunOnTheirTimers_NoFasterThanOnceASecond()
        {
            using var host = Room();
            Character savage = host["Host"];
            savage.refs.afflictions.AddStatus(Poison, 0.1f);
            savage.refs.afflictions.AddStatus(Spores, 0.1f);
            ModConfig.Savage.CleanseIntervalSeconds.Value = 0.1f;
            ModConfig.Savage.BananaIntervalSeconds.Value = 0.1f;
            ModConfig.Savage.BananaCount.Value = 2;

            host.Run(0.5f);
            // The intervals are set to 0.1 s, but after 0.5 s Poison and Spores have each fallen
            // only from 0.1 to 0.075, and just two bananas are in hand.
            Assert.Equal(0.075f, Status(savage, Poison), 3);
            Assert.Equal(0.075f, Status(savage, Spores), 3);
            Assert.Equal(new[] { "Berrynana Pink", "Berrynana Pink", "(empty)" }, Slots(savage));

            // The next two: one takes the last slot, the other falls at the Savage's feet.
            host.Run(1f);
            Assert.Equal(new[] { "Berrynana Pink", "Berrynana Pink", "Berrynana Pink" }, Slots(savage));
            // Exactly one Berrynana Pink item is found in the world: the one that fell at the
            // Savage's feet.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Item>(), i => i.name.StartsWith("Berrynana Pink"));
        }

        [Fact]
        public void KnowledgePollution_TurnsAPickedUpSourceItemIntoTheTarget_AndLeavesOthers()
        {
            using var host = Room();
            Character savage = host["Host"], bob = host["Bob"];

            host.Spawn("RescueHook", savage).RequestPickup(savage.photonView);
            host.Spawn("RopeSpool", savage).RequestPickup(savage.photonView);
            host.Spawn("RescueHook", bob).RequestPickup(bob.photonView);
            host.Run(0.1f);

            // Only the Savage's RescueHook became FireWood, in the first slot; the RopeSpool
            // beside it and Bob's hook keep their names.
            Assert.Equal(new[] { "FireWood", "RopeSpool", "(empty)" }, Slots(savage));
            Assert.Equal("RescueHook", Slots(bob)[0]);
        }
    }
}
