/*
 * Drives a simulated host through key input and frame time to check the class list panel. The
 * panel appears only while its trigger is active and holds a title with the configured key name
 * plus one line per character. It sits on a screen-space overlay canvas, and the same list is
 * drawn through OnGui when no overlay is used. Each test builds its own Host, narrows classes with
 * QuietClasses.Only and runs one second before any input. It then flips keys and config values
 * between short Run steps and searches for the panel again.
 */
using System.Collections.Generic;
using System.Linq;
using RollOfTheScout;
using TMPro;
using UnityEngine;
using Xunit;

namespace General
{
    public class ClassListTests
    {
        /// <summary>
        /// Every panel search and title check keys on this prefix, and the key name follows it
        /// directly, so with the default key the title contains Title + "Tab".
        /// </summary>
        private const string Title = "[职业分配 / Class List] ";

        /// <summary>The class list text up on the host's screen, or null.</summary>
        private static TMP_Text Panel() => Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(t => t.text.Contains(Title));

        /// <summary>
        /// The expected line is the name, a full-width colon and the bilingual class description.
        /// The class is read from the manager's current assignment, so the check holds whatever
        /// class was rolled.
        /// </summary>
        private static string Line(Host host, Character c) => c.characterName + "：" + ClassLedger.DescribeBilingual(host.Manager.GetClassOf(c));

        [Fact]
        public void HoldingTheKey_ShowsEveryPlayersClass_OnAScreenOverlay()
        {
            using var host = new Host();
            QuietClasses.Only(host);
            host.Run(1f);
            Assert.Null(Panel());

            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            TMP_Text panel = Panel();
            Assert.Contains(Title + "Tab", panel.text);
            foreach (Character character in Character.AllCharacters) Assert.Contains(Line(host, character), panel.text);
            Assert.Equal(RenderMode.ScreenSpaceOverlay, panel.GetComponentInParent<Canvas>().renderMode);

            Input.Release(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Null(Panel());

            // With the mod disabled, holding the key must no longer open the panel, so Enabled
            // gates this feature as well as the assignment.
            ModConfig.General.Enabled.Value = false;
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Null(Panel());
        }

        [Fact]
        public void PressMode_ShowsFiveSeconds_AndToggleMode_FlipsOnEachPress()
        {
            using var host = new Host();
            QuietClasses.Only(host);
            // Mode "2" shows the panel for about five seconds per press: it is still there at 4.8
            // s and gone by 5.2 s.
            ModConfig.General.ClassListMode.Value = "2";
            host.Run(1f);
            Input.Press(KeyCode.Tab);
            host.Run(4.8f);
            Assert.NotNull(Panel());
            host.Run(0.4f);
            Assert.Null(Panel());

            // An old text value of mode 3.
            ModConfig.General.ClassListMode.Value = "ToggleOnPress";
            // In toggle mode the panel outlives the five-second limit (6 s here) and only the next
            // press closes it.
            Input.Press(KeyCode.Tab);
            host.Run(6f);
            Assert.NotNull(Panel());
            Input.Press(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Null(Panel());
        }

        [Fact]
        public void TheConfiguredKeyOpensIt_AndAnUnknownKeyNameFallsBackToTab()
        {
            using var host = new Host();
            QuietClasses.Only(host);
            ModConfig.General.ClassListKey.Value = "F1";
            host.Run(1f);
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Null(Panel());
            Input.Release(KeyCode.Tab);
            Input.Hold(KeyCode.F1);
            host.Run(0.1f);
            Assert.Contains(Title + "F1", Panel().text);

            Input.Release(KeyCode.F1);
            // An unknown key name leaves Tab as the working key, but the title still prints the
            // configured text, so it reads Title + "NoSuchKey".
            ModConfig.General.ClassListKey.Value = "NoSuchKey";
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            Assert.Contains(Title + "NoSuchKey", Panel().text);
        }

        [Fact]
        public void WithoutTheOverlay_OnGuiDrawsTheList()
        {
            using var host = new Host();
            QuietClasses.Only(host);
            host.Run(1f);
            Input.Hold(KeyCode.Tab);
            host.Run(0.1f);
            // While the overlay panel is shown, nothing is drawn through GUI, so GUI.Drawn stays
            // empty.
            Assert.Empty(GUI.Drawn);

            // Calling AliceMachine.OnGui directly with the manager and 1 returns the strings it
            // drew. These must hold the same title and per-character lines as the overlay panel.
            List<string> drawn = AliceMachine.OnGui(host.Manager, 1);
            Assert.Contains(Title + "Tab", drawn);
            foreach (Character character in Character.AllCharacters) Assert.Contains(Line(host, character), drawn);
        }
    }
}
