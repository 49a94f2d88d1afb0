/*
 * Static helpers for strings: space and zero trimming, truncation, character filtering, word and
 * line splitting, joining with dividers, case changes, range text for numbers, measures and dates,
 * URL query building, Base64 and phone number handling through PhoneParser. Many methods funnel
 * into a few core ones. The range formatters end in Range, the list and array joiners build on
 * strCombine, cutRandStr uses cutRandStrSB, and SplitLinesForDraw wraps the tokens from
 * SplitWordsForDraw. The only shared state is three static Regex fields, which are created once
 * and only read afterwards, so no call order is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SELTARIX.Library.Extensions;
using SELTARIX.Locale;

namespace SELTARIX.Library
{
    /// <summary>
    /// cutRandStr, strCombine, MakeFirstCharLower, ListStringCombine and ToDialInternational are
    /// declared with this, so they can be called as extension methods. That requires the class to
    /// stay static and non-generic.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// remove any leading and trailing spaces
        /// note: that the String class also provides a more flexible trim function
        /// Trim(params char[] trimChars)
        /// This method just removes the leading and trailing spaces.
        /// </summary>
        /// <param name="value">the string to operate on</param>
        /// <returns>the cut string</returns>
        public static string cutRandStr(this string value)
        {
            // Shares the rule of cutRandStrSB, so only ordinary spaces and char 160 are removed,
            // while tabs and line breaks at the ends remain, unlike string.Trim().
            return cutRandStrSB(value).ToString();
        }
        /// <summary>
        /// removes trailing zeros and a trailing decimal separator
        /// </summary>
        /// <param name="value">the string to operate on</param>
        /// <returns>the cut string</returns>
        public static string CutZahlStr( string value )
        {
			// Trailing zeros go first, but only after a '.' or ',', then at most one trailing '.'
			// or ','. For example "12,500" becomes "12,5", "7,00" becomes "7" and "100" stays.
			StringBuilder sb = new StringBuilder(value);
			while (sb.Length > 0 && sb[sb.Length-1]=='0' && value.IndexOfAny(new[] { '.', ',' }) >= 0) sb.Remove(sb.Length-1, 1);
			if(sb.ToString().EndsWith(".")) 
                sb.Remove(sb.Length-1, 1);
			// The dot is checked before the comma, so a value ending in ",." loses both: "5,."
			// becomes "5," and then "5".
			if (sb[sb.Length - 1]==',') 
                sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
        }
        
        /// <summary>
        /// The value is trimmed first and then padded back with zeros, but only while a comma sits
        /// after index 0 and fewer than ns digits follow it. ("12,500", 2) gives "12,5" and then
        /// "12,50". ("7,00", 2) gives "7", which has no comma, so it stays "7". ("3.10", 2) stays
        /// "3.1".
        /// </summary>
        public static string CutZahlStr(string value, int ns)
        {
            string ret = CutZahlStr(value);
            while (ns > 0 && ret.IndexOf(",") > 0 && ret.Substring(ret.IndexOf(",") + 1).Length < ns)
                ret += "0";
            return ret;
        }

        /// <summary>
		/// Converts double value to string a replace comma with point
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>result string</returns>
		public static string getDoubleStr(double value)
		{
			// ToString uses the current culture, so a German "1,5" becomes "1.5". Any comma the
			// culture produces is turned into a point.
			return value.ToString().Replace(",",".");
		}


        /// <summary>
        /// generate an url segment which can be used by search engines
        /// </summary>
        public static string ConvertToSEO(string value)
        {
            // replacements
            return value.Replace(" ", "_").Replace("-", "_").Replace(".", "_").Replace(":", "_");
        }

        /// <summary>
        /// The result can be count + 2 characters long, because ".." is added after the cut.
        /// ("abcdef", 3) gives "abc..".
        /// </summary>
        public static string GetMaxValue(string value, int count)
        {
            if (value.Length <= count) return value;
            return value.Substring(0, count) + "..";
        }
        /// <summary>
		/// Truncate words 
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="count">max length</param>
		/// <returns>result string</returns>
		public static string Truncate(string value, int count, string ellipsis = "…")
		{
			// Cuts at a word boundary. It looks for the last space at or before index count, then
			// for the first space after it, and leaves the value unchanged if there is no space at
			// all. ("hello world foo", 8) finds the space at 5 and gives "hello…". When only a
			// later space exists, the result is longer than count.
			if (value != null && value.Length > count)
			{
				int i = value.LastIndexOf(' ', count);
				if (i < 0 && count < value.Length)
					i = value.IndexOf(' ', count);
				if (i >= 0)
					value = value.Substring(0, i) + ellipsis;
			}
			return value;
		}
        public static string TruncateStrict(string value, int maxCount, string ellipsis = "…")
        {
            if (value != null && value.Length > maxCount)
            {
                // The backward search starts at maxCount minus the ellipsis length, so the result
                // including the ellipsis never exceeds maxCount. Without a space it cuts hard:
                // ("abcdefghij", 5) gives "abcd…", and ("hello world foo", 8) gives "hello…".
                int i = value.LastIndexOf(' ', maxCount - ellipsis.Length);
                value = value.Substring(0, i >= 0 ? i : maxCount - ellipsis.Length) + ellipsis;
            }
            return value;
        }
        public static string TruncateStrictSafe(string value, int maxCount, string ellipsis = "…")
        {
            // Ignores word boundaries and always cuts at maxCount minus the ellipsis length, so
            // the result has exactly maxCount characters: ("abcdefghij", 5) gives "abcd…".
            if (value != null && value.Length > maxCount)
                value = value.Substring(0, maxCount - ellipsis.Length) + ellipsis;
            return value;
        }

        /// <summary>
        /// remove any leading and trailing spaces
        /// note that the String class also provides a more flexible trim function
        /// Trim(params char[] trimChars)
        /// This method just removes the leading and trailing spaces.
        /// </summary>
        /// <param name="value">the string to operate on</param>
        /// <returns>the builder containing the cut string</returns>
        public static StringBuilder cutRandStrSB(string value)
        {
            // The builder is returned rather than a string, so callers that keep building text can
            // append to it directly; cutRandStr only calls ToString on it.
            StringBuilder sb = new StringBuilder(value);

            // ' ' is a space. alt 160 (decimal) is a space char too.

			while (sb.Length > 0 && (sb[0] == 160 || sb[0] == ' '))
				sb.Remove(0, 1);
			while (sb.Length > 0 && (sb[sb.Length-1] == 160 || sb[sb.Length-1] == ' ')) 
				sb.Remove(sb.Length-1, 1);

            return sb;
        }

		/// <summary>
		/// Removes all characters from the string, except the alpha-numeric ones.
		/// </summary>		
		/// <returns>Result string</returns>
		public static string GetOnlyLetterOrDigit( string value )
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				// char.IsLetterOrDigit follows Unicode categories, so umlauts and letters of other
				// scripts are kept: "a-1 ü!" gives "a1ü".
				if (char.IsLetterOrDigit (value[i]))
					sb.Append (value[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts string to upper case and remove all non letter chars
		/// </summary>
		/// <returns>Result string</returns>
		public static string GetOnlyLetter(string value)
		{
			StringBuilder sb=new StringBuilder();
			for (int i=0;i<value.Length;i++)
			{
				if(char.IsLetter(value[i])) 
					sb.Append(value[i]);
			}
			// Letters are filtered first and then uppercased with the current culture: "ab 1c"
			// gives "ABC".
			return sb.ToString().ToUpper();
		}

		/// <summary>
		/// Removes all characters from the string, except digits.
		/// </summary>
		public static string GetOnlyDigit(string value)
		{
			StringBuilder sb=new StringBuilder();
			for (int i=0;i<value.Length;i++)
			{
				// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9. The ToUpper
				// call below leaves digits unchanged.
				if(char.IsDigit(value[i])) sb.Append(value[i]);
			}
			return sb.ToString().ToUpper();
		}

		/// <summary>
		/// Removes all characters from the string, except digits and decimal points.
		/// </summary>
		public static string GetOnlyNumber(string value)
		{
			StringBuilder sb=new StringBuilder();
            // Commas are turned into points before filtering, so both separators come out as '.':
            // "1,5 kg" gives "1.5", and "1.234,5" gives "1.234.5".
            value = value.Replace(",", ".");
			for (int i=0;i<value.Length;i++)
			{
				if(char.IsDigit(value[i]) || value[i] == '.') 
                    sb.Append(value[i]);
			}
			return sb.ToString().ToUpper();
		}

		/// <summary>
		/// get Int16 from string
		/// </summary>
		public static int GetInt16(string value, int defValue)
		{
			// Parsing goes through Convert.ToInt16, so the filtered text must fit -32768 to 32767.
			// "12 pcs" gives 12, and text with no digits or points, such as "abc", returns
			// defValue.
			string s = GetOnlyNumber(value);
			if (!string.IsNullOrEmpty(s))
				return Convert.ToInt16(s);
			else
				return defValue;
		}

		public static bool IsNumeric(string value)
		{
			// Only digits count, so a sign or separator fails: "12" is true, while "1.2" and ""
			// are false.
			if (string.IsNullOrEmpty(value)) return false;
			for (int i = 0; i < value.Length; i++)
				if (!char.IsDigit(value[i])) return false;
			return true;
		}

        public static string RemoveDoubleSpaceCharacters(string text)
        {
            // Only runs of ordinary spaces are collapsed, so tabs and line breaks stay: "a   b"
            // gives "a b".
            return Regex.Replace(text, @"[ ]+", " ");
        }

        public static StringBuilder RemoveDoubleSpaceCharactersSB(string text)
        {
            // Same collapse as RemoveDoubleSpaceCharacters, returned in a builder so callers can
            // keep appending.
            return new StringBuilder(Regex.Replace(text, @"[ ]+", " "));
        }

        /// <summary>
        /// Writes each byte as a decimal number preceded by '#': {1, 255} gives "#1#255". An empty
        /// array gives "" and null gives null; StringToByteArray reads this format back.
        /// </summary>
        public static string ByteArrayToString(byte[] arr)
        {
            if (arr == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in arr)
                sb.Append("#" + b);
            return sb.ToString();
        }

        public static byte[] StringToByteArray(string str)
        {
            if (str == null) return null;
            List<byte> enc = new List<byte>();
            // Splitting "#1#255" on '#' yields an empty first piece, which the filter drops,
            // giving {1, 255}. Every other piece must parse as a number from 0 to 255, or
            // Convert.ToByte throws.
            foreach (string s in str.Split('#').Where(m => !string.IsNullOrEmpty(m)))
            {
                enc.Add(Convert.ToByte(s));
            }
            return enc.ToArray();
        }

        public static string strCombine(this string s1, string s2, string divider)
        {
            StringBuilder sb = new StringBuilder();

            // The divider is added only when both parts are non-empty: (null, "b", ", ") gives
            // "b", and ("a", "b", ", ") gives "a, b". Two empty parts give "". The joiners below
            // depend on this when they start from a null accumulator.
            if (string.IsNullOrEmpty(s1))
                sb.Append(s2);
            else if (string.IsNullOrEmpty(s2))
                sb.Append(s1);
            else
                sb.Append(s1 + divider + s2);

            return sb.ToString();
        }

        public static string strListCombine(string[] ss, string divider)
        {
            StringBuilder sb = new StringBuilder();
            // Null entries are skipped, but empty strings are appended. The divider test looks at
            // the builder length, so {"", "b"} gives "b" while {"a", "", "b"} with ";" gives
            // "a;;b".
            foreach (string s in ss.Where(m => m != null))
            {
                if (sb.Length > 0)
                    sb.Append(divider);
                sb.Append(s);
            }
            return sb.ToString();
        }

        public static string checkTranslation(string s1, long languageID, Types.TranslationTextSectionType type = Types.TranslationTextSectionType.none)
        {
            string ret = s1;
            // Month names are lowercased for every language except German and English.
            if (languageID != Constants.LanguageGerman && languageID != Constants.LanguageEnglisch &&
                 type == Types.TranslationTextSectionType.month)
            {
                // Only month sections change, and only the first character is lowered. Every other
                // type, and German or English text, returns s1 unchanged.
                ret = MakeFirstCharLower(s1);
            }
            return ret;
        }

        public static string strCombineLanguage(string s1, string s2, string divider, long languageID, Types.TranslationTextSectionType type = Types.TranslationTextSectionType.none)
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(s1))
                sb.Append(s2);
            else if (string.IsNullOrEmpty(s2))
                sb.Append(s1);
            else
            {
                // Lowering only happens when the divider contains a comma. For month it always
                // happens, for none it happens unless the language is German. ("Montag", "Januar",
                // ", ", English, month) gives "Montag, januar". A divider without a comma joins
                // the parts unchanged.
                if (divider.Contains(","))
                {
                    switch (type)
                    {
                        case Types.TranslationTextSectionType.month:
                            sb.Append(s1 + divider + MakeFirstCharLower(s2));
                            break;
                        case Types.TranslationTextSectionType.none:
							if (languageID == Constants.LanguageGerman)
								sb.Append(s1 + divider + s2);
							else
								sb.Append(s1 + divider + MakeFirstCharLower(s2));
							break;
                    }
                }
                else
                    sb.Append(s1 + divider + s2);
            }
            return sb.ToString();
        }


        /// <summary>
        ///  strspn returns the length of the leading substring of InputString 
        ///  that consists only of charcters in Mask. It will cease reading the string
        ///  after one mistake. 
        /// </summary>
        public static int strspn(string InputString, char[] Mask)
        {
            return strspn(InputString, Mask, false);
        }
        /// <summary>
        /// strspn returns the length of the leading substring of InputString 
        /// that consists only of charcters in Mask. Return Value:It's a count,
        /// not an index, that gets returned so strcspn of "Hello" from "Fleshwound" would return 0
        /// </summary>
        public static int strspn(string InputString, char[] Mask, bool CheckAll)
        {
            // Without CheckAll the count stops at the first character outside Mask; with CheckAll
            // every Mask character in the string is counted. For "aab1a" and {'a','b'} the results
            // are 3 and 4.
            int Count = 0;
            foreach (char Current in InputString)
            {
                if (Mask.Contains(Current))
                    Count++;
                else
                    if (!CheckAll) break;
            }
            return Count;
        }
        /// <summary>
        /// Opposite of strspn
        /// </summary>
        public static int strcspn(string InputString, char[] Mask)
        {
            return strcspn(InputString, Mask, false);
        }
        /// <summary>
        /// Opposite of strspn.
        /// </summary>
        public static int strcspn(string InputString, char[] Mask, bool CheckAll)
        {
            int Count = 0;
            foreach (char Current in InputString)
            {
                // This is the mirror of strspn: it counts characters not in Mask. "ab1" with {'1'}
                // gives 2, and with CheckAll every non-mask character in the whole string is
                // counted.
                if (!Mask.Contains(Current))
                    Count++;
                else
                    if (!CheckAll) break;
            }
            return Count;
        }

        public static long CalculateHashCode(string s)
        {
            // Adds up the character codes, so order does not matter: "ab" and "ba" both give 97 +
            // 98 = 195. An empty string gives 0.
            long x = 0;
            foreach (char c in s)
                x += c;
            return x;
        }

        public static string[] SplitWords(string value)
        {
            int charcount = 0;
            // The character count is computed and then thrown away.
            return SplitWords(value, out charcount);
        }

        public static string[] SplitWordsWithoutNoise(string value, string[] noise)
        {
            // Null is treated as empty, and hyphens become spaces so hyphenated words split apart.
            // Noise is compared exactly against the lowercased words, so noise entries must be
            // lowercase. Empty input still yields one "" word unless "" is in noise.
            return SplitWords((value ?? "").Replace("-", " ").ToLower())
                .Where(m => !noise.Contains(m))
                .ToArray();
        }

        public static string[] SplitWords(string value, out int charcount)
        {
            // Keeps word characters, whitespace, braces and '<', '/' and '>', so markup such as
            // "<br/>" and placeholders such as "{name}" survive as tokens for CountWords to skip.
            value = Regex.Replace(value, @"[^\w\s{}</>]", string.Empty);
            // Collapsing whitespace to single spaces means that, after Trim, the split on ' '
            // yields no empty tokens inside the text.
            value = Regex.Replace(value, @"\s+", " ");
            // charcount counts every remaining character except the ASCII digits 0 to 9, including
            // spaces and markup. It is taken before Trim: "ab 12" gives 3.
            charcount = 0;
            foreach (char c in value)
            {
                if (!(c == '0' ||
                    c == '1' ||
                    c == '2' ||
                    c == '3' ||
                    c == '4' ||
                    c == '5' ||
                    c == '6' ||
                    c == '7' ||
                    c == '8' ||
                    c == '9'))
                    charcount++;
            }
            return value.Trim().ToLower().Split(' ');
        }

        public static string[] SplitWordsForDraw(string value)
        {
            List<string> ret = new List<string>();
            string cur = null;
            // Each separator stays attached to the word before it, and a separator with no pending
            // word is dropped: "Hi, you-there." gives ["Hi,", "you-", "there."].
            foreach (char c in value)
            {
                switch (c)
                {
                    case ' ':
                    case ',':
                    case '-':
                    case '.':
                    case ';':
                        if (!string.IsNullOrEmpty(cur))
                            ret.Add(cur + c.ToString());
                        cur = null;
                        break;
                    default:
                        cur += c.ToString();
                        break;
                }
            }
            if (!string.IsNullOrEmpty(cur)) ret.Add(cur);
            return ret.ToArray();
        }

        public static string[] SplitLinesForDraw(string value, int maxChars)
        {
            List<string> lines = new List<string>();

            StringBuilder sb = new StringBuilder();
            foreach (string w in SplitWordsForDraw(value))
            {
                // Greedy wrapping. When the current line plus a space plus the next word would
                // pass maxChars, the line is stored and the word starts a new one. For "a-b-c"
                // with maxChars 3, the tokens "a-", "b-", "c" give the lines ["a-", "b-", "c"]. A
                // single word longer than maxChars still forms its own line.
                if (strCombine(sb.ToString(), w, " ").Length > maxChars)
                {
                    lines.Add(sb.ToString());
                    sb.Clear();
                }
                else if (sb.Length > 0)
                    sb.Append(" ");

                sb.Append(w);
            }
            // The last line is always added, so empty input yields one empty line.
            lines.Add(sb.ToString());

            return lines.ToArray();
        }

        public static string[] SplitWordsForSEO(string value)
        {
            List<string> ret = new List<string>();
            string cur = null;
            foreach (char c in value)
            {
                switch (c)
                {
                    case ' ':
                    case ',':
                    case '-':
                    case '.':
                    case ';':
                        // Separators end a word and are dropped, and runs of separators produce no
                        // empty words: "a, b-c" gives ["a", "b", "c"].
                        if (!string.IsNullOrEmpty(cur)) ret.Add(cur);
                        cur = null;
                        break;
                    default:
                        cur += c.ToString();
                        break;
                }
            }
            if (!string.IsNullOrEmpty(cur)) ret.Add(cur);
            return ret.ToArray();
        }

        public static string[] SplitWordsForAnalyze(string value)
        {
            List<string> ret = new List<string>();
            string cur = null;
            if (value != null)
            {
                foreach (char c in value)
                {
                    switch (c)
                    {
                        case ' ':
                        case ',':
                        case '-':
                        case '.':
                        case ';':
                            if (!string.IsNullOrEmpty(cur)) ret.Add(cur);
                            // Each separator becomes a token of its own, so joining the tokens
                            // gives back the input: "a, b" gives ["a", ",", " ", "b"]. Null gives
                            // an empty array.
                            ret.Add(Convert.ToString(c));
                            cur = null;
                            break;
                        default:
                            cur += c.ToString();
                            break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(cur)) ret.Add(cur);
            return ret.ToArray();
        }

        public static string ClearText(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // The index moves on only when a character is kept, because Remove shifts later
            // characters left. The lookup uses the lowercase form, but a kept character keeps its
            // case.
            for (int i = 0; i < value.Length; )
                if (!Constants.ValidNameSigns.Contains(value[i].ToString().ToLower()))
                    value = value.Remove(i, 1);
                else
                    i++;
            return value;
        }

        /// <summary>
        /// Allows ASCII letters and digits, lowercase ä, ö, ü and ß, hyphen and underscore.
        /// Anything else, including uppercase umlauts, is removed.
        /// </summary>
        private static Regex badCharRegex = new Regex("[^A-Za-z0-9äöüß\\-_]");
        private static Regex minusRowRegex = new Regex("\\-+");
        /// <summary>
        /// The order matters. Spaces become hyphens before filtering so they survive it, and the
        /// filtered characters can leave runs of hyphens that are then collapsed. "Größe 10 / cm"
        /// goes through "Größe-10-/-cm" and "Größe-10--cm" to "Größe-10-cm".
        /// </summary>
        public static string ClearSeoText(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            // space replacement with -
            value = value.Replace(' ', '-');

            // remove unwanted 
            value = badCharRegex.Replace(value, "");

            // remove multiple - 
            value = minusRowRegex.Replace(value, "-");

            return value;
        }

        public static string ClearTextForSearch(string value, params char[] wildcards)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // Spaces and the given wildcards are kept as well as the valid name signs. Removing
            // characters can leave runs of spaces, which the loop below collapses before the ends
            // are trimmed.
            for (int i = 0; i < value.Length; )
                if (value[i] != ' ' &&
                    !wildcards.Contains(value[i]) &&
                    !Constants.ValidNameSigns.Contains(value[i].ToString().ToLower()))
                    value = value.Remove(i, 1);
                else
                    i++;
            if (!string.IsNullOrEmpty(value))
                while (value.Contains("  "))
                    value = value.Replace("  ", " ");
            return value.Trim();
        }
        public static string ClearTextForAzureSearch(string value, params char[] wildcards)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // The index advances on every character, and a rejected character goes to ReplaceAt
            // with a space instead of being removed, so words separated only by such a character
            // stay apart after the space collapse below.
            for (int i = 0; i < value.Length; i++)
                if (value[i] != ' ' &&
                    !wildcards.Contains(value[i]) &&
                    !Constants.ValidNameSigns.Contains(value[i].ToString().ToLower()))
                    value = value.ReplaceAt(i, ' ');

            if (!string.IsNullOrEmpty(value))
                while (value.Contains("  "))
                    value = value.Replace("  ", " ");
            return value.Trim();
        }
        public static string ExtractNumbers(string value)
        {
            // Same removal loop as ClearText, but with Constants.ValidNumbers. The value must not
            // be null.
            for (int i = 0; i < value.Length; )
                if (!Constants.ValidNumbers.Contains(value[i].ToString().ToLower()))
                    value = value.Remove(i, 1);
                else
                    i++;
            return value;
        }

        public static int CountWords(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;
            string[] ws = SplitWords(value);
            int ret = 0;
            foreach (string w in ws)
                if (!w.StartsWith("<") && !w.StartsWith("{")) ret++;
            return ret;
        }

        public static int CountChars(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;
            // Only ordinary spaces are left out: "a b\tc" gives 4.
            return value.Replace(" ", null).Length;
        }

        public static string ReplaceRecursively(string value, string oldString, string newString)
        {
            string ret = value;
            // Replacing repeats until no match is left, so "aaaa" with "aa" replaced by "a" goes
            // through "aa" to "a". newString must not contain oldString, or Contains stays true
            // and the loop never ends.
            while (ret.Contains(oldString))
                ret = ret.Replace(oldString, newString);
            return ret;
        }

        public static string MakeSentence(string value, string sign = ".")
        {
            if (string.IsNullOrEmpty(value)) return value;
            string ret = value.Trim();
            // Text that already ends in !, ?, ., ; or , keeps its ending; otherwise sign is added
            // after trimming: "Hello" gives "Hello.".
            if (!ret.Trim().EndsWith("!") &&
                !ret.Trim().EndsWith("?") &&
                !ret.Trim().EndsWith(".") &&
                !ret.Trim().EndsWith(";") &&
                !ret.Trim().EndsWith(","))
                ret += sign;
            return ret;
        }

        public static string MakeFirstCharUpper(string value, string suffix = null)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // Leading whitespace stays and the first character after it is raised.
            string ret = Regex.Replace(value, @"^\s*\S", m => m.Value.ToUpper());
            // The suffix is added only when missing, and the text is trimmed before it: ("hello",
            // ".") gives "Hello.". With the suffix already present, any surrounding whitespace
            // stays.
            if (suffix != null && !ret.Trim().EndsWith(suffix)) ret = ret.Trim() + suffix;
            return ret;
        }

        public static string MakeFirstLetterUpper(string value, string suffix = null)
        {
            if (string.IsNullOrEmpty(value)) return value;

            StringBuilder sb = new StringBuilder();
            StringReader sr = new StringReader(value);
            string cur = sr.ReadLine();
            while (cur != null)
            {
                // In each line the first letter is uppercased, skipping digits and punctuation:
                // "1. item" becomes "1. Item".
                for (int i = 0; i < cur.Length; i++)
                    if (char.IsLetter(cur[i]))
                    {
                        cur = cur.ReplaceAt(i, cur[i].ToString().ToUpper().First());
                        break;
                    }
                // AppendLine ends every line, including the last, with Environment.NewLine. That
                // trailing line break stays unless a suffix is given, because the suffix step
                // trims first.
                sb.AppendLine(cur);
                cur = sr.ReadLine();
            }
            string ret = sb.ToString();
            if (suffix != null && !ret.Trim().EndsWith(suffix)) ret = ret.Trim() + suffix;

            return ret;
        }

        public static string Capitalize(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // Only the first character changes and the rest keeps its case: "hELLO" gives "HELLo".
            return char.ToUpper(value[0]) + value.Substring(1);
        }

        public static string MakeFirstCharLower(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // The first character is lowered with the current culture and the rest is left as it
            // is.
            return value.Substring(0, 1).ToLower() + value.Substring(1);
        }

        /// <summary>
        /// Each word is trimmed and lowered before Capitalize, so the first word is capitalized
        /// too: "hello" and "WORLD" become "Hello" and "World" before DelimitWith gets them with no
        /// separator.
        /// </summary>
        public static string ToCamelCase(IEnumerable<string> words) { return words.Select(w => Capitalize(w.Trim().ToLower())).DelimitWith(null); }
        public static string ToSnakeCase(IEnumerable<string> words) { return words.Select(w => w.Trim().ToLower()).DelimitWith("_"); }
        public static string ToScreamingSnakeCase(IEnumerable<string> words) { return words.Select(w => w.Trim().ToUpper()).DelimitWith("_"); }
        public static string ToKebabCase(IEnumerable<string> words) { return words.Select(w => w.Trim().ToLower()).DelimitWith("-"); }
        public static string ToTrainCase(IEnumerable<string> words) { return words.Select(w => Capitalize(w.Trim().ToLower())).DelimitWith("-"); }

        public static IEnumerable<string> SplitCamelCase(string camelCaseWord)
        {
            return camelCaseWord.Index().Where(w => char.IsUpper(w.Value) && w.Key != 0).Select(w => w.Key).ConcatValue(0, camelCaseWord.Length).SelectAdjacent((a, b) => camelCaseWord.Substring(a, b - a));
        }

        public static string MonthName(int month)
        {
            // The year and day are fixed, so only month matters. The name follows the current
            // culture, and a month outside 1 to 12 makes the DateTime constructor throw.
            return new DateTime(2000, month, 1).ToString("MMMM");
        }

        public static string MonthNameShort(int month)
        {
            string ret = null;
            // Fixed German short forms, whatever the culture. Any month outside 1 to 12 returns
            // null.
            switch (month)
            {
                case 1: ret = "Jan"; break;
                case 2: ret = "Feb"; break;
                case 3: ret = "März"; break;
                case 4: ret = "April"; break;
                case 5: ret = "Mai"; break;
                case 6: ret = "Juni"; break;
                case 7: ret = "Juli"; break;
                case 8: ret = "Aug"; break;
                case 9: ret = "Sep"; break;
                case 10: ret = "Okt"; break;
                case 11: ret = "Nov"; break;
                case 12: ret = "Dez"; break;
            }
            return ret;
        }

        public static string EmptyString(string value, string empty)
        {
            if (string.IsNullOrEmpty(value)) return empty;
            return value;
        }

        public static string MakePointString(string value, int length, string ppp = "...")
        {
            if (string.IsNullOrEmpty(value)) return value;
            // The result is exactly length characters long: ("abcdefgh", 5) gives "ab...".
            if (value.Length > length) return value.Substring(0, length - ppp.Length) + ppp;
            return value;
        }
        public static string ListStringCombine<T>(this IEnumerable<T> list, Func<T, string> toString, string divider = ", ")
        {
            string ret = null;
            if (list == null) return null;
            // Starting from null, the first item gets no leading divider, and items whose text is
            // null or empty are skipped by strCombine. An empty list gives null, not "".
            foreach (T o in list)
                ret = strCombine(ret, toString(o), divider);
            return ret;
        }
        public static string ListStringCombineOr<T>(IEnumerable<T> list, Func<T, string> toString, string divider, string or)
        {
            string ret = null;
            if (list == null) return null;
            int i = 0;
            foreach (T o in list)
            {
                // The last item gets the or word, padded with spaces, as its divider: ["a", "b",
                // "c"] with ", " and "or" gives "a, b or c". list.Count() runs on every pass, so
                // the sequence is enumerated again each time.
                ret = strCombine(ret, toString(o), i == list.Count() - 1 ? " " + or + " " : divider);
                i++;
            }
            return ret;
        }
        public static string ArrayStringCombine<T>(T[] list, Func<T, string> toString, string divider)
        {
            string ret = null;
            // Same joining as ListStringCombine, but a null array throws instead of returning
            // null.
            foreach (T o in list)
                ret = strCombine(ret, toString(o), divider);
            return ret;
        }
        public static string ArrayStringCombine(Array[] list, Func<object, string> toString, string divider)
        {
            string ret = null;
            // Each inner array is passed whole to toString, not its elements.
            foreach (Array o in list)
                ret = strCombine(ret, toString(o), divider);
            return ret;
        }
        public static string ArrayStringCombine(Array list, Func<object, string> toString, string divider)
        {
            string ret = null;
            // Enumerates the elements of any Array, so a multidimensional array gives all its
            // elements in one flat run.
            foreach (object o in list)
                ret = strCombine(ret, toString(o), divider);
            return ret;
        }

        public static int CountAlphanumbericSigns(string value)
        {
            int ret = 0;
            for (int i = 0; i < value.Length; i++)
                if (Constants.ValidAlphabeticSigns.Contains(value[i].ToString().ToLower())) ret++;
            return ret;
        }
        public static string Range(string from, string to, string extension, bool lt = false)
        {
            if (string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to)) return null;
            StringBuilder sb = new StringBuilder();
            // The "> " prefix is used only when lt is set, from is given and to is empty: ("3",
            // null, "cm", true) gives "> 3 cm".
            if (lt && !string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to)) sb.Append("> ");
            sb.Append(from);
            // A to equal to from is left out, so ("3", "3", "cm") gives "3 cm", while ("3", "5",
            // "cm") gives "3 - 5 cm". With only to set, (null, "5", "cm") gives "5 cm".
            if (!string.IsNullOrEmpty(to) && from != to) sb.Append(string.IsNullOrEmpty(from) ? to : " - " + to);
            if (!string.IsNullOrEmpty(extension)) sb.Append(" " + extension);
            return sb.ToString();
        }
        public static string RangeNDash(string from, string to)
        {
            // With to set, from and to are joined by an en dash with spaces. from alone is
            // returned unchanged, and both empty give null.
            if (!string.IsNullOrEmpty(to)) return from + " – " + to;
            if (!string.IsNullOrEmpty(from)) return from.ToString();
            return null;
        }
        public static string RangeNDash<T>(T from, T to, Func<T, string> convert = null)
        {
            if (convert == null)
                convert = o => o == null ? (string)null : o.ToString();
            return RangeNDash(convert(from), convert(to));
        }
        public static string MonthRange(int? from, int? to, string extension)
        {
            if (!from.HasValue && !to.HasValue) return null;
            // Month numbers become names, and equal months collapse to one name through Range.
            return Strings.Range(from.HasValue ? MonthName(from.Value) : null,
                to.HasValue ? MonthName(to.Value) : null, extension, false);
        }
        public static string MonthRange(double? from, double? to, string extension)
        {
            if (!from.HasValue && !to.HasValue) return null;
            // The casts drop the fractional part, so 3.9 is treated as month 3.
            return Strings.Range(from.HasValue ? MonthName((int)from.Value) : null,
                to.HasValue ? MonthName((int)to.Value) : null, extension, false);
        }
        public static string CWRange(short? from, short? to, string extension)
        {
            if (!from.HasValue && !to.HasValue) return null;
            // Each week number is given to Texts.Format with the "KW {0}" pattern before Range
            // joins them.
            return Strings.Range(from.HasValue ? Texts.Format("KW {0}", from.Value) : null,
                to.HasValue ? Texts.Format("KW {0}", to.Value) : null, extension, false);
        }

        public static string DoubleRange(double? from, double? to, string extension, bool lt = false)
        {
            if (!from.HasValue && !to.HasValue) return null;
            // ToString on an empty nullable gives "", which Range treats as missing: (null, 5,
            // "cm") gives "5 cm".
            return Strings.Range(from.ToString(), to.ToString(), extension, lt);
        }
        public static string IntRange(int? from, int? to, string extension, bool lt = false)
        {
            if (!from.HasValue && !to.HasValue) return null;
            return Strings.Range(from.ToString(), to.ToString(), extension, lt);
        }
        public static string AmountRange(Amount from, Amount to)
        {
            if (from == null && to == null) return null;
            return Strings.Range(from != null ? from.ToString() : null,
                to != null ? to.ToString() : null, null, false);
        }

        public static string MmRange(double? from, double? to, bool lt = false, bool extension = true)
        {
            // A missing from becomes 0, not null, so it always appears. (null, 50) gives "0 - 5
            // cm", and (30, null) gives "3 cm".
            return DoubleRange(from.HasValue ? from.Value / 10 : 0, to.HasValue ? to.Value / 10 : (double?)null, extension ? "cm" : null, lt);
        }

        public static string LiterRange(double? from, double? to, bool lt = false, bool extension = true)
        {
            // Same as MmRange without scaling: a missing from becomes 0, and the unit is "l".
            return DoubleRange(from.HasValue ? from.Value : 0, to.HasValue ? to.Value : (double?)null, extension ? "l" : null, lt);
        }
        public static string MeasureRangeCM(double? fromCm, double? toCm, bool lt = false, bool extension = true, bool onlyCm = false)
        {
            string einheit = "cm";
            // Comparing an empty nullable gives false. When either bound is 100 or more, both are
            // shown in metres: (50, 150) gives 0.5 and 1.5 with "m", unless onlyCm is set.
            if (!onlyCm && ((fromCm >= 100) || (toCm >= 100))) einheit = "m";
            if (einheit == "m")
            {
                if (fromCm.HasValue) fromCm /= 100;
                if (toCm.HasValue) toCm /= 100;
            }
            return DoubleRange(fromCm, toCm, extension ? einheit : null, lt);
        }
        public static string MeasureRangeML(double? fromMl, double? toMl, bool lt = false, bool extension = true)
        {
            string einheit = "ml";
            // The unit switches when either bound reaches 100, and both bounds are then divided by
            // 1000: (50, 200) gives 0.05 and 0.2 with "l".
            if ((fromMl >= 100) || (toMl >= 100)) einheit = "l";
            if (einheit == "l")
            {
                if (fromMl.HasValue) fromMl /= 1000;
                if (toMl.HasValue) toMl /= 1000;
            }
            return DoubleRange(fromMl, toMl, extension ? einheit : null, lt);
        }
        public static string WeightRangeG(double? fromG, double? toG, bool lt = false, bool extension = true)
        {
            string einheit = "g";
            // When either bound reaches 1000, both are shown in kilograms: (500, 1500) gives 0.5
            // and 1.5 with "kg".
            if ((fromG >= 1000) || (toG >= 1000)) einheit = "kg";
            if (einheit == "kg")
            {
                if (fromG.HasValue) fromG /= 1000;
                if (toG.HasValue) toG /= 1000;
            }

            return DoubleRange(fromG, toG, extension ? einheit : null, lt);
        }

        public static string DateRange(DateTime? from, DateTime? to)
        {
            // Short date format of the current culture; equal dates collapse to one date.
            return Strings.Range(from.HasValue ? from.Value.ToShortDateString() : null,
                to.HasValue ? to.Value.ToShortDateString() : null, null, false);
        }
        public static string DateTimeRange(DateTime? from, DateTime? to)
        {
            // to is shown as a full date and time on a later day, as time only on the same day but
            // later, and left out otherwise. from.Value is read whenever to is set, so from must
            // be set too.
            return Strings.Range(from.HasValue ? from.Value.ToString(Constants.DateTimeShort) : null,
                to.HasValue ? (to.Value.Date > from.Value.Date ?
                    to.Value.ToString(Constants.DateTimeShort) : (to.Value > from.Value ?
                        to.Value.ToString(Constants.TimeShort) : null)) : null, null, false);
        }

        public static string TimeSpanRange(TimeSpan? from, TimeSpan? to)
        {
            // The "hh\\:mm" custom format needs the escaped colon and shows only the hours part,
            // without days. to is shown only when it is later, so from must be set whenever to is.
            return Strings.Range(from.HasValue ? from.Value.ToString("hh\\:mm") : null,
                to.HasValue && to.Value > from.Value ? to.Value.ToString("hh\\:mm") : null, null, false);
        }
        public static string EnumRange(object from, object to)
        {
            // Each bound is turned into text through Enums.Description before Range joins them.
            return Strings.Range(from != null ? Enums.Description(from) : null,
                to != null ? Enums.Description(to) : null, null, false);
        }
        public static string DateCWRange(DateTime? from, DateTime? to)
        {
            // Each date becomes its calendar week number, followed by a space and the year only
            // when that year is later than the current year.
            return Strings.Range(from.HasValue ? DateUtils.GetCalendarweek(from.Value).ToString() + (from.Value.Year > DateTime.Now.Year ? " " + from.Value.Year.ToString() : "") : null,
                to.HasValue ? DateUtils.GetCalendarweek(to.Value).ToString() + (to.Value.Year > DateTime.Now.Year ? " " + to.Value.Year.ToString() : "") : null, null, false);
        }

        public static string RecurrentDateRange(DateTime? from, DateTime? to)
        {
            // A from on day 1 shows the month name. A to on the last day of its month also shows
            // the month name. For example, 30 April plus one day is in May, which gives "April".
            return Strings.Range(from.HasValue ? (from.Value.Day != 1 ? from.Value.ToString("dd.MM") : MonthName(from.Value.Month)) : null,
                to.HasValue ? (to.Value.AddDays(1).Month == to.Value.Month ? to.Value.ToString("dd.MM") : MonthName(to.Value.Month)) : null, null, false);
        }

        public static string MakeURLWithParameters(Uri uri, params string[] par)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Existing query pairs are loaded first and then overwritten by par, so a new value
            // wins for the same key: "/a?x=1&y=2" with "y=3" gives x=1 and y=3. Every piece must
            // contain '=', or keyValue[1] throws. Only AbsolutePath is kept, so scheme and host
            // are dropped.
            foreach (string p in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = p.Split(new[] { '=' }, 2);
                dic[keyValue[0]] = keyValue[1];
            }
            foreach (string p in par)
            {
                string[] keyValue = p.Split(new[] { '=' }, 2);
                dic[keyValue[0]] = keyValue[1];
            }
            return MakeURLWithParameters(uri.AbsolutePath, dic.Select((m) => m.Key + "=" + m.Value).ToArray());
        }

        public static string MakeURLWithParameters(string url, params string[] par)
        {
            StringBuilder sb = new StringBuilder();
            // The first pair gets '?' and the others '&', with no escaping. An empty par returns
            // url unchanged.
            foreach (string p in par)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                else
                    sb.Append("?");
                sb.Append(p);
            }
            return url + sb.ToString();
        }

        public static string EncodeSEOName(string s)
        {
            // Slashes become underscores, umlauts are spelled out, spaces and colons become
            // hyphens, '?' and '%' are removed, ß becomes "ss" and & becomes "und". Spaces are
            // replaced before &, so "Äpfel & Birnen" gives "Aepfel-und-Birnen".
            return s.Replace("/", "_").
                Replace("Ä", "Ae").
                Replace("Ö", "Oe").
                Replace("Ü", "Ue").
                Replace("ä", "ae").
                Replace("ö", "oe").
                Replace("ü", "ue").
                Replace(" ", "-").
                Replace("\u2002\u2002", "-").
                Replace(":", "-").
                Replace("?", null).
                Replace("%", null).
                Replace("%26", null).
                Replace("%25", null).
                Replace("ß", "ss").
                Replace("&", "und");
        }

        public static string Base64Encode(string str)
        {
            // The text is encoded as UTF-8 bytes first, so "ä" takes two bytes before encoding.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }
        public static string Base64Decode(string str)
        {
            // Invalid Base64 makes Convert.FromBase64String throw a FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }
        public static string TryBase64Decode(string str)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(str));
            }
            catch (Exception e)
            {
                // On any failure the exception's Message is returned in place of decoded text.
                return e.Message;
            }
        }

        /// <summary>
        /// The non-greedy pattern removes each tag on its own, so "&lt;b&gt;x&lt;/b&gt;" gives "x"
        /// instead of swallowing the text between tags. '.' does not match line breaks here, so
        /// tags spanning lines stay.
        /// </summary>
        private static Regex _htmlRegex = new Regex("<.*?>", RegexOptions.Compiled);
        public static string RemoveHtmlTags(string source)
        {
            return _htmlRegex.Replace(source, string.Empty);
        }

        public static bool ParsePhone(string value, out string countryCode, out string areaCode, out string telephone)
        {
            PhoneParser p = new PhoneParser();
            // "0049" is the default country. The parser's parts are copied out even when parsing
            // fails, and the bool reports success.
            bool ret = p.Parse(value, "0049");
            countryCode = p.CountryCode;
            areaCode = p.AreaCode;
            telephone = p.Telephone;
            return ret;
        }

        public static string ToPhone(string phone, string country = "0049", bool exception = false)
        {
            if (string.IsNullOrEmpty(phone)) return null;
            PhoneParser p = new PhoneParser();
            // When parsing fails the input comes back unchanged, or, with exception set, an
            // exception carrying the parser's LastError is thrown. On success the parser's
            // ToString gives the text.
            if (!p.Parse(phone, country))
                if (exception)
                    throw new Exception("Invalid Phone Number: " + phone + " " + p.LastError);
                else
                    return phone;

            return p.ToString();
        }
        public static string ToDial(string phone, string country = "0049")
        {
            PhoneParser p = new PhoneParser();
            if (!p.Parse(phone, country))
                return phone;
            // The area code and "/" are added only when an area code was found.
            return p.CountryCode +
                (!string.IsNullOrEmpty(p.AreaCode) ? p.AreaCode + "/" : "") +
                p.Telephone;
        }
        public static string ToDialInternational(this string phone, string country = "0049")
        {
            PhoneParser p = new PhoneParser();
            if (!p.Parse(phone, country))
                return phone;
            // The first two characters of the country code are replaced by '+', so a country code
            // of "0049" gives "+49" followed by area code and number.
            return "+" + p.CountryCode.Substring(2, p.CountryCode.Length - 2) +
                p.AreaCode + p.Telephone;
        }
        public static string[] SplitPhones(string phone)
        {
            if (string.IsNullOrEmpty(phone)) return null;
            PhoneParser p = new PhoneParser();
            if (!p.Parse(phone, "0049")) return null;
            List<string> ret = new List<string>();
            // Builds lookup variants: country code with an extra 0 before the area code, country
            // code without it, and the national form starting with 0. Empty or unparsable input
            // gives null.
            ret.Add(p.CountryCode + "0" + (!string.IsNullOrEmpty(p.AreaCode) ? p.AreaCode : "") + p.Telephone);
            ret.Add(p.CountryCode + (!string.IsNullOrEmpty(p.AreaCode) ? p.AreaCode : "") + p.Telephone);
            if (!string.IsNullOrEmpty(p.AreaCode))
                ret.Add("0" + p.AreaCode + p.Telephone);
            ret.Add("0" + p.AreaCode + p.Telephone);
            return ret.ToArray();
        }
        public static string EncodeUrlParamUmlauts(string url)
        {
            // Only the part after the '?' is changed; the path stays as it is.
            if (url.Contains("?"))
            {
                string[] arr = url.Split('?');
                string s = arr[1].
                    Replace("ü", "%C3%BC").
                    Replace("Ü", "%C3%9C").
                    Replace("ö", "%C3%B6").
                    Replace("Ö", "%C3%96").
                    Replace("ä", "%C3%A4").
                    Replace("Ä", "%C3%84");
                url = arr[0] + "?" + s;
            }
            return url;
        }
        public static string TrimChar(string s, string c)
        {
            // Each pass checks the whole c but removes one character. For a one-character c every
            // repeat at both ends goes: ("--a--", "-") gives "a".
            while (!string.IsNullOrEmpty(s) && s.StartsWith(c))
                s = s.Substring(1);
            while (!string.IsNullOrEmpty(s) && s.EndsWith(c))
                s = s.Substring(0, s.Length - 1);
            return s;
        }
        public static bool ComparePhone(string x, string y)
        {
            // Only digits are compared, so separators and '+' are gone. An empty number never
            // matches.
            x = GetOnlyDigit(x);
            if (string.IsNullOrEmpty(x)) return false;
            if (x.Contains("@")) return false;
            y = GetOnlyDigit(y);
            if (string.IsNullOrEmpty(y)) return false;
            // The numbers are compared after each step: exact, without leading 0049, without
            // leading 49, and without a leading 0. "+49 30 123" becomes "4930123" and then
            // "30123", while "030 123" becomes "030123" and then "30123", so they match.
            if (x == y) return true;
            if (x.StartsWith("0049")) x = x.Substring(4);
            if (y.StartsWith("0049")) y = y.Substring(4);
            if (x == y) return true;
            x = x.Replace("+49", null);
            y = y.Replace("+49", null);
            if (x == y) return true;
            if (x.StartsWith("49")) x = x.Substring(2);
            if (y.StartsWith("49")) y = y.Substring(2);
            if (x == y) return true;
            if (x.StartsWith("0")) x = x.Substring(1);
            if (y.StartsWith("0")) y = y.Substring(1);
            if (x == y) return true;
            return false;
        }


    }
}
