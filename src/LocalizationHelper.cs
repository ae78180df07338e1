/*
 * Looks up I2 localization strings and applies Arabic shaping when the current language is
 * right-to-left. It also shapes any text that contains Arabic-block characters.
 */
using ArabicSupport;
using I2.Loc;
using System.Text.RegularExpressions;

public class LocalizationHelper
{
    public static string Localized(string key)
    {
        return ScriptLocalization.Get(key, LocalizationManager.IsRight2Left);
    }

    public static string LocalizedFormat(string key, params object[] args)
    {
        // Looked up without the right-to-left flag; shaping is applied once after formatting, so
        // inserted arguments are shaped too.
        string text = ScriptLocalization.Get(key);
        string formatted = string.Format(text, args);

        if (LocalizationManager.IsRight2Left)
        {
            formatted = ArabicFixer.Fix(formatted);
        }

        return formatted;
    }

    // https://stackoverflow.com/questions/19401646/language-of-a-string-detecting-if-a-string-is-not-in-english
    private static bool IsNotEnglish(string text)
    {
        // A single character from the Arabic, Arabic Supplement or Arabic presentation-form ranges
        // is enough to match.
        Regex arabic = new Regex(@"[\u0600-\u06FF]|[\u0750-\u077F]|[\uFB50-\uFDFF]|[\uFE70-\uFEFF]");
        return arabic.IsMatch(text);
    }

    public static string TryFixArabic(string text)
    {
        return IsNotEnglish(text) ? ArabicFixer.Fix(text) : text;
    }
}
