/*
 * Checks the MasterChef class's cooking: the starting stove, hunger relief and a poisoned third
 * cook for food, stamina once per interval for cooking a non-food, warmth from holding a stove,
 * and stoves granted over time. Cook finishes cooking directly on the item held in the last slot.
 */
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class MasterChefTests
    {
        /// <summary>The character takes an item of that name in hand from its last slot and cooks it once at a fire.</summary>
        private static void Cook(Character c, string prefabName)
        {
            // If the last slot already holds that item, the same held instance is cooked again, so
            // repeated calls build up on one item.
            if (c.player.itemSlots[2].ToString() != prefabName)
            {
                ItemDatabase.TryGetItem(prefabName, out Item prefab);
                // A fresh ItemInstanceData with a new Guid gives the item its own instance data.
                c.player.itemSlots[2].SetItem(prefab, new ItemInstanceData(System.Guid.NewGuid()));
                c.HoldSlot(2);
            }
            c.data.currentItem.GetComponent<ItemCooking>().FinishCookingImpl();
        }

        [Fact]
        public void MasterChef_StartsWithAStove_CookingLowersHunger_AndEveryThirdCookPoisons()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.MasterChef);
            Host.Group<int>(ClassType.MasterChef, "MaxPlayers").Value = 0;
            host.Run(1f);
            Character alice = host["Alice"];
            Assert.Equal(new[] { "PortableStovetopItem", "(empty)", "(empty)" }, Slots(alice));

            alice.refs.afflictions.SetStatus(Hunger, 0.5f);
            Cook(alice, "Apple Berry Red");
            Cook(alice, "Apple Berry Red");
            // Two cooks bring hunger from 0.5 to 0.45 with no poison; the third adds 0.1 poison
            // and the fourth adds none.
            Assert.Equal(0.45f, Status(alice, Hunger), 3);
            Assert.Equal(0f, Status(alice, Poison), 3);
            Cook(alice, "Apple Berry Red");
            Assert.Equal(0.1f, Status(alice, Poison), 3);
            Cook(alice, "Apple Berry Red");
            Assert.Equal(0.1f, Status(alice, Poison), 3);
            Assert.Equal(0f, alice.data.extraStamina, 3);
        }

        [Fact]
        public void MasterChef_CookingANonFood_GivesStaminaOncePerInterval_HoldingAStoveWarms_AndStovesComeOverTime()
        {
            using var host = new Host();
            host.Quiet();
            ModConfig.MasterChef.BreakerIntervalSeconds.Value = 5f;
            ModConfig.MasterChef.StoveIntervalSeconds.Value = 1000f;
            host.Run(1f);
            Character alice = host["Alice"], bob = host["Bob"];
            host.Ledger.ForceAssign(alice, ClassType.MasterChef);

            Cook(alice, "RopeSpool");
            Cook(alice, "RopeSpool");
            Cook(alice, "RopeSpool");
            // Three cooks inside one 5 s breaker interval give 0.1 stamina only once; after 5 s
            // the next cook adds another 0.1.
            Assert.Equal(0.1f, alice.data.extraStamina, 3);
            host.Run(5f);
            Cook(alice, "RopeSpool");
            Assert.Equal(0.2f, alice.data.extraStamina, 3);
            Cook(bob, "RopeSpool");
            // Bob is not a MasterChef, so his cook gives nothing.
            Assert.Equal(0f, bob.data.extraStamina, 3);

            Assert.Equal(0f, Status(alice, Hot), 3);
            Cook(alice, "PortableStovetopItem");
            host.Run(2f);
            // After 2 s holding the cooked stove, Hot lies between 0.025 and 0.05.
            Assert.InRange(Status(alice, Hot), 0.025f, 0.05f);

            ModConfig.MasterChef.StoveIntervalSeconds.Value = 2f;
            ModConfig.MasterChef.StoveCountPerInterval.Value = 2;
            host.Run(10f);
            // Two stoves every 2 s over 10 s are enough to fill every slot, the held one included.
            Assert.Equal(new[] { "PortableStovetopItem", "PortableStovetopItem", "PortableStovetopItem" }, Slots(alice));
        }
    }
}
