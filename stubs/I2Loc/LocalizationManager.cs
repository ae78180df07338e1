// Stand-in for the I2 localization library: a term table read from Terms.csv beside the program
// (columns Key,English,Arabic,...), the current language with its right-to-left flag, term lookups
// with optional Arabic fixing, and the Localize component that shows a term on its Text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string currentLanguage = "English";
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;

        /// <summary>
        /// A column name of Terms.csv ("English", "Arabic"); setting it refreshes every Localize.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                foreach (Localize l in Engine.AllComponents<Localize>())
                {
                    l.OnLocalize();
                }
            }
        }

        public static bool IsRight2Left
        {
            get { return currentLanguage == "Arabic"; }
        }

        /// <summary>
        /// The translation for display: fixed for right-to-left when the language needs it.
        /// </summary>
        public static string GetTermTranslation(string term)
        {
            return GetTermTranslation(term, true);
        }

        /// <summary>
        /// A missing term gives the term key itself (nothing is logged); an empty cell or an unknown
        /// language falls back to the first language column.
        /// </summary>
        public static string GetTermTranslation(string term, bool fixForRTL)
        {
            if (terms == null)
            {
                Load();
            }
            string[] row;
            if (term == null || !terms.TryGetValue(term, out row))
            {
                return term;
            }
            int col = Math.Max(0, languages.IndexOf(currentLanguage));
            string text = col < row.Length && row[col] != "" ? row[col] : row[0];
            return fixForRTL && IsRight2Left ? ArabicSupport.ArabicFixer.Fix(text) : text;
        }

        private static void Load()
        {
            languages = new List<string> { "English" };
            terms = new Dictionary<string, string[]>();
            string path = Path.Combine(AppContext.BaseDirectory, "Terms.csv");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Localization: no term table at " + path);
                return;
            }
            List<List<string>> rows = ReadCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0)
            {
                return;
            }
            languages = rows[0].GetRange(1, rows[0].Count - 1);
            for (int i = 1; i < rows.Count; i++)
            {
                if (rows[i].Count > 1 && rows[i][0] != "")
                {
                    terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
                }
            }
        }

        // CSV: fields split by commas; a quoted field may hold commas, line breaks and "" for a quote.
        private static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\r' && c != '\uFEFF') field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>
        /// The raw (unfixed) translation.
        /// </summary>
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term, false);
        }

        public static string Get(string term, bool fixForRTL)
        {
            return LocalizationManager.GetTermTranslation(term, fixForRTL);
        }
    }

    public static class LocalizationExtensions
    {
        /// <summary>
        /// The translation of this term, fixed for right-to-left display when needed.
        /// </summary>
        public static string Localized(this string term)
        {
            return LocalizationManager.GetTermTranslation(term, true);
        }
    }
}
