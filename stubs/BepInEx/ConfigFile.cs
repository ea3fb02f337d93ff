// Stand-in for BepInEx.Configuration (the plug-in loader's config file): entries bound by section and key, read from and saved to a text .cfg.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T>
    {
        internal ConfigEntry(string section, string key, T defaultValue, string description, T value)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
            Value = value;
        }

        internal string Section { get; }
        internal string Key { get; }
        internal T DefaultValue { get; }
        internal string Description { get; }
        /// <summary>
        /// This only stores the value. BepInEx entries raise SettingChanged when set and, with
        /// SaveOnConfigSet on, save the file; this stub does neither, so changes reach disk only
        /// through Save.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly List<(string Section, string Key, Func<string> Text, string Description, string Default, Type Type)> _entries = new();
        private readonly Dictionary<(string, string), object> _bound = new();
        private Dictionary<(string, string), string> _saved;

        /// <summary>As the loader's does, the file is read when the config object is made.</summary>
        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            Reload();
        }

        public string ConfigFilePath { get; }

        /// <summary>Binds an entry: its value is the one saved in the file under section and key, else the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (_bound.TryGetValue((section, key), out object known)) return (ConfigEntry<T>)known;
            T value = defaultValue;
            if (_saved.TryGetValue((section, key), out string text))
            {
                try { value = (T)Parse(text, typeof(T)); } catch (FormatException) { } catch (OverflowException) { }
            }
            var entry = new ConfigEntry<T>(section, key, defaultValue, description, value);
            // Binding never writes the file in this stub. BepInEx saves after binding a new entry
            // when SaveOnConfigSet is on, so here a missing file stays missing until Save is
            // called.
            _bound[(section, key)] = entry;
            _entries.Add((section, key, () => Format(entry.Value), description, Format(defaultValue), typeof(T)));
            return entry;
        }

        /// <summary>Reads the file again: entries bound from now on take its values.</summary>
        public void Reload() => _saved = Read(ConfigFilePath);

        /// <summary>Writes every bound entry: per section "[Section]", the description as "## " lines, then "Key = Value".</summary>
        public void Save()
        {
            var sb = new StringBuilder();
            foreach (var group in _entries.GroupBy(e => e.Section))
            {
                sb.Append('[').Append(group.Key).Append("]\n\n");
                foreach (var e in group)
                {
                    foreach (string line in (e.Description ?? "").Replace("\r\n", "\n").Split('\n'))
                        sb.Append("## ").Append(line).Append('\n');
                    sb.Append("# Setting type: ").Append(e.Type.Name).Append('\n');
                    sb.Append("# Default value: ").Append(e.Default).Append('\n');
                    sb.Append(e.Key).Append(" = ").Append(e.Text()).Append("\n\n");
                }
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        private static Dictionary<(string, string), string> Read(string path)
        {
            var values = new Dictionary<(string, string), string>();
            if (!File.Exists(path)) return values;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("#") || line.Length == 0) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) values[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
            return values;
        }

        private static string Format(object value) => value switch
        {
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture),
        };

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
