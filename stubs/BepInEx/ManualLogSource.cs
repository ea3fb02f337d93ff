// Stand-in for BepInEx.Logging (the plug-in loader's log): each line goes to the console with its level and source.
using System;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        /// <summary>Every line logged by any source, as the loader's log listeners see it.</summary>
        public static event Action<string> LogEvent;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data)
        {
            string line = "[" + level.PadRight(7) + ":" + SourceName + "] " + data;
            Console.WriteLine(line);
            LogEvent?.Invoke(line);
        }
    }
}
