/*
 * Computes the edit distance between two strings with the dynamic-programming table, comparing
 * characters case-insensitively, so each insert, delete or substitution costs 1. The second
 * overload caps the result at max.
 */
using System;

namespace SELTARIX.Library
{
	public static class LevenshteinDistance
	{
		public static int Execute(string s, string t)
		{
			int n = s.Length;
			int m = t.Length;
			int[,] d = new int[n + 1, m + 1];

			if (n == 0) { return m; }
			if (m == 0) { return n; }

			int cost;

			// Row 0 and column 0 hold the cost of building a prefix from an empty string. Cell [i,
			// j] then holds the distance between the first i chars of s and the first j chars of
			// t, so "Abc" against "abd" ends at 1.
			for (int i = 0; i <= n; d[i, 0] = i++) ;
			for (int j = 0; j <= m; d[0, j] = j++) ;

			for (int i = 1; i <= n; i++)
			{
				for (int j = 1; j <= m; j++)
				{
					cost = (string.Compare(t.Substring(j - 1, 1), s.Substring(i - 1, 1), true) == 0 ? 0 : 1);

					d[i, j] = Math.Min(Math.Min(
											d[i - 1, j] + 1,    // deletion
											d[i, j - 1] + 1),   // insertion
											d[i - 1, j - 1] + cost);     // substitution
				}
			}

			return d[n, m];
		}

		// slightly optimized for maximum value
		public static int Execute(string s, string t, int max)
		{
			// Returns the distance capped at max; "kitten"/"sitting" with max 2 gives 2.
			int n = s.Length;
			int m = t.Length;
			int[,] d = new int[n + 1, m + 1];

			if (n == 0) { return Math.Min(m, max); }
			if (m == 0) { return Math.Min(n, max); }

			int cost;

			for (int i = 0; i <= n; d[i, 0] = i++) ;
			for (int j = 0; j <= m; d[0, j] = j++) ;

			for (int i = 1; i <= n; i++)
			{
				for (int j = 1; j <= m; j++)
				{
					cost = (string.Compare(t.Substring(j - 1, 1), s.Substring(i - 1, 1), true) == 0 ? 0 : 1);

					d[i, j] = Math.Min(Math.Min(
											d[i - 1, j] + 1,    // deletion
											d[i, j - 1] + 1),   // insertion
											d[i - 1, j - 1] + cost);     // substitution
                    // For a positive max, d[n, m] is still 0 until the last cell is filled. This
                    // check and the outer one therefore act only there, where they clamp the
                    // result to max.
                    if (d[n, m] >= max)
                    {
                        d[n, m] = max;
                        break;
                    }
                }
				if (d[n, m] >= max)
				{
					d[n, m] = max;
					break;
				}
			}

			return d[n, m];
		}
	}
}
