/*
 * Suggests spelling corrections from a word-frequency table built from newline-separated text.
 * Correct returns a known word as-is. Otherwise it returns the most frequent dictionary word one
 * edit away, as produced by Edits, and only if there is none, two edits away. correctCase then
 * copies the input's first-letter case onto the suggestion.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using System.Text.RegularExpressions;
namespace SELTARIX.Library
{
    public class Spelling
    {
        /// <summary>
        /// Maps each lowercased word to the number of lines that consisted of it; in Correct, the
        /// higher count wins among candidates.
        /// </summary>
        private Dictionary<string, int> _dictionary = new Dictionary<string, int>();

        public Spelling(string content)
        {
            var lines = content.Split('\n').ToList();
            foreach (var l in lines)
            {
                var word = l.Trim().ToLower();
                // IsMatch is not anchored, so a line is kept whole if any a-z run occurs in it:
                // "über" and "don't" are stored as typed, while "123" or an empty line is skipped.
                if (_wordRegex.IsMatch(word))
                {
                    if (_dictionary.ContainsKey(word))
                    {
                        _dictionary[word]++;
                    }
                    else
                    {
                        _dictionary.Add(word, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first character's case is copied: correcting "Hsus" to "haus" gives "Haus". If
        /// the input starts with a digit or other non-letter, the result comes back unchanged.
        /// </summary>
        protected string correctCase(string result, string word)
        {
            if (result == null)
            {
                return null;
            }
            else if (result.Length > 0 && char.IsUpper(word[0]))
            {
                return result.Substring(0, 1).ToUpper() + result.Substring(1);
            }
            else if (result.Length > 0 && char.IsLower(word[0]))
            {
                return result.Substring(0, 1).ToLower() + result.Substring(1);
            }
            else
            {
                return result;
            }
        }

        public string Correct(string wordToCorrect)
        {
            if (string.IsNullOrEmpty(wordToCorrect))
            {
                return wordToCorrect;
            }
            var word = wordToCorrect.ToLower();
            if (_dictionary.ContainsKey(word))
            {
                return word;
            }
            var ed = Edits(word);
            var hits = new Dictionary<string, int>();

            foreach (var e in ed)
            {
                if (_dictionary.ContainsKey(e) && !hits.ContainsKey(e))
                {
                    hits.Add(e, _dictionary[e]);
                }
            }
            if (hits.Count > 0)
            {
                // The sort is descending by count. OrderByDescending is stable, so among equal
                // counts the candidate found first in Edits order (deletes, transposes, replaces,
                // inserts) wins.
                return correctCase(hits.OrderByDescending(x => x.Value).First().Key, wordToCorrect);
            }

            // The second pass runs Edits on every first-pass candidate. A five-letter word already
            // yields 5 deletes, 4 transposes, 150 replaces and 186 inserts, 345 before
            // de-duplication, and each of those is expanded again.
            foreach (var item in ed)
            {
                foreach (var e2 in Edits(item))
                {
                    if (_dictionary.ContainsKey(e2) && !hits.ContainsKey(e2))
                    {
                        hits.Add(e2, _dictionary[e2]);
                    }
                }
            }
            // With no hit at distance two the result is null, and correctCase passes null through.
            return correctCase(hits.Count > 0 ? hits.OrderByDescending(x => x.Value).First().Key : null, wordToCorrect);
        }

        static Regex _wordRegex = new Regex(@"[a-z]+", RegexOptions.Compiled);

        public List<string> Edits(string word)
        {
            var splits = new List<Tuple<string, string>>();
            var deletes = new List<string>();
            var transposes = new List<string>();
            var replaces = new List<string>();
            var inserts = new List<string>();

            // A word of length n gives n+1 splits, from ("", word) to (word, "").
            for (var i = 0; i <= word.Length; i++)
            {
                var t = new Tuple<string, string>(word.Substring(0, i), word.Substring(i));
                splits.Add(t);
            }

            for (var i = 0; i < splits.Count; i++)
            {
                var left = splits[i].Item1;
                var right = splits[i].Item2;
                if (!string.IsNullOrEmpty(right))
                {
                    deletes.Add(left + right.Substring(1));
                }
            }

            for (var i = 0; i < splits.Count; i++)
            {
                var left = splits[i].Item1;
                var right = splits[i].Item2;
                if (right.Length > 1)
                {
                    transposes.Add(left + right[1] + right[0] + right.Substring(2));
                }
            }

            for (var i = 0; i < splits.Count; i++)
            {
                var left = splits[i].Item1;
                var right = splits[i].Item2;
                if (!string.IsNullOrEmpty(right))
                {
                    // Replaces and inserts use a–z plus ä, ö, ü and ß; only inserts also try a
                    // hyphen.
                    for (var c = 'a'; c <= 'z'; c++)
                    {
                        replaces.Add(left + c + right.Substring(1));
                    }
                    replaces.Add(left + "ä" + right.Substring(1));
                    replaces.Add(left + "ö" + right.Substring(1));
                    replaces.Add(left + "ü" + right.Substring(1));
                    replaces.Add(left + "ß" + right.Substring(1));
                }
            }

            for (var i = 0; i < splits.Count; i++)
            {
                var left = splits[i].Item1;
                var right = splits[i].Item2;
                for (var c = 'a'; c <= 'z'; c++)
                {
                    inserts.Add(left + c + right);
                }
                inserts.Add(left + "ä" + right);
                inserts.Add(left + "ö" + right);
                inserts.Add(left + "ü" + right);
                inserts.Add(left + "ß" + right);
                inserts.Add(left + "-" + right);
            }

            // Union drops duplicates but keeps first-seen order, which fixes the tie-break order
            // used in Correct.
            return deletes.Union(transposes).Union(replaces).Union(inserts).ToList();
        }
    }
}
