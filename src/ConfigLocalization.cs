/*
 * Produces bilingual config section names, keys and descriptions by looking up English text for
 * each Chinese section/key pair in the Sections and Entries tables. Results put the English text
 * before the original Chinese, so the Chinese part of every key stays intact. DetectLanguage sets
 * UseEnglish from the game's language, falling back to the OS language. Multi-segment Chinese keys
 * get English keys split into the same number of dash-separated segments where the English words
 * allow it.
 */
using System;
using System.Collections.Generic;

namespace RollOfTheScout
{
    internal static partial class ConfigLocalization
    {
        internal static bool UseEnglish { get; private set; }

        /// <summary>
        /// Simplified or Traditional Chinese in the game gives false, English gives true unless the
        /// OS language is Chinese, and any other language gives true; if reading the game language
        /// throws, only the OS language decides.
        /// </summary>
        internal static void DetectLanguage()
        {
            bool english;
            try
            {
                LocalizedText.Language lang = LocalizedText.CURRENT_LANGUAGE;
                if (lang == LocalizedText.Language.CN_S || lang == LocalizedText.Language.CN_T)
                    english = false;
                else if (lang == LocalizedText.Language.EN)
                    english = !IsSystemChinese();
                else
                    english = true;
            }
            catch
            {
                english = !IsSystemChinese();
            }

            UseEnglish = english;
        }

        private static bool IsSystemChinese()
        {
            return UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.ChineseSimplified ||
                   UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.ChineseTraditional;
        }

        /// <summary>
        /// Returns the English name directly followed by the Chinese one; an entry that is missing,
        /// empty or identical to the Chinese leaves the section unchanged.
        /// </summary>
        internal static string Section(string zhSection)
        {
            string en;
            if (Sections.TryGetValue(zhSection, out en) && !string.IsNullOrEmpty(en) && !string.Equals(en, zhSection, StringComparison.Ordinal))
                return en + zhSection;
            return zhSection;
        }

        /// <summary>
        /// A missing or empty English key, or one equal to the Chinese key ignoring case, returns
        /// the Chinese key alone; otherwise the reshaped English key is prefixed to it.
        /// </summary>
        internal static string Key(string zhSection, string zhKey)
        {
            (string key, string desc) entry;
            if (!Entries.TryGetValue(Index(zhSection, zhKey), out entry) || string.IsNullOrEmpty(entry.key))
                return zhKey;
            if (string.Equals(entry.key, zhKey, StringComparison.OrdinalIgnoreCase))
                return zhKey;
            return BuildBilingualKey(zhKey, entry.key, entry.desc) + zhKey;
        }

        /// <summary>
        /// Without a tag, "ShowTipsNow" for a two-segment key gives words [Show, Tips, Now], per =
        /// ceil(3/2) = 2, so the result is "ShowTips-Now". A single segment or single word just
        /// capitalizes the whole English key.
        /// </summary>
        private static string BuildBilingualKey(string zhKey, string enKey, string enDesc)
        {
            int totalSegments = zhKey.Split('-').Length;
            List<string> words = SplitCamelWords(enKey);
            if (totalSegments <= 1 || words.Count <= 1)
                return Capitalize(enKey);

            int matched = 0;
            // A bracketed tag in the English description may group leading words into one segment:
            // tag "PPS Tips" normalizes to "ppstips", which words [PPS, Tips, Enabled] match after
            // two words, so matched = 2.
            string tag = ExtractTag(enDesc);
            if (!string.IsNullOrEmpty(tag))
            {
                string normTag = NormalizeLetters(tag);
                string accum = string.Empty;
                for (int i = 0; i < words.Count; i++)
                {
                    accum += words[i].ToLowerInvariant();
                    if (accum.Length >= normTag.Length)
                    {
                        if (normTag.StartsWith(accum, StringComparison.Ordinal))
                            matched = i + 1;
                        break;
                    }
                    if (!normTag.StartsWith(accum, StringComparison.Ordinal))
                        break;
                }
                if (matched > 0)
                {
                    string matchedPfx = string.Empty;
                    for (int i = 0; i < matched; i++)
                        matchedPfx += words[i].ToLowerInvariant();
                    // The combined matched words must equal the whole tag, not just a prefix of
                    // it.
                    if (!string.Equals(matchedPfx, normTag, StringComparison.Ordinal))
                        matched = 0;
                }
            }

            List<string> segs = new List<string>(totalSegments);
            int placed = 0;
            if (matched > 0)
            {
                segs.Add(Capitalize(string.Concat(words.GetRange(0, matched).ToArray())));
                placed = matched;
            }

            int openSegs = totalSegments - segs.Count;
            int remWords = words.Count - placed;
            // If the tag used every segment or every word, the grouping is dropped and all words
            // are spread again from the start.
            if (openSegs <= 0 || remWords <= 0)
            {
                segs.Clear();
                placed = 0;
                openSegs = totalSegments;
                remWords = words.Count;
            }

            if (openSegs == 1)
            {
                segs.Add(Capitalize(string.Concat(words.GetRange(placed, remWords).ToArray())));
            }
            else
            {
                // Rounding up can use up the words before all segments are filled, so the result
                // may have fewer segments than the Chinese key; [PPS, Tips, Enabled] in three
                // segments yields "PPSTips-Enabled".
                int per = (int)Math.Ceiling((float)remWords / openSegs);
                int idx = placed;
                for (int s = 0; s < openSegs && idx < words.Count; s++)
                {
                    int take = Math.Min(per, words.Count - idx);
                    segs.Add(Capitalize(string.Concat(words.GetRange(idx, take).ToArray())));
                    idx += take;
                }
            }

            return string.Join("-", segs.ToArray());
        }

        private static string Capitalize(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        // CamelCase splitter: splits at lower->upper, digit->upper, letter->digit transitions;
        // treats acronym+Word (e.g. "PPSTips") - last upper starts a new word.
        private static List<string> SplitCamelWords(string s)
        {
            List<string> words = new List<string>();
            if (string.IsNullOrEmpty(s))
                return words;
            int start = 0;
            for (int i = 1; i < s.Length; i++)
            {
                char cur = s[i];
                char prev = s[i - 1];

                // A new word starts at an uppercase letter after a lowercase letter or a digit.
                bool boundary = char.IsUpper(cur) && (char.IsLower(prev) || char.IsDigit(prev));

                // A run of digits starts its own word after a letter.
                if (!boundary && char.IsDigit(cur) && !char.IsDigit(prev))
                    boundary = true;

                // In an uppercase run, the last capital before a lowercase letter begins the next
                // word.
                if (!boundary && char.IsUpper(cur) && char.IsUpper(prev)
                    && i + 1 < s.Length && char.IsLower(s[i + 1]))
                    boundary = true;

                if (boundary)
                {
                    words.Add(s.Substring(start, i - start));
                    start = i;
                }
            }
            words.Add(s.Substring(start));
            return words;
        }

        private static string ExtractTag(string desc)
        {
            if (string.IsNullOrEmpty(desc))
                return null;
            int lb = desc.IndexOf('[');
            if (lb < 0)
                return null;
            int rb = desc.IndexOf(']', lb + 1);
            // IndexOf returns -1 when there is no closing bracket, which also fails this check.
            if (rb <= lb)
                return null;
            return desc.Substring(lb + 1, rb - lb - 1);
        }

        /// <summary>
        /// Keeps only letters and digits, lowercased, so "PPS Tips" and "pps-tips" compare equal.
        /// </summary>
        private static string NormalizeLetters(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (char.IsLetterOrDigit(c))
                    sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The English description goes on its own line above the Chinese one; with no English
        /// text, the Chinese description is returned unchanged.
        /// </summary>
        internal static string Desc(string zhSection, string zhKey, string zhDescription)
        {
            (string key, string desc) entry;
            if (!Entries.TryGetValue(Index(zhSection, zhKey), out entry) || string.IsNullOrEmpty(entry.desc))
                return zhDescription;
            return entry.desc + "\n" + zhDescription;
        }

        /// <summary>
        /// Section and key are joined with "|" to form the single lookup key used by Entries.
        /// </summary>
        private static string Index(string zhSection, string zhKey)
        {
            return zhSection + "|" + zhKey;
        }
    }
}
