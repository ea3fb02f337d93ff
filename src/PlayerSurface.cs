/*
 * Prefixes each overhead player name tag with the player's class name, shown in the player's own
 * colour. Apply is called per tag and caches its work in an OverheadNameState component on that
 * tag. The text is rebuilt only when the bare name, class or colour changes. The colour is read
 * from the character's customization once per Photon view, and a failed read is retried on a
 * half-second delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using Photon.Pun;

namespace RollOfTheScout
{
    /// <summary>
    /// The Last* fields record what DesiredText was built from; Apply compares them with the
    /// current values to decide whether to rebuild it.
    /// </summary>
    internal sealed class OverheadNameState : MonoBehaviour
    {
        public string OriginalName;
        public string LastClassName;
        public string LastColorHex;
        public string DesiredText;
        public string ColorHex = FallbackColor;
        // Player color is read once per view; a failed read is retried after 0.5s.
        public int ColorViewId;
        public bool ColorReady;
        public float ColorRetryAt;
        public const string FallbackColor = "FFFFFF";
    }

    public static class OverheadNamePrefix
    {
        private const float ColorRetrySeconds = 0.5f;
        /// <summary>
        /// The dictionary only speeds up lookup, because the state itself lives as a component on
        /// the tag's GameObject, so losing an entry just means GetComponent finds it again.
        /// </summary>
        private static readonly Dictionary<PlayerName, OverheadNameState> States =
            new Dictionary<PlayerName, OverheadNameState>();

        private static OverheadNameState GetState(PlayerName pn)
        {
            OverheadNameState state;
            // Unity's overloaded == reports a destroyed component as null, so a stale entry falls
            // through to a fresh GetComponent instead of being returned.
            if (States.TryGetValue(pn, out state) && state != null) return state;
            state = pn.GetComponent<OverheadNameState>();
            if (state == null) state = pn.gameObject.AddComponent<OverheadNameState>();
            // Clearing when the count exceeds 128 keeps the map at no more than 129 entries
            // without losing any state.
            if (States.Count > 128) States.Clear();
            States[pn] = state;
            return state;
        }

        // Apply the class prefix to PlayerName.text if (and only if) it is not already there.
        // The text is recomputed from OriginalName if the character's name changed.
        public static void Apply(PlayerName pn, Character ch, Func<Character, string> classNameLookup)
        {
            if (pn == null || ch == null) return;
            // skip inactive name tags
            if (!pn.gameObject.activeSelf) return;

            OverheadNameState st = GetState(pn);
            string bareName = ch.characterName;
            // A changed name clears DesiredText, which forces the rebuild below even when the
            // class and colour are unchanged.
            if (!string.Equals(st.OriginalName, bareName))
            {
                st.OriginalName = bareName;
                st.DesiredText = null;
            }

            RefreshColor(st, ch);

            string className = null;
            if (classNameLookup != null)
            {
                // A throwing lookup is treated the same as no class, so the tag shows the bare
                // name.
                try { className = classNameLookup(ch); }
                catch { className = null; }
            }
            if (string.IsNullOrEmpty(className)) className = null;

            // rebuild only when the state or the player colour actually changed
            if (st.DesiredText == null ||
                !string.Equals(st.LastClassName, className) ||
                !string.Equals(st.LastColorHex, st.ColorHex))
            {
                st.LastClassName = className;
                st.LastColorHex = st.ColorHex;
                // With ColorHex "FF0000", class "Medic" and name "Scout", this builds
                // "<color=#FF0000>【Medic】</color>Scout"; with no class or an empty name, the bare
                // name is used as is.
                st.DesiredText = className == null || string.IsNullOrEmpty(bareName)
                    ? bareName
                    : "<color=#" + st.ColorHex + ">【" + className + "】</color>" + bareName;
            }

            TMPro.TextMeshProUGUI tmp = pn.text;
            if (tmp == null) return;
            // Without rich text enabled, the colour tag would show up literally in the name.
            if (!tmp.richText) tmp.richText = true;

            // Plain equality, no culture/format work, so it stays cheap every frame.
            if (st.DesiredText != null && tmp.text != st.DesiredText) tmp.text = st.DesiredText;
        }

        private static void RefreshColor(OverheadNameState st, Character ch)
        {
            int viewId = ViewIdOf(ch);
            // Once the colour is read for the current view, later calls return here without
            // touching the customization.
            if (st.ColorReady && st.ColorViewId == viewId) return;
            if (st.ColorViewId != viewId)
            {
                // the view behind this character changed
                st.ColorViewId = viewId;
                st.ColorReady = false;
                st.ColorRetryAt = 0f;
            }
            // Example: a read that fails at time 10.0 sets the retry to 10.5, and the fallback
            // white is shown until then.
            if (Time.time < st.ColorRetryAt) return;

            try
            {
                st.ColorHex = ColorUtility.ToHtmlStringRGB(ch.refs.customization.PlayerColor);
                st.ColorReady = true;
            }
            catch
            {
                st.ColorHex = OverheadNameState.FallbackColor;
                st.ColorRetryAt = Time.time + ColorRetrySeconds;
            }
        }

        private static int ViewIdOf(Character ch)
        {
            // A character without a PhotonView maps to view id 0, so every such character shares
            // that id.
            return ch.photonView != null ? ch.photonView.ViewID : 0;
        }
    }
}
