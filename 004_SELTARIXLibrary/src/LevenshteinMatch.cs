/*
 * Finds a fuzzy, in-order occurrence of a search term in text and returns the number of differing
 * characters, or null when there is none. SingleMatch scans one word against the term. Match
 * splits the text on spaces, lowercases each word and the term, and keeps the best word.
 */
using System;

namespace SELTARIX.Library
{
	public static class LevenshteinMatch
	{
		public static int? SingleMatch(string iso, string match, string input, out string matched_word, int max_diff = 2)
		{
			matched_word = null;

			if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(match))
				return null;

			int posInput = 0, posMatch = 0, startMatch = 0;
			int diffCount = 0;
			int last_k = 0;

			while (posInput < input.Length && (posMatch < match.Length || posMatch == 0))
			{
				int exDiffs = 0;
				char curInput = input[posInput];
				
				int k = match.IndexOf(curInput, posMatch);

				// Before a match starts, only the term's first or second character can open one,
				// and a skipped first character counts as one difference.
				if (posMatch == 0)
				{
					if (k >= 0 && k < 2)
					{
						posMatch = k + 1;
						diffCount = k;
						startMatch = posInput - k; if (startMatch < 0) { posMatch = 0; diffCount = 0; }
					}
				}
				else
				{
					// In German, ü, ä, ö or ß in the input may match "ue", "ae", "oe" or "ss" in
					// the term, and exDiffs steps past the second letter. So term "gruen" and word
					// "grün" give 0 differences.
					if(iso?.ToLower() == "de")
					{
						if(k == -1 && curInput == 'ü') { k = match.IndexOf("ue", posMatch); exDiffs = 1;} else
						if (k == -1 && curInput == 'ä') { k = match.IndexOf("ae", posMatch); exDiffs = 1; } else
						if (k == -1 && curInput == 'ö') { k = match.IndexOf("oe", posMatch); exDiffs = 1; } else
						if (k == -1 && curInput == 'ß') { k = match.IndexOf("ss", posMatch); exDiffs = 1; }
					}

					if (k == -1)
					{
						// A second miss in a row drops the partial match. A single miss adds a
						// difference, up to max_diff. It also advances in the term if the next
						// input char sits one place further there, or if the input ends.
						if(last_k == -1) { posMatch = 0;  diffCount = 0; }
						else
						{
                            diffCount++;
                            if (diffCount > max_diff)
                            {
                                posMatch = 0;
                                diffCount = 0;
                            }
                            else
                            {
                                if (posInput < input.Length - 1 && match.IndexOf(input[posInput + 1], posMatch) == posMatch + 1)
                                    posMatch++;
								else if (posInput == input.Length - 1)
									posMatch++;
                            }
						}
					}
					else
					{
						int diff = k - posMatch;
						if (diff > 0)
						{
							// Skipping one term character costs a difference; skipping more than
							// one abandons the match.
							if (diff > 1) { posMatch = 0; diffCount = 0; }
							else if (diffCount + diff > max_diff) { posMatch = 0; diffCount = 0; }
							else
							{
								posMatch = k + 1;
								diffCount += diff;
							}
						}
						else
						{
							posMatch = k + 1 + exDiffs;
							diffCount += diff;
						}
					}
				}

				posInput++;
				last_k = k;
			}

			if (posMatch == match.Length)
			{
				matched_word = input.Substring(startMatch, posInput - startMatch);
				return diffCount;
			}

			return null;
		}


		public static int? Match(string match, string input, out string result_word, int max_diff = 2)
		{
			return Match("de", match, input, out result_word, max_diff);
		}

		public static int? Match(string iso, string match, string input, out string result_word, int max_diff = 2)
		{
			result_word = null;
			int? result = null;

			foreach (var w in input.Split(' '))
			{
				string result_cur_word;
				int? cur_result = LevenshteinMatch.SingleMatch(iso, match.ToLower(), w.Trim().ToLower(), out result_cur_word, max_diff);

				// Only a strictly lower count replaces the current best, so the earliest word wins
				// ties, and a count of 0 stops the search.
				if (result.HasValue && !(cur_result < result)) continue;
				
				result = cur_result;
				result_word = result_cur_word;

				if(result == 0)
				{
					return result;
				}
			}

			return result;
		}
	}
}
