/*
 * Checks the night heat: on a cold night every living character gains NightHeatAmount of Hot once
 * per interval. ColdNight gives everyone the Explorer class, a 5 s interval and 0.025 per tick. It
 * also sets isDay to 0 and marks the ascent's nights as cold.
 */
using Photon.Pun;
using RollOfTheScout;
using Xunit;
using Zorro.Core;

namespace General
{
    public class NightHeatTests
    {
        private static float Hot(Character c) => c.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Hot);

        private static Host ColdNight()
        {
            var host = new Host();
            host.OnlyClasses(ClassType.Explorer);
            Host.Group<int>(ClassType.Explorer, "MaxPlayers").Value = 0;
            ModConfig.General.NightHeatIntervalSeconds.Value = 5f;
            ModConfig.General.NightHeatAmount.Value = 0.025f;
            DayNightManager.instance.isDay = 0f;
            Ascents.isNightCold = true;
            return host;
        }

        [Fact]
        public void OnAColdNight_EveryLivingCharacterGetsHeat_EachInterval()
        {
            using var host = ColdNight();
            host["Bob"].photonView.RPC("RPCA_Die", RpcTarget.All);

            // Nothing arrives before the first 5 s interval. By 10.1 s two ticks have run, 2 ×
            // 0.025 = 0.05, while dead Bob gets none.
            host.Run(4.9f);
            Assert.Equal(0f, Hot(host["Alice"]));
            host.Run(5.2f);

            Assert.Equal(0.05f, Hot(host["Alice"]), 3);
            Assert.Equal(0.05f, Hot(host["Host"]), 3);
            Assert.Equal(0f, Hot(host["Bob"]));
        }

        [Fact]
        public void NoHeat_ByDay_OnAWarmAscent_FromTheThirdCheckpoint_OrSwitchedOff()
        {
            using var host = ColdNight();
            // Each condition is applied for six seconds, long enough for one tick, checked to
            // leave Hot at 0, and then undone.
            void Stays(System.Action change, System.Action undo)
            {
                change();
                host.Run(6f);
                Assert.Equal(0f, Hot(host["Alice"]));
                undo();
            }

            Stays(() => DayNightManager.instance.isDay = 1f, () => DayNightManager.instance.isDay = 0f);
            Stays(() => Ascents.isNightCold = false, () => Ascents.isNightCold = true);
            // A maxProgressPointReached of 3 is the case the test name calls the third checkpoint.
            Stays(() => Singleton<MountainProgressHandler>.Instance.maxProgressPointReached = 3,
                () => Singleton<MountainProgressHandler>.Instance.maxProgressPointReached = 0);
            Stays(() => ModConfig.General.NightHeatEnabled.Value = false, () => ModConfig.General.NightHeatEnabled.Value = true);
            // With every condition restored, one 6 s run gives exactly one tick of 0.025, which
            // shows the earlier runs added nothing.
            host.Run(6f);
            Assert.Equal(0.025f, Hot(host["Alice"]), 3);
        }
    }
}
