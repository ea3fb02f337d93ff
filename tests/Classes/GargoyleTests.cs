/*
 * Tests the Gargoyle class, whose stone level in petrifyAmount drives all its effects. It gains
 * stone while standing still and loses it when moving. Higher stone gives growing relief from
 * afflictions. When lightly petrified it grows drowsy by day. Once petrified enough it shields
 * nearby players. A shell break sheds all stone, and picked-up food and stones are transformed.
 * Room leaves every timer at 0, which switches it off. Each test then enables only the timer it
 * examines and reads the effect after one or two intervals. Bands forces a picked-up stone's
 * outcome by giving one chance 1 and the rest 0.
 */
using RollOfTheScout;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class GargoyleTests
    {
        /// <summary>Gargoyle has weight 0 and a minimum of 1, so the first scout assigned, the host's, rolls it; the others roll Pacifist (no start curse). Every Gargoyle timer is off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet(ClassType.Gargoyle);
            Host.Group<int>(ClassType.Gargoyle, "Weight").Value = 0;
            ModConfig.Gargoyle.MoveCheckIntervalSeconds.Value = 0f;
            ModConfig.Gargoyle.StatusCheckIntervalSeconds.Value = 0f;
            ModConfig.Gargoyle.LightIntervalSeconds.Value = 0f;
            ModConfig.Gargoyle.GuardIntervalSeconds.Value = 0f;
            ModConfig.Gargoyle.ShellIntervalSeconds.Value = 0f;
            Host.Group<int>(ClassType.Gargoyle, "MinPlayers").Value = 1;
            host.Run(1f);
            return host;
        }

        [Fact]
        public void StoneBody_StartsPetrified_GainsStandingStill_UpToTheCap_AndLosesMoving()
        {
            using var host = Room();
            Character gargoyle = host["Host"];
            Assert.Equal(ClassType.Gargoyle, host.Manager.GetClassOf(gargoyle));
            // The Gargoyle starts at 40 Petrify.
            Assert.Equal(40, gargoyle.data.petrifyAmount);
            ModConfig.Gargoyle.MoveCheckIntervalSeconds.Value = 2f;
            ModConfig.Gargoyle.PetrifyCap.Value = 48;

            // By 4.1 s of standing still it has gained 5, reaching 45.
            host.Run(4.1f);
            Assert.Equal(45, gargoyle.data.petrifyAmount);
            host.Run(2f);
            // One more check would reach 50, but the 48 cap holds it there.
            Assert.Equal(48, gargoyle.data.petrifyAmount);

            // Moving 5 units between checks costs 1, taking it from 48 to 47.
            gargoyle.WarpPlayerRPC(gargoyle.Center + new Vector3(5f, 0f, 0f), false);
            host.Run(2f);
            Assert.Equal(47, gargoyle.data.petrifyAmount);
        }

        [Fact]
        public void StatusBenefits_GrowWithPetrify()
        {
            using var host = Room();
            Character gargoyle = host["Host"];
            ModConfig.Gargoyle.StatusCheckIntervalSeconds.Value = 2f;
            // At 55 Petrify, the check removes 0.25 Drowsy and 0.3 Poison and grants 5 extra
            // stamina. It gives no Hunger relief and no Fortified.
            gargoyle.data.SetPetrify(55);
            gargoyle.refs.afflictions.SetStatus(Drowsy, 0.3f);
            gargoyle.refs.afflictions.SetStatus(Poison, 0.4f);
            gargoyle.refs.afflictions.SetStatus(Hunger, 0.1f);

            host.Run(2.1f);
            Assert.Equal(0.05f, Status(gargoyle, Drowsy), 3);
            Assert.Equal(0.1f, Status(gargoyle, Poison), 3);
            Assert.Equal(5f, gargoyle.data.extraStamina, 3);
            Assert.Equal(0.1f, Status(gargoyle, Hunger), 3);
            Assert.False(Has(gargoyle, Affliction.AfflictionType.Fortified));

            // At 75, Hunger eases by 0.025 to 0.075. Fortified appears only at 80.
            gargoyle.data.SetPetrify(75);
            host.Run(2f);
            Assert.Equal(0.075f, Status(gargoyle, Hunger), 3);
            Assert.False(Has(gargoyle, Affliction.AfflictionType.Fortified));

            gargoyle.data.SetPetrify(80);
            host.Run(2f);
            Assert.True(Has(gargoyle, Affliction.AfflictionType.Fortified));
        }

        [Fact]
        public void LightShy_MakesALightlyPetrifiedGargoyleDrowsyByDay_AndHeavyDrowsinessHurtsAndPetrifies()
        {
            using var host = Room();
            Character gargoyle = host["Host"];
            ModConfig.Gargoyle.LightIntervalSeconds.Value = 2f;
            gargoyle.data.SetPetrify(20);

            // isDay is a float. At 0, night, a Gargoyle at 20 Petrify gets no drowsiness.
            DayNightManager.instance.isDay = 0f;
            host.Run(2.1f);
            Assert.Equal(0f, Status(gargoyle, Drowsy), 3);

            DayNightManager.instance.isDay = 1f;
            host.Run(2f);
            // By day, one tick adds 0.15 Drowsy but no Injury.
            Assert.Equal(0.15f, Status(gargoyle, Drowsy), 3);
            Assert.Equal(0f, Status(gargoyle, Injury), 3);

            // With Drowsy at 0.4, the tick costs 0.025 Injury and adds 10 Petrify, taking it from
            // 20 to 30.
            gargoyle.refs.afflictions.SetStatus(Drowsy, 0.4f);
            host.Run(2f);
            Assert.Equal(0.025f, Status(gargoyle, Injury), 3);
            Assert.Equal(30, gargoyle.data.petrifyAmount);
        }

        [Fact]
        public void Guard_ShieldsOtherPlayersInTheRadius_OnlyWhenPetrifiedEnough()
        {
            using var host = Room();
            Character gargoyle = host["Host"], alice = host["Alice"], carol = host["Carol"];
            ModConfig.Gargoyle.GuardIntervalSeconds.Value = 2f;
            ModConfig.Gargoyle.GuardRadius.Value = 5f;
            foreach (Character c in Character.AllCharacters) c.refs.afflictions.SetStatus(Injury, 0.2f);

            // At the starting 40 Petrify, the guard changes nobody's Injury.
            host.Run(2.1f);
            Assert.All(Character.AllCharacters, c => Assert.Equal(0.2f, Status(c, Injury), 3));

            // At 60, Alice inside the 5 unit radius loses 0.05 Injury and becomes Fortified.
            // Carol, outside the radius, and the Gargoyle itself are untouched.
            gargoyle.data.SetPetrify(60);
            host.Run(2f);
            Assert.Equal(0.15f, Status(alice, Injury), 3);
            Assert.True(Has(alice, Affliction.AfflictionType.Fortified));
            Assert.Equal(0.2f, Status(carol, Injury), 3);
            Assert.Equal(0.2f, Status(gargoyle, Injury), 3);
            Assert.False(Has(gargoyle, Affliction.AfflictionType.Fortified));
        }

        [Fact]
        public void ShellBreak_ShedsPetrify_BuffsTheGargoyleAndRefreshesTheRadius_ThenCoolsDown()
        {
            using var host = Room();
            Character gargoyle = host["Host"], alice = host["Alice"], carol = host["Carol"];
            ModConfig.Gargoyle.ShellIntervalSeconds.Value = 2f;
            ModConfig.Gargoyle.ShellCooldownSeconds.Value = 3f;
            ModConfig.Gargoyle.ShellRadius.Value = 5f;
            foreach (Character c in Character.AllCharacters) c.refs.afflictions.SetStatus(Drowsy, 0.5f);
            // At 90 Petrify, the first shell tick breaks the shell.
            gargoyle.data.SetPetrify(90);

            host.Run(2.1f);
            // The break drops Petrify to 0 and gives the Gargoyle Fortified, a sprint and infinite
            // stamina. Alice, inside the radius, has Drowsy cleared and gains 20 stamina. Carol,
            // outside it, keeps 0.5 Drowsy.
            Assert.Equal(0, gargoyle.data.petrifyAmount);
            Assert.True(Has(gargoyle, Affliction.AfflictionType.Fortified));
            Assert.True(Has(gargoyle, Affliction.AfflictionType.FasterBoi));
            Assert.True(Has(gargoyle, Affliction.AfflictionType.InfiniteStamina));
            Assert.Equal(0f, Status(alice, Drowsy), 3);
            Assert.Equal(20f, alice.data.extraStamina, 3);
            Assert.Equal(0.5f, Status(carol, Drowsy), 3);

            // Set back to 90, the tick about 2 s after the break falls inside the 3 s cooldown, so
            // Petrify stays at 90. The next tick, about 4 s after the break, breaks the shell
            // again and drops it to 0.
            gargoyle.data.SetPetrify(90);
            host.Run(2f);
            Assert.Equal(90, gargoyle.data.petrifyAmount);
            host.Run(2f);
            Assert.Equal(0, gargoyle.data.petrifyAmount);
        }

        /// <summary>
        /// Sets the five outcome chances for a picked-up stone. The tests pass 1 for one band and 0
        /// for the rest to force that outcome.
        /// </summary>
        private static void Bands(float keep, float petrifyStamina, float hungerSprint, float cleanse, float statue)
        {
            ModConfig.Gargoyle.StoneNoChangeChance.Value = keep;
            ModConfig.Gargoyle.StonePetrifyStaminaChance.Value = petrifyStamina;
            ModConfig.Gargoyle.StoneHungerSprintChance.Value = hungerSprint;
            ModConfig.Gargoyle.StoneCleanseChance.Value = cleanse;
            ModConfig.Gargoyle.StoneStatueChance.Value = statue;
        }

        [Fact]
        public void Pickup_TurnsFoodToStone_AndAPickedStoneRollsItsBand()
        {
            using var host = Room();
            Character gargoyle = host["Host"];
            gargoyle.refs.afflictions.SetStatus(Injury, 0.2f);

            // On pickup the apple becomes a Stone, while the glowing mushroom is kept unchanged.
            host.Spawn("Apple Berry Red", gargoyle).RequestPickup(gargoyle.photonView);
            host.Spawn("Mushroom Glow", gargoyle).RequestPickup(gargoyle.photonView);
            Assert.Equal(new[] { "Stone", "Mushroom Glow", "(empty)" }, Slots(gargoyle));

            Bands(0f, 1f, 0f, 0f, 0f);
            Item stone = host.Spawn("Stone", gargoyle);
            // With the petrify-stamina band forced, the stone is consumed and the slots stay as
            // they were. Unity's == then reports the destroyed item as null. Petrify rises from 40
            // to 45, Injury falls from 0.2 to 0.15, and extra stamina rises by 10.
            stone.RequestPickup(gargoyle.photonView);
            host.Run(0.1f);
            Assert.Equal(new[] { "Stone", "Mushroom Glow", "(empty)" }, Slots(gargoyle));
            Assert.True(stone == null);
            Assert.Equal(45, gargoyle.data.petrifyAmount);
            Assert.Equal(0.15f, Status(gargoyle, Injury), 3);
            Assert.Equal(10f, gargoyle.data.extraStamina, 3);

            Bands(0f, 0f, 0f, 0f, 1f);
            // At 45 Petrify, the statue band just keeps the stone in the free slot and adds no
            // Curse.
            host.Spawn("Stone", gargoyle).RequestPickup(gargoyle.photonView);
            Assert.Equal(new[] { "Stone", "Mushroom Glow", "Stone" }, Slots(gargoyle));
            Assert.Equal(0f, Status(gargoyle, CharacterAfflictions.STATUSTYPE.Curse), 3);

            gargoyle.player.itemSlots[2].EmptyOut();
            // At 60 Petrify, the same band turns the stone into a ScoutEffigy, costs 0.05 Curse
            // and resets Petrify to 0.
            gargoyle.data.SetPetrify(60);
            host.Spawn("Stone", gargoyle).RequestPickup(gargoyle.photonView);
            Assert.Equal(new[] { "Stone", "Mushroom Glow", "ScoutEffigy" }, Slots(gargoyle));
            Assert.Equal(0.05f, Status(gargoyle, CharacterAfflictions.STATUSTYPE.Curse), 3);
            Assert.Equal(0, gargoyle.data.petrifyAmount);
        }

        [Fact]
        public void Gargoyle_SwitchedOff_KeepsPickupsAndStopsTheTimers()
        {
            using var host = Room();
            Character gargoyle = host["Host"];
            // With the class disabled, the apple stays an apple and the movement timer stops.
            // Petrify is still 40 after three seconds.
            ModConfig.Gargoyle.Enabled.Value = false;
            ModConfig.Gargoyle.MoveCheckIntervalSeconds.Value = 1f;

            host.Spawn("Apple Berry Red", gargoyle).RequestPickup(gargoyle.photonView);
            host.Run(3f);

            Assert.Equal(new[] { "Apple Berry Red", "(empty)", "(empty)" }, Slots(gargoyle));
            Assert.Equal(40, gargoyle.data.petrifyAmount);
        }
    }
}
