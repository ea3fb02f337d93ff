// Stand-in for the host game's localization: the current language and a text table per language.
using System.Collections.Generic;

public class LocalizedText
{
    public enum Language
    {
        EN = 0,
        FR = 1,
        IT = 2,
        DE = 3,
        ES = 4,
        CN_T = 7,
        CN_S = 8,
        SimplifiedChinese = CN_S,
        TraditionalChinese = CN_T,
    }

    public static Language CURRENT_LANGUAGE = Language.EN;

    /// <summary>Texts by key and language; a key with no text gives null.</summary>
    public static readonly Dictionary<(string Id, Language Language), string> Table = new Dictionary<(string, Language), string>();

    public static string GetText(string id, Language language) => Table.TryGetValue((id, language), out string text) ? text : null;
}
