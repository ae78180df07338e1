// Stand-in for the Arabic text fixer library: joins Arabic letters into their presentation forms by
// position (isolated, final, initial, medial, and the lam-alef ligatures), then lays each line out
// right to left for a left-to-right text box, with Latin words and numbers kept in reading order.
// Text with no letter of the Arabic base block (U+0600-U+06FF) is already fixed: it comes back as it is.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Presentation Forms-B hold, from U+FE80, each letter's forms in this order: isolated, final,
        // initial, medial. The digit is the number of forms (1 = never joins, 2 = joins only to the
        // letter before it, 4 = joins both ways), so a letter's isolated form is the running sum.
        private const string FormsB = "ء1آ2أ2ؤ2إ2ئ4ا2ب4ة2ت4ث4ج4ح4خ4د2ذ2ر2ز2س4ش4ص4ض4ط4ظ4ع4غ4ف4ق4ك4ل4م4ن4ه4و2ى2ي4";
        // Persian letters from Presentation Forms-A, same order of forms: letter, count, isolated form.
        private const string FormsA = "پ4\uFB56چ4\uFB7Aژ2\uFB8Aک4\uFB8Eگ4\uFB92ی4\uFBFC";
        // Lam followed by آ أ إ ا: isolated ligature (the final one is +1).
        private const string LamAlef = "آ\uFEF5أ\uFEF7إ\uFEF9ا\uFEFB";
        private const char Lam = 'ل', Tatweel = '\u0640';

        private static readonly Dictionary<char, int> iso = new Dictionary<char, int>();
        private static readonly Dictionary<char, int> forms = new Dictionary<char, int>();

        static ArabicFixer()
        {
            int code = 0xFE80;
            for (int i = 0; i < FormsB.Length; i += 2)
            {
                int n = FormsB[i + 1] - '0';
                iso[FormsB[i]] = code;
                forms[FormsB[i]] = n;
                code += n;
            }
            for (int i = 0; i < FormsA.Length; i += 3)
            {
                iso[FormsA[i]] = FormsA[i + 2];
                forms[FormsA[i]] = FormsA[i + 1] - '0';
            }
        }

        public static string Fix(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.Any(c => c >= '\u0600' && c <= '\u06FF'))
            {
                return text;
            }
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (HasRtl(lines[i]))
                {
                    lines[i] = Reorder(Shape(lines[i]));
                }
            }
            return string.Join("\n", lines);
        }

        // ---- joining ----

        private static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED');
        }

        private static bool JoinsNext(char c)
        {
            int n;
            return c == Tatweel || (forms.TryGetValue(c, out n) && n == 4);
        }

        private static bool JoinsPrevious(char c)
        {
            int n;
            return c == Tatweel || (forms.TryGetValue(c, out n) && n > 1);
        }

        private static string Shape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!iso.ContainsKey(c))
                {
                    sb.Append(c);
                    continue;
                }
                int p = i - 1;
                while (p >= 0 && IsMark(s[p])) p--;
                bool joinPrev = p >= 0 && JoinsNext(s[p]) && JoinsPrevious(c);
                int lig = c == Lam && i + 1 < s.Length ? LamAlef.IndexOf(s[i + 1]) : -1;
                if (lig >= 0 && lig % 2 == 0)
                {
                    sb.Append((char)(LamAlef[lig + 1] + (joinPrev ? 1 : 0)));
                    i++;
                    continue;
                }
                int nx = i + 1;
                while (nx < s.Length && IsMark(s[nx])) nx++;
                bool joinNext = nx < s.Length && JoinsNext(c) && JoinsPrevious(s[nx]);
                int form = joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0);
                sb.Append((char)(iso[c] + form));
            }
            return sb.ToString();
        }

        // ---- right-to-left layout (a small form of the Unicode bidi rules, paragraph level RTL) ----

        private enum T { L, R, AL, EN, AN, ES, ET, CS, N }

        private static bool HasRtl(string s)
        {
            foreach (char c in s)
            {
                T t = Type(c);
                if (t == T.AL || t == T.R) return true;
            }
            return false;
        }

        private static T Type(char c)
        {
            if (c >= '0' && c <= '9') return T.EN;
            if ((c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9')) return T.AN;
            if (c == '+' || c == '-') return T.ES;
            if ("#$%°£€¢¥".IndexOf(c) >= 0) return T.ET;
            if (",./:\u00A0\u060C".IndexOf(c) >= 0) return T.CS;
            if ((c >= '\u0600' && c <= '\u08FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFE')) return T.AL;
            if ((c >= '\u0590' && c <= '\u05FF') || (c >= '\uFB1D' && c <= '\uFB4F')) return T.R;
            if (char.IsLetter(c) || char.IsSurrogate(c)) return T.L;
            return T.N;
        }

        private static string Reorder(string s)
        {
            // Clusters: a base character with the marks that follow it, kept together and in order.
            var units = new List<string>();
            var types = new List<T>();
            for (int i = 0; i < s.Length; i++)
            {
                int start = i;
                while (i + 1 < s.Length && IsMark(s[i + 1])) i++;
                units.Add(s.Substring(start, i - start + 1));
                types.Add(IsMark(s[start]) ? T.AL : Type(s[start]));
            }
            int n = units.Count;

            // W2: a number after Arabic letters is an Arabic number.
            T strong = T.R;
            for (int i = 0; i < n; i++)
            {
                if (types[i] == T.L || types[i] == T.R || types[i] == T.AL) strong = types[i];
                else if (types[i] == T.EN && strong == T.AL) types[i] = T.AN;
            }
            // W4, W5: separators inside a number and signs touching it join the number.
            for (int i = 1; i + 1 < n; i++)
            {
                T a = types[i - 1], b = types[i + 1];
                if ((types[i] == T.CS || types[i] == T.ES) && a == b && (a == T.EN || (a == T.AN && types[i] == T.CS)))
                {
                    types[i] = a;
                }
            }
            for (int i = 0; i < n; i++)
            {
                if (types[i] != T.ET) continue;
                int j = i;
                while (j < n && types[j] == T.ET) j++;
                bool touches = (i > 0 && types[i - 1] == T.EN) || (j < n && types[j] == T.EN);
                for (int k = i; k < j; k++) types[k] = touches ? T.EN : T.N;
                i = j - 1;
            }
            // W6, W7: other separators are neutral; a number after Latin letters is Latin.
            strong = T.R;
            for (int i = 0; i < n; i++)
            {
                if (types[i] == T.ES || types[i] == T.CS) types[i] = T.N;
                else if (types[i] == T.L || types[i] == T.R || types[i] == T.AL) strong = types[i];
                else if (types[i] == T.EN && strong == T.L) types[i] = T.L;
            }

            // N1, N2: neutrals between two runs of one direction take it, else the paragraph's (RTL).
            // Levels: 1 for right-to-left, 2 for Latin text and numbers.
            var level = new int[n];
            for (int i = 0; i < n; i++)
            {
                if (types[i] != T.N)
                {
                    level[i] = types[i] == T.R || types[i] == T.AL ? 1 : 2;
                    continue;
                }
                int j = i;
                while (j < n && types[j] == T.N) j++;
                bool before = i > 0 && types[i - 1] == T.L;
                bool after = j < n && types[j] == T.L;
                for (int k = i; k < j; k++) level[k] = before && after ? 2 : 1;
                i = j - 1;
            }

            // L2: reverse the whole line, then turn each Latin/number run back; mirror brackets in RTL.
            var sb = new StringBuilder(s.Length);
            for (int i = n - 1; i >= 0; i--)
            {
                if (level[i] == 1)
                {
                    sb.Append(Mirror(units[i]));
                    continue;
                }
                int j = i;
                while (j > 0 && level[j - 1] == 2) j--;
                for (int k = j; k <= i; k++) sb.Append(units[k]);
                i = j;
            }
            return sb.ToString();
        }

        private static string Mirror(string u)
        {
            const string pairs = "()[]{}<>«»";
            int k = u.Length == 1 ? pairs.IndexOf(u[0]) : -1;
            return k < 0 ? u : pairs[k ^ 1].ToString();
        }
    }
}
