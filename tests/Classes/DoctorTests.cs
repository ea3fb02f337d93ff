/*
 * Tests the Doctor class: its starting backpack of medical items, the Injury it takes when others
 * die, and its easing of Injury, Poison and Spores for everyone nearby. Room lets the roll finish
 * before ForceAssign, so Alice alone is the Doctor. Room also parks both healing timers at 1000 s,
 * so no tick lands unless a test lowers them for a single step. The tests then compare status
 * values to three decimal places.
 */
using System.Linq;
using RollOfTheScout;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;
using static Host;

namespace Classes
{
    public class DoctorTests
    {
        /// <summary>Everyone rolls Pacifist (no start curse), then Alice is made a Doctor with her timers far off.</summary>
        private static Host Room()
        {
            var host = new Host().Quiet();
            // At 1000 s these intervals never elapse within a test. Statuses change only when a
            // test asks for it.
            ModConfig.Doctor.PoisonReduceInterval.Value = 1000f;
            ModConfig.Doctor.NursingInterval.Value = 1000f;
            host.Run(1f);
            host.Ledger.ForceAssign(host["Alice"], ClassType.Doctor);
            return host;
        }

        [Fact]
        public void Doctor_StartsWithABackpackOfWeightedMedicalItems()
        {
            using var host = new Host();
            host.OnlyClasses(ClassType.Doctor);
            // Nine items are asked for, yet only four slots come back. Each slot holds a Cure-All,
            // because every other weight is 0.
            ModConfig.Doctor.BackpackItemCount.Value = 9;
            ModConfig.Doctor.BandagesWeight.Value = 0;
            ModConfig.Doctor.MedicinalRootWeight.Value = 0;
            ModConfig.Doctor.FirstAidKitWeight.Value = 0;
            ModConfig.Doctor.CureAllWeight.Value = 1;
            ModConfig.Doctor.HealingPuffShroomWeight.Value = 0;

            host.Run(1f);
            Character doctor = host["Host"];
            Assert.Equal(ClassType.Doctor, host.Manager.GetClassOf(doctor));
            Assert.True(doctor.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackContents, out BackpackData contents));
            Assert.Equal(Enumerable.Repeat("Cure-All", 4), contents.itemSlots.Select(s => s.ToString()));
            // Only the Host rolled Doctor, so Alice's backpack stays empty.
            Assert.True(host["Alice"].player.backpackSlot.IsEmpty());
        }

        [Fact]
        public void Empathy_InjuresTheDoctorOnEachDeath_ButOnceWithinItsCooldown()
        {
            using var host = Room();
            Character alice = host["Alice"];
            ModConfig.Doctor.EmpathyDamage.Value = 0.1f;
            ModConfig.Doctor.EmpathyCooldown.Value = 10f;

            // Bob's death costs Alice 0.1 Injury and starts the 10 s cooldown.
            host["Bob"].RPCA_Die();
            host.Run(1f);
            Assert.Equal(0.1f, Status(alice, Injury), 3);
            // Carol dies one second later, inside the cooldown, so Injury stays at 0.1.
            host["Carol"].RPCA_Die();
            host.Run(1f);
            Assert.Equal(0.1f, Status(alice, Injury), 3);
            // After this step, 1 + 1 + 8.5 = 10.5 s have passed since Bob's death, beyond the 10 s
            // cooldown. The Host's death therefore adds another 0.1, reaching 0.2.
            host.Run(8.5f);
            host["Host"].RPCA_Die();
            host.Run(1f);
            Assert.Equal(0.2f, Status(alice, Injury), 3);
        }

        [Fact]
        public void ToxicologyAndNursing_EaseEveryoneInTheirRadius_TheDoctorByHerMultiplier()
        {
            using var host = Room();
            ModConfig.Doctor.PoisonReduceRadius.Value = 3f;
            ModConfig.Doctor.PoisonReduceAlly.Value = 0.05f;
            ModConfig.Doctor.PoisonReduceSelfMultiplier.Value = 2f;
            ModConfig.Doctor.NursingRadius.Value = 3f;
            ModConfig.Doctor.NursingAlly.Value = 0.05f;
            ModConfig.Doctor.NursingSelfMultiplier.Value = 2f;
            // Each character starts at 0.3 of all three statuses, so every reduction below is
            // measured from 0.3.
            foreach (Character c in Character.AllCharacters)
                foreach (var type in new[] { Injury, Poison, Spores })
                    c.refs.afflictions.AddStatus(type, 0.3f);

            // Alice stands at x 2, Host at 0, Bob at 4, Carol at 6.
            ModConfig.Doctor.PoisonReduceInterval.Value = 0.5f;
            ModConfig.Doctor.NursingInterval.Value = 0.5f;
            // The lowered intervals let one tick of each effect land in this 0.1 s step. Restoring
            // 1000 right afterwards keeps a second tick from landing before the checks.
            host.Run(0.1f);
            ModConfig.Doctor.PoisonReduceInterval.Value = 1000f;
            ModConfig.Doctor.NursingInterval.Value = 1000f;

            foreach (var type in new[] { Injury, Poison, Spores })
            {
                // Alice drops by 0.05 × 2 = 0.1, to 0.2. Host and Bob are 2 units away and drop by
                // 0.05. Carol is 4 units away, outside the 3 unit radius, and stays at 0.3.
                Assert.Equal(0.2f, Status(host["Alice"], type), 3);
                Assert.Equal(0.25f, Status(host["Host"], type), 3);
                Assert.Equal(0.25f, Status(host["Bob"], type), 3);
                Assert.Equal(0.3f, Status(host["Carol"], type), 3);
            }
        }
    }
}
