using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BepInEx.Configuration;

namespace RollOfTheScout
{
    // 把 mod 配置文件里的各个 [节] 按传入的 sectionOrder 重排；
    // 未列出的节按原始相对顺序追加在最后，文件头原样保留。
    internal static class ConfigFileOrder
    {
        /// <summary>
        /// This starts as null, so the first Apply always runs. It is set before reading, so if
        /// reading or writing throws, the same file is skipped until its time or size changes, and
        /// set again after writing, so the file just written counts as unchanged.
        /// </summary>
        private static string _lastStamp;
        private static float _nextTick;

        // 文件自上次处理后未变化时直接跳过；任何异常都被忽略。
        internal static void Apply(ConfigFile config, IList<string> sectionOrder)
        {
            try
            {
                string path = config?.ConfigFilePath;
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) { return; }

                // 文件未变（时间戳 + 大小相同）就跳过，避免周期复核每回合都把文件读写一遍。
                string stamp = File.GetLastWriteTimeUtc(path).Ticks + ":" + new FileInfo(path).Length;
                if (stamp == _lastStamp) { return; }
                _lastStamp = stamp;

                // 1) 把文件切成「文件头」与若干「带节名的块」。
                string text = File.ReadAllText(path);
                // One CRLF anywhere makes the whole output CRLF; otherwise every line ends in \n.
                string nl = text.IndexOf("\r\n", StringComparison.Ordinal) >= 0 ? "\r\n" : "\n";
                string[] lines = text.Replace("\r\n", "\n").Split('\n');
                // The final newline ends the last line; the empty piece after it is no line of its own.
                if (lines.Length > 1 && lines[lines.Length - 1].Length == 0) { Array.Resize(ref lines, lines.Length - 1); }

                List<string> head = new List<string>();
                List<KeyValuePair<string, List<string>>> blocks = new List<KeyValuePair<string, List<string>>>();
                List<string> cur = null;
                string curKey = null;
                foreach (string raw in lines)
                {
                    // Only a '[' in the first column opens a section. An indented one stays a line
                    // of the current block.
                    if (raw.StartsWith("[", StringComparison.Ordinal))
                    {
                        if (cur != null) { blocks.Add(new KeyValuePair<string, List<string>>(curKey, cur)); }
                        curKey = raw.Trim().TrimStart('[').TrimEnd(']');
                        cur = new List<string>();
                    }
                    else if (cur == null) { head.Add(raw); }
                    else { cur.Add(raw); }
                }
                if (cur != null) { blocks.Add(new KeyValuePair<string, List<string>>(curKey, cur)); }
                // With no section header at all, the file is left as it is.
                if (blocks.Count == 0) { return; }

                // 2) 先写回文件头。
                bool[] emitted = new bool[blocks.Count];
                StringBuilder sb = new StringBuilder();
                foreach (string l in head) { sb.Append(l).Append(nl); }

                // 3) 按 sectionOrder 依次输出同名的节，其余节按原始相对顺序追加在最后。
                if (sectionOrder != null)
                {
                    foreach (string key in sectionOrder)
                    {
                        if (string.IsNullOrEmpty(key)) { continue; }
                        for (int i = 0; i < blocks.Count; i++)
                        {
                            // Duplicate section names are all written at their first listing, and
                            // a name listed twice adds nothing the second time.
                            if (emitted[i] || blocks[i].Key != key) { continue; }
                            emitted[i] = true;
                            AppendBlock(sb, blocks[i], nl);
                        }
                    }
                }
                for (int i = 0; i < blocks.Count; i++)
                {
                    if (emitted[i]) { continue; }
                    emitted[i] = true;
                    AppendBlock(sb, blocks[i], nl);
                }

                File.WriteAllText(path, sb.ToString());
                _lastStamp = File.GetLastWriteTimeUtc(path).Ticks + ":" + new FileInfo(path).Length;
            }
            catch { }
        }

        // 追加一整个节块：先写 [节名]，再写该节下的所有行。
        private static void AppendBlock(StringBuilder sb, KeyValuePair<string, List<string>> block, string nl)
        {
            sb.Append('[').Append(block.Key).Append(']').Append(nl);
            foreach (string l in block.Value) { sb.Append(l).Append(nl); }
        }

        // 周期复核入口：每 2 秒最多按 ModConfig.SectionOrder 重排一次。
        internal static void Tick()
        {
            // Unscaled time keeps the 2 s pace independent of Time.timeScale. _nextTick starts at
            // 0, so the first Tick applies at once.
            if (UnityEngine.Time.unscaledTime < _nextTick) { return; }
            _nextTick = UnityEngine.Time.unscaledTime + 2f;
            Apply(ModConfig.File, ModConfig.SectionOrder);
        }
    }
}
