/*
 * Builds spelling-correction candidates that are one edit away from a word, using the letters a to
 * z.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library
{
	public static class SpellCorrect
	{
		const string Alphabet = "abcdefghijklmnopqrstuvwxyz";

		/// <summary>
		/// For a word of length n, this yields n deletes, n-1 adjacent swaps, 26n replacements and
		/// 26(n+1) inserts before Union drops duplicates. An empty word gives the swap range a
		/// count of -1, which Enumerable.Range rejects.
		/// </summary>
		static IEnumerable<string> Edits1(string w)
		{
			//----------------- deletes
			//----------------- transposes
            //----------------- replaces
            //----------------- inserts

            return Enumerable.Range(0, w.Length).Select(i => w.Substring(0, i) + w.Substring(i + 1)).Union(
				   Enumerable.Range(0, w.Length - 1).Select(i => w.Substring(0, i) + w.Substring(i + 1, 1) + w.Substring(i, 1) + w.Substring(i + 2))).Union(
				   Enumerable.Range(0, w.Length).SelectMany(i => Alphabet, (i, c) => w.Substring(0, i) + c + w.Substring(i + 1))).Union(
				   Enumerable.Range(0, w.Length + 1).SelectMany(i => Alphabet, (i, c) => w.Substring(0, i) + c + w.Substring(i)));
		}
	}
}
