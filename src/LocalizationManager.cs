using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The app's strings, read from the text asset Resources/Localization ("key=value" lines; the
/// English text is the one every language shows), and the chosen language and its culture.
/// </summary>
public static class LocalizationManager
{
    public enum Localization { English, Japanese, Korean, SimplifiedChinese }

    private static readonly string[] Cultures = { "en-US", "ja-JP", "ko-KR", "zh-CN" };
    private static Dictionary<string, string> _strings;

    public static Localization CurrentLocalization { get; private set; }

    public static CultureInfo CurrentCultureInfo
    {
        get { return CultureInfo.GetCultureInfo(Cultures[(int)CurrentLocalization]); }
    }

    public static List<string> LocalizationList
    {
        get { return Enum.GetNames(typeof(Localization)).ToList(); }
    }

    public static void SetLanguage(int localization)
    {
        CurrentLocalization = (Localization)localization;
    }

    /// <summary>
    /// The key itself when the strings hold no such key.
    /// </summary>
    public static string GetLocalizedString(string key)
    {
        if (_strings == null)
        {
            _strings = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization");
            foreach (string line in asset == null ? new string[0] : asset.text.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    _strings[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
        return key != null && _strings.TryGetValue(key, out string value) ? value : key;
    }
}
