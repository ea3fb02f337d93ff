/*
 * Exercises HostApi, the helpers that change characters' statuses, extra stamina, items, backpacks
 * and spawns, and that list active characters. Status amounts are fractions, while petrify is also
 * read and set in points. Status and Look come from the static Host import. Spawning checks
 * include a campfire search, a host-only transient spawn and refusal at the death spot.
 */
using System.Linq;
using Photon.Pun;
using RollOfTheScout;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using S = CharacterAfflictions.STATUSTYPE;
using static Host;

namespace General
{
    /// <summary>The host's own character (Host) is changed in place, another player's (Bob) by an RPC to its owner.</summary>
    public class HostApiTests
    {
        /// <summary>
        /// Returns the backpack's stored slots as strings, where an empty slot reads "(empty)".
        /// </summary>
        private static string[] Backpack(Character c)
        {
            c.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackContents, out BackpackData contents);
            return contents.itemSlots.Select(s => s.ToString()).ToArray();
        }

        [Fact]
        public void StatusChanges_ReachTheOwner_Single_Several_Absolute_AndLocalOnly()
        {
            using var host = new Host();
            Character me = host["Host"], bob = host["Bob"];
            // For Bob, Poison is 0.2 and then set absolute to 0.05. Cold is 0.1 + 0.05 = 0.15,
            // since a pair naming one status applies both amounts. Hot is 0.1 + 0.1 = 0.2, Spores
            // 0.05, Hunger 0.1 and Drowsy 0.2.
            HostApi.ApplyStatus(bob, S.Poison, 0.2f);
            HostApi.ApplyStatusPair(bob, S.Cold, 0.1f, S.Cold, 0.05f);
            HostApi.ApplyStatusPair(bob, S.Hot, 0.1f, S.Spores, 0.05f);
            HostApi.ApplyStatuses(bob, S.Hunger, 0.1f, S.Drowsy, 0.2f, S.Hot, 0.1f);
            HostApi.SetStatusAbsolute(bob, S.Poison, 0.05f);
            Assert.Equal(new[] { 0.05f, 0.15f, 0.2f, 0.05f, 0.1f, 0.2f },
                new[] { S.Poison, S.Cold, S.Hot, S.Spores, S.Hunger, S.Drowsy }.Select(t => (float)System.Math.Round(Status(bob, t), 3)));

            // The local-only subtract returns false for Bob and leaves his Hot at 0.2. On the
            // host's own character it succeeds, taking Hot from 0.3 to 0.2.
            Assert.False(HostApi.TrySubtractStatusLocalOnly(bob, S.Hot, 0.1f));
            HostApi.ApplyStatus(me, S.Hot, 0.3f);
            Assert.True(HostApi.TrySubtractStatusLocalOnly(me, S.Hot, 0.1f));
            Assert.Equal(0.2f, Status(me, S.Hot), 3);
            Assert.Equal(0.2f, Status(bob, S.Hot), 3);
        }

        [Fact]
        public void ClearingNegativeStatuses_KeepsCurseOrPetrifyOnlyWhenAsked()
        {
            using var host = new Host();
            foreach (Character c in new[] { host["Host"], host["Bob"] })
            {
                // Each round first sets Poison, Curse and Petrify to 0.2, so every clear starts
                // from the same state.
                void Afflict() { foreach (S t in new[] { S.Poison, S.Curse, S.Petrify }) c.refs.afflictions.SetStatus(t, 0.2f); }
                Afflict();
                HostApi.ClearNegativeStatuses(c, excludeCurse: true, excludePetrify: false);
                Assert.Equal(new[] { 0f, 0.2f, 0f }, new[] { Status(c, S.Poison), Status(c, S.Curse), Status(c, S.Petrify) });
                Afflict();
                HostApi.ClearNegativeStatuses(c, excludeCurse: false, excludePetrify: true);
                Assert.Equal(new[] { 0f, 0f, 0.2f }, new[] { Status(c, S.Poison), Status(c, S.Curse), Status(c, S.Petrify) });
                Afflict();
                // The full clear also removes curse and petrify, so every status ends at 0.
                HostApi.ClearAllNegativeStatuses(c);
                Assert.All(c.refs.afflictions.currentStatuses, v => Assert.Equal(0f, v));
            }
        }

        [Fact]
        public void Petrify_IsReadAndSetInPointsFrom0To100()
        {
            using var host = new Host();
            Character me = host["Host"], bob = host["Bob"];
            // Points become the status as points / 100, so 40 gives 0.4, and 150 is clamped to
            // 100.
            HostApi.SetPetrify(bob, 40);
            HostApi.SetPetrify(me, 150);
            Assert.Equal(40, HostApi.GetPetrify(bob));
            Assert.Equal(0.4f, Status(bob, S.Petrify), 3);
            Assert.Equal(100, HostApi.GetPetrify(me));
        }

        [Fact]
        public void ExtraStamina_PassesThroughTheAdjustHook_WhichMayCancelIt()
        {
            using var host = new Host();
            Character me = host["Host"], bob = host["Bob"];
            HostApi.BoostExtraStamina(bob, 0.25f);
            Assert.Equal(0.25f, bob.data.extraStamina, 3);

            // The hook sees each boost before it is applied. Returning 0 for Bob cancels his
            // boost, while the host's 0.25 is doubled to 0.5.
            HostApi.ExtraStaminaAdjust = (c, amount) => c == bob ? 0f : amount * 2f;
            HostApi.BoostExtraStamina(bob, 0.25f);
            HostApi.BoostExtraStamina(me, 0.25f);
            Assert.Equal(0.25f, bob.data.extraStamina, 3);
            Assert.Equal(0.5f, me.data.extraStamina, 3);
        }

        [Fact]
        public void Items_GoToInventorySlots_Backpacks_AndHands()
        {
            using var host = new Host();
            Character bob = host["Bob"], carol = host["Carol"];
            // A backpack is refused as an item for the normal slots.
            Assert.False(HostApi.GiveItemToInventorySlots(bob, "Backpack", out _));
            // Three items fill the three slots, so the fourth plain give fails.
            foreach (string item in new[] { "Granola Bar", "TrailMix", "Lollipop" }) Assert.True(HostApi.GiveItemToInventorySlots(bob, item, out _));
            Assert.False(HostApi.GiveItemToInventorySlots(bob, "Marshmallow", out _));
            // A forced give checks every name before it empties anything.
            Assert.False(HostApi.ForceGiveItemsToInventorySlots(bob, new[] { "Marshmallow", "NoSuchItem" }));
            // With only known names, the forced give replaces the first slot and leaves the other
            // two as they were.
            Assert.True(HostApi.ForceGiveItemsToInventorySlots(bob, new[] { "Marshmallow" }));
            Assert.Equal(new[] { "Marshmallow", "TrailMix", "Lollipop" }, bob.player.itemSlots.Select(s => s.ToString()));

            // With the slots full, a forced hold goes to the hand slot, and into the hand.
            Assert.True(HostApi.GiveItemForceHold(bob, "Energy Drink", out ItemSlot slot));
            // The item lands in Player.TempFullSlotID, which also becomes the selected slot.
            Assert.Equal(Player.TempFullSlotID, slot.itemSlotID);
            Assert.Equal(Player.TempFullSlotID, bob.data.selectedSlot);
            Assert.NotNull(bob.data.currentItem);
            // Given as a pickup, the spawned item ends in Carol's hand under its Unity clone name.
            Assert.True(HostApi.GiveItemAsPickup(carol, "Lollipop", out _));
            Assert.Equal("Lollipop(Clone)", carol.data.currentItem.name);

            // Empty and unknown names are skipped, so only TrailMix and Granola Bar are stored,
            // packed to the front. The next give takes the third slot and the fourth stays empty.
            Assert.True(HostApi.EquipBackpack(carol, new[] { "TrailMix", "", "NoSuchItem", "Granola Bar" }));
            Assert.True(HostApi.TryGiveItemToBackpack(carol, "Apple Berry Red"));
            Assert.Equal(new[] { "TrailMix", "Granola Bar", "Apple Berry Red", "(empty)" }, Backpack(carol));
            Assert.True(HostApi.RemoveBackpack(carol));
            Assert.False(HostApi.HasBackpack(carol));
        }

        [Fact]
        public void Spawns_LieAtTheFeet_OutOfSight_OrFixedBesideTheNearestCampfire()
        {
            using var host = new Host();
            Character bob = host["Bob"];
            // Feet position is the character's centre moved 0.6 down.
            Assert.Equal(bob.Center + Vector3.down * 0.6f, HostApi.SpawnItemAtFeet(bob, "Lollipop").transform.position);
            // A transient item is parked at y = −500, and the same call run as actor 2 returns
            // null.
            Assert.Equal(new Vector3(0f, -500f, 0f), HostApi.SpawnTransientItem("Lollipop").transform.position);
            Engine.RunAs(2, () => Assert.Null(HostApi.SpawnTransientItem("Lollipop")));

            Vector3 campfire = new Vector3(40f, 10f, 0f);
            PhotonNetwork.InstantiateRoomObject("Campfire", campfire, Quaternion.identity);
            PhotonNetwork.InstantiateRoomObject("Campfire", new Vector3(-40f, 0f, 0f), Quaternion.identity);
            // From (30,0,0) the nearer campfire is the one at (40,10,0). The item lies 2 units
            // from it horizontally, 0.05 above it, and is made kinematic.
            Item item = HostApi.SpawnItemFixedNearCampfire("Lollipop", new Vector3(30f, 0f, 0f)).GetComponent<Item>();
            Vector3 offset = item.transform.position - campfire;
            Assert.Equal(2f, new Vector2(offset.x, offset.z).magnitude, 3);
            Assert.Equal(0.05f, offset.y, 3);
            Assert.True(item.kinematic);

            // The death spot is never a place to drop things.
            bob.transform.position = new Vector3(0f, 5000f, -5000f);
            Assert.Null(HostApi.SpawnItemAtFeet(bob, "Lollipop"));
        }

        [Fact]
        public void ActiveCharacters_AreThePlayersOutsideTheAirport_AndEveryoneAliveTellsOfAFall()
        {
            using var host = new Host();
            // The spawned scoutmaster must not appear among the active characters.
            PhotonNetwork.InstantiateRoomObject("Character_Scoutmaster", Vector3.zero, Quaternion.identity);
            Assert.Equal(new[] { "Host", "Alice", "Bob", "Carol" }, HostApi.GetActiveCharacters().Select(c => c.characterName));
            Assert.True(HostApi.EveryoneAlive());

            // Full Injury on Bob is enough to make EveryoneAlive false.
            host["Bob"].refs.afflictions.SetStatus(S.Injury, 1f);
            Assert.False(HostApi.EveryoneAlive());

            // In the Airport scene no character counts as active.
            SceneManager.LoadScene("Airport");
            Assert.Empty(HostApi.GetActiveCharacters());
        }
    }
}
